/*
 * Reads and changes display power-saving features through a driver escape that carries a
 * power-conservation argument structure, and stores the graphics power plan index in the active
 * Windows power scheme. The setters follow one pattern: send a GET operation to fill the
 * structure, change one field, switch OpType to SET and send the whole structure back.
 * SetPowerPlan records the chosen plan and source in _currentPlan and _currentPowerSrc and
 * refreshes the shared supportedFeatures field, and SetDPST, SetPanelSelfRefresh, SetDPSTLevel and
 * SetEPSM call it before their own read-modify-write. The two feature queries clear and refill
 * shared dictionaries, one entry per power plan, and fill only the Balanced entry on connected
 * standby platforms.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.PipeEscape;
using PellaRel.ZALSAREL.CoreLibrary.ZALSAREL;
using PellaRel.ZALSAREL.CoreLibrary.ZALSAREL.Features.DriverEvent;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PellaRel.ZALSAREL.CoreLibrary.Utility;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using Microsoft.Win32;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    /// <summary>
    /// Class to include all Escape Calls
    /// </summary>
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// Sets the DRRS Level
        /// </summary>
        /// <param name="value">Level to set</param>
        /// <returns>Status of the call</returns>
        public NTStatus SetDRRSLevel(uint value)
        {
            // The GET always asks for DC settings. Filling the structure first means the later SET
            // sends every other setting back as it was read.
            COM_ESC_POWER_CONSERVATION_ARGS escapeArgs = new COM_ESC_POWER_CONSERVATION_ARGS
            {
                OldVersion = 0,
                Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                PwrSrcType = PWR_SRC_FLAG.PWR_DC
            };

            // The status of this GET is not checked. The SET below goes out either way.
            GetPowerConservationData(ref escapeArgs);

            // Only the base low refresh rate changes. The operation and source set above are
            // reused for the SET.
            escapeArgs.OpParameters.FeatureSettingsParam.DpsParams.BaseLowRefreshRate = value;
            escapeArgs.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
            NTStatus status = SetPowerConservationData(ref escapeArgs);
            return status;
        }

        /// <summary>
        /// Returns the Connected standby status
        /// </summary>
        /// <returns>Returns true or false</returns>
        public bool GetConnectedStandbyStatus()
        {
            // Starts at 0, so a failed or empty read through the escape registry access behaves
            // like "not found" and triggers the fallback below.
            uint isConnectedStandby = 0;
            GCPRegAccess access = new GCPRegAccess
            {
                ValueName = "ConnectedStandbyPlatform",
                Location = GCPRegLocation.CUI_ESC_WIN10XVP,
                Size = 4
            };
            GetRegistryDWORD(access, ref isConnectedStandby);

            // A value of 0 from the first source is treated as missing, so the driver registry
            // value is read instead.
            if(isConnectedStandby == 0)
            {
                isConnectedStandby = (uint)RegistryService.GetRegDriverInfo<int>("ConnectedStandbyPlatform", RegistryValueKind.DWord);
            }
            LoggingServices.Instance.WriteLine<EscapeCallLegacy>("ConnectedStandby Gen9 Supported " + isConnectedStandby + " " + isConnectedStandby, LogLevel.Info, null, LogFilters.None);

            // Only the exact value 1 counts as connected standby. Any other value, such as 2,
            // returns false.
            if (isConnectedStandby == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets Power Features from Driver
        /// </summary>
        /// <param name="powerSrc">Switch Case for Battery or AC</param>
        /// <param name="planType">The Power Profile types</param>
        /// <param name="returnEnabledFeatures">Tells to get Enabled or Supported Features</param>
        /// <returns>Power Features</returns>
        private Power_Features GetFeaturesFromDriver(PowerCharge powerSrc, PowerDataLegacy.PWRCONS_USER_POWER_PLAN planType, bool returnEnabledFeatures)
        {
            Power_Features features = new Power_Features();
            try
            {
                PWRCONS_OP_FEATURE_SETTINGS_PARAM getFeatures;
                getFeatures = new PWRCONS_OP_FEATURE_SETTINGS_PARAM();
                // AC is the default. The DC branch below replaces both the escape-level flag and
                // the flag inside the feature-settings parameter, so the two always agree.
                COM_ESC_POWER_CONSERVATION_ARGS getArgs = new COM_ESC_POWER_CONSERVATION_ARGS
                {
                    OldVersion = 0,
                    OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                    Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                    PwrSrcType = PWR_SRC_FLAG.PWR_AC
                };

                getArgs.OpParameters.FeatureSettingsParam.PwrSrcType = PWRCONS_PWR_SRC.PWRCONS_PWR_AC;
                if (powerSrc == PowerCharge.DC)
                {
                    getArgs.PwrSrcType = PWR_SRC_FLAG.PWR_DC;
                    getArgs.OpParameters.FeatureSettingsParam.PwrSrcType = PWRCONS_PWR_SRC.PWRCONS_PWR_DC;
                }

                // The plan selects which of the driver's per-plan settings the GET returns.
                getArgs.OpParameters.FeatureSettingsParam.PowerPlan = planType;
                NTStatus status = GetPowerConservationData(ref getArgs);

                // A status of 0 is success. On any other status the default Power_Features built
                // above is returned with all fields at their defaults.
                if (status == 0)
                {
                    getFeatures = getArgs.OpParameters.FeatureSettingsParam;

                    // The supported mask is parsed into the shared supportedFeatures field, which
                    // is overwritten on every successful call whether enabled or supported
                    // features were requested.
                    int supportedPowerFeatures = getFeatures.Policy.Supported.PowerFeatures;
                    supportedFeatures = ParsePowerFeatures(supportedPowerFeatures);
                    // DPS is reported as supported only if the driver also supports static DRRS. A
                    // set DPS bit with IsSupportForStaticDRRS of 0 still ends as false.
                    if (getArgs.OpParameters.FeatureSettingsParam.DpsParams.IsSupportForStaticDRRS == 0)
                    {
                        supportedFeatures.DPS = false;
                    }

                    int enabledSupportedFeatures = getFeatures.Policy.Enabled.PowerFeatures;
                    PowerFeatures tempEnabledFeatures = ParsePowerFeatures(enabledSupportedFeatures);

                    // The bit flags come from the enabled or the supported mask. EPSM is not in
                    // either mask and is read from separate DPST bytes, where only the value 1
                    // counts as true.
                    if (returnEnabledFeatures)
                    {
                        features = ConvertPowerFeaturesStructure(tempEnabledFeatures);
                        features.EPSM = getArgs.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMEnabled == 1;
                    }
                    else
                    {
                        features = ConvertPowerFeaturesStructure(supportedFeatures);
                        features.EPSM = getArgs.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMSupported == 1;
                    }

                    // DPSTLevel is the user's current maximum aggressiveness. The valid range is
                    // fixed at 1 up to the number of levels the driver reports, so with 5
                    // available levels the range is 1 to 5.
                    features.DPSTLevel = (int)getArgs.OpParameters.FeatureSettingsParam.DpstParams.UserMaximumAggrLevel;
                    features.MinDpstLevel = 1;
                    features.MaxDpstLevel = (int)getArgs.OpParameters.FeatureSettingsParam.DpstParams.NumOfAvailableAggrLevel;
                    // DPS parameters are converted the same way whichever mask was requested.
                    features.DPSPARAMS = GetDPSParams(getArgs.OpParameters.FeatureSettingsParam.DpsParams);
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetFeaturesFromDriver. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed. The caller gets whatever features had been
                // filled before the throw.
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetFeaturesFromDriver" + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return features;
        }

        /// <summary>
        /// Converts from new driver structure to legacy structure
        /// </summary>
        /// <param name="features">Class to define Power Features</param>
        /// <returns>Power features</returns>
        private Power_Features ConvertPowerFeaturesStructure(PowerDataLegacy.PowerFeatures features)
        {
            // Copies flags one by one. A flag added to the driver structure stays false in
            // Power_Features until it is also copied here.
            Power_Features powerFeatures = new Power_Features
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
                SS = features.SS
            };
            return powerFeatures;
        }

        /// <summary>
        /// Gets Features supported by driver - For all plans and all power states
        /// </summary>
        /// <param name="chargeType">Tells what is the power source</param>
        /// <returns>Dictionary containing PowerCharge, PowerPlan and Features</returns>
        public Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetSupportedFeatures(PowerCharge chargeType)
        {
            // Clears the shared dictionary and returns that same instance, so a result held by a
            // caller from an earlier call is emptied and refilled. Entries for the other power
            // source are dropped as well.
            _supportedFeatures.Clear();
            try
            {
                // Three plans are read on platforms without connected standby. The mapping is
                // MaximumBatteryLife to BEST, Balanced to BETTER and MaximumPerformance to DISABLE
                // power savings. The false argument asks for supported rather than enabled
                // features.
                if (!GetConnectedStandbyStatus())
                {
                    Power_Features featMBL = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS, false);
                    Power_Features featBalanced = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, false);
                    Power_Features featMaxPerf = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS, false);

                    // Tuple keys compare by value, so a lookup with a new Tuple built from the
                    // same charge type and plan finds these entries.
                    _supportedFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.MaximumBatteryLife)] = featMBL;
                    _supportedFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.Balanced)] = featBalanced;
                    _supportedFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.MaximumPerformance)] = featMaxPerf;
                }
                else
                {
                    // With connected standby only the Balanced key is present. Callers must not
                    // assume MaximumBatteryLife or MaximumPerformance keys exist.
                    Power_Features featBalanced = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, false);
                    _supportedFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.Balanced)] = featBalanced;
                }
            }
            catch (Exception exc)
            {
                // An exception here, for example from the standby check, returns the dictionary
                // with whatever entries were added before it.
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetSupportedFeatures." + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return _supportedFeatures;
        }

        /// <summary>
        /// Gets Enabled Features from Driver - For all plans and all power states
        /// </summary>
        /// <param name="chargeType">Tells if power source is DC or AC</param>
        /// <returns>Dictionary containing PowerCharge, PowerPlan and Features</returns>
        public Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetEnabledFeatures(PowerCharge chargeType)
        {
            // Same reuse of one shared instance as for supported features, but filled from the
            // enabled masks and the EPSM enabled byte.
            _enabledFeatures.Clear();
            try
            {
                // Same plan mapping and standby rule as GetSupportedFeatures, so the two
                // dictionaries have matching keys for the same charge type.
                if (!GetConnectedStandbyStatus())
                {
                    Power_Features featMBL = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS, true); //returns ENABLED features
                    Power_Features featBalanced = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, true);
                    Power_Features featMaxPerf = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS, true);

                    _enabledFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.MaximumBatteryLife)] = featMBL;
                    _enabledFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.Balanced)] = featBalanced;
                    _enabledFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.MaximumPerformance)] = featMaxPerf;
                }
                else
                {
                    Power_Features featBalanced = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, true);
                    _enabledFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.Balanced)] = featBalanced;
                }
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetEnabledFeatures." + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return _enabledFeatures;
        }

        /// <summary>
        /// Sets DPST Level in DPST Aggressive Mode
        /// </summary>
        /// <param name="level">The value to set</param>
        /// <param name="powerPlan">Power plan type</param>
        /// <param name="chargeType">Power source type</param>
        /// <returns>Status of the call</returns>
        public NTStatus SetDPSTLevel(int level, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            // Called outside the try, so an exception from the read inside SetPowerPlan reaches
            // the caller instead of becoming Unsuccessful.
            SetPowerPlan(powerPlan, chargeType);
            NTStatus status;
            try
            {
                COM_ESC_POWER_CONSERVATION_ARGS getArgs = default(COM_ESC_POWER_CONSERVATION_ARGS);
                // Reads the current feature settings so the SET below carries every other value
                // back unchanged.
                getArgs = GetFeatureSettingsPowerCons();

                // The supported mask is cleared to 0 in the outgoing structure. The enabled mask
                // and all other fields are sent as read.
                getArgs.OpParameters.FeatureSettingsParam.Policy.Supported.PowerFeatures = 0x0;
                // The level is cast straight to uint with no check against the 1 to MaxDpstLevel
                // range reported by GetFeaturesFromDriver.
                getArgs.OpParameters.FeatureSettingsParam.DpstParams.UserMaximumAggrLevel = (uint)level;
                getArgs.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;

                status = SetPowerConservationData(ref getArgs);
            }
            catch (Exception exc)
            {
                status = NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetDPSTLevel " + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// Sets EPSM Key
        /// </summary>
        /// <param name="enable">Enable/disable EPSM</param>
        /// <param name="powerPlan">Power plan type</param>
        /// <param name="chargeType">Power source type</param>
        /// <returns>Status of the call</returns>
        public NTStatus SetEPSM(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            NTStatus status;
            try
            {
                // Here the plan selection is inside the try, so its failures are logged and
                // returned as Unsuccessful.
                SetPowerPlan(powerPlan, chargeType);
               
                COM_ESC_POWER_CONSERVATION_ARGS getArgs = default(COM_ESC_POWER_CONSERVATION_ARGS);
                getArgs = GetFeatureSettingsPowerCons();

                // EPSM is a separate byte rather than a bit in the feature mask: 1 turns it on and
                // 0 turns it off.
                getArgs.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMEnabled = (byte)(enable ? 1 : 0);
                getArgs.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;

                status = SetPowerConservationData(ref getArgs);
            }
            catch (Exception exc)
            {
                status = NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetEPSM " + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// Gets Power Conservation data from driver
        /// </summary>
        /// <param name="powerConsData">Class to define Power Specification</param>
        /// <returns>Status of the call</returns>
        public NTStatus GetPowerData(ref PowerConservation powerConsData)
        {
            // Returns NotImplemented and leaves the ref argument as passed.
            return NTStatus.NotImplemented;
        }

        /// <summary>
        /// Sets Power specific data to driver
        /// </summary>
        /// <param name="powerConsData">Class to define Power Specification</param>
        /// <returns>Status of the call</returns>
        public NTStatus SetPowerData(ref PowerConservation powerConsData)
        {
            return NTStatus.NotImplemented;
        }

        /// <summary>
        /// Sets Panel Self Refresh
        /// </summary>
        /// <param name="enable">Enable/Disable PSR</param>
        /// <param name="powerPlan">Power plan type</param>
        /// <param name="chargeType">Power source type</param>
        /// <returns>Status of the call</returns>
        public NTStatus SetPanelSelfRefresh(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            // Starts as NotImplemented, so that status is returned when an exception is caught.
            // SetDPST starts with Unsuccessful instead.
            NTStatus ntStatus = NTStatus.NotImplemented;
            try
            {
                // SetPowerPlan refreshes supportedFeatures from the enabled mask of the selected
                // plan. Only the PSR flag is changed on top of that before the settings are sent.
                SetPowerPlan(powerPlan, chargeType);
                supportedFeatures.PSR = enable;
                ntStatus = SetPowerFeatureSettings(supportedFeatures, enable, PowerDataLegacy.PowerFeatureTypes.PSR);
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetPanelSelfRefresh " + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return ntStatus;
        }

        /// <summary>
        /// Set EBLG Key
        /// </summary>
        /// <param name="enable">Enable/disable EBLG</param>
        /// <returns>Status of the call</returns>
        public NTStatus SetEBLG(bool enable)
        {
            NTStatus ntStatus = NTStatus.NotImplemented;
            try
            {
                // Uses only DC settings with no plan selection, unlike the other setters. The
                // enabled mask is changed directly instead of going through
                // SetPowerFeatureSettings.
                COM_ESC_POWER_CONSERVATION_ARGS getArgs = new COM_ESC_POWER_CONSERVATION_ARGS
                {
                    OldVersion = 0,
                    Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                    OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                    PwrSrcType = PWR_SRC_FLAG.PWR_DC
                };
                GetPowerConservationData(ref getArgs);

                // The EBLG switch is stored as the DFPS bit. The rest of the enabled mask is
                // parsed so that every other bit is written back unchanged.
                PowerFeatures pf = ParsePowerFeatures((int)getArgs.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
                pf.DFPS = enable;
                // SetBitPowerFeatures turns the flags back into an integer mask, which replaces
                // the enabled mask in the structure.
                getArgs.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(pf, enable, PowerDataLegacy.PowerFeatureTypes.DFPS);

                getArgs.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                ntStatus = SetPowerConservationData(ref getArgs);
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetEBLG " + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return ntStatus;
        }

        /// <summary>
        /// Sets DPST
        /// </summary>
        /// <param name="enable">Enable/Disable DPST</param>
        /// <param name="powerPlan">Power plan type</param>
        /// <param name="chargeType">Power source type</param>
        /// <returns>Status of the call</returns>
        public NTStatus SetDPST(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            NTStatus ntStatus = NTStatus.Unsuccessful;
            try
            {
                // Same sequence as SetPanelSelfRefresh, applied to the DPST flag.
                SetPowerPlan(powerPlan, chargeType);
                supportedFeatures.DPST = enable;
                ntStatus = SetPowerFeatureSettings(supportedFeatures, enable, PowerDataLegacy.PowerFeatureTypes.DPST);
            }
            catch (Exception exc)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetDPST " + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return ntStatus;
        }

        /// <summary>
        /// Writes the graphics power plan index into the active power scheme
        /// </summary>
        /// <param name="powerPlan">Type of power plan</param>
        /// <param name="chargeType">Power status</param>
        /// <returns>Status of the call</returns>
        public NTStatus SetActivePowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            Guid guid = default(Guid);
            // Writes go into the scheme that is active when the call is made.
            guid = GetActiveGuid();

            // Index 0 is MaximumBatteryLife, 1 is Balanced and 2 is MaximumPerformance. Any other
            // plan value writes 1. GetActivePlan reads the index back with the same mapping.
            uint index = 1;

            if (powerPlan == PowerPlanTypes.MaximumBatteryLife)
            {
                index = 0;
            }
            else if (powerPlan == PowerPlanTypes.MaximumPerformance)
            {
                index = 2;
            }

            uint status = 0;
            // Writes into the graphics settings subgroup of the active scheme, in the AC or DC
            // slot. The power API returns 0 on success, and any other code becomes Unsuccessful.
            status = chargeType == PowerCharge.AC ? NativeMethods.PowerWriteACValueIndex(IntPtr.Zero, ref guid, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, index) : NativeMethods.PowerWriteDCValueIndex(IntPtr.Zero, ref guid, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, index);
            if (status != 0)
            {
                return  NTStatus.Unsuccessful;
            }
            else
            {
                return NTStatus.Success;
            }
        }

        /// <summary>
        /// Sets the current Power Plan
        /// </summary>
        /// <param name="powerPlan">Setting to the selected plan</param>
        /// <returns>Status of the call</returns>
        /// <param name="chargeType">Power charge type</param>
        public NTStatus SetPowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            NTStatus ntStatus = NTStatus.Success;
            try
            {
                // A plan or source value not listed in these switches leaves the earlier
                // _currentPlan or _currentPowerSrc in place.
                switch (powerPlan)
                {
                    case PowerPlanTypes.MaximumPerformance:
                        _currentPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS;
                        break;
                    case PowerPlanTypes.Balanced:
                        _currentPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS;
                        break;
                    case PowerPlanTypes.MaximumBatteryLife:
                        _currentPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS;
                        break;
                }
                switch (chargeType)
                {
                    case PowerCharge.AC:
                        _currentPowerSrc = PowerDataLegacy.PWRCONS_PWR_SRC.PWRCONS_PWR_AC;
                        break;
                    case PowerCharge.DC:
                        _currentPowerSrc = PowerDataLegacy.PWRCONS_PWR_SRC.PWRCONS_PWR_DC;
                        break;
                }
            }
            catch (Exception exc)
            {
                // A failure here gives NotImplemented, but the method still goes on to refresh the
                // features below.
                ntStatus = NTStatus.NotImplemented;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetPowerPlan " + exc.Message + exc.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            // Runs after the plan and source fields are set. This read is outside the try, so its
            // exceptions reach the caller.
            COM_ESC_POWER_CONSERVATION_ARGS getArgs = default(COM_ESC_POWER_CONSERVATION_ARGS);
            getArgs = GetFeatureSettingsPowerCons();
            // supportedFeatures is filled from the enabled mask here, not the supported mask. The
            // setters then change one flag in it and send it back.
            supportedFeatures = ParsePowerFeatures((int)getArgs.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);

            return ntStatus;
        }

        /// <summary>
        /// Returns the active power plan
        /// </summary>
        /// <param name="chargeType">Power charge type</param>
        /// <returns>Current power plan</returns>
        public PowerPlanTypes GetActivePlan(PowerCharge chargeType)
        {
            Guid guid = default(Guid);
            guid = GetActiveGuid();

            // The read's status is not checked. The index starts at 0, so if nothing is written it
            // maps to MaximumBatteryLife.
            uint index = 0;
            // Any charge type other than DC reads the AC slot.
            if (chargeType != PowerCharge.DC)
            {
                NativeMethods.PowerReadACValueIndex(IntPtr.Zero, ref guid, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, ref index);
            }
            else
            {
                NativeMethods.PowerReadDCValueIndex(IntPtr.Zero, ref guid, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, ref index);
            }

            switch (index)
            {
                case 0:
                    return PowerPlanTypes.MaximumBatteryLife;

                case 1:
                    return PowerPlanTypes.Balanced;

                case 2:
                    return PowerPlanTypes.MaximumPerformance;

                // Any index outside 0 to 2 is reported as Balanced, which matches the default
                // index written by SetActivePowerPlan.
                default:
                    return PowerPlanTypes.Balanced;
            }
        }
    }
}
