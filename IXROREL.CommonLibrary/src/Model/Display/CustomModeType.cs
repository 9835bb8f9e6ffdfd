namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// Custom modes type
    /// </summary>
    public enum CustomModeType
    {
        /// <summary>
        /// Starts at 1, so 0 is not a named mode.
        /// </summary>
        Gen9_BasicCustomMode = 1,
        Gen9_AdvanceCustomMode = 2,
        Gen11_StandardCustomMode = 3,
    }
}
