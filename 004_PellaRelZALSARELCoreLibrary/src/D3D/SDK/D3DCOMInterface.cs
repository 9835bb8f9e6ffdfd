/*
 * Turns a caller's byte buffer into a typed request by request GUID, hands it to the settings
 * store, the 3D manager or the display driver, and returns the result as bytes. Reads return their
 * payload as is, while writes pack a status record. On an unknown GUID or an exception the
 * returned bytes are an error code, not payload, so the caller has to check errorCode before
 * reading them. Each async call is blocked on with GetAwaiter().GetResult(), so both methods are
 * synchronous for their caller.
 */
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.D3D.SDK.Model;
using PellaRel.ZALSAREL.CoreLibrary.DataAccessService;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Text;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.SDK
{
    /// <summary>
    /// Byte-array routing of the 3D requests by GUID to the 3D classes; errorCode is 0 on success,
    /// -1 for an unknown GUID and the failure code after an exception.
    /// </summary>
    public class D3DCOMInterface
    {
        /// <summary>
        /// Game settings (InputDataGetD3DGameSettings) come from the local store as the bytes they
        /// were saved as; global settings (InputDataD3DGlobalSettings) are the adapter's, as UTF-8
        /// JSON.
        /// </summary>
        public byte[] GetD3DData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // Set before the try so both read cases report 0 without touching it; the default case
            // and the catch overwrite it.
            errorCode = 0;
            try
            {
                switch (strGUID)
                {
                    case D3DGuids.GUID_GET_GAME_SETTINGS:
                        {
                            InputDataGetD3DGameSettings inputData = DriverInterface<InputDataGetD3DGameSettings>.GetStructure(inputByteData);
                            // The store lookup uses the game name as its Id, and the calling
                            // thread waits here for it to finish. Exceptions come out unwrapped
                            // and go to the catch below.
                            D3DAppDriverReturnData gameData = DataAccessManager.Instance.BackendDatabase.D3DDataRetrievalAsync(new D3DAppDriverData() { Id = inputData.GameName }).GetAwaiter().GetResult();
                            return gameData.ByteData;
                        }
                    case D3DGuids.GUID_GET_GLOBAL_GAME_SETTINGS:
                        {
                            InputDataD3DGlobalSettings inputData = DriverInterface<InputDataD3DGlobalSettings>.GetStructure(inputByteData);
                            // The adapter is chosen by the luid in the request, not by the adapter
                            // currently in use.
                            return Encoding.UTF8.GetBytes(new GlobalSettings().GetGlobalSettings(inputData.luid));
                        }
                    default:
                        {
                            errorCode = -1;
                            return COMUtil.GetCode(ErrorCode.NOT_SUPPORTED);
                        }
                }
            }
            catch (Exception ex)
            {
                errorCode = (int)ErrorCode.FAILED;
                // Concatenating a null InnerException adds nothing, so the message ends with just
                // ex.Message.
                LoggingServices.Instance.WriteLine<D3DCOMInterface>("GetD3DData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return COMUtil.GetCode(ErrorCode.FAILED);
            }
        }

        /// <summary>
        /// A game's settings (InputDataSaveD3DGameSettings) are saved for the adapter in use; the
        /// 3D sharpness (SDKD3DSetDisplaySharpness) goes to the driver. Both return a packed
        /// SDKSetD3DReturn.
        /// </summary>
        public byte[] SetD3DData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            errorCode = 0;
            try
            {
                // Starts at -1 as the failure value. Each case below replaces it before the record
                // is packed.
                SDKSetD3DReturn returnData = new SDKSetD3DReturn() { Status = -1 };
                switch (strGUID)
                {
                    case D3DGuids.GUID_SAVE_GAME_DATA:
                        {
                            InputDataSaveD3DGameSettings inputData = DriverInterface<InputDataSaveD3DGameSettings>.GetStructure(inputByteData);
                            // D3DManager keeps the settings as the Latin-1 text of their bytes.
                            string settings = Encoding.Latin1.GetString(DriverInterface<D3DApplicationSettings>.GetByteArray(inputData.d3DApplicationSettings));
                            // The adapter is asked from the driver at save time; the request
                            // carries no adapter id.
                            LUID luid = new EscapeCall().GetAdapterID();
                            // The manager's bool becomes 0 for true and -1 for false.
                            returnData.Status = new D3DManager().SetD3DSettingsAsync(inputData.GameName, settings, luid).GetAwaiter().GetResult() ? 0 : -1;
                            break;
                        }
                    case D3DGuids.GUID_SET_D3D_DISPLAYSHARPNESS:
                        {
                            // Enable counts as on only when it equals exactly 1; 0, 2 or any other
                            // value turns sharpness off.
                            SDKD3DSetDisplaySharpness inputData = DriverInterface<SDKD3DSetDisplaySharpness>.GetStructure(inputByteData);
                            DisplaySharpnessPayload payload = new DisplaySharpnessPayload()
                            {
                                Enable = inputData.Enable == 1,
                                SharpnessIntensity = inputData.Intensity,
                                ModeSet = inputData.ModeSet
                            };
                            NativeMethods.NTStatus status = Display.GeneralSettings.GeneralSettings.SetSharpness(payload);
                            // The driver's status is passed on as its integer value, not mapped to
                            // 0 and -1 like the save case.
                            returnData.Status = (int)status;
                            break;
                        }
                    default:
                        {
                            errorCode = -1;
                            // Returns before packing, so an unknown GUID gets the code bytes
                            // instead of an SDKSetD3DReturn.
                            return COMUtil.GetCode(ErrorCode.NOT_SUPPORTED);
                        }
                }

                // Reached only through a break from one of the two handled cases.
                return DriverInterface<SDKSetD3DReturn>.GetByteArray(returnData);
            }
            catch (Exception ex)
            {
                errorCode = (int)ErrorCode.FAILED;
                LoggingServices.Instance.WriteLine<D3DCOMInterface>("SetD3DData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return COMUtil.GetCode(ErrorCode.FAILED);
            }
        }
    }
}
