namespace DSACommunicationServiceProxy
{
    /// <summary>
    /// Details of one install record, returned by IDsa.GetInstallDetail; nothing reads its fields.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="InstallDetail")]
    public class InstallDetail
    {
    }

    /// <summary>
    /// Details of the last scan, returned by IDsa.GetLastScanDetails; nothing reads its fields.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="AutoDetectDetails")]
    public class AutoDetectDetails
    {
    }
}
