/*
 * Works out and applies display scaling for DisplayManager, using the path and mode arrays that
 * GetDisplayConfig fills. DCGetScaling and DCIdentifyQDCScaling read a target's scaling from its
 * active path. When that says Identity, they infer Stretched, Aspectratiocenteredmax or Centered
 * from the desktop image rectangles, falling back to DCGetDatabaseScaling. PrepareDesktopImageInfo
 * works in the other direction: it writes those rectangles, or new target timings for Identity,
 * into a caller's mode array for a chosen size. GetSupportedScaling compares the active source,
 * target and preferred sizes to narrow the ScalingType flags offered for an adapter. Failures are
 * logged rather than thrown.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.GeneralSettings;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Management;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        /// <summary>
        /// Fills in the desktop-image entry that pathInfo points to, so that width x height is
        /// shown on a target whose preferred size is preferedWidth x preferedHeight. Elements of
        /// modeInfo are changed in place. Nothing happens when the path has no desktop-image entry.
        /// An unknown scaling or an exception is only logged, and fields already written stay as
        /// they are. The default ForceUint32 means the scaling is read from the target's current
        /// state through DCGetScaling.
        /// </summary>
        private void PrepareDesktopImageInfo(DCPathInfo pathInfo, ref DCModeInfo[] modeInfo, int width, int height, int preferedWidth, int preferedHeight, DCScaling scaling = DCScaling.ForceUint32)
        {
            try
            {
                // sourceMode holds the target mode index; the Identity branch uses it to reach
                // targetVideoSignalInfo.
                uint sourceMode = pathInfo.targetInfo.targetModeIdx;
                uint desktopMode = pathInfo.targetInfo.desktopModeIdx;

                // The index is used only when it is not 0xFFFF and the entry is a desktop-image
                // record, so no other kind of mode entry is overwritten.
                if (desktopMode != 0xFFFF && modeInfo[desktopMode].infoType == DCModeInfoType.DesktopImage)
                {
                    int originalWidth = preferedWidth, originalHeight = preferedHeight;

                    if (scaling == DCScaling.ForceUint32)
                    {
                        scaling = DCGetScaling((int)pathInfo.targetInfo.id);
                    }

                    // The source size is set to the preferred size, and clip and region both start
                    // as the full width x height. The branches below rewrite only the region, or,
                    // for Identity, the target timing.
                    modeInfo[desktopMode].desktopImageInfo.PathSourceSize.x = originalWidth;
                    modeInfo[desktopMode].desktopImageInfo.PathSourceSize.y = originalHeight;

                    modeInfo[desktopMode].desktopImageInfo.DesktopImageClip.top = 0;
                    modeInfo[desktopMode].desktopImageInfo.DesktopImageClip.left = 0;
                    modeInfo[desktopMode].desktopImageInfo.DesktopImageClip.bottom = height;
                    modeInfo[desktopMode].desktopImageInfo.DesktopImageClip.right = width;

                    modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top = 0;
                    modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left = 0;
                    modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.bottom = height;
                    modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.right = width;

                    // Stretched puts the region at the origin with the preferred size.
                    if (scaling == DCScaling.Stretched)
                    {
                        modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top = 0;
                        modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left = 0;
                        modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.right = originalWidth;
                        modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.bottom = originalHeight;
                    }
                    else if (scaling == DCScaling.Centered)
                    {
                        // For Centered, when the preferred size is smaller on both axes, the
                        // region is the preferred size at the origin. Otherwise, each axis where
                        // the preferred size is at least the mode size is offset by half the
                        // difference. Example: a preferred width of 1920 and a mode width of 1280
                        // give left 320 and right 1600.
                        if (originalWidth < width && originalHeight < height)
                        {
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top = 0;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left = 0;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.right = originalWidth;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.bottom = originalHeight;
                        }
                        else if (originalHeight < height)
                        {
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left = (int)((originalWidth - width) / 2);
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.right = modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left + width;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top = 0;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.bottom = originalHeight;
                        }
                        else if (originalWidth < width)
                        {
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left = 0;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.right = originalWidth;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top = (int)((originalHeight - height) / 2);
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.bottom = modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top + height;
                        }
                        else
                        {
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left = (int)((originalWidth - width) / 2);
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.right = modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left + width;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top = (int)((originalHeight - height) / 2);
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.bottom = modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top + height;
                        }
                    }
                    else if (scaling == DCScaling.Aspectratiocenteredmax)
                    {
                        // cxAdj is the mode width scaled by the height ratio, and cyAdj is the
                        // mode height scaled by the width ratio. Comparing the cross-multiplied
                        // leftovers picks which axis gets bars. Example: preferred 1920x1080 and
                        // mode 1024x768 give cxAdj = cyAdj = 1440. The numerator, 518400, is above
                        // the denominator, -691200, so the region becomes left 240, right 1680,
                        // top 0, bottom 1080.
                        double widthScale = (double)originalWidth / width;
                        double heightScale = (double)originalHeight / height;

                        double cxAdj = width * heightScale;
                        double cyAdj = height * widthScale;

                        double numerator = (originalWidth - cxAdj) * originalHeight;
                        double denominator = originalWidth * (originalHeight - cyAdj);

                        if (numerator > denominator)
                        {
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left = (int)((originalWidth - cxAdj) / 2);
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top = 0;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.right = (int)(modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left + cxAdj);
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.bottom = originalHeight;
                        }
                        else
                        {
                            // Otherwise the region spans the full preferred width and is centred
                            // vertically by half the unused height.
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.left = 0;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top = (int)((originalHeight - cyAdj) / 2);
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.right = originalWidth;
                            modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.bottom = (int)(modeInfo[desktopMode].desktopImageInfo.DesktopImageRegion.top + cyAdj);
                        }
                    }
                    else if (scaling == DCScaling.Identity)
                    {
                        // Identity leaves the region at full size. Instead it asks for timing that
                        // drives width x height at the target's current refresh rate and
                        // interlacing.
                        int nRefreshRate = CalculateRefreshRate(modeInfo[sourceMode].targetMode.targetVideoSignalInfo, pathInfo.targetInfo.outputTechnology);
                        DCVideoSignalInfo? vDCSignalInfo = GetTimingData((int)pathInfo.targetInfo.id, width, height, nRefreshRate, pathInfo.targetInfo.scanLineOrdering == DCScanLineOrdering.Interlaced);

                        // GetTimingData is tried first and the escape interface's GetDisplayTiming
                        // second; if neither returns timing, the target mode keeps its old timing.
                        if (vDCSignalInfo.HasValue)
                        {
                            // The existing scan-line ordering is saved and written back, so the
                            // copied timing does not change it.
                            DCScanLineOrdering scanlineOrdering = modeInfo[sourceMode].targetMode.targetVideoSignalInfo.ScanLineOrdering;
                            modeInfo[sourceMode].targetMode.targetVideoSignalInfo = vDCSignalInfo.Value;
                            modeInfo[sourceMode].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanlineOrdering;
                        }
                        else
                        {
                            EscapeCall escapeCall = new EscapeCall();
                            IEscapeInterface escapeInterface = escapeCall.GetEscapeInterface((int)pathInfo.targetInfo.id);
                            if (escapeInterface != null)
                            {
                                DCVideoSignalInfo? getDpcdTimings = escapeInterface.GetDisplayTiming((int)pathInfo.targetInfo.id, width, height, nRefreshRate, pathInfo.targetInfo.scanLineOrdering == DCScanLineOrdering.Interlaced);

                                if (getDpcdTimings.HasValue)
                                {
                                    DCScanLineOrdering scanlineOrdering = modeInfo[sourceMode].targetMode.targetVideoSignalInfo.ScanLineOrdering;
                                    modeInfo[sourceMode].targetMode.targetVideoSignalInfo = getDpcdTimings.Value;
                                    modeInfo[sourceMode].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanlineOrdering;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Clip and region fields written above stay in modeInfo even though this
                        // branch gives up.
                        LoggingServices.Instance.WriteLine<DisplayInfo>("PrepareDesktopImageInfo: Invalid Scaling Option", LogLevel.Error);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("PrepareDesktopImageInfo: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return;
            }
        }

        /// <summary>
        /// Wraps DCIdentifyQDCScaling and returns Identity if it throws, so a failure reads as
        /// Identity.
        /// </summary>
        private DCScaling DCGetScaling(int displayID)
        {
            DCScaling Scaling;
            try
            {
                Scaling = DCIdentifyQDCScaling(displayID);
            }
            catch (Exception ex)
            {
                Scaling = DCScaling.Identity;
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return Scaling;
        }

        /// <summary>
        /// Narrows currentSupportedScaling for the active path whose display matches
        /// adapter.displayUID. If the query, the path lookup, the preferred mode or the
        /// desktop-image entry is missing, the input comes back unchanged. Assigning
        /// MaintainDisplayScaling or MaintainAspectRatio replaces every other flag.
        /// CustomizeAspectRatio is added only when the escape interface reports custom scaling as
        /// supported.
        /// </summary>
        private ScalingType GetSupportedScaling(DisplayAdapter adapter, ScalingType currentSupportedScaling, DriverModeTable driverModes)
        {
            ScalingType scaling = currentSupportedScaling;

            //Retrieve active source and target H and V res and refresh rate
            DCPathInfo[] pathInfo = new DCPathInfo[1];
            // Both arrays are passed by ref below, so GetDisplayConfig may replace these
            // one-element arrays.
            DCModeInfo[] modeInfo = new DCModeInfo[1];
            QueryDisplayFlags displayFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;

            if ((uint)GetDisplayConfig(displayFlags, ref pathInfo, ref modeInfo) == 0)
            {
                int pathIndex = GetPathIndex(adapter.displayUID, pathInfo);

                if (pathIndex != -1)
                {
                    DisplayMode? targetDisplayMode = GetTargetPreferredMode(pathInfo[pathIndex].targetInfo);

                    if (targetDisplayMode != null)
                    {
                        CustomScaling customScaling = null;
                        IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(adapter.adapterID);
                        if (escapeInterface != null)
                        {
                            customScaling = escapeInterface.GetCustomScaling(adapter.displayUID);
                        }

                        int originalWidth = targetDisplayMode.Value.Width, originalHeight = targetDisplayMode.Value.Height;
                        // For an orientation that IsPortrait accepts, the preferred width and
                        // height are swapped before the comparisons below.
                        if (IsPortrait(targetDisplayMode.Value.Orientation))
                        {
                            originalWidth = targetDisplayMode.Value.Height;
                            originalHeight = targetDisplayMode.Value.Width;
                        }

                        uint sourceMode = pathInfo[pathIndex].sourceInfo.sourceModeIdx;
                        uint targetMode = pathInfo[pathIndex].targetInfo.targetModeIdx;
                        uint desktopMode = pathInfo[pathIndex].targetInfo.desktopModeIdx;

                        if (desktopMode != 0xFFFF && modeInfo[desktopMode].infoType == DCModeInfoType.DesktopImage)
                        {
                            DCSourceMode currentSourceMode = modeInfo[sourceMode].sourceMode;
                            DCVideoSignalInfo currentSignalInfo = modeInfo[targetMode].targetMode.targetVideoSignalInfo;

                            // A source size equal to the active signal size means the image is not
                            // being scaled, and this branch applies only if MaintainDisplayScaling
                            // was offered. Example: source, active and preferred sizes all
                            // 1920x1080 narrow the result to MaintainDisplayScaling, plus
                            // CustomizeAspectRatio when it is supported.
                            if (currentSourceMode.width == currentSignalInfo.activeSize.cx && currentSourceMode.height == currentSignalInfo.activeSize.cy && scaling.HasFlag(ScalingType.MaintainDisplayScaling))
                            {
                                if (currentSourceMode.width == originalWidth && currentSourceMode.height == originalHeight)
                                {
                                    scaling = ScalingType.MaintainDisplayScaling;

                                    if (customScaling != null && customScaling.bSupported)
                                    {
                                        scaling |= ScalingType.CustomizeAspectRatio;
                                    }
                                }
                                else
                                {
                                    bool bIsModePresentInDesktopInfo = false;
                                    // When the source matches the active size but not the
                                    // preferred size, the driver's mode table is searched for a
                                    // mode with timing info at the preferred size, current refresh
                                    // rate and interlacing. Only when no such mode exists is the
                                    // result cut to MaintainDisplayScaling. If the table is
                                    // invalid or a mode is found, the flags stay as given.
                                    if (driverModes.validModes)
                                    {
                                        int nDisplayRefreshRate = CalculateRefreshRate(modeInfo[targetMode].targetMode.targetVideoSignalInfo, pathInfo[pathIndex].targetInfo.outputTechnology);
                                        bool bDisplayAsInterlaced = pathInfo[pathIndex].targetInfo.scanLineOrdering == DCScanLineOrdering.Interlaced;

                                        foreach (var mode in driverModes.ModeTable)
                                        {
                                            if (mode.usSourceX == originalWidth &&
                                                mode.usSourceY == originalHeight &&
                                                mode.usRefreshRate == nDisplayRefreshRate &&
                                                mode.bInterlaced == bDisplayAsInterlaced &&
                                                mode.bHasTimingInfo)
                                            {
                                                bIsModePresentInDesktopInfo = true;
                                                break;
                                            }
                                        }

                                        if (bIsModePresentInDesktopInfo == false)
                                        {
                                            scaling = ScalingType.MaintainDisplayScaling;

                                            if (customScaling != null && customScaling.bSupported)
                                            {
                                                scaling |= ScalingType.CustomizeAspectRatio;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Here the image is scaled, or MaintainDisplayScaling was not
                                // offered. A source equal to the preferred size narrows the result
                                // to MaintainAspectRatio, and supported custom scaling is added in
                                // every case of this branch.
                                if (currentSourceMode.width == originalWidth && currentSourceMode.height == originalHeight)
                                {
                                    scaling = ScalingType.MaintainAspectRatio;
                                }

                                if (customScaling != null && customScaling.bSupported)
                                {
                                    scaling |= ScalingType.CustomizeAspectRatio;
                                }
                            }
                        }
                    }
                }
            }

            return scaling;
        }

        /// <summary>
        /// Returns the scaling stored on the display's active path unless it is Identity. For
        /// Identity, it inspects the desktop image rectangles to check whether scaling is applied
        /// anyway. Each heuristic that fits increments identityMatch, and a heuristic's result is
        /// kept only when exactly one fits. Exceptions are logged and the current value of Scaling
        /// is returned.
        /// </summary>
        private DCScaling DCIdentifyQDCScaling(int displayID)
        {
            DCScaling Scaling = DCScaling.Identity;

            try
            {
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                int pathIndex = -1;
                QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;

                if ((uint)GetDisplayConfig(flags, ref pathInfo, ref modeInfo) == 0)
                {
                    pathIndex = GetPathIndex(displayID, pathInfo);
                    if (pathIndex != -1)
                    {
                        if (pathInfo[pathIndex].targetInfo.id == displayID)
                        {
                            Scaling = pathInfo[pathIndex].targetInfo.scaling;
                            if (Scaling != DCScaling.Identity)
                            {
                                return Scaling;
                            }
                        }
                    }
                }
                // Reached with Scaling still Identity: the query failed, no path matched, or the
                // stored scaling was Identity.
                if (Scaling == DCScaling.Identity)
                {
                    uint desktopMode = pathInfo[pathIndex].targetInfo.desktopModeIdx;

                    if (desktopMode != 0xFFFF)
                    {
                        DCDesktopImageInfo imageInfo = modeInfo[desktopMode].desktopImageInfo;

                        // A source size equal to the clip's right and bottom edges means the
                        // desktop is shown unscaled, so Identity is confirmed.
                        if (imageInfo.PathSourceSize.x == imageInfo.DesktopImageClip.right && imageInfo.PathSourceSize.y == imageInfo.DesktopImageClip.bottom)
                        {
                            return DCScaling.Identity;
                        }

                        uint identityMatch = 0;

                        double wRegion = imageInfo.DesktopImageRegion.right - imageInfo.DesktopImageRegion.left;
                        double wClip = imageInfo.DesktopImageClip.right - imageInfo.DesktopImageClip.left;
                        double hRegion = imageInfo.DesktopImageRegion.bottom - imageInfo.DesktopImageRegion.top;
                        double hClip = imageInfo.DesktopImageClip.bottom - imageInfo.DesktopImageClip.top;

                        // in these conditions, the ratio could end up being Inf or NaN
                        if (hRegion < double.Epsilon || hClip < double.Epsilon)  //Check if hRegion,hClip is Zero, double.Epsilon =  smallest +ive double value
                        {
                            LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetScaling: Values became 0 which shouldn't have", LogLevel.Error);
                            return Scaling;
                        }

                        // First heuristic: a region starting at the origin counts as Stretched.
                        if (imageInfo.DesktopImageRegion.left == 0 && imageInfo.DesktopImageRegion.top == 0)
                        {
                            Scaling = DCScaling.Stretched;
                            identityMatch++;
                        }
                        // Second heuristic: the region and clip width-to-height ratios, multiplied
                        // by ten and truncated, must match, and the region must touch the left or
                        // top edge. Example: clip 1024x768 and region left 240, top 0, 1440 wide,
                        // 1080 high both give 13. With only this heuristic fitting, the result is
                        // Aspectratiocenteredmax.
                        if ((uint)(wRegion / hRegion * 10) == (uint)(wClip / hClip * 10))
                        {
                            if (imageInfo.DesktopImageRegion.left == 0 || imageInfo.DesktopImageRegion.top == 0)
                            {
                                Scaling = DCScaling.Aspectratiocenteredmax;
                                identityMatch++;
                            }
                        }
                        // Third heuristic: clip and region sizes within one representable double
                        // of each other count as Centered.
                        if (CheckDiff(wClip, wRegion, 1) && CheckDiff(hClip, hRegion, 1))
                        {
                            Scaling = DCScaling.Centered;
                            identityMatch++;
                        }

                        // With no match, or with several, the source-versus-clip test is repeated,
                        // and otherwise DCGetDatabaseScaling decides. A region at the origin with
                        // the clip's aspect ratio is one case that fits two heuristics.
                        if (identityMatch != 1)
                        {
                            Scaling = (imageInfo.PathSourceSize.x == imageInfo.DesktopImageClip.right && imageInfo.PathSourceSize.y == imageInfo.DesktopImageClip.bottom) ? DCScaling.Identity : DCGetDatabaseScaling(displayID);
                        }
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetScaling: Values became 0 which shouldn't have", LogLevel.Error);
                        return Scaling;
                    }
                    return Scaling;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return Scaling;
        }

        /// <summary>
        /// Treats two doubles as equal when their bit patterns, read as 64-bit integers, differ by
        /// at most max_diff. For finite values of the same sign, this means they are at most that
        /// many representable steps apart. Values of opposite sign match only when their difference
        /// is below double.Epsilon, as with positive and negative zero. Example: 1920.0 and 1920.0
        /// give a distance of 0 and match, while 1920.0 and 1919.0 are far apart in bits and do
        /// not.
        /// </summary>
        private bool CheckDiff(double val1, double val2, int max_diff)
        {
            long ai = BitConverter.DoubleToInt64Bits(val1);
            long bi = BitConverter.DoubleToInt64Bits(val2);
            // The arithmetic shift leaves -1 for a set sign bit and 0 otherwise, so this line
            // compares the two signs.
            if (ai >> 63 != bi >> 63)
            {
                //Handles case of two right values involving negative and positive zero
                if (Math.Abs(val1 - val2) < double.Epsilon)
                {
                    return true;
                }
                return false;
            }
            if (Math.Abs(ai - bi) <= max_diff)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the display's scaling in the configuration returned for the DatabaseCurrent
        /// flag rather than the active-path query. The first path whose target id equals displayID
        /// supplies the value. A failed query, no match or an exception yields Identity.
        /// </summary>
        private DCScaling DCGetDatabaseScaling(int displayID)
        {
            DCScaling Scaling = DCScaling.Identity;

            try
            {
                DCTopologyId windowsTopologyID = DCTopologyId.None;
                QueryDisplayFlags flags = QueryDisplayFlags.DatabaseCurrent;
                DCPathInfo[] pathInfo = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];

                if ((uint)GetDisplayConfig(flags, ref pathInfo, ref modeInfo, ref windowsTopologyID) == 0)
                {
                    foreach (DCPathInfo path in pathInfo)
                    {
                        DCPathInfo pathInf = path;
                        DCPathTargetInfo targetInfo = pathInf.targetInfo;
                        if (targetInfo.id == displayID)
                        {
                            Scaling = pathInf.targetInfo.scaling;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetDatabaseScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return Scaling;
        }
    }
}
