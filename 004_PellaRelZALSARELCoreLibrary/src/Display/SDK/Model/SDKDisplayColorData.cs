using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Packed with no padding to match the native colour record. Each Bool is marshalled as a
    /// 4-byte value, so the record is 4 + 4 + 4 + 4 + 4 + 4 = 24 bytes; changing a Bool to another
    /// marshal type shifts the floats after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKDisplayColorData
    {
        /// <summary>
        /// The Display Id for the current display
        /// </summary>
        public int DisplayUID;

        /// <summary>
        /// Is the hue saturation supported by the display
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool HueSaturationSupported;

        /// <summary>
        /// The current hue value
        /// </summary>
        public float HueValue;

        /// <summary>
        /// The current saturation value
        /// </summary>
        public float SaturationValue;

        /// <summary>
        /// Indicates whether YCbCr is supported by the display
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool YCbCrSupport;

        /// <summary>
        /// Indicates whether the preference is set for YCbCr
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool YCbCrEnablePreference;
    }
}
