namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// Outcome of a power setting change.
    /// </summary>
    public class PowerResultPayload
    {
        public bool Success { get; set; }
    }
}
