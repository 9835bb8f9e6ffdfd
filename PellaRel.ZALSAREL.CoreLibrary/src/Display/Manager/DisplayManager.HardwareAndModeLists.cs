/*
 * Builds display mode lists and per-adapter hardware details for DisplayManager. Adapters,
 * monitors and modes are enumerated with the Win32 EnumDisplayDevices and EnumDisplaySettings
 * calls. Mode records from the OS, from EDID data and from the driver mode table are converted
 * into Model.DisplayMode values with shared defaults and filtered against minimum (and optionally
 * maximum) sizes. SetDeviceCoreInfo fills intelAdapter, displayUID and monitorType, which
 * SetIntelAdapterProperties then reads, so it must run first for an adapter. Portrait handling is
 * a width/height swap throughout, and most methods log exceptions and return partial or default
 * results instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Display.Collage;
using PellaRel.ZALSAREL.CoreLibrary.Display.Color;
using PellaRel.ZALSAREL.CoreLibrary.Display.EDID;
using PellaRel.ZALSAREL.CoreLibrary.Display.GeneralSettings;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using Newtonsoft.Json;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        #region private methods
        /// <summary>
        /// Rewrites one adapter's ModeTable so every non-square mode matches the current rotation:
        /// landscape orientations keep width &gt; height and portrait orientations keep height &gt;
        /// width. For example, with Rotate90 a 1920x1080 entry becomes 1080x1920, while with
        /// Identity it stays as is. An exception raised for a bad index is caught and logged, so
        /// nothing reaches the caller.
        /// </summary>
        private void SwapAdapterResolutions(ref List<Model.DisplayAdapter> adapters, int index)
        {
            try
            {
                if (adapters.Count >= index)
                {
                    DCRotation orientation = adapters[index].CurrentMode.Orientation;
                    // Identity and Rotate180 count as landscape; any other rotation is treated as
                    // portrait.
                    bool originalMode = orientation == DCRotation.Identity || orientation == DCRotation.Rotate180;
                    List<Model.DisplayMode> adapterModes = new List<Model.DisplayMode>();
                    foreach (Model.DisplayMode mode in adapters[index].ModeTable)
                    {
                        Model.DisplayMode temp = mode;
                        // Swaps only modes whose shape disagrees with the orientation; square
                        // modes and modes already in the right shape are added unchanged.
                        if (((temp.Width > temp.Height) && !originalMode) || ((temp.Height > temp.Width) && originalMode))
                        {
                            int height = mode.Height;
                            temp.Height = mode.Width;
                            temp.Width = height;
                        }
                        adapterModes.Add(temp);
                    }

                    // The new entries are gathered in a separate list and copied back only after
                    // the loop, because changing ModeTable while the foreach enumerates it would
                    // throw.
                    adapters[index].ModeTable.Clear();
                    adapters[index].ModeTable.AddRange(adapterModes);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("index");
                }
            }
            catch (Exception ex)
            {
                // InnerException is often null; the null-conditional call then yields null, which
                // string concatenation treats as empty.
                LoggingServices.Instance.WriteLine<DisplayInfo>("SwapAdapterResolutions:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// Returns a sort key for a display. Wireless is tested first, so a wireless display gets
        /// 10000 even on a non-Intel adapter. Every other non-Intel display gets 0. Intel displays
        /// get 1 (Internal) through 5 (HDMI), and any other Intel output type shares 10000 with
        /// wireless.
        /// </summary>
        private int GetPriorityOrder(DCVideoOutputTechnology monitorType, bool intelDisplay, bool isWireless)
        {
            if (isWireless)
            {
                return 10000;
            }
            else if (!intelDisplay)
            {
                return 0;
            }
            else
            {
                switch (monitorType)
                {
                    case DCVideoOutputTechnology.Hd15:
                        return 2;
                    case DCVideoOutputTechnology.Dvi:
                        return 3;
                    case DCVideoOutputTechnology.DisplayportExternal:
                        return 4;
                    case DCVideoOutputTechnology.Hdmi:
                        return 5;
                    case DCVideoOutputTechnology.Internal:
                        return 1;
                    default:
                        return 10000;
                }
            }
        }

        private void DumpDisplayInfomation()
        {
        }

        private void SetHWProperties(ref DisplayAdapter displayAdapter, DCAdapterName targetAdapterName)
        {
            // The assignment inside the condition both stores the Miracast flag and tests it.
            // Wireless displays return here, so their vendor, device and revision IDs are left as
            // they were.
            if (displayAdapter.Miracast = IsWirelessDisplay(targetAdapterName.AdapterDevicePath))
            {
                return;
            }
            // All three IDs are read from the same adapter device path.
            displayAdapter.HWVendorID = GetVendorID(targetAdapterName.AdapterDevicePath);
            displayAdapter.HWDeviceID = GetDeviceID(targetAdapterName.AdapterDevicePath);
            displayAdapter.HWRevisionID = GetRevisionID(targetAdapterName.AdapterDevicePath);
        }

        /// <summary>
        /// Depends on intelAdapter, displayUID and monitorType having been set by
        /// SetDeviceCoreInfo. overwrite is passed only to the color feature initialisation.
        /// </summary>
        private void SetIntelAdapterProperties(ref DisplayAdapter displayAdapter, bool overwrite = false)
        {
            if (displayAdapter.intelAdapter)
            {
                displayAdapter.displayColor = DisplayColor.InitDisplayColorFeatures(displayAdapter.displayUID, displayAdapter.monitorType, overwrite);
                displayAdapter.monitorFeatures = DisplayConnector.InitConnectorFeatures(displayAdapter.displayUID, displayAdapter.monitorType);
                displayAdapter.collageMode = DisplayCollageMode.GetCollagePayload(displayAdapter);
                // Collage is reported as neither available nor enabled on internal panels,
                // whatever GetCollagePayload returned.
                if (displayAdapter.monitorType == DCVideoOutputTechnology.Internal)
                {
                    displayAdapter.collageMode.Available = false;
                    displayAdapter.collageMode.Enabled = false;
                }
                displayAdapter.Sharpness = GeneralSettings.GeneralSettings.GetSharpness(displayAdapter.displayUID);
                return;
            }
            else
            {
                // Non-Intel adapters only get an unavailable collage payload; their color,
                // connector features and sharpness are not touched.
                displayAdapter.collageMode = new CollageModePayload(false);
                displayAdapter.collageMode.Available = false;
            }
        }

        /// <summary>
        /// Verify the current mode supported scaling with mode table.
        /// </summary>
        /// <param name="displayAdapter"> Display Adapter </param>
        private void SetCurrentModeSupportedScaling(ref DisplayAdapter displayAdapter)
        {
            // Width, height and refresh rate of the current mode are the key used to find its
            // entry in the mode table.
            int width = displayAdapter.CurrentMode.Width;
            int height = displayAdapter.CurrentMode.Height;
            int refRate = displayAdapter.CurrentMode.RefreshRate;

            Model.DisplayMode[] currentModes = displayAdapter.ModeTable.Where(x => x.Width == width && x.Height == height && x.RefreshRate == refRate).ToArray();
            if (currentModes.Length > 0)
            {
                // Uses the first matching entry's scaling flags, filtered by GetSupportedScaling
                // against the driver modes.
                displayAdapter.CurrentMode.SupportedScaling = GetSupportedScaling(displayAdapter, currentModes[0].SupportedScaling, displayAdapter.driverModes);
                if (displayAdapter.monitorType == DCVideoOutputTechnology.Internal)
                {
                    // Clears only the full-screen bit for internal panels. This happens only when
                    // a matching table entry exists, not in the fallback branch below.
                    displayAdapter.CurrentMode.SupportedScaling &= ~(ScalingType.ScaleFullScreen);
                }
            }
            else
            {
                // When the current mode is not in the table, the check starts from the three
                // default scaling flags.
                displayAdapter.CurrentMode.SupportedScaling = GetSupportedScaling(displayAdapter, ScalingType.CenterImage | ScalingType.ScaleFullScreen | ScalingType.MaintainAspectRatio, displayAdapter.driverModes);
            }
            // If the active scaling is not among the supported flags, it falls back to
            // Aspectratiocenteredmax, so CurrentMode never keeps an unsupported scaling.
            if (false == IsScalingSupported(displayAdapter.CurrentMode.SupportedScaling, displayAdapter.CurrentMode.Scaling))
            {
                displayAdapter.CurrentMode.Scaling = DCScaling.Aspectratiocenteredmax;
            }
        }

        /// <summary>
        /// Fills an adapter's identity from a display path: connector index, IDs, UID, monitor
        /// type, monitor name and OS source device name.
        /// </summary>
        private void SetDeviceCoreInfo(ref DisplayAdapter displayAdapter, DCPathInfo path, bool intelAdapter)
        {
            displayAdapter.intelAdapter = intelAdapter;
            DCTargetDeviceName targetInfo = DCGetTargetDeviceInfo(path.targetInfo);
            displayAdapter.deviceIndex = targetInfo.connectorInstance;

            displayAdapter.pathInfo = path;
            // Keeps only the low 24 bits of the target id; for example 0x12345678 gives 0x345678.
            displayAdapter.targetID = (int)(path.targetInfo.id & 0x00FFFFFF);
            displayAdapter.adapterID = path.targetInfo.adapterId;
            displayAdapter.displayUID = GetDisplayUid(targetInfo.monitorDevicePath);
            // A UID of -1 means no UID could be derived from the monitor device path, so the full,
            // unmasked target id is used instead.
            if (displayAdapter.displayUID == -1)
            {
                displayAdapter.displayUID = (int)path.targetInfo.id;

            }

            // Getting monitor type here. For intel graphics, we override it with more accurate 
            // information provided by the API below, for clarity in use within the code for
            // platform specific decisions
            displayAdapter.monitorType = path.targetInfo.outputTechnology;
            // The OS-reported type stays in place unless the adapter is Intel and an escape
            // interface can be obtained for this UID.
            if (displayAdapter.intelAdapter)
            {
                // GenCore is set only for Intel adapters.
                displayAdapter.GenCore = PlatformCapability.GetCoreFamily(displayAdapter.adapterID);
                IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(displayAdapter.displayUID);
                if (escapeInterface != null)
                {
                    displayAdapter.monitorType = escapeInterface.GetConnectorInfo(displayAdapter.displayUID);
                }
            }

            // Override the monitor type, Windows report seems wrong for internal panels that
            // go over LVDS, eDP, DP-MST high bandwidth, DP or DVO connections
            if (path.targetInfo.outputTechnology == DCVideoOutputTechnology.Internal ||
                path.targetInfo.outputTechnology == DCVideoOutputTechnology.DisplayportEmbedded ||
                path.targetInfo.outputTechnology == DCVideoOutputTechnology.UdiEmbedded)
            {
                // This runs after the escape-interface query, so for these three output types it
                // also overrides the Intel driver's answer.
                displayAdapter.monitorType = DCVideoOutputTechnology.Internal;
            }
            displayAdapter.monitorName = GetMonitorName(displayAdapter.pathInfo.targetInfo);
            displayAdapter.OSDeviceName = GetSourceName(path.sourceInfo);
        }

        #endregion
        /// <summary>
        /// Validate custom mode
        /// </summary>
        public DispModeError CheckCustomModeParameters(int dipslayID, ushort width, ushort height, ushort refreshRate)
        {
            // Checks run in order and the first failure returns BadParam at once; reaching the end
            // returns Successful.
            DispModeError retStatus = DispModeError.Successful;
            try
            {
                // Limitation of 640xX and 480xX,only in landscape
                if (height < MIN_HEIGHT_SUPPORTED) return DispModeError.BadParam;
                // Limitation of 640xX and 480xX,only in landscape
                if (width < MIN_WIDTH_SUPPORTED) return DispModeError.BadParam;
                // A zero rate is rejected explicitly as well as anything outside MIN_RR..MAX_RR.
                if (refreshRate == 0 || refreshRate < MIN_RR || refreshRate > MAX_RR) return DispModeError.BadParam;
                // Resolution must be multiple of 2
                if (width % 2 != 0) return DispModeError.BadParam;
                // Resolution must be multiple of 2
                if (height % 2 != 0) return DispModeError.BadParam;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CheckCustomModeParameters. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return retStatus;
        }

        /// <summary>
        /// Same size and evenness checks as the overload above, without any refresh-rate check. For
        /// example, a width of 1365 fails because it is odd.
        /// </summary>
        public DispModeError CheckCustomModeParameters(int dipslayID, ushort width, ushort height)
        {
            try
            {
                if (height < MIN_HEIGHT_SUPPORTED) return DispModeError.BadParam;
                if (width < MIN_WIDTH_SUPPORTED) return DispModeError.BadParam;
                if (width % 2 != 0) return DispModeError.BadParam;
                if (height % 2 != 0) return DispModeError.BadParam;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CheckCustomModeParameters. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return DispModeError.Successful;
        }

        /// <summary>
        /// Only Rotate90 and Rotate270 count as portrait; Identity, Rotate180 and any other value
        /// return false.
        /// </summary>
        public bool IsPortrait(DCRotation orientation)
        {
            if (orientation == DCRotation.Rotate90 || orientation == DCRotation.Rotate270)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With a null device name, EnumDisplayDevices enumerates graphics adapters by index until
        /// it returns false. cb must hold the structure size before the first call, as the Win32
        /// API requires.
        /// </summary>
        public List<DISPLAY_DEVICE> GetGraphicsAdapters()
        {
            List<DISPLAY_DEVICE> adapters = new List<DISPLAY_DEVICE>();
            try
            {
                int devNum = 0;
                DISPLAY_DEVICE d = new DISPLAY_DEVICE();
                d.cb = Marshal.SizeOf(d);
                while (NativeMethods.EnumDisplayDevices(null, devNum, ref d, 0))
                {
                    adapters.Add(d);
                    devNum++;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetGraphicsAdapters: Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }

            return adapters;
        }

        /// <summary>
        /// Passing an adapter name makes EnumDisplayDevices enumerate the monitors attached to that
        /// adapter, using the same index loop as GetGraphicsAdapters.
        /// </summary>
        public List<DISPLAY_DEVICE> GetMonitors(string graphicsAdapter)
        {
            List<DISPLAY_DEVICE> monitors = new List<DISPLAY_DEVICE>();
            try
            {
                int devNum = 0;
                DISPLAY_DEVICE displayDevice = new DISPLAY_DEVICE();
                displayDevice.cb = Marshal.SizeOf(displayDevice);
                while (NativeMethods.EnumDisplayDevices(graphicsAdapter, devNum, ref displayDevice, 1))
                {
                    monitors.Add(displayDevice);
                    devNum++;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetMonitors. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }

            return monitors;
        }
        /// <summary>
        /// Asks EnumDisplaySettings for mode 0, 1, 2 … and stops at the first index for which it
        /// returns 0. Every mode is kept, duplicates included.
        /// </summary>
        public List<DEVMODE> GetDeviceModes(string graphicsAdapter)
        {
            List<DEVMODE> modes = new List<DEVMODE>();
            try
            {
                Int32 modeNum = 0;
                DEVMODE displaySetting = new DEVMODE();
                while (NativeMethods.EnumDisplaySettings(graphicsAdapter, modeNum, ref displaySetting) != 0)
                {
                    modes.Add(displaySetting);
                    modeNum++;
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetDeviceModes. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return modes;

        }

        /// <summary>
        /// Meaningful only right after a native call whose import sets the last error; any later
        /// native call can overwrite the value.
        /// </summary>
        public int GetLastError()
        {
            return Marshal.GetLastWin32Error();
        }

        /// <summary>
        /// Minimums are defined for landscape, so a portrait size is swapped before comparing. For
        /// example, portrait 1080x1920 is checked as 1920 wide and 1080 high.
        /// </summary>
        public bool MeetsMinWidthAndHeight(int width, int height, bool bPortrait)
        {
            bool bCheck = false;

            if (bPortrait)
            {
                int temp = width;
                width = height;
                height = temp;
            }
            if (width >= MIN_WIDTH_SUPPORTED && height >= MIN_HEIGHT_SUPPORTED)
            {
                bCheck = true;
            }

            return bCheck;

        }

        /// <summary>
        /// Copies a DEVMODE into a DisplayMode. Orientation is always Identity here, while
        /// PortraitMode comes from the DEVMODE orientation.
        /// </summary>
        private Model.DisplayMode OSModeToDisplayMode(string deviceName, int displayUID, DEVMODE mode, LUID adapterId)
        {
            Model.DisplayMode osMode = new Model.DisplayMode();
            try
            {
                osMode.DeviceName = deviceName;
                osMode.DisplayUID = displayUID;
                osMode.AdapterId = adapterId;
                osMode.Width = mode.dmPelsWidth;
                osMode.Height = mode.dmPelsHeight;
                osMode.RefreshRate = mode.dmDisplayFrequency;
                osMode.BitsPerPixel = mode.dmBitsPerPel;
                osMode.xPosition = mode.dmPosition.x;
                osMode.yPosition = mode.dmPosition.y;
                osMode.FixedOutput = (DisplayFixedOutput)mode.dmDisplayFixedOutput;
                osMode.Interlaced = false;
                if (mode.dmDisplayFlags.HasFlag(DMFlags.DM_INTERLACED))
                {
                    osMode.Interlaced = true;
                    // For interlaced modes the stored rate is recomputed with
                    // CalculateInterlacedRR, the same conversion GetOSModeList uses for its
                    // duplicate check.
                    osMode.RefreshRate = CalculateInterlacedRR(mode.dmDisplayFrequency);
                }
                osMode.Scaling = DCScaling.Identity;
                osMode.Orientation = DCRotation.Identity;
                osMode.PortraitMode = IsPortrait(mode.dmDisplayOrientation);
                osMode.SupportedScaling = ScalingType.CenterImage | ScalingType.ScaleFullScreen | ScalingType.MaintainAspectRatio;
                osMode.IsCustom = false;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CreateDisplayMode. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return osMode;
        }

        /// <summary>
        /// Builds a DisplayMode from an EDID entry, using 32 bpp, origin position and default fixed
        /// output.
        /// </summary>
        private Model.DisplayMode EDIDModeToDisplayMode(string deviceName, int displayUID, SupportedMode edidMode, bool bPortrait, LUID adapterId)
        {
            Model.DisplayMode edidDisplayMode = new Model.DisplayMode();
            try
            {
                edidDisplayMode.DeviceName = deviceName;
                edidDisplayMode.DisplayUID = displayUID;
                edidDisplayMode.AdapterId = adapterId;
                edidDisplayMode.RefreshRate = edidMode.RefreshRate;
                edidDisplayMode.BitsPerPixel = 32; // standard value
                edidDisplayMode.xPosition = 0;
                edidDisplayMode.yPosition = 0;
                edidDisplayMode.FixedOutput = DisplayFixedOutput.Default;
                edidDisplayMode.Interlaced = false;

                edidDisplayMode.Width = edidMode.Width;
                edidDisplayMode.Height = edidMode.Height;
                // The size is swapped for portrait, but PortraitMode is still set to false below.
                if (bPortrait)
                {
                    int temp = edidDisplayMode.Width;
                    edidDisplayMode.Width = edidDisplayMode.Height;
                    edidDisplayMode.Height = temp;
                }

                // Only the scan-line order sets Interlaced; the refresh rate is taken as reported,
                // without CalculateInterlacedRR.
                if (edidMode.bInterlaced == SCAN_LINE_ORDER.CUI_INTERLACED)
                {
                    edidDisplayMode.Interlaced = true;
                }
                edidDisplayMode.Scaling = DCScaling.Identity;
                edidDisplayMode.Orientation = DCRotation.Identity;
                edidDisplayMode.PortraitMode = false;
                edidDisplayMode.SupportedScaling = ScalingType.CenterImage | ScalingType.ScaleFullScreen | ScalingType.MaintainAspectRatio;
                edidDisplayMode.IsCustom = false;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("EDIDModeToDisplayMode. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }

            return edidDisplayMode;
        }

        /// <summary>
        /// Builds a DisplayMode from a driver mode-table entry, using the source size as width and
        /// height. AdapterId is not set here.
        /// </summary>
        private Model.DisplayMode DriverModeToDisplayMode(string deviceName, int displayUID, DriverModeInfo driverMode, bool bPortrait)
        {
            Model.DisplayMode driverDisplayMode = new Model.DisplayMode();
            try
            {
                driverDisplayMode.DeviceName = deviceName;
                driverDisplayMode.DisplayUID = displayUID;
                driverDisplayMode.RefreshRate = driverMode.usRefreshRate;
                driverDisplayMode.BitsPerPixel = 32; //Standard value, not used in driver mode table
                driverDisplayMode.xPosition = 0;
                driverDisplayMode.yPosition = 0;
                driverDisplayMode.FixedOutput = DisplayFixedOutput.Default;
                driverDisplayMode.Interlaced = false;
                driverDisplayMode.Width = driverMode.usSourceX;
                driverDisplayMode.Height = driverMode.usSourceY;
                if (bPortrait)
                {
                    int temp = driverDisplayMode.Width;
                    driverDisplayMode.Width = driverDisplayMode.Height;
                    driverDisplayMode.Height = temp;
                }

                if (driverMode.bInterlaced)
                {
                    driverDisplayMode.Interlaced = true;
                }
                driverDisplayMode.Scaling = DCScaling.Identity;
                driverDisplayMode.Orientation = DCRotation.Identity;
                driverDisplayMode.PortraitMode = false;
                driverDisplayMode.SupportedScaling = ScalingType.CenterImage | ScalingType.ScaleFullScreen | ScalingType.MaintainAspectRatio;

                // The driver's compensation bits are read as ScalingType flags.
                ScalingType featureFlags = (ScalingType)driverMode.usCompensation;

                // MaintainDisplayScaling and CustomizeAspectRatio are added only for progressive
                // modes. For example, an interlaced mode whose compensation bits include
                // MaintainDisplayScaling keeps just the three default flags.
                if (featureFlags.HasFlag(ScalingType.MaintainDisplayScaling) && !driverDisplayMode.Interlaced)
                {
                    driverDisplayMode.SupportedScaling |= ScalingType.MaintainDisplayScaling;
                }
                if (featureFlags.HasFlag(ScalingType.CustomizeAspectRatio) && !driverDisplayMode.Interlaced)
                {
                    driverDisplayMode.SupportedScaling |= ScalingType.CustomizeAspectRatio;
                }
                driverDisplayMode.IsCustom = false;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("DriverModeToDisplayMode. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }

            return driverDisplayMode;
        }

        /// <summary>
        /// A null driver ModeTable yields an empty list.
        /// </summary>
        private List<Model.DisplayMode> GetDriverModeList(string deviceName, int displayUID, DriverModeTable driverModes, bool bPortrait)
        {
            List<Model.DisplayMode> list = new List<Model.DisplayMode>();
            try
            {
                if (driverModes.ModeTable != null)
                {
                    foreach (DriverModeInfo driverMode in driverModes.ModeTable)
                    {
                        // The minimum check uses the driver's unswapped source size, unlike the OS
                        // list, which swaps for portrait before checking.
                        if (driverMode.usSourceX >= MIN_WIDTH_SUPPORTED && driverMode.usSourceY >= MIN_HEIGHT_SUPPORTED)
                        {
                            list.Add(DriverModeToDisplayMode(deviceName, displayUID, driverMode, bPortrait));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CreateDriverModeTable:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return list;
        }

        /// <summary>
        /// DisplayEDID returns JSON, which is deserialized to read SupportedModes. A null result or
        /// a missing mode list gives an empty list, and EDID modes are not filtered by minimum
        /// size.
        /// </summary>
        private List<Model.DisplayMode> GetEDIDModeList(string deviceName, int displayUID, bool bPortrait, LUID adapterId)
        {
            List<Model.DisplayMode> list = new List<Model.DisplayMode>();
            try
            {
                GeneralInformation generalInfo = JsonConvert.DeserializeObject<GeneralInformation>(DisplayEDID.GetDisplayInformation(displayUID, adapterId, false));
                if (generalInfo != null && generalInfo.SupportedModes != null)
                {
                    foreach (SupportedMode edidMode in generalInfo.SupportedModes)
                    {
                        list.Add(EDIDModeToDisplayMode(deviceName, displayUID, edidMode, bPortrait, adapterId));
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CreateEDIDModeTable:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return list;
        }

        private List<Model.DisplayMode> GetOSModeList(string deviceName, int displayUID, bool bPortrait, LUID adapterId)
        {
            List<Model.DisplayMode> list = new List<Model.DisplayMode>();
            // GetDeviceModes catches its own exceptions, so calling it outside the try still
            // cannot throw from the enumeration.
            var modeList = GetDeviceModes(deviceName);
            try
            {
                foreach (var mode in modeList)
                {
                    bool bInterlaced = false;
                    int refreshRate = mode.dmDisplayFrequency;
                    if (mode.dmDisplayFlags.HasFlag(DMFlags.DM_INTERLACED))
                    {
                        // The interlace-adjusted rate is used so that the duplicate key matches
                        // the RefreshRate that OSModeToDisplayMode stores.
                        refreshRate = CalculateInterlacedRR(refreshRate);
                        bInterlaced = true;
                    }
                    int width = mode.dmPelsWidth;
                    int height = mode.dmPelsHeight;
                    // The portrait flag swaps width and height only for this minimum check; the
                    // stored mode keeps the DEVMODE size.
                    if (MeetsMinWidthAndHeight(width, height, bPortrait))
                    {
                        //Create OS mode lists skipping duplicates.
                        if (!list.Where(x => x.Width == width && x.Height == height && x.RefreshRate == refreshRate && x.Interlaced == bInterlaced).Any())
                        {
                            // The first mode with a given width, height, rate and interlace flag
                            // wins. For example, 1920x1080@60 offered at both 32 and 16 bpp
                            // produces one entry, with the bit depth of whichever came first.
                            list.Add(OSModeToDisplayMode(deviceName, displayUID, mode, adapterId));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("CreateOSModeTable:" + ex.InnerException?.ToString() + ex.Message, LogLevel.Error, null, LogFilters.None);
            }
            return list;
        }
        /// <summary>
        /// Checks a size against the minimum constants and an optional maximum; in portrait, both
        /// the size and the maximum are swapped first.
        /// </summary>
        private bool ValidateMinMax(int width, int height, int maxWidth, int maxHeight, bool bPortrait)
        {
            if (bPortrait)
            {
                int temp = width;
                width = height;
                height = temp;

                temp = maxWidth;
                maxWidth = maxHeight;
                maxHeight = temp;
            }
            if (height < MIN_HEIGHT_SUPPORTED)
                return false;
            if (width < MIN_WIDTH_SUPPORTED)
                return false;

            // A maximum of 0 means no upper limit on that side. For example, 2560x1440 fails
            // against a 1920x1080 maximum but passes against 0x0, as long as it meets the
            // minimums.
            if (height > maxHeight && maxHeight != 0)
                return false;
            if (width > maxWidth && maxWidth != 0)
                return false;

            return true;
        }
    }
}
