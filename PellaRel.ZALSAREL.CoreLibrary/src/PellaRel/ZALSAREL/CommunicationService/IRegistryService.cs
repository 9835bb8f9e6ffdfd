/*
 * WCF contract with one synchronous operation that takes a key string and a registry value kind
 * and returns an int.
 */
using Microsoft.Win32;
using System.ServiceModel;

namespace PellaRel.ZALSAREL.CommunicationService
{
    [ServiceContract]
    public interface IRegistryService
    {
        [OperationContract]
        int GetRegDriverInfo(string strKeyValue, RegistryValueKind valueKind);
    }

}
