namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.Model
{
    /// <summary>
    /// This enum determine the system level information
    /// </summary>
    public enum SystemInfoType
    {
        /// <summary>
        /// The only system-level information type currently defined.
        /// </summary>
        CoreFamily
    }
}
