/*
 * Declares uint codes for escape error results and escape operations, and a fixed-layout struct
 * for marshalling one escape request. The struct holds a header, an operation, a status and a
 * payload. The struct does not use the two enums declared beside it: its operation and status
 * fields use KM_ESCAPE_OPERATION and NTStatus.
 */
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// Backed by uint, with 0 for no error and 1 to 6 for the failure kinds, each value set
    /// explicitly.
    /// </summary>
    public enum PC_ESCAPE_ERROR_TYPE : uint {
        PC_ESCAPE_NO_ERROR                  = 0,
        PC_ESCAPE_INVALID_PARAMETER         = 1,
        PC_ESCAPE_OUT_OF_BOUNDS             = 2,
        PC_ESCAPE_OPERATION_NOT_IMPLEMENTED = 3,
        PC_ESCAPE_PLATFORM_NOT_SUPPORTED    = 4,
        PC_ESCAPE_FEATURE_NOT_SUPPORTED     = 5,
        PC_ESCAPE_UNKNOWN_ERROR             = 6,
    };

    /// <summary>
    /// Values are explicit and consecutive, so PC_ESCAPE_MAX_OPERATIONS, 37, equals the number of
    /// members before it, and any value below 37 is a listed operation.
    /// </summary>
    public enum PC_ESCAPE_OPERATION : uint
    {
        PC_ESCAPE_UNKNOWN                       = 0,
        PC_ESCAPE_CHANGE_FREQUENCY              = 1,
        PC_ESCAPE_GET_PLATFORM_FREQ_RANGE       = 2,
        PC_ESCAPE_SET_DRIVER_FREQ_RANGE         = 3,
        PC_ESCAPE_GET_NUM_OF_SUPPORTED_FREQUENCIES  = 4,
        PC_ESCAPE_GET_SUPPORTED_FREQUENCIES         = 5,
        PC_ESCAPE_SLICE_SHUTDOWN                    = 6,
        PC_ESCAPE_ACCESS_IOSF_REGISTER              = 7,
        PC_ESCAPE_GET_DFPS_INFO                     = 8,
        PC_ESCAPE_GET_IPS_PCODE_SUPPORT             = 9,
        PC_ESCAPE_OVERRIDE_POWER_GATING             = 10,
        PC_ESCAPE_GET_POWER_GATING_METRICS          = 11,
        PC_ESCAPE_GET_BURST_TURBO_INFO              = 12,
        PC_ESCAPE_GET_POWER_GATING_CAPABILITY       = 13,
        PC_ESCAPE_SLPM_SET_PARAMETER                = 14,
        PC_ESCAPE_SLPM_UNSET_PARAMETER              = 15,
        PC_ESCAPE_SLPM_GET_PARAMETER                = 16,
        PC_ESCAPE_SLPM_DUMP_STATE_UNUSED            = 17,
        PC_ESCAPE_SLPM_SEND_EVENT                   = 18,
        PC_ESCAPE_SLPM_RESET_PROFILING_UNUSED       = 19,
        PC_ESCAPE_ACCESS_GTMMIO_REGISTER            = 20,
        PC_ESCAPE_ACCESS_PCU_MAILBOX                = 21,
        PC_ESCAPE_ACCESS_MSR                        = 22,
        PC_ESCAPE_GET_FREQ_AND_BACKLIGHT_INFO       = 23,
        PC_ESCAPE_GET_FEATURE_STATE                 = 24,
        PC_ESCAPE_SET_FEATURE_STATE                 = 25,
        PC_ESCAPE_DUMP_POWER_DATA                   = 26,
        PC_ESCAPE_WRITE_PCU_MBX                     = 27,
        PC_ESCAPE_READ_PCU_MBX                      = 28,
        PC_ESCAPE_OVERRIDE_ALS_INFO                 = 29,
        PC_ESCAPE_RUN_POWER_MAX_ULT                 = 30,
        PC_ESCAPE_SLPM_PERF_MODE_CHANGE             = 31,
        PC_ESCAPE_GET_SLPM_STATE                    = 32,
        PC_ESCAPE_USER_POLICY_EVENT                 = 33,
        PC_ESCAPE_DPTF_HANDLER                      = 34,
        PC_ESCAPE_IGCC_REGISTER_EVENT               = 35,
        PC_ESCAPE_IGCC_REGISTER_EVENT_DUMMY         = 36,
        PC_ESCAPE_MAX_OPERATIONS                    = 37,
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct KM_ESCAPE_INFO
    {
        /// <summary>
        /// With Pack = 1 the fields sit back to back with no padding, so EscapeData starts right
        /// after the sizes of the header, operation and status added together.
        /// </summary>
        public GFX_ESCAPE_HEADER_VER_2 Header;
        public KM_ESCAPE_OPERATION EscapeOperation;
        public NTStatus EscapeErrorType;
        /// <summary>
        /// Only 200 bytes are marshalled inline, so allocate new byte[200] before marshalling,
        /// because a shorter array makes the marshaler throw.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
        public byte[] EscapeData;
    };
}
