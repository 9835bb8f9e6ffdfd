using IXROREL.CommonLibrary.Logging;
using Newtonsoft.Json.Linq;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.IO;
using Windows.Storage;

namespace IXROREL.CommonLibrary.Config
{
    /// <summary>
    /// Builds the log filter set from config.json in the app's local folder.
    /// </summary>
    public class ConfigService
    {

        #region LogFilters
        /// <summary>
        /// Gets log filters set in Logging Flags config file. Use prefix "settings.logging_filters".
        /// </summary>
        /// <returns>LogFilters</returns>
        public static LogFilters GetLogFiltersFromConfigFile()
        {
            // Returns AllComponents when the file is missing, unreadable, or has no usable
            // filters, so logging defaults to everything but EntryExit and Variables.
            bool bPrimaryFilterSet = false;
            bool bComponentFilterSet = false;
            LogFilters filter = LogFilters.AllComponents; // Start with All as the default

            try
            {
                string programFolder = ApplicationData.Current.LocalFolder.Path;
                string configFilePath = Path.Combine(programFolder, "config.json");
                if (!File.Exists(configFilePath)) return filter;//its upto search to decide

                //Get Config file parsed
                JObject configJsonObject = JObject.Parse(File.ReadAllText(configFilePath));

                //Level 0 : If Logging Flags object does not exist, return with All filter - fallback search
                if (configJsonObject == null)
                {
                    LoggingServices.Instance.WriteLine<ConfigService>("Config file does not exist. Using default filter.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                    return filter;
                }

                //Level 1 : If config file does not have settings.logging_filters return with All filter - fallback search
                JToken rootFilters = configJsonObject.SelectToken("settings.logging_filters");
                if (rootFilters == null || !rootFilters.HasValues)
                {
                    LoggingServices.Instance.WriteLine<ConfigService>("Config file does not contain logging_filters attribute. Using default filter.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                    return filter;
                }

                // Components are ORed onto this base, so errors and startup messages are always
                // kept once any component is chosen.
                filter = LogFilters.ErrorsAndStartup; //start with error

                //Level 2 : Check for if Primary filter (single) is in config file. If none are found, fallback search is used with default filter.
                //If found, continue to level 3 to look for additional components.
                bPrimaryFilterSet = GetPrimaryFiltersSet(rootFilters, ref filter);

                //If Primary flag is set, subsequent primary flags in config file will not be honored
                if (bPrimaryFilterSet)
                {
                    // A primary filter replaces the base outright, so component and internal
                    // filters are never read after one is found.
                    LoggingServices.Instance.WriteLine<ConfigService>($"Primary filter '{filter}' was set in config file. Stopping search for additional flags.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                    return filter;
                }

                //Level 3 : To add on any components, we need to be able to combine multiple filters, if available. 
                //This will ultimately allow for a high degree of control on what the user wants to see in log files.
                bComponentFilterSet = GetComponentFiltersSet(rootFilters, ref filter);

                //Level 4 : If internal filter is set, it will always supercede all other filters
                var internalFilterSet = GetInternalFilterSet(rootFilters, ref filter);

                if (!bComponentFilterSet && !internalFilterSet)
                {
                    LoggingServices.Instance.WriteLine<ConfigService>("No filters found. Using AllComponents filter for logging.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                    filter = LogFilters.AllComponents;
                }
                else
                    LoggingServices.Instance.WriteLine<ConfigService>($"Current active filters are {filter}.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
            }
            catch (Exception e)
            {
                // Helper failures arrive here wrapped as ArgumentException, so any malformed node
                // falls back to AllComponents.
                LoggingServices.Instance.WriteLine<ConfigService>($"Error parsing config file: " + e.Message + e.InnerException, LogLevel.Error, null, LogFilters.ErrorsAndStartup);
                LoggingServices.Instance.WriteLine<ConfigService>("Using AllComponents filter for logging.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                filter = LogFilters.AllComponents;
            }

            return filter;
        }

        /// <summary>
        /// Returns value of primary filters in config file.
        /// </summary>
        /// <param name="rootFilters">JToken root filter node</param>
        /// <param name="filter">LogFilters value</param>
        /// <returns>bool</returns>
        private static bool GetPrimaryFiltersSet(JToken rootFilters, ref LogFilters filter)
        {
            bool bPrimaryFilterSet = false;
            try
            {
                //Ensure primary_filters filter node exists
                JToken primaryFilterNode = rootFilters.SelectToken("primary_filters.filters");
                if (primaryFilterNode == null || !primaryFilterNode.HasValues)
                {
                    return bPrimaryFilterSet;
                }

                foreach (var node in primaryFilterNode.Children())
                {
                    string flagName = node.Value<string>("name");
                    bool flagEnabled = node.Value<bool>("value");

                    if (!string.IsNullOrEmpty(flagName) && Enum.TryParse(flagName, out LogFilters logFilter) && flagEnabled)
                    {
                        bPrimaryFilterSet = true;
                        filter = logFilter;
                        LoggingServices.Instance.WriteLine<ConfigService>($"Primary filter '{filter}' was set in config file. Subsequent primary flags will override this filter.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                throw new ArgumentException("GetPrimaryFiltersSet. Error parsing config file: " + e.Message + e.InnerException);
            }

            return bPrimaryFilterSet;
        }

        /// <summary>
        /// Returns value of component filters in config file. Only gets set if Primary Filter is not set. Default of None also implies no filter is set.
        /// </summary>
        /// <param name="rootFilters">JToken root filter node</param>
        /// <param name="filter">LogFilters value</param>
        /// <returns>bool</returns>
        private static bool GetComponentFiltersSet(JToken rootFilters, ref LogFilters filter)
        {
            bool bComponentFilterSet = false;
            try
            {
                //Ensure component filter node exists or if it has any values
                JToken componentFilterNode = rootFilters.SelectToken("component_filters.filters");
                if (componentFilterNode == null || !componentFilterNode.HasValues)
                {
                    return bComponentFilterSet;
                }

                foreach (var node in componentFilterNode.Children())
                {
                    string flagName = node.Value<string>("name");
                    bool flagEnabled = node.Value<bool>("value");

                    if (!string.IsNullOrEmpty(flagName) && Enum.TryParse(flagName, out LogFilters logFilter) && flagEnabled)
                    {
                        bComponentFilterSet = true;
                        filter |= logFilter;
                        LoggingServices.Instance.WriteLine<ConfigService>($"Component filter '{flagName}' was set in config file and was added successfully.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                throw new ArgumentException("GetComponentFiltersSet. Error parsing config file: " + e.Message + e.InnerException);
            }

            return bComponentFilterSet;
        }

        /// <summary>
        /// This will supercede any other filters, primary or component
        /// </summary>
        /// <param name="rootFilters"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private static bool GetInternalFilterSet(JToken rootFilters, ref LogFilters filter)
        {
            bool bInternalPrimaryFilterSet = false;
            try
            {
                //Ensure component filter node exists or if it has any values
                JToken internalFilterNode = rootFilters.SelectToken("internal_filters");
                if (internalFilterNode == null || !internalFilterNode.HasValues)
                {
                    return bInternalPrimaryFilterSet;
                }

                //First check for internal primary filters
                if (GetPrimaryFiltersSet(internalFilterNode, ref filter))
                {
                    LoggingServices.Instance.WriteLine<ConfigService>($"Internal primary filter '{filter}' was set in config file. Stopping search for additional flags.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                    return true;
                }

                //Then check for internal component filters
                bInternalPrimaryFilterSet = GetComponentFiltersSet(internalFilterNode, ref filter);
            }
            catch (Exception e)
            {
                throw new ArgumentException("GetComponentFiltersSet. Error parsing config file: " + e.Message + e.InnerException);
            }

            return bInternalPrimaryFilterSet;
        }
        #endregion
    }
}
