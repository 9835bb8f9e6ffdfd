using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// The packed record GetDisplaySharpness returns: the number of displays, then 50 fixed
    /// sharpness records of which the first DisplayCount are filled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKGetDisplaySharpness
    {
        /// <summary>
        /// Number of filled slots in SharpnessData
        /// </summary>
        public int DisplayCount;

        /// <summary>
        /// The sharpness of each display
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public SDKGetDisplaySharpnessData[] SharpnessData;
    }

    /// <summary>
    /// The sharpness of one display: 4 + 4 + 4 + 4 = 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKGetDisplaySharpnessData
    {
        /// <summary>
        /// The Display id
        /// </summary>
        public int DisplayUID;

        /// <summary>
        /// Is sharpness supported by the display
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool Supported;

        /// <summary>
        /// Is sharpness enabled
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;

        /// <summary>
        /// The intensity, 0 to 100
        /// </summary>
        public int SharpnessIntensity;
    }
}
