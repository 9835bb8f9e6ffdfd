using System;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    /// <summary>
    /// The power conservation escape: read and write the driver's power feature settings.
    /// </summary>
    public partial class EscapeCallLegacy
    {
        /// <summary>
        /// Sends the power conservation escape; the driver's answer overwrites powerConsData.
        /// </summary>
        private NTStatus GetPowerConservationData(ref COM_ESC_POWER_CONSERVATION_ARGS powerConsData)
        {
            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_POWER_CONSERVATION);
            NTStatus status = DriverInterface<COM_ESC_POWER_CONSERVATION_ARGS>.InvokeDriverEscape(AdapterID, header, ref powerConsData, false);
            if (status != NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetPowerConservationData. Driver Escape Failed.", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Sends powerConsData (OpType SET) with the power conservation escape.
        /// </summary>
        private NTStatus SetPowerConservationData(ref COM_ESC_POWER_CONSERVATION_ARGS powerConsData)
        {
            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_POWER_CONSERVATION);
            NTStatus status = DriverInterface<COM_ESC_POWER_CONSERVATION_ARGS>.InvokeDriverEscape(AdapterID, header, ref powerConsData, false);
            if (status != NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetPowerConservationData. Driver Escape Failed.", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// The driver's feature settings for the plan and power source SetPowerPlan selected.
        /// </summary>
        private COM_ESC_POWER_CONSERVATION_ARGS GetFeatureSettingsPowerCons()
        {
            COM_ESC_POWER_CONSERVATION_ARGS powerConservation = FeatureSettingsQuery(_currentPowerSrc, _currentPlan);
            GetPowerConservationData(ref powerConservation);
            return powerConservation;
        }

        /// <summary>
        /// The power conservation escape's request for the feature settings of one plan and power
        /// source; the Yangra escapes send the same request.
        /// </summary>
        internal static COM_ESC_POWER_CONSERVATION_ARGS FeatureSettingsQuery(PWRCONS_PWR_SRC powerSrc, PWRCONS_USER_POWER_PLAN plan)
        {
            COM_ESC_POWER_CONSERVATION_ARGS powerConservation = new COM_ESC_POWER_CONSERVATION_ARGS
            {
                OldVersion = 0x00,
                OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                Operation = PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                PwrSrcType = (powerSrc == PWRCONS_PWR_SRC.PWRCONS_PWR_DC) ? PWR_SRC_FLAG.PWR_DC : PWR_SRC_FLAG.PWR_AC,
            };
            powerConservation.OpParameters.FeatureSettingsParam.PwrSrcType = powerSrc;
            powerConservation.OpParameters.FeatureSettingsParam.PowerPlan = plan;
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
                powerConservation.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(features, enable, feature);
                powerConservation.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                status = SetPowerConservationData(ref powerConservation);
            }
            catch (Exception e)
            {
                status = NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetPowerFeatureSettings " + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// True when the driver lists LACE among the supported features of the selected plan and
        /// source.
        /// </summary>
        private bool LACESupported()
        {
            COM_ESC_POWER_CONSERVATION_ARGS powerConservation = GetFeatureSettingsPowerCons();
            return ParsePowerFeatures((int)powerConservation.OpParameters.FeatureSettingsParam.Policy.Supported.PowerFeatures).LACE;
        }
    }
}
