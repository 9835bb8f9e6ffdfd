namespace PellaRel.ZALSAREL.CoreLibrary.Power.Svc.Model
{
    /// <summary>
    /// Input model for the power service.
    /// </summary>
    public class PowerSvcInputData
    {
        /// <summary>
        /// Absolute path of the database file
        /// </summary>
        public string DBPath { get; set; }
    }
}
