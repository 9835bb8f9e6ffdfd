/*
 * Gathers compile-time values the library shares: Windows registry value type codes, registry key
 * paths and value names, Windows Settings URIs, support and download web addresses, file and
 * package names, version numbers, and a few capability switches in the separate Enable class.
 * Nothing here runs or holds state; every member is a const, so the compiler copies each value
 * into the code that reads it. A changed value therefore reaches another assembly only after that
 * assembly is rebuilt. Some key paths end in a backslash and some do not, so code that joins a
 * path and a subkey must match the form each one uses.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Constants
{
    /// <summary>
    /// Constants used to represent registry values.
    /// </summary>
    public static class DataConstants
    {
        /// <summary>
        /// These five numbers are the Win32 registry value type codes: 0 for no type, 1 for a
        /// string, 2 for a string with unexpanded environment variables, 3 for binary data and 4
        /// for a 32-bit number.
        /// </summary>
        public const int REG_NONE = 0;
        public const int REG_SZ = 1;
        public const int REG_EXPAND_SZ = 2;
        public const int REG_BINARY = 3;
        public const int REG_DWORD = 4;

        public const string SupportOpenControlPanelURL = "https://www.vendor.example/content/www/us/en/support/articles/000005596/graphics-drivers.html";
        public const string SupportDisableTrayIconURL = "https://www.vendor.example/content/www/us/en/support/articles/000005637/graphics-drivers.html";
        public const string SupportUseIntelGraphicsProfileURL = "https://www.vendor.example/content/www/us/en/support/articles/000005857/graphics-drivers.html";

        /// <summary>
        /// This group uses http rather than https, and each address ends in the same query text
        /// that GamePlayTracking holds after its leading slash.
        /// </summary>
        public const string SupportFAQURL = "http://www.vendor.example/support/go/gfx/wb.htm?=ZALSAREL";
        public const string SupportDriverDownloadURL = "http://www.vendor.example/support/go/gfx/dl.htm?=ZALSAREL";
        public const string SupportIntelCommunityURL = "http://www.vendor.example/support/go/gfx/sc.htm?=ZALSAREL";
        public const string SupportGraphicsKnowledgeBaseURL = "http://www.vendor.example/support/go/gfx/kb.htm?=ZALSAREL";
        public const string SupportContactIntelSupportURL = "http://www.vendor.example/support/go/gfx/em.htm?=ZALSAREL";

        public const string OverWolf_Intel_URL = "http://bit.ly/2V08uf7";
        /// <summary>
        /// Relative path under the WOW6432Node branch, where 32-bit software keeps its keys on
        /// 64-bit Windows; it ends in a backslash, unlike most single key names here.
        /// </summary>
        public const string Overwolf_RegFolder = @"SOFTWARE\WOW6432Node\Overwolf\";
        public const string Overwolf_RegKey = "InstallFolder";
        public const string Overwolf_EXEName = "OverwolfLauncher.exe";

        /// <summary>
        /// ms-settings: URIs open a page of the Windows Settings app when launched as a URI, so
        /// they are not registry or file paths.
        /// </summary>
        public const string ControlPanelDisplay = "ms-settings:display";
        public const string ControlPanelGFXSettings = "ms-settings:display-advancedgraphics";
        public const string ControlPanelPower = "ms-settings:powersleep";
        public const string ControlPanelVideoPlayback = "ms-settings:videoplayback";
        public const string ControlPanelAbout = "ms-settings:about";
        public const string ControlPanelAppsFeature = "ms-settings:appsfeatures";

        /// <summary>
        /// Root keys end in a backslash so that a subkey name can be appended directly:
        /// GCP_ROOT_REGKEY + REG_SUBKEY_HOTKEY gives the HotKey subkey with a single separator.
        /// </summary>
        public const string GCP_ROOT_REGKEY = @"Software\Intel\Display\GCP\";
        public const string REG_SUBKEY_HOTKEY = "HotKey";

        public const string CUI_ROOT_REGKEY = @"Software\Intel\Display\igfxcui\";
        public const string REG_SUBKEY_MEDIA = "MediaKeys";
        public const string REG_SUBKEY_D3D = "3D";

        public const string REG_SUBKEY_DPP = "DPP";
        public const string REG_SUBKEY_MISC = "MISC";
        public const string REG_SUBKEY_IGFXCFG = "igfxcfg";
        public const string REG_SUBKEY_INST = "Inst";
        public const string REG_SUBKEY_INST_PATH = "InstPath";
        public const string REG_SUBKEY_DRV_PATH = "DriverStorePathForMDF";
        public const string REG_SUBKEY_DRV_InstallDrvType = "InstallDrvType";
        public const string REG_SUBKEY_DRV_PATH_GPUAFFINITY_WA_CAPABILITY = "GPUAFFINITYWA";
        public const string REG_SUBKEY_VERSION = "Version";

        public const string REG_SUBKEY_D3D_GLOBAL = "Global";
        public const string REG_SUBKEY_D3D_GLOBALNEW = "GlobalN";

        public const string REG_SUBKEY_SHOW_GAMING = "ShowGaming";
        public const string REG_SUBKEY_DisableRotation = "DisableRotation";
        public const string REG_SUBKEY_DISABLEPSRINAC = @"PSRDisableInAC";
        public const string REG_SUBKEY_ENABLESTE = @"EnableSTE";
        public const string REG_SUBKEY_ENABLEACE = "EnableACE";
        public const string REG_SUBKEY_ENABLEHOTKEYS = "EnableHotKeys";
        /// <summary>
        /// Holds the same full path as REG_MediaKeys, and it matches CUI_ROOT_REGKEY joined with
        /// REG_SUBKEY_MEDIA apart from letter case. Registry names ignore case, so all three reach
        /// one key, but each constant must be edited on its own.
        /// </summary>
        public const string REG_SUBKEY_MEDIAKEYS = @"SOFTWARE\Intel\Display\igfxcui\MediaKeys";

        /// <summary>
        /// Relative to a hive that the caller opens. The next two constants spell out
        /// HKEY_CURRENT_USER, which is the full-name form that Microsoft.Win32.Registry.GetValue
        /// and SetValue take.
        /// </summary>
        public const string REG_SUBKEY_GPUPREFERENCESKEYS = @"SOFTWARE\Microsoft\DirectX\UserGpuPreferences";
        public const string REG_FULL_GPUPREFERENCEKEY = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\DirectX\UserGpuPreferences";
        public const string REG_FULL_AGSRUN_AT_START = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        public const string REG_DISABLE_ALSLACE = @"DisableALSLace";

        /// <summary>
        /// Services keys live under HKEY_LOCAL_MACHINE, so this path needs that hive and not the
        /// current user's.
        /// </summary>
        public const string REG_SUBKEY_HKR_SVC = @"SYSTEM\CurrentControlSet\Services\igfx";
        public const string REG_SUBKEY_HKR_SVC_DCH = @"DCHUVen";
        public const string REG_SUBKEY_IGN = @"Software\Intel\IGN\";
        /// <summary>
        /// Full-name twin of REG_SUBKEY_IGN: the same key with the HKEY_CURRENT_USER prefix,
        /// keeping the trailing backslash.
        /// </summary>
        public const string REG_FULLKEY_IGN = @"HKEY_CURRENT_USER\Software\Intel\IGN\";
        public const string REG_DRIVER_DESC = "DriverDesc";
        public const string REG_IGNORE_COLOR_TOGGLE = "IgnoreColorToggle";
        public const string REG_WIN_VIDEO_SETTINGS = @"Software\Microsoft\Windows\CurrentVersion\VideoSettings";
        public const string REG_MediaKeys = @"SOFTWARE\Intel\Display\igfxcui\MediaKeys";

        /// <summary>
        /// Build number of the Windows 10 release known as 20H1 (version 2004), kept as a plain
        /// int.
        /// </summary>
        public const int OSBUILD_20H1 = 19041;
        public const string REG_WIN_RESTART_APPS = @"Software\Microsoft\Windows NT\CurrentVersion\WinLogon";
        public const string REG_WIN_RESTART_APPS_KEY = @"RestartApps";
        /// <summary>
        /// The two XVP paths differ in form: the first has no leading backslash but has a trailing
        /// one, and the WOW64 one has a leading backslash and no trailing one, so they cannot be
        /// joined to names the same way.
        /// </summary>
        public const string GCP_REG_WIN10XV = @"Software\Microsoft\Windows Media Foundation\Platform\XVP\";
        public const string GCP_REG_WIN10WOW64XVP = @"\Software\Wow6432Node\Microsoft\Windows Media Foundation\Platform\XVP";

        public const int ProgramProfileLimit = 5;

        public const string TelemetryDllName = "igdinfo64.dll";
        public const string PackageLibPathName = "Libs";

        public const string PellaRel_ZALSAREL_COMLibrary = "PellaRel.ZALSAREL.COMLibrary.dll";

        public const string AppFirstTimeKey = "AppFirstTimeKey";

        public const string GamePlayTracking = "/?=ZALSAREL";

        /// <summary>
        /// Fragments of the message text that WCF gives EndpointNotFoundException and
        /// CommunicationObjectFaultedException; a substring test on them depends on that exact
        /// English wording.
        /// </summary>
        public const string NoDSACheck1 = "There was no endpoint listening";
        public const string NoDSACheck2 = "cannot be used for communication because it is in the Faulted state";
        public const string DSALink = "https://www.vendor.example/content/www/us/en/support/detect.html";
        public const string AppSuspendedKey = "AppSuspendedKey";
        public const int DisplayChangeEventDelay = 500;
        public const string TxtFileExtn = ".txt";

        /// <summary>
        /// File names of the Vulkan loader library, plain and with a 64 suffix.
        /// </summary>
        public const string VulkanDll = "vulkan-1.dll";
        public const string VulkanDll64 = "vulkan-1-64.dll";

        /// <summary>
        /// Package family name in the Name_PublisherId form that Windows uses for packaged apps.
        /// </summary>
        public const string CUIPackageName = "AppUp.IntelGraphicsControlPanel_8j3eq9eme6ctt";
        /// <summary>
        /// Major and minor numbers pair up by suffix: DCH gives 2.3, DC gives 1.2 and the backend
        /// gives 0.0, while the NONCUI major of 3 has no minor partner.
        /// </summary>
        public const int NONCUI_MAJOR_VERSION_DCH = 3;
        public const int CUI_MAJOR_VERSION_DCH = 2;
        public const int CUI_MAJOR_VERSION_DC = 1;
        public const int CUI_MINOR_VERSION_DCH = 3;
        public const int CUI_BACKEND_VERSION_MAJOR = 0;
        public const int CUI_BACKEND_VERSION_MINOR = 0;
        public const int CUI_MINOR_VERSION_DC = 2;
        public const string Space = " ";

        public const string BKPDisplayLACE = "BKPDisplayLACE";

        public const string ConfigName = "config.json";

        /// <summary>
        /// The JSON data and its version text file sit in the same remote directory, so keep both
        /// constants pointing at matching files.
        /// </summary>
        public const string GPUAffinityOverrideJSONUrl = "https://gameplay.vendor.example/netstorage/DXDB/DXDBGameOverride.json";
        public const string GPUAffinityOverrideVersionUrl = "https://gameplay.vendor.example/netstorage/DXDB/DXDBGameOverrideVersion.txt";
    }

    /// <summary>
    /// Flag to enable/disable capabilities.
    /// </summary>
    public static class Enable
    {
        /// <summary>
        /// As const bools these fold at compile time, so a branch guarded by bAsyncComputeEnabled
        /// is dead code, and flipping any flag takes a rebuild of every assembly that reads it.
        /// </summary>
        public const bool bEnableGen11Collage = true;
        public const bool bISFEnabled = true;
        public const bool bAsyncComputeEnabled = false;
    }
}
