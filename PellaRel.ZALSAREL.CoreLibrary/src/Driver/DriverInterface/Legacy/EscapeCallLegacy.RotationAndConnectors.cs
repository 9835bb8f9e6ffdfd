/*
 * Wraps driver escape calls for one adapter: getting and setting the display-configuration lock as
 * JSON, notifying the driver of rotation changes for KVM, parsing firmware version strings,
 * reading raw data, converting a mode to rational timing, and reading and writing HDMI AVI
 * infoframe settings. Every call follows the same pattern: GetDisplayHeader builds a
 * GFX_ESCAPE_HEADER for a function code, and DriverInterface<T>.InvokeDriverEscape sends a struct
 * by ref to AdapterID, where a status of 0 means success. The lock and HDMI setters first read the
 * current driver state with a get escape and then send a modified struct back. GetTargetTiming
 * chains two escapes, taking the topology returned by the first and feeding it into the second.
 */
using System;
using System.Linq;
using System.Text;
using PellaRel.ZALSAREL.CoreLibrary.Display;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.DisplayDataLegacy;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.HDMIDataLegacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using Newtonsoft.Json;

using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using BOOLEAN = System.Boolean;
using ULONG = System.UInt32;
using INT = System.Int32;
using z_s64 = System.Int64;
using DWORD = System.UInt32;
using USHORT = System.Int16;
using System.Drawing;
using BYTE = System.Byte;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System.Linq.Expressions;
using LUID = PellaRel.ZALSAREL.CoreLibrary.Model.Backend.LUID;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// Sends the GET lock operation and returns the resulting LockDisplayData as JSON. Each
        /// byte flag counts as true only when it equals 1. If the escape status is nonzero or an
        /// exception is thrown, the object is serialized as constructed, with none of its fields
        /// assigned.
        /// </summary>
        public string GetLockDisplayConfigData()
        {
            LockDisplayData data = new LockDisplayData();
            try            
            {
                CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS lockDisplayFeatureSupport = new CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS();
                lockDisplayFeatureSupport.eLockDisplayConfigOperation = CUI_ESC_LOCK_DISPLAY_CONFIG_OPERATION_TYPE.CUI_ESC_GET_LOCK_DISPLAY_CONFIG_OPERATION;

                GFX_ESCAPE_HEADER header = this.GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_LOCK_DISPLAY_CONFIG);
                var result = DriverInterface<CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, header, ref lockDisplayFeatureSupport, false);
                // Any nonzero status skips this block, so the caller sees the same JSON as for an
                // exception.
                if (result == 0)
                {
                    data.Success = true;
                    data.Supported = lockDisplayFeatureSupport.bSupportLockDisplayConfig == 1;
                    data.Enabled = lockDisplayFeatureSupport.bEnableLockDisplayConfig == 1;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>($"GetLockDisplayConfigData - Gen9{ex.Message}", LogLevel.Error, null, LogFilters.None);
            }

            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// Deserializes the requested state, reads the current state with a GET escape, and then
        /// sends a SET escape carrying the requested Enabled and Supported flags. Only Success is
        /// ever assigned on the returned object. Deserialization runs before the try block, so
        /// invalid JSON propagates to the caller instead of being logged.
        /// </summary>
        public string SetLockDisplayConfigData(string data)
        {
            LockDisplayData object1 = JsonConvert.DeserializeObject<LockDisplayData>(data);
            LockDisplayData object2 = new LockDisplayData();
            try
            {
                CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS lockDisplayFeatureSupport, args;
                lockDisplayFeatureSupport = new CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS();
                lockDisplayFeatureSupport.eLockDisplayConfigOperation = CUI_ESC_LOCK_DISPLAY_CONFIG_OPERATION_TYPE.CUI_ESC_GET_LOCK_DISPLAY_CONFIG_OPERATION;
                GFX_ESCAPE_HEADER header = this.GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_LOCK_DISPLAY_CONFIG);
                if (DriverInterface<CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, header, ref lockDisplayFeatureSupport, false) == 0)
                {
                    // The pre-change enabled state is captured here so that a switch from enabled
                    // to disabled can be detected after the SET succeeds.
                    BOOLEAN isEnabledLockConfigOld = lockDisplayFeatureSupport.bEnableLockDisplayConfig == 1;
                    args = new CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS();
                    args.eLockDisplayConfigOperation = CUI_ESC_LOCK_DISPLAY_CONFIG_OPERATION_TYPE.CUI_ESC_SET_LOCK_DISPLAY_CONFIG_OPERATION;
                    args.bEnableLockDisplayConfig = (byte)(object1.Enabled ? 1 : 0);
                    args.bSupportLockDisplayConfig = (byte)(object1.Supported ? 1 : 0);
                    // The second escape gets its own freshly built header instead of reusing the
                    // one from the GET call.
                    header = this.GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_LOCK_DISPLAY_CONFIG);
                    if (DriverInterface<CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, header, ref args, false) == 0)
                    {
                        object2.Success = true;
                        // Displays are re-detected only on an enabled-to-disabled transition. For
                        // example, old 1 with requested Enabled false triggers DetectDisplays,
                        // while old 0, or requested true, does not.
                        if (!object1.Enabled && isEnabledLockConfigOld)
                            DisplayManager.Instance.DetectDisplays();
                    }
                }
            }
            catch(Exception ex)
            {
                // Failures in either escape, or a null object1 reached at the SET step, end up
                // here, and object2 is then returned without Success assigned.
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>($"GetLockDisplayConfigData - Gen9{ex.Message}", LogLevel.Error, null, LogFilters.None);

            }
            return JsonConvert.SerializeObject(object2);
        }

        /// <summary>
        /// Reports the target ID and rotation of each active path to the driver through the KVM
        /// rotation-notification escape. If GetDisplayConfig returns nonzero, no escape is sent and
        /// NotImplemented is returned; otherwise the escape status is returned.
        /// </summary>
        public NativeMethods.NTStatus NotifyRotationChangeToDriver()
        {
            NativeMethods.NTStatus result = NativeMethods.NTStatus.NotImplemented;
            // The one-element arrays are passed by ref, and the loop below iterates whatever array
            // GetDisplayConfig leaves in paths.
            DCPathInfo[] paths = new DCPathInfo[1];
            DCModeInfo[] modes = new DCModeInfo[1];
            QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths;
            if (DisplayManager.Instance.GetDisplayConfig(flags, ref paths, ref modes) == 0)
            {
                CUI_ESC_ROTATION_INFO_FOR_KVM_ARGS data = new CUI_ESC_ROTATION_INFO_FOR_KVM_ARGS();
                // The escape structure holds four entries. Only the first four active paths are
                // sent, and NumDisplays reports that count.
                data.TargetID = new uint[4];
                data.Rotation = new CUI_ESC_PIPE_ORIENTATION[4];
                // For example, 6 active paths give NumDisplays 4, and the loop breaks at i = 4.
                // With 2 paths, NumDisplays is 2 and entries 2 and 3 keep their default values.
                data.NumDisplays = (uint)Math.Min(paths.Length, data.TargetID.Length);
                int i = 0;
                foreach (var path in paths)
                {
                    if (i >= data.TargetID.Length)
                        break;
                    data.TargetID[i] = (uint)path.targetInfo.id;
                    // The raw rotation value is cast to DCRotation before mapping, so values
                    // outside the four known rotations are sent as UNDEFINED.
                    data.Rotation[i] = SetKVMRotation((DCRotation)path.targetInfo.rotation);
                    i++;
                }

                GFX_ESCAPE_HEADER header = this.GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_ROTATION_NOTIFICATION_FOR_KVM);
                result = DriverInterface<CUI_ESC_ROTATION_INFO_FOR_KVM_ARGS>.InvokeDriverEscape(AdapterID, header, ref data, false);
            }

            return result;
        }

        /// <summary>
        /// Translates a DCRotation to the escape's pipe orientation. Only Identity, Rotate90,
        /// Rotate180 and Rotate270 have a mapping; every other value yields UNDEFINED.
        /// </summary>
        private CUI_ESC_PIPE_ORIENTATION SetKVMRotation(DCRotation rotation)
        {
            switch (rotation)
            {
                case DCRotation.Identity: return CUI_ESC_PIPE_ORIENTATION.CUI_ESC_PIPE_ORIENTATION_0;
                case DCRotation.Rotate90: return CUI_ESC_PIPE_ORIENTATION.CUI_ESC_ORIENTATION_90;
                case DCRotation.Rotate180: return CUI_ESC_PIPE_ORIENTATION.CUI_ESC_ORIENTATION_180;
                case DCRotation.Rotate270: return CUI_ESC_PIPE_ORIENTATION.CUI_ESC_PIPE_ORIENTATION_270;
                default: return CUI_ESC_PIPE_ORIENTATION.CUI_ESC_PIPE_ORIENTATION_UNDEFINED;
            }
        }

        /// <summary>
        /// Turns a fixed-size version buffer into text prefixed with "V" for the VBIOS version type
        /// or "G" for any other type, cutting the text at the first NUL character. When no NUL
        /// character can be found, it returns "VInvalid" or "GInvalid" instead.
        /// </summary>
        private string ParseGOPVersion(CUI_ESC_VERSION_TYPE versionType, BYTE[] GOPVersionArray)
        {
            string gopVersionString = String.Empty;
            if (versionType == CUI_ESC_VERSION_TYPE.CUI_ESC_VBIOSVersion)
            {
                // VBIOS bytes are decoded as ASCII. For example, bytes '1', '2', 0, ... give
                // "V12", while a buffer with no zero byte gives "VInvalid".
                gopVersionString = "V" + Encoding.ASCII.GetString((byte[])GOPVersionArray);
                var terminatorIndex = gopVersionString.IndexOf('\0');
                gopVersionString = terminatorIndex != -1 ? gopVersionString.Substring(0, terminatorIndex) : "VInvalid";
            }
            else
            {
                // Other version types are decoded as UTF-16 little-endian (Encoding.Unicode), so a
                // NUL character needs two zero bytes on an even boundary.
                gopVersionString = "G" + Encoding.Unicode.GetString((byte[])GOPVersionArray);
                var terminatorIndex = gopVersionString.IndexOf('\0');
                if (terminatorIndex != -1)
                {
                    gopVersionString = gopVersionString.Substring(0, terminatorIndex);
                }
                else
                {
                    // Fallback used when no NUL was found. Every byte equal to 32 is zeroed in the
                    // caller's array itself, so a UTF-16 space (32, 0) becomes NUL and the text is
                    // cut at the first space; a 32 inside any other character changes that
                    // character. For example, "1.2 x" becomes "G1.2".
                    for (int i = 0; i < GOPVersionArray.Length; i++)
                    {
                        if (GOPVersionArray[i] == 32)
                        {
                            GOPVersionArray[i] = 0;
                        }
                    }

                    gopVersionString = "G" + Encoding.Unicode.GetString((byte[])GOPVersionArray);
                    terminatorIndex = gopVersionString.IndexOf('\0');
                    // If zeroing the spaces still produced no NUL, the result is "GInvalid".
                    gopVersionString = terminatorIndex != -1 ? gopVersionString.Substring(0, terminatorIndex) : "GInvalid";
                }
            }

            return gopVersionString;
        }

        /// <summary>
        /// Fills the caller's version struct in place through the GET_VERSION escape and returns
        /// the driver status unchanged.
        /// </summary>
        private NativeMethods.NTStatus GetEscapeVersion(ref CUI_ESC_GET_VERSION_ARGS version)
        {
            GFX_ESCAPE_HEADER header = this.GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_VERSION);
            
            return DriverInterface<CUI_ESC_GET_VERSION_ARGS>.InvokeDriverEscape(AdapterID, header, ref version, false);
        }

        /// <summary>
        /// Method to get display information using driver escape codes
        /// </summary>
        /// <param name="escapeFunction">Escape function to use while getting raw data</param>
        /// <param name="rawData">raw data retrieved from driver for given escape function</param>
        /// <returns>NTSTATUS status as returned from driver</returns>
        private NativeMethods.NTStatus GetRawData(CUI_COM_FUNCTIONS escapeFunction, ref RAWDATA rawData)
        {
            NativeMethods.NTStatus status;
            GFX_ESCAPE_HEADER header = this.GetDisplayHeader(escapeFunction);

            // Unlike the other escapes in this file, this call passes true as the final argument.
            status = DriverInterface<RAWDATA>.InvokeDriverEscape(AdapterID, header, ref rawData, true);

            return status;
        }

        /// <summary>
        /// Computes rational timing for a proposed mode on one path. It reads the current topology,
        /// overwrites that path's mode with driverMode, and asks the driver to convert the refresh
        /// rate. It returns null when the topology query fails or when the converted VSync
        /// numerator or denominator is zero.
        /// </summary>
        private DCVideoSignalInfo? GetTargetTiming(uint pathIndex, DriverModeInfo driverMode)
        {
            CUI_ESC_QUERY_CURRENT_CONFIG_ARGS stQueryTopoArgs = new CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();

            var header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);
            if (DriverInterface<CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, header, ref stQueryTopoArgs, false) == 0)
            {
                CUI_ESC_CONVERT_RR_RATIONAL_ARGS stConvertRRArg = new CUI_ESC_CONVERT_RR_RATIONAL_ARGS();
                // The converted topology starts as the current one, so every path other than
                // pathIndex keeps its current mode in the conversion request.
                stConvertRRArg.stTopology = stQueryTopoArgs.stTopology;
                // pathIndex selects the same path here and in stRR_RationalInfo below, so it must
                // be a valid index for both arrays.
                stConvertRRArg.stTopology.stPathInfo[pathIndex].stModeInfo.usSourceX = driverMode.usSourceX;
                stConvertRRArg.stTopology.stPathInfo[pathIndex].stModeInfo.usSourceY = driverMode.usSourceY;
                stConvertRRArg.stTopology.stPathInfo[pathIndex].stModeInfo.usRefreshRate = driverMode.usRefreshRate;
                stConvertRRArg.stTopology.stPathInfo[pathIndex].stModeInfo.stCurrentCompensation.usCompensation = driverMode.usCompensation;
                // The scan line order defaults to progressive and is switched to interlaced only
                // when the driver mode says so.
                stConvertRRArg.stTopology.stPathInfo[pathIndex].stModeInfo.eScanLineOrder = CUI_ESC_SCAN_LINE_ORDER.PROGRESSIVE;
               
                if (driverMode.bInterlaced)
                {
                    stConvertRRArg.stTopology.stPathInfo[pathIndex].stModeInfo.eScanLineOrder = CUI_ESC_SCAN_LINE_ORDER.INTERLACED;
                }

                header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CONVERT_RR_RATIONAL);
                // The status of this escape is not checked; the zero test on VSync below decides
                // the result instead.
                DriverInterface<CUI_ESC_CONVERT_RR_RATIONAL_ARGS>.InvokeDriverEscape(AdapterID, header, ref stConvertRRArg, false);

                // For example, 60000/1001 produces a result, while 0/1 or 60/0 falls through to
                // null.
                if (stConvertRRArg.stRR_RationalInfo[pathIndex].ulVSyncNumerator != 0 && stConvertRRArg.stRR_RationalInfo[pathIndex].ulVSyncDenominator != 0)
                {
                    DCVideoSignalInfo videoSignalInfo = new DCVideoSignalInfo();
                    videoSignalInfo.vSyncFreq.numerator = stConvertRRArg.stRR_RationalInfo[pathIndex].ulVSyncNumerator;
                    videoSignalInfo.vSyncFreq.denominator = stConvertRRArg.stRR_RationalInfo[pathIndex].ulVSyncDenominator;
                    videoSignalInfo.hSyncFreq.numerator = stConvertRRArg.stRR_RationalInfo[pathIndex].ulHSyncNumerator;
                    videoSignalInfo.hSyncFreq.denominator = stConvertRRArg.stRR_RationalInfo[pathIndex].ulHSyncDenominator;
                    videoSignalInfo.pixelRate = stConvertRRArg.stRR_RationalInfo[pathIndex].ulPixelRate;
                    videoSignalInfo.activeSize.cx = stConvertRRArg.stRR_RationalInfo[pathIndex].ulHActive;
                    videoSignalInfo.activeSize.cy = stConvertRRArg.stRR_RationalInfo[pathIndex].ulVActive;
                    videoSignalInfo.totalSize.cx = stConvertRRArg.stRR_RationalInfo[pathIndex].ulHTotal;
                    videoSignalInfo.totalSize.cy = stConvertRRArg.stRR_RationalInfo[pathIndex].ulVTotal;

                    return videoSignalInfo;
                }
            }

            return null;
        }

        public object CUI_ESC_GUID_INTEL_GETCONNECTORINFO { get; private set; }

        /// <summary>
        /// Function to get the HDMI Info for given display
        /// </summary>
        /// <param name="displayID">The Target Id of the display to get the opration</param>
        /// <param name="connector">The ConnectorFeatures to which data has tobe set</param>
        /// <returns>NTSTATUS status as returned from driver</returns>
        public NativeMethods.NTStatus GetHDMIConectorInfo(int displayID, ref ConnectorFeatures connector)
        {
            var result = NativeMethods.NTStatus.NotSupported;

            try
            {
                CUI_ESC_AVI_INFOFRAME_CUSTOM aviFrameInfo = new CUI_ESC_AVI_INFOFRAME_CUSTOM();
                result = (NativeMethods.NTStatus)SendAVIFrameInfo(displayID, ref aviFrameInfo, false);

                if (result == 0)
                {
                    if (aviFrameInfo.dwFlags.HasFlag(CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_ITCONTENT))
                    {
                        connector.displayProcessing.Supported = true;
                        // Values are ORed into CurrentITContent and SupportedITContent rather than
                        // assigned, so any bits the caller already set remain. When bITContent is
                        // 1, SET_REG_VALUE cast to ITContent is added, and the switch below adds
                        // one content-type bit.
                        connector.displayProcessing.CurrentITContent |= (aviFrameInfo.bITContent == 1) ? (ITContent)SET_REG_VALUE : 0;
                        if (aviFrameInfo.stITContentCaps.bGraphicsContent == 1) connector.displayProcessing.SupportedITContent |= ITContent.Graphics;
                        if (aviFrameInfo.stITContentCaps.bPhotoContent == 1) connector.displayProcessing.SupportedITContent |= ITContent.Photo;
                        if (aviFrameInfo.stITContentCaps.bCinemaContent == 1) connector.displayProcessing.SupportedITContent |= ITContent.Cinema;
                        if (aviFrameInfo.stITContentCaps.bGameContent == 1) connector.displayProcessing.SupportedITContent |= ITContent.Game;
                        // NODATA and any unrecognized content type both map to Graphics, matching
                        // SetHDMIConectorInfo, which sends Graphics as NODATA.
                        switch (aviFrameInfo.dwITContentType)
                        {
                            case CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_NODATA:
                                connector.displayProcessing.CurrentITContent |= ITContent.Graphics;
                                break;
                            case CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_PHOTO:
                                connector.displayProcessing.CurrentITContent |= ITContent.Photo;
                                break;
                            case CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_CINEMA:
                                connector.displayProcessing.CurrentITContent |= ITContent.Cinema;
                                break;
                            case CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_GAME:
                                connector.displayProcessing.CurrentITContent |= ITContent.Game;
                                break;
                            default:
                                connector.displayProcessing.CurrentITContent |= ITContent.Graphics;
                                break;

                        }
                    }
                    if (aviFrameInfo.dwFlags.HasFlag(CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE))
                    {
                        connector.quantizationRange.Supported = true;
                        // A direct enum cast, so QRange and CUI_ESC_INFOFRAME_QRANGE must share
                        // numeric values.
                        connector.quantizationRange.CurrentQRange = (QRange)aviFrameInfo.dwQuantRange;
                    }
                    if (aviFrameInfo.dwFlags.HasFlag(CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_PAR_INFO))
                    {
                        connector.aspectRatio.Supported = true;
                        // Supported ratios are the bits under
                        // CUI_ESC_AVIFRAME_INFO_PAR_SUPPORTED_VALUES shifted right by
                        // SET_REG_VALUE; the current ratio is the unshifted bits under the
                        // current-value mask.
                        uint supportedPar = (aviFrameInfo.dwAspectRatio & CUI_ESC_AVIFRAME_INFO_PAR_SUPPORTED_VALUES);
                        supportedPar >>= SET_REG_VALUE;
                        connector.aspectRatio.SupportedRatios = (AspectRatioFlags)supportedPar;
                        connector.aspectRatio.CurrentRatio = (AspectRatioFlags)(aviFrameInfo.dwAspectRatio & CUI_ESC_AVIFRAMEINFO_CURRENT_VALUE_MASK);
                    }

                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"GetHDMIConectorInfo. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }

            return result;
        }

        /// <summary>
        /// Function to set the HDMI Info for given display
        /// </summary>
        /// <param name="displayID">The Target Id of the display to set the opration</param>
        /// <param name="connector">The ConnectorFeatures to which data has tobe set</param>
        /// <returns>NTSTATUS status as returned from driver</returns>
        public NativeMethods.NTStatus SetHDMIConectorInfo(int displayID, ConnectorFeatures connector)
        {
            var result = NativeMethods.NTStatus.NotSupported;

            CUI_ESC_AVI_INFOFRAME_CUSTOM aviFrameInfo = new CUI_ESC_AVI_INFOFRAME_CUSTOM();
            result = (NativeMethods.NTStatus)SendAVIFrameInfo(displayID, ref aviFrameInfo, false);

            if (result == 0)
            {
                if (connector.displayProcessing.Supported)
                {
                    aviFrameInfo.dwFlags |= CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_ITCONTENT;
                    // Only the Enable bit decides bITContent; the content type is chosen
                    // separately below.
                    aviFrameInfo.bITContent = connector.displayProcessing.CurrentITContent.HasFlag(ITContent.Enable) ? (byte)1 : (byte)0;
                    // The switch matches CurrentITContent with the Enable bit masked off, so a
                    // value that combines Enable with a content type selects that type.
                    switch (connector.displayProcessing.CurrentITContent & ~ITContent.Enable)
                    {
                        case ITContent.Graphics:
                            aviFrameInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_NODATA;
                            break;
                        case ITContent.Photo:
                            aviFrameInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_PHOTO;
                            break;
                        case ITContent.Cinema:
                            aviFrameInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_CINEMA;
                            break;
                        case ITContent.Game:
                            aviFrameInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_GAME;
                            break;
                        // After masking, values that hold no content type or more than one, such
                        // as Photo | Game, fall back to NODATA.
                        default:
                            aviFrameInfo.dwITContentType = CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_NODATA;
                            break;
                    }
                }
                if (connector.quantizationRange.Supported)
                {
                    aviFrameInfo.dwFlags |= CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE;
                    // A direct enum cast, so both quantization enums must share numeric values.
                    aviFrameInfo.dwQuantRange = (CUI_ESC_INFOFRAME_QRANGE)connector.quantizationRange.CurrentQRange;
                }
                if (connector.aspectRatio.Supported)
                {
                    aviFrameInfo.dwFlags |= CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_PAR_INFO;
                    // CurrentRatio replaces all of dwAspectRatio, so the supported-ratio bits read
                    // by the first call are sent only if CurrentRatio itself contains them.
                    aviFrameInfo.dwAspectRatio = (UInt32)connector.aspectRatio.CurrentRatio;
                }

                // Passing true sends the modified struct to the driver, and the status of this
                // write becomes the return value.
                result = (NativeMethods.NTStatus)SendAVIFrameInfo(displayID, ref aviFrameInfo, true);
            }
   
            return result;
        }

    }
}
