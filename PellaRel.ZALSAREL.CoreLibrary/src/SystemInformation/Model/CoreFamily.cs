namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model
{
    /// <summary>
    /// Graphics core generation, in ascending order so generations compare with &lt; and &gt;=.
    /// </summary>
    public enum CoreFamily
    {
        GenUnknown = 0,
        Gen9,
        Gen11,
        Gen12
    }
}
