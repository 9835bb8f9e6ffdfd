/*
 * Lays out one request to read or write a single stored value, plus the enums that steer it.
 * Action chooses get or set, and Type chooses whether the data sits in dwValue or in buffer with
 * dwSize. eLocation chooses the store, and Status receives the native result code.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct MISC_ESC_REGISTRY_RW_ARGS
    {
        public MISC_ESC_REG_ACCESS_ACTION Action;
        public MISC_ESC_REG_ACCESS_TYPE Type;
        /// <summary>
        /// The value name is an inline buffer of 64 UTF-16 characters, which is 128 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string pwszValueName;
        public uint dwValue;
        /// <summary>
        /// Marshalled as exactly 2048 inline bytes, whatever dwValue holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public byte[] buffer; // binary buffer for reading/writing REG_BINARY_VALUE registry type
        public uint dwSize;  // size of the buffer  
        public NativeMethods.NTStatus Status;
        public MISC_ESC_REG_LOC eLocation;
    }

    public enum MISC_ESC_REG_ACCESS_ACTION : uint
    {
        MISC_REG_GET_VALUE = 0,
        MISC_REG_SET_VALUE,
        MISC_REG_SET_MEDIA_VALUE
    }

    public enum MISC_ESC_REG_ACCESS_TYPE : uint
    {
        REG_DWORD_VALUE = 0,
        REG_BINARY_VALUE
    }

    public enum MISC_ESC_REG_LOC : uint
    {
        GENERIC_REG = 0,
        MEDIA_REG,
        MISC_ESC_D3D_REG,
        DPP_REG,
        MISC_REG,
        WIN10XVP_REG,
        WIN10WOW64XVP_REG,
        MAX_LOC_REG        // must be last doesn't hold valid value
    }
}
