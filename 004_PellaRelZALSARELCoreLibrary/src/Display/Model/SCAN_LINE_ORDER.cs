/*
 * Scan order: unknown at zero, progressive at 1, interlaced at 2.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum SCAN_LINE_ORDER : int
    {
        CUI_SCANORDER_UNKNOWN = 0,
        CUI_PROGRESSIVE = 1,
        CUI_INTERLACED = 2
    };
}
