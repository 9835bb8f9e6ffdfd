/*
 * Names the get, set and restore-default color operations, with MAX equal to their count, three.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    public enum DD_CUI_ESC_COLOR_OPERATION : int
    {
        DD_CUI_ESC_COLOR_OPERATION_GET = 0,
        DD_CUI_ESC_COLOR_OPERATION_SET = 1,
        DD_CUI_ESC_COLOR_OPERATION_RESTORE_DEFAULT = 2,
        DD_CUI_ESC_COLOR_OPERATION_MAX = 3,
    }
}
