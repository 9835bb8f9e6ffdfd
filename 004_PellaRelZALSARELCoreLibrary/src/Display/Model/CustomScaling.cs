/*
 * Serializable record, with public fields, of a display's custom scaling flags, display ID and X
 * and Y values.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	[Serializable]
	public class CustomScaling
	{
		public bool bEnabled;
		public bool bSupported;
		public int displayID;
		public uint customScalingX;
		public uint customScalingY;
	}
}
