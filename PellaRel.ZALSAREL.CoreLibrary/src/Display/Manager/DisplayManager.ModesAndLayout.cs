/*
 * Builds each display's list of selectable modes and offers lookups and setters over the cached
 * display adapters. CreateModeTable first pins every active intel-flagged display to the driver
 * mode ID that matches its current mode. It then queries each such display's driver modes with
 * those pins and merges the driver, EDID and OS mode lists, or keeps only collage-fitting driver
 * modes when collage mode is enabled, and writes the result back through the ref list. Lookups
 * scan _displayAdapters or DisplayAdaptersList and return fallback values when nothing matches.
 * Setters turn a string display ID into a target ID with IsDisplayIDValid before calling the DC
 * operations, and most methods log exceptions instead of throwing.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.CustomMode;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{

    public partial class DisplayManager : IDisplayManager
    {
        /// <summary>
        /// The adapters are copied into an array because array elements and their fields can be
        /// passed by ref, which a List indexer cannot. The caller's list is only replaced at the
        /// end, so an exception leaves the reference the caller passed in place.
        /// </summary>
        public void CreateModeTable(ref List<DisplayAdapter> displayAdapters)
        {
            try
            {

                DisplayAdapter[] modeTable = displayAdapters.ToArray();

                List<PinnedDisplay> pinnedDisplays = new List<PinnedDisplay>();

                // First pass: builds the pinned-display list that the second pass hands to
                // QueryDriverModeTable.
                for (int i = 0; i < displayAdapters.Count; i++)
                {

                    var displayAdapter = modeTable[i];

                    // Only displays that are both flagged as intel adapters and active are pinned.
                    if (displayAdapter.intelAdapter && displayAdapter.Active)
                    {
                        //Pin all active displays to the current mode
                        PinnedDisplay newPinnedDisplay = new PinnedDisplay
                        {
                            CurrentMode = displayAdapter.CurrentMode,
                            displayID = displayAdapter.targetID
                        };

                        // This query passes no pinned list and uses a throwaway table; it serves
                        // only to find the driver mode ID for the current mode.
                        DriverModeTable driverModeTable = new DriverModeTable { ModeTable = new List<DriverModeInfo>() };

                        QueryDriverModeTable(displayAdapter, ref driverModeTable, null);

                        // If the query leaves ModeTable null, this display is not added to the
                        // pinned list at all.
                        if (driverModeTable.ModeTable != null)
                        {

                            // A driver mode matches on active width, active height, refresh rate
                            // and interlaced flag. For example, a current mode of 1920x1080 at 60
                            // Hz progressive matches an entry with usSourceX 1920, usSourceY 1080,
                            // usRefreshRate 60 and bInterlaced false.
                            var driverMode = driverModeTable.ModeTable.Where(x => x.usSourceX == newPinnedDisplay.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.activeSize.cx
                             && x.usSourceY == newPinnedDisplay.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.activeSize.cy
                             && x.usRefreshRate == newPinnedDisplay.CurrentMode.RefreshRate
                             && x.bInterlaced == newPinnedDisplay.CurrentMode.Interlaced).ToArray();

                            // With no match, modeID keeps its default value, but the display is
                            // still pinned below.
                            if (driverMode.Any())
                            {
                                newPinnedDisplay.modeID = driverMode.First().modeID;
                            }

                            pinnedDisplays.Add(newPinnedDisplay);

                        }
                    }
                }

                // Second pass covers every adapter, including inactive ones and those not flagged
                // as intel adapters; only the OS mode list is gathered for those.
                for (int i = 0; i < displayAdapters.Count; i++)
                {

                    List<DisplayMode> modeList = new List<DisplayMode>();
                    // modezoom can only become true inside the active intel branch, which also
                    // fills driverModeList, so the collage loop below never sees a null list.
                    bool modezoom = false;

                    List<DisplayMode> driverModeList = null;
                    List<DisplayMode> edidModeList = null;

                    if (modeTable[i].intelAdapter && modeTable[i].Active)
                    {
                        if (modeTable[i].collageMode != null)
                        {
                            modezoom = modeTable[i].collageMode.Enabled;
                        }

                        modeTable[i].driverModes = new DriverModeTable();

                        // The driver table is queried with the pinned displays first. If that
                        // yields no table, the query is repeated without pins.
                        QueryDriverModeTable(modeTable[i], ref modeTable[i].driverModes, pinnedDisplays);

                        if (modeTable[i].driverModes.ModeTable == null)
                        {
                            QueryDriverModeTable(modeTable[i], ref modeTable[i].driverModes, null);
                        }


                        // Driver and EDID lists stay null for adapters outside the active intel
                        // branch and are passed to CreateMasterModeList as null.
                        driverModeList = GetDriverModeList(modeTable[i].OSDeviceName, modeTable[i].displayUID,
                            modeTable[i].driverModes,
                            modeTable[i].CurrentMode.PortraitMode);

                        edidModeList = GetEDIDModeList(modeTable[i].OSDeviceName, modeTable[i].displayUID, modeTable[i].CurrentMode.PortraitMode, modeTable[i].adapterID);

                    }

                    // The OS mode list is fetched for every adapter, whatever its state.
                    var osModeList = GetOSModeList(modeTable[i].OSDeviceName, modeTable[i].displayUID, modeTable[i].CurrentMode.PortraitMode, modeTable[i].adapterID);

                    if (modezoom)
                    {

                        //Only driver modes that fit the collage are added to the modeTable.
                        foreach (DisplayMode mode in driverModeList)
                        {
                            // Each driver mode is checked against the collage's vertical setting,
                            // with zeros for the other two limits; OS, EDID and custom modes are
                            // not used in this branch.
                            if (ValidateMinMax(mode.Width, mode.Height, 0, 0, modeTable[i].collageMode.VerticalCollage))
                            {
                                modeList.Add(mode);
                            }
                        }

                    }
                    else
                    {
                        // Without collage, the three sources are merged and custom modes are then
                        // added to the same list through its ref parameter. For adapters outside
                        // the intel branch, driverModes is whatever the adapter already held.
                        modeList = CreateMasterModeList(modeTable[i], osModeList, driverModeList, edidModeList).ToList();
                        DisplayCustomMode.AddCustomModeToModeTable(modeTable[i].OSDeviceName, modeTable[i].displayUID,
                            modeTable[i].driverModes,
                            modeTable[i].CurrentMode.PortraitMode, ref modeList);
                    }

                    // The new list is stored on the array element before
                    // SetCurrentModeSupportedScaling receives that element by ref.
                    modeTable[i].ModeTable = modeList;
                    SetCurrentModeSupportedScaling(ref modeTable[i]);
                }

                displayAdapters = modeTable.ToList();
            }
            catch (Exception ex)
            {
                // The inner exception text is placed ahead of the message; the method returns
                // normally after logging.
                LoggingServices.Instance.WriteLine<DisplayInfo>("CreateModeTable:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Doubles a refresh rate to get the interlaced rate. Zero is first raised to 1 and
        /// negatives are made positive, so 0 gives 2 and -25 gives 50. A doubled value of 58 is
        /// reported as 59, so 29 gives 59 while 30 gives 60.
        /// </summary>
        public int CalculateInterlacedRR(int refreshRate)
        {
            if (refreshRate <= 0)
            {
                refreshRate = refreshRate == 0 ? 1 : Math.Abs(refreshRate);
            }

            int interlacedRR = refreshRate * 2;

            if (interlacedRR == 58)
            {
                interlacedRR = 59;
            }

            return interlacedRR;
        }

        /// <summary>
        /// Returns one numbered line per adapter, such as "1: A" and "2: B" joined by a newline
        /// with none after the last. Adapters are enumerated first if the list is empty. Any
        /// exception yields whatever text was built before it.
        /// </summary>
        public string GetMonitorNameString(string localizedBuiltInName)
        {
            StringBuilder monitorNameList = new StringBuilder();

            int count = 0;
            try
            {
                if (DisplayAdaptersList.Count == 0)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("GetMonitorNameString: Adapter Enumeration needed first.", LogLevel.Info);
                    EnumDisplayDevices(true);
                }

                // This reorders the shared _displayAdapters by priorityOrder, which changes the
                // order later lookups in this class scan. The loop itself walks
                // DisplayAdaptersList.
                _displayAdapters = DisplayAdaptersList.OrderBy(o => o.priorityOrder).ToList();
                foreach (DisplayAdapter displayAdapter in DisplayAdaptersList)
                {
                    string displayDeviceName = !string.IsNullOrEmpty(localizedBuiltInName) ? localizedBuiltInName : displayAdapter.monitorName;
                    // Only an exact, case-sensitive "Built-In Display" name is swapped for the
                    // localized name. When no localized name is given, the original name is kept.
                    string monitorName = (displayAdapter.monitorName.Equals("Built-In Display", StringComparison.Ordinal) ? displayDeviceName : displayAdapter.monitorName);
                    count++;
                    monitorNameList.Append($"{count}: {monitorName}");
                    // The line break is skipped after the last entry, so the result has no
                    // trailing newline.
                    if (count < DisplayAdaptersList.Count)
                    {
                        monitorNameList.AppendLine();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetMonitorNameString:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }

            return monitorNameList.ToString();
         }

        /// <summary>
        /// Returns the text form of the first adapter flagged Primary. It returns an empty string
        /// when none is primary or the scan throws.
        /// </summary>
        public string GetCurrentMode()
        {
            try
            {
                foreach (DisplayAdapter display in _displayAdapters)
                {
                    if (display.Primary)
                    {
                        DisplayMode currentMode = display.CurrentMode;

                        return currentMode.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetCurrentMode:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }

            return string.Empty;
        }

        /// <summary>
        /// Matches on targetID, not displayUID as most other lookups here do. A miss returns a
        /// default-constructed DisplayMode rather than null.
        /// </summary>
        public DisplayMode GetCurrentMode(int targetId)
        {
            try
            {
                foreach (DisplayAdapter display in _displayAdapters)
                {
                    if (display.targetID == targetId)
                    {
                        return (display.CurrentMode);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetCurrentMode (targetID):" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }

            return (new DisplayMode());
        }

        /// <summary>
        /// Although the parameter is named targetId, it is compared with displayUID. A miss returns
        /// a newly constructed adapter, which callers can only tell apart by its field values.
        /// </summary>
        public DisplayAdapter GetDisplayAdapter(int targetId)
        {
            try
            {
                foreach (DisplayAdapter display in _displayAdapters)
                {
                    if (targetId == display.displayUID)
                    {
                        return (display);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetDisplayAdapter:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }

            return (new DisplayAdapter());
        }
        /// <summary>
        /// Both the display UID and the adapter LUID must match, which separates displays with the
        /// same UID on different adapters.
        /// </summary>
        public DisplayAdapter GetDisplayAdapter(int displayId, LUID adapterId)
        {
            try
            {
                foreach (DisplayAdapter display in _displayAdapters)
                {
                    if (display.displayUID == displayId && display.adapterID == adapterId)
                    {
                        return (display);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetDisplayAdapter:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error);
            }

            return (new DisplayAdapter());
        }

        /// <summary>
        /// Parses the ID with invariant culture and returns it only if some adapter in
        /// DisplayAdaptersList has that displayUID. Unparsable text throws inside the try and is
        /// logged, so -1 covers both a bad format and an unknown display.
        /// </summary>
        public int IsDisplayIDValid(string displayUid)
        {
            try
            {
                int displayId = int.Parse(displayUid, CultureInfo.InvariantCulture);

                foreach (DisplayAdapter targetDisplay in DisplayAdaptersList)
                {
                    if (displayId == targetDisplay.displayUID)
                    {
                        return (displayId);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("IsDisplayIDValid. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return -1; // Invalid monitor ID
        }

        public int IsDisplayIDValid(string displayUid, LUID adapterId)
        {
            int displayId;

            try
            {
                displayId = int.Parse(displayUid, CultureInfo.InvariantCulture);

                // A default LUID acts as a wildcard and matches any adapter.
                if (DisplayAdaptersList.Any(display => displayId == display.displayUID && (adapterId == default || adapterId == display.adapterID)))
                {
                    return (displayId);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("IsDisplayIDValid. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return -1; // Invalid monitor ID
        }

        /// <summary>
        /// Returns the OS device name for the given display UID, or an empty string on a miss or a
        /// parse failure.
        /// </summary>
        public string GetOSDeviceName(string displayUid)
        {

            try
            {
                int displayId = int.Parse(displayUid, CultureInfo.InvariantCulture);

                foreach (DisplayAdapter display in _displayAdapters)
                {
                    if (displayId == display.displayUID)
                    {
                        return (display.OSDeviceName);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetOSDeviceName. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return string.Empty;
        }
        /// <summary>
        /// The cursor helper is created before the change, and RestoreCursorPosition sits outside
        /// the try so it runs whether or not the mode change succeeds. An unknown display returns
        /// Failed without calling DCSetMode.
        /// </summary>
        public DispModeError SetMode(string displayUID, int width, int height)
        {
            MousePointerManager mouseControl = new();
            DispModeError error = DispModeError.Failed;

            try
            {
                int targetId = IsDisplayIDValid(displayUID);

                if (targetId != -1)
                {
                    error = DCSetMode(targetId, width, height);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("SetMode. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            mouseControl.RestoreCursorPosition();

            return error;
        }

        /// <summary>
        /// The integer orientation is cast straight to DCRotation. Only a Successful result sends
        /// the rotation notice to the driver, and that step is skipped when no escape interface is
        /// returned for the target.
        /// </summary>
        public bool SetDisplayOrientation(string displayUID, int dcOrientation)
        {
            MousePointerManager mouseControl = new();
            DispModeError supportedStatus = DispModeError.Failed;

            try
            {
                int targetId = IsDisplayIDValid(displayUID);

                if (targetId != -1)
                {
                    supportedStatus = DCSetOrientation(targetId, (DCRotation)dcOrientation);

                    if (supportedStatus == DispModeError.Successful)
                    {
                        //Need to send notification escape call to driver.
                        IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(targetId);
                        escapeInterface?.NotifyRotationChangeToDriver();
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("SetDisplayOrientation. Could not set rotation. Error: " + supportedStatus.ToString(), LogLevel.Error);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("SetDisplayOrientation. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            mouseControl.RestoreCursorPosition();

            return supportedStatus == DispModeError.Successful;
        }

        /// <summary>
        /// The integer is cast straight to DCScaling, and false is passed as the third argument to
        /// DCSetScaling.
        /// </summary>
        public DispModeError SetScaling(string displayUID, int scaling)
        {
            MousePointerManager mouseControl = new();
            DispModeError error = DispModeError.Failed;

            try
            {
                int targetId = IsDisplayIDValid(displayUID);

                if (targetId != -1)
                {
                    error = DCSetScaling(targetId, (DCScaling)scaling,false);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("SetScaling. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            mouseControl.RestoreCursorPosition();

            return error;
        }

        /// <summary>
        /// The interlaced flag is passed through unchanged, so the same rate can be requested as
        /// progressive or interlaced.
        /// </summary>
        public DispModeError SetRefreshRate(string displayUID, int refreshRate,bool bInterlaced)
        {
            MousePointerManager mouseControl = new();
            DispModeError error = DispModeError.Failed;

            try
            {
                int targetId = IsDisplayIDValid(displayUID);

                if (targetId != -1)
                {
                    error = DCSetRefreshRate(targetId, refreshRate, bInterlaced);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("SetRefreshRate. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            mouseControl.RestoreCursorPosition();

            return error;
        }

        /// <summary>
        /// Returns the displayUID of the first adapter flagged Primary, or -1.
        /// </summary>
        public int GetPrimaryDisplayID()
        {
            try
            {
                foreach (DisplayAdapter display in _displayAdapters)
                {
                    if (display.Primary)
                    {
                        return (display.displayUID);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetPrimaryDisplayID. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return -1;
        }

        /// <summary>
        /// Unlike GetDisplayAdapter, a miss here returns null. The log text reuses the
        /// GetPrimaryDisplayID label.
        /// </summary>
        public DisplayAdapter? GetDisplayByID(int id)
        {
            try
            {
                foreach (DisplayAdapter display in _displayAdapters)
                {
                    if (display.displayUID == id)
                    {
                        return display;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetPrimaryDisplayID. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return null;
        }
    /// <summary>
    /// Collects the displayUID of every adapter whose output technology is Internal. An empty list
    /// means none were found, and an exception returns the IDs gathered up to that point.
    /// </summary>
    public IEnumerable<int> GetInternalDisplayIDs()
    {
      List<int> targetIds= new();
            try
            {
                foreach (DisplayAdapter display in _displayAdapters)
                {
                    if (display.monitorType == DCVideoOutputTechnology.Internal)
                    {
                        targetIds.Add(display.displayUID);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetPrimaryDisplayID. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return targetIds;
        }
  /// <summary>
  /// Returns the primary adapter's OS device name, or an empty string when GetPrimaryAdpater
  /// reports none.
  /// </summary>
  public string GetPrimaryDisplay()
        {
            string primaryDisplay = string.Empty;

            try
            {
                var primaryAdapter = new DisplayAdapter();

                if (GetPrimaryAdpater(ref primaryAdapter))
                {
                    return primaryAdapter.OSDeviceName;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetPrimaryDisplay. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return primaryDisplay;
        }
    /// <summary>
    /// The intel adapter is preferred. If none is found, the primary adapter's value is used, and
    /// if neither is found the result is an empty string. The two methods below follow the same
    /// order for vendor and revision IDs.
    /// </summary>
    public string GetIntelDeviceID()
    {
      try
      {
        var intelAdapter = new DisplayAdapter();

        if (GetIntelAdpater(ref intelAdapter)) //return intelAdapter's DevID
        {
          return intelAdapter.HWDeviceID;
        }

        if (GetPrimaryAdpater(ref intelAdapter)) //return primary adapter's DevID
        {
          return intelAdapter.HWDeviceID;
        }
      }
      catch (Exception ex)
      {
        LoggingServices.Instance.WriteLine<DisplayInfo>("GetPrimaryDeviceID. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
      }

      return string.Empty;
    }

    /// <summary>
    /// The same adapter variable is reused for the primary-adapter fallback.
    /// </summary>
    public string GetIntelVendorID()
    {
      try
      {
        var intelAdapter = new DisplayAdapter();

        if (GetIntelAdpater(ref intelAdapter)) //return intelAdapter's VendorID
        {
          return intelAdapter.HWVendorID;
        }

        if (GetPrimaryAdpater(ref intelAdapter)) //return primary adapter's VendorID
        {
          return intelAdapter.HWVendorID;
        }
      }
      catch (Exception ex)
      {
        LoggingServices.Instance.WriteLine<DisplayInfo>("GetPrimaryVendorID. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
      }

      return string.Empty;
    }

    /// <summary>
    /// Uses the same intel-then-primary order as the two methods above, here for the revision ID.
    /// </summary>
    public string GetIntelRevisionID()
    {
      try
      {
        var intelAdapter = new DisplayAdapter();

        if (GetIntelAdpater(ref intelAdapter)) //return intelAdapter's RevisionID
        {
          return intelAdapter.HWRevisionID;
        }

        if (GetPrimaryAdpater(ref intelAdapter)) //return primary adapter's RevisionID
        {
          return intelAdapter.HWRevisionID;
        }
      }
      catch (Exception ex)
      {
        LoggingServices.Instance.WriteLine<DisplayInfo>("GetPrimaryRevisionID. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
      }

      return string.Empty;
    }
    /// <summary>
    /// The DispModeError is returned as an int in Result. An unknown display leaves it at Failed.
    /// </summary>
    public DisplayResultPayload SetPrimaryDisplay(string displayUID)
        {
            DisplayResultPayload rp = new();
            DispModeError error = DispModeError.Failed;

            try
            {
                int targetId = IsDisplayIDValid(displayUID);

                if (targetId != -1)
                {
                    error = DCSetPrimaryDisplay(targetId);
                }        
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("SetPrimaryDisplay. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            rp.Result = (int)error;

            return rp;
        }

        /// <summary>
        /// Without a source ID, the primary display is cloned. A given source ID is validated too,
        /// and if it is unknown, -1 is passed on to DCCloneDisplays as the source.
        /// </summary>
        public DisplayResultPayload CloneDisplays(string displayUID, string srcDisplayID = null)
        {
            DisplayResultPayload rp = new();
            DispModeError error = DispModeError.Failed;

            try
            {
                int targetId = IsDisplayIDValid(displayUID);

                if (targetId != -1)
                {
                    int srcTargetId = srcDisplayID == null ? GetPrimaryDisplayID() : IsDisplayIDValid(srcDisplayID);
                    error = DCCloneDisplays(targetId, srcTargetId);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CloneDisplays. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            rp.Result = (int)error;

            return rp;
        }

        /// <summary>
        /// Extends the validated display; an unknown ID reports Failed in the payload.
        /// </summary>
        public DisplayResultPayload ExtendDisplay(string displayUID)
        {
            DisplayResultPayload rp = new();
            DispModeError error = DispModeError.Failed;

            try
            {
                int targetId = IsDisplayIDValid(displayUID);

                if (targetId != -1)
                {
                    
                    error = DCExtendDisplay(targetId);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("ExtendDisplay. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            rp.Result = (int)error;

            return rp;
        }

        /// <summary>
        /// Takes and returns JSON. Deserialization runs outside the try, so malformed JSON throws
        /// to the caller. A "null" input deserializes to null, fails inside the try, and is
        /// reported as Failed.
        /// </summary>
        public string ApplyNewPositions(string strNewPositions)
        {
            DisplayResultPayload rp = new();
            DispModeError error = DispModeError.Failed;

            DisplaySetNewPositionPayload newPositionsPayload = JsonConvert.DeserializeObject<DisplaySetNewPositionPayload>(strNewPositions);

             try
             {
                 error = DCApplyNewPositions(newPositionsPayload.DisplayNewPositions);
             }
             catch (Exception e)
             {
                LoggingServices.Instance.WriteLine<DisplayInfo>("ApplyNewPositions. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

             rp.Result = (int)error;

             // The reply is the serialized payload, whose Result holds the DispModeError as an
             // integer.
             return JsonConvert.SerializeObject(rp);
        }
    }
}
