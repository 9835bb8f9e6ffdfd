/*
 * Bundles current and supported scaling, an enable flag, custom X and Y values, and a hardware
 * mode-set flag.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public struct ScalingPayload
    {
        public DCScaling CurrentScaling;
        public ScalingType SupportedScaling;
        public bool Enable;
        public uint CustomScalingX;
        public uint CustomScalingY;
        public bool HardwareModeSet;
    }
}
