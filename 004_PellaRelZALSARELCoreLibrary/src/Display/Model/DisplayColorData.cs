/*
 * Color settings for one display ID: per-channel gamma, brightness and contrast, single-precision
 * hue and saturation, feature toggles, a gamut expansion level, the supported color features and
 * an output format override.
 */
using System;
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct DisplayColorData
    {
        public int DisplayID;
        public DisplayColorElements Gamma;
        public DisplayColorElements Brightness;
        public DisplayColorElements Contrast;
        public Single Saturation;
        public Single Hue;
        public bool YCbCrValue;
        public bool ColorAccuracyValue;
        public bool LACEValue;
        public int ColorGamutExpansionLevel;
        public DisplayColorFeatures ColorFeatures;
        public OverrideOutputFormatPayload OverrideOutputFormat;
    }
}
