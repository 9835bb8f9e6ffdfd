/*
 * Reads and changes the Windows display topology through the native display-configuration calls on
 * NativeMethods (QueryDisplayConfig, SetDisplayConfig, DisplayConfigGetDeviceInfo). Most methods
 * start by fetching path and mode arrays through GetDisplayConfig, then find a path by target id
 * and adapter and read its source and target modes, or ask DisplayConfigGetDeviceInfo for names
 * and output type. ActivateDisplay edits the fetched arrays in place and hands them back to
 * SetDisplayConfig. DCQueryAvailableTargets rebuilds the shared _availablePaths list. Most methods
 * catch exceptions, log them and return a default or failure value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        /// <summary>
        /// Marks the path for displayUID active and, for Clone, shares the primary display's
        /// source, or for Extend, gives it a new source placed to the right of the existing
        /// desktop, then applies and saves the result. With None only the active flag changes and
        /// the path keeps whatever source it already references.
        /// </summary>
        private PellaRel.ZALSAREL.CoreLibrary.Display.Model.DispModeError ActivateDisplay(int displayUID, PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCTopologyId topologyId = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCTopologyId.None)
        {
            // Stays BadParam when the query fails, displayUID has no path (GetPathIndex gives -1),
            // SetDisplayConfig fails or an exception is caught.
            DispModeError result = DispModeError.BadParam;
            try
            {
                // All paths, not only active ones, are needed because the display being activated
                // is normally on an inactive path.
                QueryDisplayFlags queryFlags = QueryDisplayFlags.AllPaths;
                // One-element arrays are passed by ref so the query can replace them with arrays
                // of the real size.
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) == 0)
                {
                    int pathIndex = GetPathIndex(displayUID, pathInfo);
                    if (pathIndex != -1)
                    {
                        // OR keeps the path's other flags and only adds the active bit.
                        pathInfo[pathIndex].flags |= DCPathInfoFlags.DCPathActive;

                        if (topologyId == DCTopologyId.Clone)
                        {
                            int primaryIndex = GetPrimayDisplayPathIndex(pathInfo, modeInfo);
                            // Pointing at the primary's source id and mode entry makes both
                            // targets show the same desktop surface.
                            pathInfo[pathIndex].sourceInfo.id = pathInfo[primaryIndex].sourceInfo.id;
                            pathInfo[pathIndex].sourceInfo.modeInfoIdx = pathInfo[primaryIndex].sourceInfo.modeInfoIdx;
                        }
                        else if (topologyId == DCTopologyId.Extend)
                        {
                            // The new source gets the highest active source id plus one; with
                            // active ids 0 and 1 it gets 2, and with no active path it gets 0.
                            int maxSourceId = -1;
                            foreach (DCPathInfo path in pathInfo)
                            {
                                if (path.flags.HasFlag(DCPathInfoFlags.DCPathActive) && maxSourceId < (int)path.sourceInfo.id)
                                {
                                    maxSourceId = (int)path.sourceInfo.id;
                                }
                            }

                            // A new mode entry is appended at the end of the array and becomes
                            // the new source mode, so the existing entries stay intact.
                            Array.Resize(ref modeInfo, modeInfo.Length + 1);
                            // Index of the appended entry; with 4 existing mode entries the array
                            // grows to 5 and the new index is 4.
                            uint newModeIndex = (uint)modeInfo.Length - 1u;
                            DCSourceMode sourceMode = default(DCSourceMode);
                            // The new source is sized to the target's preferred resolution.
                            DisplayMode preferredMode = GetTargetPreferredMode(pathInfo[pathIndex].targetInfo);
                            sourceMode.height = preferredMode.Height;
                            sourceMode.width = preferredMode.Width;
                            modeInfo[(int)newModeIndex].sourceMode = sourceMode;
                            modeInfo[(int)newModeIndex].infoType = DCModeInfoType.Source;
                            modeInfo[(int)newModeIndex].id = (uint)(maxSourceId + 1);
                            modeInfo[(int)newModeIndex].adapterId = pathInfo[pathIndex].sourceInfo.adapterId;

                            // Finds the source mode with the largest x among paths that reference
                            // one; uint.MaxValue marks a path with no mode entry. With "<=" a
                            // later path wins a tie. The appended entry is not yet referenced by
                            // any path, so it is not counted.
                            int rightmostX = 0;
                            int rightmostWidth = 0;
                            foreach (DCPathInfo path in pathInfo)
                            {
                                uint sourceModeIndex = path.sourceInfo.modeInfoIdx;
                                if (sourceModeIndex != uint.MaxValue && rightmostX <= modeInfo[(int)sourceModeIndex].sourceMode.position.x)
                                {
                                    rightmostX = modeInfo[(int)sourceModeIndex].sourceMode.position.x;
                                    rightmostWidth = modeInfo[(int)sourceModeIndex].sourceMode.width;
                                }
                            }

                            // Places the new source right after the rightmost one, top-aligned; a
                            // rightmost source at x=1920 with width 1920 puts the new one at
                            // x=3840, y=0.
                            modeInfo[(int)newModeIndex].sourceMode.position.x = rightmostX + rightmostWidth;
                            modeInfo[(int)newModeIndex].sourceMode.position.y = 0;
                            // The path now references the new source id and mode entry instead of
                            // its old ones.
                            pathInfo[pathIndex].sourceInfo.id = modeInfo[(int)newModeIndex].id;
                            pathInfo[pathIndex].sourceInfo.modeInfoIdx = newModeIndex;
                        }

                        // Applies the supplied arrays immediately, stores them in the display
                        // database so they persist, and lets the system adjust the configuration
                        // where needed.
                        SdcFlags setFlags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges;
                        // A zero return means the configuration was accepted.
                        if (NativeMethods.SetDisplayConfig((uint)pathInfo.Length, pathInfo, (uint)modeInfo.Length, modeInfo, setFlags) == 0)
                        {
                            result = DispModeError.Successful;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, the method still returns BadParam.
                LoggingServices.Instance.WriteLine<DisplayInfo>("ActivateDisplay: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return result;
        }

        /// <summary>
        /// Returns the target's friendly monitor name, "Built-In Display" when that name is empty
        /// on an internal, embedded DisplayPort or embedded UDI target, and an empty string when
        /// the call fails or throws.
        /// </summary>
        private string GetMonitorName(PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCPathTargetInfo targetInfo)
        {
            string monitorName = string.Empty;
            try
            {
                DCTargetDeviceName deviceName = default(DCTargetDeviceName);
                // The header size must match the struct being filled, since the API checks it
                // against the request type.
                deviceName.header.size = (uint)Marshal.SizeOf(typeof(DCTargetDeviceName));
                deviceName.header.adapterId = targetInfo.adapterId;
                deviceName.header.id = targetInfo.targetID;
                deviceName.header.type = DCDeviceInfoType.GetTargetName;
                if (NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName) == 0)
                {
                    monitorName = deviceName.monitorFriendlyDeviceName;
                    // An empty friendly name is replaced only for these three built-in output
                    // technologies; an external display with no name stays empty.
                    if (string.IsNullOrEmpty(monitorName) &&
                        (targetInfo.outputTechnology == DCVideoOutputTechnology.Internal ||
                         targetInfo.outputTechnology == DCVideoOutputTechnology.DisplayportEmbedded ||
                         targetInfo.outputTechnology == DCVideoOutputTechnology.UdiEmbedded))
                    {
                        monitorName = "Built-In Display";
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("GetMonitorName: DisplayConfigGetDeviceInfo call failed!", LogLevel.Error, null, LogFilters.None);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetMonitorName: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return monitorName;
        }

        /// <summary>
        /// Same target-name request as GetMonitorName, but returns the whole struct. It is returned
        /// whether or not the call succeeds; a failure is only logged.
        /// </summary>
        private PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCTargetDeviceName DCGetTargetDeviceInfo(PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCPathTargetInfo targetInfo)
        {
            DCTargetDeviceName deviceName = default(DCTargetDeviceName);
            try
            {
                deviceName.header.size = (uint)Marshal.SizeOf(typeof(DCTargetDeviceName));
                deviceName.header.adapterId = targetInfo.adapterId;
                deviceName.header.id = targetInfo.targetID;
                deviceName.header.type = DCDeviceInfoType.GetTargetName;
                if (NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName) != 0)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetTargetDeviceInfo: DisplayConfigGetDeviceInfo failed", LogLevel.Error, null, LogFilters.None);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetTargetDeviceInfo: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return deviceName;
        }

        /// <summary>
        /// Returns the target's base output technology, reported as Internal when the path's own
        /// technology is any of the built-in kinds, and Other if an exception is caught.
        /// </summary>
        private PellaRel.ZALSAREL.CoreLibrary.Display.Model.DCVideoOutputTechnology DCGetTargetOutputType(PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCPathTargetInfo targetInfo)
        {
            DCVideoOutputTechnology outputType = DCVideoOutputTechnology.Other;
            try
            {
                DCTargetBaseType baseType = default(DCTargetBaseType);
                baseType.header.size = (uint)Marshal.SizeOf(typeof(DCTargetBaseType));
                baseType.header.adapterId = targetInfo.adapterId;
                baseType.header.id = targetInfo.id;
                baseType.header.type = DCDeviceInfoType.GetTargetBaseType;
                // The return code is not examined; the value read below is whatever the struct
                // holds after the call.
                NativeMethods.DisplayConfigGetDeviceInfo(ref baseType);
                // The path's own technology overrides the base type, so embedded DisplayPort and
                // embedded UDI paths are reported as Internal.
                if (targetInfo.outputTechnology == DCVideoOutputTechnology.Internal ||
                    targetInfo.outputTechnology == DCVideoOutputTechnology.DisplayportEmbedded ||
                    targetInfo.outputTechnology == DCVideoOutputTechnology.UdiEmbedded)
                {
                    baseType.OutputTechnology = DCVideoOutputTechnology.Internal;
                }
                outputType = baseType.OutputTechnology;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetTargetOutputType: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return outputType;
        }

        /// <summary>
        /// Checks active paths whose technology is exactly Internal and reports whether the
        /// preferred mode is portrait, storing that path's target id in targetID. When several
        /// match, the last one wins, and targetID is untouched when none does. There is no try
        /// block here, so exceptions reach the caller.
        /// </summary>
        private bool IsInternalDisplayPortrait(ref int targetID)
        {
            bool isPortrait = false;
            QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
            DCPathInfo[] pathInfo = new DCPathInfo[1];
            DCModeInfo[] modeInfo = new DCModeInfo[1];
            if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) == 0)
            {
                foreach (DCPathInfo path in pathInfo)
                {
                    if (path.targetInfo.outputTechnology == DCVideoOutputTechnology.Internal)
                    {
                        DisplayMode preferredMode = GetTargetPreferredMode(path.targetInfo);
                        // Portrait means taller than wide while unrotated or turned 180, or wider
                        // than tall while turned 90 or 270. For example, 1080x1920 at Identity or
                        // 1920x1080 at Rotate90 both count.
                        if ((preferredMode.Height > preferredMode.Width &&
                             (preferredMode.Orientation == DCRotation.Identity || preferredMode.Orientation == DCRotation.Rotate180)) ||
                            (preferredMode.Height < preferredMode.Width &&
                             (preferredMode.Orientation == DCRotation.Rotate90 || preferredMode.Orientation == DCRotation.Rotate270)))
                        {
                            isPortrait = true;
                            targetID = (int)path.targetInfo.id;
                        }
                    }
                }
            }
            return isPortrait;
        }

        /// <summary>
        /// Builds a DisplayMode from the first active path matching targetID and adapterId. When no
        /// path matches, it returns a default DisplayMode with inPathInfo false.
        /// </summary>
        private PellaRel.ZALSAREL.CoreLibrary.Display.Model.DisplayMode GetTargetCurrentMode(int targetID, out bool inPathInfo, bool bInternalPortrait, PellaRel.ZALSAREL.CoreLibrary.Model.Backend.LUID adapterId)
        {
            DisplayMode currentMode = default(DisplayMode);
            inPathInfo = false;
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) == 0)
                {
                    foreach (DCPathInfo path in pathInfo)
                    {
                        // A target id is only matched together with its adapter, the same pairing
                        // DCQueryAvailableTargets uses as a key.
                        if ((long)path.targetInfo.id == targetID && path.targetInfo.adapterId == adapterId)
                        {
                            inPathInfo = true;
                            // Both modeInfoIdx values index into the mode array returned by the
                            // same query.
                            DCTargetMode targetMode = modeInfo[(int)path.targetInfo.modeInfoIdx].targetMode;
                            DCSourceMode sourceMode = modeInfo[(int)path.sourceInfo.modeInfoIdx].sourceMode;
                            // A zero-sized source mode is replaced by DefaultWidth and
                            // DefaultHeight and logged. These replaced values also go into
                            // PinnedModeInfo below.
                            if (sourceMode.height == 0 || sourceMode.width == 0)
                            {
                                sourceMode.height = DefaultHeight;
                                sourceMode.width = DefaultWidth;
                                LoggingServices.Instance.WriteLine<DisplayInfo>("GetTargetCurrentMode: Invalid Current Mode.", LogLevel.Error, null, LogFilters.None);
                            }

                            currentMode.DeviceName = GetSourceName(path.sourceInfo);
                            currentMode.DisplayUID = targetID;
                            currentMode.Orientation = path.targetInfo.rotation;
                            currentMode.PortraitMode = IsPortrait(currentMode.Orientation);
                            // For a portrait orientation the source sizes are swapped. A 1920x1080
                            // source turned 90 degrees is reported as Width 1080 and Height 1920
                            // when IsPortrait is true for that rotation.
                            if (currentMode.PortraitMode)
                            {
                                currentMode.Width = sourceMode.height;
                                currentMode.Height = sourceMode.width;
                            }
                            else
                            {
                                currentMode.Width = sourceMode.width;
                                currentMode.Height = sourceMode.height;
                            }
                            currentMode.xPosition = sourceMode.position.x;
                            currentMode.yPosition = sourceMode.position.y;
                            // The refresh rate comes from the target's video signal info together
                            // with its output technology.
                            currentMode.RefreshRate = CalculateRefreshRate(targetMode.targetVideoSignalInfo, path.targetInfo.outputTechnology);
                            // Interlaced is only ever set to true here; otherwise it keeps its
                            // default.
                            if (targetMode.targetVideoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced)
                            {
                                currentMode.Interlaced = true;
                            }
                            currentMode.Scaling = DCGetScaling(targetID);
                            currentMode.DisplayUID = targetID;
                            // Keeps the raw target mode and the possibly defaulted source mode.
                            currentMode.PinnedModeInfo.targetMode = targetMode;
                            currentMode.PinnedModeInfo.sourceMode = sourceMode;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetTargetCurrentMode: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return currentMode;
        }

        /// <summary>
        /// Returns the source's GDI device name, or an empty string if an exception is caught. The
        /// call's return code is not examined before the name is read.
        /// </summary>
        private string GetSourceName(PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCPathSourceInfo sourceInfo)
        {
            string sourceName = string.Empty;
            try
            {
                DCSourceDeviceName deviceName = default(DCSourceDeviceName);
                deviceName.header.size = (uint)Marshal.SizeOf(typeof(DCSourceDeviceName));
                deviceName.header.adapterId = sourceInfo.adapterId;
                deviceName.header.id = sourceInfo.id;
                deviceName.header.type = DCDeviceInfoType.GetSourceName;
                NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);
                sourceName = deviceName.viewGdiDeviceName;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetSourceName: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return sourceName;
        }

        /// <summary>
        /// Queries the current display database and also returns its topology id. Without the
        /// DatabaseCurrent bit in queryFlags it returns GenericFailure and leaves the arrays and
        /// topologyId unchanged.
        /// </summary>
        private PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.WinError GetDisplayConfig(PellaRel.ZALSAREL.CoreLibrary.Driver.Native.QueryDisplayFlags queryFlags, ref PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCPathInfo[] pathInfo, ref PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCModeInfo[] modeInfo, ref PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCTopologyId topologyId)
        {
            NativeMethods.WinError result = NativeMethods.WinError.GenericFailure;
            try
            {
                // QueryDisplayConfig reports a topology id only for database-current queries, so
                // other flag combinations are not attempted here.
                if ((queryFlags & QueryDisplayFlags.DatabaseCurrent) == QueryDisplayFlags.DatabaseCurrent)
                {
                    uint pathCount = 0u;
                    uint modeCount = 0u;
                    // The buffer sizes are read first so the arrays below can be allocated to
                    // exactly the counts the system reports.
                    result = NativeMethods.GetDisplayConfigBufferSizes(queryFlags, out pathCount, out modeCount);
                    if (result == 0)
                    {
                        pathInfo = new DCPathInfo[(int)pathCount];
                        modeInfo = new DCModeInfo[(int)modeCount];
                        // The counts are passed by ref, so the query can lower them to the number
                        // of entries it actually wrote.
                        result = NativeMethods.QueryDisplayConfig(queryFlags, ref pathCount, pathInfo, ref modeCount, modeInfo, out topologyId);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetDisplayConfig (topology): Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds _availablePaths. It first adds every active path, then the first path of each
        /// other target-and-adapter pair whose target is available. Returns the query's result, or
        /// GenericFailure if the query itself throws.
        /// </summary>
        private PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.WinError DCQueryAvailableTargets()
        {
            NativeMethods.WinError result = NativeMethods.WinError.GenericFailure;
            try
            {
                // The list is emptied first, so a failed query leaves it empty.
                _availablePaths.Clear();
                QueryDisplayFlags queryFlags = QueryDisplayFlags.AllPaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                result = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
                if (result == 0)
                {
                    Dictionary<Tuple<LUID, uint>, DCPathInfo> knownTargets = new Dictionary<Tuple<LUID, uint>, DCPathInfo>();
                    // This query is deferred, so it runs again each time it is enumerated,
                    // including the Count call below.
                    IEnumerable<DCPathInfo> activePaths = pathInfo.Where(paths => paths.flags.HasFlag(DCPathInfoFlags.DCPathActive));
                    foreach (DCPathInfo path in activePaths)
                    {
                        Tuple<LUID, uint> key = new Tuple<LUID, uint>(path.targetInfo.adapterId, path.targetInfo.id);
                        // Dictionary.Add throws on a repeated key, so a second active path with
                        // the same target and adapter sends the method to the catch block with the
                        // list partly filled.
                        knownTargets.Add(key, path);
                        _availablePaths.Add(path);
                    }

                    // Groups all paths by target id and adapter and keeps a group only when its
                    // first path reports the target as available.
                    IEnumerable<DCPathInfo> availablePaths = pathInfo
                        .GroupBy(x => new { x.targetInfo.id, x.targetInfo.adapterId })
                        .Select(g => g.First())
                        .Where(paths => paths.targetInfo.targetAvailable);
                    foreach (DCPathInfo path in availablePaths)
                    {
                        Tuple<LUID, uint> key = new Tuple<LUID, uint>(path.targetInfo.adapterId, path.targetInfo.id);
                        if (!knownTargets.ContainsKey(key))
                        {
                            knownTargets.Add(key, path);
                            _availablePaths.Add(path);
                        }
                    }

                    int availableCount = availablePaths.Count();
                    int activeCount = activePaths.Count();
                    // When fewer available targets than active paths are found, the list is
                    // replaced by the available ones alone. For example, 3 active paths and 2
                    // available groups leave 2 entries.
                    if (availableCount < activeCount)
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("DCQueryAvailableTargets: Available Path Count: " + availablePaths.Count().ToString(), LogLevel.Error, null, LogFilters.None);
                        LoggingServices.Instance.WriteLine<DisplayInfo>("DCQueryAvailableTargets: Active Path Count: " + activePaths.Count().ToString(), LogLevel.Error, null, LogFilters.None);
                        _availablePaths.Clear();
                        foreach (DCPathInfo path in availablePaths)
                        {
                            _availablePaths.Add(path);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCQueryAvailableTargets: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return result;
        }

        /// <summary>
        /// Returns true when the display database query succeeds, leaving its topology id in
        /// topologyId. The path and mode arrays are discarded.
        /// </summary>
        private bool DCQueryCurrentDatabase(ref PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCTopologyId topologyId)
        {
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.DatabaseCurrent | QueryDisplayFlags.VirtualModeAware;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                // DatabaseCurrent is set, so this overload really runs the query instead of
                // returning GenericFailure.
                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo, ref topologyId) == 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCQueryCurrentDatabase: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Looks up driver timing for a mode on the display's adapter, but only when that adapter
        /// has valid driver modes and is flagged intelAdapter.
        /// </summary>
        private System.Nullable<PellaRel.ZALSAREL.CoreLibrary.Driver.Native.DCVideoSignalInfo> GetTimingData(int displayID, int width, int height, int refreshRate, bool bInterlaced)
        {
            DisplayAdapter adapter = GetDisplayAdapter(displayID);
            if (adapter.driverModes.validModes && adapter.intelAdapter)
            {
                foreach (DriverModeInfo mode in adapter.driverModes.ModeTable)
                {
                    // The first mode matching width, height, refresh rate and interlacing decides
                    // the result. If it carries no timing info, null is returned without checking
                    // later entries.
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
            // Reached when the adapter is not searched or no mode matches.
            return null;
        }
    }
}
