/*
 * Defines the native layout of a platform-information record and the enums its first two fields
 * use. Sequential layout with Pack = 1 places fields back to back with no padding, so field order
 * and field sizes must match the native record exactly. Strings are marshalled as UTF-16 into
 * fixed inline buffers rather than as pointers.
 */
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// With Pack = 1, ProductFamily takes bytes 0–3 and PlatformType bytes 4–7, both uint-backed.
    /// Each later field starts where the previous one ends, so changing any field's type shifts
    /// every offset after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct MISC_ESC_PLATFORM_INFO
    {
        public MISC_ESC_PRODUCT_FAMILY ProductFamily;
        public MISC_ESC_PLATFORM_TYPE PlatformType;
        public MISC_ESC_CPUTYPE CPUType;
        public uint DeviceID;
        public MISC_ESC_GTTYPE GTType;
        /// <summary>
        /// RevID is two bytes, and Pack = 1 adds no padding, so the first string buffer starts
        /// right after it.
        /// </summary>
        public ushort RevID;
        /// <summary>
        /// With CharSet.Unicode and SizeConst = 256, this is 256 UTF-16 characters, which is 512
        /// bytes stored inline; the same holds for wcChipTypeString.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string wcAdapterString;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string wcChipTypeString;
        /// <summary>
        /// A single byte at the end, with no trailing padding because of Pack = 1.
        /// </summary>
        public byte MaxSupportedPipes;
    }

    /// <summary>
    /// Values 1–3 are distinct platform kinds, while ALL is set apart at 255.
    /// </summary>
    public enum MISC_ESC_PLATFORM_TYPE : uint
    {
        MISC_ESC_PLATFORM_NONE = 0,
        MISC_ESC_PLATFORM_DESKTOP = 1,
        MISC_ESC_PLATFORM_MOBILE = 2,
        MISC_ESC_PLATFORM_TABLET = 3,
        MISC_ESC_PLATFORM_ALL = 255,
    }
    /// <summary>
    /// The first named family after UNKNOWN is 14, so the values 1–13 have no names here and cast
    /// to unnamed enum values.
    /// </summary>
    public enum MISC_ESC_PRODUCT_FAMILY : uint
    {
        MISC_ESC_IGFX_UNKNOWN = 0,
        MISC_ESC_IGFX_HASWELL = 14,
        MISC_ESC_IGFX_VALLEYVIEW = 15,
        MISC_ESC_IGFX_BROADWELL = 16,
        MISC_ESC_IGFX_CHERRYVIEW = 17,
        MISC_ESC_IGFX_SKYLAKE = 18,
        MISC_ESC_IGFX_KABYLAKE = 19,
        MISC_ESC_IGFX_COFFEELAKE = 20,
        MISC_ESC_IGFX_WILLOWVIEW = 21,
        MISC_ESC_IGFX_BROXTON = 22,
        MISC_ESC_IGFX_GEMINILAKE = 23,
        MISC_ESC_IGFX_GLENVIEW = 24,
        MISC_ESC_IGFX_GOLDWATERLAKE = 25,
        MISC_ESC_IGFX_CANNONLAKE = 26,
        MISC_ESC_IGFX_CNX_G = 27,
        MISC_ESC_IGFX_ICELAKE = 28,
        MISC_ESC_IGFX_ICELAKE_LP = 29,
        MISC_ESC_IGFX_LAKEFIELD = 30,
        MISC_ESC_IGFX_JASPERLAKE = 31,

        MISC_ESC_IGFX_TIGERLAKE_LP = 32,
        MISC_ESC_IGFX_TIGERLAKE_HP = 33,
        MISC_ESC_IGFX_RYEFIELD = 34,
        MISC_ESC_IGFX_DG1 = 35,
        MISC_ESC_IGFX_36 = 36,
        MISC_ESC_IGFX_37 = 37,
        MISC_ESC_IGFX_38 = 38,
        MISC_ESC_IGFX_39 = 39,
        MISC_ESC_IGFX_40 = 40,
        MISC_ESC_IGFX_41 = 41,
        MISC_ESC_IGFX_42 = 42,
        MISC_ESC_IGFX_43 = 43,
        /// <summary>
        /// MAX_PRODUCT is 44, one past the last numbered family (43).
        /// </summary>
        MISC_ESC_IGFX_MAX_PRODUCT = 44,
        MISC_ESC_IGFX_GENNEXT = int.MaxValue - 1,
        /// <summary>
        /// int.MaxValue converts to uint without loss; the backing type already fixes the size at 4
        /// bytes.
        /// </summary>
        MISC_ESC_PRODUCT_FAMILY_FORCE_ULONG = int.MaxValue
    }
}
