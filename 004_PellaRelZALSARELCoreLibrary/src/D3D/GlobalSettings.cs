/*
 * Reads and writes a set of global graphics driver settings for one adapter, exchanged with
 * callers as JSON strings. GetGlobalSettings gathers pixel scaling, CFPS, async compute and
 * adaptive sync state into one GlobalSettingsPayload and serializes it. SetGlobalSettings
 * deserializes such a payload and applies only the single setting named by its ChangedSetting
 * field. Driver access goes through an escape interface obtained per adapter LUID from EscapeCall.
 * Adaptive sync reads walk DisplayManager's adapter list, while adaptive sync writes target the
 * primary display.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.D3D
{
    using Display;
    using Display.Manager;
    using Display.Model;
    using Driver;
    using Driver.DriverInterface;
    using Driver.DriverInterface.Legacy.Model;
    using Driver.Native;
    using CoreLibrary.Model.Backend;
    using Logging;

    using Model;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Global Settings Class
    /// </summary>
    public class GlobalSettings
    {
        /// <summary>
        /// Gets the global settings.
        /// </summary>
        /// <param name="adapterID">The adapterid.</param>
        /// <returns></returns>
        public string GetGlobalSettings(LUID adapterID)
        {
            LoggingServices.Instance.WriteLine<GlobalSettings>("GetGlobalSettings: Getting global settings", LogLevel.Debug, null, LogFilters.None);
            GlobalSettingsPayload retGlobalSettings = new GlobalSettingsPayload();
            D3DDriverInterface d3dDriverInterface = new D3DDriverInterface();
            ASyncComputePayload asyncComputeInfo = new ASyncComputePayload();
            // One escape interface is fetched here and reused both for the async compute query and
            // for every display's adaptive sync query below.
            IEscapeInterface escapeCallItem = new EscapeCall().GetEscapeInterface(adapterID);

            //Get D3DStartupGlobal Settings since it is tied with other items
            d3dDriverInterface.ProcessD3DStartupGlobal(adapterID);

            #region Get Pixel Scaling

            // GetPixelScaling returns JSON text, so it is turned back into PixelScalingData before
            // being stored; storing the string would nest it as an escaped string inside the final
            // JSON.
            var pixelScalingString = new PixelScaling().GetPixelScaling(adapterID);
            var pixelScaling = JsonConvert.DeserializeObject<PixelScalingData>(pixelScalingString);
            retGlobalSettings.PixelScaling = pixelScaling;

            #endregion


            retGlobalSettings.CFPS_Payload = CFPS.GetCFPS(adapterID);


            // The escape call fills asyncComputeInfo through the ref parameter; no status is
            // checked, so the payload holds whatever the call leaves in it.
            escapeCallItem.GetASyncCompute(ref asyncComputeInfo);
            retGlobalSettings.AsyncCompute = asyncComputeInfo;

            // Only the first display reporting Supported contributes adaptive sync values, and the
            // loop stops there. For example, with display A unsupported and display B supported
            // with VRR on, the payload reports B's values and later displays are not queried. If
            // no display is supported, these fields keep the payload's defaults.
            foreach (var diplayItem in DisplayManager.Instance.DisplayAdaptersList)
            {
                // A fresh AdaptiveSync per display keeps one display's values from carrying over
                // into the next query.
                AdaptiveSync AdaptiveSyncInfo = new AdaptiveSync();
                escapeCallItem.GetAdaptiveSyncInfo(diplayItem.displayUID, adapterID, ref AdaptiveSyncInfo);

                if (AdaptiveSyncInfo.Supported)
                {
                    retGlobalSettings.AdaptiveSyncSupported = AdaptiveSyncInfo.Supported;
                    retGlobalSettings.AdaptiveSync = AdaptiveSyncInfo.VRREnable;
                    retGlobalSettings.AdaptiveSyncHighFPS = AdaptiveSyncInfo.VRRHighFPSEnabled;
                    retGlobalSettings.AdaptiveSyncLowFPS = AdaptiveSyncInfo.VRRHLowFPSEnabled;
                    break;

                }
            }

            return JsonConvert.SerializeObject(retGlobalSettings);
        }

        /// <summary>
        /// The input string is never parsed: Status is true for any non-null string and false for
        /// null, and the result payload is serialized either way.
        /// </summary>
        public string SetAdaptiveTessellation(string strGlobalSettings)
        {
            GlobalSettingReturnPayload retGlobalSettings = new GlobalSettingReturnPayload();
            try
            {
                if (strGlobalSettings == null)
                {
                    LoggingServices.Instance.WriteLine<GlobalSettings>("SetGlobalSettings: global settings are Null", LogLevel.Error, null, LogFilters.None);
                    retGlobalSettings.Status = false;
                }
                else
                {
                    retGlobalSettings.Status = true;
                }
            }
            catch (Exception e)
            {
                // A caught exception is only logged; the payload is still returned with whatever
                // Status was set before the exception.
                LoggingServices.Instance.WriteLine<GlobalSettings>("SetAdaptiveTessellation. Exception:" + e.Message + e.InnerException,
                    LogLevel.Error, null, LogFilters.None);
            }
            
            return JsonConvert.SerializeObject(retGlobalSettings);
        }
        /// <summary>
        /// Sets the global settings.
        /// </summary>
        /// <param name="strGlobalSettings"> Setting string to be set from the UI</param>
        public void SetGlobalSettings(string strGlobalSettings)
        {
            // Unlike SetAdaptiveTessellation, a null input throws here instead of reporting a
            // status.
            if (null == strGlobalSettings)
            {
                LoggingServices.Instance.WriteLine<GlobalSettings>("SetGlobalSettings: global settings are Null", LogLevel.Error, null, LogFilters.None);
                throw new ArgumentException("GlobalSettingsPayload");
            }

            var globalSettings = JsonConvert.DeserializeObject<GlobalSettingsPayload>(strGlobalSettings);

            // Each call applies exactly one setting chosen by ChangedSetting; every other field in
            // the payload is ignored.
            ApplyDriverSettings changedSetting = globalSettings.ChangedSetting;
            switch (changedSetting)
            {
                case ApplyDriverSettings.PixelScaling:
                    // SetPixelScaling takes JSON text, so the typed value is serialized again,
                    // mirroring the read path in GetGlobalSettings.
                    new PixelScaling().SetPixelScaling(JsonConvert.SerializeObject(globalSettings.PixelScaling),globalSettings.AdapterID);
                    break;
                case ApplyDriverSettings.AdaptiveSync:
                    // Writes go to the primary display, while reads take the first supported
                    // display in the adapter list, so the two may refer to different displays.
                    int displayUID = DisplayManager.Instance.GetPrimaryDisplayID();
                    IEscapeInterface escapeCallItemA = new EscapeCall().GetEscapeInterface(globalSettings.AdapterID);
                    NativeMethods.NTStatus status = escapeCallItemA.SetAdaptiveSync(displayUID, globalSettings.AdaptiveSync);

                    // A failed status is only logged and not returned, so the caller gets no sign
                    // that the value was not applied.
                    if (status != NativeMethods.NTStatus.STATUS_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<GlobalSettings>("SetGlobalSettings: Not able to set Adaptive Sync Value", LogLevel.Error, null, LogFilters.None);
                    }
                    break;
                case ApplyDriverSettings.AdaptiveSyncHighFPS:
                    int displayUID1 = DisplayManager.Instance.GetPrimaryDisplayID();
                    IEscapeInterface escapeCallItemB = new EscapeCall().GetEscapeInterface(globalSettings.AdapterID);
                    NativeMethods.NTStatus statusAsyncHighFPS = escapeCallItemB.SetAdaptiveSyncHighFPS(displayUID1, globalSettings.AdaptiveSyncHighFPS);

                    // Same primary-display write and log-only failure handling as the AdaptiveSync
                    // case.
                    if (statusAsyncHighFPS != NativeMethods.NTStatus.STATUS_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<GlobalSettings>("SetGlobalSettings: Not able to set Adaptive Sync High FPS Value", LogLevel.Error, null, LogFilters.None);
                    }
                    break;
                case ApplyDriverSettings.AdaptiveSyncLowFPS:
                    int displayUID2 = DisplayManager.Instance.GetPrimaryDisplayID();
                    IEscapeInterface escapeCallItemC = new EscapeCall().GetEscapeInterface(globalSettings.AdapterID);
                    NativeMethods.NTStatus statusAsyncLowFPS = escapeCallItemC.SetAdaptiveSyncLowFPS(displayUID2, globalSettings.AdaptiveSyncLowFPS);

                    // Same primary-display write and log-only failure handling as the AdaptiveSync
                    // case.
                    if (statusAsyncLowFPS != NativeMethods.NTStatus.STATUS_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<GlobalSettings>("SetGlobalSettings: Not able to set Adaptive Sync Low FPS Value", LogLevel.Error, null, LogFilters.None);
                    }
                    break;
                case ApplyDriverSettings.CFPS:
                    CFPS.SetCFPS(globalSettings.CFPS_Payload, globalSettings.AdapterID);
                    break;
                case ApplyDriverSettings.AsyncCompute:
                    IEscapeInterface escapeCallItemD = new EscapeCall().GetEscapeInterface(globalSettings.AdapterID);
                    // Async compute is set per adapter, so no display ID is passed.
                    NativeMethods.NTStatus status1 = escapeCallItemD.SetASyncCompute(globalSettings.AsyncCompute);

                    if (status1 != NativeMethods.NTStatus.STATUS_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<GlobalSettings>("SetGlobalSettings: Not able to set ASync Compute" , LogLevel.Error, null, LogFilters.None);
                    }
                    break;
                // Any unrecognized ChangedSetting value is logged and nothing is applied.
                default:
                    LoggingServices.Instance.WriteLine<GlobalSettings>("SetGlobalSettings. Invalid Settings Type asked to be modified",
                        LogLevel.Error, null, LogFilters.None);
                    break;
            }
        }
    }
}
