using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// The packed record GetDisplayEDID returns: the number of displays, then 50 fixed slots of
    /// which the first DisplayCount are filled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKDisplayEDIDs
    {
        /// <summary>
        /// Number of filled slots in EDIDInfo
        /// </summary>
        public int DisplayCount;

        /// <summary>
        /// The EDID record of each display
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public SDKDisplayEDID[] EDIDInfo;
    }
}
