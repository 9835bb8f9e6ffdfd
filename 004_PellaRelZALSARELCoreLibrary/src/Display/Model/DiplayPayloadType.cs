/*
 * Numbers the kinds of display payload from 0 to 16; IDisplayPayload exposes one of them through
 * its Type property, so these values act as a shared tag.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum DiplayPayloadType : int
    {
        Resolution = 0,
        RefreshRate = 1,
        Orientation = 2,
        Scaling = 3,
        Brightness = 4,
        Contrast = 5,
        HueSaturation = 6,
        YCbCr = 7,
        Generic = 8,
        AdpativeSync = 9,
        DisplayProcessing = 10,
        QuantizationRange = 11,
        AspectRatio = 12,
        ColorAccuracy = 13,
        CustomScaling = 14,
        AdpativeSyncHighFPS = 15,
        AdpativeSyncLowFPS = 16
    }
}
