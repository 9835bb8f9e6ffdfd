/*
 * Double bounds and defaults for brightness (-0.25 to 0.25, default 0), contrast and saturation
 * (0.75 to 1.25, default 1) and hue (-180 to 180, default 0); each default sits at the middle of
 * its range.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	public sealed class ArcControlDisplayConst
	{
		public const double MAIN_BRIGHT_MIN = -0.25;
		public const double MAIN_BRIGHT_MAX = 0.25;
		public const double MAIN_BRIGHT_DEFAULT = 0;
		public const double MAIN_CONTRAST_MIN = 0.75;
		public const double MAIN_CONTRAST_MAX = 1.25;
		public const double MAIN_CONTRAST_DEFAULT = 1;
		public const double MAIN_HUE_MIN = -180.0;
		public const double MAIN_HUE_MAX = 180.0;
		public const double MAIN_HUE_DEFAULT = 0.0;
		public const double MAIN_SATURATION_MIN = 0.75;
		public const double MAIN_SATURATION_MAX = 1.25;
		public const double MAIN_SATURATION_DEFAULT = 1;
	}
}
