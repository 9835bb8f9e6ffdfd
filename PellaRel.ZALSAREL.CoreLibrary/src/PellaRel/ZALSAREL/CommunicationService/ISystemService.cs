/*
 * WCF contract with two awaitable operations, each taking a GUID string and input text and
 * returning a string.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CommunicationService
{
    [ServiceContract]
    public interface ISystemService
    {
        [OperationContract]
        Task<string> GetSystemSettings(string strGUID, string inputData);

        [OperationContract]
        Task<string> SetSystemSettings(string strGUID, string inputData);
    }
}
