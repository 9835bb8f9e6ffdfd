/*
 * Declares the driver escape operations one adapter supports, grouped by feature: detection,
 * display color, display information and modes, adaptive sync and frame rate, collage, 3D and
 * power. Most calls report an NTStatus and pass results back through ref parameters, which the
 * implementation fills or replaces. A few return a bool, a string, a feature object or a
 * DispModeError instead. Display-scoped calls take a display identifier, while the adapter comes
 * from AdapterID, except where a LUID is passed explicitly.
 */
using System;
using System.Collections.Generic;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Collage;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using NTStatus = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver
{
    /// <summary>
    /// The driver escape calls of one adapter, implemented once for each driver generation
    /// (EscapeCallLegacy, EscapeCallYangra); EscapeCall.GetEscapeInterface picks the one whose
    /// DetectHardware succeeds.
    /// </summary>
    public interface IEscapeInterface
    {
        /// <summary>
        /// Both accessors belong to the contract, so every implementation must let callers replace
        /// the adapter identifier after construction.
        /// </summary>
        LUID AdapterID { get; set; }

        NTStatus DetectHardware();
        /// <summary>
        /// The display count comes back through numDevice. Because the parameter is ref, its
        /// incoming value also reaches the implementation.
        /// </summary>
        NTStatus DetectDisplays(ref uint numDevice);
        NTStatus GetSystemInformation(ref GCPSystemInformation gcpSystemInfo);
        NTStatus NotifyRotationChangeToDriver();

        // Display color
        DisplayColorFeatures GetDisplayColorsFeatures(int displayID);
        NTStatus SetBrightnessContrast(DisplayColorData dispColorData);
        NTStatus SetHueSaturation(DisplayColorData dispColorData);
        /// <summary>
        /// Returns nothing, so this call gives the caller no way to see whether the driver accepted
        /// the change.
        /// </summary>
        void SetHueSaturationWG(DisplayColorData colorData);
        /// <summary>
        /// Returns the current state as a bool, with no separate status to tell a failed query from
        /// a disabled setting.
        /// </summary>
        bool GetYCbCr(int displayID);
        NTStatus SetYCbCr(DisplayColorData dispColorData);
        bool GetColorAccuracyValue(int displayID);
        NTStatus SetColorAccuracyValue(DisplayColorData dispColorData);
        /// <summary>
        /// Takes a uint display identifier, unlike the int identifiers of the other color calls;
        /// the payload is filled through ref.
        /// </summary>
        NTStatus GetOverrideOutputFormat(uint displayID, ref OverrideOutputFormatPayload overrideOutputFormat);
        NTStatus SetOverrideOutputFormat(uint displayID, OverrideOutputFormatPayload overrideOutputFormat);

        // Display information and modes
        NTStatus GetEDID(int displayID, uint blockNum, ref byte[] edid);
        DCVideoOutputTechnology GetConnectorInfo(int displayID);
        NTStatus GetHDMIConectorInfo(int displayID, ref ConnectorFeatures connector);
        NTStatus SetHDMIConectorInfo(int displayID, ConnectorFeatures connector);
        string GetDisplayHDCPInfo(UInt32 DisplayId);
        string GetDisplayHDMIInfo(UInt32 DisplayId);
        /// <summary>
        /// The result is nullable, so "no timing" can be answered without a status code.
        /// </summary>
        DCVideoSignalInfo? GetDisplayTiming(int displayID, int width, int height, int refreshRate, bool bInterlaced);
        NTStatus QueryModeTable(ref DriverModeTable driverModeTable, List<PinnedDisplay> pinnedDisplays);
        /// <summary>
        /// Returns a count and may replace the customModes array through ref, so the array should
        /// be read after the call rather than through a reference kept from before it.
        /// </summary>
        uint GetCustomModes(int displayID, ref EscapeCustomMode[] customModes);
        /// <summary>
        /// Custom mode edits report a DispModeError instead of an NTStatus.
        /// </summary>
        DispModeError AddCustomResolution(EscapeCustomMode escapeCustomMode);
        DispModeError RemoveDriverCustomResolution(int displayID, ushort width, ushort height);
        CustomScaling GetCustomScaling(int displayID);
        NTStatus SetCustomScaling(CustomScaling scaling, ScalingOps scalingOps);
        NTStatus GetPixelScaling(ref PixelScalingData pixelScalingData);
        /// <summary>
        /// Besides the status, a second result comes back through bModeSetRequired.
        /// </summary>
        NTStatus SetPixelScaling(PixelScalingData pixelScalingData, ref bool bModeSetRequired);
        NTStatus GetDisplaySharpness(ref DisplaySharpnessPayload payload);
        /// <summary>
        /// The setter also takes its payload by ref, so the implementation can write results back
        /// into it.
        /// </summary>
        NTStatus SetDisplaySharpness(ref DisplaySharpnessPayload payload);

        // Adaptive sync and capped frame rate
        NTStatus GetAdaptiveSyncInfo(int displayID, LUID luid, ref AdaptiveSync vrrInfo);
        NTStatus SetAdaptiveSync(int displayID, bool bEnable);
        NTStatus SetAdaptiveSyncLowFPS(int displayID, bool bEnable);
        NTStatus SetAdaptiveSyncHighFPS(int displayID, bool bEnable);
        NTStatus GetCFPS(ref CFPSPayload cfpsPayload);
        NTStatus SetCFPS(CFPSPayload cfpsPayload);
        NTStatus GetASyncCompute(ref ASyncComputePayload asyncComputePayload);
        NTStatus SetASyncCompute(ASyncComputePayload asyncComputePayload);

        // Collage
        bool IsCollageSupported(List<uint> targetList = null);
        NTStatus GetCollageTopology(ref CollageTopology topology);
        NTStatus GetCollageStatus(ref bool bEnable, ref bool bVerticalCollage);
        NTStatus GetCollageType(ref bool isVertical);
        NTStatus EnableCollage(CollageTopology topology);
        NTStatus DisableCollage(CollageTopology topology);
        NTStatus GetBezelStatus(CollageTopology topology, ref BezelStatus bezelStatus);
        /// <summary>
        /// Both generation-specific bezel calls are part of the contract, so every implementation
        /// carries both signatures.
        /// </summary>
        NTStatus SetBezelLegacy(CollageTopology topology, CollageModePayload collagePayload);
        NTStatus SetBezelYangra(CollageBezelYangraPayload bezelInfo);

        // 3D
        bool GetD3DGlobalSettings(ref D3DGlobalSettings d3DGlobalSettings);
        bool SetD3DGlobalSettings(D3DGlobalSettings d3DGlobalSettings);
        bool ProcessMismatch();

        // Power
        bool GetConnectedStandbyStatus();
        /// <summary>
        /// outputData comes back by ref as a KPE_DATA, whose PBuffer field holds an address rather
        /// than managed data.
        /// </summary>
        NTStatus ProcessGetKMDDTPFCall(PellaRel.ZALSAREL.CoreLibrary.Power.SDK.Model.SDKInputGetDPTFParams inputData, ref PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.KPE_DATA outputData);
        PowerPlanTypes GetActivePlan(PowerCharge chargeType);
        NTStatus SetActivePowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType);
        /// <summary>
        /// Keys pair a charge state with a power plan, so one answer can cover several plans for
        /// the given charge type.
        /// </summary>
        Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetSupportedFeatures(PowerCharge chargeType);
        Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetEnabledFeatures(PowerCharge chargeType);
        /// <summary>
        /// These four setters each target one plan and charge state, unlike SetEBLG and the DRRS
        /// calls below, which take neither.
        /// </summary>
        NTStatus SetDPST(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType);
        NTStatus SetDPSTLevel(int level, PowerPlanTypes powerPlan, PowerCharge chargeType);
        NTStatus SetEPSM(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType);
        NTStatus SetPanelSelfRefresh(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType);
        NTStatus SetEBLG(bool enable);
        NTStatus SetDRRS(bool value);
        NTStatus SetDRRSLevel(uint value);
        /// <summary>
        /// LACE support, state and setter; of the three, only the setter reports an NTStatus.
        /// </summary>
        bool IsLaceSupported();
        bool GetLace();
        NTStatus SetLace(bool enable);
    }
}
