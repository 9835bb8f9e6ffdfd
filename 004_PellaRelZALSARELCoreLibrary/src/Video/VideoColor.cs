/*
 * Holds one ColorData per picture adjustment, each built from fixed numbers, a setting name and a
 * flag. These are instance field initializers, so every new VideoColor gets its own objects with
 * these starting values.
 */
using System.Management;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Video
{
    public class VideoColor
    {
        public ColorData Hue = new ColorData(0.0f, 0.0f, -180.0f, 180.0f, 0.1f, "ProcAmpHue", true);
        public ColorData Saturation = new ColorData(1.0f, 1.0f, 0.0f, 10.0f, 0.01f, "ProcAmpSaturation", true);
        public ColorData Contrast = new ColorData(1.0f, 1.0f, 0, 10, 0.01f, "ProcAmpContrast", true);
        public ColorData Brightness = new ColorData(0.0f, 0.0f, -100.0f, 100.0f, 0.1f, "ProcAmpBrightness", true);
        /// <summary>
        /// The six color entries pass identical numbers and the flag false, and differ only in
        /// their names.
        /// </summary>
        public ColorData Red = new ColorData(160, 160, 0, 255, 1, "SatFactorRed", false);
        public ColorData Green = new ColorData(160, 160, 0, 255, 1, "SatFactorGreen", false);
        public ColorData Blue = new ColorData(160, 160, 0, 255, 1, "SatFactorBlue", false);
        public ColorData Yellow = new ColorData(160, 160, 0, 255, 1, "SatFactorYellow", false);
        public ColorData Cyan = new ColorData(160, 160, 0, 255, 1, "SatFactorCyan", false);
        public ColorData Magenta = new ColorData(160, 160, 0, 255, 1, "SatFactorMagenta", false);
        /// <summary>
        /// Sharpness and NoiseReduction share the same 0 to 64 arguments but start from different
        /// first values, 44 and 0.
        /// </summary>
        public ColorData Sharpness = new ColorData(44, 44, 0, 64, 1, "SharpnessFactor", true);
        public ColorData SkinTone = new ColorData(3, 3, 0, 9, 1, "SkinTone", false);
        public ColorData NoiseReduction = new ColorData(0, 0, 0, 64, 1, "NoiseReductionFactor", true);
        public ColorData ContrastEnhancement = new ColorData(5, 5, 0, 9, 1, "AceLevel", false);
    };
}
