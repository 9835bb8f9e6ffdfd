using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// The global graphics settings of one adapter; when sent to be set, ChangedSetting names the
    /// one setting to apply.
    /// </summary>
    public class GlobalSettingsPayload
    {
        public LUID AdapterID { get; set; }
        public ApplyDriverSettings ChangedSetting { get; set; }
        public PixelScalingData PixelScaling { get; set; }
        public CFPSPayload CFPS_Payload { get; set; }
        public ASyncComputePayload AsyncCompute { get; set; }
        public bool AdaptiveSyncSupported { get; set; }
        public bool AdaptiveSync { get; set; }
        public bool AdaptiveSyncHighFPS { get; set; }
        public bool AdaptiveSyncLowFPS { get; set; }
    }

    /// <summary>
    /// Whether a global setting was taken.
    /// </summary>
    public class GlobalSettingReturnPayload
    {
        public bool Status { get; set; }
    }
}
