using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// Buffer and array limits shared with the driver. MAX_PATH matches the 260-character SizeConst
    /// of the SDK string fields and MAX_DISPLAY_MODES_ARRAY_LENGTH matches the 250-entry mode
    /// arrays, so each pair must change together.
    /// </summary>
    public enum EscapeConst
    {
        MAX_PATH = 260,
        MAX_STRING_LENGTH = 50,
        MAX_ACTIVE_DISPLAYS = 3,
        MAX_REG_BUFFER_SIZE = 2048,
        STRING_MAX_SIZE = 256,
        MAX_ADAPTER_ARRAY_LENGTH = 50,
        MAX_DISPLAY_ADAPTER_ARRAY_LENGTH = 50,
        MAX_DISPLAY_MODES_ARRAY_LENGTH = 250,
        MAX_KMD_ESCAPE_DATA_SIZE = 200
    }

    /// <summary>
    /// Bit flags, so several errors can be combined in one value; test individual bits with HasFlag
    /// or a mask rather than comparing for equality. Success is bit 0x1, not zero, so a value of
    /// zero does not mean no error.
    /// </summary>
    [Flags]
    public enum EscapeError : uint
    {
        NO_ERROR = 0x00000001,                                      // NO Error
        ERROR_INVALID_SOURCE_ID = 0x00000002,                       // Invalid Source ID
        ERROR_INVALID_TARGET_ID = 0x00000004,                       // Invalid Target ID
        ERROR_INVALID_IMP_ORDINAL = 0x00000008,                     // Invalid IMPORDINAL
        ERROR_INVALID_MODE_INFO_TYPE = 0x00000010,                  // Invalid Mode type
        ERROR_INVALID_PINNED_MODE = 0X00000020,                     // Pinned Mode
        ERROR_NULL_TOPOLOGY = 0x00000040,                           // Topology is NULL
        ERROR_NO_PATHS = 0x00000080,                                // No Path
        ERROR_INVALID_DISPLAY_COMBINATION = 0x00000100,             // Invalid Display combination
        ERROR_MODES_NOT_COFUNCTIONAL = 0x00000200,                  // Modes are not co-functional
        ERROR_PATH_VALIDATION_FAILED = 0x00000400,                  // Path validation failed
        ERROR_TOPOLOGY_VALIDATION_FAILED = 0x000000800,             // Topology validation failed
        ERROR_VALIDATE_CFG_FAILED = 0x00001000,                     // Config validation failed
        ERROR_VALIDATE_MODE_FAILED = 0x00002000,                    // Mode validation failed
        ERROR_ADVISE_CFG_FAILED = 0x00004000,                       // Advise Config failed
        ERROR_ADVISE_MODE_FAILED = 0x00008000,                      // Mode advise failed
        ERROR_GET_CURRENT_CONFIG_FAILED = 0x00010000,               // Get Current config failed
        ERROR_QUERY_PATH_INDEX_NOT_FOUND = 0x00020000,              // Path index not found
        ERROR_OS_MODE_SET_ISSUE_WA = 0X00040000,                    // OS Mode switch issue WA not found
        ERROR_NO_MEMORY = 0x00080000,                               // NO memory
        ERROR_INVALID_PARAMETER = 0x00100000,                       // Invalid parameter
        ERROR_INVALID_IDDC_ROTATION_ANGLE = 0x00200000,             // IDDC Rotation failed
        ERROR_INVALID_ROTATION_ANGLE = 0x00400000,                  // Rotation failed
        ERROR_OS_INVALID_TRIED_WA = 0x00800000,                     // Tried WA - Invalid
        /// <summary>
        /// Shares the value 0x00400000 with ERROR_INVALID_ROTATION_ANGLE, so the two cannot be told
        /// apart once set, and converting that value to a string names only one of them.
        /// </summary>
        ERROR_INVALID_COLLAGE_COMBINATION = 0x00400000,             // Collage combination error
        ERROR_COLLAGE_NOT_SUPPPORTED = 0x02000000,                  // Collage not supported
    }

    /// <summary>
    /// Memory sizes as reported by the driver. The field comments give the source of each value; no
    /// unit is stated here.
    /// </summary>
    public struct GCPDVMTMemSize
    {
        public uint ulMinVidMemSize;    // Minimum Graphics Memory from PCI CFG
        public uint ulMaxVidMemSize;    // Preallocatd Graphics Memory from PCI CFG
        public uint ulInUseVidMemSize;  // Graphics allocation size from windows graphics management
        public uint ulSystemMemTotal;   // DRAM size - system memory
    }

    /// <summary>
    /// Default sequential layout, not packed like the SDK records; bool is marshalled as a 4-byte
    /// value unless stated otherwise.
    /// </summary>
    public struct GCPOSInfo
    {
        public uint WDDMVer;
        public bool VMSSupport;
    }

    /// <summary>
    /// Each trailing comment names the driver-side field the value is taken from. The strings have
    /// no MarshalAs, so for interop they are treated as pointers to native strings rather than
    /// inline buffers.
    /// </summary>
    public struct GCPPlatformInfo
    {
        public GFX_PRODUCT_FAMILY ProductFamily;        // IGFX_SKUINFO_STRING.Gen
        public PLATFORM_TYPE PlatformType;              // FeatureTable.Quasar
        public INTEL_CPUTYPE CPUType;                   // PciDeviceCFG[2].CPUType
        public uint DeviceID;                           // IGFX_SKUINFO_STRING.DeviceID
        public GFX_GT_TYPE GTType;                      // IGFX_SKUINFO_STRING.GTType
        public ushort RevID;                            // PciDeviceCFG[8].RevisionID
        public string AdapterString;                    // IGFX_SKUINFO_STRING.PtrGfxAdapterString
        public string ChipTypeString;                   // IGFX_SKUINFO_STRING.PtrGfxChipTypeString
        public byte MaxSupportedPipes;
    }
}
