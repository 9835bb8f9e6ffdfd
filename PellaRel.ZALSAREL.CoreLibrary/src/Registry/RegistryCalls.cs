namespace PellaRel.ZALSAREL.CoreLibrary.Registry
{
    /// <summary>
    /// Names the registry calls in log lines (LoggingServices.WriteLine&lt;RegistryCalls&gt;).
    /// </summary>
    public class RegistryCalls
    {
    }
}
