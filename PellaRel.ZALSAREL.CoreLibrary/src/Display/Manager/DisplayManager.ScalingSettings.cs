/*
 * Reads and changes display scaling through the Windows display-configuration path and the driver
 * escape interface. DCSetScaling is the entry point: if custom scaling is enabled it turns it off
 * first. It then sends Custom to DCSetCustomScaling, and every other value to DCSetDisplayScaling,
 * which edits one active path's scaling and modes before one SetDisplayConfig call.
 * SetMARForPixelScaling applies aspect-ratio-centered scaling to the paths of adapters whose
 * intelAdapter flag is set. The helpers check clone-group rotation, supported scaling flags and
 * driver mode tables. Most methods log exceptions and return Failed or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        /// <summary>
        /// Returns true only when displayID is in the clone-group map, is not the first entry using
        /// its source id, and its axis differs from that first entry. For example, a parent at
        /// Identity and a clone at Rotate270 gives true, while a parent at Rotate90 and a clone at
        /// Rotate270 gives false. Exceptions are logged and give false.
        /// </summary>
        private bool IsRotatedChildClone(int displayID)
        {
            bool retVal = false;
            try
            {
                // Maps display id to source id; the parent is picked by the order in which this
                // dictionary enumerates.
                Dictionary<uint, ushort> dict = QueryCloneGroup();
                if (!dict.ContainsKey((uint)displayID))
                    return retVal;
                ushort? targetSrcId = dict[(uint)displayID];
                // Both indexes are positions in enumeration order, so parent and display can be
                // compared as earlier or later.
                int displayIndex = -1;
                int parentIndex = -1;
                int i = 0;
                foreach (KeyValuePair<uint, ushort> entry in dict)
                {
                    if (entry.Key == displayID)
                    {
                        displayIndex = i;
                    }
                    // First display where targetSrcId is found is parent of Clone group.
                    if (entry.Value == targetSrcId && entry.Key != displayID && parentIndex == -1)
                    {
                        parentIndex = i;
                    }
                    i++;
                }
                // If no other display shares the source, or the display comes before every other
                // member, it is itself the parent and not a rotated child.
                if (parentIndex == -1 || parentIndex > displayIndex)
                    return false;
                // Despite the variable name, this is the key of the parent entry found above.
                var childDisplayId = dict.ElementAt(parentIndex).Key;
                DCRotation parentRotation = GetDisplayAdapter((int)childDisplayId).CurrentMode.Orientation;
                DCRotation cloneRotation = GetDisplayAdapter(displayID).CurrentMode.Orientation;
                // Identity and Rotate180 count as one axis and Rotate90 and Rotate270 as the
                // other; only a change of axis returns true.
                if ((parentRotation == DCRotation.Identity || parentRotation == DCRotation.Rotate180) && (cloneRotation == DCRotation.Rotate90 || cloneRotation == DCRotation.Rotate270))
                    retVal = true;
                else if ((parentRotation == DCRotation.Rotate90 || parentRotation == DCRotation.Rotate270) && (cloneRotation == DCRotation.Identity || cloneRotation == DCRotation.Rotate180))
                    retVal = true;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("IsRotatedChildClone: Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Error);
            }
            return retVal;
        }
        /// <summary>
        /// Only Clockwise90 and Clockwise270 count as portrait; every other orientation value
        /// returns false.
        /// </summary>
        private bool IsPortrait(DMOrientation orientation)
        {
            if (orientation == DMOrientation.Clockwise90 || orientation == DMOrientation.Clockwise270)
                return true;
            return false;
        }
        /// <summary>
        /// Maps each DCScaling to the ScalingType bit that must be set in the supported mask. For
        /// example, a mask of CenterImage|ScaleFullScreen makes Centered and Stretched true and
        /// Identity false. Values not listed return false.
        /// </summary>
        private bool IsScalingSupported(ScalingType supportedScaling, DCScaling scaling)
        {
            bool retVal = false;
            try
            {
                switch (scaling)
                {
                    case DCScaling.Aspectratiocenteredmax: retVal = supportedScaling.HasFlag(ScalingType.MaintainAspectRatio); break;
                    case DCScaling.Centered: retVal = supportedScaling.HasFlag(ScalingType.CenterImage); break;
                    case DCScaling.Identity: retVal = supportedScaling.HasFlag(ScalingType.MaintainDisplayScaling); break;
                    case DCScaling.Stretched: retVal = supportedScaling.HasFlag(ScalingType.ScaleFullScreen); break;
                    case DCScaling.Custom: retVal = supportedScaling.HasFlag(ScalingType.CustomizeAspectRatio); break;
                    default: retVal = false; break;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("IsScalingSupported. Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Error);
            }
            return retVal;
        }
        /// <summary>
        /// Builds a new table for the adapter's display UID and fills it through the escape call.
        /// The table is marked valid only on Success with a non-null ModeTable, and custom modes
        /// are then attached. Returns the escape status; after an exception, the status last
        /// assigned is returned.
        /// </summary>
        private PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus QueryDriverModeTable(DisplayAdapter adapter, ref DriverModeTable driverModes, List<PinnedDisplay> pinnedDisplays)
        {
            PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus retVal = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus.Success;
            try
            {
                // Replaces whatever the caller passed by ref, so validModes starts false on every
                // call.
                driverModes = new DriverModeTable() { displayID = adapter.displayUID, validModes = false };
                // Execute EscapeCall
                retVal = new EscapeCall().GetEscapeInterface(adapter.adapterID).QueryModeTable(ref driverModes, pinnedDisplays);
                if (retVal == PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus.Success && driverModes.ModeTable != null)
                {
                    driverModes.validModes = true;
                }
                // Custom modes are queried whatever status the mode-table query returned.
                driverModes.customModes = new GCPCustomMode();
                CustomMode.DisplayCustomMode.QueryCustomMode(adapter, ref driverModes.customModes);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("QueryDriverModeTable. Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Error);
            }
            return retVal;
        }
        /// <summary>
        /// Reads the active paths, sets the requested scaling on the path for displayID and picks
        /// the target size the desktop image maps to. It then applies the whole configuration.
        /// Returns Failed without calling SetDisplayConfig when the path or its preferred mode is
        /// not found.
        /// </summary>
        public DispModeError DCSetDisplayScaling(int displayID, DCScaling scaling, bool bNoOptimization)
        {
            DispModeError error = DispModeError.Failed;
            try
            {
                QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
                // Passed by ref to GetDisplayConfig; pathCount below is read from the array as it
                // is after that call.
                DCPathInfo[] pathInfos = new DCPathInfo[1];
                DCModeInfo[] modeInfos = new DCModeInfo[1];
                PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.WinError retVal = GetDisplayConfig(flags, ref pathInfos, ref modeInfos);
                if (retVal == NativeMethods.WinError.Success)
                {
                    // Base flags for every case; NoOptimization or AllowChanges are added below
                    // depending on the branch taken.
                    SdcFlags sdcFlags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.VirtualModeAware;
                    uint pathCount = (uint)pathInfos.Length;
                    DisplayMode? pinnedMode = null;
                    int pathIndex = GetPathIndex(displayID, pathInfos);
                    if (pathIndex != -1)
                    {
                        pathInfos[pathIndex].targetInfo.scaling = scaling;
                        // Get the PATH data to set it as preferred.
                        pinnedMode = GetTargetPreferredMode(pathInfos[pathIndex].targetInfo);
                    }
                    // Both conditions must hold; otherwise error stays Failed and nothing is
                    // applied.
                    if (pinnedMode != null && pathIndex != -1)
                    {
                        int modeWidth = pinnedMode.Value.Width;
                        int modeHeight = pinnedMode.Value.Height;
                        // Indexes into modeInfos for this path's desktop (source) mode and monitor
                        // timing (target) mode.
                        uint srcMode = pathInfos[pathIndex].sourceInfo.sourceModeIdx;
                        uint tgtMode = pathInfos[pathIndex].targetInfo.targetModeIdx;

                        // With Identity, the target size equals the desktop size, so the image is
                        // mapped one to one.
                        if (scaling == DCScaling.Identity)
                        {
                            // If scaling is identity, we need to make sure the resolution of the desktop and the monitor selected in Task manager are the same.                            
                            modeWidth = modeInfos[(int)srcMode].sourceMode.width;
                            modeHeight = modeInfos[(int)srcMode].sourceMode.height;
                            sdcFlags = sdcFlags | SdcFlags.NoOptimization;
                        }
                        else
                        {
                            // If scaling is NOT identity, we need to ensure good refresh and scan line order are set for the targetMode,
                            // to make sure the mode is propagated to kernel mode GDI state, otherwise, DxgkVidPnSourceModeSetInterface is never called again.
                            int pinnedWidth = (int)modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo.activeSize.cx;
                            int pinnedHeight = (int)modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo.activeSize.cy;
                            // Changing SM Timings on DVI sometimes puts us in a state where line refresh breaks.
                            if ((modeWidth != pinnedWidth && modeHeight != pinnedHeight) || (pinnedWidth == modeInfos[(int)srcMode].sourceMode.width && pinnedHeight == modeInfos[(int)srcMode].sourceMode.height))
                            {
                                modeWidth = pinnedMode.Value.Width;
                                modeHeight = pinnedMode.Value.Height;
                                // Instead of using the exact refresh frequency, get the closest one with the same it might been to the pinned mode.
                                int frequency = CalculateRefreshRate(modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo, pathInfos[pathIndex].targetInfo.outputTechnology);
                                // Interlacing is taken from the path's scan-line ordering, not
                                // from the preferred mode.
                                DCVideoSignalInfo? timingData = GetTimingData((int)pathInfos[pathIndex].targetInfo.id, modeWidth, modeHeight, frequency, pathInfos[pathIndex].targetInfo.scanLineOrdering == DCScanLineOrdering.Interlaced);
                                if (timingData != null)
                                {
                                    // Saved before the whole video signal is overwritten on the
                                    // next line, so it can be restored afterwards.
                                    DCScanLineOrdering targetScanLineOrdering = modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo.ScanLineOrdering;
                                    modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo = timingData.Value;
                                    // Ignore the scan line ordering coming from the timingData, because it is 0, even when mode is interlaced
                                    // Instead, keep the specified scanlineorder.
                                    modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo.ScanLineOrdering = targetScanLineOrdering;
                                    sdcFlags = sdcFlags | SdcFlags.NoOptimization;
                                }
                                else
                                {
                                    // Getting SM Timings failed.  Allow windows to correct mode
                                    sdcFlags = sdcFlags | SdcFlags.AllowChanges;
                                }
                            }
                        }
                        // Runs in both branches with the desktop size and the chosen target size,
                        // so the desktop image placement matches the new scaling.
                        PrepareDesktopImageInfo(pathInfos[pathIndex], ref modeInfos, modeInfos[(int)srcMode].sourceMode.width, modeInfos[(int)srcMode].sourceMode.height, modeWidth, modeHeight, scaling);

                        //if requested, disable mode validation
                        if (bNoOptimization)
                        {
                            sdcFlags = sdcFlags | SdcFlags.NoOptimization;
                        }
                        // Every path and mode is passed back, not only the one edited, because the
                        // supplied configuration replaces the whole configuration.
                        if (NativeMethods.SetDisplayConfig((uint)pathCount, pathInfos, (uint)modeInfos.Length, modeInfos, sdcFlags) == NativeMethods.WinError.Success)
                        {
                            error = DispModeError.Successful;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetDisplayScaling. Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Error);
            }
            return error;
        }
        /// <summary>
        /// Looks up custom scaling by the display id as an invariant-culture string. If it is
        /// enabled, it is disabled first and NoOptimization is forced for the later call. Custom
        /// goes to DCSetCustomScaling, which does not take doNotOptimize; any exception gives
        /// Failed.
        /// </summary>
        public DispModeError DCSetScaling(int displayID, DCScaling scaling, bool bNoOptimization = false)
        {
            DispModeError error;
            try
            {
                // Read before the branch below, so the disable step runs for every requested
                // scaling, including Custom.
                CustomScaling scalingParams = GetCustomScaling(displayID.ToString(CultureInfo.InvariantCulture));
                // some drivers used to fail when called to set a new scaling mode
                // with custom scaling registers enabled.. 
                // so always disable custom scaling before resetting the scaling mode.
                bool doNotOptimize = bNoOptimization;
                if (scalingParams.bEnabled)
                {
                    // disable custom scaling .. 
                    DCDisableCustomScaling(displayID);
                    //when custom scaling was enabled, always select no optimization for subsequent SDC call.
                    doNotOptimize = true;
                }
                if (scaling == DCScaling.Custom)
                {
                    //call SDC to enable driver scaling and emulated mode table with custom mode.
                    error = DCSetCustomScaling(displayID);
                }
                else
                {
                    error = DCSetDisplayScaling(displayID, scaling, doNotOptimize);
                }
            }
            catch (Exception ex)
            {
                error = DispModeError.Failed;
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetScaling: Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Error);
            }
            return error;
        }
        /// <summary>
        /// For each adapter with intelAdapter set and an active path, sets Aspectratiocenteredmax
        /// on that path and prepares its desktop image. All changes go into one SetDisplayConfig
        /// call, which runs even if no adapter matched. A failed apply or an exception is only
        /// logged.
        /// </summary>
        public void SetMARForPixelScaling()
        {
            try
            {
                DCPathInfo[] pathInfos = new DCPathInfo[1];
                DCModeInfo[] modeInfos = new DCModeInfo[1];
                QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
                NativeMethods.WinError retVal = GetDisplayConfig(flags, ref pathInfos, ref modeInfos);
                if (retVal == NativeMethods.WinError.Success)
                {
                    foreach (DisplayAdapter item in DisplayAdaptersList)
                    {
                        if (item.intelAdapter)
                        {
                            DCScaling scaling = DCScaling.Aspectratiocenteredmax;
                            int id = item.displayUID;
                            int pathIdx;
                            pathIdx = GetPathIndex(id, pathInfos);
                            if (pathIdx != -1)
                            {
                                // Read before the path's scaling is overwritten below; it decides
                                // whether the target timing is replaced.
                                DCScaling oldScaling = DCGetScaling(id);
                                uint srcMode = pathInfos[pathIdx].sourceInfo.sourceModeIdx;
                                uint tgtMode = pathInfos[pathIdx].targetInfo.targetModeIdx;
                                int modeWidth = modeInfos[(int)srcMode].sourceMode.width;
                                int modeHeight = modeInfos[(int)srcMode].sourceMode.height;
                                DisplayMode mode = GetTargetPreferredMode(pathInfos[pathIdx].targetInfo);
                                // The current refresh rate is cast to int before the timing
                                // lookup.
                                int refreshRate = (int)modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo.vSyncFreq.GetHz();
                                DCVideoSignalInfo? timingData = GetTimingData(id, mode.Width, mode.Height, refreshRate, mode.Interlaced);
                                if (timingData != null)
                                {
                                    // The timing is only replaced when the path was at Identity,
                                    // keeping its scan-line ordering; the target size changes to
                                    // the preferred mode either way.
                                    if (oldScaling == DCScaling.Identity)
                                    {
                                        DCScanLineOrdering order = modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo.ScanLineOrdering;
                                        modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo = timingData.Value;
                                        modeInfos[(int)tgtMode].targetMode.targetVideoSignalInfo.ScanLineOrdering = order;
                                    }
                                    modeWidth = mode.Width;
                                    modeHeight = mode.Height;
                                }
                                // If no timing was found, the target size stays the desktop size.
                                PrepareDesktopImageInfo(pathInfos[pathIdx], ref modeInfos, modeInfos[(int)srcMode].sourceMode.width, modeInfos[(int)srcMode].sourceMode.height, modeWidth, modeHeight, scaling);
                                pathInfos[pathIdx].targetInfo.scaling = scaling;
                            }
                        }
                    }
                    // Always includes NoOptimization, unlike DCSetDisplayScaling, where it depends
                    // on the branch taken.
                    const SdcFlags sdcFlags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.NoOptimization | SdcFlags.SaveToDatabase | SdcFlags.VirtualModeAware;
                    if (NativeMethods.SetDisplayConfig((uint)pathInfos.Count(), pathInfos, (uint)modeInfos.Count(), modeInfos, sdcFlags) != NativeMethods.WinError.Success)
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("SetMARForPixelScaling(). couln't apply SDC", LogLevel.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("SetMARForPixelScaling(). Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Error);
            }
        }
        /// <summary>
        /// Tries every adapter even after a failure; returns Failed if any attempt failed, and
        /// Successful for an empty list.
        /// </summary>
        public DispModeError DisableCustomForAllDisplays()
        {
            DispModeError error = DispModeError.Successful;
            foreach (DisplayAdapter adapter in DisplayAdaptersList)
            {
                if (DCDisableCustomScaling(adapter.displayUID) != DispModeError.Successful)
                {
                    error = DispModeError.Failed;
                }
            }
            return error;
        }
        /// <summary>
        /// Reads the display's current custom scaling and sends it with the given operation. A zero
        /// X or Y replaces both with 100; for example, X=0 and Y=90 becomes 100 and 100. Returns
        /// Failed if no escape interface is returned or the status is not Success.
        /// </summary>
        private DispModeError SetCustomScalingOps(int displayID, ScalingOps scalingOps)
        {
            DispModeError error = DispModeError.Failed;
            PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus retVal = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus.CommandFailed;
            IEscapeInterface instance = new EscapeCall().GetEscapeInterface(displayID);
            if (instance != null)
            {
                CustomScaling scalingParams = instance.GetCustomScaling(displayID);
                if (scalingParams.customScalingX == 0 || scalingParams.customScalingY == 0)
                {
                    scalingParams.customScalingX = 100;
                    scalingParams.customScalingY = 100;
                }
                retVal = instance.SetCustomScaling(scalingParams, scalingOps);
            }
            if (retVal == PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus.Success)
            {
                error = DispModeError.Successful;
            }
            return error;
        }
        /// <summary>
        /// First applies 100 by 100 custom scaling and ignores that result, then sends Disable;
        /// only the Disable result is returned.
        /// </summary>
        private DispModeError DCDisableCustomScaling(int displayID)
        {
            IEscapeInterface instance = new EscapeCall().GetEscapeInterface(displayID);
            if (instance != null)
            {
                // This new value is replaced at once by the driver's current settings.
                CustomScaling emulatedMode = new CustomScaling();
                emulatedMode = instance.GetCustomScaling(displayID);
                emulatedMode.customScalingX = 100;
                emulatedMode.customScalingY = 100;
                instance.SetCustomScaling(emulatedMode, ScalingOps.Apply);
            }
            return SetCustomScalingOps(displayID, ScalingOps.Disable);
        }
        /// <summary>
        /// Enables custom scaling through the escape interface, ignoring that result, then reads
        /// active paths without VirtualModeAware. It sets every path to its identified scaling and
        /// the target path to Custom, then applies them. It returns Successful only if both
        /// SetDisplayConfig and the following 100 by 100 custom scaling call succeed.
        /// </summary>
        private DispModeError DCSetCustomScaling(int displayID)
        {
            DispModeError error = DispModeError.Failed;
            try
            {
                SetCustomScalingOps(displayID, ScalingOps.Enable);
                QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfos = new DCPathInfo[1];
                DCModeInfo[] modeInfos = new DCModeInfo[1];
                PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.WinError retVal = GetDisplayConfig(flags, ref pathInfos, ref modeInfos);
                if (retVal == NativeMethods.WinError.Success)
                {
                    // GetPathIndex can return -1; compared with the uint loop index it matches no
                    // path, so every path keeps its identified scaling and the call still runs.
                    int foundPathIdx = GetPathIndex(displayID, pathInfos);
                    uint pathCount = (uint)pathInfos.Count();
                    for (uint i = 0; i < pathCount; i++)
                    {
                        // Attempting to SDC to custom with an identity/stretch image will cause a failure
                        pathInfos[i].targetInfo.scaling = DCIdentifyQDCScaling((int)pathInfos[i].targetInfo.id);
                        if (i == foundPathIdx)
                        {
                            pathInfos[foundPathIdx].targetInfo.scaling = DCScaling.Custom;
                        }
                    }
                    SdcFlags sdcFlags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.NoOptimization |
                        SdcFlags.SaveToDatabase;
                    if (NativeMethods.SetDisplayConfig(pathCount, pathInfos, (uint)modeInfos.Count(), modeInfos, sdcFlags) == NativeMethods.WinError.Success)
                    {
                        // Sets the custom scaling to 100 by 100 only after the new configuration
                        // has been applied.
                        if (Instance.SetCustomScaling(displayID.ToString(CultureInfo.InvariantCulture), 100, 100) == NativeMethods.NTStatus.Success)
                        {
                            error = DispModeError.Successful;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetCustomScaling. Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Error);
            }
            return error;
        }
    }
}
