using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// Display power saving (refresh rate switching) parameters; DpsRefreshRates holds the
    /// driver's ten rate slots, of which the first NumOfRefreshRates are in use.
    /// </summary>
    public class PWRDPSPARAMS
    {
        public uint NumOfRefreshRates { get; set; }
        public uint BaseLowRefreshRate { get; set; }
        public List<uint> DpsRefreshRates { get; set; }
        public uint IsMFD { get; set; }
        public uint IsSupportForStaticDRRS { get; set; }
        public uint LastUserSelectedModeSetRR { get; set; }
        public uint DpsParamsReturnCode { get; set; }
    }
}
