namespace IXROREL.CommonLibrary.Model.Capture
{
    /// <summary>
    /// Enum to define the Frame Per Seconds of Video Capture
    /// </summary>
    public enum FPS
    {
        /// <summary>
        /// Each value equals its frame rate, so casting to int gives frames per second.
        /// </summary>
        e30 = 30,
        e60 = 60
    }
}
