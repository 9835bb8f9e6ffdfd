/*
 * WCF contract to get and set power settings; each call takes a GUID string and input data and
 * awaits a string.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CommunicationService
{
    [ServiceContract]
    public interface IPowerService
    {
        [OperationContract]
        Task<string> GetPowerSettings(string strGUID, string inputData);

        [OperationContract]
        Task<string> SetPowerSettings(string strGUID, string inputData);
    }

}
