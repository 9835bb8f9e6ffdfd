/*
 * One driver-reported mode: source size, refresh rate, compensation, flags, a mode ID, and timing
 * info paired with bHasTimingInfo.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct DriverModeInfo
    {
        public ushort usSourceX;
        public ushort usSourceY;
        public ushort usRefreshRate;
        public ushort usCompensation;
        public bool bHasTimingInfo;
        public bool bInterlaced;
        public uint modeID;
        public DCVideoSignalInfo timingInfo;
    }
}
