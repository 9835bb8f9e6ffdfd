namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// Power source: mains (AC) or battery (DC).
    /// </summary>
    public enum PowerCharge
    {
        AC = 0,
        DC = 1
    }
}
