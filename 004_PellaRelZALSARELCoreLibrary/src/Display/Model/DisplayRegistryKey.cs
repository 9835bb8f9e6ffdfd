/*
 * Names of stored brightness, contrast, hue and saturation settings; members take implicit values
 * counting up from zero.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum DisplayRegistryKey
    {
        BrightnessMode,
        BrightnessSimple,
        BrightnessRed,
        BrightnessGreen,
        BrightnessBlue,
        ContrastMode,
        ContrastSimple,
        ContrastRed,
        ContrastGreen,
        ContrastBlue,
        Hue,
        Saturation
    }
}
