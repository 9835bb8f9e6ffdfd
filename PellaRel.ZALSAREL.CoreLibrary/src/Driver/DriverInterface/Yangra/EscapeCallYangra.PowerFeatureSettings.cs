/*
 * Reads and writes the driver's power-feature settings through the power conservation escape.
 * GetFeaturesFromDriver builds a feature-settings query for one power source and plan, sends it,
 * and turns the answer into a Power_Features, also storing the parsed supported bits in the shared
 * supportedFeatures field. The set paths read before they write: they fetch the current settings,
 * replace only the Enabled feature word, switch OpType to SET and send the whole structure back.
 * GetFeatureSettingsPowerCons and SetPowerFeatureSettings work on the _currentPowerSrc and
 * _currentPlan fields, while SetLace names its own source and plan.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    /// <summary>
    /// Power feature settings over the power conservation escape.
    /// </summary>
    public partial class EscapeCallYangra
    {
        /// <summary>
        /// The supported (or, with returnEnabledFeatures, the enabled) power features of one plan
        /// and power source, with EPSM, the DPST level and the DPS parameters; all default when
        /// the escape fails.
        /// </summary>
        private Power_Features GetFeaturesFromDriver(PowerCharge powerSrc, PWRCONS_USER_POWER_PLAN planType, bool returnEnabledFeatures = false)
        {
            // This default object is what callers get when the escape returns a non-success status
            // or throws.
            Power_Features powerData = new Power_Features();
            try
            {
                // PowerCharge.DC maps to the DC source; every other value is queried as AC.
                COM_ESC_POWER_CONSERVATION_ARGS powerConservation = EscapeCallLegacy.FeatureSettingsQuery((powerSrc == PowerCharge.DC) ? PWRCONS_PWR_SRC.PWRCONS_PWR_DC : PWRCONS_PWR_SRC.PWRCONS_PWR_AC, planType);
                if (GetPowerConservationData(ref powerConservation) == NTStatus.Success)
                {
                    PWRCONS_OP_FEATURE_SETTINGS_PARAM featureSettings = powerConservation.OpParameters.FeatureSettingsParam;
                    // The supportedFeatures field is written on every successful read, including
                    // when the caller asked for enabled features.
                    supportedFeatures = ParsePowerFeatures((int)featureSettings.Policy.Supported.PowerFeatures);
                    // DPS counts as supported only with static DRRS support, so a panel reporting
                    // 0 loses the DPS bit even if the feature word has it.
                    if (featureSettings.DpsParams.IsSupportForStaticDRRS == 0)
                    {
                        supportedFeatures.DPS = false;
                    }
                    if (returnEnabledFeatures)
                    {
                        powerData = EscapeCallLegacy.ConvertPowerFeaturesStructure(ParsePowerFeatures((int)featureSettings.Policy.Enabled.PowerFeatures));
                        // Only a flag byte of exactly 1 counts as true; 2 would read as false.
                        powerData.EPSM = featureSettings.DpstParams.IsEPSMEnabled == 1;
                    }
                    else
                    {
                        powerData = EscapeCallLegacy.ConvertPowerFeaturesStructure(supportedFeatures);
                        powerData.EPSM = featureSettings.DpstParams.IsEPSMSupported == 1;
                    }
                    // The DPST level, the level count and the DPS parameters are filled in both
                    // branches, from the same answer.
                    powerData.DPSTLevel = (int)featureSettings.DpstParams.UserMaximumAggrLevel;
                    powerData.NumDPSTLevels = (int)featureSettings.DpstParams.NumOfAvailableAggrLevel;
                    powerData.DPSPARAMS = EscapeCallLegacy.GetDPSParams(featureSettings.DpsParams);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller still gets the default
                // powerData.
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetFeaturesFromDriver " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return powerData;
        }

        /// <summary>
        /// The driver's feature settings for the plan and power source SetPowerPlan selected.
        /// </summary>
        private COM_ESC_POWER_CONSERVATION_ARGS GetFeatureSettingsPowerCons()
        {
            COM_ESC_POWER_CONSERVATION_ARGS powerConservation = EscapeCallLegacy.FeatureSettingsQuery(_currentPowerSrc, _currentPlan);
            GetPowerConservationData(ref powerConservation);
            return powerConservation;
        }

        /// <summary>
        /// Writes the enabled features of the selected plan and source back with one feature set
        /// to enable.
        /// </summary>
        private NTStatus SetPowerFeatureSettings(PowerFeatures features, bool enable, PowerFeatureTypes feature)
        {
            NTStatus status;
            try
            {
                COM_ESC_POWER_CONSERVATION_ARGS powerConservation = GetFeatureSettingsPowerCons();
                // Only the Enabled word changes; the Supported word and the DPST and DPS
                // parameters go back to the driver as they were read.
                powerConservation.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(features, enable, feature);
                // Switching OpType to SET turns the structure just read into a write of the same
                // settings.
                powerConservation.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                status = SetPowerConservationData(ref powerConservation);
            }
            catch (Exception e)
            {
                // Any exception while reading or writing is reported as Unsuccessful rather than
                // thrown.
                status = NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetPowerFeatureSettings " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// Turns LACE on or off in the balanced plan's settings for one power source.
        /// </summary>
        private NTStatus SetLace(bool enable, PWR_SRC_FLAG powerSource)
        {
            // The plan is always BETTER_POWER_SAVINGS, whatever plan is currently selected.
            COM_ESC_POWER_CONSERVATION_ARGS powerConservation = EscapeCallLegacy.FeatureSettingsQuery((powerSource == PWR_SRC_FLAG.PWR_DC) ? PWRCONS_PWR_SRC.PWRCONS_PWR_DC : PWRCONS_PWR_SRC.PWRCONS_PWR_AC, PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS);
            NTStatus status = GetPowerConservationData(ref powerConservation);
            // A failed read returns at once, so nothing is written from unread settings.
            if (status != NTStatus.Success)
            {
                return status;
            }
            // The other enabled bits are taken from the read, so turning LACE on or off leaves
            // them as the driver reported.
            PowerFeatures features = ParsePowerFeatures((int)powerConservation.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
            powerConservation.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(features, enable, PowerFeatureTypes.LACE);
            powerConservation.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
            return SetPowerConservationData(ref powerConservation);
        }
    }
}
