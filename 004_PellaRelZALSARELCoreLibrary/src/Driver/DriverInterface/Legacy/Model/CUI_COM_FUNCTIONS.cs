/*
 * Declares the codes and the one argument layout for a legacy command interface. These are a
 * function-code list, code sets for CPU, display, HDCP version, mode restriction, platform, port
 * and product family, and a packed struct. The struct carries a value name, up to 2048 bytes of
 * binary data, and a size, a status and a registry location code. The enums carry no behaviour of
 * their own. Most are numbered partly or wholly by position, so their numbers depend on member
 * order.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    /// <summary>
    /// Members before the jump are numbered by position from 0, so SB_ESC_GET_DP_LEAF_INFO is 45,
    /// and inserting a member there shifts every later value up to the jump.
    /// </summary>
    public enum CUI_COM_FUNCTIONS : uint
    {
        COM_ESC_DETECT_DEVICE,
        COM_ESC_POWER_CONSERVATION,
        COM_ESC_GET_VALID_CONFIGS,
        COM_ESC_CONVERT_RR_RATIONAL,
        COM_ESC_QUERY_MODE_TABLE,
        COM_ESC_VALIDATE_OR_ADVISE_CONFIG_OR_MODE,
        COM_ESC_SET_S3D_MODE,
        COM_ESC_GET_S3D_CAPS,
        COM_ESC_GET_SET_DISPLAY_POWER_STATE,
        COM_ESC_GET_SET_AUDIO_DATA,
        COM_ESC_MODE_SET_NOTIFY,
        COM_ESC_SET_BEZEL,
        COM_ESC_GET_BEZEL,
        COM_ESC_ENABLE_DISABLE_COLLAGE,
        COM_ESC_SMART_FRAME,
        COM_ESC_GET_PANELFIT,
        COM_ESC_GET_EVENTS,
        COM_ESC_GET_SET_COLORSPACE,
        COM_ESC_GET_SET_CSC_COEFFICIENTS,
        COM_ESC_QUERY_COMPENSATION_IN_TOPOLOGY,
        COM_ESC_QUERY_ROTATION_IN_TOPOLOGY,
        COM_ESC_QUERY_CURRENT_CONFIG,
        COM_ESC_QUERY_PREF_MODE_IN_TOPOLOGY,
        COM_ESC_SET_GAMMA,
        COM_ESC_GET_LAST_APPLIED_GAMMA,
        COM_ESC_GET_DEFAULT_GAMMA,
        COM_ESC_CUI_REGISTRY_DWORD,
        COM_ESC_CUI_REGISTRY_BINARY,
        COM_ESC_NVHG_GET_SET_DATA,
        COM_ESC_NVHG_GET_SET_SCALING,
        COM_ESC_GET_CURRENT_IGPU_STATUS_TPVTYPE, //NVIDIA IGPU ESCAPES
        COM_ESC_ROTATION_NOTIFICATION_FOR_KVM,
        COM_ESC_GET_SET_HW_3DLUT,
        COM_ESC_GET_CURSOR_SHAPE,
        COM_ESC_GET_SET_VRR,
        SB_ESC_SET_CUSTOM_SCALING,   //This is deprecated from IGCL.DLL interface. But this would be used for ODD
        SB_ESC_GET_SET_DISPLAY_PARAM,
        SB_ESC_I2C_ACCESS,
        SB_ESC_ATOMIC_I2C_ACCESS,
        SB_ESC_AUX_ACCESS,
        SB_ESC_ADD_CUSTOM_MODE,
        SB_ESC_GET_CUSTOM_MODES,
        SB_ESC_REMOVE_CUSTOM_MODE,
        SB_ESC_GET_COMPLETE_DP_TOPOLOGY,
        SB_ESC_SET_DP_TOPOLOGY,
        SB_ESC_GET_DP_LEAF_INFO,
        /* 200 : Only used internally by IGCC/CUI service for system info querry*/
        COM_ESC_GET_EDID = 200,
        /// <summary>
        /// Numbering restarts from COM_ESC_GET_EDID = 200, so this member is 201 and
        /// MAX_CUI_COM_FUNCTIONS is 209. No member takes values 46 to 199, so MAX is not a member
        /// count.
        /// </summary>
        COM_ESC_GET_SYSTEM_INFO,
        SB_ESC_QUERY_DISPLAY_DETAILS,
        SB_ESC_GET_SET_LOCK_DISPLAY_CONFIG,
        COM_ESC_GET_SET_REMOVE_SCALING_IN_OS_MODELIST,
        COM_ESC_HOT_PLUG_VIRTUAL_DISPLAY,
        COM_ESC_BLOCK_VIRTUAL_DISPLAY_CAPTURE,
        COM_ESC_GET_VERSION,
        COM_ESC_GET_SET_OVERRIDE_OUTPUT_FORMAT,
        MAX_CUI_COM_FUNCTIONS,
    };

    /// <summary>
    /// Numbered 0 to 15 with no gaps and without the CORE, VPRO or COREX kinds, so names shared
    /// with INTEL_CPUTYPE can carry other numbers, for example CUI_ESC_CPU_M3 is 12 where CPU_M3 is
    /// 19.
    /// </summary>
    public enum CUI_ESC_CPU_ID : uint //PiperLakeFusion: adding a possible value : CUI_ESC_CPU_MEDIA_SERVER = 15
    {
         CUI_ESC_CPU_UNDEFINED = 0,
         CUI_ESC_CPU_CORE_I3 = 1,
         CUI_ESC_CPU_CORE_I5 = 2,
         CUI_ESC_CPU_CORE_I7 = 3,
         CUI_ESC_CPU_PENTIUM = 4,
         CUI_ESC_CPU_CELERON = 5,
         CUI_ESC_CPU_SUPER_SKU = 6,
         CUI_ESC_CPU_ATOM = 7,
         CUI_ESC_CPU_WS = 8,
         CUI_ESC_CPU_SERVER = 9,
         CUI_ESC_CPU_MB_WORKSTATION = 10,
         CUI_ESC_CPU_DT_WORKSTATION = 11,
         CUI_ESC_CPU_M3 = 12,
         CUI_ESC_CPU_M5 = 13,
         CUI_ESC_CPU_M7 = 14,
         CUI_ESC_CPU_MEDIA_SERVER = 15,
    };

    [Flags]
    public enum CUI_ESC_DISPLAY_TYPE
    {
         CUI_ESC_NULL_DISPLAY_TYPE      = 0,
         CUI_ESC_CRT_TYPE               = 1 << 0,
         CUI_ESC_RESERVED_TYPE          = 1 << 1,
         CUI_ESC_DFP_TYPE               = 3,
         CUI_ESC_LFP_TYPE               = 4,
         CUI_ESC_MAX_DISPLAY_TYPES      = 4,
    };

    public enum CUI_ESC_HDCP_VERSION
    {
        CUI_ESC_INVALIDHDCPVERSION = 0,
        CUI_ESC_HDCP1_4,
        CUI_ESC_HDCP2_2
    };

    public enum CUI_ESC_MODE_ENUM_RESTRICTIONS
    {
        CUI_ESC_PLATFORM_RESTRICTION = 0,
        CUI_ESC_DONGLE_RESTRICTION
    };

    public enum CUI_ESC_PLATFORM_TYPE : uint
    {
        CUI_ESC_PLATFORM_NONE          = 0x0,
        CUI_ESC_PLATFORM_DESKTOP       = 0x1,
        CUI_ESC_PLATFORM_MOBILE        = 0x2,
        CUI_ESC_PLATFORM_TABLET
	= 0x3,
        /// <summary>
        /// Set to 0xFF rather than the OR of the three kinds, which would give 3, the same as
        /// CUI_ESC_PLATFORM_TABLET. So compare against it for equality rather than testing bits.
        /// </summary>
        CUI_ESC_PLATFORM_ALL           = 0xFF,
    };

    public enum CUI_ESC_PORT_TYPES
    {
        /// <summary>
        /// Starting at -1 makes CUI_ESC_ANALOG_PORT 0 and numbers the rest by position. That makes
        /// CUI_ESC_VIRTUALDVI_PORT 33 and CUI_ESC_MAX_PORTS 34, the number of members from 0 to 33.
        /// Adding a port before MAX_PORTS raises that number.
        /// </summary>
        CUI_ESC_NULL_PORT_TYPE = -1,
        CUI_ESC_ANALOG_PORT,
        CUI_ESC_DVOA_PORT,
        CUI_ESC_DVOB_PORT,
        CUI_ESC_DVOC_PORT,
        CUI_ESC_DVOD_PORT,
        CUI_ESC_LVDS_PORT,
        CUI_ESC_INTDPE_PORT,
        CUI_ESC_INTHDMIB_PORT,
        CUI_ESC_INTHDMIC_PORT,
        CUI_ESC_INTHDMID_PORT,
        CUI_ESC_INT_DVI_PORT,
        CUI_ESC_INTDPA_PORT,
        CUI_ESC_INTDPB_PORT,
        CUI_ESC_INTDPC_PORT,
        CUI_ESC_INTDPD_PORT,
        CUI_ESC_TPV_PORT,
        CUI_ESC_INTMIPIA_PORT,
        CUI_ESC_INTMIPIC_PORT,
        CUI_ESC_WIGIG_PORT,
        CUI_ESC_DVOF_PORT,   //WiDi needs DVOF
        CUI_ESC_INTHDMIF_PORT,
        CUI_ESC_INTDPF_PORT,
        CUI_ESC_DVOE_PORT,
        CUI_ESC_INTHDMIE_PORT,
        CUI_ESC_INTDPG_PORT,
        CUI_ESC_DVOG_PORT,
        CUI_ESC_INTHDMIG_PORT,
        CUI_ESC_INTDPH_PORT,
        CUI_ESC_DVOH_PORT,
        CUI_ESC_INTHDMIH_PORT,
        CUI_ESC_INTDPI_PORT,
        CUI_ESC_DVOI_PORT,
        CUI_ESC_INTHDMII_PORT,
        CUI_ESC_VIRTUALDVI_PORT,
        CUI_ESC_MAX_PORTS, //Do not modify this because this has to be equal to the supported no. of ports of pipe/transcoder.
    };

    /// <summary>
    /// Values 18 to 30 match GFX_PRODUCT_FAMILY name for name, but from 31 they differ:
    /// CUI_ESC_TIGERLAKE_LP is 31 while IGFX_TIGERLAKE_LP is 32. Convert between the two by name,
    /// not by a numeric cast.
    /// </summary>
    public enum CUI_ESC_PRODUCT_FAMILY : uint
    {
         CUI_ESC_UNKNOWN = 0,
         CUI_ESC_SKYLAKE = 18,
         CUI_ESC_KABYLAKE = 19,
         CUI_ESC_COFFEELAKE = 20,
         CUI_ESC_WILLOWVIEW = 21,
         CUI_ESC_BROXTON = 22,
         CUI_ESC_GEMINILAKE = 23,
         CUI_ESC_GLENVIEW = 24,
         CUI_ESC_GOLDWATERLAKE = 25,
         CUI_ESC_CANNONLAKE = 26,
         CUI_ESC_CNX_G = 27,
         CUI_ESC_ICELAKE = 28,
         CUI_ESC_ICELAKE_LP = 29,
         CUI_ESC_LAKEFIELD = 30,
         CUI_ESC_TIGERLAKE_LP = 31,
         CUI_ESC_TIGERLAKE_HP = 32,
         /// <summary>
         /// Implicit, so it is 33, one past CUI_ESC_TIGERLAKE_HP.
         /// </summary>
         CUI_ESC_MAX_PRODUCT,
         CUI_ESC_GENNEXT = 0x7FFFFFFE,
    };

    /// <summary>
    /// With CharSet.Unicode and Pack = 1, the layout is 2 bytes of Action, 128 bytes of name (64
    /// UTF-16 chars) and 2048 buffer bytes. Three 4-byte fields follow, for 2190 bytes in all, and
    /// dwSize sits at offset 2178.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct CUI_ESC_REGISTRY_BINARY_ARGS
    {
        public ushort Action;
        /// <summary>
        /// Marshals at most 63 characters plus a terminating null, and a longer name is cut short.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string pwszValueName;
        /// <summary>
        /// Allocate exactly 2048 bytes before marshalling, because a shorter array makes the
        /// marshaler throw.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public byte[] buffer;
        public uint dwSize;
        public uint Status; //Status of operation
        public CUI_ESC_REG_LOC eLocation; //Registry Location where register to be stored
    };
}
