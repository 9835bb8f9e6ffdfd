/*
 * Translates between the library's power and video model types and the ControlApi enums and
 * request structures. Power source and power plan values, from both the current model and the
 * legacy PowerDataLegacy flags, map one to one onto ControlApi enums, and any value without a case
 * is rejected with ArgumentOutOfRangeException. For video, ToCApiStruct packs a settings payload
 * into a VideoSettingsRequest tagged with a feature and a set flag, using ToCApiEnum for the
 * feature, while ToPayload rebuilds the model payload from a request. The methods are static and
 * share no state.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
  using System;

  using ControlApi;

  using LegacyModel = Legacy.Model;
  using LibModel = PellaRel.ZALSAREL.CoreLibrary.Power.Model;
  using VideoModel = PellaRel.ZALSAREL.CoreLibrary.Video.Model;

  /// <summary>
  /// Control Api extension methods for converting an Enum from the ItsSys model into its corresponding Enum used in Control Api
  /// using HandCrafted values.
  /// </summary>
  public static class ControlApiExtensions
  {
    /// <summary>
    /// Maps the model's AC and DC charge states onto the ControlApi power source; any other value,
    /// such as an undefined cast integer, throws.
    /// </summary>
    public static ctl_power_source_t ToCApiEnum(this LibModel.PowerCharge powerCharge)
    {
      switch (powerCharge)
      {
        case LibModel.PowerCharge.AC:
          return ctl_power_source_t.CTL_POWER_SOURCE_AC;
        case LibModel.PowerCharge.DC:
          return ctl_power_source_t.CTL_POWER_SOURCE_DC;
        default:
          throw new ArgumentOutOfRangeException(nameof(powerCharge), powerCharge, null);
      }
    }

    /// <summary>
    /// Maps the three model power plans onto ControlApi optimization plans, with MaximumPerformance
    /// going to PERFORMANCE and MaximumBatteryLife to BATTERY; unlisted plans throw.
    /// </summary>
    public static ctl_power_optimization_plan_t ToCApiEnum(this LibModel.PowerPlanTypes powerPlan)
    {
      switch (powerPlan)
      {
        case LibModel.PowerPlanTypes.Balanced:
          return ctl_power_optimization_plan_t.CTL_POWER_OPTIMIZATION_PLAN_BALANCED;
        case LibModel.PowerPlanTypes.MaximumPerformance:
          return ctl_power_optimization_plan_t.CTL_POWER_OPTIMIZATION_PLAN_PERFORMANCE;
        case LibModel.PowerPlanTypes.MaximumBatteryLife:
          return ctl_power_optimization_plan_t.CTL_POWER_OPTIMIZATION_PLAN_BATTERY;
        default:
          throw new ArgumentOutOfRangeException(nameof(powerPlan), powerPlan, null);
      }
    }

    /// <summary>
    /// Legacy counterpart of the PowerCharge overload, so both model generations produce the same
    /// ControlApi power source for AC and DC.
    /// </summary>
    public static ctl_power_source_t ToCApiEnum(this LegacyModel.PowerDataLegacy.PWR_SRC_FLAG powerCharge)
    {
      switch (powerCharge)
      {
        case LegacyModel.PowerDataLegacy.PWR_SRC_FLAG.PWR_AC:
          return ctl_power_source_t.CTL_POWER_SOURCE_AC;
        case LegacyModel.PowerDataLegacy.PWR_SRC_FLAG.PWR_DC:
          return ctl_power_source_t.CTL_POWER_SOURCE_DC;
        default:
          throw new ArgumentOutOfRangeException(nameof(powerCharge), powerCharge, null);
      }
    }

    /// <summary>
    /// The legacy plans are named by power-saving degree: better savings maps to BALANCED, disabled
    /// savings to PERFORMANCE and best savings to BATTERY.
    /// </summary>
    public static ctl_power_optimization_plan_t ToCApiEnum(this LegacyModel.PowerDataLegacy.PWRCONS_USER_POWER_PLAN powerPlan)
    {
      switch (powerPlan)
      {
        case LegacyModel.PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS:
          return ctl_power_optimization_plan_t.CTL_POWER_OPTIMIZATION_PLAN_BALANCED;
        case LegacyModel.PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS:
          return ctl_power_optimization_plan_t.CTL_POWER_OPTIMIZATION_PLAN_PERFORMANCE;
        case LegacyModel.PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS:
          return ctl_power_optimization_plan_t.CTL_POWER_OPTIMIZATION_PLAN_BATTERY;
        default:
          throw new ArgumentOutOfRangeException(nameof(powerPlan), powerPlan, null);
      }
    }


    /// <summary>
    /// Each real feature maps to the ControlApi feature of the same name.
    /// </summary>
    public static ctl_video_processing_feature_t ToCApiEnum(this VideoModel.VideoProcessingFeature feature)
    {
      switch (feature)
      {
        case VideoModel.VideoProcessingFeature.FilmModeDetection: return ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_FILM_MODE_DETECTION;
        case VideoModel.VideoProcessingFeature.NoiseReduction: return ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_NOISE_REDUCTION;
        case VideoModel.VideoProcessingFeature.Sharpness: return ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_SHARPNESS;
        case VideoModel.VideoProcessingFeature.AdaptiveContrastEnhancement: return ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_ADAPTIVE_CONTRAST_ENHANCEMENT;
        case VideoModel.VideoProcessingFeature.SuperResolution: return ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_SUPER_RESOLUTION;
        case VideoModel.VideoProcessingFeature.StandardColorCorrection: return ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION;
        case VideoModel.VideoProcessingFeature.TotalColorCorrection: return ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_TOTAL_COLOR_CORRECTION;
        case VideoModel.VideoProcessingFeature.SkinToneEnhancement: return ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_SKIN_TONE_ENHANCEMENT;
        // VideoProcessingFeatureMax is a model value but not a feature, so it is rejected
        // explicitly rather than passed on.
        case VideoModel.VideoProcessingFeature.VideoProcessingFeatureMax: throw new ArgumentOutOfRangeException(nameof(feature), feature, null);
      }

      // Reached by any value with no case, such as an integer cast to the enum, so every unmapped
      // input throws ArgumentOutOfRangeException.
      throw new ArgumentOutOfRangeException(nameof(feature), feature, null);
    }

    /// <summary>
    /// Builds the request in one pass: the feature and isSet go into the header, and each non-null
    /// section of the payload is copied into its matching request field; null sections leave that
    /// request field at its default.
    /// </summary>
    public static VideoSettingsRequest ToCApiStruct(this VideoModel.AllVideoSettings allVideoSettings, VideoModel.VideoProcessingFeature feature, bool isSet)
    {
      // The feature is converted before the null check, so an unmapped feature throws
      // ArgumentOutOfRangeException even when the payload is also null.
      VideoSettingsRequest request = new VideoSettingsRequest(){ Setting =  feature.ToCApiEnum(), IsSet = isSet };
      if (allVideoSettings == null)
      {
        throw new ArgumentNullException(nameof(allVideoSettings), "Video settings payload is null");
      }

      // Sections are independent, so a payload carrying only one feature's values still yields a
      // valid request with the others left unset.
      if (allVideoSettings.FilmModeDetection != null)
      {
        request.FilmModeDetection = new FilmModeDetectionValues()
        {
          Enable = allVideoSettings.FilmModeDetection.Enabled
        };
      }

      if (allVideoSettings.NoiseReduction != null)
      {
        // The level goes through a checked uint conversion, so a negative value such as -1 throws
        // OverflowException instead of wrapping to a huge level.
        request.NoiseReduction = new NoiseReductionValues()
        {
          Enable = allVideoSettings.NoiseReduction.Enabled,
          Level = checked((uint)allVideoSettings.NoiseReduction.Value),
        };
      }

      if (allVideoSettings.Sharpness != null)
      {
        request.Sharpness = new SharpnessValues()
        {
          Enable = allVideoSettings.Sharpness.Enabled,
          Value = checked((uint)allVideoSettings.Sharpness.Value),
        };
      }

      if (allVideoSettings.ContrastEnhancement != null)
      {
        request.AdaptiveContrastEnhancement = new AdaptiveContrastEnhancementValues()
        {
          Enable = allVideoSettings.ContrastEnhancement.Enabled,
          Value = checked((uint)allVideoSettings.ContrastEnhancement.Value),
        };
      }

      // Standard color correction values are copied as they are with no conversion, unlike the
      // other sections.
      if (allVideoSettings.SCC != null)
      {
        request.StandardColorCorrection = new StandardColorCorrectionValues()
        {
          Enable = allVideoSettings.SCC.bEnabled,
          Brightness = allVideoSettings.SCC.Brightness,
          Contrast = allVideoSettings.SCC.Contrast,
          Hue = allVideoSettings.SCC.Hue,
          Saturation = allVideoSettings.SCC.Saturation,
        };
      }

      // All six color channels use checked conversions, so one negative or out-of-range channel
      // throws and no request is returned.
      if (allVideoSettings.TCC != null)
      {
        request.TotalColorCorrection = new TotalColorCorrectionValues()
        {
          Enable = allVideoSettings.TCC.bEnabled,
          Red = checked((uint)allVideoSettings.TCC.Red),
          Green = checked((uint)allVideoSettings.TCC.Green),
          Blue = checked((uint)allVideoSettings.TCC.Blue),
          Cyan = checked((uint)allVideoSettings.TCC.Cyan),
          Magenta = checked((uint)allVideoSettings.TCC.Magenta),
          Yellow = checked((uint)allVideoSettings.TCC.Yellow),
        };
      }

      if (allVideoSettings.SkinTone != null)
      {
        request.SkinToneEnhancement = new SkinToneEnhancementValues()
        {
          Enable = allVideoSettings.SkinTone.Enabled,
          Value = checked((uint)allVideoSettings.SkinTone.Value),
        };
      }

      // The returned request has not been sent anywhere; callers pass it on to ControlApi
      // themselves.
      return request;
    }

    /// <summary>
    /// Inverse of ToCApiStruct: reads every section of the request and widens the unsigned values
    /// back to float for the model payloads.
    /// </summary>
    public static VideoModel.AllVideoSettings ToPayload(this VideoSettingsRequest request)
    {
      // All seven sections are built unconditionally, so the result has every feature filled from
      // the request, including sections the caller never set, which carry the request's default
      // values.
      VideoModel.AllVideoSettings allVideoSettings = new VideoModel.AllVideoSettings()
      {
        FilmModeDetection = new VideoModel.VideoFilmModeDetectionPayload(request.FilmModeDetection.Enable),

        NoiseReduction = new VideoModel.VideoNoiseReductionPayload(request.NoiseReduction.Enable,
          (float)request.NoiseReduction.Level),
        Sharpness = new VideoModel.VideoSharpnessPayload(request.Sharpness.Enable,
          (float)request.Sharpness.Value),
        ContrastEnhancement = new VideoModel.VideoContrastEnhancementPayload(request.AdaptiveContrastEnhancement.Enable,
          (float)request.AdaptiveContrastEnhancement.Value),

        SCC = new VideoModel.VideoStandardColorCorrectionPayload(request.StandardColorCorrection.Enable,
          request.StandardColorCorrection.Brightness,
          request.StandardColorCorrection.Contrast,
          request.StandardColorCorrection.Hue,
          request.StandardColorCorrection.Saturation),

        TCC = new VideoModel.VideoTotalColorCorrectionPayload(
          request.TotalColorCorrection.Enable,
          (float)request.TotalColorCorrection.Red,
          (float)request.TotalColorCorrection.Green,
          (float)request.TotalColorCorrection.Blue,
          (float)request.TotalColorCorrection.Cyan,
          (float)request.TotalColorCorrection.Magenta,
          (float)request.TotalColorCorrection.Yellow),
        SkinTone = new VideoModel.VideoSkinToneEnhancementPayload(request.SkinToneEnhancement.Enable, (float)request.SkinToneEnhancement.Value)

      };

      return allVideoSettings;
    }

  }
}
