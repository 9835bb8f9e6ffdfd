/*
 * Serializable record carrying a Display_ID, brightness and contrast each as an integer mode plus
 * a simple value and red, green and blue values, hue and saturation as doubles, and four boolean
 * flags, one each for brightness, contrast, hue and saturation.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	[Serializable]
	public class DisplayColorRegistryValues
	{
		public int Display_ID { get; set; }

		public int BrightnessMode { get; set; }

		public double BrightnessSimple { get; set; }

		public double BrightnessRed { get; set; }

		public double BrightnessGreen { get; set; }

		public double BrightnessBlue { get; set; }

		public int ContrastMode { get; set; }

		public double ContrastSimple { get; set; }

		public double ContrastRed { get; set; }

		public double ContrastGreen { get; set; }

		public double ContrastBlue { get; set; }

		public double Hue { get; set; }

		public double Saturation { get; set; }

		public bool NoBrightnessRecord { get; set; }

		public bool NoContrastRecord { get; set; }

		public bool NoHueRecord { get; set; }

		public bool NoSaturationRecord { get; set; }
	}
}
