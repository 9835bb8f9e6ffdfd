/*
 * Lists GT type codes as int values numbered by position from zero, so GTTYPE_UNDEFINED is 18 and
 * inserting or reordering members shifts every later number.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public enum GFX_GT_TYPE : int
    {
        GTTYPE_GT1,
        GTTYPE_GT2,
        GTTYPE_GT2_FUSED_TO_GT1,
        GTTYPE_GT2_FUSED_TO_GT1_6,
        GTTYPE_GTL,
        GTTYPE_GTM,
        GTTYPE_GTH,
        GTTYPE_GT1_5,
        GTTYPE_GT1_75,
        GTTYPE_GT3,
        GTTYPE_GT4,
        GTTYPE_GT0,
        GTTYPE_GTA,
        GTTYPE_GTC,
        GTTYPE_GTX,
        GTTYPE_GT2_5,
        GTTYPE_GT3_5,
        GTTYPE_GT0_5,
        GTTYPE_UNDEFINED
    };
}
