namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// Power plans, numbered as the graphics power plan index of the power scheme stores them.
    /// </summary>
    public enum PowerPlanTypes
    {
        MaximumBatteryLife = 0,
        Balanced = 1,
        MaximumPerformance = 2
    }
}
