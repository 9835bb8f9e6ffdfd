/*
 * Serializable records that describe one graphics adapter: its LUID, identifier strings, name and
 * path, product and core family, pipe count, firmware version string, video memory sizes and PCI
 * bus position. GraphicsAdapterInfoPayload holds a VideoMemoryInfo and a PCILocation by reference,
 * so either may be null until it is set.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    [Serializable]
    public class PCILocation
    {
        public AdapterType Type { get; set; }
        public int Bus { get; set; }
        public int Device { get; set; }
        public int Function { get; set; }
    }
    [Serializable]
    public class VideoMemoryInfo
    {
        /// <summary>
        /// Each size is meaningful only together with the flag after it, which marks whether the
        /// number is in megabytes.
        /// </summary>
        public uint SharedVidMemorySize { get; set; }
        public bool IsSharedVidMemoryInMB { get; set; }

        public uint DedicatedVidMemorySize { get; set; }
        public bool IsDedicatedVidMemoryinMB { get; set; }
    }

    [Serializable]
    public class GraphicsAdapterInfoPayload
    {
        public LUID AdapterID { get; set; }

        public string DeviceID { get; set; }

        public string VendorID { get; set; }

        public string RevisionID { get; set; }

        public bool bIntelAdapter { get; set; }

        public string AdapterName { get; set; }

        public string AdapterPath { get; set; }

        public GFX_PRODUCT_FAMILY ProductFamily { get; set; }

        public CoreFamily GenCoreFamily { get; set; }

        /// <summary>
        /// Both nested types are also [Serializable], because attribute-based serializers reject an
        /// object graph that holds a member of a non-serializable type.
        /// </summary>
        public VideoMemoryInfo VideoMemoryInfo { get; set; }

        public int MaxSupportedPipes { get; set; }

        public string GfxGOPVersion { get; set; }

        public PCILocation PciLocation { get; set; }
    }
}
