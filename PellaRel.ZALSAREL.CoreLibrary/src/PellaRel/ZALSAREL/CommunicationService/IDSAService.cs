/*
 * WCF contract whose single awaitable operation turns a string payload into a string result.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CommunicationService
{
    [ServiceContract]
    public interface IDSAService
    {
        [OperationContract]
        Task<string> GetDriverUpdateDataAsync(string inputPayload);
    }
    
}
