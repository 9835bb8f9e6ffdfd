using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Input of SetDisplaySharpness: 4 + 4 + 4 + 4 = 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKSetDisplaySharpness
    {
        /// <summary>
        /// The Display id, above zero
        /// </summary>
        public int DisplayUID;

        /// <summary>
        /// 1 enables sharpness, any other value disables it
        /// </summary>
        public int Enable;

        /// <summary>
        /// The intensity, 0 to 100 when enabling
        /// </summary>
        public int Intensity;

        /// <summary>
        /// Whether the change is applied with a mode set
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool ModeSet;
    }
}
