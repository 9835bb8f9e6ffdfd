/*
 * A red, green and blue triple of 64-bit values, and an enum that indexes color channels and
 * related features; Max, at 10, equals the number of members before it.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct DisplayColorElements
    {
        public long @lRed;
        public long @lGreen;
        public long @lBlue;
    }

    public enum DisplayColorElementsEnums : int
    {
        Red = 0,
        Green = 1,
        Blue = 2,
        AllColor = 3,
        YCbCr = 4,
        Hue = 5,
        Saturation = 6,
        ColorAccuracy = 7,
        Sharpness = 8,
        ColorGamut = 9,
        Max = 10
    }
}
