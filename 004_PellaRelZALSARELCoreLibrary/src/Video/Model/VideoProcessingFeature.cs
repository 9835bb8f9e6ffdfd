/*
 * Gives each video processing feature a fixed unsigned number counting up from zero.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model
{
    public enum VideoProcessingFeature : uint
    {
        FilmModeDetection = 0,
        NoiseReduction = 1,
        Sharpness = 2,
        AdaptiveContrastEnhancement = 3,
        SuperResolution = 4,
        StandardColorCorrection = 5,
        TotalColorCorrection = 6,
        SkinToneEnhancement = 7,

        /// <summary>
        /// Implicitly 8, one past the last feature, so it equals the count of listed features.
        /// </summary>
        VideoProcessingFeatureMax
    }
}
