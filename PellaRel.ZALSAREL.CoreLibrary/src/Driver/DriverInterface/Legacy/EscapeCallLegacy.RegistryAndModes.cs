/*
 * Sends driver escape calls to one adapter and turns the results into model types. Each method
 * fills a native argument struct, builds a header with GetDisplayHeader for a function code, sends
 * both through DriverInterface<T>.InvokeDriverEscape on AdapterID, and copies fields back out. The
 * registry getters and setters share one argument struct per value type and differ in Action and
 * in which fields are filled. GetDisplayTiming, QueryModeTable and GetCustomScaling first query
 * the current topology, find the path whose ulTargetId matches the display ID, and then send a
 * second escape built from that topology. Failure handling varies: some methods return the status,
 * some return null or a default object, GetSystemInformation rethrows, and QueryModeTable turns
 * exceptions into InvalidDisplayAdapter.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

using System;
using System.Collections.Generic;


namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// GetSystemInformation
        /// </summary>
        /// <param name="gcpSystemInfo">GCP system info struct to return</param>
        /// <returns></returns>
        public NativeMethods.NTStatus GetSystemInformation(ref GCPSystemInformation gcpSystemInfo)
        {
            // status is assigned only inside the try, and the catch always throws, so the final
            // return runs only after the escape has completed.
            NativeMethods.NTStatus status;
            try
            {
                CUI_ESC_GET_SYSTEM_INFO_ARGS pQueryArgs = new CUI_ESC_GET_SYSTEM_INFO_ARGS();
                GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SYSTEM_INFO);
                status = DriverInterface<CUI_ESC_GET_SYSTEM_INFO_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);

                // Fields are copied out only on Success, so on failure gcpSystemInfo keeps
                // whatever the caller passed in.
                if (status == NativeMethods.NTStatus.Success)
                {
                    gcpSystemInfo.DVMTMemSize.ulInUseVidMemSize = pQueryArgs.dvmtMemSize.ulInUseVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulMaxVidMemSize = pQueryArgs.dvmtMemSize.ulMaxVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulMinVidMemSize = pQueryArgs.dvmtMemSize.ulMinVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulSystemMemTotal = pQueryArgs.dvmtMemSize.ulSystemMemTotal;
                    gcpSystemInfo.FeatureList = pQueryArgs.ulskuFeatureList;

                    gcpSystemInfo.OSInfo.WDDMVer = pQueryArgs.stOSInfo.ulWDDMVer;
                    // VMSSupport is reset to false first, so only a byte of exactly 0x01 makes it
                    // true; 0x00, 0x02 or any other value gives false.
                    gcpSystemInfo.OSInfo.VMSSupport = false;
                    if (pQueryArgs.stOSInfo.bVMSSupport == 0x01)
                    {
                        gcpSystemInfo.OSInfo.VMSSupport = true;
                    }
                    // The GOP version is built by ParseGOPVersion from the BIOS GOP version type
                    // and build number fields rather than copied as a single value.
                    gcpSystemInfo.GOPVersion = ParseGOPVersion(pQueryArgs.stBiosGopInfo.versionType, pQueryArgs.stBiosGopInfo.ucBuildNum);
                    // The platform, family and CPU IDs are cast straight to managed enums without
                    // a range check, so a driver value outside an enum's defined names survives as
                    // an unnamed numeric enum value.
                    gcpSystemInfo.GcpPlatformInfo.PlatformType = (PLATFORM_TYPE)pQueryArgs.stChipSetInfo.ePlatformType;
                    gcpSystemInfo.GcpPlatformInfo.ProductFamily = (GFX_PRODUCT_FAMILY)pQueryArgs.stChipSetInfo.eChipsetFamily;
                    gcpSystemInfo.GcpPlatformInfo.CPUType = (INTEL_CPUTYPE)pQueryArgs.stCPUInfo.eCPU_ID;
                    gcpSystemInfo.GcpPlatformInfo.AdapterString = pQueryArgs.stCPUInfo.wcAdpterType;
                }
            }
            catch (Exception e)
            {
                // Logs, then throws a new plain Exception whose message joins the original message
                // and the inner exception text; the original exception type and stack trace are
                // not carried, so callers can only catch Exception.
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetSystemInformation. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
                throw new Exception(e.Message + e.InnerException?.ToString());
            }
            return status;
        }
        /// <summary>
        /// GetRegistryDWORD
        /// </summary>
        /// <param name="regDword">RegDword info</param>
        /// <param name="retValue">DWORD value to return</param>
        /// <returns></returns>
        public NativeMethods.NTStatus GetRegistryDWORD(GCPRegAccess regDword, ref uint retValue)
        {
            CUI_ESC_REGISTRY_DWORD_ARGS pQueryArgs = new CUI_ESC_REGISTRY_DWORD_ARGS();
            pQueryArgs.Action = 1; //SB_REG_GET_VALUE; // eGfxEscRegistryAction = SB_REG_GET_VALUE

            // ValueName and Location come from the caller's GCPRegAccess, and Location is cast to
            // CUI_ESC_REG_LOC without validation.
            pQueryArgs.pwszValueName = regDword.ValueName;
            pQueryArgs.eLocation = (CUI_ESC_REG_LOC)regDword.Location;

            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_DWORD);

            NativeMethods.NTStatus status = DriverInterface<CUI_ESC_REGISTRY_DWORD_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);
            // retValue is written even when status is not Success, so callers must check the
            // returned status before trusting the value.
            retValue = pQueryArgs.dwValue;
            return status;
        }

        /// <summary>
        /// GetRegistryBinary
        /// </summary>
        /// <param name="regBinary">regBinary info</param>
        /// <param name="retValue">Binary value to return</param>
        /// <returns></returns>
        public NativeMethods.NTStatus GetRegistryBinary(GCPRegAccess regBinary, ref byte[] retValue)
        {
            CUI_ESC_REGISTRY_BINARY_ARGS pQueryArgs = new CUI_ESC_REGISTRY_BINARY_ARGS();
            pQueryArgs.Action = 1; //SB_REG_GET_VALUE; // eGfxEscRegistryAction = SB_REG_GET_VALUE
            // The request is built like the DWORD read, with dwSize taken from regBinary.Size;
            // unlike SetRegistryBinary, buffer is not assigned before the call.
            pQueryArgs.pwszValueName = regBinary.ValueName;
            pQueryArgs.eLocation = (CUI_ESC_REG_LOC)regBinary.Location;
            pQueryArgs.dwSize = regBinary.Size;

            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_BINARY);

            NativeMethods.NTStatus status = DriverInterface<CUI_ESC_REGISTRY_BINARY_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);
            // retValue receives the struct's buffer as it comes back, regardless of status, and
            // its length is whatever the returned struct holds, not necessarily regBinary.Size.
            retValue = pQueryArgs.buffer;
            return status;
        }

        /// <summary>
        /// SetRegistryDWORD
        /// </summary>
        /// <param name="regDword">RegDword info</param>
        /// <param name="value">DWORD value to set</param>
        /// <returns></returns>
        public NativeMethods.NTStatus SetRegistryDWORD(GCPRegAccess regDword, uint value)
        {
            CUI_ESC_REGISTRY_DWORD_ARGS pQueryArgs = new CUI_ESC_REGISTRY_DWORD_ARGS();
            // The getters hard-code 1 for Action, but the setters take it from SET_REG_VALUE; the
            // struct is the same one GetRegistryDWORD uses, with dwValue now filled for the write.
            pQueryArgs.Action = SET_REG_VALUE; //SB_REG_SET_VALUE; //eGfxEscRegistryAction = SB_REG_SET_VALUE
                     
            pQueryArgs.pwszValueName = regDword.ValueName;
            pQueryArgs.eLocation = (CUI_ESC_REG_LOC)regDword.Location;
            pQueryArgs.dwValue = value;

            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_DWORD);

            // The driver status is returned directly, and any exception from InvokeDriverEscape
            // reaches the caller unchanged.
            return DriverInterface<CUI_ESC_REGISTRY_DWORD_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);
        }

        /// <summary>
        /// SetRegistryBinary
        /// </summary>
        /// <param name="regBinary">regBinary info</param>
        /// <param name="value">Byte array value to set</param>
        /// <returns></returns>

        public NativeMethods.NTStatus SetRegistryBinary(GCPRegAccess regBinary, byte[] value)
        {
            CUI_ESC_REGISTRY_BINARY_ARGS pQueryArgs = new CUI_ESC_REGISTRY_BINARY_ARGS();
            pQueryArgs.Action = SET_REG_VALUE;  //SB_REG_SET_VALUE; //eGfxEscRegistryAction = SB_REG_SET_VALUE
            pQueryArgs.pwszValueName = regBinary.ValueName;
            pQueryArgs.eLocation = (CUI_ESC_REG_LOC)regBinary.Location;
            pQueryArgs.dwSize = regBinary.Size;
            // The buffer is always 2048 bytes whatever Size is; only the first Size bytes come
            // from value and the rest stay zero, e.g. Size 16 copies value[0..15] and leaves 2032
            // zero bytes.
            pQueryArgs.buffer = new byte[2048];
            // Size must be no larger than both 2048 and value.Length, or Array.Copy throws
            // ArgumentException before any escape is sent; a null value throws
            // ArgumentNullException.
            Array.Copy(value, pQueryArgs.buffer, (int)regBinary.Size);

            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_BINARY);

            return DriverInterface<CUI_ESC_REGISTRY_BINARY_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);
        }

        /// <summary>
        /// GetEDID
        /// </summary>
        /// <param name="displayID">display Unique id</param>
        /// <param name="edid">EDID value to return</param>
        /// <returns></returns>
        public NativeMethods.NTStatus GetEDID(int displayID, uint blockNum, ref byte[] edid)
        {
            DisplayDataLegacy.CUI_ESC_GET_EDID_ARGS pEDIDQueryArgs = new DisplayDataLegacy.CUI_ESC_GET_EDID_ARGS();
            pEDIDQueryArgs.ulDisplayUID = displayID;
            // Only one EDID block is requested per call, selected by blockNum, so reading several
            // blocks takes one call per block.
            pEDIDQueryArgs.ulEdidBlockNum = blockNum;
            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_EDID);

            NativeMethods.NTStatus status = DriverInterface<DisplayDataLegacy.CUI_ESC_GET_EDID_ARGS>.InvokeDriverEscape(AdapterID, header, ref pEDIDQueryArgs, false);
            // edid is overwritten with EdidData even when the status reports failure.
            edid = pEDIDQueryArgs.EdidData;
            return status;
        }

        /// <summary>
        /// DetectDisplays
        /// </summary>
        /// <param name="numDevice">number of devices connected</param>
        /// <returns></returns>
        public NativeMethods.NTStatus DetectDisplays(ref uint numDevice)
        {
            DisplayDataLegacy.CUI_ESC_DETECT_DEVICE_ARGS pQueryArgs = new DisplayDataLegacy.CUI_ESC_DETECT_DEVICE_ARGS();
            // The detection flags are a fixed 0x01, and only the display count is read back from
            // the result.
            pQueryArgs.ulescDetectDeviceFlags = 0x01;
            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_DETECT_DEVICE);

            NativeMethods.NTStatus status = DriverInterface<DisplayDataLegacy.CUI_ESC_DETECT_DEVICE_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);


            if (status == NativeMethods.NTStatus.Success)
            {
                // numDevice changes only on Success; on failure it keeps the caller's value.
                numDevice = pQueryArgs.DispList.nDisplays;
            }

            return status;
        }

        /// <summary>
        /// GetDisplayTiming
        /// </summary>
        /// <param name="displayID">display Unique id</param>
        /// <param name="width">display Width</param>
        /// <param name="height">display height</param>
        /// <param name="refreshRate">display refresh rate</param>
        /// <param name="bInterlaced">interlaced or not</param>
        /// <returns></returns>
        public DCVideoSignalInfo? GetDisplayTiming(int displayID, int width, int height, int refreshRate, bool bInterlaced)
        {
            // Two escapes are used: the current configuration supplies the topology, and the
            // rational refresh-rate conversion then returns timing for the mode patched into that
            // topology.
            DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS pQueryArgs = new DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();
            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);


            if (DriverInterface<DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false) == NativeMethods.NTStatus.Success)
            {
                // pathIndex defaults to 0, so if no path's ulTargetId equals displayID, the first
                // path in the topology is patched and its timing is returned.
                int pathIndex = 0;
                for (int ctr = 0; ctr < pQueryArgs.stTopology.ulNumOfPaths; ctr++)
                {
                    if (pQueryArgs.stTopology.stPathInfo[ctr].ulTargetId == displayID)
                    {
                        pathIndex = ctr;
                        break;
                    }
                }

                DisplayDataLegacy.CUI_ESC_CONVERT_RR_RATIONAL_ARGS pArgs = new DisplayDataLegacy.CUI_ESC_CONVERT_RR_RATIONAL_ARGS();
                // Starts from the queried topology so the other paths keep their current modes;
                // only the matched path's mode fields are overwritten below.
                pArgs.stTopology = pQueryArgs.stTopology;
                // Width, height and refresh rate are narrowed to ushort, e.g. 1920x1080 at 60 pass
                // unchanged, but a value above 65535 wraps (65536 becomes 0).
                pArgs.stTopology.stPathInfo[pathIndex].stModeInfo.usSourceX = (ushort)width;
                pArgs.stTopology.stPathInfo[pathIndex].stModeInfo.usSourceY = (ushort)height;
                pArgs.stTopology.stPathInfo[pathIndex].stModeInfo.usRefreshRate = (ushort)refreshRate;
                // The compensation field is set to the fixed value 0x40 for the requested mode.
                pArgs.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.usCompensation = 0x40;
                // Scan-line order starts as progressive and becomes interlaced only when
                // bInterlaced is true.
                pArgs.stTopology.stPathInfo[pathIndex].stModeInfo.eScanLineOrder = DisplayDataLegacy.CUI_ESC_SCAN_LINE_ORDER.PROGRESSIVE;
                if (bInterlaced)
                {
                    pArgs.stTopology.stPathInfo[pathIndex].stModeInfo.eScanLineOrder = DisplayDataLegacy.CUI_ESC_SCAN_LINE_ORDER.INTERLACED;
                }
                header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CONVERT_RR_RATIONAL);

                // Success is judged from the returned rational values that follow rather than from
                // this call's status.
                DriverInterface<DisplayDataLegacy.CUI_ESC_CONVERT_RR_RATIONAL_ARGS>.InvokeDriverEscape(AdapterID, header, ref pArgs, false);

                // Both vertical sync parts must be nonzero, so a zero denominator never reaches
                // callers, e.g. 60000/1001 gives a result, while 0/1 or 60/0 returns null.
                if (pArgs.stRR_RationalInfo[pathIndex].ulVSyncNumerator != 0 &&
                    pArgs.stRR_RationalInfo[pathIndex].ulVSyncDenominator != 0)
                {
                    DCVideoSignalInfo DC_signalInfo = new DCVideoSignalInfo();

                    // The horizontal sync, pixel rate and sizes are copied without zero checks of
                    // their own; only the vertical sync pair gates the result.
                    DC_signalInfo.vSyncFreq.numerator = pArgs.stRR_RationalInfo[pathIndex].ulVSyncNumerator;
                    DC_signalInfo.vSyncFreq.denominator = pArgs.stRR_RationalInfo[pathIndex].ulVSyncDenominator;
                    DC_signalInfo.hSyncFreq.numerator = pArgs.stRR_RationalInfo[pathIndex].ulHSyncNumerator;
                    DC_signalInfo.hSyncFreq.denominator = pArgs.stRR_RationalInfo[pathIndex].ulHSyncDenominator;
                    DC_signalInfo.pixelRate = pArgs.stRR_RationalInfo[pathIndex].ulPixelRate;
                    DC_signalInfo.activeSize.cx = pArgs.stRR_RationalInfo[pathIndex].ulHActive;
                    DC_signalInfo.activeSize.cy = pArgs.stRR_RationalInfo[pathIndex].ulVActive;
                    DC_signalInfo.totalSize.cx = pArgs.stRR_RationalInfo[pathIndex].ulHTotal;
                    DC_signalInfo.totalSize.cy = pArgs.stRR_RationalInfo[pathIndex].ulVTotal;

                    return DC_signalInfo;
                }
            }

            // null means either that the configuration query failed or that the conversion gave no
            // usable vertical sync rate.
            return null;
        }

        /// <summary>
        /// QueryModeTable
        /// </summary>
        /// <param name="driverModeTable">driver mode table for the display</param>
        /// <param name="pinnedDisplays">pinned display list</param>
        /// <returns></returns>
        public NativeMethods.NTStatus QueryModeTable(ref DriverModeTable driverModeTable, List<PinnedDisplay> pinnedDisplays)
        {
            NativeMethods.NTStatus retStatus;
            try
            {
                DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS pQueryArgs = new DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();
                GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);

                NativeMethods.NTStatus status = DriverInterface<DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);
                if (status != NativeMethods.NTStatus.Success)
                {
                    return status;
                }
                // retStatus stays InvalidDisplayAdapter if no path's ulTargetId matches
                // driverModeTable.displayID, so an unknown display gets that status rather than
                // Success.
                retStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;
                uint numOfPaths = pQueryArgs.stTopology.ulNumOfPaths;
                for (uint pathIndex = 0; pathIndex < numOfPaths; pathIndex++)
                {
                    // The loop does not break, so if several paths share the target ID, each one
                    // is queried and the last one's ModeTable and status are kept.
                    if (driverModeTable.displayID == pQueryArgs.stTopology.stPathInfo[pathIndex].ulTargetId)
                    {
                        DisplayDataLegacy.CUI_ESC_QUERY_MODE_TABLE_ARGS modeTableArgs = new DisplayDataLegacy.CUI_ESC_QUERY_MODE_TABLE_ARGS();
                        modeTableArgs.stCuiTopology = pQueryArgs.stTopology;
                        // The path's original mode info type is saved so it can be written back
                        // after the detailed query.
                        DisplayDataLegacy.CUI_ESC_MODE_INFO_TYPE modeType = pQueryArgs.stTopology.stPathInfo[pathIndex].eModeInfoType;
                        // The first pass asks only for the number of modes, and ulNumOfModes from
                        // that answer sizes the buffer for the second pass.
                        modeTableArgs.stCuiTopology.stPathInfo[pathIndex].eModeInfoType = DisplayDataLegacy.CUI_ESC_MODE_INFO_TYPE.MODE_LIST_NUM_ONLY_QUERIED;

                        header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_MODE_TABLE);
                        retStatus = DriverInterface<DisplayDataLegacy.CUI_ESC_QUERY_MODE_TABLE_ARGS>.InvokeDriverEscape(AdapterID, header, ref modeTableArgs, false);
                        // A Success with zero modes is logged as an error, but retStatus stays
                        // Success, so the caller gets Success with ModeTable left as it was.
                        if (retStatus == NativeMethods.NTStatus.Success && modeTableArgs.ulNumOfModes > 0)
                        {
                            // The second pass switches the same request to full mode details.
                            modeTableArgs.stCuiTopology.stPathInfo[pathIndex].eModeInfoType = DisplayDataLegacy.CUI_ESC_MODE_INFO_TYPE.MODE_LIST_DETAILS_QUERIED;
                            // Sizes come from Marshal.SizeOf, which gives the unmanaged layout
                            // sizes that the raw buffer is split by.
                            uint modeTableSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DisplayDataLegacy.CUI_ESC_QUERY_MODE_TABLE_ARGS));
                            uint modeInfoSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DisplayDataLegacy.CUI_ESC_MODE_INFO));
                            byte[] bytes = DriverInterface<DisplayDataLegacy.CUI_ESC_QUERY_MODE_TABLE_ARGS>.GetByteArray(modeTableArgs);
                            RAWDATA rawData = new RAWDATA();
                            // The raw buffer holds the args struct followed by one
                            // CUI_ESC_MODE_INFO per mode; with a 1000-byte args struct, 24-byte
                            // mode entries and 3 modes, dwSize is 1000 + 24*3 = 1072.
                            rawData.dwSize = modeTableSize + modeInfoSize * modeTableArgs.ulNumOfModes;
                            rawData.rawData = new byte[rawData.dwSize];
                            // Only the leading args part is filled from the marshalled request,
                            // carrying the topology and the details request type; the mode area
                            // starts zeroed.
                            System.Array.Copy(bytes, 0, rawData.rawData, 0, modeTableSize);

                            // The whole buffer goes out under the same mode-table function code,
                            // and on success rawData.rawData is read back as the args part
                            // followed by the mode entries.
                            retStatus = GetRawData(CUI_COM_FUNCTIONS.COM_ESC_QUERY_MODE_TABLE, ref rawData);
                            if (retStatus == NativeMethods.NTStatus.Success)
                            {
                                // The args part is copied back and unmarshalled again, so
                                // ulNumOfModes now reflects the second answer and bounds the loop;
                                // a count larger than the buffer makes the copy below throw, which
                                // the catch turns into InvalidDisplayAdapter.
                                System.Array.Copy(rawData.rawData, 0, bytes, 0, modeTableSize);
                                modeTableArgs = DriverInterface<DisplayDataLegacy.CUI_ESC_QUERY_MODE_TABLE_ARGS>.GetStructure(bytes);

                                // One scratch array is reused for every mode, and GetStructure
                                // reads a fresh value from it on each iteration.
                                byte[] modeBytes = new byte[modeInfoSize];
                                // ModeTable is replaced rather than appended to, so any earlier
                                // entries are discarded.
                                driverModeTable.ModeTable = new List<DriverModeInfo>();
                                for (uint i = 0; i < modeTableArgs.ulNumOfModes; i++)
                                {
                                    // Entry i starts right after the args part; in the example
                                    // above, mode 2 starts at 1000 + 2*24 = 1048.
                                    uint index = modeTableSize + i * modeInfoSize;
                                    Array.Copy(rawData.rawData, index, modeBytes, 0, modeInfoSize);

                                    DisplayDataLegacy.CUI_ESC_MODE_INFO mode = DriverInterface<DisplayDataLegacy.CUI_ESC_MODE_INFO>.GetStructure(modeBytes);

                                    DriverModeInfo modeInfo = new DriverModeInfo();
                                    modeInfo.usSourceX = mode.usSourceX;
                                    modeInfo.usSourceY = mode.usSourceY;
                                    modeInfo.usRefreshRate = mode.usRefreshRate;
                                    modeInfo.usCompensation = mode.stCompensationCaps.usCompensation;
                                    // Both flags start false and are set only when the driver
                                    // reports interlaced scan order or the timing lookup returns a
                                    // value.
                                    modeInfo.bHasTimingInfo = false;
                                    modeInfo.bInterlaced = false;
                                    if(mode.eScanLineOrder == DisplayDataLegacy.CUI_ESC_SCAN_LINE_ORDER.INTERLACED )
                                    {
                                        modeInfo.bInterlaced = true;
                                    }
                                    // Every mode costs a further timing lookup through
                                    // GetTargetTiming for this path; a null result leaves
                                    // bHasTimingInfo false and timingInfo at its default.
                                    DCVideoSignalInfo? timingInfo = GetTargetTiming(pathIndex, modeInfo);

                                    if (timingInfo != null)
                                    {
                                        modeInfo.bHasTimingInfo = true;
                                        modeInfo.timingInfo = timingInfo.Value;
                                    }
                                    driverModeTable.ModeTable.Add(modeInfo);
                                }

                                pQueryArgs.stTopology.stPathInfo[pathIndex].eModeInfoType = modeType;
                            }
                            else
                            {
                                // retStatus keeps the failure code from GetRawData, and that code
                                // is what the method returns.
                                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("QueryModeTable - Unable to query driver mode", LogLevel.Error);
                            }
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<EscapeCallLegacy>("QueryModeTable - No modes found for the display", LogLevel.Error);
                        }
                    }
                }

            }
            catch(Exception e)
            {
                // Any exception, including one from the array copies above, is logged and reported
                // as InvalidDisplayAdapter instead of being rethrown, unlike in
                // GetSystemInformation.
                retStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("QueryModeTable. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            return retStatus;
        }

        /// <summary>
        /// GetCustomScaling
        /// </summary>
        /// <param name="displayID">display Unique id</param>
        /// <returns></returns>
        public CustomScaling GetCustomScaling(int displayID)
        {
            // returnValue is created up front and is filled either from the matching path or with
            // the unsupported defaults at the end.
            CustomScaling returnValue = new CustomScaling();
            DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS pQueryArgs = new DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();
            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);

            NativeMethods.NTStatus status = DriverInterface<DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);
            // numOfPaths is read before status is checked, and the branch needs both Success and
            // at least one path.
            uint numOfPaths = pQueryArgs.stTopology.ulNumOfPaths;
            if (status == NativeMethods.NTStatus.Success && numOfPaths > 0)
            {
                for (int pathIndex = 0; pathIndex < numOfPaths; pathIndex++)
                {
                    // Every path, not just the requested one, is marked for a scaling query before
                    // the compensation escape is sent.
                    pQueryArgs.stTopology.stPathInfo[pathIndex].eModeInfoType = DisplayDataLegacy.CUI_ESC_MODE_INFO_TYPE.MODE_INFO_SCALING_QUERIED;
                }
                header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_COMPENSATION_IN_TOPOLOGY);

                // The same args struct is sent under the compensation-in-topology code, and the
                // path search below reads its results from that struct in place.
                DriverInterface<DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, header, ref pQueryArgs, false);
                for (int pathIndex = 0; pathIndex < numOfPaths; pathIndex++)
                {
                    // The first path whose ulTargetId equals displayID produces the result and
                    // ends the method.
                    if (pQueryArgs.stTopology.stPathInfo[pathIndex].ulTargetId == displayID)
                    {
                        returnValue.bSupported = true;
                        returnValue.displayID = displayID;
                        // The current custom scaling X and Y are reported whether or not scaling
                        // is enabled.
                        returnValue.customScalingX = pQueryArgs.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.CustomCompX.ulCurrentCustomScaling;
                        returnValue.customScalingY = pQueryArgs.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.CustomCompY.ulCurrentCustomScaling;
                        // Only a compensation value of exactly 8 sets bEnabled; any other value
                        // leaves it as the new CustomScaling had it.
                        if (pQueryArgs.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.usCompensation == 8)
                        {
                            returnValue.bEnabled = true;
                        }
                        return returnValue;
                    }
                }
            }
            // Reached when the configuration query fails, there are no paths, or no path matches
            // displayID; the result then reports unsupported with zero scaling.
            returnValue.bSupported = false;
            returnValue.displayID = displayID;
            returnValue.customScalingX = 0;
            returnValue.customScalingY = 0;
            returnValue.bEnabled = false; 

            return returnValue;
        }

        /// <summary>
        /// SetCustomScaling
        /// </summary>
        /// <param name="scaling">scaling values</param>
        /// <param name="scalingOps">scaling Operation(apply, enable,disable)</param>
        /// <returns></returns>
        public NativeMethods.NTStatus SetCustomScaling(CustomScaling scaling, ScalingOps scalingOps)
        {
            // The null check logs and throws before any argument struct is built or escape is
            // sent.
            if (scaling == null)
            {
                LoggingServices.Instance.WriteLine<NativeMethods.NTStatus>("SetCustomScaling. Null", LogLevel.Error);
                throw new ArgumentNullException("scaling");
            }

            DisplayDataLegacy.CUI_ESC_SET_CUSTOM_SCALING_ARGS pArgs = new DisplayDataLegacy.CUI_ESC_SET_CUSTOM_SCALING_ARGS();

            // Only displayID is used for every operation; the scaling values matter only for
            // Apply.
            pArgs.ulDisplayUID = scaling.displayID;

            // Only Apply sends the X and Y values; Disable and Enable send just the operation type
            // and leave ulCustomScalingX and ulCustomScalingY at their struct defaults.
            if (scalingOps == ScalingOps.Apply)
            {
                pArgs.eCustomScalingOpType = DisplayDataLegacy.CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_APPLY;
                pArgs.ulCustomScalingX = scaling.customScalingX;
                pArgs.ulCustomScalingY = scaling.customScalingY;
            }
            else if (scalingOps == ScalingOps.Disable)
            {
                pArgs.eCustomScalingOpType = DisplayDataLegacy.CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_DISABLE;
            }
            else
            {
                // Any ScalingOps value other than Apply and Disable, including Enable, is sent as
                // the ENABLE operation.
                pArgs.eCustomScalingOpType = DisplayDataLegacy.CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_ENABLE;
            }

            // This call uses the SB_ESC_SET_CUSTOM_SCALING code and returns the driver status
            // directly.
            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_SET_CUSTOM_SCALING);

            return DriverInterface<DisplayDataLegacy.CUI_ESC_SET_CUSTOM_SCALING_ARGS>.InvokeDriverEscape(AdapterID, header, ref pArgs, false);
        }
    }
}
