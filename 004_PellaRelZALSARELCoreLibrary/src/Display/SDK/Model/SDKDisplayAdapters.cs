using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// The packed record GetDisplayAdapters returns: the number of displays, then 50 fixed slots
    /// of which the first DisplayCount are filled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKDisplayAdapters
    {
        /// <summary>
        /// Number of filled slots in Adapters
        /// </summary>
        public int DisplayCount;

        /// <summary>
        /// Each display with its adapter and mode table
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public SDKDisplayAdapter[] Adapters;
    }
}
