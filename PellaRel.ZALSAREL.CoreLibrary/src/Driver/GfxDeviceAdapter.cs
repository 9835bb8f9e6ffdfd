/*
 * Finds display adapters and opens kernel graphics handles for them. Adapters are found by walking
 * present display device interfaces through SetupAPI, reading vendor, device and revision IDs from
 * each device path, and opening each path with D3DKMTOpenAdapterFromDeviceName to learn its LUID.
 * OpenAdapter matches a requested LUID that way and falls back to a display-DC route; a handle it
 * returns stays open until the caller passes it to CloseAdapter. GetConnectedAdapters and
 * QueryAdapterMemoryInfo close their own handles, while OpenAdapterFromDeviceName records each
 * adapter it probes in the static intelAdapterID field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System.Text.RegularExpressions;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver
{
    public static class GfxDeviceAdapter
    {
        /// <summary>
        /// Overwritten with each probed adapter's LUID during OpenAdapterFromDeviceName, so after a
        /// call it holds the matching LUID or the last one tried; every caller shares this one
        /// field.
        /// </summary>
        static LUID intelAdapterID = new LUID();

        /// <summary>
        /// Property code passed to SetupDiGetDeviceRegistryProperty to read an adapter's location
        /// text, which ParsePCILocationFromString turns into bus, device and function.
        /// </summary>
        private static uint SPDRP_LOCATION_INFORMATION = 0x0000000D;

        /// <summary>
        /// Returns the open handle of the first adapter whose LUID low part equals adapterID's, or
        /// 0 when none matches or anything throws. By default only interface paths with vendor ID
        /// 8086 are tried; openNonIntel lets every vendor through. Non-matching handles are closed
        /// as they are found, and the matching one is left open for the caller to close.
        /// </summary>
        public static uint OpenAdapterFromDeviceName(LUID adapterID, bool openNonIntel = false)
        {
            uint hAdapter = 0;
            try
            {
                var gfxAdapterPath = string.Empty;
#pragma warning disable CA1806 // Do not ignore method results due to Native API.
                var hwndDevInfo = NativeMethods.SetupDiGetClassDevs(ref NativeConstants.GUID_DISPLAY_DEVICE_ARRIVAL,
                    0, IntPtr.Zero, (uint)(DigCodes.DIGCF_PRESENT | DigCodes.DIGCF_DEVICEINTERFACE));
#pragma warning restore CA1806 // Do not ignore method results

                // SetupDiGetClassDevs reports failure as INVALID_HANDLE_VALUE (-1); then nothing
                // is enumerated and 0 is returned.
                if (hwndDevInfo.ToInt64() != -1)
                {
                    uint deviceIndex = 0;
                    PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVICE_INTERFACE_DATA devInterfaceData = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVICE_INTERFACE_DATA();
                    devInterfaceData.cbSize = Marshal.SizeOf(devInterfaceData);

                    // Stops when the enumeration call returns false past the last interface. The
                    // index is advanced first, so an interface whose detail lookup fails is simply
                    // skipped.
                    while (NativeMethods.SetupDiEnumDeviceInterfaces(hwndDevInfo, IntPtr.Zero, ref NativeConstants.GUID_DISPLAY_DEVICE_ARRIVAL, deviceIndex, ref devInterfaceData))
                    {
                        deviceIndex++;
                        const uint RequiredBufferSize = 256;
                        uint RequiredLengthOut = 0;

                        PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVINFO_DATA DeviceInfoData = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVINFO_DATA();
                        DeviceInfoData.cbSize = Marshal.SizeOf(DeviceInfoData);
                        PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVICE_INTERFACE_DETAIL_DATA();
                        // SetupAPI expects cbSize to be the size of the fixed header, not of the
                        // whole managed structure: 8 in a 64-bit process, and 4 plus one character
                        // otherwise.
                        deviceInterfaceDetailData.cbSize = (IntPtr.Size == 8) ? 8 : 4 + Marshal.SystemDefaultCharSize;

#pragma warning disable CA1806 // Do not ignore method results due to Native API.
                        if (NativeMethods.SetupDiGetDeviceInterfaceDetail(hwndDevInfo, ref devInterfaceData, ref deviceInterfaceDetailData, RequiredBufferSize, ref RequiredLengthOut, ref DeviceInfoData))
#pragma warning restore CA1806 // Do not ignore method results
                        {
                            var indexVenor = deviceInterfaceDetailData.DevicePath.IndexOf("ven_", StringComparison.Ordinal);
                            // Reads the four characters after the lowercase "ven_" marker: in a
                            // path containing "ven_8086&dev_abcd" the index points at 'v' and
                            // indexVenor + 4 starts at "8086". If fewer than four characters
                            // follow, Substring throws and the outer catch returns 0.
                            if (indexVenor != -1 && ((deviceInterfaceDetailData.DevicePath.Substring(indexVenor + 4, 4) == "8086") || openNonIntel))
                            {
                                gfxAdapterPath = deviceInterfaceDetailData.DevicePath;
                                if (!string.IsNullOrEmpty(gfxAdapterPath))
                                {
                                    var openDx = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_OPENADAPTERFROMDEVICENAME();
                                    openDx.hAdapter = 0;
                                    openDx.pDeviceName = gfxAdapterPath;
                                    // Opening by path fills in both the handle and the adapter's
                                    // LUID, which the match below compares.
                                    NativeMethods.D3DKMTOpenAdapterFromDeviceName(ref openDx);
                                    intelAdapterID = openDx.AdapterLuid;
                                    // Only the low 32 bits of the LUID are compared; HighPart is
                                    // not checked.
                                    if (intelAdapterID.LowPart == adapterID.LowPart)
                                    {
                                        hAdapter = openDx.hAdapter;
                                        break;
                                    }
                                    else
                                    {
                                        // Each probed adapter is closed right away, so at most the
                                        // one matching handle stays open.
                                        CloseAdapter(openDx.hAdapter);
                                    }
                                }
                                else
                                {
                                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("OpenAdapterFromDeviceName could not find Intel Adapter", LogLevel.Error);
                                }
                            }
                        }
                    }
                }

                // Runs whether the loop ended or broke on a match, releasing the device set in
                // both cases.
                NativeMethods.SetupDiDestroyDeviceInfoList(hwndDevInfo);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"OpenAdapterFromDeviceName: Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }
            return hAdapter;
        }

        /// <summary>
        /// Returns an open handle that the caller must pass to CloseAdapter, or 0. The device-name
        /// route tries only vendor 8086 paths here; the DC route runs only when it yields 0.
        /// </summary>
        public static uint OpenAdapter(LUID adapterID)
        {
            uint hAdapter = 0;
            try
            {
                hAdapter = OpenAdapterFromDeviceName(adapterID);

                if (hAdapter == 0)
                {
                    hAdapter = OpenAdapterFromHDC(adapterID);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"OpenAdapter: Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }
            return hAdapter;
        }

        /// <summary>
        /// Closes a handle from one of the open methods; the native status is ignored and
        /// exceptions are logged rather than passed to the caller.
        /// </summary>
        public static void CloseAdapter(uint hAdapter)
        {
            try
            {
                PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_CLOSEADAPTER closeAdapter = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_CLOSEADAPTER();
                closeAdapter.hAdapter = hAdapter;
#pragma warning disable CA1806 // Do not ignore method results due to Native API.
                NativeMethods.D3DKMTCloseAdapter(ref closeAdapter);
#pragma warning restore CA1806 // Do not ignore method results
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"CloseAdapter: Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }
        }

        //Backup method for opening the adapter, used when opening it from the device name fails.
        public static uint OpenAdapterFromHDC(LUID adapterID)
        {
            // Stays 0 unless a display device with vendor 8086 yields a DC for the requested
            // adapter and the final open from that DC returns status 0.
            uint hAdapter = 0;
            try
            {
                PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DISPLAY_DEVICE uDisplayDevice = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DISPLAY_DEVICE();
                uDisplayDevice.cb = Marshal.SizeOf(uDisplayDevice);
                int devIndex = 0;
                IntPtr hDC = IntPtr.Zero;

                // Walks display adapters by index until EnumDisplayDevices returns false; the same
                // structure, with cb set once, is refilled each time.
                while (NativeMethods.EnumDisplayDevices(null, devIndex, ref uDisplayDevice, 0))
                {
                    devIndex++;
                    // Device IDs here use the uppercase "VEN_" marker, unlike the lowercase
                    // interface paths; the four characters after it are the vendor ID.
                    int index = uDisplayDevice.DeviceID.IndexOf("VEN_", StringComparison.Ordinal);
                    if (uDisplayDevice.DeviceID.Substring(index + 4, 4) == "8086")
                    {
                        hDC = NativeMethods.CreateDC(null, uDisplayDevice.DeviceName, null, 0);
                        if (hDC != IntPtr.Zero)
                        {
                            // Keep this DC only if it belongs to the requested adapter; with no
                            // adapter requested (a zero LUID) the first one is kept.
                            if (adapterID.LowPart == 0 && adapterID.HighPart == 0) break;
                            PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_OPENADAPTERFROMHDC probe = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_OPENADAPTERFROMHDC();
                            probe.hDc = hDC;
                            // A throwaway open that reveals the DC's adapter LUID; its handle is
                            // closed at once. Unlike the device-name route, both LUID halves must
                            // match before the loop breaks with this DC still open.
                            if (NativeMethods.D3DKMTOpenAdapterFromHdc(ref probe) == 0)
                            {
                                CloseAdapter(probe.hAdapter);
                                if (probe.AdapterLuid.LowPart == adapterID.LowPart && probe.AdapterLuid.HighPart == adapterID.HighPart) break;
                            }
                            NativeMethods.DeleteDC(hDC);
                            // Clearing hDC after deleting it lets the check after the loop tell a
                            // kept DC from none: with no match, hDC is zero and 0 is returned.
                            hDC = IntPtr.Zero;
                        }
                    }
                }

                if (hDC != IntPtr.Zero)
                {
                    // Opens the adapter a second time from the kept DC; this handle is returned
                    // and the caller must close it, while the DC is deleted either way.
                    PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_OPENADAPTERFROMHDC openAdapterFromHdc = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_OPENADAPTERFROMHDC();
                    openAdapterFromHdc.hDc = hDC;
                    if (NativeMethods.D3DKMTOpenAdapterFromHdc(ref openAdapterFromHdc) == 0)
                    {
                        hAdapter = openAdapterFromHdc.hAdapter;
                    }
                    NativeMethods.DeleteDC(hDC);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"OpenAdapterFromHDC: Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }

            return hAdapter;
        }

        /// <summary>
        /// Takes the first three runs of decimal digits as bus, device and function, then
        /// classifies: bus 0 device 2 is Integrated, bus 3 is the discrete type, anything else
        /// ThirdParty. For example "PCI bus 3, device 0, function 0" gives 3, 0, 0 and the discrete
        /// type. Fewer than three numbers logs an error and returns the default location; null
        /// input or a number too large for int throws, is caught, and also yields a default one.
        /// </summary>
        public static PCILocation ParsePCILocationFromString(string location)
        {
            var pciLoc = new PCILocation();
            try
            {
                var parsedString = Regex.Matches(location, "([0-9]+)");
                if (parsedString.Count >= 3)
                {
                    pciLoc.Bus = int.Parse(parsedString[0].Groups[1].Value, CultureInfo.InvariantCulture);
                    pciLoc.Device = int.Parse(parsedString[1].Groups[1].Value, CultureInfo.InvariantCulture);
                    pciLoc.Function = int.Parse(parsedString[2].Groups[1].Value, CultureInfo.InvariantCulture);

                    if (pciLoc.Bus == 0 && pciLoc.Device == 2)
                    {
                        pciLoc.Type = AdapterType.Integrated;
                    }
                    else if (pciLoc.Bus == 3)
                    {
                        pciLoc.Type = AdapterType.IntelDiscrete;
                    }
                    else
                    {
                        pciLoc.Type = AdapterType.ThirdParty;
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("ParsePCILocationFromString: Unable to parse PCI Location.", LogLevel.Error);
                }

                return pciLoc;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"ParsePCILocationFromString: Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }

             return new PCILocation();
        }

        /// <summary>
        /// Rebuilds gfxAdapters with one entry per display device interface whose path has a "ven_"
        /// marker, except the two excluded device IDs. A null list is replaced and an existing one
        /// cleared, but only once the device set was obtained; if that fails the list is left as
        /// passed in. Each adapter is opened only to read its LUID and then closed, so entries
        /// carry the path and LUID, not a handle.
        /// </summary>
        public static void GetConnectedAdapters(ref List<GraphicsAdapterInfoPayload> gfxAdapters)
        {
            try
            {
#pragma warning disable CA1806 // Do not ignore method results due to Native API.
                var hwndDevInfo = NativeMethods.SetupDiGetClassDevs(ref NativeConstants.GUID_DISPLAY_DEVICE_ARRIVAL,
                    0, IntPtr.Zero, (uint)(DigCodes.DIGCF_PRESENT | DigCodes.DIGCF_DEVICEINTERFACE));
#pragma warning restore CA1806 // Do not ignore method results

                if (hwndDevInfo.ToInt64() != -1)
                {
                    uint deviceIndex = 0;
                    PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVICE_INTERFACE_DATA devInterfaceData = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVICE_INTERFACE_DATA();
                    devInterfaceData.cbSize = Marshal.SizeOf(devInterfaceData);
                    gfxAdapters = gfxAdapters == null ? new List<GraphicsAdapterInfoPayload>() : gfxAdapters;
                    gfxAdapters.Clear();

                    while (NativeMethods.SetupDiEnumDeviceInterfaces(hwndDevInfo, IntPtr.Zero, ref NativeConstants.GUID_DISPLAY_DEVICE_ARRIVAL, deviceIndex, ref devInterfaceData))
                    {
                        deviceIndex++;
                        const uint RequiredLength = 0;
                        const uint RequiredBufferSize = 256;
                        uint RequiredLengthOut = RequiredLength;
                        var propBuffer = new byte[RequiredBufferSize];
                        uint propertyTypeOut = 0;

                        PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVINFO_DATA DeviceInfoData = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVINFO_DATA();
                        DeviceInfoData.cbSize = Marshal.SizeOf(DeviceInfoData);
                        PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.SP_DEVICE_INTERFACE_DETAIL_DATA();
                        deviceInterfaceDetailData.cbSize = (IntPtr.Size == 8) ? 8 : 4 + Marshal.SystemDefaultCharSize;
#pragma warning disable CA1806 // Do not ignore method results due to Native API.
                        if (NativeMethods.SetupDiGetDeviceInterfaceDetail(hwndDevInfo, ref devInterfaceData, ref deviceInterfaceDetailData, RequiredBufferSize, ref RequiredLengthOut, ref DeviceInfoData))
#pragma warning restore CA1806 // Do not ignore method results
                        {
                            var indexVenor = deviceInterfaceDetailData.DevicePath.IndexOf("ven_", StringComparison.Ordinal);
                            if (indexVenor != -1)
                            {
                                var venID = deviceInterfaceDetailData.DevicePath.Substring(indexVenor + 4, 4);
                                // A missing marker leaves the text "unknown", which upper-casing
                                // below turns into "UNKNOWN". For "ven_8086&dev_abcd&...&rev_04"
                                // the IDs become "8086", "ABCD" and "04"; the revision takes two
                                // characters, the others four.
                                var dID = "unknown";
                                var indexDeviceId = deviceInterfaceDetailData.DevicePath.IndexOf("dev_", StringComparison.Ordinal);
                                if (indexDeviceId != -1)
                                {
                                    dID = deviceInterfaceDetailData.DevicePath.Substring(indexDeviceId + 4, 4);
                                }

                                var rID = "unknown";
                                var indexRevisionId = deviceInterfaceDetailData.DevicePath.IndexOf("rev_", StringComparison.Ordinal);
                                if (indexRevisionId != -1)
                                {
                                    rID = deviceInterfaceDetailData.DevicePath.Substring(indexRevisionId + 4, 2);
                                }

                                var gfxAdapterPath = deviceInterfaceDetailData.DevicePath;
                                if (!string.IsNullOrEmpty(gfxAdapterPath))
                                {
                                    var openDx = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_OPENADAPTERFROMDEVICENAME();
                                    openDx.hAdapter = 0;
                                    openDx.pDeviceName = gfxAdapterPath;
                                    NativeMethods.D3DKMTOpenAdapterFromDeviceName(ref openDx);
                                    var adapterPayload = new GraphicsAdapterInfoPayload();
                                    adapterPayload.AdapterPath = openDx.pDeviceName;
                                    adapterPayload.AdapterID = openDx.AdapterLuid;
                                    adapterPayload.VendorID = venID.ToUpper(CultureInfo.InvariantCulture);
                                    adapterPayload.DeviceID = dID.ToUpper(CultureInfo.InvariantCulture);
                                    adapterPayload.RevisionID = rID.ToUpper(CultureInfo.InvariantCulture);
                                    if (adapterPayload.VendorID == "8086")
                                    {
                                        adapterPayload.bIntelAdapter = true;
                                    }

                                    NativeMethods.SetupDiGetDeviceRegistryProperty(hwndDevInfo, ref DeviceInfoData, SPDRP_LOCATION_INFORMATION, out propertyTypeOut, propBuffer, RequiredBufferSize, out RequiredLengthOut);
                                    // The location property is read as UTF-16 text with trailing
                                    // NULs trimmed. If the read writes nothing, the buffer, new
                                    // for each interface, stays zeroed and gives an empty string,
                                    // which parses to a default location with an error logged.
                                    var pciLoc = System.Text.Encoding.Unicode.GetString(propBuffer).Trim('\0');

                                    adapterPayload.PciLocation = ParsePCILocationFromString(pciLoc);
                                    var videoDevices = new List<string>() { "7D1D" , "6240" } ;
                                    // IDs are compared after upper-casing, so "dev_7d1d" in a path
                                    // matches "7D1D"; such adapters are opened and closed but not
                                    // listed.
                                    if (!videoDevices.Contains(adapterPayload.DeviceID))
                                    {
                                        gfxAdapters.Add(adapterPayload);
                                    }
                                    CloseAdapter(openDx.hAdapter);
                                }
                                else
                                {
                                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("OpenAdapterFromDeviceName could not find Intel Adapter", LogLevel.Error);
                                }
                            }
                        }
                    }
                }

                NativeMethods.SetupDiDestroyDeviceInfoList(hwndDevInfo);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"OpenAdapterFromDeviceName: Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Opens the adapter for adapterID with every vendor allowed, asks the driver for segment
        /// sizes into an unmanaged buffer the size of the structure, and copies it out on status 0.
        /// Returns a zeroed structure when no adapter matches, the query fails or something throws;
        /// the finally block closes any opened handle and frees the buffer.
        /// </summary>
        public static D3DKMT_SEGMENTSIZEINFO QueryAdapterMemoryInfo(LUID adapterID)
        {
            D3DKMT_SEGMENTSIZEINFO segmentInfo = new D3DKMT_SEGMENTSIZEINFO();
            var hAdapter = OpenAdapterFromDeviceName(adapterID, true);
            IntPtr dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(segmentInfo));

            try
            {
                if (hAdapter != 0 && dataPtr != IntPtr.Zero)
                {
                    var queryAdapterInfo = new PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_QUERYADAPTERINFO();
                    queryAdapterInfo.hAdapter = hAdapter;
                    queryAdapterInfo.Type = KMTQUERYADAPTERINFOTYPE.KMTQAITYPE_GETSEGMENTSIZE;
                    queryAdapterInfo.pPrivateDriverData = dataPtr;
                    queryAdapterInfo.PrivateDriverDataSize = Marshal.SizeOf(typeof(PellaRel.ZALSAREL.CoreLibrary.Driver.Native.D3DKMT_SEGMENTSIZEINFO));
                    if ((uint)NativeMethods.D3DKMTQueryAdapterInfo(ref queryAdapterInfo) == 0)
                    {
                        segmentInfo = Marshal.PtrToStructure<D3DKMT_SEGMENTSIZEINFO>(dataPtr);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"OpenAdapterFromDeviceName: Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }
            finally
            {
                if (hAdapter != 0)
                {
                    CloseAdapter(hAdapter);
                }

                Marshal.FreeHGlobal(dataPtr);
            }

            return segmentInfo;
        }
    }
}
