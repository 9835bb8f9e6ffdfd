/*
 * Detailed custom timing: byte masks and polarity and interlace bytes, then horizontal and
 * vertical active, porch, sync width and scan-rate values as 16-bit fields.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct AdvancedCustomMode
    {
        public byte ucBppMask;
        public byte ucPolarityMask;
        public byte bHSyncPolarity; //0 : Negative Polarity, 1 : Positive Polarity
        public byte bVSyncPolarity; //0 : Negative Polarity, 1 : Positive Polarity
        public byte ucScanTypeMask;
        public byte bInterlaced; // 1 - Interlaced, 0 - Progressive    
        /// <summary>
        /// Each horizontal field below has a vertical counterpart, starting at usVActive and in the
        /// same order.
        /// </summary>
        public ushort usHActive;
        public ushort usHFrontPorch;
        public ushort usHBackPorch;
        public ushort usHSyncWidth;
        public ushort usHScanRate;
        public ushort usVActive;
        public ushort usVFrontPorch;
        public ushort usVBackPorch;
        public ushort usVSyncWidth;
        public ushort usVScanRate;
    }
}
