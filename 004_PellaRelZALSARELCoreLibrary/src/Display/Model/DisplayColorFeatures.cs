/*
 * Support and enable flags for hue and saturation, gamut, LACE, color space, CSC and YCbCr
 * options, with the gamma table data held in GammaData.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct DisplayColorFeatures
    {
        public bool HueSaturationSupported;
        public bool HueSaturationConfigRGB;
        public bool WideGamutSuported;
        public bool WideGamutEnabled;
        public bool GamutExpansionSupported;
        public bool NarrowGamutSupported;
        public bool NarrowGamutEnabled;
        public bool DisplayLACESupported;
        public bool ColorSpaceSupported;
        public bool CustomCSC;
        public bool YCbCrSupport;
        public bool YCbCrEnablePreference;
        public bool xvYCCSupport;
        public GCP_Gamma GammaData;
    }
}
