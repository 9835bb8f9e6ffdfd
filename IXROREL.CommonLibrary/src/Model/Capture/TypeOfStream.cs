namespace IXROREL.CommonLibrary.Model.Capture
{
    /// <summary>
    /// Enum to define the type of Streaming method
    /// </summary>
    public enum TypeofStream
    {
        /// <summary>
        /// Implicitly numbered 0 and 1.
        /// </summary>
        DefaultServer,
        CustomServer
    };
}
