using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// SetupDiGetClassDevs flags.
    /// </summary>
    [Flags]
    public enum DigCodes : uint
    {
        DIGCF_PRESENT = 0x00000002,
        DIGCF_DEVICEINTERFACE = 0x00000010
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVINFO_DATA
    {
        public int cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVICE_INTERFACE_DATA
    {
        public int cbSize;
        public Guid InterfaceClassGuid;
        public uint Flags;
        public IntPtr Reserved;
    }

    /// <summary>
    /// cbSize is the size of the fixed part only (8 on 64-bit), not of the whole struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
        public int cbSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DevicePath;
    }
}
