/*
 * Integer bounds, defaults and steps for gamma, brightness, contrast, hue, saturation, sharpness
 * and color gamut. Every step is 1, and gamma has no step constant. Ranges need not center on
 * their defaults: brightness runs -60 to 100 around 0, contrast 40 to 100 with default 50, and
 * color gamut defaults to its maximum of 5. The hue, saturation and sharpness bounds match the
 * input checks in DisplaySDKHandler.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	public sealed class DisplayConst
	{
		public const int MAIN_GAMMA_MIN = 40;
		public const int MAIN_GAMMA_MAX = 500;
		public const int MAIN_GAMMA_DEFAULT = 100;
		public const int MAIN_BRIGHT_MIN = -60;
		public const int MAIN_BRIGHT_MAX = 100;
		public const int MAIN_BRIGHT_DEFAULT = 0;
		public const int MAIN_BRIGHT_STEP = 1;
		public const int MAIN_CONTRAST_MIN = 40;
		public const int MAIN_CONTRAST_MAX = 100;
		public const int MAIN_CONTRAST_DEFAULT = 50;
		public const int MAIN_CONTRAST_STEP = 1;
		public const int MAIN_HUE_MIN = -180;
		public const int MAIN_HUE_MAX = 180;
		public const int MAIN_HUE_DEFAULT = 0;
		public const int MAIN_HUE_STEP = 1;
		public const int MAIN_SATURATION_MIN = -100;
		public const int MAIN_SATURATION_MAX = 100;
		public const int MAIN_SATURATION_DEFAULT = 0;
		public const int MAIN_SATURATION_STEP = 1;
		public const int MAIN_SHARPNESS_MIN = 0;
		public const int MAIN_SHARPNESS_MAX = 100;
		public const int MAIN_SHARPNESS_DEFAULT = 0;
		public const int MAIN_SHARPNESS_STEP = 1;
		public const int MAIN_COLOR_GAMUT_MIN = 1;
		public const int MAIN_COLOR_GAMUT_MAX = 5;
		public const int MAIN_COLOR_GAMUT_DEFAULT = 5;
		public const int MAIN_COLOR_GAMUT_STEP = 1;
	}
}
