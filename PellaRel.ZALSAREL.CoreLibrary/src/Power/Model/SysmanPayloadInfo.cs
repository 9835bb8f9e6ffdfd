using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// Result of a sysman query: one payload per GPU, keyed by its hex device id.
    /// </summary>
    public class SysmanAllPayloadInfo
    {
        public bool Supported { get; set; }
        public bool Status { get; set; }
        public Dictionary<string, SysmanPayloadInfo> SysmanAllPayloads { get; set; }
    }

    /// <summary>
    /// What is read of one GPU: its properties, its PCI link and its memory modules, keyed by
    /// module index.
    /// </summary>
    public class SysmanPayloadInfo
    {
        public SysmanDevicePropertiesPayloadInfo DevicePropertiesPayload { get; set; }
        public SysmanPCIPayloadInfo SysmanPciPayload { get; set; }
        public Dictionary<string, SysmanMemoryPayloadInfo> SysmanMemoryPayload { get; set; }
    }

    /// <summary>
    /// Ids as uppercase hex, the execution unit count as a decimal string.
    /// </summary>
    public class SysmanDevicePropertiesPayloadInfo
    {
        public string DeviceId { get; set; }
        public string VendoId { get; set; }
        public string NumberEUs { get; set; }
    }

    /// <summary>
    /// The PCI link: maximum generation and width, bus and domain, and the current generation.
    /// </summary>
    public class SysmanPCIPayloadInfo
    {
        public string Gen { get; set; }
        public string Width { get; set; }
        public string Bus { get; set; }
        public string Domain { get; set; }
        public string GenSpeed { get; set; }
    }

    /// <summary>
    /// One memory module, each value as text with its unit where it has one.
    /// </summary>
    public class SysmanMemoryPayloadInfo
    {
        public string MemoryBandwidth { get; set; }
        public string MemoryHealth { get; set; }
        public string MemorySize { get; set; }
        public string BusWidth { get; set; }
        public string MemoryType { get; set; }
        public string NumChannels { get; set; }
    }
}
