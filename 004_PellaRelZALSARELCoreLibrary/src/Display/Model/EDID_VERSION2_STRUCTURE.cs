/*
 * Mirrors a 256-byte block. Fields are marshalled in declaration order, because structs default to
 * sequential layout, and each byte array is inlined at its SizeConst length. The sizes 1 + 7 + 32
 * + 16 + 8 + 15 + 5 + 2 + 28 + 10 + 1 + 1 + 2 + 127 + 1 add up to 256. Every field is byte-sized,
 * so no padding is added. Reordering fields or changing a size shifts every later offset.
 */
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// Each attribute states the native length of its byte array field.
    /// </summary>
    public struct EDID_VERSION2_STRUCTURE
    {
        public byte ucEDID_Ver;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] ucEDID_VenProdID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] usEDID_MfgProdStr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucEDID_SerNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] ucEDID_Reserved1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] ucEDID_DispIntfParams;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] ucEDID_DispDevDesc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ucEDID_DispRespTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
        public byte[] ucEDID_ColorLumDesc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] ucEDID_DispSpatDesc;
        public byte ucEDID_Reserved2;
        public byte ucEDID_GTFSup;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ucEDID_MapOfTimingInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 127)]
        public byte[] ucEDID_LuminanceTblnTiming;
        /// <summary>
        /// Final byte of the block, at offset 255.
        /// </summary>
        public byte ucEDID_Checksum;
    }
}
