/*
 * Reads and rewrites the Windows display topology through the CCD functions QueryDisplayConfig,
 * SetDisplayConfig and DisplayConfigGetDeviceInfo, which NativeMethods wraps. Most write paths
 * follow one order: GetDisplayConfig fills exact-size path and mode arrays, GetPathIndex finds a
 * display's path by masked id, that path's source or target mode entries are edited in place, and
 * the whole arrays go back to SetDisplayConfig with a chosen set of SdcFlags. Each method catches
 * every exception, logs it and returns a failure code, a default value or nothing instead of
 * throwing. Shared class state touched here includes _availablePaths and the minimum supported
 * size, which GetTargetPreferredMode can swap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        /// <summary>
        /// Sentinel values for unset indices and ids. Of these, the methods below use
        /// InvalidModeIndex, which is written into both mode indices of a path being deactivated,
        /// and InvalidPathIndex, which GetPathIndex returns when nothing matches.
        /// </summary>
        public const uint DCInvalidPathModeIndex = 0xFFFFFFFF;
        public const ushort DCInvalidTargetModeIndex = 0xFFFF;
        public const ushort DCInvalidDesktopImageIndex = 0xFFFF;
        public const ushort DCInvalidSourceModeIndex = 0xFFFF;
        public const ushort DCInvalidCloneGroupId = 0xFFFF;
        public const uint DCInvalidSrcTargetID = 0xFFFFFFFF;
        public const int InvalidPathIndex = -1;
        public const int InvalidDisplayID = -1;
        public const uint InvalidModeIndex = 0xFFFFFFFF;
        /// <summary>
        /// Fallback preferred size used by GetTargetPreferredMode when the native query fails or
        /// reports a zero dimension. It becomes 1080 by 1920 when the native mode was taller than
        /// wide.
        /// </summary>
        public const int DefaultWidth = 1920;
        public const int DefaultHeight = 1080;

        private static IDisplayManager _instance = null;

        /// <summary>
        /// Copies scaling (from DCGetScaling) and rotation from the first _availablePaths entry
        /// whose target id equals displayID exactly, without the 24-bit mask GetPathIndex applies.
        /// If nothing matches, mode is left untouched. Exceptions are logged and swallowed, so the
        /// caller keeps whatever was already set.
        /// </summary>
        public void SetCurrentModeParameters(int displayID, ref DisplayMode mode)
        {
            try
            {
                foreach (DCPathInfo pathInfo in _availablePaths)
                {
                    if (displayID == pathInfo.targetInfo.id)
                    {
                        mode.Scaling = DCGetScaling((int)displayID);
                        mode.Orientation = pathInfo.targetInfo.rotation;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("SetCurrentModeParameters: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// Re-applies the full path set, inactive paths included, with ForceModeEnumeration so the
        /// system enumerates modes again. Returns Successful only if both the query and
        /// SetDisplayConfig succeed, otherwise Failed.
        /// </summary>
        public DispModeError ForceModeEnumeration(bool allowChanges = false)
        {
            DispModeError result = DispModeError.Failed;
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.AllPaths;
                // One-element placeholders. GetDisplayConfig replaces both arrays with correctly
                // sized ones when the size query succeeds.
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                NativeMethods.WinError error = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
                if (error == NativeMethods.WinError.Success)
                {
                    // The arrays go back exactly as they were read, so the flags alone decide what
                    // this call does beyond restating the current layout.
                    SdcFlags flag = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply
                             | SdcFlags.NoOptimization | SdcFlags.ForceModeEnumeration;
                    error = NativeMethods.SetDisplayConfig((uint)pathInfo.Count(), pathInfo, (uint)modeInfo.Count(), modeInfo, flag);
                    if (error == NativeMethods.WinError.Success)
                    {
                        result = DispModeError.Successful;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("ForceModeEnumeration: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// Uses the two-step CCD pattern. GetDisplayConfigBufferSizes reports how many path and
        /// mode entries exist for queryFlags, fresh arrays of exactly that size replace the
        /// caller's arrays, and QueryDisplayConfig fills them. If the size query fails, the
        /// caller's arrays are left as passed; an exception maps to GenericFailure. Callers size
        /// their later SetDisplayConfig calls from the array lengths.
        /// </summary>
        public NativeMethods.WinError GetDisplayConfig(QueryDisplayFlags queryFlags,
          ref DCPathInfo[] pathInfo, ref DCModeInfo[] modeInfo)
        {
            NativeMethods.WinError result;
            try
            {
                uint numPathArrayElements;
                uint numModeInfoArrayElements;
                result = NativeMethods.GetDisplayConfigBufferSizes(queryFlags, out numPathArrayElements,
                    out numModeInfoArrayElements);
                if (result == NativeMethods.WinError.Success)
                {
                    pathInfo = new DCPathInfo[numPathArrayElements];
                    modeInfo = new DCModeInfo[numModeInfoArrayElements];
                    result = NativeMethods.QueryDisplayConfig(queryFlags, ref numPathArrayElements, pathInfo,
                        ref numModeInfoArrayElements, modeInfo, IntPtr.Zero);
                    if (result != NativeMethods.WinError.Success)
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("GetDisplayConfig: Bad Display config.", LogLevel.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetDisplayConfig. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                result = NativeMethods.WinError.GenericFailure;
            }
            return result;
        }

        /// <summary>
        /// Asks the driver for the target's preferred mode and turns it into a DisplayMode in the
        /// path's current orientation. A failed query yields the default size, with Orientation and
        /// RefreshRate left as the new DisplayMode had them. After an exception, the caller gets
        /// whatever fields were set before it.
        /// </summary>
        public DisplayMode GetTargetPreferredMode(DCPathTargetInfo targetInfo)
        {
            DisplayMode result = new DisplayMode();
            try
            {
                DCTargetPreferredMode deviceName;
                deviceName = new DCTargetPreferredMode();
                // The header must carry the struct's marshalled size, adapter and target id, so
                // the native call knows which target and which info block to fill.
                deviceName.header.size = (uint)Marshal.SizeOf(typeof(DCTargetPreferredMode));
                deviceName.header.adapterId = targetInfo.adapterId;
                deviceName.header.id = targetInfo.targetID;
                deviceName.header.type = DCDeviceInfoType.GetTargetPreferredMode;
                NativeMethods.WinError error = NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);
                if (error == NativeMethods.WinError.Success)
                {
                    bool flippedMinSize = false;
                    // A native mode taller than wide swaps the class's MIN_WIDTH_SUPPORTED and
                    // MIN_HEIGHT_SUPPORTED. The swap persists after this method returns, and a
                    // later call with a tall mode swaps the values back.
                    if (deviceName.Height > deviceName.Width)
                    {
                        //flip width and height supported
                        int temp = MIN_WIDTH_SUPPORTED;
                        MIN_WIDTH_SUPPORTED = MIN_HEIGHT_SUPPORTED;
                        MIN_HEIGHT_SUPPORTED = temp;
                        flippedMinSize = true;
                    }

                    result.Orientation = targetInfo.rotation;
                    // Example: a native preferred mode of 1920 by 1080 on a path where IsPortrait
                    // is true becomes Width 1080, Height 1920. For other rotations the native
                    // width and height are kept.
                    if (IsPortrait(result.Orientation))
                    {
                        result.Width = (int)deviceName.Height;
                        result.Height = (int)deviceName.Width;
                    }
                    else
                    {
                        result.Width = (int)deviceName.Width;
                        result.Height = (int)deviceName.Height;
                    }

                    // A zero in either dimension means the driver gave no usable size. The
                    // fallback follows flippedMinSize, so a tall native mode yields 1080 by 1920
                    // instead of 1920 by 1080.
                    if (result.Width == 0 || result.Height == 0)
                    {
                        if (!flippedMinSize)
                        {
                            result.Width = DefaultWidth;
                            result.Height = DefaultHeight;
                        }
                        else
                        {
                            result.Width = DefaultHeight;
                            result.Height = DefaultWidth;
                        }
                        LoggingServices.Instance.WriteLine<DisplayInfo>("GetTargetPreferredMode: Invalid Perfered mode for " + targetInfo.id, LogLevel.Error);
                    }

                    // A zero vSync denominator falls back to 60, instead of reading a rate from an
                    // empty fraction.
                    result.RefreshRate = deviceName.TargetMode.targetVideoSignalInfo.vSyncFreq.denominator != 0 ?
                            (int)deviceName.TargetMode.targetVideoSignalInfo.vSyncFreq.GetHz() : 60;
                }
                else
                {
                    result.Width = DefaultWidth;
                    result.Height = DefaultHeight;
                    LoggingServices.Instance.WriteLine<DisplayInfo>("GetTargetPreferredMode: Invalid Perfered mode for " + targetInfo.id, LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetTargetPreferredMode: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// Turns off one display by editing the active path set and applying it with AllowChanges
        /// and SaveToDatabase. Returns BadParam when no path matches displayUID. Returns Failed
        /// when the query or the apply fails or an exception occurs.
        /// </summary>
        public DispModeError DeActivateDisplay(int displayUID)
        {
            DispModeError result = DispModeError.Failed;
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                NativeMethods.WinError error = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
                if (error == NativeMethods.WinError.Success)
                {
                    uint numPathArrayElements = (uint)pathInfo.Count();
                    int targetIndex = GetPathIndex(displayUID, pathInfo);
                    if (targetIndex != InvalidPathIndex)
                    {
                        // The mask keeps every flag bit except bit 0.
                        pathInfo[targetIndex].flags &= (DCPathInfoFlags)0xFFFFFFFE;
                        // With both indices invalid, the path points at no mode entry.
                        // AllowChanges lets SetDisplayConfig alter the supplied configuration
                        // where it needs to.
                        pathInfo[targetIndex].sourceInfo.modeInfoIdx = InvalidModeIndex;
                        pathInfo[targetIndex].targetInfo.modeInfoIdx = InvalidModeIndex;
                        uint numModeInfoArrayElements = (uint)modeInfo.Count();
                        SdcFlags flag = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges;
                        error = NativeMethods.SetDisplayConfig(numPathArrayElements, pathInfo, numModeInfoArrayElements, modeInfo, flag);
                        if (error == NativeMethods.WinError.Success)
                        {
                            result = DispModeError.Successful;
                        }
                    }
                    else
                    {
                        result = DispModeError.BadParam;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DeActivateDisplay: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// Fills an adapter-name info block for the target's adapter. The native call's result is
        /// not checked, so on failure the caller gets the struct with its header set and the rest
        /// as the native call left it. Exceptions are logged and the same struct is returned.
        /// </summary>
        public DCAdapterName DCGetAdapterName(DCPathTargetInfo targetInfo)
        {
            DCAdapterName deviceName;
            deviceName = new DCAdapterName();
            try
            {
                deviceName.header.size = (uint)Marshal.SizeOf(typeof(DCAdapterName));
                deviceName.header.adapterId = targetInfo.adapterId;
                deviceName.header.id = targetInfo.targetID;
                deviceName.header.type = DCDeviceInfoType.GetAdapterName;
                NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetAdapterName: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return deviceName;
        }

        /// <summary>
        /// Resubmits the current active configuration unchanged, with NoOptimization and
        /// SaveToDatabase. Returns Successful only when both the query and the apply succeed.
        /// </summary>
        public DispModeError SetDummyDriverMode()
        {
            DispModeError result = DispModeError.Failed;
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                NativeMethods.WinError error = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
                if (error == NativeMethods.WinError.Success)
                {
                    SdcFlags flag = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.NoOptimization | SdcFlags.SaveToDatabase;
                    error = NativeMethods.SetDisplayConfig((uint)pathInfo.Count(), pathInfo, (uint)modeInfo.Count(), modeInfo, flag);
                    if (error == NativeMethods.WinError.Success)
                    {
                        result = DispModeError.Successful;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetCustomScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// Finds the array index of a display's path in two passes, comparing only the low 24 bits
        /// of displayID. The first pass matches available targets by target id. Only if that finds
        /// nothing does the second pass compare the uid that GetDisplayUid derives from each
        /// target's monitor device path. The lowest matching index wins; no match, a null array or
        /// an exception gives InvalidPathIndex.
        /// </summary>
        private int GetPathIndex(int displayID, DCPathInfo[] pathInfo)
        {
            int index = 0;
            try
            {
                // Example: 0x01000123 & 0x00FFFFFF gives 0x000123, so the upper 8 bits never take
                // part in the match.
                int rightDeviceID = displayID & 0x00FFFFFF;

                if (pathInfo == null)
                {
                    LoggingServices.Instance.WriteLine<int>("GetPathIndex. Null", LogLevel.Error);
                    // Thrown inside the try, so it is caught below and the caller receives
                    // InvalidPathIndex rather than an exception.
                    throw new ArgumentNullException("pathInfo");
                }

                foreach (var path in pathInfo)
                {
                    if (path.targetInfo.targetAvailable && rightDeviceID == path.targetInfo.id)
                    {
                        return index;
                    }
                    index++;
                }
                // The first loop has advanced index to the array length, so it must restart at
                // zero for the second pass to report correct positions.
                index = 0;
                //If not found in first pass try the uid from the monitor device path
                foreach (DCPathInfo pathItem in pathInfo)
                {
                    // This pass queries device info for every path in order until one matches,
                    // without the targetAvailable check of the first pass.
                    DCTargetDeviceName targetName = DCGetTargetDeviceInfo(pathItem.targetInfo);
                    int uid = GetDisplayUid(targetName.monitorDevicePath);
                    if (rightDeviceID == uid)
                    {
                        return index;
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetPathIndex: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return InvalidPathIndex;
        }

        /// <summary>
        /// Returns the topology that DCQueryCurrentDatabase writes into topology, or
        /// DCTopologyId.None when that call throws.
        /// </summary>
        private DCTopologyId GetDisplayConnectionMode()
        {
            var topology = DCTopologyId.None;
            try
            {
                DCQueryCurrentDatabase(ref topology);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetDisplayConnectionMode: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return topology;
        }

        /// <summary>
        /// Moves displays by writing each requested x and y into the source mode of that display's
        /// active path, then applies the whole set with SaveToDatabase. Entries whose DisplayName
        /// resolves to no path are skipped and do not affect the result. A null list is logged,
        /// thrown and caught, giving Failed.
        /// </summary>
        private DispModeError DCApplyNewPositions(List<DisplaySetNewPosition> newPositions)
        {
            DispModeError result = DispModeError.Failed;
            try
            {
                if (newPositions == null)
                {
                    LoggingServices.Instance.WriteLine<DispModeError>("DCApplyNewPositions. Null", LogLevel.Error);
                    throw new ArgumentNullException("newPositions");
                }
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                NativeMethods.WinError error = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
                if (error == NativeMethods.WinError.Success)
                {
                    uint numPathArrayElements = (uint)pathInfo.Count();
                    foreach (var item in newPositions)
                    {
                        // IsDisplayIDValid turns the display name into the numeric id that
                        // GetPathIndex masks and matches.
                        int displayID = IsDisplayIDValid(item.DisplayName);
                        int targetIndex = GetPathIndex(displayID, pathInfo);
                        if (targetIndex != InvalidPathIndex)
                        {
                            // The position lives in the source mode, so every path sharing that
                            // source entry moves with it.
                            uint modeInfoIndex = pathInfo[targetIndex].sourceInfo.modeInfoIdx;
                            modeInfo[modeInfoIndex].sourceMode.position.x = item.XPos;
                            modeInfo[modeInfoIndex].sourceMode.position.y = item.YPos;
                        }
                    }
                    // Each path's scaling is reloaded before the apply, so every active path is
                    // submitted with the scaling DCGetScaling reports for its target id.
                    for (int iter = 0; iter < numPathArrayElements; iter++)
                    {
                        pathInfo[iter].targetInfo.scaling = DCGetScaling((int)pathInfo[iter].targetInfo.id);
                    }
                    uint numModeInfoArrayElements = (uint)modeInfo.Count();
                    error = NativeMethods.SetDisplayConfig(numPathArrayElements, pathInfo, numModeInfoArrayElements,
                    modeInfo, SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase);
                    if (error == NativeMethods.WinError.Success)
                    {
                        result = DispModeError.Successful;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCApplyNewPositions: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// Reconciles cloned targets with their source. Every other path sharing the source id and
        /// source mode index of srcPathIndex is tested with IsModeSupported: the source's width and
        /// height at that clone's current refresh rate and scan type. An unsupported clone gets its
        /// preferred mode's refresh rate and progressive scan, in both its target mode and its
        /// path. The arrays are edited in place and nothing is applied here; the caller must pass
        /// them to SetDisplayConfig.
        /// </summary>
        private void UpdateClonedDisplays(int srcPathIndex, ref DCPathInfo[] pathInfo, ref DCModeInfo[] modeInfo)
        {
            try
            {
                for (int i = 0; i < pathInfo.Length; ++i)
                {
                    if (i != srcPathIndex
                        && pathInfo[srcPathIndex].sourceInfo.id == pathInfo[i].sourceInfo.id //src ids matching
                        && pathInfo[srcPathIndex].sourceInfo.modeInfoIdx == pathInfo[i].sourceInfo.modeInfoIdx // source mode indexes are equal
                        )
                    {
                        int modeIndex = (int)pathInfo[srcPathIndex].sourceInfo.modeInfoIdx;
                        int srcHeight = modeInfo[modeIndex].sourceMode.height;
                        int srcWidth = modeInfo[modeIndex].sourceMode.width;
                        // The same 24-bit mask as GetPathIndex, so IsModeSupported sees the masked
                        // target id.
                        int deviceID = (int)pathInfo[i].targetInfo.id & 0x00FFFFFF;
                        int targetModeIndex = (int)pathInfo[i].targetInfo.modeInfoIdx;
                        int refreshRate = CalculateRefreshRate(modeInfo[targetModeIndex].targetMode.targetVideoSignalInfo, pathInfo[i].targetInfo.outputTechnology);
                        bool interlaced = modeInfo[targetModeIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced;
                        bool modeSupported = IsModeSupported(deviceID, srcWidth, srcHeight, refreshRate, interlaced);
                        // Called for every clone, supported or not, so a tall preferred mode can
                        // swap the shared minimum sizes even when targetMode goes unused.
                        DisplayMode targetMode = GetTargetPreferredMode(pathInfo[i].targetInfo);
                        // Example: a 1920 by 1080 source cloned to an interlaced target that
                        // IsModeSupported rejects is switched to its preferred mode's rate, such
                        // as 60, and to progressive. Its other timing fields are left as they
                        // were.
                        if (!modeSupported)
                        {
                            // try best possible mode for this target
                            modeInfo[targetModeIndex].targetMode.targetVideoSignalInfo.vSyncFreq.SetHz((uint)targetMode.RefreshRate);
                            modeInfo[targetModeIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = DCScanLineOrdering.Progressive;
                            pathInfo[i].targetInfo.scanLineOrdering = DCScanLineOrdering.Progressive;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("UpdateClonedDisplays: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// Sets the desktop resolution of one active display. Interlaced targets are forced to
        /// progressive. A failed apply is retried once, with AllowChanges added only when
        /// IsInternalDisplayPortrait reports true.
        /// </summary>
        private DispModeError DCSetMode(int deviceID, int width, int height)
        {
            DispModeError result = DispModeError.Failed;
            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                // Scaling is read before the configuration query. It decides whether the target
                // timing is rewritten below.
                DCScaling customScaling = DCGetScaling(deviceID);
                NativeMethods.WinError error = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
                if (error == NativeMethods.WinError.Success)
                {
                    int targetIndex = GetPathIndex(deviceID, pathInfo);
                    if (targetIndex != InvalidPathIndex)
                    {
                        SdcFlags flag = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;
                        int sourceModeIndex = (int)pathInfo[targetIndex].sourceInfo.modeInfoIdx;
                        int targeModetIndex = (int)pathInfo[targetIndex].targetInfo.modeInfoIdx;
                        DCRotation rotation = pathInfo[targetIndex].targetInfo.rotation;
                        // Example: DCSetMode(id, 1920, 1080) on a path rotated 90 or 270 degrees
                        // stores source width 1080 and height 1920. On an unrotated path it stores
                        // 1920 by 1080.
                        if (rotation == DCRotation.Rotate90 || rotation == DCRotation.Rotate270)
                        {
                            modeInfo[sourceModeIndex].sourceMode.height = width;
                            modeInfo[sourceModeIndex].sourceMode.width = height;
                        }
                        else
                        {
                            modeInfo[sourceModeIndex].sourceMode.height = height;
                            modeInfo[sourceModeIndex].sourceMode.width = width;
                        }
                        // Only identity scaling gets a target timing matched to the new size. For
                        // other scaling the target keeps its current timing.
                        if (customScaling == DCScaling.Identity)
                        {
                            int refreshRate = CalculateRefreshRate(modeInfo[targeModetIndex].targetMode.targetVideoSignalInfo, pathInfo[targetIndex].targetInfo.outputTechnology);
                            // GetTimingData receives the unmasked target id and the requested size
                            // without the rotation swap. When it finds no timing, AllowChanges is
                            // added instead.
                            var timingInfo = GetTimingData((int)pathInfo[targetIndex].targetInfo.id, width, height, refreshRate, false);
                            if (timingInfo != null)
                            {
                                modeInfo[targeModetIndex].targetMode.targetVideoSignalInfo = timingInfo.Value;
                                //Force progressive
                                modeInfo[targeModetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = DCScanLineOrdering.Progressive;
                            }
                            else
                            {
                                //Try AllowChanges
                                flag |= SdcFlags.AllowChanges;
                            }

                        }
                        //Force progressive
                        if (pathInfo[targetIndex].targetInfo.scanLineOrdering == DCScanLineOrdering.Interlaced)
                        {
                            // This uses the path's own scan flag, so it also covers paths whose
                            // timing was not replaced above.
                            uint modeIndex = pathInfo[targetIndex].targetInfo.modeInfoIdx;
                            modeInfo[modeIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = DCScanLineOrdering.Progressive;
                            pathInfo[targetIndex].targetInfo.scanLineOrdering = DCScanLineOrdering.Progressive;
                        }
                        // Writes back the rotation read above, so the path keeps its rotation.
                        pathInfo[targetIndex].targetInfo.rotation = rotation;
                        error = NativeMethods.SetDisplayConfig((uint)pathInfo.Length, pathInfo,
                  (uint)modeInfo.Length, modeInfo, flag);
                        if (error == NativeMethods.WinError.Success)
                        {
                            result = DispModeError.Successful;
                        }
                        else
                        {
                            // dummy only receives the ref output of IsInternalDisplayPortrait. The
                            // retry submits the same arrays, adding AllowChanges only for a
                            // portrait internal display.
                            int dummy = 0;
                            if (IsInternalDisplayPortrait(ref dummy))
                            {
                                flag |= SdcFlags.AllowChanges;
                            }
                            error = NativeMethods.SetDisplayConfig((uint)pathInfo.Length, pathInfo,
           (uint)modeInfo.Length, modeInfo, flag);
                            if (error == NativeMethods.WinError.Success)
                            {
                                result = DispModeError.Successful;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetMode: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return result;
        }
    }
}
