using System;
using System.Globalization;
using System.Management;
using System.Text.RegularExpressions;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    public static class DirectX
    {
        private const double DX_VERSION_10_0 = 10.0;
        private const string WIN10_RTM = "10240";
        private const double DX_VERSION_10_1 = 10.1;
        private const double DX_VERSION_11_0 = 11.0;
        private const double DX_VERSION_11_1 = 11.1;
        private const double DX_VERSION_11_2 = 11.2;
        private const double DX_VERSION_12_0 = 12.0;

        private const double CS_VERSION_INVALID = 0.0;
        private const double CS_VERSION_4 = 4.0;
        private const double CS_VERSION_4_X = 4.1;
        private const double CS_VERSION_5 = 5.0;
        private const double CS_VERSION_5_X = 5.1;

        private static double _ddxVersion = 0;

        private static string _dxVersion = string.Empty;
        public static string GetVersion(string appDataLocation)
        {
            var lkgUsed = false;
            // Only a version read from the OS is cached; the fallback path leaves this empty, so a
            // later call retries the WMI query.
            if (!string.IsNullOrEmpty(_dxVersion))
            {
                return _dxVersion;
            }

            // Zero here means the build or version string could not be used, which the check below
            // treats as unknown.
            _ddxVersion = GetDirectXVersionFromOSVersion();

            if (_ddxVersion.Equals(CS_VERSION_INVALID))
            {

                // The Logic used to get the DirectX version above may not always succeed.
                // In this case, we'll rely on our list of OSes to tell us what the max supported DDX version 
                // is (12.0). This shouldn't cause any functional difference (i.e. - functionality is 100% controlled
                // by the hardware farther down the stack).

                lkgUsed = true;
                // Falls back to the newest level, 12.0, so an unreadable OS still reports full
                // support.
                _ddxVersion = DX_VERSION_12_0;
            }

            if (!lkgUsed)
            {
                _dxVersion = _ddxVersion.ToString(CultureInfo.InvariantCulture);
            }

            // Returns the fallback value too, so callers never see 0 from this method.
            return _ddxVersion.ToString(CultureInfo.InvariantCulture);
        }

        private static string _csVersion = string.Empty;
        /// <summary>
        /// Reads the level left by GetVersion; called first, it finds 0 and returns "0". For
        /// example 11.1 maps to "5" and 12 to "5.1".
        /// </summary>
        public static string GetShaderVersion()
        {
            double csVer = CS_VERSION_INVALID;

            // Exact double equality works because the level is only ever one of these constants or
            // 0.
            if (_ddxVersion.Equals(DX_VERSION_10_0))
            {
                csVer = CS_VERSION_4;
            }
            else if (DX_VERSION_10_1.Equals(_ddxVersion))
            {
                csVer = CS_VERSION_4_X;
            }
            else if ((DX_VERSION_11_0.Equals(_ddxVersion))
                || (DX_VERSION_11_1.Equals(_ddxVersion))
                || (DX_VERSION_11_2.Equals(_ddxVersion)))
            {
                csVer = CS_VERSION_5;
            }
            else if (DX_VERSION_12_0.Equals(_ddxVersion))
            {
                csVer = CS_VERSION_5_X;
            }
            // Any level not listed, including 0, yields "0".
            _csVersion = csVer.ToString(CultureInfo.InvariantCulture);
            return _csVersion;
        }

        /// <summary>
        /// Assumes: 
        ///  (1) Highest Supported version of DXGI on any given OS is presently the latest.
        ///  (2) Windows Version Strings are not misleading
        /// Returned DX versions assume:
        ///  (1) Highest Version of DDX is supported on the DXGI returned
        ///  
        /// </summary>
        /// <returns>Decimal Number that represents the version of DirectX supported on HW and SW</returns>
        private static double GetDirectXVersionFromOSVersion()
        {

            string sOSversion = string.Empty;
            string sOSBuild = string.Empty;
            ManagementObjectCollection? results = null;
            ManagementObjectSearcher searcher = new("SELECT * FROM Win32_OperatingSystem");
            if (searcher != null)
            {
                results = searcher.Get();
                // The collection from Get stays usable after the searcher is disposed; it is
                // disposed separately below.
                searcher.Dispose();
            }

            if (results != null)
            {
                // Normally one row; if there are several, the last one read wins.
                foreach (ManagementObject os in results)
                {
                    try
                    {
                        // A missing property throws here; the error is logged and the strings stay
                        // empty, which leads to 0.
                        sOSBuild = os["BuildNumber"].ToString();
                        sOSversion = os["Version"].ToString();
                    }
                    catch (Exception e)
                    {
                        LoggingServices.Instance.WriteLine<PlatformCapability>("GetDirectXVersionFromOSVersion failed. " + e.InnerException + e.Message, LogLevel.Error);
                    }
                }
                results.Dispose();
            }

            // If we somehow see Windows 10.x (x>0), assume we'll have support.
            Regex win10_21H2Regex = new(@"10.\d{1}.\d{5}");

            double dxver;
            if (!string.IsNullOrWhiteSpace(sOSBuild) && !string.IsNullOrWhiteSpace(sOSversion))
            {
                if (int.TryParse(sOSBuild, NumberStyles.Integer, CultureInfo.InvariantCulture, out int build))
                {
                    // Windows 10 10240 is the first official Windows 10 RTM release, so we'll rely on the DDX 12.0
                    // support that came with the initial release.
                    if (build >= int.Parse(WIN10_RTM, CultureInfo.InvariantCulture) &&
                        win10_21H2Regex.Match(sOSversion).Success)
                    {
                        dxver = DX_VERSION_12_0;
                    }
                    else
                    {
                        // 0 signals "unknown" to GetVersion, which then uses 12.0 without caching
                        // it.
                        dxver = 0.0;
                        LoggingServices.Instance.WriteLine<PlatformCapability>("GetDirectXVersionFromOSVersion. OS Build not supported.  Get Version for dxdiag", LogLevel.Debug);
                    }
                }
                else
                {
                    dxver = 0.0;
                    LoggingServices.Instance.WriteLine<PlatformCapability>("GetDirectXVersionFromOSVersion. BuildNumber not a proper version.  Get Version for dxdiag", LogLevel.Debug);
                }
            }
            else
            {
                dxver = 0.0;
                LoggingServices.Instance.WriteLine<PlatformCapability>("GetDirectXVersionFromOSVersion. Build Number or OS Version empty.  Get Version for dxdiag", LogLevel.Debug);
            }
            return dxver;
        }
    }
}
