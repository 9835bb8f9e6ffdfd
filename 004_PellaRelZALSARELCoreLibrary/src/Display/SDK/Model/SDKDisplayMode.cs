using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Element of the fixed 250-entry mode tables in SDKDisplayAdapter. Its packed size is
    /// multiplied by 250 in every adapter record, so adding or resizing a field here moves every
    /// field that follows ModeTables.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKDisplayMode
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
        /// Intericed
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool Interlaced;

        /// <summary>
        /// Scrolling rotation - IDDC Specific and may not be supported is WDDM drivers supported
        /// </summary>
        public DCRotation Orientation;

        /// <summary>
        /// Scaling type of mode
        /// </summary>
        public DCScaling Scaling;

        /// <summary>
        /// Indicates the scaling information only to not miss when not native
        /// </summary>
        public ScalingType SupportedScaling;

        /// <summary>
        /// Custom one?
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsCustom;

        /// <summary>
        /// Portrait one?
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool PortraitMode;
    }
}
