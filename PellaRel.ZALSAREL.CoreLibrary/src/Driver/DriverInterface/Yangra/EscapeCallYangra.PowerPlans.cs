/*
 * Implements power-plan and display power-saving features through driver escape calls and the
 * Windows power scheme. The per-feature setters call SetPowerPlan first, which records the chosen
 * plan and power source in fields and reloads the shared supportedFeatures from the driver's
 * enabled bitmask. Each setter then changes one bit or parameter and sends the settings back with
 * a SET operation. GetEnabledFeatures fills the shared _enabledFeatures dictionary per plan.
 * SetActivePowerPlan and GetActivePlan store the plan as an index in the active scheme's graphics
 * subgroup. ProcessDPTFKMDEvent marshals a request and a reply structure into unmanaged buffers
 * for a power escape.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
using PowerConservation = PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    public partial class EscapeCallYangra : IEscapeInterface
    {
        /// <summary>
        /// Returns the _enabledFeatures field itself, cleared and refilled on every call, so a
        /// dictionary obtained from an earlier call changes too. Each key pairs the charge type
        /// with a plan. If an exception is thrown, it is only logged, and the dictionary may be
        /// empty or partly filled. Example: DC on a system without S0ix yields three entries: (DC,
        /// MaximumBatteryLife), (DC, Balanced) and (DC, MaximumPerformance).
        /// </summary>
        public Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetEnabledFeatures(PowerCharge chargeType)
        {
            _enabledFeatures.Clear();
            try
            {
                // S0ix-capable (connected standby) systems get only the Balanced entry, while
                // other systems get all three plans.
                if (!GetConnectedStandbyStatus())
                {
                    // The plan mapping is the same one SetPowerPlan uses: best power savings for
                    // maximum battery life, better for balanced, and disabled power savings for
                    // maximum performance.
                    var maxBatteryLifePlan = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS, true);
                    var balancedPlan = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, true);
                    var maxPerformancePlan = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS, true);
                    _enabledFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.MaximumBatteryLife)] = maxBatteryLifePlan;
                    _enabledFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.Balanced)] = balancedPlan;
                    _enabledFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.MaximumPerformance)] = maxPerformancePlan;
                }
                else
                {
                    var balancedPlan = GetFeaturesFromDriver(chargeType, PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS, true);
                    _enabledFeatures[new Tuple<PowerCharge, PowerPlanTypes>(chargeType, PowerPlanTypes.Balanced)] = balancedPlan;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetEnabledFeatures." + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return _enabledFeatures;
        }

        /// <summary>
        /// Sends a system-info escape with major code 106 and minor code 1. The escape's return
        /// status is not examined, so only the IsS0ixCapable field decides the result.
        /// </summary>
        public bool GetConnectedStandbyStatus()
        {
            var escapeHeader = _escapeHeader;
            escapeHeader.ulMajorEscapeCode = 106;
            escapeHeader.uiMinorEscapeCode = 1;

            var ascesData = new MISC_ESC_GET_SYSTEM_INFO_ARGS();
            DriverInterface<MISC_ESC_GET_SYSTEM_INFO_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref ascesData);
            // Only the exact value 1 counts as capable; any other value gives false.
            if (ascesData.IsS0ixCapable == 1)
                return true;
            return false;
        }

        /// <summary>
        /// SetPowerPlan runs before the try block, then the current feature settings are read,
        /// changed and sent back as a SET. If an exception is logged, the status stays
        /// Unsuccessful.
        /// </summary>
        public NTStatus SetDPSTLevel(int level, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            SetPowerPlan(powerPlan, chargeType);
            NTStatus status = NTStatus.Unsuccessful;
            try
            {
                var ascesData = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS();
                ascesData = GetFeatureSettingsPowerCons();
                // The supported-features mask is sent as zero. In the default unchecked context
                // the cast keeps non-negative levels as they are, but a negative level wraps, so
                // -1 becomes 4294967295.
                ascesData.OpParameters.FeatureSettingsParam.Policy.Supported.PowerFeatures = 0;
                ascesData.OpParameters.FeatureSettingsParam.DpstParams.UserMaximumAggrLevel = (UInt32)level;
                ascesData.OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                status = SetPowerConservationData(ref ascesData);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetDPSTLevel " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return status;
        }

        public NTStatus SetEPSM(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            NTStatus status = NTStatus.Unsuccessful;
            try
            {
                // Selecting the plan first also reloads supportedFeatures, although this method
                // changes only the EPSM byte.
                SetPowerPlan(powerPlan, chargeType);
                var ascesData = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS();
                ascesData = GetFeatureSettingsPowerCons();
                // The driver field is a byte: 1 means enabled and 0 means disabled.
                ascesData.OpParameters.FeatureSettingsParam.DpstParams.IsEPSMEnabled = (byte)(enable ? 1 : 0);
                ascesData.OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                status = SetPowerConservationData(ref ascesData);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetEPSM " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Returns NotImplemented without reading or changing the argument.
        /// </summary>
        public NTStatus GetPowerData(ref PowerConservation powerConsData)
        {
            return NTStatus.NotImplemented;
        }

        /// <summary>
        /// Returns NotImplemented without reading or changing the argument.
        /// </summary>
        public NTStatus SetPowerData(ref PowerConservation powerConsData)
        {
            return NTStatus.NotImplemented;
        }

        /// <summary>
        /// Sets the PSR flag on the shared supportedFeatures, which SetPowerPlan has just reloaded
        /// from the driver's enabled mask. It then passes that flag set and the requested state to
        /// SetPowerFeatureSettings. If an exception is logged, the status stays NotImplemented.
        /// </summary>
        public NTStatus SetPanelSelfRefresh(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            NTStatus status = NTStatus.NotImplemented;
            try
            {
                SetPowerPlan(powerPlan, chargeType);
                supportedFeatures.PSR = enable;
                status = SetPowerFeatureSettings(supportedFeatures, enable, PowerDataLegacy.PowerFeatureTypes.PSR);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetPanelSelfRefresh " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Does not call SetPowerPlan. Instead it builds its own GET request for DC feature
        /// settings, updates the DFPS bit in the enabled mask and resends the same structure as a
        /// SET. The status of the GET is not checked.
        /// </summary>
        public NTStatus SetEBLG(bool enable)
        {
            NTStatus status = NTStatus.NotImplemented;
            try
            {
                var ascesData = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS
                {
                    OldVersion = 0,
                    Operation = PowerDataLegacy.PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS,
                    OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                    PwrSrcType = PowerDataLegacy.PWR_SRC_FLAG.PWR_DC,
                };
                GetPowerConservationData(ref ascesData);
                // This local variable shadows the supportedFeatures field, so the shared field
                // used by the other setters is left unchanged.
                var supportedFeatures = new PowerDataLegacy.PowerFeatures();
                supportedFeatures = ParsePowerFeatures((int)ascesData.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
                supportedFeatures.DFPS = enable;
                ascesData.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(supportedFeatures, enable, PowerDataLegacy.PowerFeatureTypes.DFPS);
                ascesData.OpType = PowerDataLegacy.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                status = SetPowerConservationData(ref ascesData);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetEBLG " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Follows the same path as SetPanelSelfRefresh but for the DPST bit. If an exception is
        /// logged, the status stays Unsuccessful.
        /// </summary>
        public NTStatus SetDPST(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            NTStatus status = NTStatus.Unsuccessful;
            try
            {
                SetPowerPlan(powerPlan, chargeType);
                supportedFeatures.DPST = enable;
                status = SetPowerFeatureSettings(supportedFeatures, enable, PowerDataLegacy.PowerFeatureTypes.DPST);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetDPST " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Writes the plan index into the active scheme's GUID_POWERPLAN setting under the graphics
        /// subgroup. The AC value index is written when chargeType is AC, otherwise the DC index. A
        /// nonzero Win32 return code gives Unsuccessful.
        /// </summary>
        public NTStatus SetActivePowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            Guid activeScheme = new Guid();
            activeScheme = GetActiveGuid();
            // The mapping is 0 for MaximumBatteryLife, 1 for Balanced and 2 for
            // MaximumPerformance. Any other plan value keeps 1, the same index GetActivePlan
            // decodes as Balanced.
            uint powerPlanIndex = 1;
            if (powerPlan == PowerPlanTypes.MaximumBatteryLife)
                powerPlanIndex = 0;
            else if (powerPlan == PowerPlanTypes.MaximumPerformance)
                powerPlanIndex = 2;
            if ((chargeType == PowerCharge.AC) ? PowerWriteACValueIndex(IntPtr.Zero, ref activeScheme, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, powerPlanIndex) != 0 :
                                                PowerWriteDCValueIndex(IntPtr.Zero, ref activeScheme, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, powerPlanIndex) != 0)
                return NTStatus.Unsuccessful;
            return NTStatus.Success;
        }

        /// <summary>
        /// Maps the plan and the charge type onto the driver's plan and power-source fields. A
        /// value not handled by either switch leaves the matching field as it was. If an exception
        /// is caught, the status becomes NotImplemented.
        /// </summary>
        public NTStatus SetPowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType)
        {
            NTStatus status = NTStatus.Success;
            try
            {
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
                    default: break;
                }

                switch (chargeType)
                {
                    case PowerCharge.DC:
                        _currentPowerSrc = PowerDataLegacy.PWRCONS_PWR_SRC.PWRCONS_PWR_DC;
                        break;
                    case PowerCharge.AC:
                        _currentPowerSrc = PowerDataLegacy.PWRCONS_PWR_SRC.PWRCONS_PWR_AC;
                        break;
                }
            }
            catch (Exception ex)
            {
                status = NTStatus.NotImplemented;
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetPowerPlan " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            // Runs outside the try block, so it runs even after a caught mapping error, and any
            // exception thrown here reaches the caller. The other setters rely on this reload of
            // supportedFeatures from the enabled mask.
            var ascesData = new PowerDataLegacy.COM_ESC_POWER_CONSERVATION_ARGS();
            ascesData = GetFeatureSettingsPowerCons();
            supportedFeatures = ParsePowerFeatures((int)ascesData.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);

            return status;
        }

        /// <summary>
        /// Reads the AC or DC index written by SetActivePowerPlan and decodes it back to a plan.
        /// The read's return code is ignored, so the index variable starts at 0 and is decoded as
        /// whatever it holds after the call.
        /// </summary>
        public PowerPlanTypes GetActivePlan(PowerCharge chargeType)
        {
            Guid activeScheme = new Guid();
            activeScheme = GetActiveGuid();
            uint powerPlanIndex = 0;
            if (chargeType == PowerCharge.AC)
                PowerReadACValueIndex(IntPtr.Zero, ref activeScheme, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, ref powerPlanIndex);
            else
                PowerReadDCValueIndex(IntPtr.Zero, ref activeScheme, ref GUID_SUBGROUP_GFX_SETTINGS, ref GUID_POWERPLAN, ref powerPlanIndex);
            switch (powerPlanIndex)
            {
                case 0:
                    return PowerPlanTypes.MaximumBatteryLife;
                case 1:
                    return PowerPlanTypes.Balanced;
                case 2:
                    return PowerPlanTypes.MaximumPerformance;
                // Indices above 2 fall back to Balanced, the same plan SetActivePowerPlan writes
                // as its default index 1.
                default:
                    return PowerPlanTypes.Balanced;
            }

        }

        /// <summary>
        /// Sends reqData and retData to the driver through a PC escape with the IGCC register-event
        /// operation and escape code 16. On success, retData is replaced with the driver's output.
        /// On failure, retData keeps the caller's values.
        /// </summary>
        public NTStatus ProcessDPTFKMDEvent(ref PC_ESCAPE_ZALSAREL_DATA reqData, ref PC_ESCAPE_ZALSAREL_DATA retData)
        {
            NTStatus status = NTStatus.NotSupported;
            try
            {
                // The value returned here is discarded, and the header for this call is built
                // below instead.
                GetPowerHeaderEvent(PC_ESCAPE_OPERATION.PC_ESCAPE_IGCC_REGISTER_EVENT);
                GFX_ESCAPE_HEADER_VER_2 header = new GFX_ESCAPE_HEADER_VER_2();
                PC_ESCAPE_INFO pc_info = new PC_ESCAPE_INFO();
                pc_info.EscapeOperation = PC_ESCAPE_OPERATION.PC_ESCAPE_IGCC_REGISTER_EVENT;
                // Both the input and output buffers are unmanaged HGlobal blocks sized from
                // PC_ESCAPE_ZALSAREL_DATA. Their addresses and sizes travel to the driver inside
                // pc_info.
                int sizeInData = Marshal.SizeOf(typeof(PC_ESCAPE_ZALSAREL_DATA));
                Byte[] bufferIn = new Byte[sizeInData];
                Byte[] bufferPtrIn = DriverInterface<PC_ESCAPE_ZALSAREL_DATA>.GetByteArray(reqData);
                IntPtr pInBuffer = Marshal.AllocHGlobal(sizeInData);
                Array.Copy(bufferPtrIn, bufferIn, sizeInData);
                Marshal.Copy(bufferIn, 0, pInBuffer, sizeInData);
                int sizeOutData = Marshal.SizeOf(typeof(PC_ESCAPE_ZALSAREL_DATA));
                byte[] bufferOut = new byte[sizeOutData];
                // Both buffers are sized from PC_ESCAPE_ZALSAREL_DATA. The output buffer is
                // preloaded with retData, so the driver receives the caller's values in it.
                Array.Copy(DriverInterface<PC_ESCAPE_ZALSAREL_DATA>.GetByteArray(retData), bufferOut, sizeOutData);
                IntPtr pOutBuffer = Marshal.AllocHGlobal(sizeOutData);
                Marshal.Copy(bufferOut, 0, pOutBuffer, sizeOutData);
                pc_info.pDataIn = (ulong)pInBuffer;
                pc_info.pDataOut = (ulong)pOutBuffer;
                pc_info.DataInSize = (uint)sizeInData;
                pc_info.DataOutSize = (uint)sizeOutData;

                int sizePcInfo = Marshal.SizeOf(typeof(PC_ESCAPE_INFO));
                header.EscapeCode = 16;
                // Size counts the bytes of PC_ESCAPE_INFO that follow the header. Example: with a
                // 64-byte PC_ESCAPE_INFO and a 24-byte header, Size is 40.
                header.Size = (uint)(sizePcInfo - Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER_VER_2)));
                var pTmpData = Marshal.AllocHGlobal(sizePcInfo + (int)header.Size);
                // pc_info is marshalled before its header is set, which works because the checksum
                // covers only the bytes after the header.
                Marshal.StructureToPtr(pc_info, pTmpData, false);
                header.CheckSum = SumOfBufferData(IntPtr.Add(pTmpData, Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER_VER_2))), header.Size);
                pc_info.Header = header;


                status = DriverInterface<PC_ESCAPE_INFO>.InvokeDriverEscapePower(AdapterID, ref pc_info);
                if (status != NTStatus.Success)
                {
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetPowerConservationData. Driver Escape Failed.", LogLevel.Error);
                }
                else
                {
                    // The driver's reply is copied from unmanaged memory and converted back into
                    // the structure.
                    Marshal.Copy(pOutBuffer, bufferOut, 0, sizeOutData);
                    retData = DriverInterface<PC_ESCAPE_ZALSAREL_DATA>.GetStructure(bufferOut);
                }
                // These frees follow the escape on both the success and the failure status paths.
                Marshal.FreeHGlobal(pInBuffer);
                Marshal.FreeHGlobal(pOutBuffer);
                Marshal.FreeHGlobal(pTmpData);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetKMDDTPFCall " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return status;
        }
    }
}
