/*
 * Builds and keeps the display list of the singleton display manager from the Windows display
 * configuration paths. EnumDisplayDevices first calls DCQueryAvailableTargets to fill
 * _availablePaths, then turns each supported target into a DisplayAdapter, adds its current mode
 * if it is active, and then builds mode tables, coordinates and scaling before sorting the result.
 * GetDisplayConfig wraps the two-step native query that sizes the buffers and then fills them. The
 * CalculateRefreshRate pair turns raw signal timings into whole refresh rates, and the second one
 * reports fractional variants such as 59.94 as 59.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Control;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        #region File level variables
        /// <summary>
        /// Filled by DCQueryAvailableTargets and read only by the loop in EnumDisplayDevices, so
        /// that query has to run before the loop.
        /// </summary>
        private List<DCPathInfo> _availablePaths = new List<DCPathInfo>();

        /// <summary>
        /// EnumDisplayDevices clears this list and later replaces it with a new sorted list.
        /// </summary>
        private List<DisplayAdapter> _displayAdapters = new List<DisplayAdapter>();

        public List<string> DisplayAdaptersLists { get; } = new List<string>();

        public readonly int MIN_RR = 24;
        public readonly int MAX_RR = 240;

        int MIN_WIDTH_SUPPORTED = 800;
        int MIN_HEIGHT_SUPPORTED = 600;
        #endregion
        
        private DisplayManager()
        {
        }

        #region Public Properties
        /// <summary>
        /// Created on first read and reused afterwards; the private constructor makes this getter
        /// the only way to get an instance.
        /// </summary>
        public static IDisplayManager Instance
        {
            get
            {
                return _instance ?? (_instance = new DisplayManager());
            }
        }

        public List<DisplayAdapter> DisplayAdaptersList
        {
            // Hands out the current list object, which EnumDisplayDevices replaces, so a reference
            // taken before an enumeration does not hold the final sorted result.
            get { return _displayAdapters; }
        }
        #endregion

        #region Public Methods
        public string GetDisplayAdapterList()
        {
            // Wraps the live list in a DisplayAdapterList so that Json.NET serializes it under
            // that object's shape.
            DisplayAdapterList displayList = new DisplayAdapterList();
            displayList.DisplayAdapters = _displayAdapters;

            return Newtonsoft.Json.JsonConvert.SerializeObject(displayList);
        }

        public NativeMethods.NTStatus EnableAllDevices(DCTopologyId topologyType = DCTopologyId.None)
        {
            // Every adapter is tried even after one fails, and a single failure is enough to
            // return Unsuccessful; an empty list returns Success.
            NativeMethods.NTStatus retVal = Success;
            foreach (DisplayAdapter disp in _displayAdapters)
            {
                DispModeError status = ActivateDisplay(disp.displayUID, topologyType);
                if (status != DispModeError.Success)
                {
                    retVal = Unsuccessful;
                }
            }

            return retVal;
        }

        public async Task EnumAllDevicesAsync(bool overwrite)
        {
            // Runs the synchronous enumeration on the thread pool, with no locking around the
            // shared lists.
            await Task.Run(() =>
            {
                EnumAllDevices(overwrite);
            });
        }

        public void EnumAllDevices(bool overwrite)
        {
            // Passes true to EnumDisplayDevices even when it is reached only because the list is
            // empty; with data present and overwrite false, nothing is queried.
            if (overwrite || _displayAdapters.Count <= 0)
            {
                EnumDisplayDevices(true);
            }
            else
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("EnumAllDevices: Enum all devices skipped as data already exists.", LogLevel.Info);
            }
        }

        public void EnumDisplayDevices(bool overwrite)
        {
            // Any exception is logged and swallowed, so after a failure _displayAdapters can be
            // left partly built, because it was cleared at the start.
            try
            {
                // Set when any supported path is inactive; it triggers CalculateDisplayCoordinates
                // after the loop.
                bool bNeedCoordinateAdjust = false;
                bool bIsIntelVGA = false;
                // Numbers the placeholder names of inactive displays in path order, starting at 1.
                int nGhostMonitorCount = 1;
                // Reassigned for every supported path, so the check after the loop uses the value
                // from the last supported path.
                bool bIsInternalPanelPortrait = false;

                _displayAdapters.Clear();

                DCQueryAvailableTargets();

                foreach (var path in _availablePaths)
                {
                    DisplayAdapter displayAdapter = new DisplayAdapter();

                    var adapter = DCGetAdapterName(path.targetInfo);
                    if (IsDisplaySupported((adapter.AdapterDevicePath), ref bIsIntelVGA))
                    {
                        SetDeviceCoreInfo(ref displayAdapter, path, bIsIntelVGA);
                        SetHWProperties(ref displayAdapter, adapter);

                        // Get optimal mode from driver
                        displayAdapter.OptimalMode = GetTargetPreferredMode(displayAdapter.pathInfo.targetInfo);

                        // Check whether monitor is portrait
                        var internalDisplayID = 0;
                        // internalDisplayID is filled by reference and later compared with each
                        // path's target id, so only the matching path receives the portrait flag.
                        bIsInternalPanelPortrait = IsInternalDisplayPortrait(ref internalDisplayID);

                        // Priority of monitor ( e.g. laptop display needs to come first in the list. )
                        displayAdapter.priorityOrder = GetPriorityOrder(displayAdapter.monitorType, displayAdapter.intelAdapter, displayAdapter.Miracast);

                        // Removable display
                        displayAdapter.Removable = false;

                        // Display status: Active, Primary, CurrentMode
                        if (path.flags.HasFlag(DCPathInfoFlags.DCPathActive))
                        {
                            // Get current mode details
                            bool bValidMonitor;
                            displayAdapter.CurrentMode = GetTargetCurrentMode(displayAdapter.targetID, out bValidMonitor, bIsInternalPanelPortrait, displayAdapter.adapterID);

                            // Check whether this monitor is ghost, then ignore.
                            if (bValidMonitor == false)
                            {
                                LoggingServices.Instance.WriteLine<DisplayInfo>("EnumDisplayDevices: Ghost monitor caught. ID:" + displayAdapter.displayUID + " ", LogLevel.Info);                                
                                // Ghost monitors are dropped before the Intel properties, position
                                // and scaling steps run, and they are never added to the list.
                                continue;
                            }

                            SetIntelAdapterProperties(ref displayAdapter, overwrite);

                            // Check whether this is primary.
                            // Primary display always has X and Y position as 0,0
                            // Extended display have non-zero X and Y positions ( Horizontal or Vertical respectively . Allowed values are Positive and Negeative )

                            displayAdapter.xPos = displayAdapter.CurrentMode.xPosition;
                            displayAdapter.yPos = displayAdapter.CurrentMode.yPosition;
                            // Only an origin of (0,0) sets Primary; any other position leaves it
                            // untouched.
                            if (displayAdapter.xPos == 0 && displayAdapter.yPos == 0)
                            {
                                displayAdapter.Primary = true;
                            }

                            displayAdapter.disableRotation = Customization.DisplayCustomization.DisableRotation();

                            // Read the display registry for Internal panel
                            displayAdapter.InternalPortrait = false;
                            if (internalDisplayID == path.targetInfo.id)
                            {
                                displayAdapter.InternalPortrait = bIsInternalPanelPortrait;
                            }

                            // Monitor is Active
                            displayAdapter.Active = true;
                        }
                        else
                        {
                            // Inactive as user has not set the displays as active.
                            displayAdapter.OSDeviceName = "\\\\.\\DISABLED" + nGhostMonitorCount.ToString(CultureInfo.InvariantCulture);
                            // Inactive paths get names such as \\.\DISABLED1 and then
                            // \\.\DISABLED2; checked makes an overflow throw into the method's
                            // catch rather than wrap.
                            nGhostMonitorCount = checked(nGhostMonitorCount + 1);
                            displayAdapter.Active = false;
                            bNeedCoordinateAdjust = true;
                        }

                        // Initialize scaling structure
                        InitilizeScalingOptions(ref displayAdapter);

                        // Adapters whose UID is still -1 after the core info is set are not added.
                        if (displayAdapter.displayUID != -1)
                        {
                            _displayAdapters.Add(displayAdapter);
                        }
                    }
                    else
                    {
                        // display not supported.
                        var optimalMode = GetTargetPreferredMode(path.targetInfo);
                        LoggingServices.Instance.WriteLine<DisplayInfo>("Display Device not supported:  Width: " + optimalMode.Width + " Height: " + optimalMode.Height +" Name: " + GetMonitorName(path.targetInfo) + " Device: " + adapter.AdapterDevicePath, LogLevel.Info);
                    }
                }

                // These steps run only after the loop has added every adapter, because they work
                // on the whole list, for example on mode tables and relative coordinates.
                CreateModeTable(ref _displayAdapters);
                SetDisplayOperationMode();
                if (bIsInternalPanelPortrait)
                {
                    UpdateCurrentModesForInternalDisplayPlatforms(ref _displayAdapters);
                }

                if (bNeedCoordinateAdjust)
                {
                    CalculateDisplayCoordinates();
                }
                
                // Validate scaling by checking registry.
                var displays = _displayAdapters.ToArray();
                // The scaling edits are made on an array copy of the list, and the list is then
                // rebuilt from that array, so the changes end up in _displayAdapters.
                for (int i = 0; i < displays.Length; i = checked(i + 1))
                {
                    if (displays[i].intelAdapter == true)
                    {
                        CustomScaling customScaling = GetCustomScaling(displays[i].displayUID.ToString(CultureInfo.InvariantCulture));
                        // If user selected scaling is Custom then read registry for bEnable value and check whether it is scalable.
                        if (customScaling.bEnabled)
                        {
                            // If below flag is clear, driver does not support customize aspect ratio fully ( Force Aspect ratio which we use for for fullscale and centered )
                            if (!displays[i].CurrentMode.SupportedScaling.HasFlag(ScalingType.CustomizeAspectRatio))
                            {
                                // Disable custom scaling and set it to aspect ratio max
                                DCDisableCustomScaling(displays[i].displayUID);
                                // Custom scaling is turned off in the driver and the mode falls
                                // back to aspect-ratio-centered-max when the current mode lacks
                                // CustomizeAspectRatio support.
                                displays[i].CurrentMode.Scaling = DCScaling.Aspectratiocenteredmax;
                            }
                            else
                            {
                                // If above flag is set, driver supports customize aspect ratio fully.
                                displays[i].CurrentMode.Scaling = DCScaling.Custom;
                            }
                        }
                    }
                }
                // The final order sorts by priorityOrder, then by UID, then by the adapter LUID's
                // low part as a tiebreaker.
                _displayAdapters = displays.ToList();

                // Order by Priority - Laptop panel comes first. Then followed by UID
                _displayAdapters = _displayAdapters.OrderBy(o => o.priorityOrder).ThenBy(o => o.displayUID).ThenBy(x => x.adapterID.LowPart).ToList();
                DumpDisplayInfomation();
            }
            catch (Exception ex)
            {
                // Logs the inner exception before the message.
                LoggingServices.Instance.WriteLine<DisplayInfo>("EnumDisplayDevicesAsync:" + ex.InnerException + ex.Message, LogLevel.Error);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Both arrays are replaced through ref, so the preallocated one-element arrays of the
        /// callers are only placeholders.
        /// </summary>
        private NativeMethods.WinError GetDisplayConfig(QueryDisplayFlags queryFlags, ref DCPathInfo[] pathInfo, ref DCModeInfo[] modeInfo, ref DCTopologyId topologyId)
        {
            NativeMethods.WinError retVal = NativeMethods.WinError.GenericFailure;
            try
            {
                // Without the DatabaseCurrent bit nothing is queried and GenericFailure is
                // returned.
                if ((queryFlags & QueryDisplayFlags.DatabaseCurrent) == QueryDisplayFlags.DatabaseCurrent)
                {
                    uint pathCount = 0;
                    uint modeCount = 0;
                    // The first call gets the needed path and mode counts, and the second fills
                    // arrays of exactly that size; a nonzero result from the first call skips the
                    // fill.
                    retVal = GetDisplayConfigBufferSizes(queryFlags, out pathCount, out modeCount);
                    if (retVal == 0)
                    {
                        pathInfo = new DCPathInfo[pathCount];
                        modeInfo = new DCModeInfo[modeCount];
                        retVal = QueryDisplayConfig(queryFlags, ref pathCount, pathInfo, ref modeCount, modeInfo, out topologyId);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetDisplayConfig (topology): Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return retVal;
        }

        /// <summary>
        /// Keeps at most one path per (adapter LUID, target id), with the active paths placed
        /// first, so that each physical target appears once in EnumDisplayDevices.
        /// </summary>
        private NativeMethods.WinError DCQueryAvailableTargets()
        {
            NativeMethods.WinError retVal = NativeMethods.WinError.GenericFailure;
            try
            {
                _availablePaths.Clear();

                QueryDisplayFlags queryFlags = QueryDisplayFlags.AllPaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                // Asks for all paths rather than the current database, so inactive targets are
                // returned too.
                retVal = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
                if (retVal == 0)
                {
                    var addedPaths = new Dictionary<Tuple<LUID, uint>, DCPathInfo>();

                    // Active paths come first
                    var activePaths = pathInfo.Where(paths => paths.flags.HasFlag(DCPathInfoFlags.DCPathActive));
                    foreach (var path in activePaths)
                    {
                        var key = new Tuple<LUID, uint>(path.targetInfo.adapterId, path.targetInfo.id);
                        // Dictionary.Add throws on a repeated key, so two active paths on the same
                        // target end in the catch, and the list keeps only what had been added.
                        addedPaths.Add(key, path);
                        _availablePaths.Add(path);
                    }

                    // One path per target, only targets that are available
                    var availablePaths = pathInfo.GroupBy(x => new { x.targetInfo.id, x.targetInfo.adapterId })
                                                 .Select(g => g.First())
                                                 .Where(paths => paths.targetInfo.targetAvailable);
                    foreach (var path in availablePaths)
                    {
                        var key = new Tuple<LUID, uint>(path.targetInfo.adapterId, path.targetInfo.id);
                        if (!addedPaths.ContainsKey(key))
                        {
                            addedPaths.Add(key, path);
                            _availablePaths.Add(path);
                        }
                    }

                    // When fewer available targets exist than active paths, the list is rebuilt
                    // from the available ones alone, so the active-first order is lost.
                    if (availablePaths.Count() < activePaths.Count())
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("DCQueryAvailableTargets: Available Path Count: " + availablePaths.Count(), LogLevel.Error);
                        LoggingServices.Instance.WriteLine<DisplayInfo>("DCQueryAvailableTargets: Active Path Count: " + activePaths.Count(), LogLevel.Error);

                        _availablePaths.Clear();
                        foreach (var path in availablePaths)
                        {
                            _availablePaths.Add(path);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCQueryAvailableTargets: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            // Returns the query status, whatever the path filtering did afterwards.
            return retVal;
        }

        /// <summary>
        /// Only the topology id returned by reference is used; the queried paths and modes are
        /// discarded, and true means the native query returned 0.
        /// </summary>
        private bool DCQueryCurrentDatabase(ref DCTopologyId topologyId)
        {
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.DatabaseCurrent | QueryDisplayFlags.VirtualModeAware;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo, ref topologyId);
                if (status == 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCQueryCurrentDatabase: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Only valid driver mode tables of Intel adapters are searched, and the first entry
        /// matching size, rate and interlacing decides the result: its timing if it has one,
        /// otherwise null.
        /// </summary>
        private DCVideoSignalInfo? GetTimingData(int displayID, int width, int height, int refreshRate, bool bInterlaced)
        {
            DisplayAdapter displayAdapter = GetDisplayAdapter(displayID);
            if (displayAdapter.driverModes.validModes && displayAdapter.intelAdapter)
            {
                foreach (DriverModeInfo mode in displayAdapter.driverModes.ModeTable)
                {
                    if (mode.usSourceX == width && mode.usSourceY == height && mode.usRefreshRate == refreshRate && mode.bInterlaced == bInterlaced)
                    {
                        if (mode.bHasTimingInfo)
                        {
                            return mode.timingInfo;
                        }

                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks the adapter's ModeTable rather than driverModes.ModeTable, and it is false for
        /// any adapter that is not Intel.
        /// </summary>
        private bool IsModeSupported(int displayID, int width, int height, int refreshRate, bool bInterlaced)
        {
            DisplayAdapter displayAdapter = GetDisplayAdapter(displayID);
            if (displayAdapter.intelAdapter)
            {
                var modes = displayAdapter.ModeTable.Where(x => x.Width == width && x.Height == height && x.RefreshRate == refreshRate && x.Interlaced == bInterlaced);
                if (modes.Any())
                {
                    return true;
                }
            }

            return false;
        }

        private uint CalculateRefreshRate(DCVideoSignalInfo videoSignalInfo)
        {
            // Starts from the rational vSync value, which stays the result when the total size is
            // zero or a checked step throws.
            ulong refreshRate = videoSignalInfo.vSyncFreq.GetHz();
            try
            {
                // A denominator of 1 means the rate is already a whole number, so it is returned
                // directly.
                if (videoSignalInfo.vSyncFreq.denominator == 1)
                {
                    return videoSignalInfo.vSyncFreq.numerator;
                }

                ulong pixelRate = checked((ulong)videoSignalInfo.pixelRate);
                uint totalWidth = videoSignalInfo.totalSize.cx;
                uint totalHeight = videoSignalInfo.totalSize.cy;
                uint totalPixels = checked(totalWidth * totalHeight);
                if (totalPixels != 0)
                {
                    // Rounds the pixel rate divided by the total pixels to the nearest whole
                    // number: 148,500,000 over 2200x1125 = 2,475,000 gives (148,500,000 +
                    // 1,237,500) / 2,475,000 = 60.
                    refreshRate = checked(pixelRate + totalPixels / 2) / totalPixels;
                }

                if (videoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced)
                {
                    refreshRate = checked(refreshRate * 2);
                    if (refreshRate == 58)
                    {
                        refreshRate = 59;
                    }

                    // For interlaced signals, a nonzero denominator replaces the doubled value
                    // with the integer quotient of the vSync fraction.
                    if (videoSignalInfo.vSyncFreq.denominator != 0)
                    {
                        refreshRate = videoSignalInfo.vSyncFreq.numerator / videoSignalInfo.vSyncFreq.denominator;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CalculateRefreshRate. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            // This narrowing is outside the try, so a value too big for uint throws to the caller.
            return checked((uint)refreshRate);
        }

        private int CalculateRefreshRate(DCVideoSignalInfo videoSignalInfo, DCVideoOutputTechnology displayType)
        {
            // Rounds the rate with the first overload, then checks whether the signal is really
            // the 1000/1001 variant of a standard rate.
            uint refreshRate = CalculateRefreshRate(videoSignalInfo);
            try
            {
                ulong pixelRate = checked((ulong)videoSignalInfo.pixelRate);
                uint totalWidth = videoSignalInfo.totalSize.cx;
                uint totalHeight = videoSignalInfo.totalSize.cy;
                bool bInterlaced = videoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced;
                byte[] standardRates = new byte[] { 24, 30, 60, 100 };

                ulong adjustedPixelRate = pixelRate;
                if (bInterlaced)
                {
                    // The pixel rate is doubled for interlaced signals so that it is compared on
                    // the same doubled basis as the rate from the interlaced branch of the first
                    // overload.
                    adjustedPixelRate = checked(adjustedPixelRate * 2);
                }

                // Only standard rates can have a fractional ( x/1.001 ) variant
                bool bFound = false;
                int index = 0;
                for (; index < standardRates.Length; index++)
                {
                    if (standardRates[index] == refreshRate)
                    {
                        bFound = true;
                        break;
                    }
                }

                // Rates outside 24, 30, 60 and 100 are returned unchanged.
                if (!bFound)
                {
                    return checked((int)refreshRate);
                }

                // The bounds form a ±0.05% band around total pixels × nominal rate, and every side
                // is scaled by 10000 to stay in integers.
                uint lowerFactor = checked(standardRates[index] * 9995u);
                uint upperFactor = checked(standardRates[index] * 10005u);
                adjustedPixelRate = checked(adjustedPixelRate * 10000);
                ulong lowerBound = checked((ulong)totalWidth * totalHeight * lowerFactor);
                ulong upperBound = checked((ulong)totalWidth * totalHeight * upperFactor);
                // A pixel rate within the band means the nominal rate is exact, for example
                // 148,500,000 at 2200x1125 for 60.
                if (adjustedPixelRate >= lowerBound && adjustedPixelRate <= upperBound)
                {
                    return checked((int)refreshRate);
                }

                ulong fractionalPixelRate = checked(adjustedPixelRate * 1001) / 1000;
                // 148,351,648 at 2200x1125 misses the band, because ×10000 gives
                // 1,483,516,480,000, which is below 1,484,257,500,000. Multiplied by 1.001 it
                // becomes 1,484,999,996,480, which lies inside the band, so 59 is returned.
                if (fractionalPixelRate >= lowerBound && fractionalPixelRate <= upperBound)
                {
                    return checked((int)(refreshRate - 1));
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CalculateRefreshRate. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            // Also reached when neither band matches or a checked step throws, and it then returns
            // the rate from the first overload.
            return checked((int)refreshRate);
        }
        #endregion
    }
}
