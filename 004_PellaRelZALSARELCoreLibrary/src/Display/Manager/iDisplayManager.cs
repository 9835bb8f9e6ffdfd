/*
 * Contract for enumerating displays and changing how they are configured. Implementations expose a
 * list of DisplayAdapter records through DisplayAdaptersList. Most other members identify a
 * display by UID string, integer ID, target ID or adapter LUID. Results come back in several
 * forms: DispModeError codes, native NTStatus or WinError values, DisplayResultPayload objects,
 * bools or strings. Callers must check each result according to its own type.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public interface IDisplayManager
    {
        // ################    Member Properties    ################
        List<Model.DisplayAdapter> DisplayAdaptersList { get; }
        // ################    Member Methods    ################       
        void SetCurrentModeParameters(int displayID, ref Model.DisplayMode mode);
        DispModeError ForceModeEnumeration(bool allowChanges = false);
        /// <summary>
        /// Both arrays are passed by ref, so the implementation may replace them; read the arrays
        /// again after the call instead of keeping earlier references.
        /// </summary>
        NativeMethods.WinError GetDisplayConfig(QueryDisplayFlags queryFlags, ref DCPathInfo[] pathInfo, ref DCModeInfo[] modeInfo);
        DisplayMode GetTargetPreferredMode(DCPathTargetInfo targetInfo);
        DispModeError DeActivateDisplay(int displayUID);
        DCAdapterName DCGetAdapterName(DCPathTargetInfo targetInfo);
        string GetDisplayAdapterList();
        NativeMethods.NTStatus EnableAllDevices(DCTopologyId topologyType = DCTopologyId.None);
        /// <summary>
        /// EnumAllDevicesAsync and EnumAllDevices take the same overwrite flag and provide
        /// awaitable and blocking forms of full device enumeration.
        /// </summary>
        System.Threading.Tasks.Task EnumAllDevicesAsync(bool overwrite);
        void EnumAllDevices(bool overwrite);
        void EnumDisplayDevices(bool overwrite);
        /// <summary>
        /// Takes the OS, driver and EDID mode sequences for one adapter separately and returns them
        /// as one combined sequence.
        /// </summary>
        IEnumerable<DisplayMode> CreateMasterModeList(Model.DisplayAdapter displayAdapter, IEnumerable<DisplayMode> osModes, IEnumerable<DisplayMode> driverModes, IEnumerable<DisplayMode> edidModes);
        /// <summary>
        /// The adapter list is passed by ref, so a new list may be assigned back to the caller's
        /// variable.
        /// </summary>
        void CreateModeTable(ref List<Model.DisplayAdapter> displayAdapters);
        int CalculateInterlacedRR(int refreshRate);
        string GetMonitorNameString(string localizedBuiltInName);
        string GetCurrentMode();
        Model.DisplayAdapter GetDisplayAdapter(int targetId);
        /// <summary>
        /// This overload also takes the adapter LUID, which narrows the target ID lookup to one
        /// adapter.
        /// </summary>
        Model.DisplayAdapter GetDisplayAdapter(int targetId, CoreLibrary.Model.Backend.LUID adapterId);
        /// <summary>
        /// Returns an int rather than a bool; both overloads take the display UID as a string, and
        /// this one also scopes the check by adapter LUID.
        /// </summary>
        int IsDisplayIDValid(string displayUid, CoreLibrary.Model.Backend.LUID adapterId);
        int IsDisplayIDValid(string displayUid);
        string GetOSDeviceName(string displayUid);
        DispModeError SetMode(string displayUid, int width, int height);
        bool SetDisplayOrientation(string displayUID, int dcOrientation);
        DispModeError SetScaling(string displayUID, int scaling);
        DispModeError SetRefreshRate(string displayUID, int refreshRate, bool bInterlaced);
        int GetPrimaryDisplayID();
        /// <summary>
        /// The return type is nullable, so callers must check HasValue before reading the adapter.
        /// </summary>
        Model.DisplayAdapter? GetDisplayByID(int id);
        IEnumerable<int> GetInternalDisplayIDs();
        string GetPrimaryDisplay();
        string GetIntelDeviceID();
        string GetIntelVendorID();
        string GetIntelRevisionID();
        DisplayResultPayload SetPrimaryDisplay(string displayUID);
        /// <summary>
        /// srcDisplayID is optional and is null when the caller omits it.
        /// </summary>
        DisplayResultPayload CloneDisplays(string displayUID, string srcDisplayID = null);
        DisplayResultPayload ExtendDisplay(string displayUID);
        string ApplyNewPositions(string strNewPositions);
        DisplayResultPayload DetectDisplays();
        DisplayResultPayload ToggleDisplayPower(string displayUID);
        DispModeError SetAdaptiveSync(string displayUID, bool bEnable);
        DispModeError SetAdaptiveSyncLowFPS(string displayUID, bool bEnable);
        DispModeError SetAdaptiveSyncHighFPS(string displayUID, bool bEnable);
        NativeMethods.NTStatus SetDisplayProcessing(string displayUID, int itContent);
        NativeMethods.NTStatus SetQuantizationRange(string displayUID, int qRange);
        NativeMethods.NTStatus SetAspectRatio(string displayUID, int ratio);
        NativeMethods.NTStatus SetCustomScaling(string displayUID, uint xScale, uint yScale);
        CustomScaling GetCustomScaling(string displayUID);
        bool IsIntelAdapter(int displayID);
        string GetVendorID(string adapterPath);
        string GetDeviceID(string adapterPath);
        string GetRevisionID(string adapterPath);
        /// <summary>
        /// Two overloads check custom mode dimensions, and only this one includes a refresh rate;
        /// both report the outcome as a DispModeError.
        /// </summary>
        DispModeError CheckCustomModeParameters(int dipslayID, ushort width, ushort height, ushort refreshRate);
        DispModeError CheckCustomModeParameters(int dipslayID, ushort width, ushort height);
        bool IsPortrait(Model.DCRotation orientation);
        List<DISPLAY_DEVICE> GetGraphicsAdapters();
        List<DISPLAY_DEVICE> GetMonitors(string graphicsAdapter);
        List<DEVMODE> GetDeviceModes(string graphicsAdapter);
        int GetLastError();
        /// <summary>
        /// Two scaling setters exist: this one requires bNoOptimization, while DCSetScaling below
        /// defaults it to false.
        /// </summary>
        DispModeError DCSetDisplayScaling(int displayID, DCScaling scaling, bool bNoOptimization);
        DispModeError DCSetScaling(int displayID, Model.DCScaling scaling, bool bNoOptimization = false);
        void SetMARForPixelScaling();
        DispModeError DisableCustomForAllDisplays();
        DispModeError SetDummyDriverMode();
        bool MeetsMinWidthAndHeight(int width, int height, bool bPortrait);
    }

}
