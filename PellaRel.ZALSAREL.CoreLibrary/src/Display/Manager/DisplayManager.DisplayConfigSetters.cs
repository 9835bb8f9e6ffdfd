/*
 * Changes the live display layout through the SetDisplayConfig API: refresh rate, rotation,
 * extending, cloning and the primary display. Each setter reads the active paths and modes with
 * GetDisplayConfig, finds the target path with GetPathIndex, edits the path and mode arrays in
 * place, and submits them with NativeMethods.SetDisplayConfig. DCSetRRParams chooses timings and
 * widens the caller's apply flags through a ref parameter. The two rotation converters shift
 * rotations by a quarter turn for an internal panel reported as portrait.
 * GetPrimayDisplayPathIndex and QueryCloneGroup read the current layout for the clone logic.
 * Exceptions are logged, not rethrown, and the setters report failure through their DispModeError
 * result.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    /// <summary>
    /// Manages display device configurations and operations.
    /// This class provides methods for configuring display settings, such as refresh rate,
    /// orientation, extending or cloning displays, and other display-related operations.
    /// It uses the DisplayConfig API (User32.dll) to interact with display devices.
    /// </summary>
    
    public partial class DisplayManager : IDisplayManager
    {
        /// <summary>
        /// Changes the refresh rate of a display.
        /// </summary>
        /// <param name="displayID">The ID of the display.</param>
        /// <param name="refreshRate">The new refresh rate.</param>
        /// <param name="bInterlaced">Indicates whether the display mode is interlaced or progressive.</param>
        /// <returns>An error code indicating the result of the operation.</returns>
        private DispModeError DCSetRefreshRate(int displayID, int refreshRate, bool bInterlaced)
        {
            // retVal changes only after a successful SetDisplayConfig call. A failed query, an
            // unknown display id or an exception all return Failed, and only the exception is
            // logged.
            DispModeError retVal = DispModeError.Failed;

            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                // The one-element arrays are passed by ref to GetDisplayConfig, which fills them
                // with the active configuration. From then on their lengths serve as the path and
                // mode counts.
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];

                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) == NativeResult.Succeed)
                {
                    // GetPathIndex returns -1 when no active path targets displayID. Nothing is
                    // applied in that case and Failed is returned.
                    int pathIndex = GetPathIndex(displayID, pathInfo);

                    if (pathIndex != -1)
                    {
                        uint numOfPaths = (uint)pathInfo.Length;
                        // hints is passed by ref to DCSetRRParams, which ORs in NoOptimization or
                        // AllowChanges depending on which timing it found. In the collage loop
                        // these flags build up across calls, so one path that needs AllowChanges
                        // sets it for the whole submission.
                        SdcFlags hints = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;
                        // With collage mode enabled on Gen9, every active path is retimed using
                        // its own target id, not only the requested display. In every other case
                        // only the path found above is changed.
                        if (GetDisplayAdapter(displayID).collageMode.Enabled && PlatformCapability.GenCore == CoreFamily.Gen9)
                        {
                            for (int index = 0; index < numOfPaths; ++index)
                            {
                                DCSetRRParams(ref pathInfo, ref modeInfo, ref hints, index, (int)pathInfo[index].targetInfo.id, refreshRate, bInterlaced);
                            }
                        }
                        else
                        {
                            DCSetRRParams(ref pathInfo, ref modeInfo, ref hints, pathIndex, displayID, refreshRate, bInterlaced);
                        }

                        // Scaling on every path is replaced with DCGetScaling's value before
                        // submission, so the config sent back carries those values instead of the
                        // queried ones.
                        for (int index = 0; index < numOfPaths; ++index)
                        {
                            pathInfo[index].targetInfo.scaling = DCGetScaling((int)pathInfo[index].targetInfo.id);
                        }

                        // The mode count is the queried array length. DCSetRRParams edits entries
                        // in place and never appends any.
                        if (NativeMethods.SetDisplayConfig(numOfPaths, pathInfo, (uint)modeInfo.Length, modeInfo, hints) == NativeResult.Succeed)
                        {
                            retVal = DispModeError.Successful;
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetRefreshRate: Unable to find Refrsh Rate Timings.", LogLevel.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetRefreshRate: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return retVal;
        }

        /// <summary>
        /// Changes the refresh rate of a display.
        /// </summary>
        /// <param name="pathInfo">The path information of the display.</param>
        /// <param name="modeInfo">The mode information of the display.</param>
        /// <param name="sdcFlags">Flags for the display configuration.</param>
        /// <param name="pathIndex">The index of the display path.</param>
        /// <param name="displayID">The ID of the display.</param>
        /// <param name="refreshRate">The new refresh rate.</param>
        /// <param name="bInterlaced">Indicates whether the display mode is interlaced or progressive.</param>
        private void DCSetRRParams(ref DCPathInfo[] pathInfo, ref DCModeInfo[] modeInfo, ref SdcFlags sdcFlags, int pathIndex, int displayID, int refreshRate, bool bInterlaced)
        {
            try
            {
                // Each path holds two indexes into modeInfo: one for its target mode (the signal
                // timing) and one for its source mode (the desktop surface). The resolution for
                // the first timing lookup comes from the target's active size.
                int modeInfoIdx = (int)pathInfo[pathIndex].targetInfo.modeInfoIdx;
                int sourceinfoIdx = (int)pathInfo[pathIndex].sourceInfo.modeInfoIdx;
                int width = (int)modeInfo[modeInfoIdx].targetMode.targetVideoSignalInfo.activeSize.cx;
                int height = (int)modeInfo[modeInfoIdx].targetMode.targetVideoSignalInfo.activeSize.cy;

                DCScanLineOrdering scanLineOrdering = DCScanLineOrdering.Progressive;
                if (bInterlaced == true)
                    scanLineOrdering = DCScanLineOrdering.Interlaced;

                // A null result sends the code to the fallback below, which retries using the
                // source resolution.
                DCVideoSignalInfo? videoSignalInfo = GetTimingData(displayID, width, height, refreshRate, bInterlaced);

                if (videoSignalInfo.HasValue)
                {
                    DCVideoSignalInfo dcVideoSignalInfo = videoSignalInfo.Value;
                    // On a match, the path's scan-line order and refresh rate are taken from the
                    // timing's vSyncFreq, so the path agrees with the target mode written next.
                    pathInfo[pathIndex].targetInfo.scanLineOrdering = scanLineOrdering;
                    pathInfo[pathIndex].targetInfo.refreshRate.numerator = dcVideoSignalInfo.vSyncFreq.numerator;
                    pathInfo[pathIndex].targetInfo.refreshRate.denominator = dcVideoSignalInfo.vSyncFreq.denominator;
                    modeInfo[modeInfoIdx].targetMode.targetVideoSignalInfo = dcVideoSignalInfo;
                    // This must follow the structure copy on the line above, because assigning
                    // dcVideoSignalInfo replaces the whole signal info, including its scan-line
                    // order.
                    modeInfo[modeInfoIdx].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
                    sdcFlags = sdcFlags | SdcFlags.NoOptimization;
                }
                else
                {
                    // Not able to find timings for the resolution get any supported timings.
                    width = (int)modeInfo[sourceinfoIdx].sourceMode.width;
                    // For example, if no timing exists for the target's 3840x2160 at the requested
                    // rate, the source surface size, such as 1920x1080, is tried instead. Only the
                    // target mode's signal info is replaced here, and the path's refreshRate field
                    // keeps its queried value.
                    height = (int)modeInfo[sourceinfoIdx].sourceMode.height;
                    videoSignalInfo = GetTimingData(displayID, width, height, refreshRate, bInterlaced);
                    if (videoSignalInfo.HasValue)
                    {
                        modeInfo[modeInfoIdx].targetMode.targetVideoSignalInfo = videoSignalInfo.Value;
                        modeInfo[modeInfoIdx].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
                        sdcFlags = sdcFlags | SdcFlags.NoOptimization;
                    }
                    else
                    {
                        // No support timings available
                        pathInfo[pathIndex].targetInfo.modeInfoIdx = uint.MaxValue;
                        pathInfo[pathIndex].targetInfo.refreshRate.SetHz((uint)refreshRate);
                        sdcFlags = sdcFlags | SdcFlags.AllowChanges;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, such as a mode index outside modeInfo, is only logged. Edits made
                // before it stay in the arrays, and DCSetRefreshRate still submits them.
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetRRParams: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
        }

        /// <summary>
        /// Converts a display orientation from internal portrait to standard portrait.
        /// </summary>
        /// <param name="rotation">The display orientation in internal portrait.</param>
        /// <returns>The display orientation in standard portrait.</returns>
        private DCRotation ConvertFromInternalPortraitOrientation(DCRotation rotation)
        {
            // Advances the rotation by one quarter turn: Identity becomes Rotate90, Rotate90
            // becomes Rotate180, and Rotate270 wraps round to Identity. Values other than these
            // four are returned unchanged.
            if (rotation == DCRotation.Identity)
                return DCRotation.Rotate90;
            else if (rotation == DCRotation.Rotate90)
                return DCRotation.Rotate180;
            else if (rotation == DCRotation.Rotate180)
                return DCRotation.Rotate270;
            else if (rotation == DCRotation.Rotate270)
                return DCRotation.Identity;
            return rotation;
        }

        /// <summary>
        /// Converts a display orientation from standard portrait to internal portrait.
        /// </summary>
        /// <param name="rotation">The display orientation in standard portrait.</param>
        /// <returns>The display orientation in internal portrait.</returns>
        private DCRotation ConvertToInternalPortraitOrientation(DCRotation rotation)
        {
            // Turns the rotation back one quarter turn, undoing
            // ConvertFromInternalPortraitOrientation. For example, Rotate90 gives Identity and
            // Identity gives Rotate270, so converting to and then from returns the original value
            // for all four rotations.
            if (rotation == DCRotation.Rotate90)
                return DCRotation.Identity;
            else if (rotation == DCRotation.Rotate180)
                return DCRotation.Rotate90;
            else if (rotation == DCRotation.Rotate270)
                return DCRotation.Rotate180;
            else if (rotation == DCRotation.Identity)
                return DCRotation.Rotate270;
            return rotation;
        }

        /// <summary>
        /// Sets the display orientation for a specific display.
        /// </summary>
        /// <param name="deviceID">The ID of the display device.</param>
        /// <param name="orientation">The new display orientation.</param>
        /// <returns>An error code indicating the result of the operation.</returns>
        private DispModeError DCSetOrientation(int deviceID, DCRotation orientation)
        {
            DispModeError retVal = DispModeError.Failed;

            try
            {
                // VirtualRefreshRateAware is set on both the query and the SetDisplayConfig call
                // below, so both use the same layout of the structures.
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualRefreshRateAware;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];

                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) == NativeResult.Succeed)
                {
                    int pathIndex = GetPathIndex(deviceID, pathInfo);
                    if (pathIndex != -1)
                    {
                        uint numOfPaths = (uint)pathInfo.Count();

                        // The target path is rotated first. The loop then copies the rotation to
                        // paths that clone its source.
                        pathInfo[pathIndex].targetInfo.rotation = orientation;

                        int portraitID = 0;
                        //If portrait internal orientation setting selected
                        bool bPortrait;

                        // The bool result and the portraitID written through ref decide which
                        // clone paths get a quarter-turn offset instead of the plain orientation.
                        bPortrait = IsInternalDisplayPortrait(ref portraitID);

                        for (int index = 0; index < numOfPaths; index++)
                        {
                            // Scaling here comes from DCGetDatabaseScaling, whereas the other
                            // setters use DCGetScaling.
                            pathInfo[index].targetInfo.scaling = DCGetDatabaseScaling((int)pathInfo[index].targetInfo.id);

                            if (index != pathIndex)
                            {
                                // A path that shares both the source id and the source mode index
                                // with the rotated path shows the same desktop source, so it is a
                                // clone. Only those paths are re-rotated; other sources keep their
                                // rotation.
                                if (pathInfo[index].sourceInfo.id == pathInfo[pathIndex].sourceInfo.id && pathInfo[index].sourceInfo.modeInfoIdx == pathInfo[pathIndex].sourceInfo.modeInfoIdx)
                                {
                                    // For example, setting the internal portrait panel to Rotate90
                                    // gives its clone Rotate180. Setting an external display to
                                    // Identity gives a cloned portrait panel Rotate270.
                                    if ((bPortrait) && pathInfo[pathIndex].targetInfo.id == portraitID)
                                    {
                                        DCRotation Orientation1 = this.ConvertFromInternalPortraitOrientation(orientation);
                                        pathInfo[index].targetInfo.rotation = Orientation1;
                                    }
                                    else if ((bPortrait) && pathInfo[index].targetInfo.id == portraitID)
                                    {
                                        DCRotation Orientation1 = this.ConvertToInternalPortraitOrientation(orientation);
                                        pathInfo[index].targetInfo.rotation = Orientation1;
                                    }
                                    else
                                    {
                                        pathInfo[index].targetInfo.rotation = orientation;
                                    }
                                }
                            }
                        }

                        // A failed submission is not logged; the method just returns Failed.
                        if (NativeMethods.SetDisplayConfig(numOfPaths, pathInfo, (uint)modeInfo.Count(), modeInfo, SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.VirtualRefreshRateAware) == NativeResult.Succeed)
                        {
                            retVal = DispModeError.Successful;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetOrientation: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the path index of the primary display.
        /// </summary>
        /// <param name="pathInfo">An array of DCPathInfo structures representing the path information.</param>
        /// <param name="modeInfo">An array of DCModeInfo structures representing the mode information.</param>
        /// <returns>The path index of the primary display if found; otherwise -1.</returns>
        private int GetPrimayDisplayPathIndex(DCPathInfo[] pathInfo, DCModeInfo[] modeInfo)
        {
            try
            {
                // Scans paths in order and returns the first one whose source mode sits at the
                // desktop origin (0,0). For example, with sources at (-1920,0) and (0,0), it
                // returns the second path's index. It returns -1 when no source is at the origin
                // or when an exception occurs.
                for (int index = 0, end = pathInfo.Count(); index < end; index++)
                {
                    uint sourceIDX = 0;
                    // Paths flagged DCPathSupportVirtualMode are looked up through sourceModeIdx
                    // rather than modeInfoIdx. This matches the virtual-mode-aware query that
                    // DCCloneDisplays makes before calling here.
                    if (pathInfo[index].flags.HasFlag(DCPathInfoFlags.DCPathSupportVirtualMode))
                    {
                        sourceIDX = pathInfo[index].sourceInfo.sourceModeIdx;
                    }
                    else
                    {
                        sourceIDX = pathInfo[index].sourceInfo.modeInfoIdx;
                    }
                    int x = modeInfo[sourceIDX].sourceMode.position.x;
                    int y = modeInfo[sourceIDX].sourceMode.position.y;
                    if (x == 0 && y == 0)
                    {
                        return index;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetPrimayDisplayPathIndex: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            return -1;
        }

        /// <summary>
        /// Extends a display device to a new position.
        /// </summary>
        /// <param name="displayID">The ID of the display device.</param>
        /// <returns>An error code indicating the result of the operation.</returns>
        private DispModeError DCExtendDisplay(int displayID)
        {
            DispModeError retVal = DispModeError.Failed;

            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];

                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) == NativeResult.Succeed)
                {
                    int pathIndex = GetPathIndex(displayID, pathInfo);
                    // A display with no active path is passed to ActivateDisplay in Extend
                    // topology, and that result is returned.
                    if (pathIndex == -1)
                    {
                        retVal = ActivateDisplay(displayID, DCTopologyId.Extend);

                        if (retVal != DispModeError.Successful)
                        {
                            LoggingServices.Instance.WriteLine<DisplayInfo>("DCExtendDisplay: Bad Display for extending.", LogLevel.Error);
                        }
                    }
                    else
                    {
                        uint pathNum = (uint)pathInfo.Length;
                        uint modeNum = (uint)modeInfo.Length;
                        // Takes the highest source id among active paths. Prepend(-1) stops Max
                        // from throwing on an empty sequence and makes the new id 0 in that case.
                        // For example, source ids 0 and 1 give a new id of 2.
                        int maxID = Enumerable.Max(pathInfo.Select(path => (int)path.sourceInfo.id).Prepend(-1));
                        // A new mode entry is appended and used as the new source mode for the
                        // extended screen.
                        uint modeIDX = modeNum;
                        // The new entry sits at the old count, so modeIDX indexes it after the
                        // resize. modeNum is read again so the submitted count includes the new
                        // entry.
                        Array.Resize(ref modeInfo, (int)modeNum + 1);
                        modeNum = (uint)modeInfo.Length;

                        DCSourceMode mode = new DCSourceMode();
                        // The new source surface takes its size from the target's preferred mode
                        // and uses 32 bpp. Its adapter id is copied from the path so it stays on
                        // the same adapter.
                        DisplayMode preferredMode = GetTargetPreferredMode(pathInfo[pathIndex].targetInfo);
                        mode.height = preferredMode.Height;
                        mode.width = preferredMode.Width;
                        mode.pixelFormat = DCPixelFormat.Pixelformat32Bpp;

                        modeInfo[modeIDX].sourceMode = mode;
                        modeInfo[modeIDX].infoType = DCModeInfoType.Source;
                        modeInfo[modeIDX].id = (uint)(maxID + 1);
                        modeInfo[modeIDX].adapterId = pathInfo[pathIndex].sourceInfo.adapterId;

                        int xPos = 0;
                        int xWidth = 0;
                        // Finds the source with the largest x, with ties going to the later path
                        // because of <=, and places the new source just to its right. For example,
                        // sources at x=0 (1920 wide) and x=1920 (2560 wide) give x=4480. Because
                        // xPos starts at 0, a layout where every x is negative places the new
                        // source at (0,0). The scan runs before the path is repointed, so the
                        // display's old source is still counted.
                        foreach (var path in pathInfo)
                        {
                            uint modeInfoIdx = path.sourceInfo.modeInfoIdx;
                            if (xPos <= modeInfo[modeInfoIdx].sourceMode.position.x)
                            {
                                xPos = modeInfo[modeInfoIdx].sourceMode.position.x;
                                xWidth = (int)modeInfo[modeInfoIdx].sourceMode.width;
                            }
                        }
                        modeInfo[modeIDX].sourceMode.position.x = xPos + xWidth;
                        modeInfo[modeIDX].sourceMode.position.y = 0;

                        // Pointing the path at its own new source id and mode entry gives it a
                        // separate desktop, detaching it from any clone. The old source entry
                        // stays in the array.
                        pathInfo[pathIndex].sourceInfo.id = modeInfo[modeIDX].id;
                        pathInfo[pathIndex].sourceInfo.modeInfoIdx = modeIDX;

                        for (int index = 0; index < pathNum; index++)
                        {
                            pathInfo[index].targetInfo.scaling = DCGetScaling((int)pathInfo[index].targetInfo.id);
                        }

                        // Unlike the refresh-rate and primary setters, AllowChanges is always set
                        // here.
                        SdcFlags hints = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges;
                        if (NativeMethods.SetDisplayConfig(pathNum, pathInfo, modeNum, modeInfo, hints) == NativeResult.Succeed)
                        {
                            retVal = DispModeError.Successful;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCExtendDisplay: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Queries the clone groups for the display devices.
        /// </summary>
        /// <returns>A dictionary mapping display device IDs to their assigned clone group IDs.</returns>
        private Dictionary<uint, ushort> QueryCloneGroup()
        {
            // Stays empty if the query fails. If an exception occurs, it holds only the entries
            // added before it.
            Dictionary<uint, ushort> result = new Dictionary<uint, ushort>();
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];

                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) == NativeResult.Succeed)
                {
                    // Paths are grouped by the pair (source id, source mode index). Group ids
                    // start at 1 and follow the order of first appearance. For example, paths A
                    // and B on (0,0) and C on (1,1) give A:1, B:1, C:2.
                    Dictionary<Tuple<uint, uint>, ushort> groups = new Dictionary<Tuple<uint, uint>, ushort>();
                    ushort groupCounter = 0;
                    foreach (DCPathInfo path in pathInfo)
                    {
                        // The key is the target id masked with 16777215u. DCCloneDisplays applies
                        // the same mask in its final loop.
                        uint pathID = path.targetInfo.id & 16777215u;
                        Tuple<uint, uint> rowKey = new(path.sourceInfo.id, path.sourceInfo.modeInfoIdx);
                        if (groups.ContainsKey(rowKey))
                        {
                            ushort groupID = 0;
                            groups.TryGetValue(rowKey, out groupID);
                            // Dictionary.Add throws if two paths share a masked target id. The
                            // catch below then returns the entries gathered so far.
                            result.Add(pathID, groupID);
                        }
                        else
                        {
                            groupCounter += 1;
                            groups.Add(rowKey, groupCounter);
                            result.Add(pathID, groupCounter);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("QueryCloneGroup: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// Clones display devices.
        /// </summary>
        /// <param name="displayID">The ID of the display device to clone.</param>
        /// <param name="srcDisplayID">The ID of the source display device to clone from.</param>
        /// <returns>An error code indicating the result of the operation.</returns>
        private DispModeError DCCloneDisplays(int displayID, int srcDisplayID)
        {
            DispModeError retVal = DispModeError.Failed;

            try
            {
                // QueryCloneGroup makes its own query without VirtualModeAware, before this
                // method's query below.
                Dictionary<uint, ushort> cloneGroup = QueryCloneGroup();
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];

                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) != NativeResult.Succeed)
                    return retVal;

                uint pathNum = (uint)pathInfo.Count();
                uint modeNum = (uint)modeInfo.Count();

                int pathIndex = GetPathIndex(displayID, pathInfo);

                if (pathIndex == -1)
                {
                    // A screen with no active path is activated directly in clone topology. The
                    // result of the activation is returned.
                    retVal = ActivateDisplay(displayID, DCTopologyId.Clone);
                    if (retVal != DispModeError.Successful)
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("CloneDisplays: Bad Display for cloning.", LogLevel.Error);
                    }
                    return retVal;
                }


                // The source display must also be active. Otherwise BadParam is returned and
                // nothing is applied.
                int srcPathIndex = GetPathIndex(srcDisplayID, pathInfo);
                if (srcPathIndex == -1)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("CloneDisplays: Something bad is going on No Primary Display Found.", LogLevel.Error);
                    retVal = DispModeError.BadParam;
                    return retVal;
                }

                // Found from the virtual-mode-aware layout. pathIndex is never -1 at this point,
                // so a -1 result here simply prevents the swap below.
                int primaryIDX = GetPrimayDisplayPathIndex(pathInfo, modeInfo);

                DCRotation orientation = pathInfo[srcPathIndex].targetInfo.rotation;
                int portraitID = 0;
                //If portrait internal orientation setting selected
                bool bPortrait;

                bPortrait = IsInternalDisplayPortrait(ref portraitID);

                // Goes over every active path. The source keeps its rotation. If the source is the
                // internal portrait panel, every other path gets a quarter turn forward. Otherwise
                // the panel itself gets a quarter turn back, and all other paths are left alone.
                // For example, an external source at Identity turns the portrait panel to
                // Rotate270.
                for (int index = 0; index < pathNum; index++)
                {
                    if (pathInfo[index].targetInfo.id == srcDisplayID)
                    {
                        pathInfo[index].targetInfo.rotation = orientation;
                    }
                    else if ((bPortrait) && pathInfo[srcPathIndex].targetInfo.id == portraitID)
                    {
                        DCRotation Orientation1 = this.ConvertFromInternalPortraitOrientation(orientation);
                        pathInfo[index].targetInfo.rotation = Orientation1;
                    }
                    else if ((bPortrait) && pathInfo[index].targetInfo.id == portraitID)
                    {
                        DCRotation Orientation1 = this.ConvertToInternalPortraitOrientation(orientation);
                        pathInfo[index].targetInfo.rotation = Orientation1;
                    }
                }

                // If the display being cloned is the primary, the two indexes swap, so the primary
                // path always takes the source role and its group id is used.
                if (pathIndex == primaryIDX)
                {
                    int temp = srcPathIndex;
                    srcPathIndex = pathIndex;
                    pathIndex = temp;
                }

                // TryGetValue leaves 0 when an id is not a key in cloneGroup.
                cloneGroup.TryGetValue(pathInfo[srcPathIndex].targetInfo.id, out ushort cloneSrc);
                cloneGroup.TryGetValue(pathInfo[pathIndex].targetInfo.id, out ushort cloneDest);

                // Both paths receive the same values: mode indexes of 0xFFFF, source id 0xFFFFFFFF
                // and cloneGroupId cloneSrc. In the virtual-mode-aware submission, the shared
                // clone group id is what puts them on one source.
                pathInfo[pathIndex].sourceInfo.sourceModeIdx = 0xFFFF;
                pathInfo[pathIndex].targetInfo.targetModeIdx = 0xFFFF;
                pathInfo[pathIndex].targetInfo.desktopModeIdx = 0xFFFF;
                pathInfo[pathIndex].sourceInfo.cloneGroupId = cloneSrc;
                pathInfo[pathIndex].sourceInfo.id = 0xFFFFFFFF;

                pathInfo[srcPathIndex].sourceInfo.sourceModeIdx = 0xFFFF;
                pathInfo[srcPathIndex].targetInfo.targetModeIdx = 0xFFFF;
                pathInfo[srcPathIndex].targetInfo.desktopModeIdx = 0xFFFF;
                pathInfo[srcPathIndex].sourceInfo.cloneGroupId = cloneSrc;
                pathInfo[srcPathIndex].sourceInfo.id = 0xFFFFFFFF;

                // Every path already in either group gets the same treatment, so the two whole
                // groups merge into cloneSrc. For example, with group 1 {A,B} and group 2 {C},
                // cloning C to A puts A, B and C all in group 1.
                for (int index = 0; index < pathNum; index++)
                {
                    uint pathId = pathInfo[index].targetInfo.id & 16777215u;
                    cloneGroup.TryGetValue(pathId, out ushort group);
                    if (group == cloneSrc || group == cloneDest)
                    {
                        pathInfo[index].sourceInfo.sourceModeIdx = 0xFFFF;
                        pathInfo[index].targetInfo.targetModeIdx = 0xFFFF;
                        pathInfo[index].targetInfo.desktopModeIdx = 0xFFFF;
                        pathInfo[index].sourceInfo.cloneGroupId = cloneSrc;
                        pathInfo[index].sourceInfo.id = 0xFFFFFFFF;
                    }
                }

                // VirtualModeAware matches the query flags, so the sourceModeIdx, targetModeIdx,
                // desktopModeIdx and cloneGroupId fields set above are the ones used.
                SdcFlags hints = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.VirtualModeAware;

                if (NativeMethods.SetDisplayConfig(pathNum, pathInfo, modeNum, modeInfo, hints) == NativeResult.Succeed)
                {
                    retVal = DispModeError.Successful;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CloneDisplays: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Sets the primary display device.
        /// </summary>
        /// <param name="displayID">The ID of the display device to set as primary.</param>
        /// <returns>An error code indicating the result of the operation.</returns>
        private DispModeError DCSetPrimaryDisplay(int displayID)
        {
            DispModeError retVal = DispModeError.Failed;
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];

                if (GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo) == NativeResult.Succeed)
                {
                    uint pathNum = (uint)pathInfo.Count();
                    int index = GetPathIndex(displayID, pathInfo);
                    if (index != -1)
                    {
                        // The chosen display's source is moved to the origin. Every other source
                        // is then shifted by the same offset to keep the relative layout. For
                        // example, if the chosen source is at (1920,0), it moves to (0,0) and a
                        // source at (0,0) moves to (-1920,0).
                        uint srcIDX = pathInfo[index].sourceInfo.modeInfoIdx;
                        int x = modeInfo[srcIDX].sourceMode.position.x;
                        int y = modeInfo[srcIDX].sourceMode.position.y;

                        modeInfo[srcIDX].sourceMode.position.x = 0;
                        modeInfo[srcIDX].sourceMode.position.y = 0;

                        HashSet<uint> shiftedModes = new HashSet<uint>();
                        for (int i = 0; i < pathNum; ++i)
                        {
                            // Paths that share the chosen display's source are clones and are
                            // skipped, because that source has already moved. The HashSet makes
                            // sure a mode entry shared by several paths is shifted only once.
                            if (pathInfo[index].sourceInfo.id != pathInfo[i].sourceInfo.id || pathInfo[index].sourceInfo.modeInfoIdx != pathInfo[i].sourceInfo.modeInfoIdx)
                            {
                                uint modeIDX = pathInfo[i].sourceInfo.modeInfoIdx;
                                if (shiftedModes.Add(modeIDX))
                                {
                                    modeInfo[modeIDX].sourceMode.position.x -= x;
                                    modeInfo[modeIDX].sourceMode.position.y -= y;
                                }
                            }
                        }

                        SdcFlags hints = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;

                        if (NativeMethods.SetDisplayConfig(pathNum, pathInfo, (uint)modeInfo.Count(), modeInfo, hints) == NativeResult.Succeed)
                        {
                            retVal = DispModeError.Successful;
                        }
                    }
                    else
                    {
                        // An inactive or unknown display id returns BadParam without submitting
                        // anything.
                        LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetPrimaryDisplay: Bad Display for setting primary.", LogLevel.Error);
                        retVal = DispModeError.BadParam;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetPrimaryDisplay: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            return retVal;
        }
    }
}
