namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// How a timing's refresh rate relates to its rounded value: exactly the integer rate, the
    /// media rate 1000/1001 below it (59.94 for 60), or neither.
    /// </summary>
    public enum CUI_MEDIA_RR_TYPE : uint
    {
        CUI_MEDIA_RR_NONE,
        CUI_MEDIA_RR_INTEGER,
        CUI_MEDIA_RR_FRACTIONAL,
    }
}
