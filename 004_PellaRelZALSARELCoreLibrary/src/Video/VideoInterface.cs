/*
 * Exposes video color values, their ColorSettings data and feature support flags as properties,
 * forwarding each to one of two static objects: a VideoColor holding one entry per adjustable
 * setting and a VideoFeatures holding the supported flags and input range. Because both fields are
 * static, every VideoInterface instance reads and writes the same state, so a value set through
 * one instance is seen through all others. SplitScreenPreview does not use them; it writes two
 * registry DWORDs instead.
 */
using Microsoft.Win32;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.Video.Model;
using PellaRel.ZALSAREL.CoreLibrary.Util;

namespace PellaRel.ZALSAREL.CoreLibrary.Video
{
    public class VideoInterface
    {
        /// <summary>
        /// Created once when the type is first used and never reassigned, so they live for the life
        /// of the process.
        /// </summary>
        private static VideoColor _videoColor = new VideoColor();
        private static VideoFeatures _videoFeatures = new VideoFeatures();

        /// <summary>
        /// The public names differ from the VideoFeatures members they wrap: standard color
        /// correction maps to ProcampSupported, total color correction to TCCSupported, skin tone
        /// to STESupported, contrast enhancement to ACESupported and film mode detection to
        /// FMDSupported.
        /// </summary>
        public bool StandardColorCorrectionSupported
        {
            get { return _videoFeatures.ProcampSupported; }
            set { _videoFeatures.ProcampSupported = value; }
        }

        /// <summary>
        /// The Data properties are read-only and return whatever GetData gives for that setting;
        /// use the float property of the same setting to change its value.
        /// </summary>
        public ColorSettings BrighnessData
        {
            get { return _videoColor.Brightness.GetData(); }
        }
        public ColorSettings ContrastData
        {
            get { return _videoColor.Contrast.GetData(); }
        }
        public ColorSettings HueData
        {
            get { return _videoColor.Hue.GetData(); }
        }
        public ColorSettings SaturationData
        {
            get { return _videoColor.Saturation.GetData(); }
        }

        /// <summary>
        /// Values pass to the setting's Set unchanged; this class adds no clamping or validation of
        /// its own.
        /// </summary>
        public float Brightness
        {
            get { return _videoColor.Brightness.Get(); }
            set { _videoColor.Brightness.Set(value); }
        }

        public float Contrast
        {
            get { return _videoColor.Contrast.Get(); }
            set { _videoColor.Contrast.Set(value); }
        }

        public float Hue
        {
            get { return _videoColor.Hue.Get(); }
            set { _videoColor.Hue.Set(value); }
        }

        public float Saturation
        {
            get { return _videoColor.Saturation.Get(); }
            set { _videoColor.Saturation.Set(value); }
        }

        /// <summary>
        /// Input range is stored on VideoFeatures, not VideoColor, and has no Data counterpart.
        /// </summary>
        public VideoInputRangeEnum InputRangeValue
        {
            get { return _videoFeatures.InputRangeValue; }
            set { _videoFeatures.InputRangeValue = value; }
        }

        public bool TotalColorCorrectionSupported
        {
            get { return _videoFeatures.TCCSupported; }
            set { _videoFeatures.TCCSupported = value; }
        }

        /// <summary>
        /// The six total color correction channels follow the same Get/Set and GetData pattern as
        /// the standard settings.
        /// </summary>
        public float Red
        {
            get { return _videoColor.Red.Get(); }
            set { _videoColor.Red.Set(value); }
        }
        public float Cyan
        {
            get { return _videoColor.Cyan.Get(); }
            set { _videoColor.Cyan.Set(value); }
        }
        public float Magenta
        {
            get { return _videoColor.Magenta.Get(); }
            set { _videoColor.Magenta.Set(value); }
        }
        public float Yellow
        {
            get { return _videoColor.Yellow.Get(); }
            set { _videoColor.Yellow.Set(value); }
        }
        public float Blue
        {
            get { return _videoColor.Blue.Get(); }
            set { _videoColor.Blue.Set(value); }
        }
        public float Green
        {
            get { return _videoColor.Green.Get(); }
            set { _videoColor.Green.Set(value); }
        }

        public ColorSettings RedData
        {
            get { return _videoColor.Red.GetData(); }
        }
        public ColorSettings CyanData
        {
            get { return _videoColor.Cyan.GetData(); }
        }
        public ColorSettings MagentaData
        {
            get { return _videoColor.Magenta.GetData(); }
        }
        public ColorSettings YellowData
        {
            get { return _videoColor.Yellow.GetData(); }
        }
        public ColorSettings BlueData
        {
            get { return _videoColor.Blue.GetData(); }
        }
        public ColorSettings GreenData
        {
            get { return _videoColor.Green.GetData(); }
        }

        public bool SharpnessSupported
        {
            get { return _videoFeatures.SharpnessSupported; }
            set { _videoFeatures.SharpnessSupported = value; }
        }
        public ColorSettings SharpnessData
        {
            get { return _videoColor.Sharpness.GetData(); }
        }

        public float Sharpness
        {
            get { return _videoColor.Sharpness.Get(); }
            set { _videoColor.Sharpness.Set(value); }
        }

        public bool SkinToneEnhancementSupported
        {
            get { return _videoFeatures.STESupported; }
            set { _videoFeatures.STESupported = value; }
        }
        public float SkinToneEnhancement
        {
            get { return _videoColor.SkinTone.Get(); }
            set { _videoColor.SkinTone.Set(value); }
        }
        public ColorSettings SkinToneEnhancementData
        {
            get { return _videoColor.SkinTone.GetData(); }
        }

        public bool NoiseReductionSupported
        {
            get { return _videoFeatures.NoiseReductionSupported; }
            set { _videoFeatures.NoiseReductionSupported = value; }
        }
        public float NoiseReduction
        {
            get { return _videoColor.NoiseReduction.Get(); }
            set { _videoColor.NoiseReduction.Set(value); }
        }
        public ColorSettings NoiseReductionData
        {
            get { return _videoColor.NoiseReduction.GetData(); }
        }

        public bool ContrastEnhancementSupported
        {
            get { return _videoFeatures.ACESupported; }
            set { _videoFeatures.ACESupported = value; }
        }

        public float ContrastEnhancement
        {
            get { return _videoColor.ContrastEnhancement.Get(); }
            set { _videoColor.ContrastEnhancement.Set(value); }
        }

        public ColorSettings ContrastEnhancementData
        {
            get { return _videoColor.ContrastEnhancement.GetData(); }
        }

        /// <summary>
        /// Film mode detection has only this flag here; there is no value property for it.
        /// </summary>
        public bool FilmModeDetectionSupported
        {
            get { return _videoFeatures.FMDSupported; }
            set { _videoFeatures.FMDSupported = value; }
        }

        /// <summary>
        /// Writes SplitDemoPara then SplitDemoPos under MediaKeys through
        /// RegistryService.WriteHKLM. Enabling writes 32 and 1, disabling writes 0 and 0; nothing
        /// here catches exceptions from the writes, so a failure of the first leaves the second
        /// unwritten.
        /// </summary>
        public void SplitScreenPreview(bool bEnable)
        {
            uint bitmap = (uint)0;
            uint pos = (uint)0;

            if (bEnable)
            {
                bitmap = 32;
                pos = (uint)1;
            }
            RegistryService.WriteHKLM("MediaKeys", "SplitDemoPara", bitmap, RegistryValueKind.DWord, true);
            RegistryService.WriteHKLM("MediaKeys", "SplitDemoPos", pos, RegistryValueKind.DWord, true);
        }
    }
}
