using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
using PowerConservation = PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        #region Public Methods

        /// <summary>
        /// Method To Get Supported/Enabled Features based on the passed parameters
        /// </summary>
        /// <param name="powerSrc"></power source ac or dc parameter>
        /// <param name="planType"></power plan MaximumBatteryLife,Balanced,MaximumPerformance parameter>
        /// <param name="returnEnabledFeatures"></boolean to denote which information to return>
        /// <returns></returns>
        private Power_Features GetFeaturesFromDriver(PowerCharge powerSrc, PWRCONS_USER_POWER_PLAN planType, bool returnEnabledFeatures)
        {
            // When the escape fails or throws, this object is returned with default values, so a
            // failure yields an all-default result rather than an error.
            Power_Features powerData = new Power_Features();
            try
            {
                COM_ESC_POWER_CONSERVATION_ARGS powerConservation;
                powerConservation = new COM_ESC_POWER_CONSERVATION_ARGS
                {
                    OldVersion = 0x00,
                    OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                    Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                    PwrSrcType = PWR_SRC_FLAG.PWR_AC,
                };
                // The source is carried twice, in the outer PwrSrcType and inside
                // FeatureSettingsParam, using different enums. Both start at AC and switch to DC
                // together below, so any PowerCharge value other than DC is queried as AC.
                powerConservation.OpParameters.FeatureSettingsParam.PwrSrcType =
                    PWRCONS_PWR_SRC.PWRCONS_PWR_AC;
                if (powerSrc == PowerCharge.DC)
                {
                    powerConservation.PwrSrcType = PWR_SRC_FLAG.PWR_DC;
                    powerConservation.OpParameters.FeatureSettingsParam.PwrSrcType =
                    PWRCONS_PWR_SRC.PWRCONS_PWR_DC;
                }
                // The plan selects which policy the driver reports; GetSupportedFeatures and
                // GetEnabledFeatures pass BEST, BETTER or DISABLE here.
                powerConservation.OpParameters.FeatureSettingsParam.PowerPlan = planType;
                //getting status from driver
                if ((uint)GetPowerConservationData(ref powerConservation) == 0)
                {
                    // Only a zero status, compared after a cast to uint, reaches this branch; any
                    // other status just logs and leaves powerData at defaults.
                    var fsparams = powerConservation.OpParameters.FeatureSettingsParam;
                    int power_features = fsparams.Policy.Supported.PowerFeatures;
                    // This writes the shared supportedFeatures field, not a local. Every
                    // successful query, even one asking for enabled features, therefore replaces
                    // it with the supported set for this source and plan.
                    supportedFeatures = ParsePowerFeatures(power_features);
                    // Mark DPS as disabled if system does not support SDRRS (For Panel which does not support SDRRS)
                    if (powerConservation.OpParameters.FeatureSettingsParam.DpsParams.IsSupportForStaticDRRS == 0)
                        supportedFeatures.DPS = false;
                    // The DPS override above touches only the supported set; the enabled mask
                    // parsed here keeps whatever DPS bit the driver reports.
                    power_features = fsparams.Policy.Enabled.PowerFeatures;
                    PowerFeatures tempFeatures = ParsePowerFeatures(power_features);
                    // returnEnabledFeatures picks between the enabled and supported flag sets and,
                    // to match, between IsEPSMEnabled and IsEPSMSupported. That byte counts as
                    // true only when it equals exactly 1.
                    if (returnEnabledFeatures)
                    {
                        powerData = ConvertPowerFeaturesStructure(tempFeatures);
                        powerData.EPSM = (powerConservation.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMEnabled == 1) ? true : false;
                    }
                    else
                    {
                        powerData = ConvertPowerFeaturesStructure(supportedFeatures);
                        powerData.EPSM = (powerConservation.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMSupported == 1) ? true : false;
                    }
                    // The DPST level values and DPS parameters come from the same reply whichever
                    // flag set was chosen, so they are filled in both cases; the unsigned fields
                    // are cast to int.
                    powerData.DPSTLevel = (int)powerConservation.OpParameters.FeatureSettingsParam.DpstParams.UserMaximumAggrLevel;
                    powerData.NumDPSTLevels = (int)powerConservation.OpParameters.FeatureSettingsParam.DpstParams.NumOfAvailableAggrLevel;
                    powerData.DPSPARAMS = GetDPSParams(powerConservation.OpParameters.FeatureSettingsParam.DpsParams);
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetFeaturesFromDriver. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetFeaturesFromDriver" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }

            return powerData;
        }


        /// <summary>
        /// Copies the sixteen members of PowerFeatures one by one into a new Power_Features. EPSM,
        /// DPSTLevel, NumDPSTLevels and DPSPARAMS stay at their defaults for the caller to fill, as
        /// GetFeaturesFromDriver does after calling this.
        /// </summary>
        internal static Power_Features ConvertPowerFeaturesStructure(PowerFeatures features)
        {
            Power_Features powerObject = new Power_Features
            {
                ADT = features.ADT,
                CXSR = features.CXSR,
                DCC = features.DCC,
                DFPS = features.DFPS,
                DPS = features.DPS,
                DPST = features.DPST,
                FBC = features.FBC,
                GSV = features.GSV,
                IPS = features.IPS,
                LACE = features.LACE,
                PSR = features.PSR,
                PVQC = features.PVQC,
                Reserved = features.Reserved,
                RS = features.RS,
                SLPM = features.SLPM,
                SS = features.SS,
            };
            return powerObject;
        }

        /// <summary>
        /// Different for Different models and Charge type
        /// </summary>
        /// <param name="Charge Type"></param>
        /// <returns></returns>
        public Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetSupportedFeatures(PowerCharge chargeType)
        {
            // The same dictionary instance is cleared, refilled and returned on each call. A
            // reference kept from an earlier call therefore shows this call's contents, and
            // entries for the other charge type are gone.
            _supportedFeatures.Clear();
            try
            {
                // With connected standby on, only the Balanced key (BETTER plan) is filled, giving
                // one entry. Otherwise three entries map MaximumBatteryLife to BEST, Balanced to
                // BETTER and MaximumPerformance to DISABLE. If this status check throws, the catch
                // returns the dictionary empty.
                bool connectedStandbyStatus = GetConnectedStandbyStatus();
                if (!connectedStandbyStatus)
                {
                    Power_Features features_Best = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS, false);
                    Power_Features features_Better = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, false);
                    // Each query overwrites supportedFeatures, so after this line the field holds
                    // the DISABLE plan's supported set.
                    Power_Features features_Disable = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS, false);

                    _supportedFeatures[Tuple.Create(chargeType, PowerPlanTypes.MaximumBatteryLife)] = features_Best;
                    _supportedFeatures[Tuple.Create(chargeType, PowerPlanTypes.Balanced)] = features_Better;
                    // A failed query still stores its all-default Power_Features under its key, so
                    // the key count depends only on the standby branch.
                    _supportedFeatures[Tuple.Create(chargeType, PowerPlanTypes.MaximumPerformance)] = features_Disable;
                }
                else
                {
                    Power_Features features_Better = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, false);
                    _supportedFeatures[Tuple.Create(chargeType, PowerPlanTypes.Balanced)] = features_Better;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetSupportedFeatures." + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return _supportedFeatures;
        }


        /// <summary>
        /// Different for Different models and Charge type
        /// </summary>
        /// <param name="Charge Type"></param>
        /// <returns></returns>
        public Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetEnabledFeatures(PowerCharge chargeType)
        {
            // Mirrors GetSupportedFeatures with returnEnabledFeatures set, filling
            // _enabledFeatures with the same keys and plans. Each query here still overwrites the
            // supportedFeatures field with the supported set.
            _enabledFeatures.Clear();
            try
            {
                bool connectedStandbyStatus = GetConnectedStandbyStatus();
                if (!connectedStandbyStatus)
                {
                    Power_Features features_Best = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS, true);
                    Power_Features features_Better = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, true);
                    Power_Features features_Disable = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS, true);

                    _enabledFeatures[Tuple.Create(chargeType, PowerPlanTypes.MaximumBatteryLife)] = features_Best;
                    _enabledFeatures[Tuple.Create(chargeType, PowerPlanTypes.Balanced)] = features_Better;
                    _enabledFeatures[Tuple.Create(chargeType, PowerPlanTypes.MaximumPerformance)] = features_Disable;
                }
                else
                {
                    Power_Features features_Better = GetFeaturesFromDriver(chargeType, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, true);
                    _enabledFeatures[Tuple.Create(chargeType, PowerPlanTypes.Balanced)] = features_Better;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetEnabledFeatures." + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return _enabledFeatures;
        }


        /// <summary>
        /// To Set DPST Levels in driver based on Currentlevel
        /// </summary>
        /// <param name="Level as integer"></param>
        /// <param name="powerplantype enumeration"></param>
        /// <param name="powerchargetype enumeration"></param>
        /// <returns></returns>
        public NTStatus SetDPSTLevel(int level, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            // This call sits outside the try, so any exception escaping SetPowerPlan reaches the
            // caller instead of becoming Unsuccessful, unlike in SetEPSM.
            SetPowerPlan(powerPlan, chargeType);
            NTStatus status;
            try
            {
                COM_ESC_POWER_CONSERVATION_ARGS powerConservation;
                powerConservation = new COM_ESC_POWER_CONSERVATION_ARGS();
                powerConservation = GetFeatureSettingsPowerCons();
                // The Supported mask is zeroed in the outgoing request, while the rest of the read
                // settings are resent unchanged apart from the level. For example, level 3 is
                // stored as UserMaximumAggrLevel 3.
                powerConservation.OpParameters.FeatureSettingsParam.Policy.Supported.PowerFeatures = 0;
                powerConservation.OpParameters.FeatureSettingsParam.DpstParams.UserMaximumAggrLevel = (uint)level;
                powerConservation.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                // The driver's status is returned as-is; only a caught exception maps to
                // Unsuccessful.
                status = SetPowerConservationData(ref powerConservation);


            }
            catch (Exception e)
            {
                status = NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetDPSTLevel " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// To Enable/Disable EPSM in driver
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="powerplantype enumeration"></param>
        /// <param name="powerchargetype enumeration"></param>
        /// <returns></returns>
        public NTStatus SetEPSM(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            NTStatus status;
            try
            {
                // Here SetPowerPlan runs inside the try, so an exception from it or from the
                // settings read becomes Unsuccessful.
                SetPowerPlan(powerPlan, chargeType);
                COM_ESC_POWER_CONSERVATION_ARGS powerConservation;
                powerConservation = new COM_ESC_POWER_CONSERVATION_ARGS();
                powerConservation = GetFeatureSettingsPowerCons();
                // Unlike SetDPSTLevel, the Supported mask is left as read. The flag is encoded as
                // byte 1 or 0, matching the == 1 test in GetFeaturesFromDriver.
                powerConservation.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMEnabled = (byte)((enable == true) ? 1 : 0);
                powerConservation.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                status = SetPowerConservationData(ref powerConservation);
            }
            catch (Exception e)
            {
                status = NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetEPSM " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }
        /// <summary>
        /// Not supported by the legacy interface.
        /// </summary>
        /// <param name="powerConsData"></param>
        /// <returns></returns>
        public NTStatus GetPowerData(ref PowerConservation powerConsData)
        {
            return NTStatus.NotImplemented;
        }
        /// <summary>
        /// Not supported by the legacy interface.
        /// </summary>
        /// <param name="powerConsData"></param>
        /// <returns></returns>
        public NTStatus SetPowerData(ref PowerConservation powerConsData)
        {
            return NTStatus.NotImplemented;
        }


        /// <summary>
        /// To Enable/Disable PSR in Driver
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="powerPlan"></param>
        /// <param name="powerchargetype enumeration"></param>
        /// <returns></returns>
        public NTStatus SetPanelSelfRefresh(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            // NotImplemented is returned only when an exception is caught before
            // SetPowerFeatureSettings produces a status.
            NTStatus result = NTStatus.NotImplemented;
            try
            {
                // SetPowerPlan reloads supportedFeatures from the enabled mask that
                // GetFeatureSettingsPowerCons returns. The flags passed on are therefore the
                // currently enabled ones with only PSR changed.
                SetPowerPlan(powerPlan, chargeType);
                supportedFeatures.PSR = enable;
                result = SetPowerFeatureSettings(supportedFeatures, enable, PowerFeatureTypes.PSR);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetPanelSelfRefresh " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return result;
        }

        /// <summary>
        /// To Enable/Disable EBLG in driver
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public NTStatus SetEBLG(bool enable)
        {
            NTStatus status = NTStatus.NotImplemented;
            try
            {
                // This GET fixes the source to DC and leaves the plan parameters at their
                // defaults. SetPowerPlan is not called, so _currentPlan, _currentPowerSrc and
                // supportedFeatures are left untouched.
                COM_ESC_POWER_CONSERVATION_ARGS powerConservation = new COM_ESC_POWER_CONSERVATION_ARGS
                {
                    OldVersion = 0x00,
                    Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                    OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                    PwrSrcType = PWR_SRC_FLAG.PWR_DC,
                };
                // A failed GET is returned, so no SET is built from an empty mask.
                status = GetPowerConservationData(ref powerConservation);
                if (status != NTStatus.Success)
                {
                    return status;
                }
                // EBLG is carried in the DFPS bit. The enabled mask is parsed, DFPS is set to the
                // request, and SetBitPowerFeatures rebuilds the mask from those flags and the DFPS
                // request before the same struct is resent as a SET.
                PowerFeatures powerdata = ParsePowerFeatures((int)powerConservation.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
                powerdata.DFPS = enable;
                powerConservation.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(powerdata, enable, PowerFeatureTypes.DFPS);
                powerConservation.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                status = SetPowerConservationData(ref powerConservation);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetEBLG " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            // On a caught exception the initial NotImplemented, or the status of the last
            // completed call, is returned.
            return status;
        }

        /// <summary>
        /// To Enable/Disable DPST in driver
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="powerplantype enumeration"></param>
        /// <param name="powerchargetype enumeration"></param>
        /// <returns></returns>
        public NTStatus SetDPST(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            // A caught exception returns Unsuccessful here, whereas SetPanelSelfRefresh returns
            // NotImplemented in the same case; otherwise the status of SetPowerFeatureSettings is
            // returned.
            NTStatus result = NTStatus.Unsuccessful;
            try
            {
                SetPowerPlan(powerPlan, chargeType);
                // supportedFeatures was just reloaded from the enabled mask by SetPowerPlan, so
                // only the DPST flag differs from the current enabled state.
                supportedFeatures.DPST = enable;
                result = SetPowerFeatureSettings(supportedFeatures, enable, PowerFeatureTypes.DPST);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetDPST " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return result;
        }

        /// <summary>
        /// To Set Power Plan in Driver
        /// </summary>
        /// <param name="powerplantype enumeration"></param>
        /// <param name="powerchargetype enumeration"></param>
        /// <returns></returns>
        public NTStatus SetActivePowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            // The index is written into whichever scheme is active when this runs, for the AC or
            // DC slot chosen below.
            Guid Scheme;
            Scheme = new Guid();
            Scheme = GetActiveGuid();
            // Plan to index mapping: MaximumBatteryLife is 0, MaximumPerformance is 2, and
            // Balanced or any other value is 1. GetActivePlan reads the same mapping back, so
            // writing MaximumPerformance then reading returns MaximumPerformance.
            uint ret = 1;
            if (powerPlan == PowerPlanTypes.MaximumBatteryLife)
                ret = 0;
            else if (powerPlan == PowerPlanTypes.MaximumPerformance)
                ret = 2;
            // The PowerWrite value-index functions return a Win32 error code where 0 means
            // success, so any non-zero code becomes Unsuccessful. Any charge type other than AC
            // goes to the DC slot. Only the stored setting changes; _currentPlan and
            // supportedFeatures are not updated.
            if ((chargeType == PowerCharge.AC) ? Native.NativeMethods.PowerWriteACValueIndex(IntPtr.Zero, ref Scheme, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, ret) != 0 :
                Native.NativeMethods.PowerWriteDCValueIndex(IntPtr.Zero, ref Scheme, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, ret) != 0)
            {
                return NTStatus.Unsuccessful;
            }
            else
            {
                return NTStatus.Success;
            }
        }

        /// <summary>
        /// To Set Power Plan and refresh feature status after plan change.
        /// </summary>
        /// <param name="powerPlan"></param>
        /// <param name="chargeType"></param>
        /// <returns></returns>
        public NTStatus SetPowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            // Records the plan and source only in fields and rereads the features. It writes no
            // power setting and sends no SET; SetActivePowerPlan and the feature setters do that.
            NTStatus status = NTStatus.Success;
            try
            {
                // The mapping matches GetSupportedFeatures: MaximumPerformance to DISABLE,
                // Balanced to BETTER, MaximumBatteryLife to BEST. A plan outside these three cases
                // leaves _currentPlan as it was.
                switch (powerPlan)
                {
                    case PowerPlanTypes.MaximumPerformance:
                        _currentPlan = PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS;
                        break;
                    case PowerPlanTypes.Balanced:
                        _currentPlan = PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS;
                        break;
                    case PowerPlanTypes.MaximumBatteryLife:
                        _currentPlan = PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS;
                        break;
                }
                // Only AC and DC change _currentPowerSrc; any other charge value keeps the
                // previous source.
                if (chargeType != PowerCharge.DC)
                {
                    if (chargeType == PowerCharge.AC)
                    {
                        _currentPowerSrc = PWRCONS_PWR_SRC.PWRCONS_PWR_AC;
                    }
                }
                else
                {
                    _currentPowerSrc = PWRCONS_PWR_SRC.PWRCONS_PWR_DC;
                }
            }
            catch (Exception e)
            {
                // An exception above reports NotImplemented, yet the settings read below still
                // runs and refreshes supportedFeatures.
                status = NTStatus.NotImplemented;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetPowerPlan " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            COM_ESC_POWER_CONSERVATION_ARGS powerConservation;
            powerConservation = new COM_ESC_POWER_CONSERVATION_ARGS();
            powerConservation = GetFeatureSettingsPowerCons();
            // The enabled mask, not the supported one, is parsed into supportedFeatures. The PSR
            // and DPST setters therefore start from the currently enabled flags and change one
            // bit.
            supportedFeatures = ParsePowerFeatures((int)powerConservation.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
            return status;
        }

        /// <summary>
        /// To Get Currrent Active Power Plan from Driver
        /// </summary>
        /// <param name="chargeType"></param>
        /// <returns></returns>
        public PowerPlanTypes GetActivePlan(PowerCharge chargeType)
        {
            Guid scheme;
            scheme = new Guid();
            scheme = GetActiveGuid();
            uint index = 0;
            // Any charge type other than DC reads the AC slot, matching GetFeaturesFromDriver's
            // default of AC.
            if (chargeType != PowerCharge.DC)
            {
                Native.NativeMethods.PowerReadACValueIndex(IntPtr.Zero, ref scheme, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, ref index);
            }
            else
            {
                Native.NativeMethods.PowerReadDCValueIndex(IntPtr.Zero, ref scheme, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, ref index);
            }
            // Indexes 0, 1 and 2 map back to the plans SetActivePowerPlan writes for them; any
            // other value is reported as Balanced.
            switch (index)
            {
                case 0:
                    return PowerPlanTypes.MaximumBatteryLife;
                case 1:
                    return PowerPlanTypes.Balanced;
                case 2:
                    return PowerPlanTypes.MaximumPerformance;
                default:
                    return PowerPlanTypes.Balanced;
            }
        }
        #endregion
    }
}
