/*
 * Gathers hardware and operating-system details for the local machine, mostly through WMI queries,
 * into one PlatformInfo instance that the class keeps and returns to callers. GetPlatformInfo
 * fills that instance by calling private Set helpers in a fixed order. Most of these helpers catch
 * and log their own failures, so the later steps still run. GetPlatformID turns the processor name
 * into a short platform token and caches it. It reuses the name that SetProcessorVars stored, and
 * only queries WMI itself when that name is empty. State lasts across calls: the cached ID (or "0"
 * after a failure) and every PlatformInfo field, which is overwritten only when a later call reads
 * it again. GetCoreFamilyInfo and GetUserNameAsync are separate lookups that don't touch the
 * shared PlatformInfo.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using PellaRel.ZALSAREL.CoreLibrary.D3D;
    using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
    using PellaRel.ZALSAREL.CoreLibrary.Driver;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
    using PellaRel.ZALSAREL.CoreLibrary.Logging;
    using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Text;
    using System.Threading.Tasks;
    using static PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model.SystemInfoData;

    /// <summary>
    /// System Information Manager Class
    /// </summary>
    public class SystemInfoManager
    {
        /// <summary>
        /// Platform ID
        /// </summary>
        public string m_PlatformID = string.Empty;

        /// <summary>
        /// The single PlatformInfo that every Set helper writes into and both GetPlatformInfo
        /// overloads return. Callers get the same object each time, and values from an earlier call
        /// stay until a later step overwrites them.
        /// </summary>
        private SystemInfoData.PlatformInfo _platformInfo = new SystemInfoData.PlatformInfo();

        /// <summary>
        /// Get Platform ID
        /// </summary>
        /// <returns>Platform ID</returns>
        public string GetPlatformID()
        {
            // If the Platform ID has already been determined, return it
            if (!string.IsNullOrEmpty(this.m_PlatformID))
            {
                // m_PlatformID doubles as the cache. Failures store "0", which is non-empty, so a
                // failed lookup is also returned on later calls without another attempt.
                return this.m_PlatformID;
            }
            
            try
            {
                // Reuses the processor name stored by SetProcessorVars during GetPlatformInfo.
                // Only when that name is empty is WMI queried, and GetMgmtObjProperty then yields
                // the Name of the last Win32_Processor instance.
                if ((string.IsNullOrEmpty(_platformInfo.SysProcessor)))
                {
                    _platformInfo.SysProcessor = GetMgmtObjProperty("Win32_Processor", "Name").ToString();
                }
                // Get parts of the system processor description
                if (!string.IsNullOrEmpty(_platformInfo.SysProcessor))
                {
                    // Split the processor and get the client ID
                    string platformid = string.Empty;
                    // Splitting on single spaces keeps tokens such as "i7-8650U" whole.
                    // Consecutive spaces produce empty tokens, which the lookup below skips.
                    string[] words = _platformInfo.SysProcessor.Split(' ');
                    foreach (string word in words)
                    {
                        string tmp = word.Replace("-", string.Empty);

                        bool supported;
                        // Each token, with hyphens removed and lowercased, is looked up in
                        // PlatformsDict. A key whose value is true is cached and returned at once,
                        // ending the method.
                        if (!string.IsNullOrEmpty(tmp) && SystemInfoData.PlatformsDict.TryGetValue(tmp.ToLowerInvariant(), out supported))
                        {
                            platformid = tmp.ToLowerInvariant();

                            // A key whose value is false still leaves platformid set, and the scan
                            // goes on, so a later false key replaces an earlier one. That token
                            // becomes the result unless the Xeon rule overwrites it, because the
                            // remaining fallbacks only fill an empty platformid.
                            if (!string.IsNullOrEmpty(platformid) && supported)
                            {
                                this.m_PlatformID = platformid;
                                return this.m_PlatformID;
                            }
                        }
                    }

                    // codename of Xeon platforms, which start with
                    // "Intel(R) Xeon(R) CPU E"
                    if (words[1] == "Xeon(R)")
                    {
                        // Xeon names join the fourth and fifth tokens. "Intel(R) Xeon(R) CPU
                        // E5-2620 v4 @ 2.10GHz" gives "E5-2620v4", which becomes "E52620v4" once
                        // hyphens are stripped below. This replaces any value left by the
                        // dictionary scan.
                        platformid = words[3];
                        platformid = platformid + words[4];
                    }

                    foreach (string word in words)
                    {
                        // Takes the first token that CheckUnwantedStrings accepts, and only while
                        // platformid is still empty. For "Intel(R) Core(TM) i7-8650U CPU @
                        // 1.90GHz" with no dictionary key, "Intel(R)" and "Core(TM)" are rejected
                        // and "i7-8650U" is taken; it is later stripped to "i78650U".
                        if (CheckUnwantedStrings(word) && string.IsNullOrEmpty(platformid))
                        {
                            platformid = word;
                        }
                    }

                    // in case words[3] is "Pentium(R)" or "Celeron(R)", words[2] is codename instead
                    if (string.IsNullOrEmpty(platformid))
                    {
                        platformid = words[2];
                    }

                    if (platformid.Length > 0)
                    {
                        // Tokens from the Xeon rule and the filter loop still carry hyphens.
                        // Tokens from the dictionary scan were already stripped.
                        platformid = platformid.Replace("-", string.Empty);
                    }

                    this.m_PlatformID = platformid;
                }
                else
                {
                    // An empty processor name means neither SetProcessorVars nor the WMI lookup
                    // produced one, so "0" is stored as the failure value.
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Unable to get platform ID ", LogLevel.Error);
                    this.m_PlatformID = "0";
                }
            }
            catch (System.Exception e)
            {
                // Any exception here also yields "0", for example a processor name with fewer
                // tokens than the indexed lookups read.
                LoggingServices.Instance.WriteLine<SystemInfoManager>("GetPlatformID. Unable to get platform ID - " + "Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
                this.m_PlatformID = "0";
            }
            return this.m_PlatformID;
        }

        /// <summary>
        /// GetCoreFamilyInfo
        /// </summary>
        /// <returns>Core Family info</returns>
        public string GetCoreFamilyInfo()
        {
            // GetCoreFamily is called afresh on every call rather than read from _platformInfo.
            CoreFamilyInfo coreFamilyInfo = new CoreFamilyInfo { CoreFamily = PlatformCapability.GetCoreFamily() };
            
            // Set in the Shared Memory for Windows App
            new D3DManager().SetCoreFamilySystemInfoAsync(coreFamilyInfo.CoreFamily.ToString()).GetAwaiter().GetResult();

            // Callers receive JSON text of the CoreFamilyInfo object, not the raw core family
            // value.
            return JsonConvert.SerializeObject(coreFamilyInfo);
        }

        /// <summary>
        /// Get Platform Info
        /// </summary>
        /// <returns>Platform info</returns>
        public SystemInfoData.PlatformInfo GetPlatformInfo()
        {
            // Builds a payload with fixed English unit labels. AppFolder is null, so the graphics
            // API versions are not gathered by this overload, and LocalizedMHz is left unset.
            PlatformPayload payload = new PlatformPayload();
            payload.LocalizedGB = "GB";
            payload.LocalizedMB = "MB";
            payload.LocalizedDisplayName = "Built-In Display";
            payload.AppFolder = null;
            return this.GetPlatformInfo(payload);
        }

        /// <summary>
        /// Get Platform Info from native service payload
        /// </summary>
        /// <param name="payload">Platform payload</param>
        /// <returns>Platform info</returns>
        public SystemInfoData.PlatformInfo GetPlatformInfo(PlatformPayload payload)
        {
            try
            {
                // The ArgumentNullException thrown here is caught by this method's own catch
                // block. A null payload therefore produces a logged error and returns the current
                // _platformInfo; it does not throw to the caller.
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoData.PlatformInfo>("GetPlatformInfo. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(payload));
                }

                string localizedGb = payload.LocalizedGB;
                string localizedMb = payload.LocalizedMB;
                string localizedMhz = payload.LocalizedMHz;
                string appFolder = payload.AppFolder;

                // CoreFamily is refreshed before the Set helpers run. Each helper writes its own
                // group of fields into _platformInfo.
                _platformInfo.CoreFamily = PlatformCapability.GetCoreFamily();
                LoggingServices.Instance.WriteLine<SystemInfoManager>("GetPlatformInfo. Gen - " + _platformInfo.CoreFamily.ToString(), LogLevel.Info);

                //Set the processor System Information
                this.SetProcessorVars(localizedMhz);

                //Set the OS System Information
                this.SetOSVars(localizedGb);

                //Set the Hard Disk Size
                this.SetHardDiskName(localizedGb);

                //Set the Computer System Information
                this.SetComputerInfo(localizedGb);

                //Set the GFX device Information
                this.SetGFXDeviceVars(localizedMb);

                //Set the desktop monitor
                this.SetDesktopMonitor(payload.LocalizedDisplayName);

                // SetBaseBoardVars needs no localized text. SetProcessorVars runs first in this
                // sequence and fills SysProcessor, which a later GetPlatformID call parses instead
                // of querying WMI.
                this.SetBaseBoardVars();

                // Graphics API versions are read only when an app folder is supplied, and only
                // DirectX.GetVersion receives it. Otherwise the DirectX, shader, OpenGL, OpenCL
                // and Vulkan fields keep any values from an earlier call.
                if (appFolder != null)
                {
                    _platformInfo.GfxDirectXVersion = DirectX.GetVersion(appFolder);
                    _platformInfo.GfxShaderVersion = DirectX.GetShaderVersion();
                    _platformInfo.GfxOpenGLVersion = OpenGL.GetVersion();
                    _platformInfo.GfxOpenCLVersion = OpenCL.GetVersion(false);
                    _platformInfo.GfxVulkanVersion = Vulkan.GetVersion();
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("DX:      " + _platformInfo.GfxDirectXVersion, LogLevel.Info);
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Shader:  " + _platformInfo.GfxShaderVersion, LogLevel.Info);
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Open GL: " + _platformInfo.GfxOpenGLVersion, LogLevel.Info);
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Open CL: " + _platformInfo.GfxOpenCLVersion, LogLevel.Info);
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Vulkan : " + _platformInfo.GfxVulkanVersion, LogLevel.Info);
                }

                // Vendor, device and revision IDs come from DisplayManager rather than WMI. They
                // are refreshed on every call, with or without AppFolder.
                _platformInfo.GfxVendorID = DisplayManager.Instance.GetIntelVendorID();
                _platformInfo.GfxDeviceID = DisplayManager.Instance.GetIntelDeviceID();
                _platformInfo.GfxRevisionID = DisplayManager.Instance.GetIntelRevisionID();

                LoggingServices.Instance.WriteLine<SystemInfoManager>("Device:  " + _platformInfo.GfxDeviceID, LogLevel.Info);
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Vendor:  " + _platformInfo.GfxVendorID, LogLevel.Info);
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Revison:  " + _platformInfo.GfxRevisionID, LogLevel.Info);


                // If any earlier statement in this try throws, these assignments are skipped and
                // the GOP version and Intel-adapter flag keep their prior values.
                _platformInfo.GfxGOPVersion = PlatformCapability.GetGOPVersion();

                _platformInfo.HasIntelAdapter = PlatformCapability.IsIntelAdapterPresent();
            }
            catch (System.Exception e)
            {
                // Failures are only logged, and the partly filled _platformInfo is still returned
                // below.
                LoggingServices.Instance.WriteLine<SystemInfoManager>("GetPlatformInfo. " + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return _platformInfo;
        }

        /// <summary>
        /// Getting current user name
        /// </summary>
        /// <returns>User name</returns>
        public async Task<string> GetUserNameAsync()
        {
            // Stays empty, and is returned that way, when no explorer.exe process with a non-null
            // path is found or the query throws.
            String userName = string.Empty;

            try
            {
                // Every process is enumerated. The first explorer.exe whose ExecutablePath is
                // non-null decides the result, so with several sessions the returned user depends
                // on WMI enumeration order.
                using (var searcher = new ManagementObjectSearcher(new SelectQuery("Select * from Win32_Process")))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        // consider all explorer.exe running in case of terminal services.
                        if (obj["ExecutablePath"] != null && string.Equals(Path.GetFileName(obj["ExecutablePath"].ToString()), "explorer.exe", StringComparison.OrdinalIgnoreCase))
                        {
                            // WMI's GetOwner method writes its out parameters back into this
                            // array: index 0 receives the user name and index 1 the domain. Only
                            // the user name, without the domain, is returned.
                            string[] argList = new string[2];
                            obj.InvokeMethod("GetOwner", argList);
                            return argList[0];
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("GetUserNameAsync Failed. " + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }

            // Everything above runs synchronously. Task.FromResult only wraps the value, so
            // awaiting this method does not move the WMI query off the calling thread.
            return await Task.FromResult(userName);
        }

        /// <summary>
        /// Returns true for a token that, once upper-cased with the invariant culture, contains
        /// none of the listed brand, family and unit markers and is not exactly "2". Containment
        /// rather than equality is tested, so "Core(TM)" and "1.90GHz" are rejected while
        /// "i7-8650U" passes. GetPlatformID uses this to pick the first model-like token.
        /// </summary>
        private bool CheckUnwantedStrings(string sWord)
        {
            return !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("INTEL") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("CORE") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("CORE(TM)") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("CORE(TM)2") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("QUAD") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("ATOM") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("CELERON") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("CPU") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("PENTIUM") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("PROCESSOR") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("DUO") &&
                   !sWord.ToUpper(CultureInfo.InvariantCulture).Contains("GHZ") &&
                    !sWord.Equals("2", StringComparison.Ordinal);
        }

        #region Private helper methods

        /// <summary>
        /// Get WMI information
        /// </summary>
        /// <param name="objClass">WMI Class information</param>
        /// <param name="propName">WMI property name</param>
        /// <returns>property info</returns>
        private object GetMgmtObjProperty(string objClass, string propName)
        {
            // The result is string.Empty when the searcher can't be created, the query throws, or
            // no instance exists. Otherwise it is the property of the last enumerated instance,
            // which can itself be null.
            ManagementObjectSearcher searcher = null;
            string queryString = "SELECT * FROM " + objClass;
            object propertyVal = string.Empty;

            try
            {
                searcher = new ManagementObjectSearcher(queryString);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Get Mgmt Obj Propety failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
            }

            if (searcher != null)
            {
                try
                {
                    foreach (ManagementObject mgmtObj in searcher.Get())
                    {
                        // Most of the platform provided info we need is stored as property value so we will access property value
                        propertyVal = mgmtObj[propName]; 
                    }
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Get Mgmt Obj Propety failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                }
                finally
                {
                    // Disposed in finally, so the searcher is released whether or not enumeration
                    // threw.
                    searcher.Dispose();
                }
            }

            return propertyVal;
        }

        /// <summary>
        /// Get operating System information
        /// </summary>
        /// <param name="localizedGB">Localized GB</param>
        private void SetOSVars(string localizedGB)
        {
            // Queries Win32_OperatingSystem and copies the caption, version and total memory of
            // the last instance into _platformInfo. The searcher is disposed as soon as Get
            // returns; the collection is disposed after enumeration.
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection managementObjectCollection;

            try
            {
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Get Win32 OS Vars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
            }

            managementObjectCollection = null;

            if (searcher != null)
            {
                try
                {
                    managementObjectCollection = searcher.Get();
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Get mos OS Vars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                }
                finally
                {
                    searcher.Dispose();
                }
            }

            if (managementObjectCollection != null)
            {
                ManagementObjectCollection.ManagementObjectEnumerator collectionEnumerator = managementObjectCollection.GetEnumerator();
                if (collectionEnumerator == null)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Set OS Vars enumerator failed.", LogLevel.Error);
                    // This early return leaves the OS fields at their previous values.
                    return;
                }

                try
                {
                    while (collectionEnumerator.MoveNext())
                    {
                        _platformInfo.OSName = collectionEnumerator.Current.GetPropertyValue("Caption").ToString();
                        _platformInfo.OSVersion = collectionEnumerator.Current.GetPropertyValue("Version").ToString();
                        // TotalVisibleMemorySize is in kilobytes, so two divisions by 1024 give
                        // gigabytes, rounded to two places: 16617000 KB becomes 15.85. The
                        // unboxing cast needs the WMI value to be a UInt64; any other type throws
                        // and is caught below.
                        double mem = Math.Round((ulong)collectionEnumerator.Current.GetPropertyValue("TotalVisibleMemorySize") / 1024.0 / 1024.0, 2);
                        // GetRAMType runs a separate WMI query on each pass, giving text such as
                        // "15.85 GB DDR4". When the memory type is not recognised, the text ends
                        // after the unit and a space.
                        _platformInfo.SysMemory = mem.ToString(CultureInfo.InvariantCulture) + " " + localizedGB + " " + this.GetRAMType();
                    }

                    collectionEnumerator?.Dispose();
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Set OS Vars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                }
                finally
                {
                    managementObjectCollection.Dispose();
                }
            }
        }

        /// <summary>
        /// Set processor information
        /// </summary>
        /// <param name="localizedMHz">localized MHz</param>
        private void SetProcessorVars(string localizedMHz)
        {
            // Reads Win32_Processor in the same steps as SetOSVars: create the searcher, take the
            // collection, dispose the searcher, then copy properties into _platformInfo.
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection managementObjectCollection = null;

            try
            {
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Get Win32 Processor Vars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
            }

            if (searcher != null)
            {
                try
                {
                    managementObjectCollection = searcher.Get();
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Get mos Processor Vars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                }
                finally
                {
                    searcher.Dispose();
                }
            }

            if (managementObjectCollection != null)
            {
                ManagementObjectCollection.ManagementObjectEnumerator collectionEnumerator = managementObjectCollection.GetEnumerator();
                if (collectionEnumerator == null)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Set Processor Vars enumerator failed.", LogLevel.Error);
                    return;
                }

                try
                {
                    while (collectionEnumerator.MoveNext())
                    {
                        // With several processors, these fields describe the last instance.
                        // SysProcessor is the text that GetPlatformID later parses.
                        _platformInfo.SysProcessor = collectionEnumerator.Current.GetPropertyValue("Name").ToString();
                        _platformInfo.SysProcessorCoreCount = collectionEnumerator.Current.GetPropertyValue("NumberOfCores").ToString();
                        // MaxClockSpeed is in MHz. Its null-conditional ToString gives an empty
                        // number instead of throwing, producing "2112 MHz" or " MHz". The other
                        // properties use plain ToString, so a null among them throws, is caught,
                        // and leaves the fields after it unset for that pass.
                        _platformInfo.SysProcessorSpeed = collectionEnumerator.Current.GetPropertyValue("MaxClockSpeed")?.ToString() + " " + localizedMHz;
                        _platformInfo.SysProcessorMfgr = collectionEnumerator.Current.GetPropertyValue("Manufacturer").ToString();
                    }

                    collectionEnumerator?.Dispose();
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Set Processor Vars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                }
                finally
                {
                    managementObjectCollection.Dispose();
                }
            }
        }

        /// <summary>
        /// Set board Information
        /// </summary>
        private void SetBaseBoardVars()
        {
            // Follows the same searcher, collection and enumerator steps as SetProcessorVars, for
            // Win32_BaseBoard.
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection managementObjectCollection = null;

            try
            {
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Get Win32 BaseBoard Vars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
            }

            if (searcher != null)
            {
                try
                {
                    managementObjectCollection = searcher.Get();
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Get mos BaseBoard Vars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                }
                finally
                {
                    searcher.Dispose();
                }
            }

            if (managementObjectCollection != null)
            {
                ManagementObjectCollection.ManagementObjectEnumerator collectionEnumerator = managementObjectCollection.GetEnumerator();
                if (collectionEnumerator == null)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("SetBaseBoardVars enumerator failed.", LogLevel.Error);
                    return;
                }

                try
                {
                    while (collectionEnumerator.MoveNext())
                    {
                        // Values come from the last Win32_BaseBoard instance. A null property
                        // throws on ToString; the exception is caught, and the fields after it
                        // keep their earlier values.
                        _platformInfo.BoardManufacturer = collectionEnumerator.Current.GetPropertyValue("Manufacturer").ToString();
                        _platformInfo.BoardSerialNumber = collectionEnumerator.Current.GetPropertyValue("SerialNumber").ToString();
                        _platformInfo.BoardProductInfo = collectionEnumerator.Current.GetPropertyValue("Product").ToString();
                    }

                    collectionEnumerator?.Dispose();
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("SetBaseBoardVars Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                }
                finally
                {
                    managementObjectCollection.Dispose();
                }
            }
        }

        #endregion

        /// <summary>
        /// Set Computer information
        /// </summary>
        /// <param name="localizedGB">Localized GB</param>
        private void SetComputerInfo(string localizedGB)
        {
            try
            {
                // GetMgmtObjProperty returns string.Empty when the query fails. Convert.ToUInt32
                // rejects that with a FormatException, caught below, which leaves SysType and
                // SysIsMobile unchanged. A null value converts to 0 and gives "Unknown".
                var pcSystemType = Convert.ToUInt32(GetMgmtObjProperty("Win32_ComputerSystem", "PCSystemType"), CultureInfo.InvariantCulture);

                // Reset before the switch so that only PCSystemType 2 marks the system as mobile.
                _platformInfo.SysIsMobile = false;

                switch (pcSystemType)
                {
                    case 0:
                        _platformInfo.SysType = "Unknown";
                        break;
                    case 1:
                        _platformInfo.SysType = "Desktop";
                        break;
                    case 2:
                        _platformInfo.SysType = "Mobile";
                        _platformInfo.SysIsMobile = true;
                        break;
                    case 3:
                        _platformInfo.SysType = "Workstation";
                        break;
                    case 4:
                        _platformInfo.SysType = "Server";
                        break;
                    // Every value not listed, such as 5 or 8, maps to "Other".
                    default:
                        _platformInfo.SysType = "Other";
                        break;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Set Computer Info Failed. " + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
        }

        /// <summary>
        /// Set Hard Disk sizes
        /// </summary>
        /// <param name="localizedGB">Localized GB</param>
        private void SetHardDiskName(string localizedGB)
        {
            StringBuilder sbCaption = new StringBuilder();
            StringBuilder sbTemp = new StringBuilder();
            StringBuilder sbHDisk = new StringBuilder();
            int i = 0;

            // Cleared first, so no disks, or only disks without a caption, leave an empty string.
            _platformInfo.SysHardDisk = string.Empty;

            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive"))
            {
                if (searcher != null)
                {
                    try
                    {
                        foreach (ManagementObject wmi_HD in searcher.Get())
                        {
                            ulong newSize = 0;
                            sbCaption.Clear();
                            sbTemp.Clear();

                            // Get the properties in the class
                            if (wmi_HD == null) { return; }

                            if (wmi_HD.GetPropertyValue("Caption") != null)
                            {
                                sbCaption.Append(wmi_HD["Caption"].ToString());
                            }

                            if (wmi_HD.GetPropertyValue("Size") != null)
                            {
                                // Size is a byte count boxed as a UInt64. Three integer divisions
                                // by 1024 truncate it to whole gigabytes, so 512110190592 bytes
                                // shows as 476.
                                newSize = (ulong)wmi_HD["Size"];
                                // Convert the Base Hard drive size to GB
                                newSize = newSize / 1024 / 1024 / 1024;

                            }
                            else
                            {
                                newSize = 0;
                            }

                            if (!string.IsNullOrEmpty(sbCaption.ToString()))
                            {
                                int maxStringLength = 8;
                                // Only the first eight characters of the caption are kept, so
                                // "NVMe PC711" becomes "NVMe PC7".
                                sbTemp.Append((sbCaption.ToString().Length > maxStringLength) ? sbCaption.ToString().Substring(0, maxStringLength) : sbCaption.ToString());

                                // The first captioned disk is written without a number. When a
                                // second one appears (i == 1), the text is rebuilt as "1: " plus
                                // the first disk's text and a newline, then "2: ..." is appended;
                                // later disks only append "3: ", "4: " and so on. Disks "NVMe
                                // PC711" (476 GB) and "USB Disk" (29 GB) give "1: NVMe PC7 476 GB"
                                // and "2: USB Disk 29 GB", each ending with a newline.
                                if (i > 0)
                                {
                                    if (i == 1)
                                    {
                                        sbHDisk = new StringBuilder(i.ToString(CultureInfo.InvariantCulture) + ": " + _platformInfo.SysHardDisk + Environment.NewLine);
                                    }

                                    sbHDisk.AppendLine((i + 1).ToString(CultureInfo.InvariantCulture) + ": " + sbTemp + " " + newSize.ToString(CultureInfo.InvariantCulture) + " " + localizedGB);
                                }
                                else
                                {
                                    sbHDisk = new StringBuilder(sbTemp + " " + newSize.ToString(CultureInfo.InvariantCulture) + " " + localizedGB);
                                }

                                // i counts only disks that have a caption, so a disk without one
                                // gets no number and no text.
                                i++;
                            }

                            // Reassigned after every disk because the i == 1 branch reads
                            // SysHardDisk to recover the first disk's unnumbered text.
                            _platformInfo.SysHardDisk = sbHDisk.ToString();
                        }

                        return;
                    }
                    catch (Exception e)
                    {
                        // On any error the partial list is dropped and SysHardDisk becomes an
                        // empty string.
                        _platformInfo.SysHardDisk = string.Empty;
                        LoggingServices.Instance.WriteLine<SystemInfoManager>("Set Hard Disk names Failed. " + e.Message + e.InnerException?.ToString(), LogLevel.Error);
                        return;
                    }
                    finally
                    {
                        searcher.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Set Desktop Monitor
        /// </summary>
        /// <param name="localizedBuiltInName">Localized built-in name</param>
        private void SetDesktopMonitor(string localizedBuiltInName)
        {
            try
            {
                // DisplayManager builds the monitor text and is given the localized label to use
                // for a built-in panel. On an error DispMonitor keeps its previous value.
                _platformInfo.DispMonitor = DisplayManager.Instance.GetMonitorNameString(localizedBuiltInName);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("SetDesktopMonitor. " + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
        }

        /// <summary>
        /// Set GFX device information
        /// </summary>
        /// <param name="localizedMB">Localized MB</param>
        private void SetGFXDeviceVars(string localizedMB)
        {
            DateTime driverDate;
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection managementObjectCollection = null;
            StringBuilder sbName = new StringBuilder();
            StringBuilder sbDriverVersion = new StringBuilder();
            StringBuilder sbGraphicsMemory = new StringBuilder();
            // Starts at today's date and is replaced only when an adapter's properties all read
            // successfully. A failing adapter therefore reports today's date or the previous
            // adapter's date.
            DateTime dateTimeTemp = DateTime.Today;
            StringBuilder sbTempName = new StringBuilder();
            StringBuilder sbTempDriverVersion = new StringBuilder();
            StringBuilder sbTempGraphicsMemory = new StringBuilder();
            StringBuilder sbTempDateTimeNow = new StringBuilder();

            try
            {
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Get Win32_VideoController Failed. " + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            if (searcher != null)
            {
                try
                {
                    managementObjectCollection = searcher.Get();
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Get mos Win32_VideoController Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                }
                finally
                {
                    searcher.Dispose();
                }
            }

            if (managementObjectCollection != null)
            {
                // Each adapter adds exactly one line to each of the four accumulating builders. As
                // a result, the nth line of GfxName, GfxDriverVersion, GfxMemorySize and
                // GfxDriverDate describes the same adapter.
                int i = 0;
                foreach (ManagementObject obj in managementObjectCollection)
                {
                    // The per-adapter builders are cleared first. If reading a property throws,
                    // whatever was appended before the failure is what this adapter reports.
                    sbName.Clear();
                    sbDriverVersion.Clear();
                    sbGraphicsMemory.Clear();

                    try
                    {
                        sbName.Append(obj["Name"].ToString());
                        sbDriverVersion.Append(obj["DriverVersion"].ToString());
                        // DriverDate is a CIM datetime string that ManagementDateTimeConverter
                        // turns into a DateTime. A null value throws on ToString and sends this
                        // adapter to the catch block.
                        driverDate = ManagementDateTimeConverter.ToDateTime(obj["DriverDate"].ToString());
                        // AdapterRAM is a byte count as a UInt32, divided down to megabytes:
                        // 1073741824 becomes 1024 MB. A missing value counts as 0.
                        uint mem = (uint)(obj["AdapterRAM"] != null ? (uint)obj["AdapterRAM"] : 0) / 1024 / 1024;

                        sbGraphicsMemory.Append(mem.ToString(CultureInfo.InvariantCulture) + " " + localizedMB);

                        // Formats the date with the invariant culture and parses it back, so the
                        // stored value keeps only what that format preserves.
                        dateTimeTemp = DateTime.Parse(driverDate.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                        i++;
                    }
                    catch (Exception)
                    {
                        LoggingServices.Instance.WriteLine<SystemInfoManager>("Set GFX Device Vars Failed.", LogLevel.Error);
                    }

                    try
                    {
                        // For an adapter whose name contains "Intel" (case-sensitive), the
                        // reported memory is replaced by half of the OS-visible memory, read from
                        // a separate Win32_OperatingSystem query.
                        if (sbName.ToString().Contains("Intel"))
                        {
                            sbGraphicsMemory.Clear();
                            ManagementObjectSearcher osSearcher = null;
                            ManagementObjectCollection osCollection = null;
                            ulong osMemory = 0;

                            try
                            {
                                osSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                                try
                                {
                                    osCollection = osSearcher.Get();
                                }
                                catch (Exception e)
                                {
                                    LoggingServices.Instance.WriteLine<SystemInfoManager>("Get mos Win32_OperatingSystem Failed. " + e.InnerException?.ToString() + e.Message, LogLevel.Error);
                                }
                                finally
                                {
                                    osSearcher.Dispose();
                                }
                            }
                            catch (Exception e)
                            {
                                LoggingServices.Instance.WriteLine<SystemInfoManager>("Get Win32_OperatingSystem Failed. " + e.Message + e.InnerException?.ToString(), LogLevel.Error);
                            }

                            if (osCollection != null)
                            {
                                foreach (ManagementObject mo in osCollection)
                                {
                                    osMemory = Convert.ToUInt64(mo["TotalVisibleMemorySize"], CultureInfo.InvariantCulture);
                                }
                            }

                            // TotalVisibleMemorySize is in kilobytes, so dividing by 1024 gives
                            // megabytes and dividing by 2 halves it: 16617000 KB gives 16227 MB,
                            // reported as 8113 MB. If the OS query fails, osMemory stays 0 and "0
                            // MB" is shown.
                            ulong mem = ((osMemory / 1024) / 2);

                            sbGraphicsMemory.Append(mem.ToString(CultureInfo.InvariantCulture) + " " + localizedMB);
                        }
                    }
                    catch (Exception)
                    {
                        LoggingServices.Instance.WriteLine<SystemInfoManager>("Invlaid Gfx Name.", LogLevel.Error);
                    }

                    // Save the value in a string for display.
                    sbTempName.AppendLine(sbName.ToString());
                    sbTempDriverVersion.AppendLine(sbDriverVersion.ToString());
                    sbTempGraphicsMemory.AppendLine(sbGraphicsMemory.ToString());
                    // ToShortDateString uses the current culture, unlike the numbers above, which
                    // are formatted with the invariant culture.
                    sbTempDateTimeNow.AppendLine(dateTimeTemp.ToShortDateString());
                }

                managementObjectCollection.Dispose();

                // These fields are set only when the video controller query returned a collection.
                // Otherwise the values from an earlier call remain.
                _platformInfo.GfxName = sbTempName.ToString();
                _platformInfo.GfxDriverVersion = sbTempDriverVersion.ToString();
                _platformInfo.GfxMemorySize = sbTempGraphicsMemory.ToString();
                _platformInfo.GfxDriverDate = sbTempDateTimeNow.ToString();
            }

            // Get the Driver Versions
            this.GetDriverVersions();
        }

        /// <summary>
        /// Get Driver Versions
        /// </summary>
        /// <returns>Driver feature list</returns>
        private uint GetDriverVersions()
        {
            try
            {
                // Asks the driver, through the escape interface, to fill a GCPSystemInformation
                // struct passed by reference, and returns its FeatureList. Any failure is logged
                // and gives 0.
                IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface();
                GCPSystemInformation systemInformation = default(GCPSystemInformation);
                escapeInterface.GetSystemInformation(ref systemInformation);
                return systemInformation.FeatureList;
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<SystemInfoManager>("Getting Driver version failed.", LogLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Get RAM Type
        /// </summary>
        /// <returns>RAM type</returns>
        private string GetRAMType()
        {
            // Holds the MemoryType of the last Win32_PhysicalMemory module. It stays 0 when there
            // are no modules or the query fails, and Convert.ToInt32 also maps a null value to 0.
            int memType = 0;

            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory"))
            {
                if (searcher != null)
                {
                    try
                    {
                        foreach (ManagementObject wmiHd in searcher.Get())
                        {
                            memType = Convert.ToInt32(wmiHd["MemoryType"], CultureInfo.InvariantCulture);
                            Convert.ToInt32(wmiHd["Speed"], CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception)
                    {
                        LoggingServices.Instance.WriteLine<SystemInfoManager>("GetRAMType failed.", LogLevel.Error);
                    }
                }
            }

            string memSubstring;

            // Codes follow the Win32_PhysicalMemory MemoryType numbering. Codes 0, 1 and anything
            // above 26 give an empty string, which SetOSVars still appends after the memory size.
            switch (memType)
            {
                case 2:
                    memSubstring = "DRAM";
                    break;
                case 3:
                    memSubstring = "Synchronous DRAM";
                    break;
                case 4:
                    memSubstring = "Cache DRAM";
                    break;
                case 5:
                    memSubstring = "EDO";
                    break;
                case 6:
                    memSubstring = "EDRAM";
                    break;
                case 7:
                    memSubstring = "VRAM";
                    break;
                case 8:
                    memSubstring = "SRAM";
                    break;
                case 9:
                    memSubstring = "RAM";
                    break;
                case 10:
                    memSubstring = "ROM";
                    break;
                case 11:
                    memSubstring = "Flash";
                    break;
                case 12:
                    memSubstring = "EEPROM";
                    break;
                case 13:
                    memSubstring = "FEPROM";
                    break;
                case 14:
                    memSubstring = "EPROM";
                    break;
                case 15:
                    memSubstring = "CDRAM";
                    break;
                case 16:
                    memSubstring = "3DRAM";
                    break;
                case 17:
                    memSubstring = "SDRAM";
                    break;
                case 18:
                    memSubstring = "SGRAM";
                    break;
                case 19:
                    memSubstring = "RDRAM";
                    break;
                case 20:
                    memSubstring = "DDR";
                    break;
                case 21:
                    memSubstring = "DDR2";
                    break;
                case 22:
                    memSubstring = "DDR2 FB-DIMM";
                    break;
                case 23:
                    memSubstring = "Undefined 23";
                    break;
                case 24:
                    memSubstring = "DDR3";
                    break;
                case 25:
                    memSubstring = "FBD2";
                    break;
                case 26:
                    memSubstring = "DDR4";
                    break;
                default:
                    memSubstring = string.Empty;
                    break;
            }

            return memSubstring;
        }
    }
}
