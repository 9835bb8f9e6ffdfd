using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Element of the fixed 250-entry mode list in SDKDisplayEDID: a mode the display's EDID
    /// announces.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKSupportedMode
    {
        /// <summary>
        /// Width of resolution
        /// </summary>
        public int Width;

        /// <summary>
        /// Height of resolution
        /// </summary>
        public int Height;

        /// <summary>
        /// Refresh rate of resolution
        /// </summary>
        public int RefreshRate;

        /// <summary>
        /// Scan line order of the mode
        /// </summary>
        public SCAN_LINE_ORDER bInterlaced;

        /// <summary>
        /// Rotation of the mode
        /// </summary>
        public DCRotation Rotation;
    }
}
