using System.Runtime.Serialization;

namespace DSAExternalServiceProxy
{
    /// <summary>
    /// Answer of the driver-support service's detection: the session it opened and the devices it
    /// found, each with the driver it offers, if any.
    /// </summary>
    [DataContract(Name = "DetectionResult", Namespace = DetectionResult.ContractNamespace)]
    public partial class DetectionResult
    {
        internal const string ContractNamespace = "http://schemas.datacontract.org/2004/07/DSA.External";

        [DataMember]
        public ulong SessionId { get; set; }

        [DataMember]
        public Device[] Devices { get; set; }
    }

    /// <summary>
    /// A device the service detected: its category (for example "Graphics"), the version of its
    /// installed driver, and the driver it offers in UpdatedDriver (null when it offers none).
    /// </summary>
    [DataContract(Name = "Device", Namespace = DetectionResult.ContractNamespace)]
    public partial class Device
    {
        [DataMember]
        public uint Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Category { get; set; }

        [DataMember]
        public string UnmodifiedCurrentDriverVersion { get; set; }

        [DataMember]
        public Driver UpdatedDriver { get; set; }
    }

    /// <summary>
    /// A driver the service offers; IsUpdate is true when it is newer than the installed one, and
    /// DcRecordUrl is where it is downloaded from.
    /// </summary>
    [DataContract(Name = "Driver", Namespace = DetectionResult.ContractNamespace)]
    public partial class Driver
    {
        [DataMember]
        public uint Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string ExtendedDescription { get; set; }

        [DataMember]
        public string ReleaseDate { get; set; }

        [DataMember]
        public string UnmodifiedVersion { get; set; }

        [DataMember]
        public bool IsUpdate { get; set; }

        [DataMember]
        public string DcRecordUrl { get; set; }
    }

    /// <summary>
    /// Progress of a download, an install and the service's own update check: IExternal names
    /// them, nothing here reads their members.
    /// </summary>
    [DataContract(Name = "DownloadStatus", Namespace = DetectionResult.ContractNamespace)]
    public partial class DownloadStatus
    {
    }

    [DataContract(Name = "InstallStatus", Namespace = DetectionResult.ContractNamespace)]
    public partial class InstallStatus
    {
    }

    [DataContract(Name = "IsLatestResult", Namespace = DetectionResult.ContractNamespace)]
    public partial class IsLatestResult
    {
    }
}
