/*
 * Service entry point that passes a JSON request string to a new AGS3Service and returns its JSON
 * reply. Null input, or an exception such as one from malformed JSON, yields an empty string
 * instead of a payload, and the exception is logged.
 */
using PellaRel.ZALSAREL.CoreLibrary.Game;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Game.Svc
{
    public class GameSvcInterface
    {
        public async Task<string> Invoke(string inputData)
        {
            string returnPayload = string.Empty;
            try
            {
                if (inputData != null)
                {
                    AGS3Service srv = new AGS3Service();
                    returnPayload = await srv.Invoke(inputData);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<GameSvcInterface>("Invoke. Exception:" + ex.Message + ex.InnerException, PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
            }

            return await Task.FromResult(returnPayload);
        }
    }
}
