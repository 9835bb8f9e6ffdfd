/*
 * Timing standard codes that start at 1, so zero is not a member.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum ModeTimingStd
    {
        CUI_ESC_GTF_STD = 1,
        CUI_ESC_CVT_STD,
        CUI_ESC_CVT_RB_STD,
        CUI_ESC_CEA_861_B,
        CUI_ESC_CEA_861_D
    };
}
