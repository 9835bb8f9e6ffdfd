/*
 * Pixel-scaling and display power-feature requests are sent to the driver as escape calls, and the
 * driver's replies are turned into the library's own models. GetPixelScaling fills a get request,
 * sends it through InvokeDriverEscape, and maps the returned state with GetPixelScalingMode;
 * SetPixelScalingMode does the reverse mapping. Power features travel as a 16-bit mask that
 * ParsePowerFeatures decodes and encodes, and SetBitPowerFeatures rebuilds it with one feature
 * overridden. The LACE and DRRS setters read with GetPowerConservationData and then write back the
 * same argument struct with SetPowerConservationData, so the write carries every field the read
 * filled in. GetSupportedFeatures clears and refills the shared _supportedFeatures dictionary and
 * returns that same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PWRCONS_USER_POWER_PLAN = PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy.PWRCONS_USER_POWER_PLAN;
using System.Runtime;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using System.Numerics;

/* This partial class of the Escape Call Class is responsible for end to end flows related to Power/Display.
 * These flows perform escape calls as per the request.
 */

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    public partial class EscapeCallYangra : IEscapeInterface
    {
        /// <summary>
        /// Calls escape to driver to get the pixel scaling setting
        /// </summary>
        /// <param name="pixelScalingData"></param>
        /// <returns></returns>
        public NativeMethods.NTStatus GetPixelScaling(ref PixelScalingData pixelScalingData)
        {
            // A null argument is logged and rejected before any escape is built, so the driver is
            // never called with nothing to write the result into.
            if (pixelScalingData == null)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>(nameof(GetPixelScaling) + ": pixel scaling data is Null", LogLevel.Error);
                throw new ArgumentException(nameof(PixelScalingData));
            }
            // Only the opcode is set here; the driver fills the support flags and the current
            // state in this struct, which is passed by reference.
            PixelScalingDataYangra.DD_CUI_ESC_GET_SET_NN_ARGS pNNScalingArgs = new PixelScalingDataYangra.DD_CUI_ESC_GET_SET_NN_ARGS()
            {
                OpCode = PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_OPCODE.DD_CUI_ESC_GET_NN_SCALING_STATE
            };

            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_NN_SCALING);

            // The returned status is handed back unchanged, but the fields below are written from
            // the struct whatever that status is, so callers should check the status before
            // trusting them.
            NTStatus ntStatus = DriverInterface<PixelScalingDataYangra.DD_CUI_ESC_GET_SET_NN_ARGS>.InvokeDriverEscape(AdapterID, header, ref pNNScalingArgs);

            // Scaling counts as supported when either support flag equals exactly 1; any other
            // value, including an untouched zero, leaves Supported false.
            pixelScalingData.Supported = false;
            if ((pNNScalingArgs.NNScalingSupport.ForceIntegerScalingSupport == 1) || (pNNScalingArgs.NNScalingSupport.NNScalingFilterSupport == 1))
            {
                pixelScalingData.Supported = true;
            }

            pixelScalingData.ScalingMode = GetPixelScalingMode(pNNScalingArgs.NNScalingState);

            return ntStatus;
        }
        /// <summary>
        /// Checks if a mode set is required, which is the case when integer scaling is involved
        /// in either the current or the requested pixel scaling mode.
        /// </summary>
        /// <param name="currentPixelScalingMode">Currently applied pixel scaling mode.</param>
        /// <param name="pixelScalingMode">Requested pixel scaling mode.</param>
        /// <returns>True if a mode set is required.</returns>
        private bool ModeSetRequired(PixelScalingMode currentPixelScalingMode, PixelScalingMode pixelScalingMode)
        {
            // Integer scaling on either side forces a mode set: NearestNeighbor to Disable gives
            // false, while Disable to IntegerScaling or IntegerScaling to NearestNeighbor gives
            // true.
            if (currentPixelScalingMode == PixelScalingMode.IntegerScaling)
            {
                return true;
            }
            if (pixelScalingMode == PixelScalingMode.IntegerScaling)
            {
                return true;
            }
            return false;
        }

        private PixelScalingMode GetPixelScalingMode(PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE NNScalingState)
        {
            // Three driver states map one-to-one to the library modes; this method and
            // SetPixelScalingMode are inverses for those three values.
            if (NNScalingState == PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE.DD_CUI_ESC_NN_SCALING_ENABLE)
            {
                return PixelScalingMode.NearestNeighbor;
            }
            else if (NNScalingState == PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE.DD_CUI_ESC_FORCE_INTEGER_SCALING_ENABLE)
            {
                return PixelScalingMode.IntegerScaling;
            }
            else if (NNScalingState == PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE.DD_CUI_ESC_NN_SCALING_DISABLE)
            {
                return PixelScalingMode.Disable;
            }
            // Any other driver state is logged and reported as Disable rather than thrown, so an
            // unknown state cannot be told apart from a real Disable by the return value alone.
            LoggingServices.Instance.WriteLine<EscapeCallYangra>(nameof(GetPixelScalingMode) + ": Invalid Pixel Scaling Mode.", LogLevel.Error);
            return PixelScalingMode.Disable;
        }

        private PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE SetPixelScalingMode(PixelScalingMode pixelScalingMode)
        {
            // Reverse of GetPixelScalingMode, giving the driver state to put into a set request.
            if (pixelScalingMode == PixelScalingMode.IntegerScaling)
            {
                return PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE.DD_CUI_ESC_FORCE_INTEGER_SCALING_ENABLE;
            }
            else if (pixelScalingMode == PixelScalingMode.NearestNeighbor)
            {
                return PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE.DD_CUI_ESC_NN_SCALING_ENABLE;
            }
            else if (pixelScalingMode == PixelScalingMode.Disable)
            {
                return PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE.DD_CUI_ESC_NN_SCALING_DISABLE;
            }
            // An unrecognised mode falls back to the disable state after logging, so a bad value
            // turns scaling off instead of failing.
            LoggingServices.Instance.WriteLine<EscapeCallYangra>(nameof(SetPixelScalingMode) + ": Invalid Pixel Scaling Mode.", LogLevel.Error);
            return PixelScalingDataYangra.DD_CUI_ESC_NN_SCALING_STATE.DD_CUI_ESC_NN_SCALING_DISABLE;

        }

        /// <summary>
        /// Parse Power Features given by the driver.
        /// </summary>
        /// <param name="features"></param>
        /// <returns></returns>
        public PowerDataLegacy.PowerFeatures ParsePowerFeatures(int features)
        {
            // Each feature is one bit, from value 2 up to 32768. The lowest bit (value 1) and all
            // bits above 32768 have no field and are dropped. Example: features = 260 (256 + 4)
            // gives LACE and PSR true and every other flag false.
            return new PowerDataLegacy.PowerFeatures
            {
                DPST = (features & 2) != 0,
                LACE = (features & 4) != 0,
                CXSR = (features & 8) != 0,
                FBC = (features & 16) != 0,
                GSV = (features & 32) != 0,
                DPS = (features & 64) != 0,
                RS = (features & 128) != 0,
                PSR = (features & 256) != 0,
                IPS = (features & 512) != 0,
                SS = (features & 1024) != 0,
                DFPS = (features & 2048) != 0,
                ADT = (features & 4096) != 0,
                PVQC = (features & 8192) != 0,
                DCC = (features & 16384) != 0,
                SLPM = (features & 32768) != 0,
            };

        }

        /// <summary>
        /// Convert Power Features from User Defined Format To UnSigned Integer
        /// </summary>
        /// <param name="powerFeatures"></param>
        /// <returns></returns>
        public ushort ParsePowerFeatures(PowerDataLegacy.PowerFeatures powerFeatures)
        {
            // Inverse of the int overload: each true flag ORs in its bit. Example: LACE and PSR
            // true gives 4 | 256 = 260. The highest bit is 32768, so the result fits in a ushort,
            // and a mask decoded and re-encoded loses only the lowest bit.
            return (ushort)(
                (powerFeatures.DPST ? 2 : 0) |
                (powerFeatures.LACE ? 4 : 0) |
                (powerFeatures.CXSR ? 8 : 0) |
                (powerFeatures.FBC ? 16 : 0) |
                (powerFeatures.GSV ? 32 : 0) |
                (powerFeatures.DPS ? 64 : 0) |
                (powerFeatures.RS ? 128 : 0) |
                (powerFeatures.PSR ? 256 : 0) |
                (powerFeatures.IPS ? 512 : 0) |
                (powerFeatures.SS ? 1024 : 0) |
                (powerFeatures.DFPS ? 2048 : 0) |
                (powerFeatures.ADT ? 4096 : 0) |
                (powerFeatures.PVQC ? 8192 : 0) |
                (powerFeatures.DCC ? 16384 : 0) |
                (powerFeatures.SLPM ? 32768 : 0)
            );
        }


        /// <summary>
        /// Set Bit Power Features
        /// </summary>
        /// <param name="powerFeatures"></param>
        /// <param name="enable"></param>
        /// <param name="powerFeatureTypes"></param>
        /// <returns></returns>
        public ushort SetBitPowerFeatures(PowerDataLegacy.PowerFeatures powerFeatures, bool enable, PowerDataLegacy.PowerFeatureTypes powerFeatureTypes)
        {
            // Builds the same mask as the encoding overload, except that the bit for
            // powerFeatureTypes comes from enable instead of from powerFeatures. Example:
            // powerFeatures with DPST and PSR true, enable false and type PSR gives 2 | 0 = 2.
            // Every other bit is copied from powerFeatures unchanged.
            return (ushort)(
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.DPST ? (enable ? 2 : 0) : (powerFeatures.DPST ? 2 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.LACE ? (enable ? 4 : 0) : (powerFeatures.LACE ? 4 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.CXSR ? (enable ? 8 : 0) : (powerFeatures.CXSR ? 8 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.FBC ? (enable ? 16 : 0) : (powerFeatures.FBC ? 16 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.GSV ? (enable ? 32 : 0) : (powerFeatures.GSV ? 32 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.DPS ? (enable ? 64 : 0) : (powerFeatures.DPS ? 64 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.RS ? (enable ? 128 : 0) : (powerFeatures.RS ? 128 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.PSR ? (enable ? 256 : 0) : (powerFeatures.PSR ? 256 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.IPS ? (enable ? 512 : 0) : (powerFeatures.IPS ? 512 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.SS ? (enable ? 1024 : 0) : (powerFeatures.SS ? 1024 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.DFPS ? (enable ? 2048 : 0) : (powerFeatures.DFPS ? 2048 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.ADT ? (enable ? 4096 : 0) : (powerFeatures.ADT ? 4096 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.PVQC ? (enable ? 8192 : 0) : (powerFeatures.PVQC ? 8192 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.DCC ? (enable ? 16384 : 0) : (powerFeatures.DCC ? 16384 : 0)) |
                (powerFeatureTypes == PowerDataLegacy.PowerFeatureTypes.SLPM ? (enable ? 32768 : 0) : (powerFeatures.SLPM ? 32768 : 0)));
        }

        /// <summary>
        /// Enables LACE via driver
        /// </summary>
        public void SetDisplayLace(uint LaceValue, bool bEnable)
        {

            // Get-modify-set on the feature settings: the read fills the current policy, one bit
            // is changed, and the same struct is written back so the other features keep their
            // current values.
            PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS pwrConsParams = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS()
            {
                OldVersion = 0,
                Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                PwrSrcType = PowerDataLegacy.PWR_SRC_FLAG.PWR_AC, // LACE Enable/Disable valid for AC only as per escape document.
                OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
            };

            // The plan is chosen before the read so the driver reports the settings for that plan.
            pwrConsParams.OpParameters.FeatureSettingsParam.PowerPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS;

            // The struct is passed by reference, so the read can overwrite fields set above,
            // including the plan and the power source.
            GetPowerConservationData(ref pwrConsParams); //Get to update POWER_PLAN_TYPE

            var powerFeatures = ParsePowerFeatures((int)pwrConsParams.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);

            // SetBitPowerFeatures below also forces the LACE bit from bEnable, so this assignment
            // and that override give the same bit.
            powerFeatures.LACE = bEnable;

            // The plan and power source are assigned again after the read so the write targets the
            // AC settings of this plan no matter what the read left in these fields.
            pwrConsParams.OpParameters.FeatureSettingsParam.PowerPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS;
            pwrConsParams.OpParameters.FeatureSettingsParam.PwrSrcType = PowerDataLegacy.PWRCONS_PWR_SRC.PWRCONS_PWR_AC;

            // Only the operation type changes from get to set; the policy data the read returned
            // is sent back as it is.
            pwrConsParams.OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
            pwrConsParams.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(powerFeatures, bEnable, PowerDataLegacy.PowerFeatureTypes.LACE);
            SetPowerConservationData(ref pwrConsParams);
        }
        /// <summary>
        /// Enables LACE via driver for both AC and DC
        /// </summary>
        /// <param name="enable">enable or disable Lace</param>
        /// <returns>return status upon completion of call</returns>
        public NativeMethods.NTStatus SetLace(bool enable)
        {
            // The AC call's status is discarded; only the DC result is returned, so an AC failure
            // followed by a DC success reports success.
            SetLace(enable, PowerDataLegacy.PWR_SRC_FLAG.PWR_AC);
            return SetLace(enable, PowerDataLegacy.PWR_SRC_FLAG.PWR_DC);
        }

        /// <summary>
        /// Sets LUX as per theDisplay
        /// </summary>
        /// <param name="valueLUX"></param>
        public NativeMethods.NTStatus SetLaceLUX(uint valueLUX)
        {
            // Stays Unsuccessful if anything throws before the set call, because the catch below
            // only logs.
            var NTStatusReturn = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                {
                    PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS pwrConsParams = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS()
                    {
                        OldVersion = 0,
                        Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_ALS_SETTINGS,
                        OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                    };

                    // The read fills the current ALS settings, so the write below changes only the
                    // lux value and the ALS operation and keeps the other fields.
                    GetPowerConservationData(ref pwrConsParams);
                    // Operation is assigned again because the read can overwrite the struct passed
                    // by reference.
                    pwrConsParams.Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_ALS_SETTINGS;
                    pwrConsParams.OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                    pwrConsParams.OpParameters.AmbientLightParam.Lux = valueLUX;
                    pwrConsParams.OpParameters.AmbientLightParam.AlsOperation = 1;
                    NTStatusReturn = SetPowerConservationData(ref pwrConsParams);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>(nameof(SetLace) + " " + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return NTStatusReturn;

        }

        /// <summary>
        /// Fetches LACE Setting
        /// </summary>
        /// <returns></returns>
        public bool GetLace()
        {
            try
            {
                // Same read as SetDisplayLace, against the AC settings of the same plan, but
                // nothing is written back.
                PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS pwrConsParams = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS()
                {
                    OldVersion = 0,
                    Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                    PwrSrcType = PowerDataLegacy.PWR_SRC_FLAG.PWR_AC, // LACE Status is returned accoriding to AC Power only as per escape document.
                    OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                };

                pwrConsParams.OpParameters.FeatureSettingsParam.PowerPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS;

                GetPowerConservationData(ref pwrConsParams); //Get to update POWER_PLAN_TYPE

                var powerFeatures = ParsePowerFeatures((int)pwrConsParams.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);

                // Reads the Enabled mask, so this reports whether LACE is on, not whether the
                // hardware supports it.
                return powerFeatures.LACE;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>(nameof(GetLace) + " " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            // Reached only after an exception, so a failed query returns false, the same value as
            // LACE being off.
            return false;
        }

        /// <summary>
        /// Is LACE Supported
        /// </summary>
        /// <returns></returns>
        public bool IsLaceSupported()
        {
            try
            {
                PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS pwrConsParams = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS()
                {
                    OldVersion = 0,
                    Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                    PwrSrcType = PowerDataLegacy.PWR_SRC_FLAG.PWR_AC, // LACE Status is returned accoriding to AC Power only as per escape document.
                    OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                };

                pwrConsParams.OpParameters.FeatureSettingsParam.PowerPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS;

                GetPowerConservationData(ref pwrConsParams); //Get to update POWER_PLAN_TYPE

                // Unlike GetLace, this decodes the Supported mask, so the answer is about
                // capability and not about the current on or off state.
                var powerFeatures = ParsePowerFeatures((int)pwrConsParams.OpParameters.FeatureSettingsParam.Policy.Supported.PowerFeatures);

                return powerFeatures.LACE;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>(nameof(IsLaceSupported) + " " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Enables DRRS via driver for DC only    
        /// Do not support for AC Power
        /// </summary>
        /// <param name="value"></param>
        public NativeMethods.NTStatus SetDRRS(bool value)
        {
            // Only the DC power source is read and written here, so AC settings stay as they are.
            PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS pwrConsParams = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS()
            {
                OldVersion = 0,
                Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                PwrSrcType = PowerDataLegacy.PWR_SRC_FLAG.PWR_DC,
            };

            // A failed read returns at once, so the write below never sends a struct the driver
            // did not fill.
            var getStatus = GetPowerConservationData(ref pwrConsParams); //Get to update POWER_PLAN_TYPE
            if (getStatus != NativeMethods.NTStatus.Success)
            {
                return getStatus;
            }

            // The DPS feature bit is the one toggled for DRRS; the other enabled features come
            // from the read and are written back unchanged.
            var powerFeatures = ParsePowerFeatures((int)pwrConsParams.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);

            //DPS Mask is set
            powerFeatures.DPS = value;
            // SetBitPowerFeatures forces the DPS bit from value, so the assignment to
            // powerFeatures.DPS above and this override agree.
            pwrConsParams.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(powerFeatures, value, PowerDataLegacy.PowerFeatureTypes.DPS);

            pwrConsParams.OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;

            return SetPowerConservationData(ref pwrConsParams);
        }

        /// <summary>
        /// Updates Refresh Rate in DRRS Mode
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public NativeMethods.NTStatus SetDRRSLevel(uint value)
        {
            //Get
            PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS pwrConsParams = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS()
            {
                OldVersion = 0,
                Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                PwrSrcType = PowerDataLegacy.PWR_SRC_FLAG.PWR_DC,
            };

            // Same early return as SetDRRS: a failed read stops the write, so the fields the read
            // did not fill are never sent.
            var getStatus = GetPowerConservationData(ref pwrConsParams); //Get to update POWER_PLAN_TYPE
            if (getStatus != NativeMethods.NTStatus.Success)
            {
                return getStatus;
            }

            //SetBaseLowRefreshRate
            pwrConsParams.OpParameters.FeatureSettingsParam.DpsParams.BaseLowRefreshRate = (value);
            // Only BaseLowRefreshRate changes before the write; the rest of the feature settings
            // are sent back as the read returned them.
            pwrConsParams.OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
            return SetPowerConservationData(ref pwrConsParams);
        }

        public Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetSupportedFeatures(PowerCharge chargeType)
        {

            // The dictionary is a shared field, so each call wipes the results of the previous
            // call, including for any caller still holding the returned reference.
            _supportedFeatures.Clear();
            try
            {
                // Outside connected standby, all three plans are queried for the given charge
                // type; in connected standby only the Balanced plan is queried.
                if (!GetConnectedStandbyStatus())
                {
                    // All three reads finish before any entry is stored, so if one throws the
                    // catch leaves the dictionary empty instead of partly filled.
                    var MaximumBatterypowerfeatures = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS);
                    var Balancedpowerfeatures = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS);
                    var MaximumPerforamncepowerfeatures = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS);

                    // Keys pair the charge type with the library plan, mapping best, better and
                    // disabled power savings to MaximumBatteryLife, Balanced and
                    // MaximumPerformance.
                    _supportedFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.MaximumBatteryLife)] = MaximumBatterypowerfeatures;
                    _supportedFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.Balanced)] = Balancedpowerfeatures;
                    _supportedFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.MaximumPerformance)] = MaximumPerforamncepowerfeatures;
                }
                else
                {
                    // Only the Balanced key is filled in this branch, so a lookup for the other
                    // two plans of this charge type finds no entry.
                    var Standbypowerfeatures = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS);
                    //if Connected Standby, check for Better Power Savings only.
                    _supportedFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.Balanced)] = Standbypowerfeatures;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>(nameof(GetSupportedFeatures) + "." + ex.Message + ex.InnerException, LogLevel.Error);
            }
            // The same instance as the field is returned, not a copy, and it is empty if an
            // exception was caught.
            return _supportedFeatures;

        }
    }
}
