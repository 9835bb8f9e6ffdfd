/*
 * Turns display-driver escape calls into the library's model types for connector type, AVI
 * infoframes, the override output format, pixel scaling, power features and the connected-standby
 * flag. Each escape method fills an argument struct with the display ID and the operation, builds
 * a header with GetDisplayHeader, and passes both with AdapterID to
 * DriverInterface<T>.InvokeDriverEscape. It reads the struct back only when the status is success.
 * The two DRRS setters work in order: they read the DC feature settings, change one field, then
 * send the same struct back as a SET. The mask helpers convert between the packed power-feature
 * bits and PowerFeatures, and several members return fixed "not supported" results.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.HDMIDataLegacy;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.OverrideOutputFormatLegacy;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using GFXNTSTATUS = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus;
using PowerFeaturesBits = PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy.PowerFeatureTypes;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// Returns the connector technology for one display. A failed escape status, or any
        /// exception (which is logged), gives DCVideoOutputTechnology.Other, so callers never see
        /// an error from this method.
        /// </summary>
        public DCVideoOutputTechnology GetConnectorInfo(int displayID)
        {
            try
            {
                CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS displayparams = new CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS((uint)displayID);
                CUI_ESC_GET_CONNECTOR_INFO connInfo = new CUI_ESC_GET_CONNECTOR_INFO();
                // The GUID tags the payload inside the shared get/set display-param argument, so
                // the driver knows to fill in connector info.
                connInfo.Guid = CUI_ESC_INTEL_GETCONNECTOR_INFO_GUID;
                displayparams.Set(connInfo);

                var header = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_DISPLAY_PARAM);
                if (DriverInterface<CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS>.InvokeDriverEscape(AdapterID, header, ref displayparams, false) == 0)
                {
                    // Only on a zero status is the struct read back, because only then does it
                    // hold the driver's answer.
                    connInfo = displayparams.ConnectorInfo();
                    // The attached-connector field is cast straight to the enum. A value that
                    // matches no single case listed in GetDCConnectorType, such as several bits at
                    // once, falls through to Other.
                    var connectorType = (CUI_ESC_CONNECTOR_TYPE)connInfo.dwAttachedConnectors;
                    return GetDCConnectorType(connectorType);
                }
            }
            catch (Exception oEx)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"GetConnectorInfo. Exception:{oEx.Message}{oEx.InnerException}", LogLevel.Error);
            }

            return DCVideoOutputTechnology.Other;
        }

        /// <summary>
        /// Maps driver connector kinds to output technologies: embedded DP, external DP, HDMI and
        /// DVI map one to one, MIPI maps to Internal, and any other value maps to Other.
        /// </summary>
        private DCVideoOutputTechnology GetDCConnectorType(CUI_ESC_CONNECTOR_TYPE connectorType)
        {
            switch (connectorType)
            {
                case CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_EDP: return DCVideoOutputTechnology.DisplayportEmbedded;
                case CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_DP: return DCVideoOutputTechnology.DisplayportExternal;
                case CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_HDMI: return DCVideoOutputTechnology.Hdmi;
                case CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_DVI: return DCVideoOutputTechnology.Dvi;
                case CUI_ESC_CONNECTOR_TYPE.CUI_ESC_CONNECTOR_MIPI: return DCVideoOutputTechnology.Internal;
                default: return DCVideoOutputTechnology.Other;
            }
        }

        /// <summary>
        /// Gets or sets the AVI infoframe through the display-param escape. The same ref struct
        /// carries the request in and, on success, the driver's frame out. The result is
        /// NotSupported if an exception is thrown before the escape returns a status.
        /// </summary>
        private GFXNTSTATUS SendAVIFrameInfo(int displayID, ref CUI_ESC_AVI_INFOFRAME_CUSTOM aviInfoFrame, bool bSet = false)
        {
            GFXNTSTATUS ntStatus = GFXNTSTATUS.NotSupported;
            try
            {
                CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS displayparams = new CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS((uint)displayID);

                aviInfoFrame.guid = CUI_ESC_AVI_INFOFRAME_GUID;
                // GET is the default, and bSet switches the command to SET. The rest of the
                // caller's frame fields are sent unchanged in both cases.
                aviInfoFrame.dwCommand = CUI_ESC_HDMI_COMMAND.CUI_ESC_HDMI_COMMAND_GET;
                if (bSet)
                {
                    aviInfoFrame.dwCommand = CUI_ESC_HDMI_COMMAND.CUI_ESC_HDMI_COMMAND_SET;
                }
                aviInfoFrame.uiTypeCode = CUI_ESC_HDMI_INFO_TYPE.CUI_ESC_AVI_TYPE;
                // The length is the managed marshalled size of the whole custom struct, so it has
                // to stay in step with the struct layout the driver expects.
                aviInfoFrame.uiLength = (uint)Marshal.SizeOf(typeof(CUI_ESC_AVI_INFOFRAME_CUSTOM));

                displayparams.Set(aviInfoFrame);

                var header = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_DISPLAY_PARAM);
                ntStatus = DriverInterface<CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS>.InvokeDriverEscape(AdapterID, header, ref displayparams, false);
                if (ntStatus == GFXNTSTATUS.Success)
                {
                    // On success the caller's frame is replaced with what the driver returned, so
                    // for GET the ref argument is the output. On failure the caller keeps the
                    // frame as it was filled in above, with the GUID, command, type and length
                    // already set.
                    aviInfoFrame = displayparams.AVIInfoFrame();
                }
            }
            catch (Exception oEx)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"SendAVIFrameInfo. Exception:{oEx.Message}{oEx.InnerException}", LogLevel.Error);
            }

            return ntStatus;
        }

        /// <summary>
        /// Reads the current override bit depth and encoding, plus the supported masks, into the
        /// caller's payload. A null payload returns InvalidParameters without calling the driver.
        /// If an exception happens before the escape returns, the status stays Unsuccessful and a
        /// generic failure is logged.
        /// </summary>
        public GFXNTSTATUS GetOverrideOutputFormat(uint displayID, ref OverrideOutputFormatPayload overrideOutputFormat)
        {
            var ntStatus = GFXNTSTATUS.Unsuccessful;

            try
            {
                if (overrideOutputFormat == null)
                {
                    return GFXNTSTATUS.InvalidParameters;
                }

                ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT argument = new ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT();
                argument.ulDisplayUID = displayID;
                argument.OpType = CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_GET;

                var header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_OVERRIDE_OUTPUT_FORMAT);
                ntStatus = DriverInterface<ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT>.InvokeDriverEscape(AdapterID, header, ref argument, false);
                if (ntStatus == GFXNTSTATUS.Success)
                {
                    // The supported masks are copied only when they are non-zero. A zero mask from
                    // the driver therefore leaves the payload's previous SupportedBPC or
                    // SupportedEncoding values in place.
                    if (argument.stSupportedBpcMask != 0)
                    {
                        overrideOutputFormat.SupportedBPC = argument.stSupportedBpcMask;
                    }
                    if (argument.stSupportedEncodingMask != 0)
                    {
                        overrideOutputFormat.SupportedEncoding = argument.stSupportedEncodingMask;
                    }

                    // The override values are always copied on success, even when they are zero.
                    overrideOutputFormat.OutputBPC = argument.stOverrideBpc;
                    overrideOutputFormat.OutputEncoding = argument.stOverrideEncodingFormat;
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetOverrideOutputFormat: Failed. ", LogLevel.Error);
            }

            return ntStatus;
        }

        /// <summary>
        /// Writes only the override bit depth and encoding. The supported masks in the payload are
        /// not sent, and the return value is the driver's status, or Unsuccessful if an exception
        /// happened before the escape returned.
        /// </summary>
        public GFXNTSTATUS SetOverrideOutputFormat(uint displayID, OverrideOutputFormatPayload overrideOutputFormat)
        {
            var ntStatus = GFXNTSTATUS.Unsuccessful;

            try
            {
                if (overrideOutputFormat == null)
                {
                    return GFXNTSTATUS.InvalidParameters;
                }

                ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT argument = new ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT();
                argument.ulDisplayUID = displayID;
                argument.OpType = CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_SET;
                argument.stOverrideBpc = overrideOutputFormat.OutputBPC;
                argument.stOverrideEncodingFormat = overrideOutputFormat.OutputEncoding;

                var header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_OVERRIDE_OUTPUT_FORMAT);
                ntStatus = DriverInterface<ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT>.InvokeDriverEscape(AdapterID, header, ref argument, false);
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetOverrideOutputFormat: Failed. ", LogLevel.Error);
            }

            return ntStatus;
        }

        #region Pixel Scaling

        /// <summary>
        /// Pixel scaling is reported as unavailable. A null payload is logged and returns
        /// CommandFailed. Otherwise the payload is set to unsupported with scaling disabled, and
        /// the method returns NotSupported.
        /// </summary>
        public GFXNTSTATUS GetPixelScaling(ref PixelScalingData pixelScalingData)
        {
            if(pixelScalingData == null)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetPixelScaling: pixel scaling data is Null", LogLevel.Error);
                return GFXNTSTATUS.CommandFailed;
            }

            pixelScalingData.Supported = false;
            pixelScalingData.ScalingMode = PixelScalingMode.Disable;
            return GFXNTSTATUS.NotSupported;
        }

        /// <summary>
        /// Ignores the requested data, clears bModeSetRequired so callers do not start a mode set,
        /// and returns NotSupported.
        /// </summary>
        public GFXNTSTATUS SetPixelScaling(PixelScalingData pixelScalingData, ref bool bModeSetRequired)
        {
            bModeSetRequired = false;
            return  GFXNTSTATUS.NotSupported;
        }

        #endregion
        #region Power Features

        /// <summary>
        /// Copies the driver's DPS parameter struct into the model. The ten fixed rate fields are
        /// added in order 0 to 9, so the list always has ten entries, whatever NumOfRefreshRates
        /// says. Callers should use NumOfRefreshRates to know how many of those entries apply.
        /// </summary>
        internal static PWRDPSPARAMS GetDPSParams(PWRCONS_DPS_PARAM param)
        {
            PWRDPSPARAMS dpsParam = new PWRDPSPARAMS();
            dpsParam.BaseLowRefreshRate = param.BaseLowRefreshRate;
            dpsParam.DpsParamsReturnCode = param.DpsParamsReturnCode;
            dpsParam.DpsRefreshRates = new List<uint>();
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate0);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate1);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate2);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate3);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate4);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate5);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate6);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate7);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate8);
            dpsParam.DpsRefreshRates.Add(param.DpsRefreshRate9);
            dpsParam.IsMFD = param.IsMFD;
            dpsParam.IsSupportForStaticDRRS = param.IsSupportForStaticDRRS;
            dpsParam.LastUserSelectedModeSetRR = param.LastUserSelectedModeSetRR;
            dpsParam.NumOfRefreshRates = param.NumOfRefreshRates;

            LoggingServices.Instance.WriteLine<EscapeCallLegacy>($"GetDPSParams {param.NumOfRefreshRates}", LogLevel.Info);
            return dpsParam;
        }

        /// <summary>
        /// Unpacks a feature mask: each property is true when its bit from PowerFeatureTypes is set
        /// in the input. For example, a mask holding only the DPST and PSR bits gives a result
        /// where only DPST and PSR are true.
        /// </summary>
        public PowerFeatures ParsePowerFeatures(int features)
        {
            return new PowerFeatures()
            {
                DPST = ((features & (int)PowerFeaturesBits.DPST) > 0),
                LACE = ((features & (int)PowerFeaturesBits.LACE) > 0),
                CXSR = ((features & (int)PowerFeaturesBits.CXSR) > 0),
                FBC = ((features & (int)PowerFeaturesBits.FBC) > 0),
                GSV = ((features & (int)PowerFeaturesBits.GSV) > 0),
                DPS = ((features & (int)PowerFeaturesBits.DPS) > 0),
                RS = ((features & (int)PowerFeaturesBits.RS) > 0),
                PSR = ((features & (int)PowerFeaturesBits.PSR) > 0),
                IPS = ((features & (int)PowerFeaturesBits.IPS) > 0),
                SS = ((features & (int)PowerFeaturesBits.SS) > 0),
                DFPS = ((features & (int)PowerFeaturesBits.DFPS) > 0),
                ADT = ((features & (int)PowerFeaturesBits.ADT) > 0),
                PVQC = ((features & (int)PowerFeaturesBits.PVQC) > 0),
                DCC = ((features & (int)PowerFeaturesBits.DCC) > 0),
                SLPM = ((features & (int)PowerFeaturesBits.SLPM) > 0),
            };
        }

        /// <summary>
        /// Packs the properties back into a mask by adding the bit value of each true property,
        /// then narrows the sum to ushort. This is the reverse of the int overload above.
        /// </summary>
        public ushort ParsePowerFeatures(PowerFeatures powerFeatures)
        {
            return (ushort)(0
                + (powerFeatures.DPST ? (int)PowerFeaturesBits.DPST : 0)
                + (powerFeatures.LACE ? (int)PowerFeaturesBits.LACE : 0)
                + (powerFeatures.CXSR ? (int)PowerFeaturesBits.CXSR : 0)
                + (powerFeatures.FBC ? (int)PowerFeaturesBits.FBC : 0)
                + (powerFeatures.GSV ? (int)PowerFeaturesBits.GSV : 0)
                + (powerFeatures.DPS ? (int)PowerFeaturesBits.DPS : 0)
                + (powerFeatures.RS ? (int)PowerFeaturesBits.RS : 0)
                + (powerFeatures.PSR ? (int)PowerFeaturesBits.PSR : 0)
                + (powerFeatures.IPS ? (int)PowerFeaturesBits.IPS : 0)
                + (powerFeatures.SS ? (int)PowerFeaturesBits.SS : 0)
                + (powerFeatures.DFPS ? (int)PowerFeaturesBits.DFPS : 0)
                + (powerFeatures.ADT ? (int)PowerFeaturesBits.ADT : 0)
                + (powerFeatures.PVQC ? (int)PowerFeaturesBits.PVQC : 0)
                + (powerFeatures.DCC ? (int)PowerFeaturesBits.DCC : 0)
                + (powerFeatures.SLPM ? (int)PowerFeaturesBits.SLPM : 0));
        }

        /// <summary>
        /// Builds a mask like the packer above, except that for the one feature named by
        /// powerFeatureTypes, the bit comes from enable instead of the property. For example, with
        /// powerFeatureTypes DPS and enable false, the DPS bit is cleared even when
        /// powerFeatures.DPS is true, and all other bits follow powerFeatures.
        /// </summary>
        public ushort SetBitPowerFeatures(PowerFeatures powerFeatures, bool enable, PowerFeatureTypes powerFeatureTypes)
        {
            return (ushort)(0
                + (powerFeatureTypes == PowerFeatureTypes.DPST ? (enable ? (int)PowerFeaturesBits.DPST : 0) : (powerFeatures.DPST ? (int)PowerFeaturesBits.DPST : 0))
                + (powerFeatureTypes == PowerFeatureTypes.LACE ? (enable ? (int)PowerFeaturesBits.LACE : 0) : (powerFeatures.LACE ? (int)PowerFeaturesBits.LACE : 0))
                + (powerFeatureTypes == PowerFeatureTypes.CXSR ? (enable ? (int)PowerFeaturesBits.CXSR : 0) : (powerFeatures.CXSR ? (int)PowerFeaturesBits.CXSR : 0))
                + (powerFeatureTypes == PowerFeatureTypes.FBC ? (enable ? (int)PowerFeaturesBits.FBC : 0) : (powerFeatures.FBC ? (int)PowerFeaturesBits.FBC : 0))
                + (powerFeatureTypes == PowerFeatureTypes.GSV ? (enable ? (int)PowerFeaturesBits.GSV : 0) : (powerFeatures.GSV ? (int)PowerFeaturesBits.GSV : 0))
                + (powerFeatureTypes == PowerFeatureTypes.DPS ? (enable ? (int)PowerFeaturesBits.DPS : 0) : (powerFeatures.DPS ? (int)PowerFeaturesBits.DPS : 0))
                + (powerFeatureTypes == PowerFeatureTypes.RS ? (enable ? (int)PowerFeaturesBits.RS : 0) : (powerFeatures.RS ? (int)PowerFeaturesBits.RS : 0))
                + (powerFeatureTypes == PowerFeatureTypes.PSR ? (enable ? (int)PowerFeaturesBits.PSR : 0) : (powerFeatures.PSR ? (int)PowerFeaturesBits.PSR : 0))
                + (powerFeatureTypes == PowerFeatureTypes.IPS ? (enable ? (int)PowerFeaturesBits.IPS : 0) : (powerFeatures.IPS ? (int)PowerFeaturesBits.IPS : 0))
                + (powerFeatureTypes == PowerFeatureTypes.SS ? (enable ? (int)PowerFeaturesBits.SS : 0) : (powerFeatures.SS ? (int)PowerFeaturesBits.SS : 0))
                + (powerFeatureTypes == PowerFeatureTypes.DFPS ? (enable ? (int)PowerFeaturesBits.DFPS : 0) : (powerFeatures.DFPS ? (int)PowerFeaturesBits.DFPS : 0))
                + (powerFeatureTypes == PowerFeatureTypes.ADT ? (enable ? (int)PowerFeaturesBits.ADT : 0) : (powerFeatures.ADT ? (int)PowerFeaturesBits.ADT : 0))
                + (powerFeatureTypes == PowerFeatureTypes.PVQC ? (enable ? (int)PowerFeaturesBits.PVQC : 0) : (powerFeatures.PVQC ? (int)PowerFeaturesBits.PVQC : 0))
                + (powerFeatureTypes == PowerFeatureTypes.DCC ? (enable ? (int)PowerFeaturesBits.DCC : 0) : (powerFeatures.DCC ? (int)PowerFeaturesBits.DCC : 0))
                + (powerFeatureTypes == PowerFeatureTypes.SLPM ? (enable ? (int)PowerFeaturesBits.SLPM : 0) : (powerFeatures.SLPM ? (int)PowerFeaturesBits.SLPM : 0)));
        }

        /// <summary>
        /// Turns the DPS feature on or off with a read-modify-write of the DC-source feature
        /// settings. A failed GET returns that status without writing anything.
        /// </summary>
        public GFXNTSTATUS SetDRRS(bool value)
        {
            COM_ESC_POWER_CONSERVATION_ARGS argument = new COM_ESC_POWER_CONSERVATION_ARGS();
            argument.OldVersion = 0;
            argument.Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS;
            argument.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET;
            argument.PwrSrcType = PWR_SRC_FLAG.PWR_DC;
            var getStatus = GetPowerConservationData(ref argument);
            if (getStatus != GFXNTSTATUS.Success)
            {
                return getStatus;
            }
            // Starting from the mask just read keeps every other enabled feature as the driver
            // reported it. Only the DPS bit changes, and it ends up equal to value.
            PowerFeatures powerFeatures = ParsePowerFeatures((int)argument.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
            powerFeatures.DPS = value;
            argument.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(powerFeatures, value, PowerFeatureTypes.DPS);
            // The same argument struct, now holding the full settings read back, is sent as a SET.
            // Fields the GET returned go back to the driver unchanged.
            argument.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
            return SetPowerConservationData(ref argument);
        }

        /// <summary>
        /// Returns Unsuccessful for any input, so LACE can never be turned on or off here.
        /// </summary>
        public GFXNTSTATUS SetLace(bool enable)
        {
            return GFXNTSTATUS.Unsuccessful;
        }

        /// <summary>
        /// The LUX value is ignored, and NotSupported is always returned.
        /// </summary>
        public GFXNTSTATUS SetLaceLUX(uint valueLUX)
        {
            return GFXNTSTATUS.NotSupported;
        }

        /// <summary>
        /// Always reports LACE as unsupported. GetLace below reports it as off in the same way.
        /// </summary>
        public bool IsLaceSupported()
        {
            return false;
        }

        public bool GetLace()
        {
            return false;
        }

        /// <summary>
        /// Changes only BaseLowRefreshRate in the DPS params of the DC-source feature settings,
        /// using the same GET-then-SET order as SetDRRS. A failed GET is returned without a write.
        /// </summary>
        public GFXNTSTATUS SetDRRSLevel(uint value)
        {
            COM_ESC_POWER_CONSERVATION_ARGS argument = new COM_ESC_POWER_CONSERVATION_ARGS();
            argument.OldVersion = 0;
            argument.Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS;
            argument.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET;
            argument.PwrSrcType = PWR_SRC_FLAG.PWR_DC;
            var getStatus = GetPowerConservationData(ref argument);
            if (getStatus != GFXNTSTATUS.Success)
            {
                return getStatus;
            }
            argument.OpParameters.FeatureSettingsParam.DpsParams.BaseLowRefreshRate = value;
            argument.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
            return SetPowerConservationData(ref argument);
        }

        /// <summary>
        /// Returns true only when the connected-standby value read is exactly 1. A value of 0, or
        /// any other value, gives false.
        /// </summary>
        public bool GetConnectedStandbyStatus()
        {
            uint ConnectedStandbySupported = 0;
            GCPRegAccess regAccess = new GCPRegAccess()
            {
                ValueName = "ConnectedStandbyPlatform",
                Location = GCPRegLocation.CUI_ESC_WIN10XVP,
                Size = (uint)sizeof(uint)
            };

            // The status of this read is not checked. The variable starts at zero, so the fallback
            // below runs whenever no non-zero value was stored.
            GetRegistryDWORD(regAccess, ref ConnectedStandbySupported);

            if (ConnectedStandbySupported == 0)
            {
                // The fallback reads the same value name through the driver registry service. Its
                // int result is cast to uint, and that result is final, even if it is zero.
                ConnectedStandbySupported = (uint)Registry.RegistryService.GetRegDriverInfo<int>("ConnectedStandbyPlatform", Microsoft.Win32.RegistryValueKind.DWord);
            }

            LoggingServices.Instance.WriteLine<EscapeCallLegacy>("ConnectedStandby Gen9 Supported " + ConnectedStandbySupported.ToString() + " " + ConnectedStandbySupported, LogLevel.Info);
            // Only 1 counts as supported; for example, a stored value of 2 returns false.
            if (ConnectedStandbySupported == 1)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
