namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// CFPS conditional-based framerate state
    /// </summary>
    public enum CFPS_State : uint
    {
        /// <summary>
        /// Explicit uint values 0-2.
        /// </summary>
        Disable = 0,
        Enable = 1,
        Auto = 2
    }
}
