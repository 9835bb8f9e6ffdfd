/*
 * A three-state enable setting, and a color channel index whose NumColors value, 3, counts the
 * channels.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum CFPS_State : uint
    {
        Disable = 0,
        Enable = 1,
        Auto = 2
    }

    public enum Colors : uint
    {
        Red = 0,
        Green = 1,
        Blue = 2,
        NumColors = 3
    }
}
