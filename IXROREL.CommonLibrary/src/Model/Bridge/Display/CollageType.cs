namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// Collage Vertical/Horizontal type
    /// </summary>
    public enum CollageType
    {
        /// <summary>
        /// Implicitly numbered 0-2.
        /// </summary>
        CollageVertical,
        CollageHorizontal,
        UnCollageAll
    };
}
