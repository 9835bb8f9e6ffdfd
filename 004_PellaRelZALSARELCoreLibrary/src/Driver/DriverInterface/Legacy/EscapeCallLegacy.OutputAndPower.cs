/*
 * Implements the output, HDMI info-frame and power-feature parts of the legacy escape interface.
 * Each public call fills a driver escape payload struct, tags it with a header from
 * GetDisplayHeader and sends it through DriverInterface<T>.InvokeDriverEscape to the adapter. The
 * reply is then mapped back to model types. AVI info-frame updates are read-modify-write:
 * SetHDMIConectorInfo reads the current frame through SendAVIFrameInfo, edits only the supported
 * fields, then writes it back with the same helper. Power features use a bitfield with named
 * features on bits 1 to 15; the two ParsePowerFeatures overloads convert between that bitfield and
 * the PowerFeatures entity, and SetBitPowerFeatures re-encodes it with one feature overridden,
 * which SetDRRS wraps around Get/SetPowerConservationData. Failures come back as NTStatus values
 * or fallback results, with exceptions logged rather than thrown, and the pixel-scaling and LACE
 * calls return fixed not-supported results.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    using Driver.DriverInterface.Legacy.Model;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Runtime.InteropServices;
    using Display.Model;
    using Driver.Native;
    using Logging;
    using Power.Model;
    using Model.Backend;

    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// Reads the display's current AVI info frame, then for each of IT content, quantization
        /// range and aspect ratio that the connector reports as supported it sets the matching flag
        /// and value, and writes the frame back. Groups that are not supported keep whatever the
        /// driver returned. Returns the read's status if the read fails, otherwise the status of
        /// the write.
        /// </summary>
        public NativeMethods.NTStatus SetHDMIConectorInfo(int displayID, ConnectorFeatures connector)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.NotSupported;
            // The zeroed struct is only a carrier: SendAVIFrameInfo fills in guid, command, type
            // code and length, and on success replaces it with the driver's frame.
            var cmdLegacy = new HDMIDataLegacy.CUI_ESC_AVI_INFOFRAME_CUSTOM();
            status = this.SendAVIFrameInfo(displayID, ref cmdLegacy);

            if (status == NativeMethods.NTStatus.Success)
            {
                if (connector.displayProcessing.Supported)
                {
                    cmdLegacy.dwFlags |= HDMIDataLegacy.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_ITCONTENT;
                    // bITContent becomes 1 when CurrentITContent includes the Enable flag and 0
                    // otherwise, independent of which content type the switch below picks.
                    cmdLegacy.bITContent = (byte)(connector.displayProcessing.CurrentITContent.HasFlag(ITContent.Enable) ? 1 : 0);

                    // The switch compares the whole value, so photo, cinema or game are chosen
                    // only on an exact match; graphics and every other value, combined flags
                    // included, send the no-data content type.
                    switch (connector.displayProcessing.CurrentITContent)
                    {
                        case ITContent.Graphics:
                            cmdLegacy.dwITContentType = HDMIDataLegacy.CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_NODATA;
                            break;
                        case ITContent.Photo:
                            cmdLegacy.dwITContentType = HDMIDataLegacy.CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_PHOTO;
                            break;
                        case ITContent.Cinema:
                            cmdLegacy.dwITContentType = HDMIDataLegacy.CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_CINEMA;
                            break;
                        case ITContent.Game:
                            cmdLegacy.dwITContentType = HDMIDataLegacy.CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_GAME;
                            break;
                        case ITContent.Graphics | ITContent.Photo:
                        default:
                            cmdLegacy.dwITContentType = HDMIDataLegacy.CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_NODATA;
                            break;
                    }
                }

                if (connector.quantizationRange.Supported)
                {
                    //Apply QR: Full, Limited or Default dependng on value in config

                    cmdLegacy.dwFlags |= HDMIDataLegacy.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE;
                    // Direct cast from the model's range enum to the driver's QRANGE enum, so the
                    // two must share numeric values one to one.
                    cmdLegacy.dwQuantRange = (HDMIDataLegacy.CUI_ESC_INFOFRAME_QRANGE)connector.quantizationRange.CurrentQRange;
                }

                if (connector.aspectRatio.Supported)
                {
                    //Apply Aspect ratio: 4:3, 16:9, Square or Default dependng on value in config
                    cmdLegacy.dwFlags |= HDMIDataLegacy.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_PAR_INFO;
                    // Sent as the raw numeric value of CurrentRatio, so the model's ratio enum has
                    // to use the driver's encoding.
                    cmdLegacy.dwAspectRatio = (uint)connector.aspectRatio.CurrentRatio;
                }

                // Same struct, now with bSet true, so the helper sends a SET and keeps the flags
                // and values edited above instead of clearing them.
                status = this.SendAVIFrameInfo(displayID, ref cmdLegacy, true);
            }

            return status;
        }

        /// <summary>
        /// Asks the driver which connector type is attached to the display and maps it to
        /// DCVideoOutputTechnology. A failed status, a thrown exception or an unmapped type all
        /// yield Other, so Other covers both failures and unknown connectors.
        /// </summary>
        public DCVideoOutputTechnology GetConnectorInfo(int displayID)
        {
            try
            {
                // The wrapper carries the display id; the connector-info query with its GUID is
                // embedded into it through Set before the escape is sent.
                HDMIDataLegacy.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS cmdLegacy = new HDMIDataLegacy.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS((uint)displayID);

                var inpCmdLegacy = new HDMIDataLegacy.CUI_ESC_GET_CONNECTOR_INFO();
                inpCmdLegacy.Guid = HDMIDataLegacy.CUI_ESC_INTEL_GETCONNECTOR_INFO_GUID;
                cmdLegacy.Set(inpCmdLegacy);

                var header = this.GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_DISPLAY_PARAM);
                var status = DriverInterface<HDMIDataLegacy.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS>.InvokeDriverEscape(((IEscapeInterface)this).AdapterID, header, ref cmdLegacy);

                if (status == NativeMethods.NTStatus.Success)
                {
                    // On success the reply is read back out of the same wrapper, which the escape
                    // updated through ref.
                    inpCmdLegacy = cmdLegacy.ConnectorInfo();
                    // The attached-connector field is reinterpreted as the driver's connector
                    // enum; a value equal to none of the five mapped members falls through to
                    // Other.
                    HDMIDataLegacy.CUI_ESC_CONNECTOR_TYPE connectorAttached = (HDMIDataLegacy.CUI_ESC_CONNECTOR_TYPE)inpCmdLegacy.dwAttachedConnectors;
                    return this.GetDCConnectorType(connectorAttached);
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed, so execution falls through to the Other result below.
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"GetConnectorInfo. Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }

            return DCVideoOutputTechnology.Other;
        }

        /// <summary>
        /// Pure mapping: eDP to embedded DisplayPort, DP to external DisplayPort, HDMI and DVI to
        /// their own members, MIPI to Internal, anything else to Other.
        /// </summary>
        private DCVideoOutputTechnology GetDCConnectorType(HDMIDataLegacy.CUI_ESC_CONNECTOR_TYPE connectorType)
        {
            switch (connectorType)
            {
                case HDMIDataLegacy.CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_EDP:
                    return DCVideoOutputTechnology.DisplayportEmbedded;
                case HDMIDataLegacy.CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_DP:
                    return DCVideoOutputTechnology.DisplayportExternal;
                case HDMIDataLegacy.CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_HDMI:
                    return DCVideoOutputTechnology.Hdmi;
                case HDMIDataLegacy.CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_DVI:
                    return DCVideoOutputTechnology.Dvi;
                case HDMIDataLegacy.CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_MIPI:
                    return DCVideoOutputTechnology.Internal;
                default:
                    return DCVideoOutputTechnology.Other;
            }
        }

        /// <summary>
        /// Wraps the AVI info frame in the display-parameter escape and sends it as a GET by
        /// default, or as a SET when bSet is true. The ref frame is replaced with the driver's
        /// reply only on success; on failure it keeps the header fields filled in here. Returns
        /// NotSupported if an exception is thrown before the escape returns.
        /// </summary>
        private NativeMethods.NTStatus SendAVIFrameInfo(int displayID, ref HDMIDataLegacy.CUI_ESC_AVI_INFOFRAME_CUSTOM aviInfoFrame, bool bSet = false)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.NotSupported;
            try
            {
                // A fresh wrapper is built on each call, keyed by display id; Set copies the
                // finished frame into it just before the escape.
                var Legacy = new HDMIDataLegacy.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS((uint)displayID);

                // The header fields are filled on every call, so callers never need to set guid,
                // type code or length themselves.
                aviInfoFrame.guid = HDMIDataLegacy.CUI_ESC_AVI_INFOFRAME_GUID;
                aviInfoFrame.dwCommand = HDMIDataLegacy.CUI_ESC_HDMI_COMMAND.CUI_ESC_HDMI_COMMAND_GET;
                // A SET keeps the caller's flags and values. A GET first clears flags, aspect
                // ratio and quantization range, so the reply reflects only what the driver fills
                // in.
                if (bSet)
                {
                    aviInfoFrame.dwCommand = HDMIDataLegacy.CUI_ESC_HDMI_COMMAND.CUI_ESC_HDMI_COMMAND_SET;
                }
                else
                {
                    //Clear Output values for we get the call succussfully
                    aviInfoFrame.dwFlags = 0x0;
                    aviInfoFrame.dwAspectRatio = 0x0;
                    aviInfoFrame.dwQuantRange = 0x0;
                }
                aviInfoFrame.uiTypeCode = HDMIDataLegacy.CUI_ESC_HDMI_INFO_TYPE.CUI_ESC_AVI_TYPE;
                // uiLength is the marshaled size of the whole custom struct, which is the layout
                // handed to the driver.
                aviInfoFrame.uiLength = (uint)Marshal.SizeOf(typeof(HDMIDataLegacy.CUI_ESC_AVI_INFOFRAME_CUSTOM));
                Legacy.Set(aviInfoFrame);

                var header = this.GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_DISPLAY_PARAM);
                status = DriverInterface<HDMIDataLegacy.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS>.InvokeDriverEscape(((IEscapeInterface)this).AdapterID, header, ref Legacy);

                if (status == NativeMethods.NTStatus.Success)
                {
                    aviInfoFrame = Legacy.AVIInfoFrame();
                }
            }
            catch (Exception e)
            {
                // The status stays NotSupported unless the escape had already returned before the
                // exception.
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"SendAVIFrameInfo. Exception:{e.Message}{e.InnerException}", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// Reads the display's current override bpc and encoding, plus the supported masks, into
        /// the caller's payload. A null payload returns InvalidParameters without any driver call.
        /// An exception is logged and the status at that moment is returned, which is Unsuccessful
        /// if the escape had not yet returned.
        /// </summary>
        public NativeMethods.NTStatus GetOverrideOutputFormat(uint displayID, ref OverrideOutputFormatPayload overrideOutputFormat)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                if (null == overrideOutputFormat)
                {
                    return NativeMethods.NTStatus.InvalidParameters;
                }

                // GET request addressed by ulDisplayUID, which is the uint displayID exactly as
                // given.
                var overrideOutputFormatLegacy = new OverrideOutputFormatLegacy.ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT()
                {
                    ulDisplayUID = displayID,
                    OpType = OverrideOutputFormatLegacy.CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_GET
                };

                var headerType = this.GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_OVERRIDE_OUTPUT_FORMAT);
                status = DriverInterface<OverrideOutputFormatLegacy.ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT>.InvokeDriverEscape(((IEscapeInterface)this).AdapterID, headerType, ref overrideOutputFormatLegacy);

                // Supported masks are copied only when nonzero, so a zero mask from the driver
                // leaves the payload's existing value in place; the current bpc and encoding are
                // copied on every success, zero included.
                if (NativeMethods.NTStatus.Success == status)
                {
                    // only update the supported fields
                    if (0 != overrideOutputFormatLegacy.stSupportedBpcMask)
                    {
                        overrideOutputFormat.SupportedBPC = overrideOutputFormatLegacy.stSupportedBpcMask;
                    }

                    if (0 != overrideOutputFormatLegacy.stSupportedEncodingMask)
                    {
                        overrideOutputFormat.SupportedEncoding = overrideOutputFormatLegacy.stSupportedEncodingMask;
                    }

                    overrideOutputFormat.OutputBPC = overrideOutputFormatLegacy.stOverrideBpc;
                    overrideOutputFormat.OutputEncoding = overrideOutputFormatLegacy.stOverrideEncodingFormat;
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetOverrideOutputFormat: Failed. ", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// Sends the payload's bpc and encoding as a SET for the display. Nothing is read back, so
        /// the applied values are only visible through a later GetOverrideOutputFormat. A null
        /// payload returns InvalidParameters before any driver call.
        /// </summary>
        public NativeMethods.NTStatus SetOverrideOutputFormat(uint displayID, OverrideOutputFormatPayload overrideOutputFormat)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                if (null == overrideOutputFormat)
                {
                    return NativeMethods.NTStatus.InvalidParameters;
                }

                var overrideOutputFormatLegacy = new OverrideOutputFormatLegacy.ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT()
                {
                    ulDisplayUID = displayID,
                    OpType = OverrideOutputFormatLegacy.CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_SET,
                    stOverrideBpc = overrideOutputFormat.OutputBPC,
                    stOverrideEncodingFormat = overrideOutputFormat.OutputEncoding
                };

                var headerType = this.GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_OVERRIDE_OUTPUT_FORMAT);
                status = DriverInterface<OverrideOutputFormatLegacy.ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT>.InvokeDriverEscape(((IEscapeInterface)this).AdapterID, headerType, ref overrideOutputFormatLegacy);
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetOverrideOutputFormat: Failed. ", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// No legacy escape is used for pixel scaling. A non-null payload is reset to unsupported
        /// with scaling disabled and NotSupported is returned; a null payload is logged and gives
        /// CommandFailed.
        /// </summary>
        public NativeMethods.NTStatus GetPixelScaling(ref PixelScalingData pixelScalingData)
        {
            if (null == pixelScalingData)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetPixelScaling: pixel scaling data is Null", LogLevel.Error);
                return NativeMethods.NTStatus.CommandFailed;
            }

            pixelScalingData.Supported = false;
            pixelScalingData.ScalingMode = PixelScalingMode.Disable;

            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// Never calls the driver; it clears bModeSetRequired so this path never asks the caller
        /// for a mode set, and reports NotSupported.
        /// </summary>
        public NativeMethods.NTStatus SetPixelScaling(PixelScalingData pixelScalingData, ref bool bModeSetRequired)
        {
            bModeSetRequired = false;
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// Get data using PWRCONS_DPS_PARAM and return PWRDPSPARAMS object
        /// </summary>
        private PWRDPSPARAMS GetDPSParams(PowerDataLegacy.PWRCONS_DPS_PARAM param)
        {
            // Copies the ten fixed refresh-rate fields into DpsRefreshRates in order, so the list
            // always holds ten entries; NumOfRefreshRates is copied separately and does not trim
            // the list.
            var pwrdpsParam = new PWRDPSPARAMS();
            pwrdpsParam.BaseLowRefreshRate = param.BaseLowRefreshRate;
            pwrdpsParam.DpsParamsReturnCode = param.DpsParamsReturnCode;
            pwrdpsParam.DpsRefreshRates = new List<uint>();
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate0);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate1);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate2);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate3);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate4);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate5);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate6);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate7);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate8);
            pwrdpsParam.DpsRefreshRates.Add(param.DpsRefreshRate9);
            pwrdpsParam.IsMFD = param.IsMFD;
            pwrdpsParam.IsSupportForStaticDRRS = param.IsSupportForStaticDRRS;
            pwrdpsParam.LastUserSelectedModeSetRR = param.LastUserSelectedModeSetRR;
            pwrdpsParam.NumOfRefreshRates = param.NumOfRefreshRates;

            LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetDPSParams " + param.NumOfRefreshRates, LogLevel.Info);
            return pwrdpsParam;
        }

        /// <summary>
        /// Parse the power feature data from driver and cast to entity
        /// </summary>
        /// <param name="features">Features data, driver specific enum</param>
        /// <returns>Enitiy with parsed data</returns>
        public PowerDataLegacy.PowerFeatures ParsePowerFeatures(int features)
        {
            // Each named feature reads one bit from 1 to 15, and bit 0 and bits above 15 are
            // ignored. For example, features = 0x140 (bits 6 and 8) gives DPS and PSR true and all
            // others false.
            PowerDataLegacy.PowerFeatures powerFeatures = new PowerDataLegacy.PowerFeatures()
            {
                DPST = (features & (1 << 1)) != 0,
                LACE = (features & (1 << 2)) != 0,
                CXSR = (features & (1 << 3)) != 0,
                FBC = (features & (1 << 4)) != 0,
                GSV = (features & (1 << 5)) != 0,
                DPS = (features & (1 << 6)) != 0,
                RS = (features & (1 << 7)) != 0, //Retention State
                PSR = (features & (1 << 8)) != 0,
                IPS = (features & (1 << 9)) != 0,
                SS = (features & (1 << 10)) != 0, //Smooth Sync
                DFPS = (features & (1 << 11)) != 0, //Dyanmic FPS
                ADT = (features & (1 << 12)) != 0, //Automatic display tuning
                PVQC = (features & (1 << 13)) != 0, //Panel video quality control
                DCC = (features & (1 << 14)) != 0, //Display Color Calibration
                SLPM = (features & (1 << 15)) != 0, //Super Low Power Mode

            };
            return powerFeatures;
        }

        /// <summary>
        /// Extra the bit from entity and return int
        /// </summary>
        /// <param name="powerFeatures">Entity</param>
        /// <returns>interger with set bits</returns>
        public ushort ParsePowerFeatures(PowerDataLegacy.PowerFeatures powerFeatures)
        {
            // Inverse of the int overload with the same bit positions 1 to 15. Bit 0 stays clear
            // and the result always fits a ushort. For example, DPST and SLPM true gives 0x0002 |
            // 0x8000 = 0x8002.
            int featuresBitField = 0;
            featuresBitField |= powerFeatures.DPST ? (1 << 1) : 0;
            featuresBitField |= powerFeatures.LACE ? (1 << 2) : 0;
            featuresBitField |= powerFeatures.CXSR ? (1 << 3) : 0;
            featuresBitField |= powerFeatures.FBC ? (1 << 4) : 0;
            featuresBitField |= powerFeatures.GSV ? (1 << 5) : 0;
            featuresBitField |= powerFeatures.DPS ? (1 << 6) : 0;
            featuresBitField |= powerFeatures.RS ? (1 << 7) : 0;
            featuresBitField |= powerFeatures.PSR ? (1 << 8) : 0;
            featuresBitField |= powerFeatures.IPS ? (1 << 9) : 0;
            featuresBitField |= powerFeatures.SS ? (1 << 10) : 0;
            featuresBitField |= powerFeatures.DFPS ? (1 << 11) : 0;
            featuresBitField |= powerFeatures.ADT ? (1 << 12) : 0;
            featuresBitField |= powerFeatures.PVQC ? (1 << 13) : 0;
            featuresBitField |= powerFeatures.DCC ? (1 << 14) : 0;
            featuresBitField |= powerFeatures.SLPM ? (1 << 15) : 0;
            return (ushort)featuresBitField;
        }

        /// <summary>
        /// Set the bit for particular feature
        /// </summary>
        /// <param name="powerFeatures">Entity with presentstate</param>
        /// <param name="enable">Bool field to enable or disable</param>
        /// <param name="powerFeatureTypes">PowerFeatureType to set</param>
        public ushort SetBitPowerFeatures(PowerDataLegacy.PowerFeatures powerFeatures,
            bool enable, PowerDataLegacy.PowerFeatureTypes powerFeatureTypes)
        {
            // Encodes like the ushort ParsePowerFeatures overload, except that the bit of the
            // feature named by powerFeatureTypes comes from enable instead of the entity. For
            // example, with only FBC set (0x10), enable true and DPS selected, the result is 0x10
            // | 0x40 = 0x50; with enable false the same call gives 0x10. The entity is only read,
            // never modified.
            int featuresBitField = 0;
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.DPST
                ? (enable ? (1 << 1) : 0) : (powerFeatures.DPST ? (1 << 1) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.LACE
                ? (enable ? (1 << 2) : 0) : (powerFeatures.LACE ? (1 << 2) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.CXSR
                ? (enable ? (1 << 3) : 0) : (powerFeatures.CXSR ? (1 << 3) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.FBC
                ? (enable ? (1 << 4) : 0) : (powerFeatures.FBC ? (1 << 4) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.GSV
                ? (enable ? (1 << 5) : 0) : (powerFeatures.GSV ? (1 << 5) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.DPS
                ? (enable ? (1 << 6) : 0) : (powerFeatures.DPS ? (1 << 6) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.RS
                ? (enable ? (1 << 7) : 0) : (powerFeatures.RS ? (1 << 7) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.PSR
                ? (enable ? (1 << 8) : 0) : (powerFeatures.PSR ? (1 << 8) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.IPS
                ? (enable ? (1 << 9) : 0) : (powerFeatures.IPS ? (1 << 9) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.SS
                ? (enable ? (1 << 10) : 0) : (powerFeatures.SS ? (1 << 10) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.DFPS
                ? (enable ? (1 << 11) : 0) : (powerFeatures.DFPS ? (1 << 11) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.ADT
                ? (enable ? (1 << 12) : 0) : (powerFeatures.ADT ? (1 << 12) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.PVQC
                ? (enable ? (1 << 13) : 0) : (powerFeatures.PVQC ? (1 << 13) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.DCC
                ? (enable ? (1 << 14) : 0) : (powerFeatures.DCC ? (1 << 14) : 0);
            featuresBitField |= powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.SLPM
                ? (enable ? (1 << 15) : 0) : (powerFeatures.SLPM ? (1 << 15) : 0);
            return (ushort)featuresBitField;
        }

        /// <summary>
        /// Set the Dynamic Refersh rate for Auto FPS switch using older driver method
        /// </summary>
        /// <param name="value">enable DRRS</param>
        public NativeMethods.NTStatus SetDRRS(bool value)
        {
            // Read-modify-write of the feature settings for the PWR_DC source. The args start as a
            // GET and the driver fills in the currently enabled features. Only the DPS bit is
            // changed to value, then the same struct is switched to SET and sent back.
            PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS cmdLegacy =
                new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS
                {
                    OldVersion = 0,
                    Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                    OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                    PwrSrcType = PowerDataLegacy.PWR_SRC_FLAG.PWR_DC
                };

            // Fills cmdLegacy by ref with the current policy, so the bits written below start from
            // the driver's present settings.
            this.GetPowerConservationData(ref cmdLegacy);

            // The enabled-features field is widened to int for parsing; only bits 1 to 15 survive
            // the re-encoding below.
            PowerDataLegacy.PowerFeatures features = ParsePowerFeatures
                ((int)cmdLegacy.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);

            // Setting DPS on the entity and naming DPS as the override in the next call both make
            // the written DPS bit equal value.
            features.DPS = value;

            cmdLegacy.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures =
                SetBitPowerFeatures(features, value, PowerDataLegacy.PowerFeatureTypes.DPS);

            // Only the operation type changes, while operation, power source and the rest of the
            // read data stay as they are after the read, so the SET carries the full policy.
            cmdLegacy.OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;

            NativeMethods.NTStatus status = this.SetPowerConservationData(ref cmdLegacy);
            return status;
        }

        #region Obselete API
        /// <summary>
        /// Kept to satisfy the interface: no driver call is made and Unsuccessful is always
        /// returned.
        /// </summary>
        public NativeMethods.NTStatus SetLace(bool enable)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;
            return status;
        }

        /// <summary>
        /// valueLUX is ignored and NotSupported is always returned.
        /// </summary>
        public NativeMethods.NTStatus SetLaceLUX(uint valueLUX)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.NotSupported;
            return status;
        }

        /// <summary>
        /// Always reports LACE as unsupported, with no driver query.
        /// </summary>
        public bool IsLaceSupported()
        {
            return false;
        }

        /// <summary>
        /// Always reports LACE as off, with no driver query.
        /// </summary>
        public bool GetLace()
        {
            return false;
        }
        #endregion
    }
}
