namespace IXROREL.CommonLibrary.Logging
{
    /// <summary>
    /// Ordered from least to most severe, implicitly numbered 0-5.
    /// </summary>
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
