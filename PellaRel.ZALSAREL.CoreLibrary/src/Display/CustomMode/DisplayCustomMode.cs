/*
 * Wraps driver escape calls that add, remove and list custom display resolutions, and merges the
 * driver's custom modes into the mode list the display layer exposes. The three add methods share
 * one path: deserialize a JSON payload, resolve the display UID to a numeric display ID, check the
 * requested size with DisplayManager, send an EscapeCustomMode to the driver, and force mode
 * re-enumeration on success. Every async entry point returns the resulting DispModeError as JSON
 * in a DisplayResultPayload, so callers read the error code rather than catching exceptions.
 * QueryCustomMode fills a GCPCustomMode that IsCustomMode and AddCustomModeToModeTable later read
 * through DriverModeTable.customModes.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using System.Linq;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.CustomMode
{
    /// <summary>
    /// Stateless helpers; all shared state lives in the DisplayManager singleton and in the tables
    /// callers pass in.
    /// </summary>
    public static class DisplayCustomMode
    {
        /// <summary>
        /// Removes a driver custom resolution given in landscape terms; width and height are
        /// swapped when the display is currently in portrait, e.g. 1920x1080 is sent as width 1080,
        /// height 1920.
        /// </summary>
        public static async Task<string> RemoveCustomResolutionAsync(string displayUID, ushort width, ushort height)
        {
            // Starts as Failed, unlike the add methods' BadParam, so an unknown display UID or an
            // exception reports Failed.
            DispModeError error = DispModeError.Failed;
            DisplayResultPayload result = new DisplayResultPayload();
            try
            {
                int iDisplayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (iDisplayID != -1) // do nothing for invalid displayUID
                {
                    DisplayMode displayMode = new DisplayMode();
                    // Fills displayMode with the display's current mode so its orientation can
                    // decide whether to swap the dimensions.
                    DisplayManager.Instance.SetCurrentModeParameters(iDisplayID, ref displayMode);
                    if (DisplayManager.Instance.IsPortrait(displayMode.Orientation))
                    {
                        ushort tempVar = width;
                        width = height;
                        height = tempVar;
                    }
                    var escapeCall = new EscapeCall();
                    error = escapeCall.GetEscapeInterface(iDisplayID).RemoveDriverCustomResolution(iDisplayID, width, height);
                    // Re-enumeration runs only after a successful removal so the cached mode list
                    // drops the removed resolution.
                    if (error == DispModeError.ErrorNone)
                    {
                        DisplayManager.Instance.ForceModeEnumeration();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; the method still returns JSON carrying the
                // last error value.
                LoggingServices.Instance.WriteLine<DisplayInfo>("RemoveCustomResolution: Exception:" + e.Message + e.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            // The enum is stored as its integer value, so the JSON holds a number, not the enum
            // name.
            result.Result = (int)error;
            return (string.IsNullOrEmpty(JsonConvert.SerializeObject(result))) ? "" : await Task.FromResult(JsonConvert.SerializeObject(result)).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds a basic custom mode from a JSON payload holding a DisplayUID and BasicModeParams,
        /// and returns the DispModeError as JSON.
        /// </summary>
        public static async Task<string> AddBasicCustomResolutionAsync(string strPayload)
        {
            // Stays BadParam when the display UID does not resolve, so that case reports a
            // parameter error.
            DispModeError error = DispModeError.BadParam;
            DisplayResultPayload result = new DisplayResultPayload();
            try
            {
                // A null or malformed payload makes this or the next line throw, which the catch
                // logs, returning BadParam.
                var customModePayload = JsonConvert.DeserializeObject<DisplayBasicCustomPayload>(strPayload);
                int iDisplayID = DisplayManager.Instance.IsDisplayIDValid(customModePayload.DisplayUID);
                if (iDisplayID != -1)
                {
                    // Validates width, height and refresh rate for this display before anything
                    // reaches the driver; the byte refresh value is widened to ushort for the
                    // check.
                    error = DisplayManager.Instance.CheckCustomModeParameters(iDisplayID, customModePayload.BasicModeParams.usXRes, customModePayload.BasicModeParams.usYRes, (ushort)customModePayload.BasicModeParams.ucRRValue);
                    if (error == DispModeError.ErrorNone)
                    {
                        // The payload's basic parameters are placed in the gen9BasicMode slot,
                        // which the modeType tells the driver to read.
                        EscapeCustomMode modeAttempt = new EscapeCustomMode()
                        {
                            displayID = iDisplayID,
                            modeType = CustomModeType.Gen9_BasicCustomMode,
                            gen9BasicMode = customModePayload.BasicModeParams
                        };

                        // Overwrites any pixel-depth mask sent in the payload with this fixed
                        // value.
                        modeAttempt.gen9BasicMode.ucBppMask = 14;
                        var escapeCall = new EscapeCall();
                        var driverEcapeInterface = escapeCall.GetEscapeInterface(iDisplayID);

                        // A timing standard of zero means none was given, so GTF timing is used by
                        // default.
                        if (modeAttempt.gen9BasicMode.eTimingStd == 0)
                        {
                            modeAttempt.gen9BasicMode.eTimingStd = ModeTimingStd.CUI_ESC_GTF_STD;
                        }
                        // The driver's result replaces the validation result; only ErrorNone
                        // triggers re-enumeration below.
                        error = driverEcapeInterface.AddCustomResolution(modeAttempt);
                        if (error == DispModeError.ErrorNone)
                        {
                            DisplayManager.Instance.ForceModeEnumeration();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("AddBasicCustomResolution: Exception:" + e.Message + e.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            result.Result = (int)error;
            return (string.IsNullOrEmpty(JsonConvert.SerializeObject(result))) ? "" : await Task.FromResult(JsonConvert.SerializeObject(result)).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds a detailed custom mode from a payload holding a DisplayUID and AdvancedModeParams,
        /// validating horizontal and vertical active size and vertical scan rate first.
        /// </summary>
        public static async Task<string> AddDetailCustomResolutionAsync(string strPayload)
        {
            DispModeError error = DispModeError.BadParam;
            DisplayResultPayload result = new DisplayResultPayload();
            try
            {
                var customModePayload = JsonConvert.DeserializeObject<DisplayAdvancedCustomPayload>(strPayload);
                int iDisplayID = DisplayManager.Instance.IsDisplayIDValid(customModePayload.DisplayUID);
                if (iDisplayID != -1)
                {
                    error = DisplayManager.Instance.CheckCustomModeParameters(iDisplayID, customModePayload.AdvancedModeParams.usHActive, customModePayload.AdvancedModeParams.usVActive, customModePayload.AdvancedModeParams.usVScanRate);
                    if (error == DispModeError.ErrorNone)
                    {
                        var escapeCall = new EscapeCall();
                        var driverEcapeInterface = escapeCall.GetEscapeInterface(iDisplayID);
                        // Unlike the basic path, the advanced parameters are forwarded unchanged,
                        // with no default filled in for the timing standard or pixel mask.
                        EscapeCustomMode modeAttempt = new EscapeCustomMode()
                        {
                            displayID = iDisplayID,
                            modeType = CustomModeType.Gen9_AdvanceCustomMode,
                            gen9AdvancedMode = customModePayload.AdvancedModeParams
                        };
                        error = driverEcapeInterface.AddCustomResolution(modeAttempt);
                        if (error == DispModeError.ErrorNone)
                        {
                            DisplayManager.Instance.ForceModeEnumeration();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("AddDetailCustomResolution: Exception:" + e.Message + e.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            result.Result = (int)error;
            return (string.IsNullOrEmpty(JsonConvert.SerializeObject(result))) ? "" : await Task.FromResult(JsonConvert.SerializeObject(result)).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds a standard custom mode from a payload holding a DisplayUID and StandardModeParams.
        /// </summary>
        public static async Task<string> AddStandardCustomResolutionAsync(string strPayload)
        {
            DispModeError error = DispModeError.BadParam;
            DisplayResultPayload result = new DisplayResultPayload();
            try
            {
                var customModePayload = JsonConvert.DeserializeObject<DisplayStandardCustomPayload>(strPayload);
                int iDisplayID = DisplayManager.Instance.IsDisplayIDValid(customModePayload.DisplayUID);
                if (iDisplayID != -1)
                {
                    // Only width and height are checked here; this overload takes no refresh rate.
                    error = DisplayManager.Instance.CheckCustomModeParameters(iDisplayID, customModePayload.StandardModeParams.usXRes, customModePayload.StandardModeParams.usYRes);
                    if (error == DispModeError.ErrorNone)
                    {
                        // Sent in the gen11StandardMode slot with the Gen11_StandardCustomMode
                        // type so the driver reads that layout.
                        EscapeCustomMode modeAttempt = new EscapeCustomMode()
                        {
                            displayID = iDisplayID,
                            modeType = CustomModeType.Gen11_StandardCustomMode,
                            gen11StandardMode = customModePayload.StandardModeParams
                        };

                        var escapeCall = new EscapeCall();
                        var driverEcapeInterface = escapeCall.GetEscapeInterface(iDisplayID);
                        error = driverEcapeInterface.AddCustomResolution(modeAttempt);
                        if (error == DispModeError.ErrorNone)
                        {
                            DisplayManager.Instance.ForceModeEnumeration();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("AddStandardCustomResolution: Exception:" + e.Message + e.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            result.Result = (int)error;
            return (string.IsNullOrEmpty(JsonConvert.SerializeObject(result))) ? "" : await Task.FromResult(JsonConvert.SerializeObject(result)).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the driver's custom modes for an adapter into gcpCustomMode, which callers later
        /// read through DriverModeTable.customModes.
        /// </summary>
        public static void QueryCustomMode(DisplayAdapter adapter, ref GCPCustomMode gcpCustomMode)
        {
            try
            {
                // Starts with a one-element array that is passed by ref, so GetCustomModes can
                // fill it or replace it with a larger one.
                gcpCustomMode.drvCustomModes = new EscapeCustomMode[1];
                var escapeCall = new EscapeCall();
                // The escape interface is chosen by adapter ID, while the query itself is keyed by
                // the display UID.
                var driverEcapeInterface = escapeCall.GetEscapeInterface(adapter.adapterID);
                gcpCustomMode.targetID = adapter.displayUID;
                // The returned count is what IsCustomMode and AddCustomModeToModeTable loop over,
                // so it must agree with the array's length.
                gcpCustomMode.numModes = driverEcapeInterface.GetCustomModes(adapter.displayUID, ref gcpCustomMode.drvCustomModes);
            }
            catch (Exception e)
            {
                // After an exception the struct keeps whatever was set before the failure, such as
                // the new one-element array.
                LoggingServices.Instance.WriteLine<DisplayInfo>("QueryCustomMode. Exception:" + e.Message + e.InnerException, LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// Reports whether a width and height pair matches any custom mode in the table, reading
        /// each entry's size field by its modeType.
        /// </summary>
        public static Boolean IsCustomMode(DriverModeTable driverModes, int width, int height, int refreshRate)
        {
            try
            {
                uint count = (uint)driverModes.customModes.numModes;
                EscapeCustomMode[] tableCustomTiming = driverModes.customModes.drvCustomModes;

                // Walks entries from numModes - 1 down to 0; with numModes 3 it checks indexes 2,
                // 1, 0 and returns on the first size match.
                while (count > 0)
                {
                    count--;
                    if (tableCustomTiming[count].modeType == CustomModeType.Gen9_BasicCustomMode)
                    {
                        BasicCustomMode gen9BasicMode = tableCustomTiming[count].gen9BasicMode;
                        if (width == gen9BasicMode.usXRes && height == gen9BasicMode.usYRes)
                        {
                            return true;
                        }
                    }
                    else if (tableCustomTiming[count].modeType == CustomModeType.Gen9_AdvanceCustomMode)
                    {
                        AdvancedCustomMode gen9AdvancedMode = tableCustomTiming[count].gen9AdvancedMode;
                        if (width == gen9AdvancedMode.usHActive && height == gen9AdvancedMode.usVActive)
                        {
                            return true;
                        }
                    }
                    else if (tableCustomTiming[count].modeType == CustomModeType.Gen11_StandardCustomMode)
                    {
                        StandardCustomModeN gen11StandardMode = tableCustomTiming[count].gen11StandardMode;
                        if ((width == gen11StandardMode.usXRes) && (height == gen11StandardMode.usYRes))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and the method falls through to return false.
                LoggingServices.Instance.WriteLine<DisplayInfo>("IsCustomMode. Exception:" + e.Message + e.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Merges the driver's custom modes into displayModeList: a size with no matching mode is
        /// added as a new custom entry, otherwise the existing modes of that size are flagged
        /// IsCustom.
        /// </summary>
        public static void AddCustomModeToModeTable(string deviceName, int displayUID, DriverModeTable driverModes, bool bPortrait, ref List<DisplayMode> displayModeList)
        {
            try
            {
                // Returns quietly, leaving the list untouched, when no custom modes were loaded or
                // no list was passed.
                if (driverModes.customModes.drvCustomModes == null || displayModeList == null)
                {
                    return;
                }

                EscapeCustomMode[] tableCustomTiming = driverModes.customModes.drvCustomModes;
                if (tableCustomTiming == null) return;
                uint count = (uint)driverModes.customModes.numModes;
                int width = 0, height = 0, refreshRate = 0;
                bool interlaced = false;
                // Visits entries from the last down to index 0, like IsCustomMode.
                while (count > 0)
                {
                    count--;
                    // Reset on every entry so one interlaced mode does not mark the following ones
                    // as interlaced.
                    interlaced = false;
                    DisplayMode[] displayMode;
                    if (tableCustomTiming[count].modeType == CustomModeType.Gen9_BasicCustomMode)
                    {
                        BasicCustomMode gen9BasicMode = tableCustomTiming[count].gen9BasicMode;
                        width = gen9BasicMode.usXRes;
                        height = gen9BasicMode.usYRes;
                        refreshRate = gen9BasicMode.ucRRValue;
                        if (gen9BasicMode.bInterlaced == 1)
                        {
                            interlaced = true;
                        }
                    }
                    else if (tableCustomTiming[count].modeType == CustomModeType.Gen9_AdvanceCustomMode)
                    {
                        AdvancedCustomMode gen9AdvancedMode = tableCustomTiming[count].gen9AdvancedMode;
                        width = gen9AdvancedMode.usHActive;
                        height = gen9AdvancedMode.usVActive;
                        refreshRate = gen9AdvancedMode.usVScanRate;
                        if (gen9AdvancedMode.bInterlaced == 1)
                        {
                            interlaced = true;
                        }
                    }
                    else if (tableCustomTiming[count].modeType == CustomModeType.Gen11_StandardCustomMode)
                    {
                        StandardCustomModeN gen11StandardMode = tableCustomTiming[count].gen11StandardMode;
                        width = gen11StandardMode.usXRes;
                        height = gen11StandardMode.usYRes;
                        // Standard custom modes carry no refresh rate here, so 60 Hz is used for
                        // both lookup and the new entry.
                        refreshRate = 60;
                    }

                    // Driver sizes are landscape; in portrait they are swapped to match the list,
                    // e.g. 1920x1080 becomes width 1080, height 1920.
                    if (bPortrait)
                    {
                        int temp = width;
                        width = height;
                        height = temp;
                    }
                    // Looks for modes already in the list with the same size and refresh rate.
                    displayMode = (from x in displayModeList where (x.Width == width && x.Height == height && x.RefreshRate == refreshRate) select x).ToArray();

                    // When the table's first entry is a standard mode, the lookup is widened to
                    // size alone, so any refresh rate at that size counts as present.
                    if (tableCustomTiming[0].modeType == CustomModeType.Gen11_StandardCustomMode)
                    {
                        displayMode = (from x in displayModeList where (x.Width == width && x.Height == height) select x).ToArray();
                    }

                    if (displayMode == null) return;
                    if (!displayMode.Any())
                    {
                        // New custom entries use 32 bits per pixel, position 0,0 and default fixed
                        // output; orientation and scaling are set to identity just after.
                        DisplayMode displayModeItem = new DisplayMode
                        {
                            DeviceName = deviceName,
                            DisplayUID = displayUID,
                            Width = width,
                            Height = height,
                            RefreshRate = refreshRate,
                            BitsPerPixel = 32,
                            xPosition = 0,
                            yPosition = 0,
                            FixedOutput = DisplayFixedOutput.Default,
                            Interlaced = interlaced
                        };
                        if (displayModeItem.Interlaced)
                        {
                            // The stored rate is recalculated for interlaced modes, while the
                            // lookup above used the raw driver value.
                            displayModeItem.RefreshRate = DisplayManager.Instance.CalculateInterlacedRR(refreshRate);
                        }
                        displayModeItem.Scaling = DCScaling.Identity;
                        displayModeItem.Orientation = DCRotation.Identity;
                        // Advertises center, full-screen and aspect-preserving scaling for the new
                        // custom mode.
                        displayModeItem.SupportedScaling = ScalingType.CenterImage | ScalingType.ScaleFullScreen | ScalingType.MaintainAspectRatio;
                        displayModeItem.IsCustom = true;
                        displayModeList.Add(displayModeItem);
                    }
                    else
                    {
                        // Flags every mode of this width and height, whatever its refresh rate;
                        // the list is rebuilt and assigned back to the ref parameter, so the
                        // caller receives a new list instance.
                        var tempList = displayModeList.ToArray();
                        for (int i = 0; i < tempList.Length; i++)
                        {
                            if (tempList[i].Width == width && tempList[i].Height == height)
                            {
                                tempList[i].IsCustom = true;
                            }
                        }
                        displayModeList = tempList.ToList();
                    }
                }
            }
            catch (Exception e)
            {
                // A failure midway leaves the modes handled so far in the list and logs the
                // exception.
                LoggingServices.Instance.WriteLine<DisplayInfo>("AddCustomModeToModeTable. Exception:" + e.Message + e.InnerException, LogLevel.Error, null, LogFilters.None);
            }
        }
    }
}
