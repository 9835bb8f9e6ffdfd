/*
 * Serializable pair of DisplayColorElements values, one for brightness and one for contrast.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	[Serializable]
	public class DisplayBrightnessContrast
	{
		public DisplayColorElements Brightness { get; set; }
		public DisplayColorElements Contrast { get; set; }
	}
}
