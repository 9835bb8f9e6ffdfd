using System.Collections.Generic;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// Power state of one adapter: connected standby, the supported and enabled features of each
    /// plan on AC and DC (keyed "(charge, plan)"), and the active plan on each source.
    /// </summary>
    public class PowerFeatureSettings
    {
        public LUID _adapterID;
        public bool _isConnectedStandby;
        public Dictionary<string, Power_Features> supportedACFeatures;
        public Dictionary<string, Power_Features> enabledACFeatures;
        public Dictionary<string, Power_Features> supportedDCFeatures;
        public Dictionary<string, Power_Features> enabledDCFeatures;
        public PowerPlanTypes acActivePlan;
        public PowerPlanTypes dcActivePlan;
    }
}
