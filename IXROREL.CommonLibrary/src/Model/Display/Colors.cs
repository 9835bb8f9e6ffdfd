namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// Color types
    /// </summary>
    public enum Colors : uint
    {
        Red,
        Green,
        Blue,
        /// <summary>
        /// Count sentinel: 3, the number of colors listed above it.
        /// </summary>
        NumColors
    }
}
