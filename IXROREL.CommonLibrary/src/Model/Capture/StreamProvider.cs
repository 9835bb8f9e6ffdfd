namespace IXROREL.CommonLibrary.Model.Capture
{
    /// <summary>
    /// Enum to define the type of Stream Provider
    /// </summary>
    public enum StreamProvider
    {
        /// <summary>
        /// Implicitly numbered 0 and 1.
        /// </summary>
        Twitch,
        Other
    };
}
