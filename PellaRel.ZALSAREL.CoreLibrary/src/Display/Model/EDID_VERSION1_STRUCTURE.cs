using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// The 128-byte base block of an EDID 1.x (VESA E-EDID layout).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EDID_VERSION1_STRUCTURE
    {
        /// <summary>
        /// Bytes 0-7: the fixed header 00 FF FF FF FF FF FF 00.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] ucEDID_Header;
        /// <summary>
        /// Bytes 8-17: manufacturer, product code, serial number, week and year.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] ucEDID_VendorProductID;
        /// <summary>
        /// Bytes 18-19: version and revision.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ucEDID_EDIDVersion;
        /// <summary>
        /// Bytes 20-24: input definition, screen size, gamma and feature support.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] ucEDID_DisplayParams;
        /// <summary>
        /// Bytes 25-34: colour characteristics.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] ucEDID_ColorCharacteristics;
        /// <summary>
        /// Bytes 35-37: established timing bits.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] ucEDID_EstablishedRates;
        /// <summary>
        /// Bytes 38-53: eight two-byte standard timings.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucEDID_StandardRates;
        /// <summary>
        /// Bytes 54-125: four 18-byte detailed timing or display descriptors.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
        public byte[] ucEDID_DetailedRates;
        /// <summary>
        /// Byte 126: number of extension blocks.
        /// </summary>
        public byte ucEDID_ExtensionFlag;
        public byte ucEDID_Checksum;
    }

    /// <summary>
    /// An EDID extension block (such as a CEA-861 block) as its 128 raw bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EDID_VERSION1_STRUCTURE_BLOCK2
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] ucEDID_Extendedblock;
    }

    /// <summary>
    /// An 18-byte detailed timing descriptor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DTDMODE_STRUCTURE
    {
        /// <summary>
        /// Pixel clock in units of 10 kHz; 0 marks a display descriptor.
        /// </summary>
        public ushort wPixelClock;
        public byte ucHA_low;
        public byte ucHBL_low;
        /// <summary>
        /// Upper nibble: bits 8-11 of the horizontal active pixels; lower nibble: of the blanking.
        /// </summary>
        public byte ucHAHBL_high;
        public byte ucVA_low;
        public byte ucVBL_low;
        /// <summary>
        /// Upper nibble: bits 8-11 of the vertical active lines; lower nibble: of the blanking.
        /// </summary>
        public byte ucVAVBL_high;
        /// <summary>
        /// Bytes 8-16: sync offsets and widths, image size and borders.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public byte[] ucSyncSizeBorder;
        /// <summary>
        /// Bit 7: interlaced.
        /// </summary>
        public byte ucFlags;
    }
}
