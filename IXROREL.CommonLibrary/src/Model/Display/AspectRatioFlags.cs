namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// Aspect ratio types
    /// </summary>
    public enum AspectRatioFlags
    {
        /// <summary>
        /// Bit values 1 and 2, but the enum has no [Flags] attribute.
        /// </summary>
        FourByThree = 1 << 0,
        SixteenByNine = 1 << 1
    }
}
