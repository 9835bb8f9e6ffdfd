namespace IXROREL.CommonLibrary.Model.Capture
{
    /// <summary>
    /// Enum to define the type of save location of the captured video
    /// </summary>
    public enum CaptureSaveLocations
    {
        /// <summary>
        /// Explicit values 0 and 1.
        /// </summary>
        Desktop = 0,
        Stream = 1
    }
}
