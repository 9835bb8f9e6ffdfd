namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// The power plan and power source a power setting applies to.
    /// </summary>
    public class PowerPlanPayload
    {
        public PowerPlanTypes PowerPlanTypes { get; set; }
        public PowerCharge PowerCharge { get; set; }
    }
}
