/*
 * Data shapes that DSAManager fills and serializes to JSON as its result: DSAData holds the
 * session, the list of graphics Device entries and the error state, and each Device carries one
 * AvailableUpdate.
 */
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.DSA.Model
{
    public class DSAData
    {
        public ulong SessionId { get; set; }
        public List<SystemInventory> SystemInventories { get; set; }
        /// <summary>
        /// Filled only with graphics devices whose update is flagged IsUpdate; left null when the
        /// query returned nothing.
        /// </summary>
        public List<Device> Devices { get; set; }
        public string LogDirectory { get; set; }
        public int UpdateCount { get; set; }
        public string ErrorMsg { get; set; }
        /// <summary>
        /// Set when the failure text shows the assistant could not be reached; ErrorMsg still holds
        /// that text.
        /// </summary>
        public bool NoDSA { get; set; } = false;
    }

    [System.Serializable]
    public sealed class SystemInventory
    {
        public string Category { get; set; }
        public string Name { get; set; }
        public string DriverVersion { get; set; }
        public string DriverDate { get; set; }
        public string ShortDescription { get; set; }
    }

    [System.Serializable]
    public sealed class Device
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string CurrentDriverVersion { get; set; }
        public string DownloadUrl { get; set; }
        public AvailableUpdate AvailableUpdate { get; set; }
    }

    [System.Serializable]
    public sealed class AvailableUpdate
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string LongDescription { get; set; }
        public bool IsUpdate { get; set; }
        public string Name { get; set; }
        public string ReleaseDate { get; set; }
        public string Version { get; set; }
    }
}
