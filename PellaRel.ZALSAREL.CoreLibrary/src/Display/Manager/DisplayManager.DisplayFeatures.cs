/*
 * Tracks connected displays and passes per-display feature requests to the graphics driver. Public
 * calls take a display UID string, convert it with IsDisplayIDValid (-1 means rejected), and then
 * either send the request through an EscapeCall interface or DisplayConnector, or read the cached
 * _displayAdapters list. The private helpers parse adapter and monitor device paths, place
 * inactive displays to the right of the active desktop, and label each adapter Single, Extended,
 * Clone or Disabled. Most methods catch exceptions, log them through LoggingServices and return a
 * fallback value instead of throwing.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;


namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;

    #endregion

    /// <summary>
    /// Singleton Class Instance of all common display functionality
    /// </summary>
    public partial class DisplayManager : IDisplayManager
    {
        #region APIs

        /// <summary>
        /// Detect Current Displays connected
        /// </summary>
        /// <returns>
        /// if the number of connected displays has changed
        /// </returns>
        public DisplayResultPayload DetectDisplays()
        {
            DisplayResultPayload payload = new DisplayResultPayload();
            // Stays false unless a driver count differs from the cache, so the payload reports a
            // change, not whether detection worked.
            bool displayChange = false;
            // Filled by the driver through ref on each queried adapter and overwritten by the next
            // adapter's query.
            uint displayCount = 0;
            try
            {
                EscapeCall EscapeCall = new EscapeCall();
                foreach (var adapter in EscapeCall.GetGraphicsAdapters(false))
                {
                    // Only adapters with bIntelAdapter set are queried, so displays on other
                    // adapters never produce a reported change.
                    if (adapter.bIntelAdapter)
                    {
                        // A return of 0 is treated as success; on any other status the comparison
                        // is skipped and the loop moves to the next adapter.
                        if (EscapeCall.GetEscapeInterface(adapter.AdapterID).DetectDisplays(ref displayCount) == 0)
                        {
                            // Compares the driver's count with the number of cached entries for
                            // the same adapterID; for example, two cached entries against a driver
                            // count of 3 marks a change.
                            if (displayCount != (uint)_displayAdapters.Where(x => x.adapterID == adapter.AdapterID).Count())
                            {
                                displayChange = true;
                                // The first mismatch is enough, so the remaining adapters are not
                                // queried.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // displayChange is set only just before the break, so an exception can only happen
                // while it is still false, and Success comes back false.
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"DetectDisplays. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            payload.Success = displayChange;
            return payload;
        }

        /// <summary>
        /// This method helps in toggling display power
        /// </summary>
        /// <param name="displayUID">Display UID</param>
        /// <returns>Display error based on failure/success</returns>
        public DisplayResultPayload ToggleDisplayPower(string displayUID)
        {
            DisplayResultPayload payload = new DisplayResultPayload();
            // Stays Failed when the UID is rejected or no cached adapter has that displayUID.
            DispModeError status = DispModeError.Failed;
            try
            {
                int uID = IsDisplayIDValid(displayUID);
                if (uID != -1)
                {
                    foreach (DisplayAdapter adapter in _displayAdapters)
                    {
                        if (adapter.displayUID == uID)
                        {
                            // The cached Active flag picks the direction: an active display is
                            // deactivated, and an inactive one is activated in the Extend
                            // topology.
                            status = adapter.Active ? DeActivateDisplay(uID) : ActivateDisplay(uID, DCTopologyId.Extend);
                            break;
                        }
                    }

                }

                // The same "not found" message is logged for any non-success status, including a
                // failed activate or deactivate on a display that was found.
                if (status != DispModeError.Successful)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("ToggleDisplayPower: Display Power on/off failure due to display not found.", LogLevel.Error, null, LogFilters.None);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"ToggleDisplayPower. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            // The DispModeError is returned as its integer value, so callers must cast Result back
            // to read it.
            payload.Result = (int)status;
            return payload;
        }

        /// <summary>
        /// This method helps in configuring Adatptive sync in Graphics driver
        /// </summary>
        /// <param name="displayUID">display id</param>
        /// <param name="bEnable">Enable/Disable</param>
        /// <returns>Result</returns>
        public DispModeError SetAdaptiveSync(string displayUID, bool bEnable)
        {

            try
            {
                int uID = IsDisplayIDValid(displayUID);
                if (uID != -1)
                {
                    // Only an exact NTStatus Success counts as success; any other driver status
                    // falls through to BadParam.
                    if (new EscapeCall().GetEscapeInterface(uID).SetAdaptiveSync(uID, bEnable) == (uint)NativeMethods.NTStatus.Success)
                        return DispModeError.Successful;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetAdaptiveSync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            // BadParam covers a rejected UID, a driver failure and an exception alike, so callers
            // cannot tell these cases apart.
            return DispModeError.BadParam;

        }

        /// <summary>
        /// This method helps in configuring Adatptive sync Low FPS Support in Graphics driver
        /// </summary>
        /// <param name="displayUID">display id</param>
        /// <param name="bEnable">Enable/Disable</param>
        /// <returns>Result</returns>
        public DispModeError SetAdaptiveSyncLowFPS(string displayUID, bool bEnable)
        {
            try
            {
                int uID = IsDisplayIDValid(displayUID);
                if (uID != -1)
                {
                    // Same flow as SetAdaptiveSync, but calls the driver's low-FPS setter; any
                    // non-success status also ends in BadParam.
                    if (new EscapeCall().GetEscapeInterface(uID).SetAdaptiveSyncLowFPS(uID, bEnable) == (uint)NativeMethods.NTStatus.Success)
                        return DispModeError.Successful;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetAdaptiveSyncLowFPS. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return DispModeError.BadParam;

        }

        /// <summary>
        /// This method helps in configuring Adatptive sync High FPS Support in Graphics driver
        /// </summary>
        /// <param name="displayUID">display id</param>
        /// <param name="bEnable">Enable/Disable</param>
        /// <returns>Result</returns>
        public DispModeError SetAdaptiveSyncHighFPS(string displayUID, bool bEnable)
        {
            try
            {
                int uID = IsDisplayIDValid(displayUID);
                if (uID != -1)
                {
                    // Same flow again for the high-FPS setter, with the same BadParam fallback.
                    if (new EscapeCall().GetEscapeInterface(uID).SetAdaptiveSyncHighFPS(uID, bEnable) == (uint)NativeMethods.NTStatus.Success)
                        return DispModeError.Successful;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetAdaptiveSyncHighFPS. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return DispModeError.BadParam;
        }

        /// <summary>
        /// This method sets display processing like full processing, bypass & display width 
        /// </summary>
        /// <param name="displayUID">Target Device</param>
        /// <param name="itContent">enumerator flags Enum</param>
        /// <returns>HRESULT Enum</returns>
        public NativeMethods.NTStatus SetDisplayProcessing(string displayUID, int itContent)
        {
            try
            {
                var uID = IsDisplayIDValid(displayUID);
                if (uID != -1)
                {
                    // The integer is cast to ITContent without a range check, so any value,
                    // including combined flags, reaches DisplayConnector unchanged.
                    return DisplayConnector.SetDisplayProcessing(uID, (ITContent)itContent);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetDisplayProcessing. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            // NotSupported is returned for a rejected UID or an exception, the same value a real
            // unsupported result would give.
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// This method sets quanitzation range
        /// </summary>
        /// <param name="displayUID">Target Device</param>
        /// <param name="qRange">quantization range</param>
        /// <returns>Supported/Not Supported</returns>
        public NativeMethods.NTStatus SetQuantizationRange(string displayUID, int qRange)
        {
            try
            {
                var uID = IsDisplayIDValid(displayUID);
                if (uID != -1)
                {
                    // qRange is cast to QRange without validation; the connector's status is
                    // returned as is.
                    return DisplayConnector.SetQuantizationRange(uID, (QRange)qRange);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetQuantizationRange. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return NativeMethods.NTStatus.NotSupported;
        }


        /// <summary>
        /// This method sets aspect ratio
        /// </summary>
        /// <param name="displayUID">Target Device</param>
        /// <param name="ratio">enumerator flags Enum</param>
        /// <returns>Supported/Not Supported</returns>
        public NativeMethods.NTStatus SetAspectRatio(string displayUID, int ratio)
        {
            try
            {
                var uID = IsDisplayIDValid(displayUID);
                if (uID != -1)
                {
                    // ratio is cast to AspectRatioFlags with no check, so combined or unknown bit
                    // values pass straight through.
                    return DisplayConnector.SetAspectRatio(uID, (AspectRatioFlags)ratio);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetAspectRatio. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// This method sets custom scaling
        /// </summary>
        /// <param name="displayUID">Target Device</param>
        /// <param name="xScale">user Selected Custom Horizontal Resolution</param>
        /// <param name="yScale">user Selected Custom Vertical Resolution</param>
        /// <returns>Result</returns>
        public NativeMethods.NTStatus SetCustomScaling(string displayUID, uint xScale, uint yScale)
        {
            var retVal = NativeMethods.NTStatus.NotSupported;
            // Both scales are uint, so the valid range is 0 to 100; for example, xScale 101 with
            // yScale 50 is rejected here before the display is looked up.
            if (xScale > 100 || yScale > 100)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetCustomScaling: Invalid Parameters.", LogLevel.Error, null, LogFilters.None);
                return NativeMethods.NTStatus.InvalidParameters;
            }
            else
            {
                try
                {
                    var uID = IsDisplayIDValid(displayUID);
                    if (uID != -1)
                    {
                        // When no escape interface is returned, retVal keeps its NotSupported
                        // default.
                        var escape = new EscapeCall().GetEscapeInterface(uID);
                        if (escape != null)
                        {
                            var customScaling = new CustomScaling { displayID = uID, customScalingX = xScale, customScalingY = yScale };
                            // The request is sent with ScalingOps.Apply, and the driver's status
                            // becomes the return value.
                            retVal = escape.SetCustomScaling(customScaling, ScalingOps.Apply);
                        }
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetCustomScaling: Invalid Parameters.", LogLevel.Error, null, LogFilters.None);
                        // Unlike the other setters in this file, a rejected UID here returns
                        // InvalidParameters rather than NotSupported.
                        return NativeMethods.NTStatus.InvalidParameters;
                    }
                }
                catch (Exception ex)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetCustomScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
                }
            }
            return retVal;
        }

        /// <summary>
        /// This method retrives current custom scaling
        /// </summary>
        /// <param name="displayUID">Target Device</param>
        /// <returns>Handle to CustomScaling</returns>
        public CustomScaling GetCustomScaling(string displayUID)
        {
            // On a rejected UID, a missing interface or an exception, this default-constructed
            // value is returned, which callers cannot tell apart from a real driver reply.
            var customScaling = new CustomScaling();
            try
            {
                var uID = IsDisplayIDValid(displayUID);
                if (uID != -1)
                {

                    var escape = new EscapeCall().GetEscapeInterface(uID);
                    if (escape != null)
                    {
                        customScaling = escape.GetCustomScaling(uID);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"GetCustomScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return customScaling;
        }

        /// <summary>
        /// This method checks whether driver channel is intel
        /// </summary>
        /// <param name="displayID">Target Device</param>
        /// <returns>Intel or Not</returns>
        public bool IsIntelAdapter(int displayID)
        {
            try
            {
                // The first adapter whose displayUID matches wins; an unknown ID falls through to
                // false.
                foreach (var adapter in _displayAdapters)
                {
                    if (adapter.displayUID == displayID)
                    {
                        return adapter.intelAdapter;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"IsIntelAdapter. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Returns the four characters after the first "VEN_" in the path, matched
        /// case-sensitively; for example, "PCI\VEN_ABCD&amp;DEV_1234" gives "ABCD". A null, empty
        /// or marker-less path gives an empty string.
        /// </summary>
        public string GetVendorID(string adapterPath)
        {
            string val = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(adapterPath))
                {
                    int vendorIndex = adapterPath.IndexOf("VEN_", StringComparison.Ordinal);
                    if (vendorIndex != -1)
                    {
                        // If fewer than four characters follow the marker, Substring throws, the
                        // catch logs it, and the empty string is returned.
                        val = adapterPath.Substring(vendorIndex + 4, 4);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"GetVendorID:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return val;
        }

        /// <summary>
        /// Same parsing as GetVendorID but on the "DEV_" marker; for example,
        /// "PCI\VEN_ABCD&amp;DEV_1234" gives "1234".
        /// </summary>
        public string GetDeviceID(string adapterPath)
        {
            string val = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(adapterPath))
                {
                    int vendorIndex = adapterPath.IndexOf("DEV_", StringComparison.Ordinal);
                    if (vendorIndex != -1)
                    {
                        val = adapterPath.Substring(vendorIndex + 4, 4);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"GetDeviceID:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return val;
        }

        /// <summary>
        /// Takes only two characters after "REV_"; for example, "...&amp;REV_05" gives "05". A
        /// shorter tail throws, is logged, and gives an empty string.
        /// </summary>
        public string GetRevisionID(string adapterPath)
        {
            string val = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(adapterPath))
                {
                    int vendorIndex = adapterPath.IndexOf("REV_", StringComparison.Ordinal);
                    if (vendorIndex != -1)
                    {
                        val = adapterPath.Substring(vendorIndex + 4, 2);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"GetRevisionID:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return val;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Picks the first cached adapter flagged Primary; when none is found, the ref argument is
        /// left as the caller passed it and false is returned.
        /// </summary>
        private bool GetPrimaryAdpater(ref DisplayAdapter primaryAdapter)
        {
            bool status = false;
            try
            {
                foreach (var adapter in _displayAdapters)
                {
                    if (adapter.Primary)
                    {
                        primaryAdapter = adapter;
                        status = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"GetPrimaryAdpater. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// Same search as GetPrimaryAdpater, but on the intelAdapter flag, returning the first
        /// flagged entry.
        /// </summary>
        private bool GetIntelAdpater(ref DisplayAdapter intelAdapter)
        {
            bool status = false;
            try
            {
                foreach (var adapter in _displayAdapters)
                {
                    if (adapter.intelAdapter)
                    {
                        intelAdapter = adapter;
                        status = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"GetPrimaryAdpater. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// Checks run in this order: vendor "8086", then vendors "1002" or "10DE", then the
        /// "VID_17E9" path test, then the wireless test. Only the first check sets intelAdapter to
        /// true.
        /// </summary>
        private bool IsDisplaySupported(string deviceAdapter, ref bool intelAdapter)
        {
            // Cleared first so the caller sees false on every unsupported path, including when an
            // exception is thrown.
            intelAdapter = false;
            try
            {
                // Vendor codes are compared case-sensitively, exactly as GetVendorID cut them from
                // the path.
                if (GetVendorID(deviceAdapter) == "8086")
                {
                    intelAdapter = true;
                    return true;
                }
                else if (GetVendorID(deviceAdapter) == "1002" || GetVendorID(deviceAdapter) == "10DE")
                {
                    intelAdapter = false;
                    return true;
                }
                else if (IsDisplayLinkAdapter(deviceAdapter))
                {
                    intelAdapter = false;
                    return true;
                }
                else if (IsWirelessDisplay(deviceAdapter))
                {
                    intelAdapter = false;
                    return true;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"IsDisplaySupported:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            // Reached for an unknown vendor, for a path that passes none of the checks, and after
            // an exception. A null path also ends here, because the helper checks catch their own
            // exceptions.
            return false;
        }

        private bool IsWirelessDisplay(string deviceAdapter)
        {
            try
            {
                // string.Contains is ordinal and case-sensitive; a null path throws inside the try
                // and is reported as false.
                if (deviceAdapter.Contains("Miracast"))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"IsWirelessDisplay:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Helps in determining Display Link Adapter
        /// </summary>
        /// <param name="deviceAdapter">device adapter path</param>
        /// <returns>true/false</returns>
        private bool IsDisplayLinkAdapter(string deviceAdapter)
        {
            try
            {
                // Plain substring test on the path, case-sensitive; a null path is logged and
                // gives false.
                if (deviceAdapter.Contains("VID_17E9"))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"IsDisplayLinkAdapter:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Helps in determining Display ID
        /// </summary>
        /// <param name="monitorDeviceId">monitor device path</param>
        /// <returns>display UID</returns>
        private int GetDisplayUid(string monitorDeviceId)
        {
            try
            {
                // Rejected early so the parsing below never runs on an empty ID.
                if (string.IsNullOrEmpty(monitorDeviceId))
                {
                    return -1;
                }
                // Skips past the three letters of "UID"; for example, in "...UID4352#..."
                // startIndex points at the '4'.
                int startIndex = monitorDeviceId.IndexOf("UID", StringComparison.Ordinal) + 3;
                // Distance from startIndex to the next '#'; in the example this is 4. If no '#'
                // follows, len is -1, Substring throws, and -1 is returned.
                int len = monitorDeviceId.Substring(startIndex).IndexOf("#", StringComparison.Ordinal);
                // Parses the digits with InvariantCulture, so "4352" becomes 4352; non-numeric
                // text throws FormatException, which is logged and turned into -1.
                return Int32.Parse(monitorDeviceId.Substring(startIndex, len), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"GetDisplayUID:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return -1;
        }

        /// <summary>
        /// This method calculates target device source coordinates
        /// </summary>
        private void CalculateDisplayCoordinates()
        {
            // Tracks the x position and width of the rightmost active display; both stay 0 when
            // nothing is active, so the first inactive display is placed at x = 0.
            int maxXPos = 0, maxXRes = 0;
            foreach (DisplayAdapter activeTarget in _displayAdapters)
            {
                var tempAdapter = activeTarget;
                // The <= test means that, of active displays sharing the largest xPos, the later
                // one in the list supplies the width. Active displays at negative xPos are never
                // chosen because maxXPos starts at 0.
                if (tempAdapter.Active && maxXPos <= tempAdapter.xPos)
                {
                    maxXPos = tempAdapter.xPos;
                    maxXRes = tempAdapter.CurrentMode.Width;
                }
            }

            // Each inactive display is laid out left to right after the previous one, in list
            // order.
            for (var index = 0; index < _displayAdapters.Count; index++)
            {
                DisplayAdapter adapter = _displayAdapters.ElementAt(index);
                if (!adapter.Active)
                {
                    adapter.yPos = 0;
                    // Example: active displays at x 0 (width 1920) and x 1920 (width 2560) give
                    // 1920 + 2560, so the first inactive display goes to x 4480.
                    adapter.xPos = maxXPos + maxXRes;
                    // Inactive displays get the target's preferred mode with no rotation and
                    // identity scaling as their planned mode.
                    DisplayMode preferMode = GetTargetPreferredMode(adapter.pathInfo.targetInfo);
                    adapter.CurrentMode = new DisplayMode
                    {
                        Width = preferMode.Width,
                        Height = preferMode.Height,
                        RefreshRate = preferMode.RefreshRate,
                        Orientation = DCRotation.Identity,
                        Scaling = DCScaling.Identity
                    };
                    // The modified local is stored back at the same index so the list entry holds
                    // the new position and mode.
                    _displayAdapters[index]= adapter;
                    // Advances the running right edge; in the example, a second inactive display
                    // would go to 4480 + 1920 = 6400 if the first prefers width 1920.
                    maxXPos = adapter.xPos;
                    maxXRes = preferMode.Width;
                }

            }
        }

        /// <summary>
        /// This method updates resolution for internal paired display
        /// </summary>
        private void UpdateCurrentModesForInternalDisplayPlatforms(ref List<DisplayAdapter> displayAdapters)
        {
            try
            {
                // Works on an array copy and assigns it back to the ref list only at the end, so
                // an exception leaves the caller's list unchanged.
                DisplayAdapter[] aTDs = displayAdapters.ToArray();
                uint sourceID = 0, modeInfoIdx = 0;

                // After this loop, sourceID and modeInfoIdx come from the last non-Internal
                // adapter; if every adapter is Internal, both stay 0.
                for (int i = 0; i < aTDs.Length; i++)
                {
                    if (aTDs[i].monitorType != DCVideoOutputTechnology.Internal)
                    {
                        sourceID = aTDs[i].pathInfo.sourceInfo.id;
                        modeInfoIdx = aTDs[i].pathInfo.sourceInfo.modeInfoIdx;
                    }
                }
                // Only Clone-mode, non-Internal adapters on that same source and mode index get
                // their dimensions swapped.
                for (int i = 0; i < aTDs.Length; i++)
                {
                    if (aTDs[i].OpMode == DisplayOperationMode.Clone)
                    {
                        if (aTDs[i].monitorType != DCVideoOutputTechnology.Internal)
                        {
                            if (aTDs[i].pathInfo.sourceInfo.id == sourceID &&
                                aTDs[i].pathInfo.sourceInfo.modeInfoIdx == modeInfoIdx)
                            {
                                // Swaps width and height; for example, 1920x1080 becomes
                                // 1080x1920.
                                int scrtemp = aTDs[i].CurrentMode.Width;
                                aTDs[i].CurrentMode.Width = aTDs[i].CurrentMode.Height;
                                aTDs[i].CurrentMode.Height = scrtemp;
                            }
                        }
                    }
                }

                displayAdapters = aTDs.ToList();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"UpdateCurrentModesForInternalDisplayPlatforms:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
        }

        private void SetDisplayOperationMode()
        {
            try
            {
                // Counting active entries picks the labeling branch: one, two, or anything else,
                // including zero.
                var activeDisplays = _displayAdapters.Where((x) => x.Active).ToArray();
                var numActiveDisplays = activeDisplays.Count();

                //For single display set the mode to Single
                if (numActiveDisplays == 1)
                {
                    // The single-display case labels list entry 0, whichever entry is the active
                    // one.
                    var displayInfo = _displayAdapters.ElementAt(0);
                    displayInfo.OpMode = DisplayOperationMode.Single;
                    _displayAdapters[0] = displayInfo;
                }
                else if (numActiveDisplays == 2)   //If there're only two active displays
                {
                    // The driver-reported topology is tried first; the source comparison below is
                    // used only when it has neither the Clone nor the Extend flag.
                    DCTopologyId topology = GetDisplayConnectionMode(); ;
                    DisplayOperationMode defaultMode;

                    // HasFlag is checked for Clone before Extend, so a value with both flags is
                    // treated as Clone.
                    if (topology.HasFlag(DCTopologyId.Clone))
                    {
                        defaultMode = DisplayOperationMode.Clone;
                        // In the two-display case, the second list entry's resolution is swapped
                        // when IsRotatedChildClone reports it as a rotated clone child.
                        if (IsRotatedChildClone(_displayAdapters[1].displayUID))
                        {
                            SwapAdapterResolutions(ref _displayAdapters, 1);
                        }

                    }
                    else if (topology.HasFlag(DCTopologyId.Extend))
                    {
                        defaultMode = DisplayOperationMode.Extended;
                    }
                    //It is possible that driver is not returned correct topology so determine what exactly the connection mode is using the target infos.
                    else
                    {
                        // Two active paths sharing both source id and modeInfoIdx show the same
                        // source image, which is treated as clone.
                        var displayConfig0 = activeDisplays[0];
                        var displayConfig1 = activeDisplays[1];
                        if ((displayConfig0.pathInfo.sourceInfo.id == displayConfig1.pathInfo.sourceInfo.id) && displayConfig0.pathInfo.sourceInfo.modeInfoIdx == displayConfig1.pathInfo.sourceInfo.modeInfoIdx)
                        {
                            defaultMode = DisplayOperationMode.Clone;
                            if (IsRotatedChildClone(_displayAdapters[1].displayUID))
                            {
                                SwapAdapterResolutions(ref _displayAdapters, 1);
                            }
                        }
                        else
                        {
                            defaultMode = DisplayOperationMode.Extended;
                        }
                    }

                    DisplayAdapter[] arrTds = _displayAdapters.ToArray();
                    for (int i = 0; i < arrTds.Count(); ++i)
                    {
                        // Every adapter in the list is labeled, and inactive ones become Disabled
                        // rather than keeping their old mode.
                        arrTds[i].OpMode = arrTds[i].Active ? defaultMode : DisplayOperationMode.Disabled;
                    }
                    _displayAdapters = arrTds.ToList();
                }
                //Three or more displays connected
                else
                {
                    // With zero active displays, both loops below do nothing and the list is
                    // simply replaced by its copy.
                    DisplayAdapter[] arrADs = _displayAdapters.ToArray();
                    List<int> listClones = new List<int>();
                    List<int> visitedClone = new List<int>();

                    //if connected no of displays are more than two then we might have situation wherein there are two or more clone displays.
                    for (int i = 0; i < numActiveDisplays; ++i)
                    {
                        // Starts every active slot as Extended; pairs found below are upgraded to
                        // Clone. The loops assume active displays occupy the first
                        // numActiveDisplays entries.
                        arrADs[i].OpMode = DisplayOperationMode.Extended;
                    }
                    // Compares each pair (i, j) with i < j once, so three displays on one source
                    // give pairs (0,1), (0,2) and (1,2).
                    for (int i = 0; i < numActiveDisplays; ++i)
                    {
                        for (int j = i + 1; j < numActiveDisplays; ++j)
                        {
                            if (arrADs[i].pathInfo.sourceInfo.id == arrADs[j].pathInfo.sourceInfo.id &&
                                arrADs[i].pathInfo.sourceInfo.modeInfoIdx == arrADs[j].pathInfo.sourceInfo.modeInfoIdx)
                            {
                                // visitedClone records each j already paired, and listClones
                                // records group heads. In the three-display example, entry 0
                                // becomes the head, and the later pair (1,2) adds no head.
                                if (!(visitedClone.Contains(j)))
                                {
                                    if (!(listClones.Contains(i)))
                                    {
                                        listClones.Add(i);
                                    }
                                    //guard agaisnt looking at this clone again.                                 
                                    visitedClone.Add(j);
                                }
                                // Both members of a matching pair become Clone, even when j was
                                // already visited.
                                arrADs[i].OpMode = DisplayOperationMode.Clone;
                                arrADs[j].OpMode = DisplayOperationMode.Clone;
                                // Swaps a rotated child only when i is a group head, so in the
                                // example entry 2 is swapped for pair (0,2) and not again for pair
                                // (1,2).
                                if (IsRotatedChildClone(_displayAdapters[j].displayUID) && listClones.Contains(i))
                                {
                                    SwapAdapterResolutions(ref _displayAdapters, j);
                                }
                            }
                        }
                    }
                    // Replaces the list with the labeled copy.
                    _displayAdapters = arrADs.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>(@"SetDisplayOperationMode:" + ex.InnerException + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
        }
        #endregion
    }
}
