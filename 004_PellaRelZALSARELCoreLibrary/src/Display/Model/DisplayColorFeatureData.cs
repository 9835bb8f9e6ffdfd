/*
 * Serializable record of a display's color features. Most features pair a support flag with a
 * current value or preference: hue and saturation, YCbCr, LACE and color gamut. Color accuracy has
 * only a support flag, and an output format payload is included as well.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class DisplayColorFeatureData : System.Object
    {
        public bool HueSaturationSupported { get; set; }
        public int HueValue { get; set; }
        public int SaturationValue { get; set; }

        public bool YCbCrSupport { get; set; }
        public bool YCbCrEnablePreference { get; set; }
        public bool ColorAccuracySupported { get; set; }
        public bool LACESupported { get; set; }
        public bool LACEValue { get; set; }
        public bool ColorGamutSupported { get; set; }
        public int ColorGamutValue { get; set; }

        public OverrideOutputFormatPayload OutputFormatPayload { get; set; }
    }
}
