/*
 * Simple custom mode request: resolution, a byte refresh value, masks, an underscan percentage, a
 * timing standard and an interlace byte.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{    
    public struct BasicCustomMode
    {
        public ushort usXRes;
        public ushort usYRes;
        public byte ucRRValue;
        public byte ucBppMask;
        public byte ucUnderScanPerct;
        public ModeTimingStd eTimingStd;
        public byte ucScanTypeMask;
        public byte bInterlaced;
    };
}
