namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    using System;

    /// <summary>
    /// Only bit 0 matters: clear reads, set writes, so GET is the zero value and
    /// HasFlag(KPE_GET_HANDLER) is always true.
    /// </summary>
    [Flags]
    public enum KPE_OPERATION
    {
        // KPE general operations
        KPE_GET_HANDLER = 0x00000000,   // Setting bit0 set 0 means read functionality.
        KPE_SET_HANDLER = 0x00000001    // Setting bit0 set 1 means write functionality.
    }

    // KPE Data Type
    [Flags]
    public enum KPE_DATA_TYPE
    {
        KPE_DATA_UINT8 = 0x00000001,    // UINT8
        KPE_DATA_UINT16 = 0x00000002,    // UINT16
        KPE_DATA_UINT32 = 0x00000003,    // UINT32
        KPE_DATA_UINT64 = 0x00000004,    // UINT64
        KPE_DATA_GUID = 0x00000005,    // GUID
        KPE_DATA_TEMPERATURE = 0x00000006,    // Temperature
        KPE_DATA_BINARY = 0x00000007,    // Binary
        KPE_DATA_STRING = 0x00000008,    // String
        KPE_DATA_UNICODE = 0x00000009,    // Unicode
        /// <summary>
        /// Gaps are kept on purpose in the numbering: 0x0a, 0x15 to 0x17, 0x19 and 0x25 have no
        /// member, and members are not listed in value order (POINTER 0x12 follows HANDLE 0x14).
        /// </summary>
        KPE_DATA_INT8 = 0x0000000b,    // INT8
        KPE_DATA_INT16 = 0x0000000c,    // INT16
        KPE_DATA_INT32 = 0x0000000d,    // INT32
        KPE_DATA_INT64 = 0x0000000e,    // INT64
        KPE_DATA_REGISTER = 0x0000000f,    // Register type
        KPE_DATA_IPV4 = 0x00000010,    // IPv4 address
        KPE_DATA_IPV6 = 0x00000011,    // IPv6 address
        KPE_DATA_ENUM = 0x00000013,    // An enum inside a structure member
        KPE_DATA_HANDLE = 0x00000014,    // Windows HANDLE
        KPE_DATA_POINTER = 0x00000012,    // Pointer in bytes
        KPE_DATA_VOID = 0x00000018,    // No type or unknown
        KPE_DATA_POWER = 0x0000001a,    // Power in uWatt/mWatt
        KPE_DATA_QUALIFIER = 0x0000001c,    // Qualifier: Unsigned 32 bit value - 1 = text label -1 = null qualifier
        KPE_DATA_BIT = 0x0000001b,    // Bit: 32 bit value - shifted to 1
        KPE_DATA_PERCENT = 0x0000001d,    // Percent: Floating type
        KPE_DATA_INSTANCE = 0x0000001e,    // Instance
        KPE_DATA_TIME = 0x0000001f,    // Time: Unsigned 32 bit value in usec
        KPE_DATA_STRUCTURE = 0x00000020,    // Structure: Equivalent to a blob type
        KPE_DATA_DSP = 0x00000021,    // DSP Byte Code: Equivalent to a blob
        KPE_DATA_AUTO = 0x00000024,    // Needs to be auto detected and converted
        KPE_DATA_BLOB = 0x00000022, // for FLIP QUEUE/RENDERSTATE CACHE - Blob is dumped both in escape() as Binary and XML
        KPE_DATA_TABLE = 0x00000023, // For Aperture table / device hang callstack - output is only XML.
        KPE_DATA_XML = 0x00000026,    // XML Format
        KPE_DATA_DECIBEL = 0x00000027,    // Unit in decibel
        KPE_DATA_FREQUENCY = 0x00000028,    // Frequency
        KPE_DATA_ANGLE = 0x00000029,    // Angle
        KPE_DATA_JSON = 0x0000002A    // JSON format
    }
}
