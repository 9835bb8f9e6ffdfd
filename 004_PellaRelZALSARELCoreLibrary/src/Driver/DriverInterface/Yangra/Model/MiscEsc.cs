/*
 * Value sets for a miscellaneous escape: operation codes for registry access or system info, plus
 * CPU type and GT type codes, all unsigned 32-bit.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Codes run without gaps from 0x00, undefined, to 0x16, so each value matches its position and
    /// a zeroed field reads as undefined.
    /// </summary>
    public enum MISC_ESC_CPUTYPE : uint
    {
        MISC_ESC_CPU_UNDEFINED = 0x00000000,
        MISC_ESC_CPU_CORE_I3 = 0x00000001,
        MISC_ESC_CPU_CORE_I5 = 0x00000002,
        MISC_ESC_CPU_CORE_I7 = 0x00000003,
        MISC_ESC_CPU_PENTIUM = 0x00000004,
        MISC_ESC_CPU_CELERON = 0x00000005,
        MISC_ESC_CPU_CORE = 0x00000006,
        MISC_ESC_CPU_VPRO = 0x00000007,
        MISC_ESC_CPU_SUPER_SKU = 0x00000008,
        MISC_ESC_CPU_ATOM = 0x00000009,
        MISC_ESC_CPU_CORE1 = 0x0000000a,
        MISC_ESC_CPU_CORE2 = 0x0000000b,
        MISC_ESC_CPU_WS = 0x0000000c,
        MISC_ESC_CPU_SERVER = 0x0000000d,
        MISC_ESC_CPU_CORE_I5_I7 = 0x0000000e,
        MISC_ESC_CPU_COREX1_4 = 0x0000000f,
        MISC_ESC_CPU_ULX_PENTIUM = 0x00000010,
        MISC_ESC_CPU_MB_WORKSTATION = 0x00000011,
        MISC_ESC_CPU_DT_WORKSTATION = 0x00000012,
        MISC_ESC_CPU_M3 = 0x00000013,
        MISC_ESC_CPU_M5 = 0x00000014,
        MISC_ESC_CPU_M7 = 0x00000015,
        MISC_ESC_CPU_MEDIA_SERVER = 0x00000016 // MIneral Hill Server Product
    }

    /// <summary>
    /// Implicit values: REGISTRY_RW is 0, GET_SYSTEM_INFO is 1, and MISC_ESC_MAX is 2, the count of
    /// operations.
    /// </summary>
    public enum MISC_ESC_OP_CODE : uint
    {
        MISC_ESC_REGISTRY_RW,
        MISC_ESC_GET_SYSTEM_INFO,
        MISC_ESC_MAX
    }

    /// <summary>
    /// Values follow position, not size: GT1 is 0 and GT3 is 9, so a zeroed field reads as GT1
    /// rather than UNDEFINED.
    /// </summary>
    public enum MISC_ESC_GTTYPE : uint
    {
        MISC_ESC_GTTYPE_GT1,
        MISC_ESC_GTTYPE_GT2,
        MISC_ESC_GTTYPE_GT2_FUSED_TO_GT1,
        MISC_ESC_GTTYPE_GT2_FUSED_TO_GT1_6,
        MISC_ESC_GTTYPE_GTL,
        MISC_ESC_GTTYPE_GTM,
        MISC_ESC_GTTYPE_GTH,
        MISC_ESC_GTTYPE_GT1_5,
        MISC_ESC_GTTYPE_GT1_75,
        MISC_ESC_GTTYPE_GT3,
        MISC_ESC_GTTYPE_GT4,
        /// <summary>
        /// GT0 is 11 and GT0_5 is 17, after larger types, so comparing values does not order GT
        /// sizes.
        /// </summary>
        MISC_ESC_GTTYPE_GT0,
        MISC_ESC_GTTYPE_GTA,
        MISC_ESC_GTTYPE_GTC,
        MISC_ESC_GTTYPE_GTX,
        MISC_ESC_GTTYPE_GT2_5,
        MISC_ESC_GTTYPE_GT3_5,
        MISC_ESC_GTTYPE_GT0_5,
        /// <summary>
        /// UNDEFINED is 18, the last value; adding any member above it changes this code.
        /// </summary>
        MISC_ESC_GTTYPE_UNDEFINED
    }
}
