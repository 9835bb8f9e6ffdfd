namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// Driver status codes; zero is success, as with the escape status.
    /// </summary>
    public enum GFX_STATUS : uint
    {
        GFX_STATUS_SUCCESSFUL = 0,
    }
}
