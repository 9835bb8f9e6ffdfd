/*
 * Value type describing one display mode: device name and UID, size, refresh rate, interlacing,
 * orientation, bits per pixel, x and y position, scaling and custom scaling, and adapter LUID,
 * plus a public PinnedModeInfo field. Because it is a struct, it is copied on assignment, so
 * changing a copy leaves the original unchanged.
 */
using System.Globalization;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	public struct DisplayMode
	{
		public DCModeInfo PinnedModeInfo;

		public string DeviceName { get; set; }

		public int DisplayUID { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public int RefreshRate { get; set; }

		public bool Interlaced { get; set; }

		public DCRotation Orientation { get; set; }

		public int BitsPerPixel { get; set; }

		public int xPosition { get; set; }

		public int yPosition { get; set; }

		public DisplayFixedOutput FixedOutput { get; set; }

		public DCScaling Scaling { get; set; }

		public ScalingType SupportedScaling { get; set; }

		public bool IsCustom { get; set; }

		public bool PortraitMode { get; set; }

		public uint CustomScalingX { get; set; }

		public uint CustomScalingY { get; set; }

		public PellaRel.ZALSAREL.CoreLibrary.Model.Backend.LUID AdapterId { get; set; }

		/// <summary>
		/// Renders only the size; for example, Width 1920 and Height 1080 give "1920 x 1080",
		/// independent of the current culture.
		/// </summary>
		public override string ToString()
		{
			return this.Width.ToString(CultureInfo.InvariantCulture) + " x " + this.Height.ToString(CultureInfo.InvariantCulture);
		}
	}
}
