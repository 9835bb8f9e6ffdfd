/*
 * Gathers Win32 numeric constants and device GUIDs used by the interop code: a window message,
 * error codes, display enumeration arguments, SetupAPI flags, access and registry rights, and PCI
 * vendor ID strings. The members are compile-time constants or static GUID fields and carry no
 * behaviour. The composite registry masks are stored as precomputed decimals. For example,
 * KEY_READ 131097 is 0x20019, which is READ_CONTROL 0x20000 plus 0x1, 0x8 and 0x10. KEY_WRITE
 * 131078 is 0x20006. KEY_ALL_ACCESS 983103 is 0x1F003F with the SYNCHRONIZE bit 0x100000 cleared,
 * giving 0xF003F. KEY_EXECUTE has the same value as KEY_READ.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model
{
    public static class NativeConstants
    {
        /// <summary>
        /// Window message ID that is posted when a registered hot key is pressed.
        /// </summary>
        public const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// Device interface GUIDs like these are passed to SetupDiGetClassDevs together with
        /// DIGCF_DEVICEINTERFACE to list devices that expose the interface.
        /// </summary>
        public static readonly Guid classGUIDSWC = new Guid("5C4C3332-344D-483C-8739-259E934C9CC8");
        public static readonly Guid GUID_DEVINTERFACE_I2C = new Guid("2564AA4F-DDDB-4495-B497-6AD4A84163D7");
        /// <summary>
        /// Vendor IDs are four-digit uppercase hex strings in the form they take inside PCI
        /// hardware IDs, so comparisons need to match that case and format.
        /// </summary>
        public const string VENDORID_INTEL = "8086";
        public const string VENDORID_AMD = "1002";
        public const string VENDORID_NVIDIA = "10DE";

        public const int ERROR_SUCCESS = 0x0;
        /// <summary>
        /// ERROR_INSUFFICIENT_BUFFER (122 decimal) is reported by size-probing Win32 calls when the
        /// buffer passed is too small, after which the call is repeated with the reported size.
        /// </summary>
        public const int ERROR_INSUFFICIENT_BUFFER = 0x7A;

        /// <summary>
        /// Passed as the mode number to EnumDisplaySettings to read the current mode (-1) or the
        /// mode saved in the registry (-2) instead of a numbered mode.
        /// </summary>
        public const int ENUM_CURRENT_SETTINGS = -1;
        public const int ENUM_REGISTRY_SETTINGS = -2;

        /// <summary>
        /// EDD_GET_DEVICE_INTERFACE_NAME asks EnumDisplayDevices to return the device interface
        /// name in DeviceID; DISPLAY_DEVICE_ATTACHED is a bit tested in the returned StateFlags.
        /// </summary>
        public const int EDD_GET_DEVICE_INTERFACE_NAME = 0x00000001;
        public const int DISPLAY_DEVICE_ATTACHED = 0x00000002;

        /// DIGCF_PRESENT -> 0x00000002
        public const uint DIGCF_PRESENT = 0x00000002;

        /// DIGCF_DEVICEINTERFACE -> 0x00000010
        public const uint DIGCF_DEVICEINTERFACE = 0x00000010;

        /// SPDRP_DEVICEDESC -> (0x00000000)
        public const uint SPDRP_DEVICEDESC = 0x00000000;

        /// <summary>
        /// {5B45201D-F2F2-4F3B-85BB-30FF1F953599}
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_DISPLAY_ADAPTER = new Guid("5B45201D-F2F2-4F3B-85BB-30FF1F953599");

        /// DICS_FLAG_GLOBAL -> 0x00000001
        public const uint DICS_FLAG_GLOBAL = 0x00000001;

        /// <summary>
        /// Win32 calls such as CreateFile and SetupDiGetClassDevs return this all-bits-set value on
        /// failure, so handles are compared against it and not against zero.
        /// </summary>
        public const int INVALID_HANDLE_VALUE = -1;

        /// DELETE -> 0x00010000L
        public const uint DELETE = 0x00010000;

        /// READ_CONTROL -> 0x00020000L
        public const uint READ_CONTROL = 0x00020000;

        /// WRITE_DAC -> 0x00040000L
        public const uint WRITE_DAC = 0x00040000;

        /// WRITE_OWNER -> 0x00080000L
        public const uint WRITE_OWNER = 0x00080000;

        /// SYNCHRONIZE -> 0x00100000L
        public const uint SYNCHRONIZE = 0x00100000;

        /// STANDARD_RIGHTS_REQUIRED -> (0x000F0000L)
        public const uint STANDARD_RIGHTS_REQUIRED = 0x000F0000;

        /// STANDARD_RIGHTS_READ -> (READ_CONTROL)
        public const uint STANDARD_RIGHTS_READ = READ_CONTROL;

        /// STANDARD_RIGHTS_WRITE -> (READ_CONTROL)
        public const uint STANDARD_RIGHTS_WRITE = READ_CONTROL;

        /// STANDARD_RIGHTS_EXECUTE -> (READ_CONTROL)
        public const uint STANDARD_RIGHTS_EXECUTE = READ_CONTROL;

        /// STANDARD_RIGHTS_ALL -> (0x001F0000L)
        public const uint STANDARD_RIGHTS_ALL = 0x001F0000;

        /// SPECIFIC_RIGHTS_ALL -> (0x0000FFFF)
        public const uint SPECIFIC_RIGHTS_ALL = 0x0000FFFF;

        /// DIREG_DEV -> 0x00000001
        public const uint DIREG_DEV = 0x00000001;

        /// DIREG_DRV -> 0x00000002
        public const uint DIREG_DRV = 0x00000002;

        /// DIREG_BOTH -> 0x00000004
        public const uint DIREG_BOTH = 0x00000004;

        /// KEY_QUERY_VALUE -> (0x0001)
        public const uint KEY_QUERY_VALUE = 0x0001;

        /// KEY_SET_VALUE -> (0x0002)
        public const uint KEY_SET_VALUE = 0x0002;

        /// KEY_CREATE_SUB_KEY -> (0x0004)
        public const uint KEY_CREATE_SUB_KEY = 0x0004;

        /// KEY_ENUMERATE_SUB_KEYS -> (0x0008)
        public const uint KEY_ENUMERATE_SUB_KEYS = 0x0008;

        /// KEY_NOTIFY -> (0x0010)
        public const uint KEY_NOTIFY = 0x0010;

        /// KEY_CREATE_LINK -> (0x0020)
        public const uint KEY_CREATE_LINK = 0x0020;

        /// KEY_WOW64_32KEY -> (0x0200)
        public const uint KEY_WOW64_32KEY = 0x0200;

        /// KEY_WOW64_64KEY -> (0x0100)
        public const uint KEY_WOW64_64KEY = 0x0100;

        /// KEY_WOW64_RES -> (0x0300)
        public const uint KEY_WOW64_RES = 0x0300;

        /// KEY_READ -> ((STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY) & (~SYNCHRONIZE))
        public const uint KEY_READ = 131097;

        /// KEY_WRITE -> ((STANDARD_RIGHTS_WRITE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY) & (~SYNCHRONIZE))
        public const uint KEY_WRITE = 131078;

        /// KEY_EXECUTE -> ((KEY_READ) & (~SYNCHRONIZE))
        public const uint KEY_EXECUTE = 131097;

        /// KEY_ALL_ACCESS -> ((STANDARD_RIGHTS_ALL | KEY_QUERY_VALUE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY | KEY_CREATE_LINK
        /// ) & (~SYNCHRONIZE))
        public const uint KEY_ALL_ACCESS = 983103;

        ///  Guid -> {6BDD1FC6-810F-11D0-BEC7-08002BE2092F}

        public static readonly Guid GUID_DEVINTERFACE_IMAGE = new Guid("6BDD1FC6-810F-11D0-BEC7-08002BE2092F");

        ///  Guid -> {BF4672DE-6B4E-4BE4-A325-68A91EA49C09}
        public static readonly Guid GUID_DEVINTERFACE_OPM = new Guid("BF4672DE-6B4E-4BE4-A325-68A91EA49C09");

        public static readonly Guid GUID_DEVINTERFACE_BRIGHTNESS = new Guid("FDE5BBA4-B3F9-46FB-BDAA-0728CE3100B4");

        ///  Guid -> {E6F07B5F-EE97-4a90-B076-33F57BF4EAA7}
        public static readonly Guid GUID_DEVINTERFACE_MONITOR = new Guid("E6F07B5F-EE97-4a90-B076-33F57BF4EAA7");

        /// <summary>
        /// Guid -> {1CA05180-A699-450A-9A0C-DE4FBE3DDD89})
        /// </summary>
        public static Guid GUID_DISPLAY_DEVICE_ARRIVAL = new Guid("1CA05180-A699-450A-9A0C-DE4FBE3DDD89");
        /// <summary>
        /// GUID_DISPLAY_DEVICE_ARRIVAL above and classGUIDDisplay below are static but not
        /// readonly, so they can be reassigned at run time, unlike the readonly GUID fields here.
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_VIDEO_OUTPUT_ARRIVAL = new Guid("1AD9E4F0-F88D-4360-BAB9-4C2D55E564CD");
        public static Guid classGUIDDisplay = new Guid("4d36e968-e325-11ce-bfc1-08002be10318");

        /// ANYSIZE_ARRAY -> 1000
        public const uint ANYSIZE_ARRAY = 1000;
    }
}
