namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// Graphics adapter types
    /// </summary>
    public enum AdapterType
    {
        Integrated,
        IntelDiscrete,
        ThirdParty,
        /// <summary>
        /// Count sentinel, equal to the number of real types (3).
        /// </summary>
        MAX,
    }
}
