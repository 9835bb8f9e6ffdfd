/*
 * Reads and writes D3D driver settings for each graphics adapter, keyed by LUID. The constructor
 * enumerates adapters and, for those flagged bIntelAdapter, caches their feature set and their
 * global settings as read from the driver. SetD3DDriverProfile turns a JSON profile into
 * application settings, marks every cached global entry as having a profile, and for each cached
 * adapter pushes the globals through the escape interface. It then writes the application bytes to
 * HKCU, HKLM, the driver registry path and the backend store via D3DManager. Global changes always
 * update _globalSettings first, because SetD3DGlobalSettings reads the values it sends from there.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.DataAccessService;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D
{
    public class D3DDriverInterface
    {
        /// <summary>
        /// Global settings per adapter LUID, seeded from defaults and overwritten by the driver's
        /// values when the escape query succeeds; SetD3DGlobalSettings sends whatever is stored
        /// here.
        /// </summary>
        private Dictionary<LUID, D3DGlobalSettings> _globalSettings;
        /// <summary>
        /// Feature flags per adapter LUID; an adapter has an entry only if it was flagged
        /// bIntelAdapter when this instance was built.
        /// </summary>
        private Dictionary<LUID, D3DFeatures> _gfxFeatures;

        /// <summary>
        /// Building an instance queries the driver. The adapter list is read once here, so an
        /// adapter missing from it is skipped by every getter and setter below for the life of the
        /// instance.
        /// </summary>
        public D3DDriverInterface()
        {
            _gfxFeatures = new Dictionary<LUID, D3DFeatures>();
            _globalSettings = new Dictionary<LUID, D3DGlobalSettings>();

            EscapeCall driverComm = new EscapeCall();
            List<GraphicsAdapterInfoPayload> adapters = driverComm.GetGraphicsAdapters(false);

            foreach (GraphicsAdapterInfoPayload adapter in adapters)
            {
                // Ensure Adapter is supported by this escape.
               if (adapter.bIntelAdapter)
               {
                    _gfxFeatures[adapter.AdapterID] = PlatformCapability.GetD3DFeatures(adapter.AdapterID);

                    // Get initial value for the global settings for each platform (read from escape).
                    ProcessD3DGlobalSettings(adapter.AdapterID);
               }
            }
        }

        /// <summary>
        /// Create one profile for the game
        /// To get the default application setting call GetD3DDefaultSettings() and update the values here based on the json
        /// </summary>
        /// <param name="strProfileTable"></param>
        /// <returns></returns>        
        public async Task<string> SetD3DDriverProfile(string strProfileTable)
        {
            // An empty input returns null, not a serialized payload, so callers must handle both
            // forms.
            if (string.IsNullOrEmpty(strProfileTable))
            {
                LoggingServices.Instance.WriteLine<D3DDriverInterface>("SetD3DDriverProfile. InputPayload is null", LogLevel.Error, null, LogFilters.None);
                return null;
            }

            // Deserialization sits outside the try, so malformed JSON faults the returned task
            // instead of producing a false status. The JSON literal null yields a null table,
            // which is caught below and gives Status false.
            var profileTable = JsonConvert.DeserializeObject<ProgramProfileTable>(strProfileTable);

            var d3dDriverPayload = new D3DDriverPayload();
            bool boolStatus = false;

            try
            {
                if (profileTable == null)
                {
                    LoggingServices.Instance.WriteLine<D3DDriverInterface>("SetD3DDriverProfile. Null", LogLevel.Error, null, LogFilters.None);
                    throw new ArgumentNullException("profileTable");
                }

                // The loop below writes into _globalSettings, so it runs over this copy rather
                // than over the dictionary it changes.
                var globalSettings = new Dictionary<LUID, D3DGlobalSettings>();
                foreach (var globalSetting in _globalSettings)
                {
                    globalSettings[globalSetting.Key] = globalSetting.Value;
                }

                // Update all global settings
                foreach (var global in globalSettings)
                {
                    var globalSetting = global.Value;
                    // The flag is only stored here; it reaches the driver later, when
                    // SetD3DApplicationSettings calls SetD3DGlobalSettings for each adapter.
                    globalSetting.ApplicationProfileExist = true;
                    _globalSettings[global.Key] = globalSetting;
                }

                var appSetting = new D3DApplicationSettingsManager();

                appSetting.AnisotropicFilteringValue = SetAnisotropicValues(profileTable.AnisotropicFiltering, profileTable.AnisotropicFilteringLevel);
                appSetting.VerticalSyncValue = GetVerticalSyncValue(profileTable.VerticalSync);

                SetAntialiasingValues(appSetting, profileTable.AntiAliasing, profileTable.AntiAliasingType);

                // Any mode other than Quality, including unlisted values, is sent as the
                // performance trilinear filter.
                switch (profileTable.TextureFilteringMode)
                {
                    case TextureFilterMode.Performance:
                        appSetting.TextureFilterMode = TEXTUREFILTER.TRILINEAR_FILTER_PERFORMANCE;
                        break;
                    case TextureFilterMode.Quality:
                        appSetting.TextureFilterMode = TEXTUREFILTER.TRILINEAR_FILTER_QUALITY;
                        break;
                    default:
                        appSetting.TextureFilterMode = TEXTUREFILTER.TRILINEAR_FILTER_PERFORMANCE;
                        break;
                }

                // Sharpening is on only for a positive level, and a negative level is clamped to
                // an amount of 0. For example, level 5 gives state 1 with amount 5, and level -3
                // gives state 0 with amount 0.
                appSetting.ISF = (SHARPENSTATE)(profileTable.ImageSharpeningLevel > 0 ? 1 : 0);
                appSetting.ISFSharpenAmount = profileTable.ImageSharpeningLevel < 0 ? (uint)0 : Convert.ToUInt32(profileTable.ImageSharpeningLevel);

                string execName = String.Empty;
                // An executable path takes priority. For C:\Games\foo.exe, the stored application
                // name is the full path and the registry value name is foo.exe. With no path, a
                // GameName of Chess gives Chess.demo as the value name and Chess as the
                // application name.
                if (!string.IsNullOrEmpty(profileTable.ExecutableLocation))
                {
                    appSetting.strApplicationName = Path.GetFullPath(profileTable.ExecutableLocation);
                    execName = Path.GetFileName(profileTable.ExecutableLocation);
                }
                else if (!string.IsNullOrEmpty(profileTable.GameName))
                {
                    execName = profileTable.GameName + ".demo";
                    appSetting.strApplicationName = profileTable.GameName;
                }

                if (!string.IsNullOrEmpty(execName))
                {
                    // Set to all platforms
                    foreach (KeyValuePair<LUID, D3DGlobalSettings> gfxFeature in _globalSettings)
                    {
                        SetD3DApplicationSettings(execName, appSetting, gfxFeature.Key);
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<D3DDriverInterface>("SetD3DDriverProfile. Program name and Program EXE is empty: could be demo mode.", LogLevel.Error, null, LogFilters.None);
                }

                // Status is true whenever no exception occurred, including when no name was found
                // and nothing was written.
                boolStatus = true;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DDriverInterface>("SetD3DDriverProfile. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);

                d3dDriverPayload.Status = false;
            }

            d3dDriverPayload.Status = boolStatus;

            // The body has no real await, so the work runs synchronously on the caller's thread
            // before the completed task is returned.
            return await Task.FromResult(JsonConvert.SerializeObject(d3dDriverPayload));
        }


        /// <summary>
        /// Returns struct of the default D3D settings. (for use with SetD3DDriverProfile())
        /// </summary>
        /// <returns>
        /// Returns the default D3D settings struct
        /// </returns>
        public DefaultSettingModel GetD3DDefaultSettings()
        {
            // Each call builds a new instance, so callers can edit the result before serializing
            // it for SetD3DDriverProfile.
            var defaultSettings = new DefaultSettingModel()
            {
                AnisotropicFiltering = 2,
                AnisotropicFilteringLevel = AnisotropicFilterLevel.Two,
                VerticalSync = 2,
                AntiAliasing = 0,
                AntiAliasingType = AntiAliasingTypes.CMAA,
                AntiAliasingSamplingLevel = 1,
                AdaptiveTessellation = 1,
                TextureFiltering = 1,
                TextureFilteringMode = TextureFilterMode.Performance,
                FramePacing = 1,
                ImageSharpeningMode = SharpeningFilterMode.Quality,
                ImageSharpeningLevel = 0

            };

            return defaultSettings;
        }

        // Adaptive Tess
        public bool GetAdaptiveTessellation(LUID luid)
        {
            D3DFeatures features;
            D3DGlobalSettings globalSettings;

            // Returns false for any LUID that lacks an entry in either dictionary, such as an
            // adapter without the bIntelAdapter flag.
            if (_gfxFeatures.TryGetValue(luid, out features) && _globalSettings.TryGetValue(luid, out globalSettings))
            {
                ProcessD3DGlobalSettings(luid);

                return (globalSettings.AdaptiveTessellation == D3D_AT.CUSTOM_AT_ENABLE);
            }

            return false;
        }

        public void SetAdaptiveTessellation(bool bEnable, LUID luid)
        {
            D3DFeatures features;
            D3DGlobalSettings globalSettings;

            if (_gfxFeatures.TryGetValue(luid, out features) && _globalSettings.TryGetValue(luid, out globalSettings))
            {                            
                // The value is written back to _globalSettings before SetD3DGlobalSettings runs,
                // because that method sends the stored entry, not this local.
                globalSettings.AdaptiveTessellation = bEnable ? D3D_AT.CUSTOM_AT_ENABLE : D3D_AT.CUSTOM_AT_DISABLE;

                _globalSettings[luid] = globalSettings;
                SetD3DGlobalSettings(luid);
            }

            return;
        }

        public async Task<string> DeleteD3DDriverProfile(string profileName)
        {
            var d3dDeleteDriverPayload = new D3DDeleteDriverPayload();

            try
            {
                bool boolStatus = false;

                // An empty name deletes nothing and leaves Status false.
                if (!string.IsNullOrEmpty(profileName))
                {
                    // registry         
                    RegistryService.DeleteHKLM("3D", profileName, true);
                    RegistryService.DeleteHKCU("3D", profileName, true);
                    // A null byte array makes the driver registry path drop the value rather than
                    // write one.
                    WriteToDriverRegistryPath(profileName, null);

                    // The registry values are deleted first. If that throws, the store entry is
                    // kept and the status stays false.
                    await new D3DManager().DeleteD3DSettingsAsync(profileName);

                    boolStatus = true;
                }

                d3dDeleteDriverPayload.Status = boolStatus;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DDriverInterface>("DeleteD3DDriverProfile. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }

            return JsonConvert.SerializeObject(d3dDeleteDriverPayload);
        }

        /// <summary>
        /// Returns the global D3D default struct values
        /// </summary>
        /// <param name="bProfileExists">Boolean value to indicate if PCT profile exists</param>
        /// <returns>Default Global settings</returns>
        public D3DGlobalSettings GetD3DDefaultGlobalSettings(LUID luid, bool bProfileExists = true)
        {
            // Only these two fields and, below, Adaptive Tessellation are set; every other field
            // keeps its type default.
            D3DGlobalSettings settings = new D3DGlobalSettings()
            {
                ApplicationOptimalModeEnable = D3D_AIL.AIL_ENABLE,
                ApplicationProfileExist = bProfileExists   // PCT profile existance
            };

            // Adaptive Tessellation is default OFF for supporting platforms
            D3DFeatures features;
            if (_gfxFeatures.TryGetValue(luid, out features))
            {
                if (features.AdaptiveTessellation)
                {
                   settings.AdaptiveTessellation = D3D_AT.CUSTOM_AT_DISABLE;
                }
            }

            return settings;
        }

        //Used only during bootup
        public void ProcessD3DStartupGlobal(LUID luid)
        {
            try
            {
                // The cached globals are refreshed from the driver before the escape interface is
                // asked to process mismatches.
                ProcessD3DGlobalSettings(luid);

                EscapeCall driverComm = new EscapeCall();
                IEscapeInterface escapeInterface = driverComm.GetEscapeInterface();
                escapeInterface.ProcessMismatch();
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DDriverInterface>("ProcessD3DStartupGlobal. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
        }

        // Process Global settings (UI and Adaptive Tess for platforms)
        public void ProcessD3DGlobalSettings(LUID luid, bool bProfileExists = true)
        {
            try
            {
                EscapeCall driverComm = new EscapeCall();
                IEscapeInterface driverApi = driverComm.GetEscapeInterface(luid);
                // The entry is reset to defaults before querying, so a failed query leaves
                // defaults rather than stale values. If GetEscapeInterface throws, this line is
                // skipped and the old entry remains.
                _globalSettings[luid] = GetD3DDefaultGlobalSettings(luid, bProfileExists);

                // Update default values only if query is successful on the platform
                D3DGlobalSettings escapeSettings;
                // The lookup always succeeds right after the assignment above. The query fills
                // escapeSettings by reference, and that result is kept only when the call reports
                // success.
                if (_globalSettings.TryGetValue(luid, out escapeSettings) && driverApi.GetD3DGlobalSettings(ref escapeSettings))
                {
                    _globalSettings[luid] = escapeSettings;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DDriverInterface>("ProcessD3DGlobalSettings. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// The adapter list is enumerated fresh on every call. The result is true if any adapter's
        /// ProductFamily, taken as a number, is at least 32, so it is the same for every luid
        /// passed.
        /// </summary>
        public bool GetISFSupported(LUID luid)
        {
            EscapeCall driverComm = new EscapeCall();
            List<GraphicsAdapterInfoPayload> adapters = driverComm.GetGraphicsAdapters(false);
            return adapters.Any(x => (uint)x.ProductFamily >= 32u);
        }
        #region Core Methods
        /// <summary>
        /// Unlisted values fall back to application choice, the same as ApplicationControlled.
        /// </summary>
        private D3D_VERTICAL_SYNC GetVerticalSyncValue(VerticalSync type)
        {
            switch (type)
            {
                case VerticalSync.AlwaysOff:
                    return D3D_VERTICAL_SYNC.CUSTOM_VSYNC_ALWAYS_OFF;
                case VerticalSync.AlwaysOn:
                    return D3D_VERTICAL_SYNC.CUSTOM_VSYNC_ALWAYS_ON;
                case VerticalSync.ApplicationControlled:
                    return D3D_VERTICAL_SYNC.CUSTOM_VSYNC_APPLICATION_CHOICE;
                default:
                    return D3D_VERTICAL_SYNC.CUSTOM_VSYNC_APPLICATION_CHOICE;
            }
        }

        /// <summary>
        /// Only AlwaysOn with a listed level forces a sample count; for example, AlwaysOn with
        /// Eight gives 8X. AlwaysOff, application control, an unlisted level and unlisted modes all
        /// give application choice.
        /// </summary>
        private D3D_ANISOTROPIC_FILTERING SetAnisotropicValues(AnisotropicFiltering anisotropicFiltering, AnisotropicFilterLevel anisotropicFilterLevel)
        {
            switch (anisotropicFiltering)
            {
                case AnisotropicFiltering.AlwaysOff:
                    return D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE;
                case AnisotropicFiltering.AlwaysOn:
                    switch (anisotropicFilterLevel)
                    {
                        case AnisotropicFilterLevel.Two:
                            return D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_2X;
                        case AnisotropicFilterLevel.Four:
                            return D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_4X;
                        case AnisotropicFilterLevel.Eight:
                            return D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_8X;
                        case AnisotropicFilterLevel.Sixteen:
                            return D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_16X;
                        default:
                            return D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE;
                    }
                case AnisotropicFiltering.ApplicationControlled:
                    return D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE;
                default:
                    return D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE;
            }
        }

        /// <summary>
        /// AlwaysOn with CMAA disables MSAA and overrides with CMAA, while AlwaysOn with any other
        /// type falls back to application choice. An unlisted antiAliasing value leaves both fields
        /// as the manager already had them.
        /// </summary>
        private void SetAntialiasingValues(D3DApplicationSettingsManager appSettings, AntiAliasing antiAliasing, AntiAliasingTypes antiAliasingTypes)
        {
            switch (antiAliasing)
            {
                case AntiAliasing.AlwaysOff:  // Force off or override off
                    appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_DISABLED;
                    appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_SETTING_TURN_OFF;
                    break;
                case AntiAliasing.ApplicationControlled: // Application controlled
                    appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_APPLICATION_CHOICE;
                    appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_ENHANCE_APPLICATION;
                    break;
                case AntiAliasing.AlwaysOn: // Force on or override on
                    switch (antiAliasingTypes)
                    {
                        case AntiAliasingTypes.CMAA:
                            appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_DISABLED;
                            appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_OVERRIDE_APPLICATION;
                            break;
                        default:
                            appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_APPLICATION_CHOICE;
                            appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_ENHANCE_APPLICATION;
                            break;
                    }
                    break;
            }
        }
        #endregion
        #region Private Helpers
        private void SetD3DApplicationSettings(string appName, D3DApplicationSettingsManager appSettings, LUID luid)
        {
            // The byte layout depends on ISF support: the newer settings struct is serialized when
            // it is supported, and the older one otherwise.
            byte[] appBytes = GetISFSupported(luid) ? DriverInterface<D3DApplicationNewSettings>.GetByteArray(appSettings.NewInterface) : DriverInterface<D3DApplicationSettings>.GetByteArray(appSettings.Interface);

            // set global settings
            SetD3DGlobalSettings(luid);

            // Binary format              
            RegistryService.WriteHKCU("3D", appName, appBytes, RegistryValueKind.Binary, true, false);
            // The same bytes go to HKCU, HKLM, the driver registry path and the store, in that
            // order; an exception in a registry write stops the later steps.
            RegistryService.WriteHKLM("3D", appName, appBytes, RegistryValueKind.Binary, true);

            WriteToDriverRegistryPath(appName, appBytes);

            // Latin-1 maps each byte to one character and back, so the store holds the same bytes
            // as the registry. The save task is not awaited, and its failures are only logged
            // inside D3DManager.
            string strByteData = System.Text.Encoding.Latin1.GetString(appBytes);
            new D3DManager().SetD3DSettingsAsync(appName, strByteData, luid);
        }


        private void SetD3DGlobalSettings(LUID luid)
        {
            EscapeCall driverComm = new EscapeCall();
            IEscapeInterface driverApi = driverComm.GetEscapeInterface(luid);

            D3DGlobalSettings globalSettings;
            // With no cached entry for the LUID, nothing is sent to the driver or written
            // anywhere.
            if (_globalSettings.TryGetValue(luid, out globalSettings))
            {
                // escape
                driverApi.SetD3DGlobalSettings(globalSettings);

                byte[] globalBytes = DriverInterface<D3DGlobalSettings>.GetByteArray(globalSettings);

                // Driver registry
                WriteToDriverRegistryPath("Global", globalBytes);
                // The same global bytes are written under both names.
                WriteToDriverRegistryPath("GlobalN", globalBytes);

                string strByteData = System.Text.Encoding.Latin1.GetString(globalBytes);

                // Not awaited, so the store save may still be running when this method returns;
                // failures are only logged inside D3DManager.
                new D3DManager().SetD3DGlobalSettingsAsync(luid, strByteData);
            }
        }

        private void WriteToDriverRegistryPath(string appName, byte[] appBytes)
        {
            // Errors are logged and swallowed so that a failed driver registry write does not stop
            // the store write that follows. Null appBytes delete the value instead.
            try
            {
                D3DSettingsRegistry settingRegistryInfo = new D3DSettingsRegistry
                {
                    Name = appName,
                    Value = appBytes
                };

                EscapeCall driverComm = new EscapeCall();
                List<GraphicsAdapterInfoPayload> adapters = driverComm.GetGraphicsAdapters(false);

                // Adapters are enumerated again on each call. The PCI location of every adapter
                // flagged bIntelAdapter goes into one request, so a single call covers all of
                // them.
                List<PCILocation> PCILocations = new List<PCILocation>();
                foreach (GraphicsAdapterInfoPayload adapter in adapters)
                {
                    // Ensure Adapter is supported by this escape.
                    if (adapter.bIntelAdapter)
                    {
                        PCILocations.Add(adapter.PciLocation);
                    }
                }

                settingRegistryInfo.PCIInfo = PCILocations;

                RegistryService.SetD3DSettingDriverRegPath(settingRegistryInfo);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DDriverInterface>("SetD3DApplicationSettings. Driver registry failed:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
        }

        #endregion
    }
}
