using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// The packed record GetDisplayColorHSY returns: the number of displays, then 50 fixed colour
    /// records of which the first DisplayCount are filled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKDisplayColor
    {
        /// <summary>
        /// Number of filled slots in ColorData
        /// </summary>
        public int DisplayCount;

        /// <summary>
        /// The colour values of each display
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public SDKDisplayColorData[] ColorData;
    }
}
