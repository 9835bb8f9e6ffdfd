/*
 * Converts value types to and from their native byte layout and uses that to send driver-private
 * escape requests to a display adapter through D3DKMTEscape. GetByteArray and the byte[] overload
 * of GetStructure do the core work: each passes the data through a temporary HGlobal block so that
 * interop marshalling rules decide the layout, and the other conversion helpers build on them. The
 * three Invoke methods follow one pattern. Each opens the adapter by LUID, packs the request into
 * an unmanaged buffer, calls the escape and copies the buffer back. It then converts the reply
 * into the caller's ref argument, frees the buffer and closes the adapter. Failures are logged and
 * turned into return values (default(T), a one-byte array, IntPtr.Zero or an NTStatus) instead of
 * being thrown.
 */
using System;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// Holds no state; every log call in this file passes it as the type argument of WriteLine, so
    /// it serves only as the log source type.
    /// </summary>
    public class DriverEscapeBuilder
    {
        public DriverEscapeBuilder()
        {
            
        }
    }
    /// <summary>
    /// As a generic static class, each closed T gets its own set of static methods;
    /// InvokeDriverEscape uses DriverInterface&lt;GFX_ESCAPE_HEADER&gt; to serialise its header
    /// next to the payload.
    /// </summary>
    public static class DriverInterface<T> where T : struct
    {
        /// <summary>
        /// Gets the data structure.
        /// </summary>
        /// <param name="pData">The p data.</param>
        /// <returns>
        /// return the the managed structure data from the unmanaged memory.
        /// </returns>
        public static T GetStructure(IntPtr pData)
        {
            // Reads exactly Marshal.SizeOf(T) bytes from pData, so pData must point to at least
            // that many readable bytes, and the pointer is left to the caller. Unlike the other
            // helpers there is no try here, so an exception from the copy reaches the caller.
            UInt32 iSize = (UInt32)Marshal.SizeOf(typeof(T));
            byte[] dataFromPtr = new byte[iSize];
            Marshal.Copy(pData, dataFromPtr, 0, (int)iSize);
            return GetStructure(dataFromPtr);
        }

        /// <summary>
        /// Gets the int PTR.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>IntPtr</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Exception type is not known so we need to all types")]
        public static IntPtr GetIntPtr(T data)
        {
            IntPtr allocHGlobal = IntPtr.Zero;
            try
            {
                int rawsize = Marshal.SizeOf(typeof(T));

                byte[] dataInBytes = GetByteArray(data);

                allocHGlobal = Marshal.AllocHGlobal(rawsize);
                // The caller owns the returned block and must release it with Marshal.FreeHGlobal.
                // If GetByteArray failed it returned a one-byte array, so for any T larger than
                // one byte this Copy throws, the catch frees the block and IntPtr.Zero is
                // returned.
                Marshal.Copy(dataInBytes, 0, allocHGlobal, rawsize);
                return allocHGlobal;
            }
            catch (Exception ex)
            {
                if (allocHGlobal != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(allocHGlobal);
                    allocHGlobal = IntPtr.Zero;
                }
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("DriverInterface::GetStructure() - Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            // Reached only after the catch has freed the buffer, so the value returned here is
            // IntPtr.Zero.
            return allocHGlobal;
        }

        /// <summary>
        /// Gets the structure.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <returns></returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Exception type is not known so we need to all types")]
        public static T GetStructure(byte[] rawData)
        {
            IntPtr allocHGlobal = IntPtr.Zero;
            try
            {
                int rawsize = Marshal.SizeOf(typeof(T));
                allocHGlobal = Marshal.AllocHGlobal(rawsize);
                // rawData must hold at least SizeOf(T) bytes and any extra bytes are ignored; a
                // shorter or null array makes Copy throw, and the caller then gets default(T) with
                // only a log entry to show the failure.
                Marshal.Copy(rawData, 0, allocHGlobal, rawsize);
                T data = (T)Marshal.PtrToStructure(allocHGlobal, typeof(T));
                Marshal.FreeHGlobal(allocHGlobal);
                return data;
            }
            catch (Exception ex)
            {
                if (allocHGlobal != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(allocHGlobal);
                }
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("DriverInterface::GetStructure() - Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return default(T);
        }

        /// <summary>
        /// Gets the byte array.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Exception type is not known so we need to all types")]
        public static byte[] GetByteArray(T item)
        {
            IntPtr allocHGlobal = IntPtr.Zero;
            try
            {
                int rawsize = Marshal.SizeOf(typeof(T));
                allocHGlobal = Marshal.AllocHGlobal(rawsize);
                // Marshalling through an unmanaged block applies the struct's layout and MarshalAs
                // rules, so the bytes match what PtrToStructure in GetStructure expects back.
                Marshal.StructureToPtr(item, allocHGlobal, true);
                byte[] rawdata = new byte[rawsize];
                Marshal.Copy(allocHGlobal, rawdata, 0, rawsize);
                Marshal.FreeHGlobal(allocHGlobal);
                return rawdata;
            }
            catch (Exception ex)
            {
                if (allocHGlobal != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(allocHGlobal);
                }
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("DriverInterface::GetByteArray() - Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            // Failure is signalled by a one-element array, not null; callers that copy SizeOf(T)
            // bytes out of it will throw for any larger T.
            return new byte[1];
        }

        /// <summary>
        /// Invokes the driver escape.
        /// </summary>
        /// <param name="adapterID">The adapter identifier.</param>
        /// <param name="escapeHeader">The escape header.</param>
        /// <param name="EscapeData">The escape data.</param>
        /// <param name="bRawData"></param>
        /// <returns></returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Exception type is not known so we need to all types")]
        public static NativeMethods.NTStatus InvokeDriverEscape(LUID adapterID, GFX_ESCAPE_HEADER escapeHeader, ref T EscapeData, bool bRawData = false)
        {
            NativeMethods.NTStatus ntStatus;
            try
            {
                D3DKMT_ESCAPE driverEscape = new D3DKMT_ESCAPE();
                // OpenAdapter gives a handle for the adapter named by the LUID, and 0 means none
                // was opened; then no escape is sent and InvalidDisplayAdapter is returned.
                driverEscape.hAdapter = GfxDeviceAdapter.OpenAdapter(adapterID);
                if (driverEscape.hAdapter == 0)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("InvokeDriverEscape could not find Intel Adapter, enable to process escape call: " + escapeHeader.uiMinorEscapeCode, LogLevel.Error);
                    return NativeMethods.NTStatus.InvalidDisplayAdapter;
                }
                driverEscape.Type = D3DKMT_ESCAPETYPE.D3DKMT_ESCAPE_DRIVERPRIVATE;

                int rawDataSize = 0;
                byte[] dataInBytes;
                if (bRawData)
                {
                    // With bRawData set, T must actually be RAWDATA, otherwise the unboxing cast
                    // throws and the method returns Unsuccessful. The payload length comes from
                    // dwSize, not the array length, so rawData needs at least dwSize bytes.
                    // Copying the struct copies only the array reference, so the reply later
                    // written into dataInBytes lands in the caller's own array.
                    RAWDATA data = (RAWDATA)(object)EscapeData;
                    rawDataSize = (int)data.dwSize;
                    dataInBytes = data.rawData;
                }
                else
                {
                    rawDataSize = Marshal.SizeOf(typeof(T));
                    dataInBytes = GetByteArray(EscapeData);
                }

                int EscapeHeaderSize = Marshal.SizeOf<GFX_ESCAPE_HEADER>(escapeHeader);
                // The private data buffer is the marshalled header followed immediately by the
                // payload; for example a 16-byte header and a 40-byte payload give
                // PrivateDriverDataSize 56, with the payload starting at offset 16.
                driverEscape.PrivateDriverDataSize = (uint)(rawDataSize + EscapeHeaderSize);
                byte[] EscapeHeaderInBytes = DriverInterface<GFX_ESCAPE_HEADER>.GetByteArray(escapeHeader);
                byte[] SendData = new byte[driverEscape.PrivateDriverDataSize];
                Array.Copy(EscapeHeaderInBytes, SendData, EscapeHeaderSize);
                Array.Copy(dataInBytes, 0, SendData, EscapeHeaderSize, rawDataSize);
                IntPtr driverData = Marshal.AllocHGlobal((int)driverEscape.PrivateDriverDataSize);
                Marshal.Copy(SendData, 0, driverData, (int)driverEscape.PrivateDriverDataSize);
                driverEscape.pPrivateDriverData = driverData;

                // The driver reads the buffer at pPrivateDriverData and may write its reply into
                // it in place; the call itself returns only a status.
                ntStatus = NativeMethods.D3DKMTEscape(ref driverEscape);
                if (ntStatus != NativeMethods.NTStatus.Success)
                {
                    // The hex text comes from the enum's X format. The escape name is looked up in
                    // the enum chosen by platform generation, and Enum.GetName gives null for a
                    // code with no named member, leaving the name blank in the message.
                    string strErrCode = string.Format(CultureInfo.InvariantCulture, "{0:X}", ntStatus);
                    string errorCode180 = Enum.GetName(typeof(NativeMethods.NTStatus), ntStatus);
                    string escapeName = string.Empty;
                    escapeName = Enum.GetName(PlatformCapability.GenCore == CoreFamily.Gen9 ? typeof(CUI_COM_FUNCTIONS) : typeof(DD_ESCAPE_FUNC), escapeHeader.uiMinorEscapeCode);
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("InvokeDriverEscape->D3DKMTEscape failed. Escape Code:" + escapeName + ":" + escapeHeader.uiMinorEscapeCode + " Error Code: " + errorCode180 + ":0x" + strErrCode, LogLevel.Error);
                }
                // The reply is copied back even when the escape failed, so EscapeData is still
                // overwritten and callers must check the returned status before trusting it. Only
                // the payload after the header is kept.
                Marshal.Copy(driverData, SendData, 0, (int)driverEscape.PrivateDriverDataSize);
                Array.Copy(SendData, EscapeHeaderSize, dataInBytes, 0, rawDataSize);

                if (!bRawData)
                {
                    // Raw-data callers skip this step because their reply is already in the shared
                    // rawData array.
                    EscapeData = DriverInterface<T>.GetStructure(dataInBytes);
                }
                Marshal.FreeHGlobal(driverData);
                GfxDeviceAdapter.CloseAdapter(driverEscape.hAdapter);
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast or a short array, becomes Unsuccessful,
                // and its message is logged with the escape code.
                ntStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("InvokeDriverEscape Call failed. Enum Value: " + escapeHeader.uiMinorEscapeCode + " Exception: " + ex.Message, LogLevel.Error);
            }
            return ntStatus;
        }
        /// <summary>
        /// Invokes the driver escape power.
        /// </summary>
        /// <param name="AdapterID">The adapter identifier.</param>
        /// <param name="EscapeData">The escape data.</param>
        /// <param name="bRawData"></param>
        /// <returns></returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Exception type is not known so we need to all types")]
        public static NativeMethods.NTStatus InvokeDriverEscapePower(LUID AdapterID, ref T EscapeData, bool bRawData = false)
        {
            // Sends the marshalled T alone as the private data, with no GFX_ESCAPE_HEADER in front
            // of it; a failed escape status is returned without being logged.
            NativeMethods.NTStatus ntStatus;
            try
            {
                D3DKMT_ESCAPE driverEscape = new D3DKMT_ESCAPE();
                driverEscape.hAdapter = GfxDeviceAdapter.OpenAdapter(AdapterID);
                if (driverEscape.hAdapter == 0)
                {
                    return NativeMethods.NTStatus.InvalidDisplayAdapter;
                }
                driverEscape.Type = D3DKMT_ESCAPETYPE.D3DKMT_ESCAPE_DRIVERPRIVATE;
                int iSize = 0;
                // Marshal.SizeOf on the boxed value gives the same size as SizeOf(typeof(T)), so
                // the buffer and the struct match byte for byte.
                iSize = Marshal.SizeOf(EscapeData);
                driverEscape.PrivateDriverDataSize = (uint)iSize;
                byte[] aux = GetByteArray(EscapeData);
                byte[] aux2 = new byte[driverEscape.PrivateDriverDataSize];
                Array.Copy(aux, aux2, driverEscape.PrivateDriverDataSize);
                IntPtr AuxPtr = Marshal.AllocHGlobal((int)driverEscape.PrivateDriverDataSize);
                Marshal.Copy(aux2, 0, AuxPtr, (int)driverEscape.PrivateDriverDataSize);
                driverEscape.pPrivateDriverData = AuxPtr;

                ntStatus = NativeMethods.D3DKMTEscape(ref driverEscape);
                Marshal.Copy(AuxPtr, aux2, 0, (int)driverEscape.PrivateDriverDataSize);
                Array.Copy(aux2, aux, iSize);
                // Here bRawData only suppresses the conversion back: aux is a local array, so with
                // bRawData set the reply is discarded and EscapeData keeps what the caller passed
                // in.
                if (!bRawData)
                {
                    EscapeData = DriverInterface<T>.GetStructure(aux);
                }
                Marshal.FreeHGlobal(AuxPtr);
                GfxDeviceAdapter.CloseAdapter(driverEscape.hAdapter);
            }
            catch (Exception ex)
            {
                ntStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("InvokeDriverEscapePower Call failed. " + ex.Message, LogLevel.Error);
            }
            return ntStatus;
        }
        /// <summary>
        /// Invokes the driver escape KMD.
        /// </summary>
        /// <param name="AdapterID">The adapter identifier.</param>
        /// <param name="kmdEscapeData">The KMD escape data.</param>
        /// <returns></returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Exception type is not known so we need to all types")]
        public static NativeMethods.NTStatus InvokeDriverEscapeKMD(LUID AdapterID, ref T kmdEscapeData)
        {
            // Uses the same single-buffer exchange as InvokeDriverEscapePower, but the reply is
            // always converted back into kmdEscapeData, even when the escape status is a failure.
            NativeMethods.NTStatus ntStatus;
            try
            {
                D3DKMT_ESCAPE driverEscape = new D3DKMT_ESCAPE();
                driverEscape.hAdapter = GfxDeviceAdapter.OpenAdapter(AdapterID);
                if (driverEscape.hAdapter == 0)
                {
                    return NativeMethods.NTStatus.InvalidDisplayAdapter;
                }
                driverEscape.Type = D3DKMT_ESCAPETYPE.D3DKMT_ESCAPE_DRIVERPRIVATE;
                int iSize = 0;
                iSize = Marshal.SizeOf(kmdEscapeData);
                driverEscape.PrivateDriverDataSize = (uint)iSize;
                byte[] byteEscapeData = GetByteArray(kmdEscapeData);
                IntPtr hObject = Marshal.AllocHGlobal((int)driverEscape.PrivateDriverDataSize);
                Marshal.Copy(byteEscapeData, 0, hObject, (int)driverEscape.PrivateDriverDataSize);
                driverEscape.pPrivateDriverData = hObject;
                ntStatus = NativeMethods.D3DKMTEscape(ref driverEscape);
                Marshal.Copy(hObject, byteEscapeData, 0, (int)driverEscape.PrivateDriverDataSize);
                kmdEscapeData = DriverInterface<T>.GetStructure(byteEscapeData);
                Marshal.FreeHGlobal(hObject);
                GfxDeviceAdapter.CloseAdapter(driverEscape.hAdapter);
            }
            catch (Exception ex)
            {
                ntStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("InvokeDriverEscapePower Call failed. " + ex.Message, LogLevel.Error); ;
            }
            return ntStatus;
        }
    }
}
