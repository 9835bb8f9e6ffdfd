/*
 * Serializable data holders for video processing settings, one payload class per feature.
 * AllVideoSettings groups eight of them; VideoSplitScreenPayload and VideoAutoplayPayload stand
 * outside that group. Most payloads carry an enabled flag and a float value, input range carries
 * an enum and film mode detection only a flag.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model
{
    [Serializable]
    public class AllVideoSettings
    {
        /// <summary>
        /// Each property is null until assigned; none is created by default.
        /// </summary>
        public VideoStandardColorCorrectionPayload SCC { get; set; }
        public VideoTotalColorCorrectionPayload TCC { get; set; }
        public VideoSharpnessPayload Sharpness { get; set; }
        public VideoSkinToneEnhancementPayload SkinTone { get; set; }
        public VideoNoiseReductionPayload NoiseReduction { get; set; }
        public VideoContrastEnhancementPayload ContrastEnhancement { get; set; }
        public VideoFilmModeDetectionPayload FilmModeDetection { get; set; }
        public VideoInputRangePayload InputRange { get; set; }
    }

    [Serializable]
    public class VideoStandardColorCorrectionPayload
    {
        /// <summary>
        /// Single-letter parameters map in order to bEnabled, Brightness, Contrast, Hue and
        /// Saturation.
        /// </summary>
        public VideoStandardColorCorrectionPayload(bool e, float b, float c, float h, float s)
        {
            bEnabled = e;
            Brightness = b;
            Contrast = c;
            Hue = h;
            Saturation = s;
        }

        /// <summary>
        /// Of the payloads, only this one and VideoAutoplayPayload can be built without arguments;
        /// the others need every value passed in.
        /// </summary>
        public VideoStandardColorCorrectionPayload()
        {
            bEnabled = true;
            Brightness = 0.0f;
            Contrast = 1.0f;
            Hue = 0.0f;
            Saturation = 1.0f;
        }

        /// <summary>
        /// This class and VideoTotalColorCorrectionPayload name their flag bEnabled while the other
        /// payloads use Enabled, so code or serialized data that reads the flag by name must use
        /// the matching one.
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
        /// Arguments map in order to bEnabled and then Red, Green, Blue, Cyan, Magenta and Yellow.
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
        /// Sharpness, skin tone, noise reduction and contrast enhancement payloads share this
        /// shape: a flag plus one float.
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
        /// Has only the on/off flag, no strength value.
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
        public VideoAutoplayPayload()
        {

        }
        /// <summary>
        /// The constructor sets nothing, so Enabled starts false.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
