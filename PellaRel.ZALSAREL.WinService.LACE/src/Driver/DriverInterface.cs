/*
 * Sends a driver-private D3DKMT escape to one adapter and returns the reply in the caller's own
 * argument. InvokeDriverEscape opens the adapter by LUID and builds a single buffer holding the
 * escape header followed by the payload bytes. It passes that buffer to D3DKMTEscape, then copies
 * the payload part of the returned buffer back into the argument. GetByteArray and GetStructure
 * convert between a struct and its marshalled bytes; the header is serialized through the
 * GFX_ESCAPE_HEADER instance of this same class. The adapter handle and the unmanaged buffer each
 * last for a single call.
 */
using Shared;
using System.Runtime.InteropServices;
using ControlApi;

namespace PellaRel.ZALSAREL.WinService.LACE.Driver
{
    /// <summary>
    /// Class containing the method to communicate with driver.
    /// </summary>
    public static class DriverInterface<T> where T : struct
    {
        /// <summary>
        /// InvokeDriverEscape takes an input escape argument and calls the driver for the specific
        /// method with the right version and returns the response in the same data struct given as
        /// input
        /// </summary>
        /// <param name="escapeHeader">package of primitives that are stored together, (first part <paramref name="escapeHeader"/></param>
        /// <param name="t">package of primitives that are stored together (second part T)</param>
        /// <returns>NTStatus - execution status returned by the driver</returns>
        public static NativeMethods.NTStatus InvokeDriverEscape(LUID adapterId, GFX_ESCAPE_HEADER escapeHeader, ref T t, bool hexPacket = false)
        {
            NativeMethods.NTStatus ntStatus;
            try
            {
                var d3dkmtEscape = new D3DKMT_ESCAPE();
                d3dkmtEscape.hAdapter = GfxDeviceAdapter.OpenAdapter(adapterId);
                // A zero handle means the LUID could not be opened, so the call returns
                // InvalidDisplayAdapter without reaching the driver.
                if (d3dkmtEscape.hAdapter == 0)
                {
                    Logger.Instance.Error($"{nameof(InvokeDriverEscape)}. Could not find Intel Adapter, unable to process escape call:: {escapeHeader.uiMinorEscapeCode}");
                    return NativeMethods.NTStatus.InvalidDisplayAdapter;
                }

                d3dkmtEscape.Type = D3DKMT_ESCAPETYPE.D3DKMT_ESCAPE_DRIVERPRIVATE;

                var tDataSize = 0;
                byte[] tData;
                // With hexPacket, T must convert to RAWDATA, and the payload is its own byte array
                // and dwSize rather than the marshalled struct. The reply is copied back into that
                // same array, and t is not reassigned.
                if (hexPacket)
                {
                    var rawData = (RAWDATA)Convert.ChangeType(t, typeof(RAWDATA));
                    tDataSize = (int)rawData.dwSize;
                    tData = rawData.rawData;
                }
                else
                {
                    tDataSize = Marshal.SizeOf(typeof(T));
                    tData = GetByteArray(t);
                }

                var tHeaderSize = Marshal.SizeOf(escapeHeader);

                // Copy escape header
                var byteEscapeHeader = DriverInterface<GFX_ESCAPE_HEADER>.GetByteArray(escapeHeader);
                byte[] destinationArray;
                // Example: if the header marshals to 16 bytes and T to 100 bytes, the buffer is
                // 116 bytes, with the header at offset 0 and the payload at offset 16.
                d3dkmtEscape.PrivateDriverDataSize = (uint)(tDataSize + tHeaderSize);

                destinationArray = new byte[(int)d3dkmtEscape.PrivateDriverDataSize];
                Array.Copy(byteEscapeHeader, destinationArray, tHeaderSize);
                Array.Copy(tData, 0, destinationArray, tHeaderSize, tDataSize);

                // Copy call data
                var intPtr = Marshal.AllocHGlobal((int)d3dkmtEscape.PrivateDriverDataSize);
                Marshal.Copy(destinationArray, 0, intPtr, (int)d3dkmtEscape.PrivateDriverDataSize);
                d3dkmtEscape.pPrivateDriverData = intPtr;

                // The driver reads and writes this one unmanaged buffer. Its status is returned
                // as-is, and the reply bytes are copied back even when that status is a failure.
                ntStatus = NativeMethods.D3DKMTEscape(ref d3dkmtEscape);

                Marshal.Copy(intPtr, destinationArray, 0, (int)d3dkmtEscape.PrivateDriverDataSize);

                // Only the payload part is copied back, so any change the driver makes to the
                // header bytes is dropped.
                Array.Copy(destinationArray, tHeaderSize, tData, 0, tDataSize);

                if (!hexPacket)
                {
                    t = GetStructure(tData);
                }

                Marshal.FreeHGlobal(intPtr);
                GfxDeviceAdapter.CloseAdapter(d3dkmtEscape.hAdapter);
            }
            catch (Exception ex)
            {
                ntStatus = NativeMethods.NTStatus.Unsuccessful;
                Logger.Instance.Exception($"{nameof(InvokeDriverEscape)}", ex);
            }
            return ntStatus;
        }

        /// <summary>
        /// Marshals t into a new array of Marshal.SizeOf(T) bytes. On an exception it logs and
        /// returns a one-byte array.
        /// </summary>
        public static byte[] GetByteArray(T t)
        {
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                var byteSize = Marshal.SizeOf(typeof(T));
                intPtr = Marshal.AllocHGlobal(byteSize);
                Marshal.StructureToPtr(t, intPtr, true);
                byte[] byteData = new byte[byteSize];
                Marshal.Copy(intPtr, byteData, 0, byteSize);
                Marshal.FreeHGlobal(intPtr);
                return byteData;
            }
            catch (Exception ex)
            {
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
                Logger.Instance.Exception($"{nameof(GetByteArray)}", ex);
            }

            byte[] dummyArr = new byte[1];
            return dummyArr;
        }

        /// <summary>
        /// Reads the first Marshal.SizeOf(T) bytes of data back into a T. A shorter array makes
        /// Marshal.Copy throw, which is logged and yields new T().
        /// </summary>
        public static T GetStructure(byte[] data)
        {
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                var byteSize = Marshal.SizeOf(typeof(T));
                intPtr = Marshal.AllocHGlobal(byteSize);
                Marshal.Copy(data, 0, intPtr, byteSize);
                T t = (T)Marshal.PtrToStructure(intPtr, typeof(T))!;
                Marshal.FreeHGlobal(intPtr);
                return t;
            }
            catch (Exception ex)
            {
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
                Logger.Instance.Exception($"{nameof(GetStructure)}", ex);
            }
            return new T();
        }
    }
}
