/*
 * Orientation steps counting from zero: default, then 90, 180 and 270 degrees clockwise.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum DMOrientation
    {
        Default = 0,
        Clockwise90 = 1,
        Clockwise180 = 2,
        Clockwise270 = 3
    };
}
