/*
 * Selects a vertical or horizontal collage, or undoing all collages.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum CollageType
    {
        CollageVertical = 0x0,
        CollageHorizontal = 0x1,
        UnCollageAll = 0x2
    }
}
