/*
 * Sends display-driver escape calls for one adapter. Each method fills an argument struct, gets a
 * header from GetDisplayHeader for one escape function, and passes both to
 * DriverInterface<T>.InvokeDriverEscape with this.AdapterID. Rotation reads the active display
 * paths and sends each target's orientation. HDMI connector features go through one get/set AVI
 * infoframe escape: the getter turns infoframe flags into ConnectorFeatures, and the setter reads
 * the frame first, overlays the requested values and writes it back. Override output format and
 * pixel scaling each use their own escape, with an operation or opcode field that picks get or
 * set.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using DCRotation = PellaRel.ZALSAREL.CoreLibrary.Display.Model.DCRotation;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    public partial class EscapeCallYangra : IEscapeInterface
    {
        #region Public Methods

        /// <summary>
        /// Driver Escape to Notify Yangra of rotation change.
        /// </summary>
        /// <returns>NTStatus</returns>
       public NativeMethods.NTStatus NotifyRotationChangeToDriver()
        {
            // If GetDisplayConfig does not succeed, no escape is sent and the caller receives
            // NotImplemented, not the config call's own result.
            var status = NativeMethods.NTStatus.NotImplemented;

            QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths;
            // Both arrays are passed by ref, and activePaths.Length is read only after the call,
            // so NumDisplays counts whatever array the call leaves in place.
            DCPathInfo[] activePaths = new DCPathInfo[1];
            DCModeInfo[] modeInfoArray = new DCModeInfo[1];

            // The config result is cast to NTStatus, and only an exact Success leads to the
            // escape.
            if ((NativeMethods.NTStatus)DisplayManager.Instance.GetDisplayConfig(flags, ref activePaths, ref modeInfoArray) == NativeMethods.NTStatus.Success)
            {
                var args = new DD_CUI_ESC_ROTATION_INFO_FOR_KVM_ARGS();
                // The driver args hold at most 4 targets. With more than 4 active paths, only the
                // first 4 are sent.
                args.TargetID = new uint[4];
                args.Rotation = new DD_CUI_ESC_PIPE_ORIENTATION[4];
                // With 6 active paths NumDisplays is 4, and with 2 paths it is 2. TargetID and
                // Rotation slots past NumDisplays keep their default values.
                args.NumDisplays = (uint)Math.Min(activePaths.Length, args.TargetID.Length);
                var index = 0;

                foreach (var path in activePaths)
                {
                    // This cap matches the one used for NumDisplays, so the loop stops after 4
                    // entries and never writes past the arrays.
                    if (index >= args.TargetID.Length)
                    {
                        break;
                    }

                    args.TargetID[index] = path.targetInfo.id;

                    args.Rotation[index] = SetKVMRotation(path.targetInfo.rotation);
                    index++;
                }

                // The header selects the KVM rotation escape function.
                var escapeHeaderForConnectorInfo = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_ROTATION_FOR_KVM);
                // The driver's status is returned unchanged, and the caller sees no per-target
                // result.
                status = DriverInterface<DD_CUI_ESC_ROTATION_INFO_FOR_KVM_ARGS>.InvokeDriverEscape(this.AdapterID, escapeHeaderForConnectorInfo, ref args);
            }

            return status;
        }

        /// <summary>
        /// Maps the four display rotations to pipe orientations. Any other rotation value falls
        /// through to 0 degrees below.
        /// </summary>
        private DD_CUI_ESC_PIPE_ORIENTATION SetKVMRotation(Display.Model.DCRotation rotation)
        {
            switch (rotation)
            {
                case DCRotation.Identity:
                    return DD_CUI_ESC_PIPE_ORIENTATION.DD_CUI_ESC_PIPE_ORIENTATION_0;
                case DCRotation.Rotate90:
                    return DD_CUI_ESC_PIPE_ORIENTATION.DD_CUI_ESC_PIPE_ORIENTATION_90;
                case DCRotation.Rotate180:
                    return DD_CUI_ESC_PIPE_ORIENTATION.DD_CUI_ESC_PIPE_ORIENTATION_180;
                case DCRotation.Rotate270:
                    return DD_CUI_ESC_PIPE_ORIENTATION.DD_CUI_ESC_PIPE_ORIENTATION_270;
            }

            return DD_CUI_ESC_PIPE_ORIENTATION.DD_CUI_ESC_PIPE_ORIENTATION_0;
        }

        /// <summary>
        /// GEtHDMIConectorInfo 
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="connector"> populated connector struct</param>
        /// <returns>NTStatus</returns>
        public NativeMethods.NTStatus GetHDMIConectorInfo(int displayID, ref ConnectorFeatures connector)
        {
            // If SendAVIFrameInfo fails, its status is returned and connector is left exactly as
            // the caller passed it.
            var status = NativeMethods.NTStatus.NotSupported;

            try
            {
                // get supported params
                var aviInfoFrame = new DD_CUI_ESC_AVI_INFOFRAME_CUSTOM();
                // Reads the current AVI infoframe in get mode, so aviInfoFrame holds the driver's
                // values from here on.
                status = SendAVIFrameInfo(displayID, ref aviInfoFrame);
                if (status == NativeMethods.NTStatus.Success)
                {
                    // Each feature block runs only when the driver set that feature's flag.
                    // Otherwise that part of connector is not touched, and Supported is not
                    // cleared.
                    if (aviInfoFrame.Flags.HasFlag(DD_CUI_ESC_INFOFRAME_FLAG.DD_CUI_ESC_AVI_FLAG_ITCONTENT))
                    {
                        connector.displayProcessing.Supported = true;
                        // The bits are ORed into CurrentITContent, so any bits the caller set
                        // earlier are kept. An ITContent byte of 1 adds Enable, and any other
                        // value adds nothing.
                        connector.displayProcessing.CurrentITContent |= (aviInfoFrame.ITContent == 1) ? ITContent.Enable : 0;
                        // Each capability byte adds its content type to SupportedITContent only
                        // when it equals exactly 1.
                        if (aviInfoFrame.ITContentCaps.GraphicsContent == 1)
                        {
                            connector.displayProcessing.SupportedITContent |= ITContent.Graphics;
                        }

                        if (aviInfoFrame.ITContentCaps.PhotoContent == 1)
                        {
                            connector.displayProcessing.SupportedITContent |= ITContent.Photo;
                        }

                        if (aviInfoFrame.ITContentCaps.CinemaContent == 1)
                        {
                            connector.displayProcessing.SupportedITContent |= ITContent.Cinema;
                        }

                        if (aviInfoFrame.ITContentCaps.GameContent == 1)
                        {
                            connector.displayProcessing.SupportedITContent |= ITContent.Game;
                        }

                        // NODATA and any unlisted type both map to Graphics. For example,
                        // ITContent 1 with type PHOTO gives CurrentITContent Enable | Photo.
                        switch (aviInfoFrame.ITContentType)
                        {
                            case DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_NODATA:
                                connector.displayProcessing.CurrentITContent |= ITContent.Graphics;
                                break;

                            case DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_PHOTO:
                                connector.displayProcessing.CurrentITContent |= ITContent.Photo;
                                break;

                            case DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_CINEMA:
                                connector.displayProcessing.CurrentITContent |= ITContent.Cinema;
                                break;

                            case DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_GAME:
                                connector.displayProcessing.CurrentITContent |= ITContent.Game;
                                break;
                            default:
                                connector.displayProcessing.CurrentITContent |= ITContent.Graphics;
                                break;
                        }
                    }

                    if (aviInfoFrame.Flags.HasFlag(DD_CUI_ESC_INFOFRAME_FLAG.DD_CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE))
                    {
                        connector.quantizationRange.Supported = true;
                        // MaskQuantizationRange keeps only the low 16 bits of QuantRange before
                        // casting to QRange.
                        connector.quantizationRange.CurrentQRange = MaskQuantizationRange(aviInfoFrame.QuantRange);
                    }

                    if (aviInfoFrame.Flags.HasFlag(DD_CUI_ESC_INFOFRAME_FLAG.DD_CUI_ESC_AVI_FLAG_PAR_INFO))
                    {
                        connector.aspectRatio.Supported = true;
                        // AspectRatio packs two fields: bits 16–17 hold the supported ratios and
                        // the low 16 bits hold the current ratio. For 0x00020001, masking gives
                        // 0x00020000, shifting by 16 gives SupportedRatios 2, and CurrentRatio is
                        // 1.
                        uint aspectRatio_temp = aviInfoFrame.AspectRatio & 0x00030000;
                        aspectRatio_temp = aspectRatio_temp >> 16;
                        connector.aspectRatio.SupportedRatios = (AspectRatioFlags)aspectRatio_temp;
                        connector.aspectRatio.CurrentRatio = (AspectRatioFlags)(aviInfoFrame.AspectRatio & 0x0000FFFF);//Last 16 bits for active aspect ratio
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the method returns the last status assigned, which can be
                // Success if the throw came after the read.
                LoggingServices.Instance.WriteLine<EscapeCallYangra>
                    ("GetHDMIConectorInfo. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Drier Escape to SetHDMIConectorInfo
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="connector"></param>
        /// <returns>NTStatus</returns>
        public NativeMethods.NTStatus SetHDMIConectorInfo(int displayID, ConnectorFeatures connector)
        {
            var status = NativeMethods.NTStatus.NotSupported;

            var aviInfoFrame = new DD_CUI_ESC_AVI_INFOFRAME_CUSTOM();
            // This is read-modify-write: the frame is fetched first so fields this method does not
            // set keep the driver's values. If the read fails, nothing is written and the read's
            // status is returned.
            status = SendAVIFrameInfo(displayID, ref aviInfoFrame);
            if (status == NativeMethods.NTStatus.Success)
            {
                if (connector.displayProcessing.Supported)
                {
                    // Flags are only ORed in here, never cleared. A feature whose Supported is
                    // false keeps whatever flag state the read returned.
                    aviInfoFrame.Flags |= DD_CUI_ESC_INFOFRAME_FLAG.DD_CUI_ESC_AVI_FLAG_ITCONTENT;
                    // ITContent becomes 1 only when Enable is present in CurrentITContent.
                    aviInfoFrame.ITContent = connector.displayProcessing.CurrentITContent.HasFlag(ITContent.Enable) ? (byte)1 : (byte)0;
                    // The switch tests CurrentITContent with the Enable flag removed, so only the
                    // content type is matched.
                    switch (connector.displayProcessing.CurrentITContent & ~ITContent.Enable)
                    {
                        // Graphics is sent as NODATA, the reverse of the get side's mapping. A
                        // masked value with several types, such as Photo | Game, or with none,
                        // also falls to NODATA.
                        case ITContent.Graphics:
                            aviInfoFrame.ITContentType = DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_NODATA;
                            break;

                        case ITContent.Photo:
                            aviInfoFrame.ITContentType = DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_PHOTO;
                            break;

                        case ITContent.Cinema:
                            aviInfoFrame.ITContentType = DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_CINEMA;
                            break;

                        case ITContent.Game:
                            aviInfoFrame.ITContentType = DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_GAME;
                            break;

                        default:
                            aviInfoFrame.ITContentType = DD_CUI_ESC_AVI_IT_CONTENT.DD_CUI_ESC_AVI_ITC_NODATA;
                            break;
                    }
                }

                if (connector.quantizationRange.Supported)
                {
                    aviInfoFrame.Flags |= DD_CUI_ESC_INFOFRAME_FLAG.DD_CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE;
                    // The whole QRange value is written as a uint. The read side masks the field
                    // to its low 16 bits.
                    aviInfoFrame.QuantRange = (uint)connector.quantizationRange.CurrentQRange;
                }

                if (connector.aspectRatio.Supported)
                {
                    aviInfoFrame.Flags |= DD_CUI_ESC_INFOFRAME_FLAG.DD_CUI_ESC_AVI_FLAG_PAR_INFO;
                    // The whole AspectRatio field is replaced with CurrentRatio's value. The bits
                    // 16–17 seen on the read side therefore come from CurrentRatio, not from the
                    // read.
                    aviInfoFrame.AspectRatio = (uint)connector.aspectRatio.CurrentRatio;
                }

                // The same frame, now changed, is sent back with bSet true. On success
                // aviInfoFrame also receives the driver's reply.
                status = SendAVIFrameInfo(displayID, ref aviInfoFrame, true);
            }

            return status;
        }

        public DCVideoOutputTechnology GetConnectorInfo(int displayID)
        {
            var args = GetDisplayDeviceInfo(displayID);
            // The connector type comes from the device info that GetDisplayDeviceInfo returns for
            // this display.
            return GetDCConnectorType(args.ConnectorInfo.SupportedConnectors);
        }

        /// <summary>
        /// The switch matches exact values. MIPI maps to Internal, and any value not equal to one
        /// listed case, including combined values, maps to Other.
        /// </summary>
        private DCVideoOutputTechnology GetDCConnectorType(DD_CUI_ESC_CONNECTOR_TYPE connectorType)
        {
            switch (connectorType)
            {
                case DD_CUI_ESC_CONNECTOR_TYPE.DD_CUI_ESC_CONNECTOR_EDP: return DCVideoOutputTechnology.DisplayportEmbedded;
                case DD_CUI_ESC_CONNECTOR_TYPE.DD_CUI_ESC_CONNECTOR_DP: return DCVideoOutputTechnology.DisplayportExternal;
                case DD_CUI_ESC_CONNECTOR_TYPE.DD_CUI_ESC_CONNECTOR_HDMI: return DCVideoOutputTechnology.Hdmi;
                case DD_CUI_ESC_CONNECTOR_TYPE.DD_CUI_ESC_CONNECTOR_DVI: return DCVideoOutputTechnology.Dvi;
                case DD_CUI_ESC_CONNECTOR_TYPE.DD_CUI_ESC_CONNECTOR_MIPI: return DCVideoOutputTechnology.Internal;
                default: return DCVideoOutputTechnology.Other;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This driver function gets or sets AVI Info Frame Data
        /// </summary>
        private NativeMethods.NTStatus SendAVIFrameInfo(
            int displayID, ref DD_CUI_ESC_AVI_INFOFRAME_CUSTOM aviInfoFrame, bool bSet = false
        )
        {
            var status = NativeMethods.NTStatus.NotSupported;

            try
            {
                var args = new DD_CUI_ESC_GET_SET_CUSTOM_AVI_INFO_FRAME_ARGS();
                // In set mode the caller's whole frame is copied in and its Command is forced to
                // SET. In get mode the frame starts from defaults with only Command set to GET.
                if (bSet)
                {
                    // Set
                    args.AVIInfoFrame = aviInfoFrame;
                    args.AVIInfoFrame.Command = DD_CUI_ESC_HDMI_COMMAND.DD_CUI_ESC_HDMI_COMMAND_SET;
                    args.Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_SET;
                }
                else
                {
                    // Get
                    args.Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_GET;
                    args.AVIInfoFrame.Command = DD_CUI_ESC_HDMI_COMMAND.DD_CUI_ESC_HDMI_COMMAND_GET;
                }

                // Guid, TypeCode and Length are set after either branch, so they override whatever
                // the caller's frame held. Length is the marshalled size of the custom infoframe
                // struct.
                args.AVIInfoFrame.Guid = ColorDataYangra.DD_CUI_ESC_AVI_INFOFRAME_GUID;
                args.AVIInfoFrame.TypeCode = DD_CUI_ESC_HDMI_INFO_TYPE.DD_CUI_ESC_AVI_TYPE;
                args.AVIInfoFrame.Length = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DD_CUI_ESC_AVI_INFOFRAME_CUSTOM));
                // displayID is cast to uint, so a negative ID wraps; for example, -1 becomes
                // 4294967295.
                args.TargetID = (uint)displayID;

                var escapeHeaderForDisplayInfo = GetDisplayHeader
                (
                    DD_ESCAPE_FUNC.DD_ESC_GET_SET_CUSTOM_AVI_INFO_FRAME
                );

                status = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_AVI_INFO_FRAME_ARGS>.InvokeDriverEscape
                    (this.AdapterID, escapeHeaderForDisplayInfo, ref args);

                // The caller's frame is replaced only on Success. On failure it keeps the values
                // it came in with.
                if (status == NativeMethods.NTStatus.Success)
                {
                    aviInfoFrame = args.AVIInfoFrame;
                }
            }
            catch (Exception ex)
            {
                // Returns NotSupported if the throw happened before the escape, or the escape's
                // status if it happened after.
                LoggingServices.Instance.WriteLine<EscapeCallYangra>
                    ("GetAVIFrameInfo. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        private QRange MaskQuantizationRange(uint quantRange)
        {
            // Keeps the low 16 bits; for example, 0x00010002 becomes 0x0002.
            quantRange &= 0xFFFF;
            return (QRange)quantRange;
        }
        #endregion Private Methods

        #region Override Output Format

        /// <summary>
        /// This method will send the esc call to graphics driver to get current max supported BPC and Format 
        /// </summary>
        /// <param name="displayID"></param>
        /// <returns></returns>
        public NativeMethods.NTStatus GetOverrideOutputFormat(uint displayID, ref OverrideOutputFormatPayload overrideOutputFormat)
        {
            // Unsuccessful is returned if an exception is thrown before the escape sets status.
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                // The null check is inside the try and returns InvalidParameters without logging.
                if (overrideOutputFormat is null)
                {
                    return NativeMethods.NTStatus.InvalidParameters;
                }

                OverrideOutputFormatDataYangra.DD_IGCC_ESC_GET_SET_OVERRIDE_OUTPUTFORMAT overrideFormatEscapeArgs = new OverrideOutputFormatDataYangra.DD_IGCC_ESC_GET_SET_OVERRIDE_OUTPUTFORMAT()
                {
                    TargetId = displayID,
                    Operation = OverrideOutputFormatDataYangra.DD_IGCC_ESC_OVERRIDE_OPERATION.DD_IGCC_ESC_OVERRIDE_OPERATION_GET
                };

                // Get and set share this escape function; the Operation field in the args tells
                // them apart.
                GFX_ESCAPE_HEADER escapeHeaderToGetCurrentFormat = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_OVERRIDE_OUTPUT_FORMAT);

                status = DriverInterface<OverrideOutputFormatDataYangra.DD_IGCC_ESC_GET_SET_OVERRIDE_OUTPUTFORMAT>.InvokeDriverEscape
                                    (this.AdapterID, escapeHeaderToGetCurrentFormat, ref overrideFormatEscapeArgs);

                if (status == NativeMethods.NTStatus.Success)
                {
                    // A zero mask is not copied, so SupportedBPC and SupportedEncoding keep the
                    // caller's earlier values. OutputBPC and OutputEncoding are copied on every
                    // success, even when zero.
                    if (overrideFormatEscapeArgs.SupportedBpcMask != 0)
                    {
                        overrideOutputFormat.SupportedBPC = overrideFormatEscapeArgs.SupportedBpcMask;
                    }

                    if (overrideFormatEscapeArgs.SupportedEncodingMask != 0)
                    {
                        overrideOutputFormat.SupportedEncoding = overrideFormatEscapeArgs.SupportedEncodingMask;
                    }

                    overrideOutputFormat.OutputBPC = overrideFormatEscapeArgs.OverrideBpc;
                    overrideOutputFormat.OutputEncoding = overrideFormatEscapeArgs.OverrideEncodingFormat;
                }

            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>
                        ("GetOverrideOutputFormat: Failed. ", LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// This method will send the esc call to graphics driver to set BPC and Format 
        /// </summary>
        /// <param name="displayID"></param>
        /// <returns></returns>
        public NativeMethods.NTStatus SetOverrideOutputFormat(uint displayID, OverrideOutputFormatPayload overrideOutputFormat)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                if (overrideOutputFormat is null)
                {
                    return NativeMethods.NTStatus.InvalidParameters;
                }

                // Only the BPC and encoding are sent. The supported-mask fields stay at their
                // default values in the set request.
                OverrideOutputFormatDataYangra.DD_IGCC_ESC_GET_SET_OVERRIDE_OUTPUTFORMAT overrideFormatEscapeArgs = new OverrideOutputFormatDataYangra.DD_IGCC_ESC_GET_SET_OVERRIDE_OUTPUTFORMAT()
                {
                    TargetId = displayID,
                    Operation = OverrideOutputFormatDataYangra.DD_IGCC_ESC_OVERRIDE_OPERATION.DD_IGCC_ESC_OVERRIDE_OPERATION_SET,
                    OverrideBpc = overrideOutputFormat.OutputBPC,
                    OverrideEncodingFormat = overrideOutputFormat.OutputEncoding
                };

                GFX_ESCAPE_HEADER escapeHeaderToSetFormat = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_OVERRIDE_OUTPUT_FORMAT);

                // The driver's status is returned as is, and the args are not read back into
                // overrideOutputFormat.
                status = DriverInterface<OverrideOutputFormatDataYangra.DD_IGCC_ESC_GET_SET_OVERRIDE_OUTPUTFORMAT>.InvokeDriverEscape
                                    (this.AdapterID, escapeHeaderToSetFormat, ref overrideFormatEscapeArgs);
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>
                        ("SetOverrideOutputFormat: Failed. ", LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }
        #endregion Override Output Format

        #region pixel scaling

        /// <summary>
        /// Driver Escape to SetPixelScaling
        /// </summary>
        /// <returns>NTStatus</returns>
        /// <exception cref="ArgumentException"></exception>
        public NativeMethods.NTStatus SetPixelScaling
            (PixelScalingData pixelScalingData, ref bool bModeSetRequired)
        {
            // Unlike the other entry points here, a null argument is logged and then thrown as
            // ArgumentException, not returned as a status.
            if (pixelScalingData is null)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>(
                    "SetPixelScaling: pixel scaling data is Null", LogLevel.Error, null, LogFilters.None);
                throw new ArgumentException(nameof(PixelScalingData));
            }

            PixelScalingData previousScalingData = new PixelScalingData();
            // Reset first, so if GetPixelScaling fails the caller is told no mode set is required.
            bModeSetRequired = false;
            if (GetPixelScaling(ref previousScalingData) == NativeMethods.NTStatus.Success)
            {
                // ModeSetRequired compares the current scaling mode with the requested one to
                // decide whether a mode set must follow.
                bModeSetRequired = ModeSetRequired(previousScalingData.ScalingMode, pixelScalingData.ScalingMode);
            }

            PixelScalingDataYangra.DD_CUI_ESC_GET_SET_NN_ARGS args = new PixelScalingDataYangra.DD_CUI_ESC_GET_SET_NN_ARGS();
            args.OpCode = PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_OPCODE.DD_CUI_ESC_SET_NN_SCALING_STATE;
            // SetPixelScalingMode turns the requested mode into the driver's nearest-neighbour
            // scaling state for the SET opcode.
            args.NNScalingState = this.SetPixelScalingMode(pixelScalingData.ScalingMode);

            GFX_ESCAPE_HEADER esc_header =
                GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_NN_SCALING);

            // bModeSetRequired is already set before this escape runs, so it keeps its value even
            // if the escape fails.
            return DriverInterface<PixelScalingDataYangra.DD_CUI_ESC_GET_SET_NN_ARGS>.InvokeDriverEscape(this.AdapterID, esc_header, ref args);
        }

        #endregion pixel scaling

    }
}
