/*
 * Platform kind codes as int values, equal member by member to the uint-backed
 * CUI_ESC_PLATFORM_TYPE.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public enum PLATFORM_TYPE : int
    {
        PLATFORM_NONE           = 0x0,
        PLATFORM_DESKTOP        = 0x1,
        PLATFORM_MOBILE         = 0x2,
        PLATFORM_TABLET         = 0x3,
        PLATFORM_ALL            = 0xFF,
    }
}
