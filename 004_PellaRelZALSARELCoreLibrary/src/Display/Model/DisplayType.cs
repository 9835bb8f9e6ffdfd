/*
 * Distinguishes digital from analog displays, with digital as zero.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum DisplayType
    {
        Digital = 0,
        Analog = 1
    }
}
