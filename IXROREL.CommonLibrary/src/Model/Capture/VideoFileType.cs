namespace IXROREL.CommonLibrary.Model.Capture
{
    /// <summary>
    /// Enum to define the Video file type
    /// </summary>
    public enum VideoFileType
    {
        FLV,
        MP4,
        /// <summary>
        /// An alias with the same value (1) as MP4.
        /// </summary>
        Default = MP4
    }
}
