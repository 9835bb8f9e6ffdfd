using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// The valid escape codes 
    /// </summary>
    public enum PC_ESCAPE_OPERATION : uint
    {
        /// <summary>
        /// Codes travel to the driver as uint numbers, so existing members must keep their values;
        /// MAX_OPERATIONS is implicitly 37, one past the last code.
        /// </summary>
        PC_ESCAPE_UNKNOWN = 0,
        PC_ESCAPE_CHANGE_FREQUENCY = 1,
        PC_ESCAPE_GET_PLATFORM_FREQ_RANGE = 2,
        PC_ESCAPE_SET_DRIVER_FREQ_RANGE = 3,
        PC_ESCAPE_GET_NUM_OF_SUPPORTED_FREQUENCIES = 4,
        PC_ESCAPE_GET_SUPPORTED_FREQUENCIES = 5,
        PC_ESCAPE_SLICE_SHUTDOWN = 6,
        PC_ESCAPE_ACCESS_IOSF_REGISTER = 7,
        PC_ESCAPE_GET_DFPS_INFO = 8,
        PC_ESCAPE_GET_IPS_PCODE_SUPPORT = 9,
        PC_ESCAPE_OVERRIDE_POWER_GATING = 10,
        PC_ESCAPE_GET_POWER_GATING_METRICS = 11,
        PC_ESCAPE_GET_BURST_TURBO_INFO = 12,
        PC_ESCAPE_GET_POWER_GATING_CAPABILITY = 13,
        PC_ESCAPE_SLPM_SET_PARAMETER = 14,
        PC_ESCAPE_SLPM_UNSET_PARAMETER = 15,
        PC_ESCAPE_SLPM_GET_PARAMETER = 16,
        PC_ESCAPE_SLPM_DUMP_STATE_UNUSED = 17,
        PC_ESCAPE_SLPM_SEND_EVENT = 18,
        PC_ESCAPE_SLPM_RESET_PROFILING_UNUSED = 19,
        PC_ESCAPE_ACCESS_GTMMIO_REGISTER = 20,
        PC_ESCAPE_ACCESS_PCU_MAILBOX = 21,
        PC_ESCAPE_ACCESS_MSR = 22,
        PC_ESCAPE_GET_FREQ_AND_BACKLIGHT_INFO = 23,
        PC_ESCAPE_GET_FEATURE_STATE = 24,
        PC_ESCAPE_SET_FEATURE_STATE = 25,
        PC_ESCAPE_DUMP_POWER_DATA = 26,
        PC_ESCAPE_WRITE_PCU_MBX = 27,
        PC_ESCAPE_READ_PCU_MBX = 28,
        PC_ESCAPE_OVERRIDE_ALS_INFO = 29,
        PC_ESCAPE_RUN_POWER_MAX_ULT = 30,
        PC_ESCAPE_SLPM_PERF_MODE_CHANGE = 31,
        PC_ESCAPE_GET_SLPM_STATE = 32,
        PC_ESCAPE_USER_POLICY_EVENT = 33,
        PC_ESCAPE_DPTF_HANDLER = 34,
        PC_ESCAPE_IGCC_REGISTER_EVENT = 35, //IGCC
        PC_ESCAPE_IGCC_REGISTER_EVENT_DUMMY = 36, //IGCC
        PC_ESCAPE_MAX_OPERATIONS
    }

    /// <summary>
    /// Values are implicit (0 to 6), so inserting a member would renumber every later error.
    /// </summary>
    public enum PC_ESCAPE_ERROR_TYPE : uint
    {
        PC_ESCAPE_NO_ERROR = 0,                            // Used by KMD to initialize 
        PC_ESCAPE_INVALID_PARAMETER,                       // Parameter specified by client/KMPM is wrong.
        PC_ESCAPE_OUT_OF_BOUNDS,                           // Failed because parameter specified is out of bounds
        PC_ESCAPE_OPERATION_NOT_IMPLEMENTED,               // Failed because operation is not implemented
        PC_ESCAPE_PLATFORM_NOT_SUPPORTED,                  // Failed because feature is not implemented on this
                                                           // platform; KMD can choose to set this error code if the operation is not implemented on this platform. Client can query for platform support info and pick these options.
        PC_ESCAPE_FEATURE_NOT_SUPPORTED,                   // Failed because feature is not supported on this platform
        PC_ESCAPE_UNKNOWN_ERROR                            // Failed due to unknown error 
    }

    /// <summary>
    /// A general structure for usage with the various escape operations
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct KM_ESCAPE_INFO
    {
        public GFX_ESCAPE_HEADER_VER_2 Header;
        public KM_ESCAPE_OPERATION EscapeOperation;
        public NativeMethods.NTStatus EscapeErrorType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst =200)]
        public byte[] EscapeData;
    }

    //IGCC
    public enum GFX_ESCAPE_CODE_T : uint
    {
        /// <summary>
        /// DISPLAY_CONTROL and CUICOM_CONTROL share the value 1; ToString on 1 may return either
        /// name, and a switch cannot list both as cases.
        /// </summary>
        GFX_ESCAPE_CODE_DEBUG_CONTROL = 0,
        GFX_ESCAPE_DISPLAY_CONTROL = 1,
        GFX_ESCAPE_CUICOM_CONTROL = 1,          // Gen4 only; disabled
        GFX_ESCAPE_GMM_CONTROL = 2,         // D3D Only
        GFX_ESCAPE_CAMARILLO_CONTROL = 3,       // Gen4 only; disabled
        GFX_ESCAPE_ROTATION_CONTROL = 4,        // Not supported currently!
        GFX_ESCAPE_PAVP_CONTROL = 5,        // PAVP Related
        GFX_ESCAPE_UMD_GENERAL_CONTROL = 6,     // general escape; not related to a particular component
        GFX_ESCAPE_RESOURCE_CONTROL = 7,        // Analogous to GMM escape but for software interface
        GFX_ESCAPE_SOFTBIOS_CONTROL = 8,        // Used by SoftBIOS
        GFX_ESCAPE_ACPI_CONTROL = 9,            // Used by Y-state
        GFX_ESCAPE_CODE_KM_DAF = 10,            // Used to pass VBIOS request to KMD
        GFX_ESCAPE_CODE_PERF_CONTROL = 11,      // Used for communication with KMD
        GFX_ESCAPE_IGPA_INSTRUMENTATION_CONTROL = 12,       // Used for exposing command buffer syncs & submits in D3D9 & D3D10
        GFX_ESCAPE_CODE_OCA_TEST_CONTROL = 13,      // Not supported currently! For OCA test
        GFX_ESCAPE_AUTHCHANNEL = 14,            // Not supported currently! Used only for NDA solution on Android L
        GFX_ESCAPE_SHARED_RESOURCE = 15,        // subclass to GFX_ESCAPE_GMM_CONTROL
        GFX_ESCAPE_PWRCONS_CONTROL = 16,    // Power consumption DDI
        GFX_ESCAPE_KMD = 17,            // Test Escape
        GFX_ESCAPE_DDE = 18,            // DDE Escape   
        GFX_ESCAPE_IFFS = 19,            // Intelligent Flexible Frame Speed Escape code
        GFX_ESCAPE_TOOLS_CONTROL = 20,  // Vulkan* tools (e.g. validation layers) external control
        GFX_ESCAPE_ULT_FW = 21,            // ULT FW Escape
        GFX_ESCAPE_HDCP_SRVC = 22,          // HDCP service Escape
        GFX_ESCAPE_KM_GUC = 23,             // KM GuC Escape
        GFX_ESCAPE_EVENT_PROFILING = 24,    // Event Profiling Escape
        GFX_ESCAPE_WAFTR = 25,               // WAFTR Escape
        GFX_ESCAPE_KM_GUC_INTERNAL = 26,     // KM GuC Internal Escape
        GFX_ESCAPE_PSMI = 27,                // PSMI Escape
        // reserve range for non-GMM and non-PAVP
        GFX_ESCAPE_PERF_STATS = 100,    // Perf statistics
        GFX_ESCAPE_SW_DECRYPTION = 101,  // SW Decrytion Escape code added for BXT
        GFX_ESCAPE_CHECK_PRESENT_DURATION_SUPPORT = 102, // Used for Present Duration detection
        GFX_ESCAPE_GET_DISPLAYINFO_ESCAPE = 103, //Used for getting Platform/Graphics/
                                                 //Display/Sensor/DDI Escape info - PWR_FEAT & MSDI
        GFX_ESCAPE_VIRTUAL_DISPLAYS = 104,
        GFX_ESCAPE_SECURESPRITE_BANDWIDTH = 105,

        GFX_ESCAPE_MISC = 106,                // Miscellaneus Escape
        /// <summary>
        /// Implicitly 107; codes 28 to 99 have no member, so this marks the end rather than
        /// counting codes.
        /// </summary>
        GFX_MAX_ESCAPE_CODES,    // end
    }

    // Specifies the current platform that this instance is running on.
    public enum PLATFORM_TYPE
    {
        /// <summary>
        /// Values are plain numbers, not bit flags: TABLET (3) equals DESKTOP | MOBILE, so HasFlag
        /// tests give wrong answers. ALL is the single value 0xFF.
        /// </summary>
        PLATFORM_NONE = 0x00,
        PLATFORM_DESKTOP = 0x01,
        PLATFORM_MOBILE = 0x02,
        PLATFORM_TABLET = 0x03,
        PLATFORM_ALL = 0xFF
    }

    public enum INTEL_CPUTYPE
    {
        /// <summary>
        /// Zero is CPU_UNDEFINED, so default(INTEL_CPUTYPE) and an unset field read as undefined.
        /// </summary>
        CPU_UNDEFINED = 0,
        CPU_CORE_I3 = 1,
        CPU_CORE_I5 = 2,
        CPU_CORE_I7 = 3,
        CPU_PENTIUM = 4,
        CPU_CELERON = 5,
        CPU_CORE = 6,
        CPU_VPRO = 7,
        CPU_SUPER_SKU = 8,
        CPU_ATOM = 9,
        CPU_CORE1 = 10,
        CPU_CORE2 = 11,
        CPU_WS = 12,
        CPU_SERVER = 13,
        CPU_CORE_I5_I7 = 14,
        CPU_COREX1_4 = 15,
        CPU_ULX_PENTIUM = 16,
        CPU_MB_WORKSTATION = 17,
        CPU_DT_WORKSTATION = 18,
        CPU_M3 = 19,
        CPU_M5 = 20,
        CPU_M7 = 21,
        CPU_MEDIA_SERVER = 22
    }

    /// <summary>
    /// default(GFX_GT_TYPE) is GTTYPE_GT1 because GT1 is 0, so an unset value cannot be told from
    /// GT1. Numeric order does not follow tier (GT0 is 11), so these values should not be compared
    /// with &lt; or &gt;.
    /// </summary>
    public enum GFX_GT_TYPE
    {
        GTTYPE_GT1 = 0,
        GTTYPE_GT2 = 1,
        GTTYPE_GT2_FUSED_TO_GT1 = 2,
        GTTYPE_GT2_FUSED_TO_GT1_6 = 3,
        GTTYPE_GTL = 4,
        GTTYPE_GTM = 5,
        GTTYPE_GTH = 6,
        GTTYPE_GT1_5 = 7,
        GTTYPE_GT1_75 = 8,
        GTTYPE_GT3 = 9,
        GTTYPE_GT4 = 10,
        GTTYPE_GT0 = 11,
        GTTYPE_GTA = 12,
        GTTYPE_GTC = 13,
        GTTYPE_GTX = 14,
        GTTYPE_GT2_5 = 15,
        GTTYPE_GT3_5 = 16,
        GTTYPE_GT0_5 = 17,
        GTTYPE_UNDEFINED = 18, //For catching unexpected values--Currently the GT type would only be 1~7,agreed with escape code owner
    }

    public enum GFX_PRODUCT_FAMILY : uint
    {
        IGFX_UNKNOWN = 0,
        IGFX_GRANTSDALE_G = 1,
        IGFX_ALVISO_G = 2,
        IGFX_LAKEPORT_G = 3,
        IGFX_CALISTOGA_G = 4,
        IGFX_BROADWATER_G = 5,
        IGFX_CRESTLINE_G = 6,
        IGFX_BEARLAKE_G = 7,
        IGFX_CANTIGA_G = 8,
        IGFX_CEDARVIEW_G = 9,
        IGFX_EAGLELAKE_G = 10,
        IGFX_IRONLAKE_G = 11,
        IGFX_GT = 12,
        IGFX_IVYBRIDGE = 13,
        IGFX_HASWELL = 14,
        IGFX_VALLEYVIEW = 15,
        IGFX_BROADWELL = 16,
        IGFX_CHERRYVIEW = 17,
        IGFX_SKYLAKE = 18,
        IGFX_KABYLAKE = 19,
        IGFX_COFFEELAKE = 20,
        IGFX_WILLOWVIEW = 21,
        IGFX_BROXTON = 22,
        IGFX_GEMINILAKE = 23,
        IGFX_GLENVIEW = 24,
        IGFX_GOLDWATERLAKE = 25,
        IGFX_CANNONLAKE = 26,
        IGFX_CNX_G = 27,
        IGFX_ICELAKE = 28,
        IGFX_ICELAKE_LP = 29,
        IGFX_LAKEFIELD = 30,
        IGFX_JASPERLAKE = 31,
        /// <summary>
        /// Alias of 31; converting 31 to a string may yield either JASPERLAKE or ELKHARTLAKE.
        /// </summary>
        IGFX_ELKHARTLAKE = IGFX_JASPERLAKE,
        IGFX_TIGERLAKE_LP = 32,
        IGFX_TIGERLAKE_HP = 33,
        IGFX_RYEFIELD = 34,
        IGFX_DG1 = 35,
        IGFX_ROCKETLAKE = 36,
        IGFX_37 = 37,
        IGFX_38 = 38,
        IGFX_39 = 39,
        IGFX_40 = 40,
        IGFX_41 = 41,
        IGFX_42 = 42,
        IGFX_43 = 43,
        /// <summary>
        /// Values 44 to 1270 have no member; Enum.IsDefined returns false for them, while casts
        /// still accept them.
        /// </summary>
        IGFX_1271 = 1271,
        IGFX_MAX_PRODUCT = 1272,
        IGFX_GENNEXT = 0x7FFFFFFE,
        /// <summary>
        /// The largest value stays at 0x7FFFFFFF, so every member also fits a signed 32-bit field.
        /// </summary>
        PRODUCT_FAMILY_FORCE_ULONG = 0x7FFFFFFF
    }
}
