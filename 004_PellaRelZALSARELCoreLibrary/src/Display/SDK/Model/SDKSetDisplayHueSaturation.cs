using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Input of SetDisplayColorHueSaturation: 4 + 4 + 4 = 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKSetDisplayHueSaturation
    {
        /// <summary>
        /// The Display id, above zero
        /// </summary>
        public int DisplayUID;

        /// <summary>
        /// The hue, -180 to 180
        /// </summary>
        public float HueValue;

        /// <summary>
        /// The saturation, -100 to 100
        /// </summary>
        public float SaturationValue;
    }
}
