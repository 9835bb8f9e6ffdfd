/*
 * Exposes the video enhancement settings as properties that forward to two static objects. A
 * VideoColor holds the per-feature values and a VideoFeatures holds the support flags and the
 * input range, so every VideoInterface instance reads and writes the same state. SetSCC copies an
 * enabled payload into that state, then sends the payload to the driver through an escape call.
 * When the result is anything other than success, SetSCC writes the flag and the four values under
 * MediaKeys instead. SplitScreenPreview writes only to the registry and never calls the driver.
 */
using System;
using Microsoft.Win32;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.Video.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Video.Model.VideoConstants;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;


namespace PellaRel.ZALSAREL.CoreLibrary.Video;

public class VideoInterface
{
    /// <summary>
    /// The setter changes the shared ProcampSupported flag; SetSCC sets it to true whenever an
    /// enabled payload arrives.
    /// </summary>
    public bool StandardColorCorrectionSupported { get { return _videoFeatures.ProcampSupported; } set { _videoFeatures.ProcampSupported = value; } }

    /// <summary>
    /// Each *Data property returns the ColorSettings of the matching VideoColor member;
    /// BrighnessData is the name as it stands.
    /// </summary>
    public ColorSettings BrighnessData => _videoColor.Brightness.GetData();
    public ColorSettings ContrastData => _videoColor.Contrast.GetData();
    public ColorSettings HueData => _videoColor.Hue.GetData();
    public ColorSettings SaturationData => _videoColor.Saturation.GetData();

    /// <summary>
    /// Each value property hands Get and Set straight to its VideoColor member, with no range check
    /// in this class.
    /// </summary>
    public float Brightness { get => _videoColor.Brightness.Get(); set => _videoColor.Brightness.Set(value); }
    public float Contrast { get => _videoColor.Contrast.Get(); set => _videoColor.Contrast.Set(value); }
    public float Hue { get => _videoColor.Hue.Get(); set => _videoColor.Hue.Set(value); }
    public float Saturation { get => _videoColor.Saturation.Get(); set => _videoColor.Saturation.Set(value); }


    public VideoInputRangeEnum InputRangeValue { get => _videoFeatures.InputRangeValue; set => _videoFeatures.InputRangeValue = value; }
    public bool TotalColorCorrectionSupported { get => _videoFeatures.TCCSupported; set => _videoFeatures.TCCSupported = value; }

    public float Red { get => _videoColor.Red.Get(); set => _videoColor.Red.Set(value); }
    public float Cyan { get => _videoColor.Cyan.Get(); set => _videoColor.Cyan.Set(value); }
    public float Magenta { get => _videoColor.Magenta.Get(); set => _videoColor.Magenta.Set(value); }
    public float Yellow { get => _videoColor.Yellow.Get(); set => _videoColor.Yellow.Set(value); }
    public float Blue { get => _videoColor.Blue.Get(); set => _videoColor.Blue.Set(value); }
    public float Green { get => _videoColor.Green.Get(); set => _videoColor.Green.Set(value); }

    public ColorSettings RedData => _videoColor.Red.GetData();
    public ColorSettings CyanData => _videoColor.Cyan.GetData();
    public ColorSettings MagentaData => _videoColor.Magenta.GetData();
    public ColorSettings YellowData => _videoColor.Yellow.GetData();
    public ColorSettings BlueData => _videoColor.Blue.GetData();
    public ColorSettings GreenData => _videoColor.Green.GetData();

    public bool SharpnessSupported { get => _videoFeatures.SharpnessSupported; set => _videoFeatures.SharpnessSupported = value; }
    public ColorSettings SharpnessData => _videoColor.Sharpness.GetData();
    public float Sharpness { get => _videoColor.Sharpness.Get(); set => _videoColor.Sharpness.Set(value); }

    public bool SkinToneEnhancementSupported { get => _videoFeatures.STESupported; set => _videoFeatures.STESupported = value; }
    public float SkinToneEnhancement { get => _videoColor.SkinTone.Get(); set => _videoColor.SkinTone.Set(value); }
    public ColorSettings SkinToneEnhancementData => _videoColor.SkinTone.GetData();

    public bool NoiseReductionSupported { get => _videoFeatures.NoiseReductionSupported; set => _videoFeatures.NoiseReductionSupported = value; }
    public float NoiseReduction { get => _videoColor.NoiseReduction.Get(); set => _videoColor.NoiseReduction.Set(value); }
    public ColorSettings NoiseReductionData => _videoColor.NoiseReduction.GetData();

    public bool ContrastEnhancementSupported { get => _videoFeatures.ACESupported; set => _videoFeatures.ACESupported = value; }
    public float ContrastEnhancement { get => _videoColor.ContrastEnhancement.Get(); set => _videoColor.ContrastEnhancement.Set(value); }
    public ColorSettings ContrastEnhancementData => _videoColor.ContrastEnhancement.GetData();

    public bool FilmModeDetectionSupported { get => _videoFeatures.FMDSupported; set => _videoFeatures.FMDSupported = value; }


    /// <summary>
    /// Both fields are static and created once, so changes made through any instance are seen by
    /// all instances.
    /// </summary>
    private static VideoColor _videoColor = new VideoColor();
    private static VideoFeatures _videoFeatures = new VideoFeatures();


    /// <summary>
    /// A null payload is logged at error level and then rejected with ArgumentNullException before
    /// any state or driver is touched.
    /// </summary>
    public void SetSCC(VideoStandardColorCorrectionPayload setSCC)
    {
        if (setSCC == null)
        {
        	LoggingServices.Instance.WriteLine<VideoStandardColorCorrectionPayload>("SetSCC. Null", LogLevel.Error);
        	throw new ArgumentNullException(nameof(setSCC));
        }
        // Only an enabled payload updates the shared flag and the four color values.
        if (setSCC.bEnabled)
        {  
            StandardColorCorrectionSupported = setSCC.bEnabled;
            Brightness = setSCC.Brightness;
            Contrast = setSCC.Contrast;
            Hue = setSCC.Hue;
            Saturation = setSCC.Saturation;
        }
        else
        {
            // For a disabled payload, the shared values keep whatever they held; the payload goes
            // on to the driver unchanged.
            setSCC.bEnabled = false;
        }

        // Fallback on any driver result other than success. The applied flag and the four values
        // come straight from the payload.
        if (!SendToDriver(setSCC))
        {
            // All five writes happen together, so even a disabled payload overwrites the stored
            // brightness, contrast, hue and saturation with the values it carries.
            RegistryService.WriteHKLM("MediaKeys", ProcAmpApplyAlways, setSCC.bEnabled, RegistryValueKind.DWord);
            RegistryService.WriteHKLM("MediaKeys", ProcAmpBrightness, setSCC.Brightness, RegistryValueKind.DWord);
            RegistryService.WriteHKLM("MediaKeys", ProcAmpContrast, setSCC.Contrast, RegistryValueKind.DWord);
            RegistryService.WriteHKLM("MediaKeys", ProcAmpHue, setSCC.Hue, RegistryValueKind.DWord);
            RegistryService.WriteHKLM("MediaKeys", ProcAmpSaturation, setSCC.Saturation, RegistryValueKind.DWord);
        }
    }

    /// <summary>
    /// Enabling writes 0x20 to SplitDemoPara and 1 to SplitDemoPos; disabling writes 0 to both, so
    /// the two values always change together.
    /// </summary>
    public void SplitScreenPreview(bool bEnable)
    {
        uint demoPara = 0x0;
        uint demoPos = 0x0;
        if (bEnable)
        {
            demoPara = 0x20;
            demoPos = 0x1;
        }
        RegistryService.WriteHKLM("MediaKeys", "SplitDemoPara", demoPara, RegistryValueKind.DWord);
        RegistryService.WriteHKLM("MediaKeys", "SplitDemoPos", demoPos, RegistryValueKind.DWord);
    }

    /// <summary>
    /// Returns true only when the escape interface reports exactly NTStatus.Success; every other
    /// status counts as failure.
    /// </summary>
    public bool SendToDriver(VideoStandardColorCorrectionPayload setSCC)
    {
        Video_Procesing_Features currentFeature = Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_FILM_MODE_DETECTION;

        // This assignment replaces the film mode value at once, so the feature sent is always
        // standard color correction.
        currentFeature = Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION;
        
        // A fresh bundle holds only the given payload in SCC; every other feature slot is sent as
        // null.
        AllVideoSettings? allVideo = new AllVideoSettings();

        if (allVideo != null)
        {
            allVideo.SCC = setSCC;
        }

        // Each call creates a new EscapeCall. The bundle goes by ref, but only the returned status
        // is used; any bundle that comes back is not read.
        return new EscapeCall().GetEscapeInterface().GetSetVideoProcessingFeature(
            currentFeature,
            ref allVideo,
            true) == NTStatus.Success;
    }

}
