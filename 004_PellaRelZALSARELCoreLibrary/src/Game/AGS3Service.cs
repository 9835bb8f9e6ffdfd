/*
 * Turns a JSON request into a call on the AGS library and returns a JSON reply. Invoke
 * deserializes an IGLOORequestPayload, switches on BridgeType and hands the request to one of six
 * private workers, four of which take a bool that picks between two paired library calls. Each
 * worker asks the shared IAgsInstanceManager for a new IAGS object, disposes it when done,
 * classifies the raw IntPtr result with IsError, and fills a status object. ToPayload then turns
 * that status into the IGLOOBridgeReturnPayload that Invoke serializes, so every path returns the
 * same JSON shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AGS.CommonLib.Extensions;
using PellaRel.ZALSAREL.CoreLibrary.Game.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using Newtonsoft.Json;
using AGS;
using AGS.CommonLib;
using AGS.CommonLib.Models;

namespace PellaRel.ZALSAREL.CoreLibrary.Game
{
    public class AGS3Service
    {
        /// <summary>
        /// Supplies IAGS objects and the error test applied to every library result. It can be
        /// replaced through the second constructor; if null is passed there, the GetAgsObject calls
        /// throw and the workers' catch blocks report the failure.
        /// </summary>
        private IAgsInstanceManager agsInstanceManager;

        /// <summary>
        /// `new AGS3Service()`, as used by GameSvcInterface, binds here and wires the real
        /// AgsInstanceManager.
        /// </summary>
        public AGS3Service()
        {
            agsInstanceManager = new AgsInstanceManager();
        }
        /// <summary>
        /// Chosen only when an argument is actually passed, because the parameterless constructor
        /// is the better match for an empty argument list.
        /// </summary>
        public AGS3Service(IAgsInstanceManager instanceManager = null)
        {
            agsInstanceManager = instanceManager;
        }

        /// <summary>
        /// Invoke
        /// </summary>
        /// <param name="strRequestPayload">request payload</param>
        /// <returns>Task<string></returns>
        public async Task<string> Invoke(string strRequestPayload)
        {
            // Starts as a default payload, so a null request, JSON that deserializes to null,
            // DetectOffline or an unknown BridgeType all return Success false, ErrorCode 0 and no
            // data.
            IGLOOBridgeReturnPayload returnPayload = new IGLOOBridgeReturnPayload();

            if (strRequestPayload == null)
            {
                return JsonConvert.SerializeObject(returnPayload);
            }

            // Parsing happens before the try, so malformed JSON leaves this method as an
            // exception; GameSvcInterface catches it and returns an empty string.
            IGLOORequestPayload requestPayload = JsonConvert.DeserializeObject<IGLOORequestPayload>(strRequestPayload);

            try
            {
                if (requestPayload != null)
                {
                    // Paired bridge types share one worker and differ only in the bool:
                    // Detect/ReScan, ApplySettings/RestoreSettings, StartGame/RunExecutable and
                    // GenericIGTEnable/GenericIGTDisable.
                    switch (requestPayload.BridgeType)
                    {
                        case AGS_IGLOO_BridgeType.Detect:
                            returnPayload = (await DetectRescanAGS3Async(requestPayload, false)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.ReScan:
                            returnPayload = (await DetectRescanAGS3Async(requestPayload, true)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.ApplySettings:
                            returnPayload = (await ApplyRestoreSettingAGS3Async(requestPayload, true)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.RestoreSettings:
                            returnPayload = (await ApplyRestoreSettingAGS3Async(requestPayload, false)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.StartGame:
                            returnPayload = (await StartGameRunExeAGS3Async(requestPayload, true)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.RunExecutable:
                            returnPayload = (await StartGameRunExeAGS3Async(requestPayload, false)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.OptimizationActive:
                            returnPayload = (await IsOptimizationActiveAGS3Async(requestPayload)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.AutoUpdateAssets:
                            returnPayload = (await AutoUpdateAssetsAGS3Async(requestPayload)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.GenericIGTEnable:
                            returnPayload = (await EnableDisableGenericIGTAGS3Async(requestPayload, true)).ToPayload();
                            break;
                        case AGS_IGLOO_BridgeType.GenericIGTDisable:
                            returnPayload = (await EnableDisableGenericIGTAGS3Async(requestPayload, false)).ToPayload();
                            break;
                        // No work is done for DetectOffline. Offline packages are instead handled
                        // inside detect and settings calls when OfflineInfo.IsOffline is true.
                        case AGS_IGLOO_BridgeType.DetectOffline:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception text is appended to the message, and the same concatenation
                // becomes ErrorMessage in the returned payload.
                LoggingServices.Instance.WriteLine<AGS3Service>("Invoke. Exception:" + ex.Message + ex.InnerException, PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
                returnPayload.Success = false;
                returnPayload.ErrorMessage = ex.Message + ex.InnerException;
            }
            return JsonConvert.SerializeObject(returnPayload);
        }

        /// <summary>
        /// DetectRescanAGS3Async
        /// </summary>
        /// <param name="requestPayload">request payload</param>
        /// <param name="rescan">rescan</param>
        /// <returns>Task<IGLOODetectReturnStatus></returns>
        private async Task<IGLOODetectReturnStatus> DetectRescanAGS3Async(IGLOORequestPayload requestPayload, bool rescan)
        {
            IGLOODetectReturnStatus returnStatus = new IGLOODetectReturnStatus();           // Reusing this for the return.
            // The list is attached to returnStatus before it is filled. Because the reference is
            // shared, items added later appear in the result, and on an error result the caller
            // gets an empty list rather than null.
            List<IGLOOGameInfo> LocalDetectedGamesList = new List<IGLOOGameInfo>();
            try
            {
                if (requestPayload == null)
                    throw new ArgumentNullException("IGLOORequestPayload instance is not valid.");

                // A new library object per call, disposed at the end of the using block;
                // CallFromApp decides which implementation the manager builds.
                using (IAGS agsObj = agsInstanceManager.GetAgsObject(requestPayload.CallFromApp))
                {
                    IntPtr apiResult;
                    List<GameInfo> agsDetectedGameLists;
                    // The offline package must be initialized on this same object before the
                    // detect call. A failed initialization is only logged, and detection still
                    // proceeds.
                    if(requestPayload?.OfflineInfo?.IsOffline == true)
                    {
                        InitOfflinePackage(requestPayload, agsObj);
                    }
                    
                    // ReScan calls ListDetectedGames and Detect calls DetectGames; both fill the
                    // same out list and return a raw result code.
                    if (rescan)
                    {
                        apiResult = agsObj.ListDetectedGames(out agsDetectedGameLists);
                    }
                    else
                    {
                        apiResult = agsObj.DetectGames(out agsDetectedGameLists);
                    }
                    // Success is set first and cleared below if IsError flags the result.
                    // ErrorCode carries the raw result even when it succeeds.
                    returnStatus.Success = true;
                    returnStatus.ErrorCode = (int)apiResult;
                    returnStatus.DetectedGameLists = LocalDetectedGamesList;

                    if (agsInstanceManager.IsError(apiResult))
                    {
                        returnStatus.Success = false;
                        LoggingServices.Instance.WriteLine<AGS3Service>("DetectRescanAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
                    }
                    else
                    {
                        // A null or empty list from the library is not a failure: Success stays
                        // true and DetectedGameLists is empty.
                        if (agsDetectedGameLists == null || !agsDetectedGameLists.Any())
                        {
                            LoggingServices.Instance.WriteLine<AGS3Service>("DetectRescanAGS3Async. Detected games list is empty", PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Info);
                        }
                        else
                        {
                            foreach (var item in agsDetectedGameLists)
                            {
                                // Copies each library GameInfo into the bridge model, mapping
                                // TitleName to GameName and ExecutableLocation to EXEPath. A null
                                // AppliedProfile becomes -1, so a game with no applied profile
                                // reports -1.
                                LocalDetectedGamesList.Add(new IGLOOGameInfo
                                {
                                    TitleId = item.TitleId,
                                    GameName = item.TitleName,
                                    Optimizable = item.Optimizable,
                                    Optimized = item.Optimized,
                                    AppliedProfile = item.AppliedProfile ?? -1,
                                    Detected = item.Detected,
                                    EXEPath = item.ExecutableLocation,
                                    IGTAvailable = item.IGTAvailable,
                                    IGTEnabled = item.IGTEnabled
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ErrorCode keeps its default of -1 if the exception came before the library call,
                // or the raw result if it came after.
                returnStatus.Success = false;
                returnStatus.ErrorMessage = ex.Message;
                LoggingServices.Instance.WriteLine<AGS3Service>("DetectRescanAGS3Async. Exception:" + ex.Message + ex.InnerException, PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
            }
            return returnStatus;
        }

        /// <summary>
        /// ApplyRestoreSettingAGS3Async
        /// </summary>
        /// <param name="requestPayload">request payload</param>
        /// <param name="bApply">apply</param>
        /// <returns>Task<IGLOOReturnStatus></returns>
        private async Task<IGLOOReturnStatus> ApplyRestoreSettingAGS3Async(IGLOORequestPayload requestPayload, bool bApply)
        {
            // ErrorCode starts at -1 from IGLOOReturnStatus, so a request rejected before the
            // library call reports -1.
            IGLOOReturnStatus returnStatus = new IGLOOReturnStatus();

            try
            {
                // Only the first game is used. A null payload, null or empty Games, or a first
                // TitleId of 0 or less all go to the ArgumentNullException below, which the catch
                // turns into Success false with that message.
                if (requestPayload != null && requestPayload.Games?.FirstOrDefault()?.TitleId > 0)
                {
                    using (IAGS agsObj = agsInstanceManager.GetAgsObject(requestPayload.CallFromApp))
                    {
                        IntPtr apiResult;
                        if (requestPayload?.OfflineInfo?.IsOffline == true)
                        {
                            InitOfflinePackage(requestPayload, agsObj);
                        }

                        // Apply passes the fixed second argument 1 to ApplySettings; restore
                        // passes only the title.
                        if (bApply)
                            apiResult = agsObj.ApplySettings(requestPayload.Games.FirstOrDefault().TitleId, 1);
                        else
                            apiResult = agsObj.RestoreSettings(requestPayload.Games.FirstOrDefault().TitleId);

                        returnStatus.ErrorCode = (int)apiResult;
                        returnStatus.Success = true;
                        // Zero means plain success. A nonzero result that IsError does not flag is
                        // logged at Debug and still counts as success with that code in ErrorCode;
                        // only a flagged result sets Success false.
                        if (returnStatus.ErrorCode != 0)
                        {
                            if (agsInstanceManager.IsError(apiResult))
                            {
                                LoggingServices.Instance.WriteLine<AGS3Service>("ApplyRestoreSettingAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
                                returnStatus.Success = false;
                            }
                            else
                            {
                                LoggingServices.Instance.WriteLine<AGS3Service>("ApplyRestoreSettingAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Debug);
                            }
                        }
                    }
                }
                else
                    throw new ArgumentNullException("IGLOORequestPayload instance is not valid.");
            }
            catch (Exception ex)
            {
                returnStatus.Success = false;
                returnStatus.ErrorMessage = ex.Message;
                LoggingServices.Instance.WriteLine<AGS3Service>("ApplyRestoreSettingAGS3Async. Exception:" + ex.Message + ex.InnerException, PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
            }
            return returnStatus;
        }

        /// <summary>
        /// StartGameRunExeAGS3Async
        /// </summary>
        /// <param name="requestPayload">request payload</param>
        /// <param name="startGame">start game</param>
        /// <returns>Task<IGLOOReturnStatus></returns>
        private async Task<IGLOOReturnStatus> StartGameRunExeAGS3Async(IGLOORequestPayload requestPayload, bool startGame)
        {
            // Success starts false and ErrorCode -1, so a request that fails the check below
            // returns those defaults with no error message.
            IGLOOReturnStatus returnStatus = new IGLOOReturnStatus();
            try
            {
                // The check depends on the mode: StartGame needs a first game with a positive
                // TitleId, and RunExecutable needs a first game with a non-empty EXEPath.
                if (((startGame && requestPayload.Games?.FirstOrDefault()?.TitleId > 0)
                   || (!startGame && !string.IsNullOrEmpty(requestPayload.Games?.FirstOrDefault()?.EXEPath))))
                {
                    using (IAGS agsObj = agsInstanceManager.GetAgsObject(requestPayload.CallFromApp))
                    {
                        IntPtr apiResult;

                        if (startGame)
                            apiResult = agsObj.StartGame(requestPayload.Games.FirstOrDefault().TitleId);
                        else
                            apiResult = agsObj.RunExternalExecutable(requestPayload.Games.FirstOrDefault().EXEPath, null);

                        // Besides anything IsError flags, the raw results 3030 and 2031 are also
                        // treated as failures here. The raw code is kept only on failure; success
                        // always reports ErrorCode 0.
                        if (agsInstanceManager.IsError(apiResult) || (int)apiResult == 3030 || (int)apiResult == 2031)
                        {
                            returnStatus.ErrorCode = (int)apiResult;
                            returnStatus.Success = false;
                            LoggingServices.Instance.WriteLine<AGS3Service>("StartGameRunExeAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
                        }
                        else
                        {
                            returnStatus.Success = true;
                            returnStatus.ErrorCode = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Success is not set here; it remains false from construction.
                returnStatus.ErrorMessage = ex.Message;
                LoggingServices.Instance.WriteLine<AGS3Service>("StartGameRunExeAGS3Async. Exception:" + ex.Message + ex.InnerException, PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
            }
            return returnStatus;
        }

        /// <summary>
        /// IsOptimizationActiveAGS3Async
        /// </summary>
        /// <param name="requestPayload">request payload</param>
        /// <returns>Task<IGLOOBridgeIsOptimizedReturnPayload></returns>
        private async Task<IGLOOBridgeIsOptimizedReturnPayload> IsOptimizationActiveAGS3Async(IGLOORequestPayload requestPayload)
        {
            // Results are keyed by TitleId, one entry per game with a positive TitleId. Success
            // starts true, and any single failure clears it.
            IGLOOBridgeIsOptimizedReturnPayload returnPayload = new IGLOOBridgeIsOptimizedReturnPayload();
            returnPayload.GameOptimized = new Dictionary<int, IGLOOOptimizedReturnStatus>();
            returnPayload.Success = true;
            // A null or empty Games list returns at once with Success true and an empty
            // dictionary, without creating a library object.
            if (requestPayload.Games?.Any() != true)
            {
                return returnPayload;
            }

            try
            {
                using (IAGS agsObj = agsInstanceManager.GetAgsObject(requestPayload.CallFromApp))
                {
                    // All games share one library object. Entries that are null or have a TitleId
                    // of 0 or less are skipped. A TitleId repeated in the request makes
                    // Dictionary.Add throw, which ends the loop in the catch with Success false
                    // and only the entries added so far.
                    foreach (var games in requestPayload.Games)
                    {
                        if (games?.TitleId > 0)
                        {
                            var returnStatus = new IGLOOOptimizedReturnStatus() { Status = false };
                            // The entry is added with Status false before the call, so a title
                            // whose call fails stays in the dictionary marked false.
                            returnPayload.GameOptimized.Add(games.TitleId, returnStatus);
                            // Status records only whether IsProfileActive returned a non-error
                            // result. The second argument is passed as 1.
                            IntPtr apiResult = agsObj.IsProfileActive(games.TitleId, 1);
                            if (agsInstanceManager.IsError(apiResult))
                            {
                                returnStatus.ErrorCode = (int)apiResult;
                                // The payload-level ErrorCode holds the code of the last failing
                                // title in request order. For example, if titles 10 and 20 both
                                // fail, it ends up as title 20's code.
                                returnPayload.ErrorCode = (int)apiResult;
                                returnPayload.Success = false;
                                LoggingServices.Instance.WriteLine<AGS3Service>("IsOptimizationActiveAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
                            }
                            else
                            {
                                returnStatus.Status = true;
                                returnPayload.GameOptimized[games.TitleId] = returnStatus;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                returnPayload.Success = false;
                returnPayload.ErrorMessage = ex.Message;
                LoggingServices.Instance.WriteLine<AGS3Service>("IsOptimizationActiveAGS3Async. Exception:" + ex.Message + ex.InnerException, PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
            }
            return returnPayload;
        }

        /// <summary>
        /// AutoUpdateAssetsAGS3Async
        /// </summary>
        /// <param name="requestPayload">request payload</param>
        /// <returns>Task<IGLOOReturnStatus></returns>
        private async Task<IGLOOReturnStatus> AutoUpdateAssetsAGS3Async(IGLOORequestPayload requestPayload)
        {
            // Reads nothing from the request but CallFromApp and updates all assets in one call.
            IGLOOReturnStatus returnStatus = new IGLOOReturnStatus();
            try
            {
                using (IAGS agsObj = agsInstanceManager.GetAgsObject(requestPayload.CallFromApp))
                {
                    IntPtr apiResult = agsObj.UpdateAllAssets();
                    returnStatus.ErrorCode = (int)apiResult;
                    returnStatus.Success = true;

                    // Results are classified as in apply/restore: 0 succeeds, a nonzero result not
                    // flagged by IsError succeeds with a Debug log, and a flagged result fails.
                    if (returnStatus.ErrorCode != 0)
                    {
                        if (agsInstanceManager.IsError(apiResult))
                        {
                            LoggingServices.Instance.WriteLine<AGS3Service>("AutoUpdateAssetsAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
                            returnStatus.Success = false;
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<AGS3Service>("AutoUpdateAssetsAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Debug);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from GetAgsObject or UpdateAllAssets leaves Success false and
                // ErrorCode -1 from construction.
                returnStatus.ErrorMessage = ex.Message;
                LoggingServices.Instance.WriteLine<AGS3Service>("AutoUpdateAssetsAGS3Async. Exception:" + ex.Message + ex.InnerException, PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
            }
            return returnStatus;
        }

        /// <summary>
        /// EnableDisableGenericIGTAGS3Async
        /// </summary>
        /// <param name="requestPayload">request payload</param>
        /// <param name="bEnable">enable</param>
        /// <returns>Task<IGLOOReturnStatus></returns>
        private async Task<IGLOOReturnStatus> EnableDisableGenericIGTAGS3Async(IGLOORequestPayload requestPayload, bool bEnable)
        {
            IGLOOReturnStatus returnStatus = new IGLOOReturnStatus();
            try
            {
                // Only the first game's TitleId is used. If it is missing or 0 or less, nothing
                // runs and the defaults return: Success false, ErrorCode -1 and no message.
                if (requestPayload.Games?.FirstOrDefault()?.TitleId > 0)
                {
                    using (IAGS agsObj = agsInstanceManager.GetAgsObject(requestPayload.CallFromApp))
                    {
                        IntPtr apiResult;

                        if (bEnable)
                            apiResult = agsObj.EnableGenericIGT(requestPayload.Games.FirstOrDefault().TitleId);
                        else
                            apiResult = agsObj.DisableGenericIGT(requestPayload.Games.FirstOrDefault().TitleId);

                        // Results are classified as in apply/restore and asset update.
                        returnStatus.ErrorCode = (int)apiResult;
                        returnStatus.Success = true;

                        if (returnStatus.ErrorCode != 0)
                        {
                            if (agsInstanceManager.IsError(apiResult))
                            {
                                LoggingServices.Instance.WriteLine<AGS3Service>("EnableDisableGenericIGTAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
                                returnStatus.Success = false;
                            }
                            else
                            {
                                LoggingServices.Instance.WriteLine<AGS3Service>("EnableDisableGenericIGTAGS3Async. Errorcode: " + ((int)apiResult).ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Debug);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                returnStatus.ErrorMessage = ex.Message;
                LoggingServices.Instance.WriteLine<AGS3Service>("EnableDisableIGTGenericAGS3Async. Exception:" + ex.Message + ex.InnerException, PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
            }
            return returnStatus;
        }

        /// <summary>
        /// Initializes an offline package on the given library object when OfflineInfo carries a
        /// non-empty path, and does nothing otherwise. Callers check IsOffline before calling.
        /// Errors are only logged, so the caller's next library call runs either way.
        /// </summary>
        private void InitOfflinePackage(IGLOORequestPayload requestPayload, IAGS agsObj)
        {
            if(string.IsNullOrEmpty(requestPayload?.OfflineInfo?.OfflinePackagePath) == false)
            {
                IntPtr apiResult = agsObj.InitializeOfflinePackage(requestPayload.OfflineInfo.OfflinePackagePath);

                if (agsInstanceManager.IsError(apiResult))
                {
                    LoggingServices.Instance.WriteLine<AGS3Service>("DetectAGS3Async. InitializeOfflinePackage returned: " + apiResult.ToString(), PellaRel.ZALSAREL.CoreLibrary.Logging.LogLevel.Error);
                }
            }

        }
    }
}
