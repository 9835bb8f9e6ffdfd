/*
 * WCF contract to get and set display settings; each call takes a GUID string and input data and
 * returns a string.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CommunicationService
{
    [ServiceContract]
    public interface IDisplayService
    {
        [OperationContract]
        Task<string> GetDisplaySettings(string strGUID, string inputData);

        [OperationContract]
        Task<string> SetDisplaySettings(string strGUID, string inputData);
    }

}
