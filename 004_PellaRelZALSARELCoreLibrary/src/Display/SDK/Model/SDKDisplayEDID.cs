using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Packed mirror of the native EDID record; the byte[] returned by GetDisplayEDID is split into
    /// records of this size. Each fixed string takes 520 bytes as UTF-16, and both EDID blocks are
    /// always 128 bytes even when EDIDBlock2 is false, so the record size never varies.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKDisplayEDID
    {
        /// <summary>
        /// Unique Id generated for every display connected
        /// </summary>
        public int DisplayId;

        /// <summary>
        /// Marketing name of display device.ex LG LCD-MONITOR
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DisplayName;

        /// <summary>
        /// Indication that adapter is an Intel adapter or not
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool IntelAdapter;

        /// <summary>
        /// First 128byte of the EDID data
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] EDIDBlock1Byte;

        /// <summary>
        /// Indication that second block exists
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool EDIDBlock2;

        /// <summary>
        /// Secoen 128byte of the EDID data
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] EDIDBlock2Byte;

        /// <summary>
        /// The full EDID string
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FullEDID;

        /// <summary>
        /// The Display type
        /// </summary>
        public DisplayType DisplayType;

        /// <summary>
        /// The serial number of the device
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string SerialNo;

        /// <summary>
        /// The connector type
        /// </summary>
        public DCVideoOutputTechnology ConnectorType;

        /// <summary>
        /// Device type internal version
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DeviceType;

        /// <summary>
        /// Horizontal Size in centimeters
        /// </summary>
        public double HorizontalSize;

        /// <summary>
        /// Vertical size in centimets
        /// </summary>
        public double VerticalSize;

        /// <summary>
        /// Number of supported modes
        /// </summary>
        public int SupportedModesCount;

        /// <summary>
        /// The display supported modes
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
        public SDKSupportedMode[] SupportedModes;
    }
}
