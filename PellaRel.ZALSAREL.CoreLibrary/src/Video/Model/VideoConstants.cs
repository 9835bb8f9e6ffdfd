/*
 * Collects the stored value names and numeric ranges for the video enhancement settings. Each
 * feature has a name string for its value or enable flag, plus minimum, default, maximum and
 * sometimes step constants. VideoInterface writes the ProcAmp names under MediaKeys when its
 * driver call does not succeed. Every member is a const, so each value is compiled into the code
 * that references it.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model;

public sealed class VideoConstants
{
    public const string EnableAutoEnhanceDuringPlayback = @"EnableAutoEnhanceDuringPlayback";

    #region FMD
    //cleanup
    public const uint CLEANUP_DEF_ACE = 1;
    /// <summary>
    /// These four defaults, and CLEANUP_DEF_NOISEAUTODETECT below, are all 1.
    /// </summary>
    public const uint CLEANUP_DEF_STE = 1;
    public const uint CLEANUP_DEF_FMD = 1;
    public const uint CLEANUP_DEF_NOISE = 1;
    #endregion

    #region Video CONSTANTS
    /// <summary>
    /// Name of the flag stored alongside the four ProcAmp values; SetSCC writes bEnabled under it.
    /// </summary>
    public const string ProcAmpApplyAlways = @"ProcAmpApplyAlways";

    //Hue
    public const string ProcAmpHue = @"ProcAmpHue";
    public const float PROCAMP_MIN_HUE = -180.0f;
    public const float PROCAMP_DEF_HUE = 0f;
    public const float PROCAMP_MAX_HUE = 180.0f;
    /// <summary>
    /// A step of 0.1 over the range of -180 to 180 gives 3600 steps.
    /// </summary>
    public const float PROCAMP_STEP_HUE = .1f;
    /// <summary>
    /// Both the brighten and darken presets leave hue at its default of 0.
    /// </summary>
    public const float PROCAMP_BRIGHTEN_HUE = 0f;
    public const float PROCAMP_DARKEN_HUE = 0f;

    //Saturation
    public const string ProcAmpSaturation = @"ProcAmpSaturation";
    public const float PROCAMP_MIN_SATURATION = 0;
    public const float PROCAMP_DEF_SATURATION = 1.0f;
    public const float PROCAMP_MAX_SATURATION = 10.0f;
    public const float PROCAMP_STEP_SATURATION = 0.01f;
    /// <summary>
    /// Both saturation presets equal the default of 1.0, so neither preset changes saturation.
    /// </summary>
    public const float PROCAMP_BRIGHTEN_SATURATION = 1.0f;
    public const float PROCAMP_DARKEN_SATURATION = 1.0f;

    //Contrast
    public const string ProcAmpContrast = @"ProcAmpContrast";
    public const float PROCAMP_MIN_CONTRAST = 0;
    public const float PROCAMP_DEF_CONTRAST = 1.0f;
    public const float PROCAMP_MAX_CONTRAST = 10.0f;
    public const float PROCAMP_STEP_CONTRAST = 0.01f;
    /// <summary>
    /// As with saturation, both contrast presets stay at the default of 1.0.
    /// </summary>
    public const float PROCAMP_CONTRAST_BRIGHTEN = 1.0f;
    public const float PROCAMP_CONTRAST_DARKEN = 1.0f;

    //Brightness
    public const string ProcAmpBrightness = @"ProcAmpBrightness";
    public const float PROCAMP_MIN_BRIGHT = -100.0f;
    public const float PROCAMP_DEF_BRIGHT = 0f;
    public const float PROCAMP_MAX_BRIGHT = 100.0f;
    public const float PROCAMP_STEP_BRIGHT = .1f;
    /// <summary>
    /// Brightness is the only ProcAmp setting whose presets move it: +30 or -30 within the range of
    /// -100 to 100.
    /// </summary>
    public const float PROCAMP_BRIGHTNESS_BRIGHTEN = 30.0f;
    public const float PROCAMP_BRIGHTNESS_DARKEN = -30.0f;


    //YUV - RGB Input Range
    public const string InputRange = @"InputYUVRange";
    public const string InputYUVRangeApplyAlways = @"InputYUVRangeApplyAlways";
    /// <summary>
    /// The default for the input range is the Disable member, not a numeric value.
    /// </summary>
    public const VideoInputRangeEnum InputRangeDefVal = VideoInputRangeEnum.Disable;
    #endregion

    #region Total_Color_Correction

    public const string EnableTCC = @"EnableTCC";




    //Sat
    public const string SatFactorRed = @"SatFactorRed";
    public const string SatFactorBlue = @"SatFactorBlue";
    public const string SatFactorGreen = @"SatFactorGreen";
    public const string SatFactorYellow = @"SatFactorYellow";
    public const string SatFactorMagenta = @"SatFactorMagenta";
    public const string SatFactorCyan = @"SatFactorCyan";

    // Range
    public const uint TCC_MIN_ALL = 0;
    /// <summary>
    /// The range of 0 to 255 with step 1 gives 256 levels; the default of 160 sits above the
    /// midpoint.
    /// </summary>
    public const uint TCC_DEF_ALL = 160;
    public const uint TCC_MAX_ALL = 255;
    public const uint TCC_STEP_ALL = 1;
    #endregion

    #region SharpnessValue

    public const string SharpnessFactor = @"SharpnessFactor";
    /// <summary>
    /// The constant is named EnableSharpness, but the stored name is SharpnessEnabledAlways.
    /// </summary>
    public const string EnableSharpness = @"SharpnessEnabledAlways";

    public const float CLEANUP_MIN_SHARPNESS = 0;
    /// <summary>
    /// The default of 44 lies within the range of 0 to 64; with CLEANUP_DEF_STEP of 1 that range
    /// gives 65 levels.
    /// </summary>
    public const float CLEANUP_DEF_SHARPNESS = 44f;
    public const float CLEANUP_MAX_SHARPNESS = 64f;
    public const float CLEANUP_DEF_STEP = 1f;
    #endregion

    #region SkinTone
    public const string SkinTone = @"SkinTone";
    public const string EnableSTE = @"EnableSTE";

    public const uint CLEANUP_MIN_STE = 0;
    /// <summary>
    /// Skin tone runs from 0 to 9 with a default of 3.
    /// </summary>
    public const uint CLEANUP_DEF_STE_VAL = 3;
    public const uint CLEANUP_MAX_STE = 9;
    #endregion

    #region NoiseReduction
    /// <summary>
    /// As with sharpness, the stored name differs from the constant name.
    /// </summary>
    public const string EnableNoiseReduction = @"NoiseReductionEnabledAlways";
    public const string NoiseReductionFactor = @"NoiseReductionFactor";


    public const uint CLEANUP_DEF_NOISEAUTODETECT = 1;
    public const float CLEANUP_MIN_DENOISE = 0;
    /// <summary>
    /// The denoise default equals its minimum of 0.
    /// </summary>
    public const float CLEANUP_DEF_DENOISE = 0;
    public const float CLEANUP_MAX_DENOISE = 64;
    #endregion

    #region Ce
    public const string EnableACE = @"EnableACE";
    public const string AceLevel = @"AceLevel";


    /// <summary>
    /// Contrast enhancement runs from 0 to 9 with a default of 5.
    /// </summary>
    public const float CLEANUP_DEF_ACELEVEL = 5f;
    public const float CLEANUP_MIN_ACE = 0;
    public const float CLEANUP_MAX_ACE = 9;
    #endregion

    #region FMD
    /// <summary>
    /// Film mode detection has only an enable name; its default is CLEANUP_DEF_FMD in the first
    /// region.
    /// </summary>
    public const string EnableFMD = @"EnableFMD";
    #endregion
}
