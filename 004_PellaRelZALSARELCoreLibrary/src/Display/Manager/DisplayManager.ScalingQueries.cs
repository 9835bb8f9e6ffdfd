/*
 * Works out the scaling mode of one display target from the display configuration.
 * DCIdentifyQDCScaling queries the active paths and returns the target's reported scaling when it
 * is not Identity. Otherwise it infers stretched, aspect-ratio or centered scaling from the
 * desktop image region and clip rectangles. If not exactly one of those tests matches, it falls
 * back to DCGetDatabaseScaling, which reads the database-current configuration instead. CheckDiff
 * supports the centered test by comparing doubles through their bit patterns, and every query
 * returns Identity on failure.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Structs;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using height = PellaRel.ZALSAREL.CoreLibrary.Driver.Structs.Height;
using width = PellaRel.ZALSAREL.CoreLibrary.Driver.Structs.Width;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        private DCScaling DCIdentifyQDCScaling(int displayID)
        {
            // Identity is the result for every failure path, including a caught exception.
            DCScaling scaling = DCScaling.Identity;
            try
            {
                DCPathInfo[] pathInfoArray = new DCPathInfo[1];
                DCModeInfo[] modeInfoArray = new DCModeInfo[1];
                int index = -1;

                QueryDisplayFlags queryDisplayFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
                NativeMethods.WinError winError = GetDisplayConfig(queryDisplayFlags, ref pathInfoArray, ref modeInfoArray);
                if (winError == NativeMethods.WinError.ERROR_SUCCESS)
                {
                    index = GetPathIndex(displayID, pathInfoArray);
                    // The found index is checked against displayID again before its scaling is
                    // trusted.
                    if (index != -1 && pathInfoArray[index].targetInfo.id == displayID)
                    {
                        scaling = pathInfoArray[index].targetInfo.scaling;
                        if (scaling != DCScaling.Identity)
                        {
                            return scaling;
                        }
                    }
                }

                //Identity is the default state and will be obtained if no scaling has been changed....  
                if (scaling == DCScaling.Identity)
                {
                    // If no path matched, index is still -1 here, and the resulting exception is
                    // caught below, giving Identity.
                    uint index1 = pathInfoArray[index].targetInfo.desktopModeIdx;

                    // Any desktop mode index of 65535u takes the else branch, which logs and
                    // returns Identity.
                    if (index1 != 65535u)
                    {
                        DCDesktopImageInfo desktopInfo = modeInfoArray[index1].desktopImageInfo;
                        // The image clip filling the whole source size means no scaling, e.g.
                        // source 1920x1080 with clip right 1920 and bottom 1080.
                        if (desktopInfo.PathSourceSize.x == desktopInfo.DesktopImageClip.right && desktopInfo.PathSourceSize.y == desktopInfo.DesktopImageClip.bottom)
                        {
                            return DCScaling.Identity;
                        }

                        uint iOrCStretch = 0;

                        // The names do not match their contents: bottom and top hold the region
                        // and clip widths, and left and right hold the region and clip heights,
                        // e.g. region 0,0,2560,1440 and clip 0,0,1920,1080 give 2560, 1920, 1440,
                        // 1080.
                        double bottom = checked(desktopInfo.DesktopImageRegion.right - desktopInfo.DesktopImageRegion.left);
                        double top = checked(desktopInfo.DesktopImageClip.right - desktopInfo.DesktopImageClip.left);
                        double left = checked(desktopInfo.DesktopImageRegion.bottom - desktopInfo.DesktopImageRegion.top);
                        double right = checked(desktopInfo.DesktopImageClip.bottom - desktopInfo.DesktopImageClip.top);
                        // Guards the divisions by left and right in the aspect-ratio test.
                        if (left < Double.Epsilon || right < Double.Epsilon)
                        {
                            LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetScaling: Values became 0 which shouldn't have", LogLevel.Error);
                            return scaling;
                        }

                        if (desktopInfo.DesktopImageRegion.left == 0 && desktopInfo.DesktopImageRegion.top == 0)
                        {
                            scaling = DCScaling.Stretched;
                            iOrCStretch = checked(iOrCStretch + 1);
                        }

                        // Compares the width/height ratios truncated after multiplying by 10, so
                        // 2560/1440 and 1920/1080 both give 17 and count as equal; the checked
                        // cast throws, and is caught, if a ratio overflows uint.
                        if (checked((uint)((bottom / left) * 10) == (uint)((top / right) * 10)))
                        {
                            if (desktopInfo.DesktopImageRegion.left == 0 || desktopInfo.DesktopImageRegion.top == 0)
                            {
                                scaling = DCScaling.Aspectratiocenteredmax;
                                iOrCStretch = checked(iOrCStretch + 1);
                            }
                        }

                        // CheckDiff with 1 means the region and clip widths and heights are equal
                        // or adjacent doubles, so the image keeps its size, e.g. region
                        // 320,180,2240,1260 against clip 0,0,1920,1080.
                        if (CheckDiff(top, bottom, 1) && CheckDiff(right, left, 1))
                        {
                            scaling = DCScaling.Centered;
                            iOrCStretch = checked(iOrCStretch + 1);
                        }

                        // Exactly one matching test is accepted; a region at 0,0 with a matching
                        // ratio scores both Stretched and Aspectratiocenteredmax, giving 2.
                        // Because the same source-versus-clip match already returned Identity
                        // above, this resolves to DCGetDatabaseScaling.
                        if (iOrCStretch != 1)
                        {
                            scaling = desktopInfo.PathSourceSize.x == desktopInfo.DesktopImageClip.right && desktopInfo.PathSourceSize.y == desktopInfo.DesktopImageClip.bottom ? DCScaling.Identity : DCGetDatabaseScaling(displayID);
                        }
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetScaling: Values became 0 which shouldn't have", LogLevel.Error);
                        return scaling;
                    }

                    return scaling;
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return scaling;
        }

        /// <summary>
        /// Reinterprets each double as a 64-bit integer; for values of the same sign, the integer
        /// difference counts the representable doubles between them, so max_diff 1 accepts equal or
        /// neighbouring values.
        /// </summary>
        private bool CheckDiff(double val1, double val2, int max_diff)
        {
            long intValDouble1 = BitConverter.DoubleToInt64Bits(val1);
            long intValDouble2 = BitConverter.DoubleToInt64Bits(val2);

            // Differing sign bits make the integer distance meaningless, so such values match only
            // when their real difference is below Double.Epsilon, as with +0 and -0.
            if (intValDouble1 >> 63 != intValDouble2 >> 63)
            {
                if (Math.Abs(val1 - val2) < Double.Epsilon)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            long diff = Math.Abs(checked(intValDouble1 - intValDouble2));
            if (diff <= max_diff)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the scaling stored in the database-current configuration for the first path
        /// whose target id equals displayID, or Identity when the query fails, nothing matches, or
        /// an exception is caught.
        /// </summary>
        private DCScaling DCGetDatabaseScaling(int displayID)
        {
            DCScaling scaling = DCScaling.Identity;
            try
            {
                DCTopologyId topologyId = DCTopologyId.None;
                QueryDisplayFlags queryDisplayFlags = QueryDisplayFlags.DatabaseCurrent;
                DCPathInfo[] pathInfoArray = new DCPathInfo[1];
                DCModeInfo[] modeInfoArray = new DCModeInfo[1];
                NativeMethods.WinError winError = GetDisplayConfig(queryDisplayFlags, ref pathInfoArray, ref modeInfoArray, ref topologyId);

                if (winError == NativeMethods.WinError.ERROR_SUCCESS)
                {
                    foreach (var dcPathInfo in pathInfoArray)
                    {
                        var pathInfo = dcPathInfo;
                        var target = pathInfo.targetInfo;
                        if (target.id == displayID)
                        {
                            scaling = pathInfo.targetInfo.scaling;
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetDatabaseScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return scaling;
        }
    }
}
