/*
 * Sharpness request and result for one display; DisplaySDKHandler fills the ID, intensity, Enable
 * and ModeSet and leaves Supported, Status and Message unset.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	public class DisplaySharpnessPayload
	{
		public int DisplayId { get; set; }
		public int SharpnessIntensity { get; set; }
		public bool Enable { get; set; }
		public bool Supported { get; set; }
		public bool ModeSet { get; set; }
		public NativeMethods.NTStatus Status { get; set; }
		public string Message { get; set; }
	}
}
