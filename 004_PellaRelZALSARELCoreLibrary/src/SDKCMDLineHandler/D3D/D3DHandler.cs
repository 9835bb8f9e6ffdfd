using PellaRel.ZALSAREL.CoreLibrary.D3D.DXDB;
using PellaRel.ZALSAREL.CoreLibrary.Game.Model;
using PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.D3D.Model;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.D3D
{
    /// <summary>
    /// This class dispatches D3D related command line requests
    /// </summary>
    public class D3DHandler : ID3DHandler
    {
        /// <summary>
        /// D3DHandlerPayload consists of method name and parameters required
        /// to invoke methods mentioned in the method namespace and return the payload.
        /// </summary>        
        #region Private Fields
        private D3DHandlerPayload _payload;
        #endregion

        #region Public Methods
        public D3DHandler(D3DHandlerPayload payload)
        {
            _payload = payload;
        }

        /// <summary>
        /// This method is a dispatcher event which dispatches method base on the payload.MethodName property for
        /// configuring D3D related change requests as an async task.
        /// </summary>        
        public async Task<ReturnPayload> Invoke()
        {
            ReturnPayload returnPayload = new ReturnPayload();
            try
            {
                // MethodName must match one of the cases exactly, with ordinal case-sensitive
                // comparison; any other value, including an empty one, returns status -1 with
                // "Invalid Method Name".
                switch (_payload.MethodName)
                {
                    case "DXDBGPUAffinityInvoke":

                        returnPayload = await SetDXDBDataAsync();
                        break;

                    case "AGSAutoUpdate":
                        returnPayload = await AGS3AutoUpdateAsync();
                        break;

                    default:
                        returnPayload.StatusCode = -1;
                        returnPayload.ErrorMessage = "Invalid Method Name";
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Errors from the handlers are reported through the payload rather than rethrown,
                // so callers must check StatusCode and never see an exception.
                returnPayload.StatusCode = -1;
                returnPayload.ErrorMessage = ex.Message;
            }

            // Wraps an already computed result, so callers always get a completed payload with
            // status and error message filled in.
            return await Task.FromResult(returnPayload);
        }

        /// <summary>
        /// Invokes DXDBDataManager to update GPU Specific DXDB Profiles.
        /// </summary>
        private async Task<ReturnPayload> SetDXDBDataAsync()
        {
            ReturnPayload returnPayload = new ReturnPayload();
            try
            {
                DXDBManager dXDBManager = new DXDBManager();

                await dXDBManager.InvokeDXDBGPUOverrideAsync();

                // Zero means success; every failure path in this class uses -1.
                returnPayload.StatusCode = 0;
            }
            catch (System.Exception ex)
            {
                returnPayload.StatusCode = -1;
                returnPayload.ErrorMessage = ex.Message;
            }

            return returnPayload;
        }

        /// <summary>
        /// Invokes AGS3Service to update autoupdate assets
        /// </summary>
        private async Task<ReturnPayload> AGS3AutoUpdateAsync()
        {
            ReturnPayload returnPayload = new ReturnPayload();
            try
            {
                IGLOORequestPayload payload = new IGLOORequestPayload
                {
                    BridgeType = AGS_IGLOO_BridgeType.AutoUpdateAssets,
                    CallFromApp = false
                };

               // The request goes to AGS3Service as a JSON string; CallFromApp is false because
               // this path runs from the command line rather than the app.
               var returnStr = await new Game.AGS3Service().Invoke(Newtonsoft.Json.JsonConvert.SerializeObject(payload));
                // A response that reports failure, or none at all, gives -1 as every other failure
                // in this class does.
                if (returnStr != null)
                {
                    var responsePayload = Newtonsoft.Json.JsonConvert.DeserializeObject<IGLOOBridgeReturnPayload>(returnStr);
                    returnPayload.StatusCode = responsePayload.Success ? 0 : -1;
                    returnPayload.ErrorMessage = responsePayload.ErrorMessage;
                }
                else
                {
                    returnPayload.StatusCode = -1;
                }
            }
            catch (System.Exception ex)
            {
                returnPayload.StatusCode = -1;
                returnPayload.ErrorMessage = ex.Message;
            }

            return returnPayload;
        }
        #endregion
    }
}
