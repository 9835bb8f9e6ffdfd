/*
 * WCF contract to get and set video settings; each call takes a GUID string and input data and
 * awaits a string.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CommunicationService
{
    [ServiceContract]
    public interface IVideoService
    {
        [OperationContract]
        Task<string> GetVideoSettings(string strGUID, string inputData);

        [OperationContract]
        Task<string> SetVideoSettings(string strGUID, string inputData);
    }

}
