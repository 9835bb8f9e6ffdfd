using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// Target half of a display path: which adapter and target it names, how the output is rotated
    /// and scaled, and where its mode info sits.
    /// </summary>
    public struct DCPathTargetInfo
    {
        
        public LUID adapterId;
        public uint targetID;
        /// <summary>
        /// Packs two 16-bit indexes, desktop in the low half and target in the high half. Example:
        /// 0x00030001 gives desktopModeIdx 1 and targetModeIdx 3.
        /// </summary>
        public uint modeInfoIdx;
        public DCVideoOutputTechnology    outputTechnology;
        public DCRotation                 rotation;
        public DCScaling                  scaling;
        public DCRational                 refreshRate;
        public DCScanLineOrdering         scanLineOrdering;
        public bool                       targetAvailable;
        public DCTargetStatus             statusFlags;

        public ushort desktopModeIdx
        {
            // modeInfoIdx is a uint32 where the first 16 bits are the index of the corresponding mode info
            // in the desktop mode array, while the other 16 bits are the index for the corresponding mode info
            // in the target mode array (in case of immersive mode)

            // get the lower 16 bits
            get{ return (ushort)((modeInfoIdx << 16) >> 16); }
            // set the lower 16 bits
            set{ modeInfoIdx = (modeInfoIdx & 0xFFFF0000) | value; }
        }
        /// <summary>
        /// Setting either half keeps the other half unchanged.
        /// </summary>
        public ushort targetModeIdx
        {
            // modeInfoIdx is a uint32 where the first 16 bits are the index of the corresponding mode info
            // in the desktop mode array, while the other 16 bits are the index for the corresponding mode info
            // in the target mode array (in case of immersive mode)
            // get the higher 16 bits
            get { return (ushort)((modeInfoIdx) >> 16); }
            // set the higher 16 bits
            set { modeInfoIdx = (modeInfoIdx & 0x0000FFFF) | ((uint)value << 16); }
        }
        /// <summary>
        /// Only the low 24 bits of targetID form the id; the top byte is masked off on both read
        /// and write. Example: 0x12ABCDEF reads as 0x00ABCDEF.
        /// </summary>
        public uint id
        {
            get { return targetID & 0x00FFFFFF; }
            set { targetID = value & 0x00FFFFFF;}
        }
    }
}
