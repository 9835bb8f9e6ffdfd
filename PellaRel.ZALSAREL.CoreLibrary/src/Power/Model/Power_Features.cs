namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// Power features of one plan and source as the driver reports them: one flag per feature,
    /// the EPSM and adaptive brightness flags, the DPST aggressiveness level and level count, and the DPS parameters.
    /// </summary>
    public class Power_Features
    {
        public bool Reserved { get; set; }
        public bool DPST { get; set; }
        public bool LACE { get; set; }
        public bool CXSR { get; set; }
        public bool FBC { get; set; }
        public bool GSV { get; set; }
        public bool DPS { get; set; }
        public bool RS { get; set; }
        public bool PSR { get; set; }
        public bool IPS { get; set; }
        public bool SS { get; set; }
        public bool DFPS { get; set; }
        public bool ADT { get; set; }
        public bool PVQC { get; set; }
        public bool DCC { get; set; }
        public bool SLPM { get; set; }
        public bool EPSM { get; set; }
        public bool AdaptiveBrightness { get; set; }
        public int DPSTLevel { get; set; }
        public int NumDPSTLevels { get; set; }
        public PWRDPSPARAMS DPSPARAMS { get; set; }
    }
}
