/*
 * Gathers DVMT memory size, platform and OS info, a GOP version string and a uint FeatureList.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public struct GCPSystemInformation
    {
        public GCPDVMTMemSize DVMTMemSize;
        public GCPPlatformInfo GcpPlatformInfo;
        public GCPOSInfo OSInfo;
        public string GOPVersion;
        public uint FeatureList;
    }
}
