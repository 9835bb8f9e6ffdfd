using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Mirrors the native adapter record byte for byte: Pack = 1 means no padding, so field order,
    /// types and every SizeConst must match the native side or all later fields are read from the
    /// wrong offset. Strings are UTF-16, so each 260-character name takes 520 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKDisplayAdapter
    {
        /// <summary>
        /// Multiple displays can be connected at the same time. This value helps track the no. of displays
        /// </summary>
        public uint DeviceIndex;

        /// <summary>
        /// The Display id of the active display
        /// </summary>
        public int DisplayUID;

        /// <summary>
        /// The Adapter id of the active Adapter
        /// </summary>
        public LUID AdapterID;

        /// <summary>
        /// The device name is assigned by windows OS
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string OSDeviceName;

        /// <summary>
        /// The Display name that is to be displayed in the PV
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DisplayName;

        /// <summary>
        /// is this device primary
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool Primary;

        /// <summary>
        /// Horizontal Location in the desktop space
        /// </summary>
        public int XPos;

        /// <summary>
        /// Vertical Location in the desktop space
        /// </summary>
        public int YPos;

        /// <summary>
        /// Is the device attached to the desktop
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool Active;

        /// <summary>
        /// The Adapter series based on its chipset. This will also determine if the adapter is an Intel one or not
        /// </summary>
        public CoreFamily GenCore;

        /// <summary>
        /// Indication that adapter is an Intel microchipset based adapter or not
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool IntelAdapter;

        /// <summary>
        /// The Display connector type
        /// </summary>
        public DCVideoOutputTechnology DisplayType;

        /// <summary>
        /// The number of display modes supported by the active display
        /// </summary>
        public int DisplayModesCount;

        /// <summary>
        /// An array of size 250 that will store all the display modes supported by the active display
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
        public SDKDisplayMode[] ModeTables;
    }
}
