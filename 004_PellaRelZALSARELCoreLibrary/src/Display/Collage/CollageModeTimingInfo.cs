/*
 * Pairs a source ID and a target ID with the source's width and height and the target's video
 * signal timing.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public struct CollageModeTimingInfo
    {
        public uint SourceID;
        public uint TargetID;
        public ColloageSourceMode SourceModeInfo;
        public DCVideoSignalInfo TargetTimingInfo;
    }
}
