/*
 * Sends display, power-header and system-information escape requests to the graphics driver of one
 * adapter, identified by AdapterID, and turns the replies into model objects or JSON strings.
 * DetectHardware is meant to run first: it probes the Control API, reads the driver's file and
 * escape versions into _escapeHeader, and then queries system information. GetDisplayHeader and
 * GetSystemInformation build their headers from those stored versions, so display escapes made
 * before DetectHardware carry whatever versions _escapeHeader held then. Mode queries go from
 * QueryModeTable through GetPinModeInfo to a raw reply that is split into target timings and
 * source modes. Many methods catch exceptions, log them and return a failure status or a default
 * result.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    public partial class EscapeCallYangra : IEscapeInterface
    {
        /// <summary>
        /// Only records the adapter; no driver call is made here, and ControlAPISupported stays
        /// false until DetectHardware gets a successful Control API initialization.
        /// </summary>
        public EscapeCallYangra(LUID adapterID)
        {
            AdapterID = adapterID;
            ControlAPISupported = false;
        }

        /// <summary>
        /// Every escape sent by this class is addressed to this adapter, so changing it redirects
        /// all later calls.
        /// </summary>
        public LUID AdapterID { get; set; }

        /// <summary>
        /// The file and escape versions are taken from _escapeHeader as DetectHardware left them,
        /// while the major code is fixed at 1 and the minor code is the requested display function.
        /// </summary>
        private GFX_ESCAPE_HEADER GetDisplayHeader(DD_ESCAPE_FUNC escapeFunc)
        {
            GFX_ESCAPE_HEADER escapeHeader = new GFX_ESCAPE_HEADER()
            {
                usFileVersion = _escapeHeader.usFileVersion,
                usEscapeVersion = _escapeHeader.usEscapeVersion,
                ulMajorEscapeCode = 1u,
                uiMinorEscapeCode = (uint)escapeFunc
            };
            return escapeHeader;
        }

        /// <summary>
        /// Unlike GetDisplayHeader, this uses fixed versions (escape 1, file 2) and major code 16,
        /// so it does not depend on DetectHardware having run.
        /// </summary>
        public GFX_ESCAPE_HEADER GetPowerHeaderEvent(PC_ESCAPE_OPERATION escapeFunc)
        {
            GFX_ESCAPE_HEADER escapeHeader = new GFX_ESCAPE_HEADER()
            {
                usEscapeVersion = 1,
                usFileVersion = 2,
                ulMajorEscapeCode = 16u,
                uiMinorEscapeCode = (uint)escapeFunc
            };
            return escapeHeader;
        }

        /// <summary>
        /// The header's Size is the byte count of KM_ESCAPE_INFO that follows the version-2 header,
        /// i.e. the whole struct minus the header itself. EscapeErrorType starts as Unsuccessful
        /// and is never set to success here.
        /// </summary>
        public KM_ESCAPE_INFO GetKMDHeader(KM_ESCAPE_OPERATION escapeFunc, Byte[] data, int dataSize)
        {
            KM_ESCAPE_INFO kmdEscapeHeader = new KM_ESCAPE_INFO();
            try
            {
                GFX_ESCAPE_HEADER_VER_2 header = new GFX_ESCAPE_HEADER_VER_2()
                {
                    Size = 0,
                    CheckSum = 0,
                    EscapeCode = 17u,
                    ulReserved = 0
                };

                header.Size = (uint)(Marshal.SizeOf(typeof(KM_ESCAPE_INFO)) - Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER_VER_2)));
                kmdEscapeHeader.Header = header;
                kmdEscapeHeader.EscapeOperation = escapeFunc;
                kmdEscapeHeader.EscapeErrorType = NTStatus.Unsuccessful;

                // Copy the data
                kmdEscapeHeader.EscapeData = new Byte[200];
                // EscapeData is always 200 bytes, so a dataSize above 200, above data.Length, or a
                // null data makes Array.Copy throw; the catch logs it and the returned struct
                // keeps its header and a zeroed payload.
                Array.Copy(data, kmdEscapeHeader.EscapeData, dataSize);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetKMDHeader Exception: " + ex.Message, LogLevel.Error);
            }

            return kmdEscapeHeader;
        }

        /// <summary>
        /// Sums the buffer as 64-bit words and keeps the low 32 bits of the total. Only whole words
        /// count: a BufferSize of 20 reads two words and ignores the last 4 bytes.
        /// </summary>
        public uint SumOfBufferData(IntPtr pBuffer, ulong BufferSize)
        {
            ulong Counter;
            ulong DwCounter = BufferSize / (ulong)sizeof(Int64);
            Int64 Address = (Int64)pBuffer;
            ulong RetVal = 0;

            for (Counter = 0; Counter < DwCounter; Counter++)
            {
                // Accumulate Value
                RetVal += (ulong)Marshal.ReadInt64((IntPtr)Address);

                // Increment the address
                Address += sizeof(Int64);
            }

            // Truncation example: words 0x1_0000_0002 and 0x3 sum to 0x1_0000_0005, which is
            // returned as 5.
            return (UInt32)RetVal;
        }

        public string GetDisplayHDMIInfo(uint DisplayId)
        {
            HDMIData hdmiInformation = new HDMIData();

            try
            {
                // INVALID is the result reported whenever the escape fails or throws; only a
                // successful reply replaces it.
                hdmiInformation.HDMIConstants = HDMIConstants.INVALID;
                //get header
                GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_QUERY_DISPLAY_DETAILS);
                DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS escapeData = new DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS()
                {
                    TargetId = (int)DisplayId
                };

                var status = DriverInterface<DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref escapeData, false);
                if (status == NTStatus.Success)
                {
                    hdmiInformation.Success = true;
                    // The connector value is compared by equality, so any value other than exactly
                    // the HDMI connector yields HDMI_NOTPRESENT.
                    if (escapeData.ConnectorInfo.ActiveConnectors == DD_CUI_ESC_CONNECTOR_TYPE.DD_CUI_ESC_CONNECTOR_HDMI)
                    {
                        hdmiInformation.HDMIConstants = HDMIConstants.HDMI_PRESENT;
                    }
                    else
                    {
                        hdmiInformation.HDMIConstants = HDMIConstants.HDMI_NOTPRESENT;
                    }
                }
                else
                {
                    // On failure Success is not set, and the JSON still carries INVALID so the
                    // caller can tell the cases apart.
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>($"GetDisplayHDMIInfo. Failed:", LogLevel.Error);
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>($"GetDisplayHDMIInfo - Gen11" + ex.Message, LogLevel.Error);
            }
            // A JSON string is returned in every path, including after an exception.
            return JsonConvert.SerializeObject(hdmiInformation);
        }

        public string GetDisplayHDCPInfo(uint DisplayId)
        {
            HDCPData hdcpInformation = new HDCPData();
            try
            {
                // Uses the same query-display-details escape as GetDisplayHDMIInfo but reads the
                // monitor's HDCP version instead of the connector.
                hdcpInformation.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;
                //get header
                GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_QUERY_DISPLAY_DETAILS);
                DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS escapeData = new DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS()
                {
                    TargetId = (int)DisplayId
                };

                var status = DriverInterface<DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref escapeData, false);
                if (status == NTStatus.Success)
                {
                    hdcpInformation.Success = true;
                    DD_CUI_ESC_HDCP_VERSION hdcpVersion = escapeData.DiagnosticInfo.HdcpVersionInfo.MonitorHdcpVersion;
                    hdcpInformation.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;
                    switch (hdcpVersion)
                    {
                        case DD_CUI_ESC_HDCP_VERSION.DD_CUI_ESC_INVALIDHDCPVERSION:
                            hdcpInformation.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;
                            break;
                        case DD_CUI_ESC_HDCP_VERSION.DD_CUI_ESC_HDCP1_4:
                            hdcpInformation.HDCPConstants = HDCPConstants.HDCP1_4;
                            break;
                        case DD_CUI_ESC_HDCP_VERSION.DD_CUI_ESC_HDCP2_2:
                            hdcpInformation.HDCPConstants = HDCPConstants.HDCP2_2;
                            break;
                        // Any version value outside the three handled ones leaves
                        // INVALIDHDCPVERSION in place, as set just above the switch.
                        default:
                            break;
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>($"GetDisplayHDCPInfo. Failed:", LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>($"GetDisplayHDCPInfo - Gen11" + ex.Message, LogLevel.Error);
            }
            return JsonConvert.SerializeObject(hdcpInformation);
        }

        /// <summary>
        /// Order matters: the escape versions must be stored in _escapeHeader before
        /// GetSystemInformation runs, because that method copies its version fields from
        /// _escapeHeader.
        /// </summary>
        public NTStatus DetectHardware()
        {
            //check for Control API support
            controlAPIHandler = new ControlAPIHandler();
            var result = controlAPIHandler.Initialize();
            if (result == ctl_result_t.CTL_RESULT_SUCCESS)
            {
                AdapterProperties adapterProperties = new AdapterProperties();
                // The device properties are fetched for index 0 and their result is not checked;
                // ControlAPISupported turns true as soon as initialization succeeded.
                controlAPIHandler.GetDeviceProperties(0, ref adapterProperties);
                ControlAPISupported = true;
            }

            //detect driver escape support
            CUI_ESC_GET_VERSION_ARGS driverVersion = new CUI_ESC_GET_VERSION_ARGS();
            if (GetEscapeVersion(ref driverVersion) == NTStatus.Success)
            {
                _escapeHeader.usFileVersion = driverVersion.FileVersion;
                _escapeHeader.usEscapeVersion = driverVersion.EscapeVersion;
            }
            else
            {
                // Fallback when the driver does not answer the version escape: file version 2 and
                // escape version 1, the same pair GetPowerHeaderEvent uses.
                _escapeHeader.usFileVersion = 2;
                _escapeHeader.usEscapeVersion = 1;
            }
            _escapeHeader.ulMajorEscapeCode = 1u;
            _escapeHeader.uiMinorEscapeCode = 1u;

            // The system information is read into a local that is discarded, so only the returned
            // status reaches the caller of DetectHardware.
            GCPSystemInformation gcpSystemInfo = new GCPSystemInformation();
            return GetSystemInformation(ref gcpSystemInfo);
        }

        /// <summary>
        /// Builds its header through GetDisplayHeader, so on the first call from DetectHardware the
        /// request carries whatever versions _escapeHeader held beforehand. The caller's struct is
        /// written only on success and is left as it was otherwise.
        /// </summary>
        private NativeMethods.NTStatus GetEscapeVersion(ref CUI_ESC_GET_VERSION_ARGS version)
        {
            NativeMethods.NTStatus statusCode = NativeMethods.NTStatus.Success;
            GFX_ESCAPE_HEADER escapeHeader = new GFX_ESCAPE_HEADER();
            DD_CUI_ESC_GET_VERSION_ARGS argData = new DD_CUI_ESC_GET_VERSION_ARGS();
            //populate header
            escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_VERSION);
            statusCode = DriverInterface<DD_CUI_ESC_GET_VERSION_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref argData, false);
            if (statusCode == NativeMethods.NTStatus.Success)
            {
                version.FileVersion = argData.FileVer;
                version.EscapeVersion = argData.EscapeVer;
            }
            return statusCode;
        }

        /// <summary>
        /// Decodes the driver's bytes as UTF-16 little-endian, prefixes "G", and cuts at the first
        /// NUL character.
        /// </summary>
        private string ParseGOPVersion(Byte[] GOPVersionArray)
        {
            string GOPVersion = "G" + Encoding.Unicode.GetString(GOPVersionArray);

            int index = GOPVersion.IndexOf('\0');
            if (index != -1)
            {
                GOPVersion = GOPVersion.Substring(0, index);
            }
            else
            {
                //Replace space characters with NULL characters.
                for (int i = 0; i < GOPVersionArray.Length; i++)
                {
                    // Space bytes become zero so that a padded string still gets a terminator.
                    // Example: bytes 31 00 20 00 32 00 decode to "1 2" with no NUL; after the
                    // replacement they decode to "1", NUL, "2", and the result is "G1". This
                    // rewrites the caller's array in place.
                    if (GOPVersionArray[i] == 0x20) //Exact byte for space character
                    {
                        GOPVersionArray[i] = 0x00;
                    }
                }
                GOPVersion = "G" + System.Text.Encoding.Unicode.GetString(GOPVersionArray);

                index = GOPVersion.IndexOf('\0');
                // If even the rewritten bytes hold no NUL, the string cannot be bounded and
                // "GInvalid" is returned instead.
                GOPVersion = index != -1 ? GOPVersion.Substring(0, index) : "GInvalid";
            }
            return GOPVersion;
        }

        /// <summary>
        /// The request keeps the version fields of _escapeHeader but uses major code 106 and minor
        /// code 1. On any non-success status gcpSystemInfo is left untouched.
        /// </summary>
        public NativeMethods.NTStatus GetSystemInformation(ref GCPSystemInformation gcpSystemInfo)
        {
            var status = NativeMethods.NTStatus.CommandFailed;
            try
            {
                GFX_ESCAPE_HEADER escapeHeader = _escapeHeader;
                escapeHeader.ulMajorEscapeCode = 106u;
                escapeHeader.uiMinorEscapeCode = 1u;
                var escapeData = new MISC_ESC_GET_SYSTEM_INFO_ARGS();
                status = DriverInterface<MISC_ESC_GET_SYSTEM_INFO_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref escapeData, false);
                if (status == NTStatus.Success)
                {
                    gcpSystemInfo.DVMTMemSize.ulInUseVidMemSize = escapeData.dvmtMemSize.InUseVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulMaxVidMemSize = escapeData.dvmtMemSize.MaxVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulMinVidMemSize = escapeData.dvmtMemSize.MinVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulSystemMemTotal = escapeData.dvmtMemSize.SystemMemTotal;

                    gcpSystemInfo.FeatureList = escapeData.FeatureList;
                    gcpSystemInfo.OSInfo.WDDMVer = escapeData.OSInfo.WDDMVer;
                    gcpSystemInfo.OSInfo.VMSSupport = false;
                    // Only a raw value of exactly 1 counts as support; every other value leaves
                    // VMSSupport false.
                    if (escapeData.OSInfo.VMSSupport == 1)
                    {
                        gcpSystemInfo.OSInfo.VMSSupport = true;
                    }
                    gcpSystemInfo.GOPVersion = ParseGOPVersion(escapeData.GopVersion);
                    // The raw platform fields are cast straight to the enum types without range
                    // checks, so an unknown driver value becomes an unnamed enum value rather than
                    // an error.
                    gcpSystemInfo.GcpPlatformInfo.PlatformType = (PLATFORM_TYPE)escapeData.PlatformInfo.PlatformType;
                    gcpSystemInfo.GcpPlatformInfo.ProductFamily = (GFX_PRODUCT_FAMILY)escapeData.PlatformInfo.ProductFamily;
                    gcpSystemInfo.GcpPlatformInfo.CPUType = (INTEL_CPUTYPE)escapeData.PlatformInfo.CPUType;
                    gcpSystemInfo.GcpPlatformInfo.MaxSupportedPipes = escapeData.PlatformInfo.MaxSupportedPipes;
                    gcpSystemInfo.GcpPlatformInfo.AdapterString = escapeData.PlatformInfo.wcAdapterString;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>($"GetSystemInformation. Exception:" +
                    $"{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
            // If the escape call itself threw, status is still CommandFailed; if the mapping threw
            // after a successful call, Success is returned even though gcpSystemInfo may be only
            // partly filled.
            return status;
        }

        /// <summary>
        /// numDevice is written only when the escape succeeds; on failure the caller's value stays
        /// unchanged.
        /// </summary>
        public NTStatus DetectDisplays(ref uint numDevice)
        {
            DD_CUI_ESC_DETECT_DEVICE_ARGS escapeData = new DD_CUI_ESC_DETECT_DEVICE_ARGS()
            {
                DetectDeviceFlags = 1u
            };
            var escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_DETECT_DEVICE);
            NTStatus status = DriverInterface<DD_CUI_ESC_DETECT_DEVICE_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref escapeData, false);
            if (status == NTStatus.Success)
            {
                numDevice = escapeData.DispList.Displays;
            }
            return status;
        }

        public NativeMethods.NTStatus GetEDID(int displayID, uint blockNum, ref Byte[] edid)
        {
            var escapeData = new DD_CUI_ESC_GET_EDID_ARGS();
            //populate header
            var escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_EDID);
            escapeData.DisplayUID = displayID;
            escapeData.EdidBlockNum = blockNum;
            NativeMethods.NTStatus status = DriverInterface<DD_CUI_ESC_GET_EDID_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref escapeData, false);
            // edid is replaced with the reply buffer whatever the status, so callers must check
            // the returned status before trusting the bytes.
            edid = escapeData.EdidData;
            return status;
        }

        /// <summary>
        /// Packs every pinned display except the one being queried into ModeInfo from index 0,
        /// counts them in NumPinnedTgt, and puts the queried target ID in the next free slot.
        /// Example: pinned IDs 3, 5 and 7 with display 5 queried give entries 3 and 7, NumPinnedTgt
        /// 2, and entry 2 with target 5.
        /// </summary>
        public void GetPinModeInfo(ref DD_CUI_ESC_QUERY_MODE_TABLE_ARGS modeTable, DriverModeTable driverModeTable, List<PinnedDisplay> pinnedDisplays)
        {
            try
            {
                if (pinnedDisplays == null)
                    return;
                int i = 0;
                foreach (PinnedDisplay itr in pinnedDisplays)
                {
                    PinnedDisplay display = itr;
                    // The queried display is skipped here because its slot is written after the
                    // loop, at the index that follows all the other displays.
                    if (driverModeTable.displayID != display.displayID)
                    {
                        modeTable.ModeInfo[i].TgtID = (uint)display.CurrentMode.DisplayUID;
                        modeTable.ModeInfo[i].TgtMode.HActive = display.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.activeSize.cx;
                        modeTable.ModeInfo[i].TgtMode.VActive = display.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.activeSize.cy;
                        modeTable.ModeInfo[i].TgtMode.VRoundedRR = (uint)display.CurrentMode.RefreshRate;
                        modeTable.ModeInfo[i].TgtMode.IsInterlaced = (byte)(display.CurrentMode.Interlaced ? 1 : 0);
                        modeTable.ModeInfo[i].TgtMode.HTotal = display.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.totalSize.cx;
                        modeTable.ModeInfo[i].TgtMode.VTotal = display.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.totalSize.cy;
                        // DotClock is the product of the total sizes and the refresh rate. For
                        // example, 2200 × 1125 at 60 Hz gives 148,500,000.
                        modeTable.ModeInfo[i].TgtMode.DotClock = modeTable.ModeInfo[i].TgtMode.HTotal * modeTable.ModeInfo[i].TgtMode.VTotal * modeTable.ModeInfo[i].TgtMode.VRoundedRR;
                        modeTable.ModeInfo[i].TgtMode.ModeId.Value = display.modeID;
                        modeTable.ModeInfo[i].SrcMode.PixelFormatMask = (uint)display.CurrentMode.PinnedModeInfo.sourceMode.pixelFormat;
                        // The visible width is the smaller of the source width and the target's
                        // active width; a 1920-wide source on a 1280-wide target gives 1280. The
                        // height below follows the same rule.
                        modeTable.ModeInfo[i].SrcMode.VisibleScreenX = (uint)(display.CurrentMode.PinnedModeInfo.sourceMode.width <= modeTable.ModeInfo[i].TgtMode.HActive ? (uint)display.CurrentMode.PinnedModeInfo.sourceMode.width : modeTable.ModeInfo[i].TgtMode.HActive);
                        modeTable.ModeInfo[i].SrcMode.VisibleScreenY = (uint)(display.CurrentMode.PinnedModeInfo.sourceMode.height <= modeTable.ModeInfo[i].TgtMode.VActive ? (uint)display.CurrentMode.PinnedModeInfo.sourceMode.height : modeTable.ModeInfo[i].TgtMode.VActive);
                        i++;
                    }
                }
                modeTable.NumPinnedTgt = (byte)i;
                // QueryModeTable allocates eight entries, so eight or more other displays overrun
                // the array; the exception is caught and logged, and the table is left partly
                // filled.
                modeTable.ModeInfo[i].TgtID = (uint)driverModeTable.displayID;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>($"GetPinModeInfo. Exception:" +
                    $"{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        public NativeMethods.NTStatus QueryModeTable(ref DriverModeTable driverModeTable,
            List<PinnedDisplay> pinnedDisplays)
        {
            NativeMethods.NTStatus statusCode = NativeMethods.NTStatus.CommandFailed;
            try
            {
                DD_CUI_ESC_QUERY_MODE_TABLE_ARGS modeTable = new DD_CUI_ESC_QUERY_MODE_TABLE_ARGS();
                modeTable.ModeInfo = new DD_CUI_ESC_PINNED_MODE_INFO[8];
                // Pinned information is sent only for two or more pinned displays; with null, none
                // or one, only entry 0 is filled with the queried target and NumPinnedTgt keeps
                // its default.
                if (pinnedDisplays != null && pinnedDisplays.Count > 1)
                {
                    GetPinModeInfo(ref modeTable, driverModeTable, pinnedDisplays);
                }
                else
                {
                    modeTable.ModeInfo[0].TgtID = (uint)driverModeTable.displayID;
                }
                RAWDATA rawData = new RAWDATA();
                statusCode = QueryModeTableEscapeCall(ref modeTable, ref rawData);
                if (statusCode == NativeMethods.NTStatus.Success)
                {
                    // The raw reply holds the fixed struct first, then NumTgtModes timing entries,
                    // then the source modes. Example: with struct size S, timing size T and 3
                    // target modes, source modes start at S + 3T.
                    int structSize = Marshal.SizeOf(typeof(DD_CUI_ESC_QUERY_MODE_TABLE_ARGS));
                    uint targetModeInfoSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_TIMING_INFO));
                    uint TargetModeInfoOffset = (uint)structSize;
                    uint sourceModeInfoOffset = (uint)structSize + (targetModeInfoSize * modeTable.NumTgtModes);
                    DD_CUI_ESC_TIMING_INFO[] timingArray = GetTargetModes(rawData.rawData, TargetModeInfoOffset, modeTable.NumTgtModes);
                    DD_CUI_ESC_SOURCE_MODE_INFO[] sourceModeArray = GetSourceModes(rawData.rawData, sourceModeInfoOffset, modeTable.NumSrcModes);
                    // With no source modes the driver table is built from the timings alone;
                    // otherwise the source modes drive the count and the timings are passed
                    // alongside.
                    if (modeTable.NumSrcModes == 0)
                    {
                        CreateDriverModeTable(ref driverModeTable, (int)modeTable.NumTgtModes, timingArray);
                    }
                    else
                    {
                        CreateDriverModeTable(ref driverModeTable, (int)modeTable.NumSrcModes, sourceModeArray, timingArray);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>($"Gen11QueryModeTable. Exception:" +
                    $"{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
            // Remains CommandFailed only if an exception occurred before the escape returned;
            // otherwise it is the escape's own status, even if the later parsing threw.
            return statusCode;
        }

        public DCVideoSignalInfo? GetDisplayTiming(int displayID, int width, int height, int refreshRate, bool bInterlaced)
        {
            // Not implemented
            return null;
        }

        /// <summary>
        /// A null payload is rejected before any escape is built, returning CommandFailed.
        /// </summary>
        public NativeMethods.NTStatus SetDisplaySharpness(ref DisplaySharpnessPayload payload)
        {
            NativeMethods.NTStatus status;
            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"SetDisplaySharpness: Sharpness data is Null", LogLevel.Error);
                    return NTStatus.CommandFailed;
                }
                DD_ZALSAREL_ESC_GET_SET_SHARPNESS_ARGS escapeData = new DD_ZALSAREL_ESC_GET_SET_SHARPNESS_ARGS()
                {
                    EscVersion = DD_ZALSAREL_ESC_SHARPNESS_INTERFACE_VERSION.ESC_SHARPNESS_INTERFACE_VERSION_1,
                    Opcode = DD_ZALSAREL_ESC_SHARPNESS_OPCODE.DD_ZALSAREL_ESC_SET_SHARPNESS,
                    TargetId = payload.DisplayId,
                    Enable = (byte)(payload.Enable ? 1 : 0),
                    SharpnessIntensity = (Byte)payload.SharpnessIntensity
                };

                GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_SHARPNESS_FACTOR);
                status = DriverInterface<DD_ZALSAREL_ESC_GET_SET_SHARPNESS_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref escapeData, false);

                // The driver status is stored in the payload on every completed call, but Message
                // is set only on success, so on failure it keeps its earlier value.
                payload.Status = status;
                if (status == NTStatus.Success)
                {
                    payload.Message = "Success";
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported as NotSupported, and in that case payload.Status may
                // not have been updated.
                status = NTStatus.NotSupported;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"SetDisplaySharpness. Exception:" +
                    $"{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Power features enabled for each pair of power source and plan type.
        /// </summary>
        private Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _enabledFeatures = new Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features>();
        /// <summary>
        /// Power features supported for each pair of power source and plan type, kept apart from
        /// the enabled set.
        /// </summary>
        private Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _supportedFeatures = new Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features>();
        /// <summary>
        /// The plan starts as best power savings until something updates it.
        /// </summary>
        private PowerDataLegacy.PWRCONS_USER_POWER_PLAN _currentPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS;
        /// <summary>
        /// The power source starts as DC until something updates it.
        /// </summary>
        private PowerDataLegacy.PWRCONS_PWR_SRC _currentPowerSrc = PowerDataLegacy.PWRCONS_PWR_SRC.PWRCONS_PWR_DC;
    }
}
