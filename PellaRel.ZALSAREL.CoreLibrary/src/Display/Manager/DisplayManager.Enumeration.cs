/*
 * Builds and keeps the list of display targets the system reports, one DisplayAdapter entry for
 * each supported path, and derives the mode data each entry needs. EnumDisplayDevices drives the
 * work: it clears the shared adapter list, calls DCQueryAvailableTargets, walks _availablePaths,
 * fills each adapter from hardware, mode and position queries, then builds mode tables, fixes
 * custom scaling and sorts the list. EnumAllDevices and its async wrapper decide whether that full
 * rebuild runs. The two CalculateRefreshRate overloads turn raw signal timing into whole-number
 * refresh rates, and CreateMasterModeList merges OS, driver and EDID mode lists into one
 * deduplicated list. Callers reach all of it through the lazily created Instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Customization;
using PellaRel.ZALSAREL.CoreLibrary.Display.CustomMode;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        #region Member Variables
        /// <summary>
        /// Read by EnumDisplayDevices right after DCQueryAvailableTargets runs; each path yields at
        /// most one adapter entry.
        /// </summary>
        private List<DCPathInfo> _availablePaths = new List<DCPathInfo>();
        /// <summary>
        /// Cleared and refilled on every enumeration, then replaced by a sorted copy, so callers
        /// should read DisplayAdaptersList again after enumerating rather than keep an older list.
        /// </summary>
        private List<DisplayAdapter> _displayAdapters = new List<DisplayAdapter>();

        public List<string> DisplayAdaptersListss { get; } = new List<string>();

        public readonly int MIN_RR = 24;
        public readonly int MAX_RR = 240;
        private int MIN_WIDTH_SUPPORTED = 800, MIN_HEIGHT_SUPPORTED = 600;

        #endregion

        #region Constructor
        /// <summary>
        /// The constructor is private, so the only way to get an instance is through Instance.
        /// </summary>
        private DisplayManager()
        {

        }

        /// <summary>
        /// Creates the manager on first access and returns that same object on later calls.
        /// </summary>
        public static IDisplayManager Instance => _instance ?? (_instance = new DisplayManager());

        #endregion

        #region Properties
        public List<DisplayAdapter> DisplayAdaptersList
        {
            get => _displayAdapters;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Wraps the current adapter list in a DisplayAdapterList and serializes it with
        /// Newtonsoft.Json, so the JSON shows whatever the last enumeration left behind.
        /// </summary>
        public string GetDisplayAdapterList()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(new DisplayAdapterList { DisplayAdapters = _displayAdapters });
        }

        /// <summary>
        /// Check for the mode with supported parameters
        /// </summary>
        bool IsModeSupported(int displayID, int width, int height, int refreshRate, bool bInterlaced)
        {
            // Only Intel adapters have their ModeTable searched, so a non-Intel display always
            // gets false. A mode matches only when width, height, refresh rate and interlacing are
            // all equal.
            var displayAdapter = GetDisplayAdapter(displayID);
            if (displayAdapter.intelAdapter)
            {
                if (displayAdapter.ModeTable.Where(x => (x.Width == width) && (x.Height == height) && (x.RefreshRate == refreshRate)
                            && (x.Interlaced == bInterlaced)).Any())
                {
                    return true;
                }
            }

            return false;
        }

        public NativeMethods.NTStatus EnableAllDevices(DCTopologyId topologyType = DCTopologyId.None)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Success;
            // Every adapter is tried even after one fails. The result is Unsuccessful if any
            // activation fails, and Success if all succeed or the list is empty.
            foreach (DisplayAdapter displayAdapter in _displayAdapters)
            {
                if (DispModeError.Successful != ActivateDisplay(displayAdapter.displayUID, topologyType))
                {
                    status = NativeMethods.NTStatus.Unsuccessful;
                }
            }
            return status;
        }

        public async Task EnumAllDevicesAsync(bool overwrite)
        {
            // Runs the synchronous enumeration on a thread-pool thread so the caller is not
            // blocked.
            await Task.Run(() =>
            {
                EnumAllDevices(overwrite);
            });
        }

        public void EnumAllDevices(bool overwrite)
        {
            // A rebuild happens when overwrite is requested or no adapters are known yet. It
            // always passes true on, so a rebuild also refreshes Intel adapter properties.
            if (overwrite || null == _displayAdapters || 0 >= _displayAdapters.Count)
            {
                EnumDisplayDevices(true);
            }
            else
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("EnumAllDevices: Enum all devices skipped as data already exists.", LogLevel.Info);
            }
        }

        /// <summary>
        /// EnumDisplayDevices is the main purpose of this class, dealing with all monitors and adapters from windows across the system.
        /// </summary>
        public void EnumDisplayDevices(bool overwrite)
        {
            // Any exception is logged and swallowed. Because the list is cleared first, a failure
            // partway leaves only the adapters added before it.
            try
            {
                bool inActiveDisplayPresent = false;
                bool displayDriverSupported = false;
                // Numbers inactive displays from 1, so the first one is named \\.\DISABLED1, the
                // next \\.\DISABLED2, and so on.
                int selectedInternal = 1;
                // This is overwritten for every supported path, and its final value decides
                // whether the portrait mode update runs after the loop.
                bool bDisplayInPortrait = false;
                _displayAdapters.Clear();

                DCQueryAvailableTargets();

                foreach (DCPathInfo dcPathInfo in _availablePaths)
                {
                    DisplayAdapter displayAdapter = new DisplayAdapter();
                    DCAdapterName adapterName = DCGetAdapterName(dcPathInfo.targetInfo);

                    //Do not add unsupported display driver
                    if (IsDisplaySupported(adapterName.AdapterDevicePath, ref displayDriverSupported))
                    {
                        // displayDriverSupported was set by reference in IsDisplaySupported just
                        // above and is passed on here.
                        SetDeviceCoreInfo(ref displayAdapter, dcPathInfo, displayDriverSupported);

                        SetHWProperties(ref displayAdapter, adapterName);

                        /**************** Mode properties configuration ****************/
                        displayAdapter.OptimalMode = GetTargetPreferredMode(displayAdapter.pathInfo.targetInfo);

                        // Filled by IsInternalDisplayPortrait and later compared with the target
                        // id to find which display is the internal one.
                        int _luidLowPart = 0;
                        bDisplayInPortrait = IsInternalDisplayPortrait(ref _luidLowPart);

                        displayAdapter.priorityOrder = GetPriorityOrder(displayAdapter.monitorType, displayAdapter.intelAdapter, displayAdapter.Miracast);
                        displayAdapter.Removable = false;

                        // Only active paths have a current mode, a position and Intel properties.
                        // Inactive paths get a placeholder device name instead.
                        if (dcPathInfo.flags.HasFlag(DCPathInfoFlags.DCPathActive))
                        {
                            bool bValidMonitor = false;

                            displayAdapter.CurrentMode = GetTargetCurrentMode(displayAdapter.targetID, out bValidMonitor, bDisplayInPortrait, displayAdapter.adapterID);

                            // If the target's current mode cannot be read as a valid monitor, the
                            // entry is treated as a ghost and skipped before it can be added.
                            if (!bValidMonitor)
                            {
                                LoggingServices.Instance.WriteLine<DisplayInfo>("EnumDisplayDevices: Ghost monitor caught. ID:" + displayAdapter.displayUID.ToString() + " ", LogLevel.Info);
                                continue;
                            }

                            SetIntelAdapterProperties(ref displayAdapter, overwrite);

                            displayAdapter.xPos = displayAdapter.CurrentMode.xPosition;
                            displayAdapter.yPos = displayAdapter.CurrentMode.yPosition;

                            // Any active display placed at the desktop origin (0,0) is marked
                            // primary.
                            if (displayAdapter.xPos == 0 && displayAdapter.yPos == 0)
                            {
                                displayAdapter.Primary = true;
                            }

                            displayAdapter.disableRotation = DisplayCustomization.DisableRotation();
                            displayAdapter.InternalPortrait = false;
                            // Only the target whose id equals the internal display's LUID low part
                            // takes on the portrait flag; every other display keeps false.
                            if ((long)_luidLowPart == dcPathInfo.targetInfo.id)
                            {
                                displayAdapter.InternalPortrait = bDisplayInPortrait;
                            }

                            displayAdapter.Active = true;
                        }
                        else
                        {
                            displayAdapter.OSDeviceName = @"\\.\DISABLED" + selectedInternal.ToString(CultureInfo.InvariantCulture);
                            selectedInternal++;
                            displayAdapter.Active = false;
                            inActiveDisplayPresent = true;
                        }
                        // Entries whose displayUID is still -1 after setup are left out of the
                        // list.
                        if (displayAdapter.displayUID != -1)
                        {
                            _displayAdapters.Add(displayAdapter);
                        }
                    } else
                    {
                        // Unsupported paths are only logged, with their preferred size, monitor
                        // name and adapter path; they never enter the list.
                        DisplayMode optimalMode = GetTargetPreferredMode(dcPathInfo.targetInfo);
                        LoggingServices.Instance.WriteLine<DisplayInfo>("Display Device not supported:  Width: " + optimalMode.Width + " Height: " + optimalMode.Height + " Name: " + GetMonitorName(dcPathInfo.targetInfo) + " Device: " + adapterName.AdapterDevicePath, LogLevel.Info);

                    }
                    }

                // These steps run once, after every path has been processed, because they work on
                // the whole adapter list at the same time.
                CreateModeTable(ref _displayAdapters);
                SetDisplayOperationMode();

                if (bDisplayInPortrait)
                {
                    UpdateCurrentModesForInternalDisplayPlatforms(ref _displayAdapters);
                }

                // Coordinates are recomputed only when at least one inactive display was found,
                // since those displays have no position from a current mode.
                if (inActiveDisplayPresent)
                {
                    CalculateDisplayCoordinates();
                }

                //Overwrite custom scaling setting if mode did not support it
                DisplayAdapter[] _displayAdaptersArray = _displayAdapters.ToArray();
                // Changes are written through the array elements, and the list is rebuilt from the
                // array afterwards.
                for (var i = 0; i < _displayAdaptersArray.Length; i++)
                {
                    // Only Intel adapters with custom scaling enabled are checked. If their
                    // current mode cannot do CustomizeAspectRatio, custom scaling is turned off in
                    // the driver and the mode falls back to Aspectratiocenteredmax.
                    if (_displayAdaptersArray[i].intelAdapter && GetCustomScaling(_displayAdaptersArray[i].displayUID.ToString(CultureInfo.InvariantCulture)).bEnabled)
                    {
                        if (_displayAdaptersArray[i].CurrentMode.SupportedScaling.HasFlag(ScalingType.CustomizeAspectRatio))
                        {
                            _displayAdaptersArray[i].CurrentMode.Scaling = DCScaling.Custom;
                        }
                        else
                        {
                            DCDisableCustomScaling(_displayAdaptersArray[i].displayUID);
                            _displayAdaptersArray[i].CurrentMode.Scaling = DCScaling.Aspectratiocenteredmax;
                        }
                    }
                }
                _displayAdapters = _displayAdaptersArray.ToList();

                //Sort by priority order, display id and adapter
                _displayAdapters = _displayAdapters.OrderBy(o => o.priorityOrder).ThenBy(o => o.displayUID).ThenBy(x => x.adapterID.LowPart).ToList();
                DumpDisplayInfomation();
            }
            catch (Exception ex)
            {
                // The log line contains the inner exception text, if any, followed by the message.
                LoggingServices.Instance.WriteLine<DisplayInfo>("EnumDisplayDevicesAsync:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Starts from GetHz() as the fallback result. A denominator of 1 returns the numerator
        /// directly. Otherwise the rate is pixel rate divided by total pixels per frame, rounded to
        /// nearest: 148,500,000 / (2200 × 1125 = 2,475,000) gives (148,500,000 + 1,237,500) /
        /// 2,475,000 = 60.5, which integer division truncates to 60.
        /// </summary>
        private uint CalculateRefreshRate(DCVideoSignalInfo videoSignalInfo)
        {
            //Default
            ulong refreshRate = videoSignalInfo.vSyncFreq.GetHz();

            try
            {
                if (videoSignalInfo.vSyncFreq.denominator == 1)
                {
                    //Set to numerator; it is correct
                    return videoSignalInfo.vSyncFreq.numerator;
                }

                ulong pixelRate = (ulong)videoSignalInfo.pixelRate;
                uint hTotal = videoSignalInfo.totalSize.cx;
                uint vTotal = videoSignalInfo.totalSize.cy;

                uint pixelsPerFrame = hTotal * vTotal;
                if (pixelsPerFrame != 0)
                {
                    refreshRate = (pixelRate + pixelsPerFrame / 2) / pixelsPerFrame;
                }

                // For interlaced signals the result is doubled and 58 is bumped to 59. Then,
                // whenever the denominator is nonzero, the integer quotient numerator /
                // denominator replaces it, so the doubled value survives only when the denominator
                // is zero.
                if (videoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced)
                {
                    //Double because each frame has double number of lines
                    refreshRate *= 2;
                    if (refreshRate == 58)
                    {
                        refreshRate = 59;
                    }

                    if (videoSignalInfo.vSyncFreq.denominator != 0)
                    {
                        refreshRate = videoSignalInfo.vSyncFreq.numerator / videoSignalInfo.vSyncFreq.denominator;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CalculateRefreshRate. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            // After an exception, the value reached so far is returned.
            return (uint)refreshRate;
        }

        /// <summary>
        /// Refines the base rate only when it is 24, 30, 60 or 100; any other rate is returned
        /// unchanged. displayType is not read.
        /// </summary>
        private int CalculateRefreshRate(DCVideoSignalInfo videoSignalInfo, DCVideoOutputTechnology displayType)
        {
            uint refreshRate = CalculateRefreshRate(videoSignalInfo);
            try
            {
                ulong pixelRate = (ulong)videoSignalInfo.pixelRate;
                uint hTotal = videoSignalInfo.totalSize.cx;
                uint vTotal = videoSignalInfo.totalSize.cy;
                bool interlaced = videoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced;

                int[] refreshRates = { 24, 30, 60, 100 }; //Common round rates
                uint rangeMin;
                uint rangeMax;
                int i;
                bool found = false;

                //Compute indexed by range
                ulong pixelRate10000 = pixelRate;
                if (interlaced)
                {
                    pixelRate10000 *= 2;
                }
                // The pixel rate is scaled by 10000 (and doubled first for interlaced signals) so
                // it can be compared with frame totals times rate times 10000 using only integers.
                pixelRate10000 *= 10000;

                //Round to common values
                for (i = 0; i < refreshRates.Count(); i++)
                {
                    if (refreshRates[i] == refreshRate)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return (int)refreshRate;
                }

                //Give large indexing range
                rangeMin = (uint)refreshRates[i] * (10000 - 5);
                // The window is ±5 parts in 10000 around the exact rate. For 60 Hz at 2200 × 1125
                // it runs from 2,475,000 × 599,970 to 2,475,000 × 600,030.
                rangeMax = (uint)refreshRates[i] * (10000 + 5);

                //Set limits
                ulong pixelRangeMin = (ulong)hTotal * vTotal * rangeMin;
                ulong pixelRangeMax = (ulong)hTotal * vTotal * rangeMax;

                //If within indexing, return
                if (pixelRate10000 >= pixelRangeMin && pixelRate10000 <= pixelRangeMax)
                {
                    return (int)refreshRate;
                }

                //Change the refresh rate N -> N/1.001 = N * 1000 / 1001
                ulong _temp = pixelRate10000 * 1001; //Improve precision,multiply before divide
                // Tests whether the signal is the N/1.001 variant of the rate. Example: a pixel
                // rate of 148,351,648 gives a base rate of 60 but lies below the 60 Hz window;
                // scaled by 1.001 it becomes 1,484,999,996,480, which is inside the window, so 59
                // is returned.
                ulong pixelRate10000Temp = _temp / 1000;

                //If within indexing, return
                if (pixelRate10000Temp >= pixelRangeMin && pixelRate10000Temp <= pixelRangeMax)
                {
                    return (int)refreshRate - 1;
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CalculateRefreshRate. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);

            }
            // This is reached when neither window matches, or after an exception, and returns the
            // unrefined base rate.
            return (int)refreshRate;
        }

        /// <summary>
        /// Builds the list of modes offered for one adapter. When all three source lists are
        /// present, each OS resolution within limits takes its refresh rates from matching driver
        /// modes, or else from the optimal-resolution modes. Otherwise the OS list is used as is.
        /// Either way the result is deduplicated on width, height, refresh rate and interlacing.
        /// </summary>
        public IEnumerable<DisplayMode> CreateMasterModeList(DisplayAdapter displayAdapter, IEnumerable<DisplayMode> osModes, IEnumerable<DisplayMode> driverModes, IEnumerable<DisplayMode> edidModes)
        {
            List<DisplayMode> masterlist = new List<DisplayMode>();

            try
            {
                List<DisplayMode> finalList = new List<DisplayMode>();
                int maxWidthSupported = displayAdapter.OptimalMode.Width;
                int maxHeightSupported = displayAdapter.OptimalMode.Height;

                // The maximum width and height are taken separately across driver modes, so the
                // pair need not be a real mode. With no driver modes, the optimal mode's size is
                // the limit.
                if (driverModes != null && driverModes.Any())
                {
                    maxWidthSupported = driverModes.Max(t => t.Width);
                    maxHeightSupported = driverModes.Max(t => t.Height);
                }

                // If any of the three lists is null, the OS modes are copied unfiltered. A null
                // osModes then throws, which is caught, and an empty list is returned.
                if (edidModes != null && osModes != null && driverModes != null)
                {
                    // These are the EDID and driver modes at the optimal resolution, used as
                    // refresh rate sources for OS resolutions the driver does not list.
                    var optimalModes = edidModes.Where(x => ((x.Width == displayAdapter.OptimalMode.Width) && (x.Height == displayAdapter.OptimalMode.Height))).ToList();
                    optimalModes.AddRange(driverModes.Where(x => (x.Width == displayAdapter.OptimalMode.Width) && (x.Height == displayAdapter.OptimalMode.Height)));

                    foreach (var mode in osModes)
                    {
                        if (ValidateMinMax(mode.Width, mode.Height, maxWidthSupported, maxHeightSupported, displayAdapter.CurrentMode.PortraitMode))
                        {
                            var xyModeList = driverModes.Where(x => (x.Width == mode.Width) && (x.Height == mode.Height));

                            if (xyModeList.Any())
                            {
                                foreach (var xyMode in xyModeList)
                                {
                                    if (!finalList.Where(x => (x.Width == xyMode.Width) && (x.Height == xyMode.Height) && (x.RefreshRate == xyMode.RefreshRate) &&
                                                (x.Interlaced == xyMode.Interlaced)).Any())
                                    {
                                        DisplayMode newMode = xyMode;
                                        newMode.RefreshRate = xyMode.RefreshRate;
                                        newMode.Interlaced = xyMode.Interlaced;
                                        var resolutionMatch = edidModes.Where(x => (x.Width == xyMode.Width) && (x.Height == xyMode.Height) && (x.RefreshRate == xyMode.RefreshRate) &&
                                        (x.Interlaced == xyMode.Interlaced));
                                        // Outside Gen9, a mode gains CustomizeAspectRatio and
                                        // MaintainDisplayScaling only when EDID lists the exact
                                        // same mode and the driver mode already has
                                        // MaintainDisplayScaling. On Gen9, every driver-matched
                                        // mode gains both.
                                        if (displayAdapter.GenCore != CoreLibrary.SystemInformation.Model.CoreFamily.Gen9)
                                        {
                                            if (resolutionMatch.Any() && xyMode.SupportedScaling.HasFlag(ScalingType.MaintainDisplayScaling))
                                            {
                                                newMode.SupportedScaling = newMode.SupportedScaling | ScalingType.CustomizeAspectRatio | ScalingType.MaintainDisplayScaling; //Screen start requirement 
                                            }
                                        }
                                        else
                                        {
                                            newMode.SupportedScaling = newMode.SupportedScaling | ScalingType.CustomizeAspectRatio | ScalingType.MaintainDisplayScaling; //Screen start requirement 
                                        }
                                        finalList.Add(newMode);
                                    }
                                }
                            }
                            else if (optimalModes.Any())//If OS calims modes that driver doesn't include, fall back to OPTIMAL
                            {
                                foreach (var optimalMode in optimalModes)
                                {
                                    if (!finalList.Where(x => (x.Width == mode.Width) && (x.Height == mode.Height) && (x.RefreshRate == optimalMode.RefreshRate) &&
                                                (x.Interlaced == optimalMode.Interlaced)).Any())
                                    {
                                        // Keeps the OS resolution but takes refresh rate and
                                        // interlacing from the optimal mode. The EDID check below
                                        // uses the OS mode's own refresh rate, not the optimal
                                        // one's.
                                        DisplayMode newMode = mode;
                                        newMode.RefreshRate = optimalMode.RefreshRate;
                                        newMode.Interlaced = optimalMode.Interlaced;

                                        var resolutionMatch = edidModes.Where(x => (x.Width == mode.Width) && (x.Height == mode.Height) && (x.RefreshRate == mode.RefreshRate) &&
                                        (x.Interlaced == mode.Interlaced));
                                        if (resolutionMatch.Any())
                                        {
                                            newMode.SupportedScaling = newMode.SupportedScaling | ScalingType.CustomizeAspectRatio | ScalingType.MaintainDisplayScaling;
                                        }

                                        finalList.Add(newMode);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    finalList = new List<DisplayMode>(osModes);
                }

                // Declared outside the loop, this stays false for non-Intel adapters and is set
                // again for each mode on Intel adapters.
                bool customMode = false;

                foreach (var mode in finalList)
                {
                    // A second deduplication pass, needed mainly when finalList was copied
                    // straight from osModes, which may hold repeats.
                    if (!masterlist.Where(x => (x.Width == mode.Width) && (x.Height == mode.Height) && (x.RefreshRate == mode.RefreshRate) &&
                                                (x.Interlaced == mode.Interlaced)).Any())
                    {
                        if (displayAdapter.intelAdapter)
                        {
                            customMode = DisplayCustomMode.IsCustomMode(displayAdapter.driverModes, mode.Width, mode.Height, mode.RefreshRate);
                        }

                        DisplayMode newMode = mode;
                        newMode.IsCustom = customMode;
                        masterlist.Add(newMode);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CreateMasterModeList:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }
            // After an exception, whatever modes were added to masterlist before the failure are
            // returned.
            return masterlist;
        }
        #endregion
    }
}
