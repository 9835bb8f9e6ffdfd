using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Answer of the system information escape (major code 106, minor code 1): platform, graphics
    /// memory, OS support, the SKU feature bits, the GOP version as UTF-16 text and whether the
    /// platform supports S0ix (connected standby).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct MISC_ESC_GET_SYSTEM_INFO_ARGS
    {
        public MISC_ESC_PLATFORM_INFO PlatformInfo;
        public MISC_ESC_DVMT_MEM_SIZE dvmtMemSize;
        public MISC_ESC_OS_INFO OSInfo;
        public uint FeatureList;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] GopVersion;
        public byte IsS0ixCapable;
    }

    /// <summary>
    /// Graphics memory sizes in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MISC_ESC_DVMT_MEM_SIZE
    {
        public uint MinVidMemSize;
        public uint MaxVidMemSize;
        public uint InUseVidMemSize;
        public uint SystemMemTotal;
    }

    /// <summary>
    /// VMSSupport is 1 when supported.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MISC_ESC_OS_INFO
    {
        public uint WDDMVer;
        public byte VMSSupport;
    }
}
