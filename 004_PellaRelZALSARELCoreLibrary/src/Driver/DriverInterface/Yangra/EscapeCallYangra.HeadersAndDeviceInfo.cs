/*
 * Sends display and system queries for one graphics adapter to its driver through escape calls.
 * DetectHardware must run first. It asks the driver for its escape version and stores the file and
 * escape versions in the shared _escapeHeader, which GetDisplayHeader and GetSystemInformation
 * copy into later headers. Display methods build a header from the display major code and a
 * per-function minor code, then fill an args struct and pass it by ref to
 * DriverInterface<T>.InvokeDriverEscape. They read the driver's answer back from that same struct.
 * HDMI and HDCP queries return JSON strings, while the other methods return an NTStatus or fill
 * ref parameters.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using PellaRel.ZALSAREL.CoreLibrary.Controller.Model;
using PellaRel.ZALSAREL.CoreLibrary.Core.Interfaces;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Tests;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.OneDisplay.Model;
using PellaRel.ZALSAREL.CoreLibrary.OneDisplayConfig.Model;
using PellaRel.ZALSAREL.CoreLibrary.OneDisplayPlugLogic.Model;
using PellaRel.ZALSAREL.CoreLibrary.OneDisplayPlugLogic.Util.Tracing;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Display.Model.DriverModeTable;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
using static PellaRel.ZALSAREL.CoreLibrary.OneDisplay.Model.ColorSpaceSettings;
using static PellaRel.ZALSAREL.CoreLibrary.OneDisplay.Model.VsmSupportInfo;
using PellaRel.ZALSAREL.CoreLibrary.Power.Tests;
using System.Data;
using PellaRel.ZALSAREL.CoreLibrary.Model.Resolution;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    public partial class EscapeCallYangra : IEscapeInterface
    {
        #region display

        /// <summary>
        /// Enable becomes the byte 1 or 0, and the intensity is cast to a byte. A null payload
        /// returns CommandFailed before any escape is sent. The driver status is written back to
        /// the payload, but Message is only set on success. If an exception is thrown, the method
        /// returns NotSupported and leaves payload.Status as it was.
        /// </summary>
        public NTStatus SetDisplaySharpness(ref DisplaySharpnessPayload payload)
        {
            NTStatus status;
            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>(
                        "SetDisplaySharpness: Sharpness data is Null", LogLevel.Error, null, LogFilters.None);
                    return NTStatus.CommandFailed;
                }

                var args = new DD_IGCC_ESC_GET_SET_SHARPNESS_ARGS();
                args.EscVersion = DD_IGCC_ESC_SHARPNESS_INTERFACE_VERSION.ESC_SHARPNESS_INTERFACE_VERSION_1;
                args.Opcode =  DD_IGCC_ESC_SHARPNESS_OPCODE.DD_IGCC_ESC_SET_SHARPNESS;
                args.TargetId = payload.DisplayId;
                args.Enable = (byte)(payload.Enable ? 1 : 0);
                args.SharpnessIntensity = (byte)(payload.SharpnessIntensity);
                GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_SHARPNESS_FACTOR);
                // The args struct goes by ref, so any driver output lands in args after the call.
                status = DriverInterface<DD_IGCC_ESC_GET_SET_SHARPNESS_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref args, false);
                payload.Status = status;
                if (status == NTStatus.Success)
                {
                    payload.Message = "Success";
                }
            }
            catch (Exception ex)
            {
                // Every exception is reported to the caller as NotSupported, whatever its cause.
                status = NTStatus.NotSupported;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>(
                    "SetDisplaySharpness. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// Keyed by a Tuple of charge state and plan type. A Tuple compares by its two components,
        /// so each pair holds at most one entry.
        /// </summary>
        Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _enabledFeatures = new Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features>();
        Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _supportedFeatures = new Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features>();
        /// <summary>
        /// Starts as best power savings on DC power until other code sets the plan and the power
        /// source.
        /// </summary>
        PowerDataLegacy.PWRCONS_USER_POWER_PLAN _currentPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS;
        private PowerDataLegacy.PWRCONS_PWR_SRC _currentPowerSrc = PowerDataLegacy.PWRCONS_PWR_SRC.PWRCONS_PWR_DC;

        public EscapeCallYangra(LUID adapterID)
        {
            AdapterID = adapterID;
            // Control API support starts as false for each new instance.
            _controlApiSupported = false;
        }

        #region public methods

        public LUID AdapterID { get; set; }

       

        /// <summary>
        /// Takes the versions from _escapeHeader, so headers built before DetectHardware has stored
        /// the driver's versions carry whatever _escapeHeader held at that time. This includes the
        /// version query that DetectHardware itself sends.
        /// </summary>
        private GFX_ESCAPE_HEADER GetDisplayHeader(DD_ESCAPE_FUNC escapeFunc)
        {
            GFX_ESCAPE_HEADER escapeHeader = new GFX_ESCAPE_HEADER
            {
                usEscapeVersion = _escapeHeader.usEscapeVersion,
                usFileVersion = _escapeHeader.usFileVersion,
                ulMajorEscapeCode = (uint) ESCAPE_ID.ESCAPE_ID_DISPLAY,
                uiMinorEscapeCode = (uint) escapeFunc
            };
            return escapeHeader;
        }

        /// <summary>
        /// Uses the fixed escape version 0x1 and file version 0x2, not the values DetectHardware
        /// reads. These match the fallback that DetectHardware uses when the version query fails.
        /// </summary>
        public GFX_ESCAPE_HEADER GetPowerHeaderEvent(PC_ESCAPE_OPERATION escapeFunc)
        {
            GFX_ESCAPE_HEADER escapeHeader = new GFX_ESCAPE_HEADER
            {
                usEscapeVersion = 0x1,
                usFileVersion = 0x2,
                ulMajorEscapeCode = (uint) ESCAPE_ID.ESCAPE_ID_PC_CUI,
                uiMinorEscapeCode = (uint) escapeFunc
            };
            return escapeHeader;
        }

        /// <summary>
        /// Builds a version-2 header whose Size is the byte length of KM_ESCAPE_INFO after its
        /// header, and it leaves CheckSum at 0. The data is copied into a fixed 200-byte buffer. If
        /// dataSize is larger than 200 or than data.Length, or if data is null, Array.Copy throws.
        /// The exception is logged, and the info is still returned with its header and operation
        /// set.
        /// </summary>
        public KM_ESCAPE_INFO GetKMDHeader(KM_ESCAPE_OPERATION escapeFunc, byte[] data, int dataSize)
        {
            KM_ESCAPE_INFO xeInfo = new KM_ESCAPE_INFO();
            try
            {
                var escapeHeaderWithCookie = new GFX_ESCAPE_HEADER_VER_2
                {
                    Size = 0,
                    CheckSum = 0,
                    EscapeCode = (uint) ESCAPE_CODES.ESCAPE_GFX_VERSION_2,
                    ulReserved = 0x0
                };
                escapeHeaderWithCookie.Size = (uint) (Marshal.SizeOf(typeof(KM_ESCAPE_INFO)) -
                                                      Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER_VER_2)));

                xeInfo.Header = escapeHeaderWithCookie;
                xeInfo.EscapeOperation = escapeFunc;
                // The error type starts as Unsuccessful, so a value read back that is still
                // Unsuccessful was not replaced.
                xeInfo.EscapeErrorType = NTStatus.Unsuccessful;
                xeInfo.EscapeData = new byte[200];
                Array.Copy(data, xeInfo.EscapeData, dataSize);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetKMDHeader Exception: " + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return xeInfo;
        }


        /// <summary>
        /// Adds up the buffer as whole 64-bit words. The word count is BufferSize / 8, so trailing
        /// bytes are ignored; for example, BufferSize 20 reads 2 words and skips the last 4 bytes.
        /// A size of 0 returns 0.
        /// </summary>
        public uint SumOfBufferData(IntPtr pBuffer, ulong BufferSize)
        {
            ulong i;
            ulong arraySize = BufferSize / (ulong) Marshal.SizeOf(typeof(long));
            long pIntValue = (long)pBuffer;
            ulong checkSum = 0;
            for (i = 0; i < arraySize; i++)
            {
                // The ulong sum wraps on overflow in an unchecked build, and the return keeps only
                // its low 32 bits.
                checkSum += (ulong)Marshal.ReadInt64((IntPtr)pIntValue);
                pIntValue += Marshal.SizeOf(typeof(long));
            }
            return (uint)checkSum;
        }
        /// <summary>
        /// Success is only set after the driver query succeeds. HDMI_PRESENT is chosen only when
        /// ActiveConnectors equals the HDMI value exactly, and any other connector gives
        /// HDMI_NOTPRESENT. On failure or an exception, a JSON object with INVALID is still
        /// returned rather than an error.
        /// </summary>
        public string GetDisplayHDMIInfo(uint DisplayId)
        {
            var HdmiData = new HDMIData();

            try
            {
                HdmiData.HDMIConstants = HDMIConstants.INVALID;
                GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_QUERY_DISPLAY_DETAILS);
                var displayargs = new DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS();
                displayargs.TargetId = (int)DisplayId;
                NTStatus status = DriverInterface<DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref displayargs, false);
                if (status == NTStatus.Success)
                {
                    HdmiData.Success = true;
                    DD_CUI_ESC_CONNECTOR_TYPE connectorType = displayargs.ConnectorInfo.ActiveConnectors;
                    if (connectorType == DD_CUI_ESC_CONNECTOR_TYPE.DD_CUI_ESC_CONNECTOR_HDMI)
                    {
                        HdmiData.HDMIConstants = HDMIConstants.HDMI_PRESENT;
                    }
                    else
                    {
                        HdmiData.HDMIConstants = HDMIConstants.HDMI_NOTPRESENT;
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDisplayHDMIInfo. Failed:", LogLevel.Error, null, LogFilters.None);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDisplayHDMIInfo - Gen11" + e.Message, LogLevel.Error, null, LogFilters.None);
            }

            return JsonConvert.SerializeObject(HdmiData);
        }

        /// <summary>
        /// Uses the same display-details escape as the HDMI query, but reads the monitor HDCP
        /// version. Only 1.4 and 2.2 map to their constants, and any other value leaves
        /// INVALIDHDCPVERSION. The JSON result is returned in every case, and Success shows whether
        /// the query went through.
        /// </summary>
        public string GetDisplayHDCPInfo(uint DisplayId)
        {
            var HdcpData = new HDCPData();
            NTStatus status = NTStatus.CommandFailed;
            try
            {
                HdcpData.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;
                GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_QUERY_DISPLAY_DETAILS);
                var displayargs = new DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS();
                displayargs.TargetId = (int)DisplayId;
                status = DriverInterface<DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref displayargs, false);
                if (status == NTStatus.Success)
                {
                    HdcpData.Success = true;
                    DD_CUI_ESC_HDCP_VERSION hdcpType = displayargs.DiagnosticInfo.HdcpVersionInfo.MonitorHdcpVersion;
                    HdcpData.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;
                    switch (hdcpType)
                    {
                        case DD_CUI_ESC_HDCP_VERSION.DD_CUI_ESC_INVALIDHDCPVERSION:
                            HdcpData.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;
                            break;
                        case DD_CUI_ESC_HDCP_VERSION.DD_CUI_ESC_HDCP1_4:
                            HdcpData.HDCPConstants = HDCPConstants.HDCP1_4;
                            break;
                        case DD_CUI_ESC_HDCP_VERSION.DD_CUI_ESC_HDCP2_2:
                            HdcpData.HDCPConstants = HDCPConstants.HDCP2_2;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDisplayHDCPInfo. Failed:", LogLevel.Error, null, LogFilters.None);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDisplayHDCPInfo - Gen11" + e.Message, LogLevel.Error, null, LogFilters.None);
            }

            return JsonConvert.SerializeObject(HdcpData);
        }

        /// <summary>
        /// Order matters. The version query fills _escapeHeader's versions before anything else
        /// reads them, and if it fails the fallback versions 0x2 and 0x1 are used. The header's
        /// codes are then set to display/detect-device. The returned status is that of
        /// GetSystemInformation alone, so a failed version query only shows up as the fallback
        /// versions.
        /// </summary>
        public NTStatus DetectHardware()
        {
            var status = NTStatus.CommandFailed;

            var CUI_ESCversion = new CUI_ESC_GET_VERSION_ARGS();
            status = GetEscapeVersion(ref CUI_ESCversion);

            //escape header required for all future commands
            if (NTStatus.Success == status)
            {
                _escapeHeader.usFileVersion = CUI_ESCversion.FileVersion;
                _escapeHeader.usEscapeVersion = CUI_ESCversion.EscapeVersion;
            }
            else
            {
                //assume worst
                _escapeHeader.usFileVersion = 0x2;
                _escapeHeader.usEscapeVersion = 0x1;
            }
            _escapeHeader.ulMajorEscapeCode = (uint) ESCAPE_ID.ESCAPE_ID_DISPLAY;
            _escapeHeader.uiMinorEscapeCode = (uint) DD_ESCAPE_FUNC.DD_ESC_DETECT_DEVICE;

            GCPSystemInformation systemInformation = new GCPSystemInformation();
            status = GetSystemInformation(ref systemInformation);
            return status;
        }

        /// <summary>
        /// Copies the file and escape versions into the ref argument only on success. On failure
        /// the argument keeps its previous values.
        /// </summary>
        private NTStatus GetEscapeVersion(ref CUI_ESC_GET_VERSION_ARGS version)
        {
            var status = NTStatus.CommandFailed;
            var escapeHeader = new GFX_ESCAPE_HEADER();
            var args = new DD_CUI_ESC_GET_VERSION_ARGS();

            escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_VERSION);
            status = DriverInterface<DD_CUI_ESC_GET_VERSION_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref args, false);
            if (NTStatus.Success == status)
            {
                version.FileVersion = args.FileVer;
                version.EscapeVersion = args.EscapeVer;
            }
            return status;
        }

        /// <summary>
        /// Decodes the bytes as UTF-16, adds the prefix "G", and cuts the text at the first NUL. If
        /// there is no NUL, every 0x20 byte in the caller's array is set to 0 in place, and the
        /// text is decoded again. A space then becomes U+0000, so unterminated bytes for "9.0 1"
        /// give "G9.0". If there is still no NUL, the result is "GInvalid".
        /// </summary>
        string ParseGOPVersion(byte[] GOPVersionArray)
        {
            string GOPVersion = "G" + Encoding.Unicode.GetString(GOPVersionArray);
            int pos = GOPVersion.IndexOf('\0');
            if (pos != -1)
            {
                GOPVersion = GOPVersion.Substring(0, pos);
            }
            else
            {
                // This refers to the same array, not a copy, so the 0x20 replacement also changes
                // the array that was passed in.
                byte[] GOPVersionHex = GOPVersionArray;
                for (int i = 0; i < GOPVersionHex.Length; ++i)
                {
                    if (GOPVersionHex[i] == 0x20)
                        GOPVersionHex[i] = 0x00;
                }
                GOPVersion = "G" + Encoding.Unicode.GetString(GOPVersionHex);
                pos = GOPVersion.IndexOf('\0');
                GOPVersion = pos != -1 ? GOPVersion.Substring(0, pos) : "GInvalid";
            }
            return GOPVersion;
        }

        /// <summary>
        /// The versions come from _escapeHeader, with fixed major and minor codes set on top. On
        /// success the driver fields are copied into the ref argument, and the platform values are
        /// cast to their enums without a range check. On failure or an exception, gcpSystemInfo is
        /// left unchanged and the status says why.
        /// </summary>
        public NTStatus GetSystemInformation(ref GCPSystemInformation gcpSystemInfo)
        {
            NTStatus status = NTStatus.CommandFailed;
            try
            {
                var escapeHeader = _escapeHeader;
                escapeHeader.ulMajorEscapeCode = 0x6A;
                escapeHeader.uiMinorEscapeCode = 0x1;

                var miscGetSystemInfoArgs = new MISC_ESC_GET_SYSTEM_INFO_ARGS();
                status = DriverInterface<MISC_ESC_GET_SYSTEM_INFO_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref miscGetSystemInfoArgs, false);
                if (NTStatus.Success == status)
                {
                    gcpSystemInfo.DVMTMemSize.ulInUseVidMemSize = miscGetSystemInfoArgs.dvmtMemSize.InUseVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulMaxVidMemSize = miscGetSystemInfoArgs.dvmtMemSize.MaxVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulMinVidMemSize = miscGetSystemInfoArgs.dvmtMemSize.MinVidMemSize;
                    gcpSystemInfo.DVMTMemSize.ulSystemMemTotal = miscGetSystemInfoArgs.dvmtMemSize.SystemMemTotal;

                    gcpSystemInfo.FeatureList = miscGetSystemInfoArgs.FeatureList;
                    gcpSystemInfo.OSInfo.WDDMVer = miscGetSystemInfoArgs.OSInfo.WDDMVer;
                    gcpSystemInfo.OSInfo.VMSSupport = false;
                    // VMSSupport becomes true only when the raw value is exactly 1. Any other
                    // value counts as unsupported.
                    if (miscGetSystemInfoArgs.OSInfo.VMSSupport == 1)
                    {
                        gcpSystemInfo.OSInfo.VMSSupport = true;
                    }
                    gcpSystemInfo.GOPVersion = ParseGOPVersion(miscGetSystemInfoArgs.GopVersion);
                    gcpSystemInfo.GcpPlatformInfo.PlatformType =
                        (PLATFORM_TYPE) miscGetSystemInfoArgs.PlatformInfo.PlatformType;
                    gcpSystemInfo.GcpPlatformInfo.ProductFamily =
                        (GFX_PRODUCT_FAMILY) miscGetSystemInfoArgs.PlatformInfo.ProductFamily;
                    gcpSystemInfo.GcpPlatformInfo.CPUType = (INTEL_CPUTYPE) miscGetSystemInfoArgs.PlatformInfo.CPUType;
                    gcpSystemInfo.GcpPlatformInfo.MaxSupportedPipes =
                        miscGetSystemInfoArgs.PlatformInfo.MaxSupportedPipes;
                    gcpSystemInfo.GcpPlatformInfo.AdapterString = miscGetSystemInfoArgs.PlatformInfo.wcAdapterString;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>(
                    "GetSystemInformation. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// Sends detect-device with the detect flag, and on success reports how many displays the
        /// driver listed. On failure numDevice keeps its previous value.
        /// </summary>
        public NTStatus DetectDisplays(ref uint numDevice)
        {
            var status = NTStatus.InvalidDisplayAdapter;
            var args = new DD_CUI_ESC_DETECT_DEVICE_ARGS
            {
                DetectDeviceFlags = (byte) DD_CUI_ESC_DROP_FLAGS.DD_CUI_ESC_DETECT_DEVICE_FLAG
            };
            var escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_DETECT_DEVICE);
            status = DriverInterface<DD_CUI_ESC_DETECT_DEVICE_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref args, false);
            if (NTStatus.Success == status)
            {
                numDevice = args.DispList.Displays;
            }
            return status;
        }

        /// <summary>
        /// Fetches one EDID block, chosen by blockNum, for the given display. edid is replaced by
        /// the struct's EdidData even when the escape fails, so callers must check the status
        /// before using it.
        /// </summary>
        public NTStatus GetEDID(int displayID, uint blockNum, ref Byte[] edid)
        {
            var status = NTStatus.InvalidDisplayAdapter;
            var args = new DD_CUI_ESC_GET_EDID_ARGS();
            var escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_EDID);
            args.DisplayUID = displayID;
            args.EdidBlockNum = blockNum;
            status = DriverInterface<DD_CUI_ESC_GET_EDID_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref args, false);
            edid = args.EdidData;
            return status;
        }

        /// <summary>
        /// Packs the current mode of every pinned display except the one being queried into
        /// ModeInfo from index 0. It sets NumPinnedTgt to that count and then writes the queried
        /// display's id into the next slot. For example, with three pinned displays and one match,
        /// slots 0 and 1 are filled, NumPinnedTgt is 2, and ModeInfo[2].TgtID is the queried id.
        /// </summary>
        public void GetPinModeInfo(ref DD_CUI_ESC_QUERY_MODE_TABLE_ARGS modeTable, DriverModeTable driverModeTable, List<PinnedDisplay> pinnedDisplays)
        {
            try
            {
                if (pinnedDisplays == null)
                {
                    // A null list leaves the mode table untouched, including NumPinnedTgt.
                    return;
                }
                int i = 0;
                foreach (PinnedDisplay pinDisplay in pinnedDisplays)
                {
                    PinnedDisplay pin = pinDisplay;
                    // Skips the display whose mode table is being built, so it is never counted as
                    // pinned.
                    if (driverModeTable.displayID != pin.displayID)
                    {
                        modeTable.ModeInfo[i].TgtID = (uint)pin.CurrentMode.DisplayUID;
                        modeTable.ModeInfo[i].TgtMode.HActive = (uint)pin.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.activeSize.cx;
                        modeTable.ModeInfo[i].TgtMode.VActive = (uint)pin.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.activeSize.cy;
                        modeTable.ModeInfo[i].TgtMode.VRoundedRR = (uint)pin.CurrentMode.RefreshRate;
                        modeTable.ModeInfo[i].TgtMode.IsInterlaced = (byte)(pin.CurrentMode.Interlaced ? 1 : 0);
                        modeTable.ModeInfo[i].TgtMode.HTotal = (uint)pin.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.totalSize.cx;
                        modeTable.ModeInfo[i].TgtMode.VTotal = (uint)pin.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.totalSize.cy;
                        // This is the product of HTotal, VTotal and the refresh rate. For example,
                        // 2200 * 1125 * 60 = 148500000. HTotal * VTotal is multiplied in uint before
                        // the conversion to double, so a product above 4294967295 wraps unless the
                        // build checks overflow.
                        modeTable.ModeInfo[i].TgtMode.DotClock = (double)(modeTable.ModeInfo[i].TgtMode.HTotal * modeTable.ModeInfo[i].TgtMode.VTotal) * modeTable.ModeInfo[i].TgtMode.VRoundedRR;
                        modeTable.ModeInfo[i].TgtMode.ModeId.Value = pin.modeID;
                        modeTable.ModeInfo[i].SrcMode.PixelFormatMask = (uint)pin.CurrentMode.PinnedModeInfo.sourceMode.pixelFormat;
                        // Visible width is the smaller of the source width and HActive. For
                        // example, a 1920 source on a 1280 active target gives 1280. The next line
                        // clamps the height against VActive in the same way.
                        modeTable.ModeInfo[i].SrcMode.VisibleScreenX = (uint)pin.CurrentMode.PinnedModeInfo.sourceMode.width <= modeTable.ModeInfo[i].TgtMode.HActive ? (uint)pin.CurrentMode.PinnedModeInfo.sourceMode.width : modeTable.ModeInfo[i].TgtMode.HActive;
                        modeTable.ModeInfo[i].SrcMode.VisibleScreenY = (uint)pin.CurrentMode.PinnedModeInfo.sourceMode.height <= modeTable.ModeInfo[i].TgtMode.VActive ? (uint)pin.CurrentMode.PinnedModeInfo.sourceMode.height : modeTable.ModeInfo[i].TgtMode.VActive;
                        ++i;
                    }
                }
                // The count is cast to a byte. If ModeInfo has fewer slots than needed, an index
                // exception is caught and logged, and the entries written up to that point stay in
                // place.
                modeTable.NumPinnedTgt = (byte)i;
                modeTable.ModeInfo[i].TgtID = (uint)driverModeTable.displayID;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>(
                    "GetPinModeInfo. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
        }
        #endregion

        #endregion
    }
}
