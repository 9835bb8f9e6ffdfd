/*
 * Exposes static entry points that turn a JSON-encoded adapter LUID, and sometimes a
 * PowerPlanPayload, into calls on the display driver's escape interface, then report the outcome
 * as a PowerResultPayload or its JSON. Most setters parse the adapter ID, get an IEscapeInterface
 * from a new EscapeCall, make one feature call, and report Success only when no exception was
 * caught and the returned NTStatus is Success. GetAllInitializationFeatures gathers the AC and DC
 * feature maps through GetSupportedFeatures and GetEnabledFeatures, which override each plan's
 * adaptive-brightness flag. It then flattens the tuple keys to strings before serializing. No
 * state is kept between calls.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Power
{
    public class CorePowerManager
    {
        /// <summary>
        /// Init the power manager
        /// </summary>
        public static void InitPowerManager()
        {
        }
        /// <summary>
        /// Only writes a debug log entry; it makes no driver call and changes nothing.
        /// </summary>
        public static async void NotifyPowerSettingsChange()
        {
            LoggingServices.Instance.WriteLine<CorePowerManager>("Power Change - Status Change", LogLevel.Debug);
        }

        /// <summary>
        /// Reads the plan type and charge from the PowerPlanPayload JSON, then returns the typed
        /// overload's result as JSON. A malformed payload throws here, outside any catch.
        /// </summary>
        public static String SetPanelSelfRefresh(bool enable, string strPayload, string adapterID)
        {
            var payload = JsonConvert.DeserializeObject<PowerPlanPayload>(strPayload);
            return JsonConvert.SerializeObject(SetPanelSelfRefresh(enable, payload.PowerPlanTypes, payload.PowerCharge, adapterID));
        }

        /// <summary>
        /// Success ends false when the escape call throws, which forces the status to
        /// NotImplemented, or when it returns any status other than Success.
        /// </summary>
        public static PowerResultPayload SetPanelSelfRefresh(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType, string adapterID)
        {
            NTStatus ReCsr = NTStatus.Success;
            PowerResultPayload powerResultPayload = new PowerResultPayload();
           
            // This parse runs before the try, so an adapterID that is not valid LUID JSON throws
            // to the caller instead of producing a failed payload.
            LUID luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);

            powerResultPayload.Success = true;

            try
            {
               ReCsr =  new EscapeCall().GetEscapeInterface(luidAdapterID).SetPanelSelfRefresh(enable,  powerPlan,  chargeType);
            }
            catch (Exception )
            {
                ReCsr = NTStatus.NotImplemented;
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetPanelSelfRefresh", LogLevel.Debug);
            }

            if(ReCsr!= NTStatus.Success)
                powerResultPayload.Success = false;

            return powerResultPayload;
        }

        /// <summary>
        /// Toggles LACE through the escape interface, then stores the setting as DWORD 1 or 0 under
        /// the MISC key through RegistryService.WriteHKLM. The registry write runs whatever status
        /// the escape call returned, so the stored value follows the request rather than the driver
        /// result. A throw from either step yields Success false and an Error log entry.
        /// </summary>
        public static String SetLace(bool enable, string adapterID)
        {
            // It starts as NotImplemented so that a throw before the escape call returns still
            // fails the status check below.
            NTStatus reLace = NTStatus.NotImplemented;
            PowerResultPayload powerResultPayload = new PowerResultPayload()
            {
                Success = true
            };
            
            try
            {
                var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
                reLace = new EscapeCall().GetEscapeInterface(luidAdapterID).SetLace(enable);

                RegistryService.WriteHKLM("MISC", "BKPDisplayLACE", enable ? 1 : 0, RegistryValueKind.DWord, true);
            }
            catch (Exception e)
            {
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetLace. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            if (reLace != NTStatus.Success)
                powerResultPayload.Success = false;

            return JsonConvert.SerializeObject(powerResultPayload);
        }

        /// <summary>
        /// Same flow as SetLace without the registry write. A bad adapterID is parsed inside the
        /// try, so it is logged at Error level and reported as Success false rather than thrown.
        /// </summary>
        public static String SetEBLG(bool enable, string adapterID)
        {
            NTStatus reEBLG = NTStatus.Success;
            PowerResultPayload powerResultPayload = new PowerResultPayload();

            powerResultPayload.Success = true;

            try
            {
                var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
                reEBLG = new EscapeCall().GetEscapeInterface(luidAdapterID).SetEBLG(enable);
            }
            catch (Exception e)
            {
                reEBLG = NTStatus.NotImplemented;
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetEBLG. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            if (reEBLG != NTStatus.Success)
                powerResultPayload.Success = false;

            return JsonConvert.SerializeObject(powerResultPayload);
        }

        /// <summary>
        /// Passes the level to the driver unchanged; nothing here checks its range. The catch does
        /// not log. The single Debug log entry on a non-Success status also covers the caught case,
        /// because the catch forces the status to NotImplemented.
        /// </summary>
        public static String SetDRRSLevel(uint value, string adapterID)
        {
            PowerResultPayload powerResultPayload = new PowerResultPayload
            {
                Success = true
            };
            NTStatus reDRRS = NTStatus.Success;
            try
            {
                var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
                reDRRS = new EscapeCall().GetEscapeInterface(luidAdapterID).SetDRRSLevel(value);
            }
            catch (Exception)
            {
                reDRRS = NTStatus.NotImplemented;
                powerResultPayload.Success = false;
            }

            if (reDRRS != NTStatus.Success)
            {
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetDRRSLevel", LogLevel.Debug);
            }
            return JsonConvert.SerializeObject(powerResultPayload);
        }

        /// <summary>
        /// Both JSON inputs are parsed inside the try, so a bad payload or adapterID gives Success
        /// false rather than an exception. The plan type and charge from the payload go to the
        /// driver together with the on/off flag.
        /// </summary>
        public static String SetDPST( bool enable, string strPayload, string adapterID)
        {
            PowerResultPayload powerResultPayload = new PowerResultPayload
            {
                Success = true
            };
            NTStatus reSetDPST = NTStatus.Success;
            try
            {
                var payload = JsonConvert.DeserializeObject<PowerPlanPayload>(strPayload);
                var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
                reSetDPST = new EscapeCall().GetEscapeInterface(luidAdapterID).SetDPST(enable, payload.PowerPlanTypes, payload.PowerCharge);
            }
            catch (Exception)
            {
                reSetDPST = NTStatus.NotImplemented;
                powerResultPayload.Success = false;
            }

            if (reSetDPST != NTStatus.Success)
            {
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetDPST", LogLevel.Debug);
            }

            return JsonConvert.SerializeObject(powerResultPayload);
        }

        /// <summary>
        /// The status starts as NotImplemented, so a parse or interface failure caught below still
        /// fails the final status check and is logged at Error level.
        /// </summary>
        public static String SetEPSM(bool enable, string strPayload, string adapterID)
        {
            NTStatus reSetEPSM = NTStatus.NotImplemented;
            PowerResultPayload powerResultPayload = new PowerResultPayload()
            {
                Success = true
            };

            try
            {
                var payload = JsonConvert.DeserializeObject<PowerPlanPayload>(strPayload);
                var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
                reSetEPSM = new EscapeCall().GetEscapeInterface(luidAdapterID).SetEPSM(enable, payload.PowerPlanTypes, payload.PowerCharge);
            }
            catch (Exception e)
            {
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetEPSM. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            if (reSetEPSM != NTStatus.Success)
                powerResultPayload.Success = false;

            return JsonConvert.SerializeObject(powerResultPayload);
        }

        public static String SetDPSTLevel(int level, string strPayload, string adapterID)
        {
            NTStatus reSetDPSTLevel = NTStatus.NotImplemented;
            PowerResultPayload powerResultPayload = new PowerResultPayload();
            try
            {
                var payload = JsonConvert.DeserializeObject<PowerPlanPayload>(strPayload);
                var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
                IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(luidAdapterID);

                // Success is set true only once both inputs have parsed and the interface has been
                // obtained. The status check after the try lowers it again if the driver call did
                // not return Success.
                powerResultPayload.Success = true;
                reSetDPSTLevel = escapeInterface.SetDPSTLevel(level, payload.PowerPlanTypes, payload.PowerCharge);
            }
            catch (Exception e)
            {
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetDPSTLevel. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            if (reSetDPSTLevel != NTStatus.Success)
                powerResultPayload.Success = false;
            return JsonConvert.SerializeObject(powerResultPayload);
        }

        /// <summary>
        /// There is no try here, so parse or driver errors propagate to the caller.
        /// GetAllInitializationFeatures relies on its own catch for that.
        /// </summary>
        public static PowerPlanTypes GetActivePlan(PowerCharge chargeType, string adapterID)
        {
            var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
            return new EscapeCall().GetEscapeInterface(luidAdapterID).GetActivePlan(chargeType);
        }

        public static String SetPowerPlan(string strPayload, string adapterID)
        {
            var payload = JsonConvert.DeserializeObject<PowerPlanPayload>(strPayload);
            return JsonConvert.SerializeObject(SetPowerPlan(payload.PowerPlanTypes, payload.PowerCharge, adapterID));
        }

        /// <summary>
        /// Success is computed from the status alone after the try. When the catch runs, the status
        /// is still NotImplemented, so Success ends false there too.
        /// </summary>
        public static PowerResultPayload SetPowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType, string adapterID)
        {
            NTStatus status = NTStatus.NotImplemented;
            PowerResultPayload powerResultPayload = new PowerResultPayload();
            try
            {
                var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
                status = new EscapeCall().GetEscapeInterface(luidAdapterID).SetActivePowerPlan(powerPlan, chargeType);
            }
            catch (Exception e)
            {
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetPowerPlan. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            powerResultPayload.Success = status == NTStatus.Success;
            return powerResultPayload;
        }

        /// <summary>
        /// Changes the system adaptive-brightness setting first. Only if that returns Success does
        /// it reapply the payload's plan for this adapter. Success follows the AdaptiveBrightness
        /// status.
        /// </summary>
        public static String SetAdaptiveBrightness(bool enable, string strPayload, string adapterID)
        {
            var result = new PowerResultPayload();
            try
            {
                var payload = JsonConvert.DeserializeObject<PowerPlanPayload>(strPayload);
                var adaptiveStatus = AdaptiveBrightness.SetAdaptiveBrightness(enable);
                if (adaptiveStatus == NTStatus.Success)
                {
                    SetPowerPlan(payload.PowerPlanTypes, payload.PowerCharge, adapterID);
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                }

            }
            catch (Exception e)
            {
                result.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetAdaptiveBrightness. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// GetEnabledFeatures calls this to fill the AdaptiveBrightness flag of each plan entry it
        /// touches.
        /// </summary>
        public static Boolean GetAdaptiveBrightness()
        {
            return AdaptiveBrightness.GetAdaptiveBrightness();
        }

        /// <summary>
        /// Builds a PowerFeatureSettings snapshot for one adapter and returns it as JSON. It also
        /// logs that JSON, with the raw adapterID, at Info level.
        /// </summary>
        public static String GetAllInitializationFeatures(string adapterID)
        {
            var pfs = new PowerFeatureSettings();
            var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
            pfs._adapterID = luidAdapterID;
            // The adapter ID is parsed and the interface obtained outside the try, so a failure
            // here escapes to the caller.
            IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(luidAdapterID);
            string res;

            try
            {
                pfs._isConnectedStandby = escapeInterface.GetConnectedStandbyStatus();

                // Without connected standby, the AC feature maps and both active plans come from
                // the driver. With it, the AC maps stay empty and both plans are reported as
                // Balanced without asking the driver.
                if (!pfs._isConnectedStandby)
                {
                    pfs.supportedACFeatures = ConvertTupleToString(GetSupportedFeatures(PowerCharge.AC, adapterID));
                    pfs.enabledACFeatures = ConvertTupleToString(GetEnabledFeatures(PowerCharge.AC, adapterID));
                    pfs.acActivePlan = GetActivePlan(PowerCharge.AC, adapterID);
                    pfs.dcActivePlan = GetActivePlan(PowerCharge.DC, adapterID);
                }
                else
                {
                    pfs.supportedACFeatures = new Dictionary<string, Power_Features>();
                    pfs.enabledACFeatures = new Dictionary<string, Power_Features>();
                    pfs.acActivePlan = PowerPlanTypes.Balanced;
                    pfs.dcActivePlan = PowerPlanTypes.Balanced;
                }

                // The DC maps are queried in both modes.
                pfs.supportedDCFeatures = ConvertTupleToString(GetSupportedFeatures(PowerCharge.DC, adapterID));
                pfs.enabledDCFeatures = ConvertTupleToString(GetEnabledFeatures(PowerCharge.DC, adapterID));
            }
            catch (Exception e)
            {
                // A failure part-way leaves the earlier fields set and the later ones at their
                // defaults. The partly filled object is still serialized and returned below.
                LoggingServices.Instance.WriteLine<CorePowerManager>("GetAllInitializationFeatures. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            res = JsonConvert.SerializeObject(pfs);
            LoggingServices.Instance.WriteLine<CorePowerManager>("GetAllInitializationFeatures. Queried properties for adapterID: " + adapterID + ". Properties list: " + res, LogLevel.Info);
            return res;
        }

    /// <summary>
    /// Returns the driver's supported-feature map for one charge type, with AdaptiveBrightness
    /// forced to false on the entries it touches. Without connected standby those are
    /// MaximumBatteryLife, MaximumPerformance and Balanced; with it, only Balanced. The indexer
    /// throws KeyNotFoundException if the map lacks a touched plan, and nothing here catches it.
    /// </summary>
    public static Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetSupportedFeatures(PowerCharge chargeType, string adapterID)
        {
        LUID luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
        IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(luidAdapterID);
        Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> pfDict = escapeInterface.GetSupportedFeatures(chargeType);

        
            PowerPlanTypes powerPlanType = PowerPlanTypes.MaximumBatteryLife;
            Power_Features pfMaxBattery;
        Power_Features pfBalanced;
        Tuple<PowerCharge, PowerPlanTypes> key;
        if (!escapeInterface.GetConnectedStandbyStatus())
        {
            // Tuple keys compare by value, so a newly built (chargeType, plan) tuple finds the
            // driver's entry.
            Tuple<PowerCharge, PowerPlanTypes> keyMBLife = new Tuple<PowerCharge, PowerPlanTypes>(chargeType, powerPlanType);
            pfMaxBattery = pfDict[keyMBLife];
            pfMaxBattery.AdaptiveBrightness = false;
            // Storing the value back under the same key makes the change stick even if reading the
            // entry produced a copy.
            pfDict[keyMBLife] = pfMaxBattery;

            powerPlanType = PowerPlanTypes.MaximumPerformance;
            Tuple<PowerCharge, PowerPlanTypes> keyMPerf = new Tuple<PowerCharge, PowerPlanTypes>(chargeType, powerPlanType);
            pfBalanced = pfDict[keyMPerf];
            pfBalanced.AdaptiveBrightness = false;
            pfDict[keyMPerf] = pfBalanced;
        }
        powerPlanType = PowerPlanTypes.Balanced;
        key = new Tuple<PowerCharge, PowerPlanTypes>(chargeType, powerPlanType);
        pfBalanced = pfDict[key];
        pfBalanced.AdaptiveBrightness = false;
        pfDict[key] = pfBalanced;

        return pfDict;
    }

        /// <summary>
        /// Turns DRRS on or off, and when turning it on also applies the level. Success reflects
        /// the last call made. With value true, the SetDRRS status is overwritten by the
        /// SetDRRSLevel status. With value false, only SetDRRS runs and level is ignored.
        /// </summary>
        public static String SetDRRS(bool value, UInt32 level, String adapterID)
        {
            PowerResultPayload powerResultPayload = new PowerResultPayload();
            try
            {
                var luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
                var escapeInterface = new EscapeCall().GetEscapeInterface(luidAdapterID);

                NTStatus status = escapeInterface.SetDRRS(value);
                if (value)
                {
                    status = escapeInterface.SetDRRSLevel(level);
                }
                powerResultPayload.Success = status == NTStatus.Success;
            }
            catch (Exception e)
            {
                powerResultPayload.Success = false;
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetDRRS. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return JsonConvert.SerializeObject(powerResultPayload);
        }

    /// <summary>
    /// Mirrors GetSupportedFeatures over the enabled-feature map, touching the same plan entries
    /// under the same connected-standby rule. Each touched entry gets the current system
    /// adaptive-brightness state instead of false, read once per entry. A missing plan key throws
    /// KeyNotFoundException to the caller.
    /// </summary>
    public static Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetEnabledFeatures(PowerCharge chargeType, string adapterID)
    {
        LUID luidAdapterID = JsonConvert.DeserializeObject<LUID>(adapterID);
        IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(luidAdapterID);
        Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> pfDict = escapeInterface.GetEnabledFeatures(chargeType);

        if (!escapeInterface.GetConnectedStandbyStatus())
        {
            PowerPlanTypes powerPlanType = PowerPlanTypes.MaximumBatteryLife;
            Tuple<PowerCharge, PowerPlanTypes> key = new Tuple<PowerCharge, PowerPlanTypes>(chargeType, powerPlanType);
            Power_Features pfMaxBattery = pfDict[key];
            pfMaxBattery.AdaptiveBrightness = GetAdaptiveBrightness();
            pfDict[key] = pfMaxBattery;

            powerPlanType = PowerPlanTypes.MaximumPerformance;
            key = new Tuple<PowerCharge, PowerPlanTypes>(chargeType, powerPlanType);
            Power_Features pfBalanced = pfDict[key];
            pfBalanced.AdaptiveBrightness = GetAdaptiveBrightness();
            pfDict[key] = pfBalanced;
        }
        PowerPlanTypes powerPlanType1 = PowerPlanTypes.Balanced;
        var key1 = new Tuple<PowerCharge, PowerPlanTypes>(chargeType, powerPlanType1);
        Power_Features pfBalanced1 = pfDict[key1];
        pfBalanced1.AdaptiveBrightness = GetAdaptiveBrightness();
        pfDict[key1] = pfBalanced1;

        return pfDict;
    }

        /// <summary>
        /// Flattens the tuple keys into strings so the map serializes as a JSON object.
        /// Tuple.ToString yields "(Item1, Item2)" with enum names, so the key (AC, Balanced)
        /// becomes "(AC, Balanced)". If two keys produce the same text, the later value wins.
        /// </summary>
        private static Dictionary<string, Power_Features> ConvertTupleToString(Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> pair)
        {
            Dictionary<string, Power_Features> resultPair = new Dictionary<string, Power_Features>();
            foreach (KeyValuePair<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _pair in pair)
            {
                resultPair[_pair.Key.ToString()] = _pair.Value;
            }
            return resultPair;

        }
    }
}
