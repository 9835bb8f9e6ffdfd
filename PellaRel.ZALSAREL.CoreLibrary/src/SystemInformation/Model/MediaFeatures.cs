/*
 * Plain data holder of eleven public boolean flags, one per media-processing feature, with no
 * behavior; each flag stays false until set.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model
{
    public class MediaFeatures
    {
        public bool ClearVideoTechnology;
        public bool FaceModeDetection;
        public bool Denoise;
        public bool StandardColorCorrection;
        public bool Sharpness;
        public bool TotalColorCorrection;
        public bool SkinToneEnhancement;
        public bool AutoContrastEnhancement;
        public bool ImageStabilization;
        public bool GamutCompression;
        public bool GamutExpansion;
    }
}
