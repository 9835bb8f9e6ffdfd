/*
 * Defines serializable payloads for the video enhancement features; each holds an enable flag, a
 * value or both. AllVideoSettings bundles one optional payload per feature. VideoInterface fills
 * only its SCC slot and passes the bundle by ref to the escape interface. The split-screen and
 * autoplay payloads have no slot in that bundle.
 */
using Newtonsoft.Json;

namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model;

/// <summary>
/// Every slot is nullable, so a bundle can carry only the features in use and leave the others
/// null.
/// </summary>
[Serializable]
public class AllVideoSettings
{
    public VideoStandardColorCorrectionPayload? SCC { get; set; }
    public VideoTotalColorCorrectionPayload? TCC { get; set; }
    public VideoSharpnessPayload? Sharpness { get; set; }
    public VideoSkinToneEnhancementPayload? SkinTone { get; set; }
    public VideoNoiseReductionPayload? NoiseReduction { get; set; }
    public VideoContrastEnhancementPayload? ContrastEnhancement { get; set; }
    public VideoFilmModeDetectionPayload? FilmModeDetection { get; set; }
    public VideoInputRangePayload? InputRange { get; set; }
}

[Serializable]
public class VideoStandardColorCorrectionPayload
{
    /// <summary>
    /// The casts are no-ops because every parameter is already a float.
    /// </summary>
    public VideoStandardColorCorrectionPayload(bool e, float b, float c, float h, float s)
    {
        bEnabled = e;
        Brightness = (float)b;
        Contrast = (float)c;
        Hue = (float)h;
        Saturation = (float)s;
    }

    /// <summary>
    /// Defaults match the PROCAMP_DEF_* constants (brightness 0, contrast 1, hue 0, saturation 1)
    /// and start enabled.
    /// </summary>
    public VideoStandardColorCorrectionPayload()
    {
        bEnabled = true;
        Brightness = 0;
        Contrast = 1;
        Hue = 0;
        Saturation = 1;
    }

    /// <summary>
    /// This flag is named bEnabled, unlike the Enabled property on the other payloads, so it
    /// serializes under that name.
    /// </summary>
    public bool bEnabled { get; set; }
    public float Brightness { get; set; }
    public float Contrast { get; set; }
    public float Hue { get; set; }
    public float Saturation { get; set; }
}

[Serializable]
public class VideoTotalColorCorrectionPayload
{
    /// <summary>
    /// The parameter order is red, green, blue, cyan, magenta, yellow, which differs from the order
    /// of the SatFactor constants.
    /// </summary>
    public VideoTotalColorCorrectionPayload(bool e, float r, float g, float b, float c, float m, float y)
    {
        bEnabled = e;
        Red = r;
        Green = g;
        Blue = b;
        Cyan = c;
        Magenta = m;
        Yellow = y;
    }

    public bool bEnabled { get; set; }
    public float Red { get; set; }
    public float Green { get; set; }
    public float Blue { get; set; }
    public float Cyan { get; set; }
    public float Magenta { get; set; }
    public float Yellow { get; set; }
}

[Serializable]
public class VideoSharpnessPayload
{
    /// <summary>
    /// Sharpness, skin tone, noise reduction and contrast enhancement all share this shape: an
    /// enable flag plus one float value.
    /// </summary>
    public VideoSharpnessPayload(bool e, float v)
    {
        Enabled = e;
        Value = v;
    }

    public bool Enabled { get; set; }
    public float Value { get; set; }
}

[Serializable]
public class VideoSkinToneEnhancementPayload
{
    public VideoSkinToneEnhancementPayload(bool e, float v)
    {
        Enabled = e;
        Value = v;
    }

    public bool Enabled { get; set; }
    public float Value { get; set; }
}

[Serializable]
public class VideoNoiseReductionPayload
{
    public VideoNoiseReductionPayload(bool E, float V)
    {
        Enabled = E;
        Value = V;
    }

    public bool Enabled { get; set; }
    public float Value { get; set; }
}

[Serializable]
public class VideoContrastEnhancementPayload
{
    public VideoContrastEnhancementPayload(bool e, float v)
    {
        Enabled = e;
        Value = v;
    }

    public bool Enabled { get; set; }
    public float Value { get; set; }
}

[Serializable]
public class VideoFilmModeDetectionPayload
{
    /// <summary>
    /// Film mode detection carries only the flag, with no value.
    /// </summary>
    public VideoFilmModeDetectionPayload(bool e)
    {
        Enabled = e;
    }

    public bool Enabled { get; set; }
}

[Serializable]
public class VideoInputRangePayload
{
    /// <summary>
    /// The default value, per VideoConstants, is VideoInputRangeEnum.Disable.
    /// </summary>
    public VideoInputRangePayload(VideoInputRangeEnum v)
    {
        Value = v;
    }

    public VideoInputRangeEnum Value { get; set; }
}

[Serializable]
public class VideoSplitScreenPayload
{
    public VideoSplitScreenPayload(bool val)
    {
        Enabled = val;
    }

    public bool Enabled { get; set; }
}

[Serializable]
public class VideoAutoplayPayload
{
    /// <summary>
    /// The empty constructor leaves Enabled false until it is set.
    /// </summary>
    public VideoAutoplayPayload() { }

    public bool Enabled { get; set; }
}
