using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    /// <summary>
    /// Answer of the system information escape: graphics memory, OS support, the VBIOS or GOP
    /// version, chipset and CPU, and the SKU feature bits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct CUI_ESC_GET_SYSTEM_INFO_ARGS
    {
        public GCPDVMTMemSize dvmtMemSize;
        public CUI_ESC_OS_INFO stOSInfo;
        public CUI_ESC_BIOS_GOP_INFO stBiosGopInfo;
        public CUI_ESC_CHIPSET_INFO stChipSetInfo;
        public CUI_ESC_CPU_INFO stCPUInfo;
        public uint ulskuFeatureList;
    }

    /// <summary>
    /// bVMSSupport is 1 when supported.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CUI_ESC_OS_INFO
    {
        public uint ulWDDMVer;
        public byte bVMSSupport;
    }

    /// <summary>
    /// The version text: ASCII for a VBIOS version, UTF-16 for a GOP version.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CUI_ESC_BIOS_GOP_INFO
    {
        public CUI_ESC_VERSION_TYPE versionType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] ucBuildNum;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CUI_ESC_CHIPSET_INFO
    {
        public CUI_ESC_PLATFORM_TYPE ePlatformType;
        public CUI_ESC_PRODUCT_FAMILY eChipsetFamily;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct CUI_ESC_CPU_INFO
    {
        public CUI_ESC_CPU_ID eCPU_ID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string wcAdpterType;
    }
}
