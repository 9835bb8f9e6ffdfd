/*
 * Adaptive sync state for one display: the supported refresh range as unsigned bounds, plus
 * support and enable flags.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct AdaptiveSync
    {
        public uint MaxRefreshRate;
        public uint MinRefreshRate;
        public bool VRREnable;
        public bool VRRDefault;
        public bool Supported;
        public bool VRRHighFPSEnabled;
        public bool VRRHLowFPSEnabled;
    }
}
