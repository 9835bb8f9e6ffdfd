/*
 * Compile-time constants used across the library: registry value-type codes, registry key paths
 * and value names, Windows Settings page URIs, web addresses, file names, version numbers and
 * timing values, plus a class of feature switches and a one-field interop struct. Every member is
 * const, so its value is copied into each assembly that uses it at build time, and a change here
 * reaches those assemblies only after they are rebuilt. Most registry paths are relative to a hive
 * the caller picks; the two that begin with a hive name suit APIs that take full key names.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Constants
{
    public static class DataConstants
    {
        #region Registry Value Kind with string keys

        /// <summary>
        /// These numbers match the Windows registry value types of the same names, so they must not
        /// be renumbered.
        /// </summary>
        public const int REG_NONE = 0;    // No value type
        public const int REG_SZ = 1;  // Unicode nul terminated string
        public const int REG_EXPAND_SZ = 2;  // Unicode nul terminated string  (with environment variable references)
        public const int REG_BINARY = 3;  // Free form binary
        public const int REG_DWORD = 4;  // 32-bit number

        public const string SupportOpenControlPanelURL = "https://www.vendor.example/content/www/us/en/support/articles/000005596/graphics-drivers.html";
        public const string SupportDisableTrayIconURL = "https://www.vendor.example/content/www/us/en/support/articles/000005637/graphics-drivers.html";
        public const string SupportUseIntelGraphicsProfileURL = "https://www.vendor.example/content/www/us/en/support/articles/000005857/graphics-drivers.html";
        public const string SupportFAQURL = "http://www.vendor.example/support/go/gfx/wb.htm?=ZALSAREL";
        public const string SupportDriverDownloadURL = "http://www.vendor.example/support/go/gfx/dl.htm?=ZALSAREL";
        public const string SupportIntelCommunityURL = "http://www.vendor.example/support/go/gfx/sc.htm?=ZALSAREL";
        public const string SupportGraphicsKnowledgeBaseURL = "http://www.vendor.example/support/go/gfx/kb.htm?=ZALSAREL";
        public const string SupportContactIntelSupportURL = "http://www.vendor.example/support/go/gfx/em.htm?=ZALSAREL";
        public const string OverWolf_Intel_URL = "http://bit.ly/2V08uf7";

        //Overwolf registry folder and key
        public const string Overwolf_RegFolder = "SOFTWARE\\WOW6432Node\\Overwolf\\";
        /// <summary>
        /// A value name under the key that Overwolf_RegFolder names. That folder path sits under
        /// WOW6432Node, the 32-bit registry view on 64-bit Windows, and ends in a backslash so a
        /// name can be appended directly. Overwolf_EXEName is a bare file name and needs a
        /// directory before it forms a path.
        /// </summary>
        public const string Overwolf_RegKey = "InstallFolder";
        public const string Overwolf_EXEName = "OverwolfLauncher.exe";

        //  Control Panel Applet commands
        public const string ControlPanelDisplay = "ms-settings:display"; 
        /// <summary>
        /// These ms-settings: URIs, like ControlPanelDisplay above, each name a Windows Settings
        /// page; handing one to the shell opens that page rather than a file.
        /// </summary>
        public const string ControlPanelGFXSettings = "ms-settings:display-advancedgraphics";  
        public const string ControlPanelPower = "ms-settings:powersleep";   
        public const string ControlPanelVideoPlayback = "ms-settings:videoplayback";   
        public const string ControlPanelAbout = "ms-settings:about";
        public const string ControlPanelAppsFeature = "ms-settings:appsfeatures";

        // added for video playback 
        public const string GCP_ROOT_REGKEY = "Software\\Intel\\Display\\GCP\\";
        public const string REG_SUBKEY_HOTKEY = "HotKey";

        /// <summary>
        /// Root keys end in a backslash so a subkey name can be appended without a separator. For
        /// example, CUI_ROOT_REGKEY + REG_SUBKEY_MEDIA gives the same key as REG_SUBKEY_MEDIAKEYS,
        /// differing only in letter case, which registry lookups ignore. GCP_ROOT_REGKEY +
        /// REG_SUBKEY_HOTKEY works the same way.
        /// </summary>
        public const string CUI_ROOT_REGKEY = "Software\\Intel\\Display\\igfxcui\\";
        public const string REG_SUBKEY_MEDIA = "MediaKeys";
        public const string REG_SUBKEY_D3D = "3D";
        public const string REG_SUBKEY_DPP = "DPP";
        public const string REG_SUBKEY_MISC = "MISC";
        public const string REG_SUBKEY_IGFXCFG = "igfxcfg";
        public const string REG_SUBKEY_INST = "Inst";
        public const string REG_SUBKEY_INST_PATH = "InstPath"; //property refers to a registry key containing the path to the driver/video settings setup file
        public const string REG_SUBKEY_DRV_PATH = "DriverStorePathForMDF"; // property of "Inst" used to identify newer GFX driver
        public const string REG_SUBKEY_DRV_InstallDrvType = "InstallDrvType"; // property of "Inst"  it should be set to "iDCH" for newer DCH GFX driver
        public const string REG_SUBKEY_DRV_PATH_GPUAFFINITY_WA_CAPABILITY = "GPUAFFINITYWA";
        public const string REG_SUBKEY_VERSION = "Version";
        public const string REG_SUBKEY_D3D_GLOBAL = "Global";
        public const string REG_SUBKEY_D3D_GLOBALNEW = "GlobalN";
        public const string REG_SUBKEY_SHOW_GAMING = "ShowGaming";
        public const string REG_SUBKEY_DisableRotation = "DisableRotation";
        public const string REG_SUBKEY_DISABLEPSRINAC = "PSRDisableInAC";  //For PSR setting  Rename adapter key PnpXDisplayPowerFeatures; supported=bool
        public const string REG_SUBKEY_ENABLESTE = "EnableSTE";
        public const string REG_SUBKEY_ENABLEACE = "EnableACE";
        public const string REG_SUBKEY_ENABLEHOTKEYS = "EnableHotKeys";
        public const string REG_SUBKEY_MEDIAKEYS = "SOFTWARE\\Intel\\Display\\igfxcui\\MediaKeys";

        //Registry location to store GPUPreferences in HKEY_CURRENT_USER instead of HKEY LOCAL_MACHINE a per
        // https://docs.microsoft.com/en-us/windows/desktop/SecBP/registry-virtualization
        public const string REG_SUBKEY_GPUPREFERENCESKEYS = "SOFTWARE\\Microsoft\\DirectX\\UserGpuPreferences";
        /// <summary>
        /// Built at compile time by prefixing the hive name to REG_SUBKEY_GPUPREFERENCESKEYS. The
        /// hive-prefixed form is what Registry.GetValue and Registry.SetValue take, while the bare
        /// subkey suits Registry.CurrentUser.OpenSubKey.
        /// </summary>
        public const string REG_FULL_GPUPREFERENCEKEY = @"HKEY_CURRENT_USER\" + REG_SUBKEY_GPUPREFERENCESKEYS;

        public const string REG_FULL_AGSRUN_AT_START = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";  // Registry location to store Run-at-start apps


        public const string REG_DISABLE_ALSLACE = "DisableALSLace";  //For STE setting
        public const string REG_SUBKEY_IGN = @"Software\Intel\IGN\";
        public const string REG_IGNORE_COLOR_TOGGLE = "IgnoreColorToggle";

        /// <summary>
        /// A path under the Services key, which Windows keeps in HKEY_LOCAL_MACHINE with one subkey
        /// per service or driver. REG_SUBKEY_HKR_SVC_DCH and REG_DRIVER_DESC are single names with
        /// no separators.
        /// </summary>
        public const string REG_SUBKEY_HKR_SVC = @"SYSTEM\CurrentControlSet\Services\igfx";
        public const string REG_SUBKEY_HKR_SVC_DCH = @"DCHUVen";
        public const string REG_DRIVER_DESC = "DriverDesc";
        public const string REG_WIN_VIDEO_SETTINGS = @"Software\Microsoft\Windows\CurrentVersion\VideoSettings";
        /// <summary>
        /// Same text as REG_SUBKEY_MEDIAKEYS, but it is a separate constant, so editing one leaves
        /// the other unchanged.
        /// </summary>
        public const string REG_MediaKeys = @"SOFTWARE\Intel\Display\igfxcui\MediaKeys";
        public const int OSBUILD_20H1 = 19041; // 20H1 has build number as 19041 .

        public const string REG_WIN_RESTART_APPS = @"Software\Microsoft\Windows NT\CurrentVersion\WinLogon";  // Restart app after login
        public const string REG_WIN_RESTART_APPS_KEY = @"RestartApps";

        public const string GCP_REG_WIN10XV = @"Software\Microsoft\Windows Media Foundation\Platform\XVP\";
        public const string GCP_REG_WIN10WOW64XVP = @"\Software\Wow6432Node\Microsoft\Windows Media Foundation\Platform\XVP";

        public const int ProgramProfileLimit = 5;
        public const string TelemetryDllName = "igdinfo64.dll";
        public const string PackageLibPathName = "Libs";
        public const string PellaRel_ZALSAREL_COMLibrary = "PellaRel.ZALSAREL.COMLibrary.dll";
        public const string AppFirstTimeKey = "AppFirstTimeKey";
        public const string GamePlayTracking = "/?=ZALSAREL";
        /// <summary>
        /// These are fragments of the English messages that WCF puts in EndpointNotFoundException
        /// and CommunicationObjectFaultedException. A substring match on an exception's Message can
        /// therefore tell either case apart.
        /// </summary>
        public const string NoDSACheck1 = @"There was no endpoint listening";
        public const string NoDSACheck2 = "cannot be used for communication because it is in the Faulted state";
        public const string DSALink = @"https://www.vendor.example/content/www/us/en/support/detect.html";
        public const string AppSuspendedKey = "AppSuspendedKey";
        public const int DisplayChangeEventDelay = 500;
        /// <summary>
        /// Appending this to LogFileName gives "gcc_svc_log_.txt", the same text as LogName.
        /// </summary>
        public const string TxtFileExtn = ".txt";
        public const string VulkanDll = "vulkan-1.dll";
        public const string VulkanDll64 = "vulkan-1-64.dll";
        /// <summary>
        /// Has the package family name form, a package name, an underscore and then a publisher ID,
        /// which Windows uses to identify an installed app package.
        /// </summary>
        public const string CUIPackageName = "AppUp.IntelGraphicsControlPanel_8j3eq9eme6ctt";

        public const int NONCUI_MAJOR_VERSION_DCH = 3;
        public const int CUI_MAJOR_VERSION_DCH = 2;
        public const int CUI_MAJOR_VERSION_DC = 1;
        public const int CUI_MINOR_VERSION_DCH = 3;
        public const int CUI_BACKEND_VERSION_MAJOR = 0;
        public const int CUI_BACKEND_VERSION_MINOR = 0;
        public const int CUI_MINOR_VERSION_DC = 2;




        /// <summary>
        /// Path on HDD where we saving logs
        /// </summary>
        public const string IntelPath = "Intel";
        /// <summary>
        /// Path on HDD where we saving logs
        /// </summary>
        public const string GCCPath = "GCC";
        /// <summary>
        /// Log name for ZALSAREL
        /// </summary>
        public const string LogFileName = "gcc_svc_log_";
        /// <summary>
        /// Log name for ZALSAREL
        /// </summary>
        public const string LogName = "gcc_svc_log_.txt";
        /// <summary>
        /// Simple space constant :)
        /// </summary>
        public const string Space = " ";

        public const string BKPDisplayLACE = "BKPDisplayLACE";
        public const string ConfigName = "config.json";  // config file for engagementid

        public const string GPUAffinityOverrideJSONUrl = @"https://gameplay.vendor.example/netstorage/DXDB/DXDBGameOverride.json";
        public const string GPUAffinityOverrideVersionUrl = @"https://gameplay.vendor.example/netstorage/DXDB/DXDBGameOverrideVersion.txt";

        #endregion
    }

    /// <summary>
    /// These are compile-time switches, not settings. An if on a constant false is dropped by the
    /// compiler and reported as unreachable, so flipping one changes which code is built.
    /// </summary>
    public static class Enable
    {
        public const bool bEnableGen11Collage = true;
        // If false, Game related Sharpening and Scaling will not be generated for ISF platforms.
        public const bool bISFEnabled = true; 
        public const bool bAsyncComputeEnabled = false;
    }
    #region Return Structure

    /// <summary>
    /// Sequential layout with Pack = 1 and one int field gives a 4-byte block laid out like a C
    /// struct holding a single 32-bit int. CharSet has no effect here because the struct has no
    /// string or char fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct ReturnData
    {
        public int Code;
    };
    #endregion
}
