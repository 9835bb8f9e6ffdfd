namespace IXROREL.CommonLibrary.Logging
{
    /// <summary>
    /// Verbose to Fatal are ordered from least to most severe, implicitly numbered 0-5; Trace
    /// follows. Critical is the name some callers give Fatal.
    /// </summary>
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
        Trace,
        Critical = Fatal
    }
}
