/*
 * Declares native-layout types for a registry read or write request. MISC_ESC_REGISTRY_RW_ARGS
 * carries the action, the value kind (DWORD or binary), the registry location and the value name.
 * dwValue and a fixed buffer hold the data, and Status receives an NTStatus result. A separate
 * enum numbers graphics product families.
 */
using System;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    /// <summary>
    /// Every member has an explicit number, so reordering members does not change their values.
    /// </summary>
    public enum MISC_ESC_PRODUCT_FAMILY : uint
    {
        MISC_ESC_IGFX_UNKNOWN = 0,
        MISC_ESC_IGFX_GRANTSDALE_G = 1,
        MISC_ESC_IGFX_ALVISO_G = 2,
        MISC_ESC_IGFX_LAKEPORT_G = 3,
        MISC_ESC_IGFX_CALISTOGA_G = 4,
        MISC_ESC_IGFX_BROADWATER_G = 5,
        MISC_ESC_IGFX_CRESTLINE_G = 6,
        MISC_ESC_IGFX_BEARLAKE_G = 7,
        MISC_ESC_IGFX_CANTIGA_G = 8,
        MISC_ESC_IGFX_CEDARVIEW_G = 9,
        MISC_ESC_IGFX_EAGLELAKE_G = 10,
        MISC_ESC_IGFX_IRONLAKE_G = 11,
        MISC_ESC_IGFX_GT = 12,
        MISC_ESC_IGFX_IVYBRIDGE = 13,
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
        /// <summary>
        /// Equals 36, one above DG1 (35), so it counts the entries from 0 through DG1.
        /// </summary>
        MISC_ESC_IGFX_MAX_PRODUCT = 36,
        MISC_ESC_IGFX_GENNEXT = 0x7FFFFFFE,
        MISC_ESC_PRODUCT_FAMILY_FORCE_ULONG = 0x7FFFFFFF,
    }

    #region Data Structures

    /// <summary>
    /// Sequential layout with Pack = 1 keeps declaration order with no padding, and CharSet.Unicode
    /// marshals pwszValueName as UTF-16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct MISC_ESC_REGISTRY_RW_ARGS
    {
        public MISC_ESC_REG_ACCESS_ACTION Action;
        public MISC_ESC_REG_ACCESS_TYPE Type;
        /// <summary>
        /// Embedded inline as 64 UTF-16 characters (128 bytes); longer names are truncated so the
        /// last slot holds the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String pwszValueName;
        public UInt32 dwValue;
        /// <summary>
        /// Embedded inline as 2048 bytes rather than passed as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public byte[] buffer;
        public UInt32 dwSize;
        public NTStatus Status;
        public MISC_ESC_REG_LOC eLocation;
    };

    public enum MISC_ESC_REG_ACCESS_ACTION : uint
    {
        MISC_REG_GET_VALUE = 0x0,
        MISC_REG_SET_VALUE = 0x1,
        MISC_REG_SET_MEDIA_VALUE = 0x2
    }

    public enum MISC_ESC_REG_ACCESS_TYPE : uint
    {
        REG_DWORD_VALUE = 0,
        /// <summary>
        /// Implicitly 1, following REG_DWORD_VALUE = 0.
        /// </summary>
        REG_BINARY_VALUE,
    }

    public enum MISC_ESC_REG_LOC :uint
    {
        GENERIC_REG = 0,
        MEDIA_REG = 1,
        MISC_ESC_D3D_REG = 2,
        DPP_REG = 3,
        MISC_REG = 4,
        WIN10XVP_REG = 5,
        WIN10WOW64XVP_REG = 6,
        /// <summary>
        /// Equals 7, one past WIN10WOW64XVP_REG, so 0 through 6 are the usable locations.
        /// </summary>
        MAX_LOC_REG = 7,
    }

    #endregion
}
