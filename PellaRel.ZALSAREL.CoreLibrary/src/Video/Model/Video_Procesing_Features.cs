/*
 * Numbers video processing features consecutively from 0, each unassigned member taking the
 * previous value plus one.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model
{
    public enum Video_Procesing_Features : uint
    {
        VIDEO_PROCESSING_FEATURE_FILM_MODE_DETECTION = 0,
        VIDEO_PROCESSING_FEATURE_NOISE_REDUCTION,
        VIDEO_PROCESSING_FEATURE_SHARPNESS,
        VIDEO_PROCESSING_FEATURE_ADAPTIVE_CONTRAST_ENHANCEMENT,
        VIDEO_PROCESSING_FEATURE_SUPER_RESOLUTION,
        VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION,
        VIDEO_PROCESSING_FEATURE_TOTAL_COLOR_CORRECTION,
        VIDEO_PROCESSING_FEATURE_SKIN_TONE_ENHANCEMENT,
        /// <summary>
        /// Equals 8, one past SKIN_TONE_ENHANCEMENT at 7, and names no feature.
        /// </summary>
        VIDEO_PROCESSING_FEATURE_MAX            // Number of entries in this enumeration
    }
}
