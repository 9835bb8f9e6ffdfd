/*
 * Implements the legacy driver-escape interface for collage (multi-display spanning) and bezel
 * control, and answers adaptive sync, async compute and CFPS requests with fixed not-supported
 * results. Collage and bezel calls build an argument struct, take a header from GetDisplayHeader
 * and send it through DriverInterface<T>.InvokeDriverEscape on AdapterID; the driver's status and
 * its ulErr field decide the result. Enabling runs in a fixed order: turn collage on, derive
 * timings from the topology, clone displays, set an intermediate mode, then apply the collage
 * resolution. Disabling reverses it and restores extended mode. Bezel changes shift each path's
 * source offset before the same timing and apply steps run.
 */
using Microsoft.Win32;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Collage;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using System;
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    /// <summary>
    /// Driver Escape call class will hold all the Driver escape for an ASIC. 
    /// </summary>
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        #region local vars
        private const int CUI_ESC_ERROR_VRR_NO_ERROR = 1;
        /// <summary>
        /// Integer flag values for the driver's 0/1 fields; FALSE is the starting status in
        /// GetBezelStatus.
        /// </summary>
        private const int TRUE = 0x1;
        private const int FALSE = 0x0;
        private const int MAT_SIZE = 0x3;

        private ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS _HueSaturationCSC;
        #endregion

        // Registry values
        private const int GET_REG_VALUE = 0x1;
        /// <summary>
        /// The registry operation codes are separate bits (0x1, 0x10, 0x100), so they can be told
        /// apart when ORed together.
        /// </summary>
        private const int SET_REG_VALUE = 0x10;
        private const int SET_MEDIA_DWORD_VALUE = 0x100;

        /// <summary>
        /// 0xFFFF is the largest ushort value and is used here as the invalid escape version.
        /// </summary>
        private const ushort INVALID_ESCAPE_VERSION = 0xFFFF;
        private const ushort CUI_ESCAPE_VERSION = 2;
        private const ushort CUI_ESCAPE_FILE_VERSION = 1;

        /// <summary>
        /// Starts as null; nothing in this file assigns it.
        /// </summary>
        private PowerDataLegacy.PowerFeatures supportedFeatures = null;

        /// <summary>
        /// Always reports no adaptive sync display, whatever display ID is passed, including the
        /// default -1.
        /// </summary>
        public bool AdaptiveSyncDisplayPresent(int uDisplayID = -1)
        {
            return false;
        }

        /// <summary>
        /// Clears both flags before returning, so a caller that ignores the status still sees
        /// adaptive sync as unsupported and off.
        /// </summary>
        public NativeMethods.NTStatus GetAdaptiveSyncInfo(int displayID, LUID luid, ref Display.Model.AdaptiveSync vrrInfo)
        {
            vrrInfo.Supported = false;
            vrrInfo.VRREnable = false;
            return NativeMethods.NTStatus.NotSupported;
        }

        public NativeMethods.NTStatus SetAdaptiveSync(int displayID, bool bEnable)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        public NativeMethods.NTStatus SetAdaptiveSyncLowFPS(int displayID, bool bEnable)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        public NativeMethods.NTStatus SetAdaptiveSyncHighFPS(int displayID, bool bEnable)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// The async compute getter and setter are not handled on this path; the payload is left
        /// untouched.
        /// </summary>
        public NativeMethods.NTStatus GetASyncCompute(ref ASyncComputePayload asyncComputePayload)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        public NativeMethods.NTStatus SetASyncCompute(ASyncComputePayload asyncComputePayload)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        #region CFPS

        /// <summary>
        /// A null payload returns CommandFailed. Otherwise the payload is marked unsupported and
        /// disabled, and NotSupported is returned. If anything throws, the error is logged and
        /// NotSupported is still returned.
        /// </summary>
        public NativeMethods.NTStatus GetCFPS(ref CFPSPayload cfpsPayload)
        {
            try
            {
                if (cfpsPayload == null)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCFPS: CFPS data is Null", LogLevel.Error);
                    return NativeMethods.NTStatus.CommandFailed;
                }
                cfpsPayload.Supported = false;
                cfpsPayload.CFPSState = CFPS_State.Disable;
            }
            catch
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCFPS: CFPS data is Null", LogLevel.Error);
            }
            return NativeMethods.NTStatus.NotSupported;
        }

        public NativeMethods.NTStatus SetCFPS(CFPSPayload cfpsPayload)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        #endregion

        #region Bezel
        /// <summary>
        /// Returns NotImplemented rather than NotSupported, so callers can tell this path apart
        /// from the feature stubs above.
        /// </summary>
        public NativeMethods.NTStatus SetBezelYangra(CollageBezelYangraPayload bezelInfo)
        {
            return NativeMethods.NTStatus.NotImplemented;
        }
        /// <summary>
        /// Method to set bezel value for Legacy
        /// </summary>
        /// <param name="topology">Requested Collage Topology</param>
        /// <param name="collagePayload">collage Profile</param>
        public NativeMethods.NTStatus SetBezelLegacy(CollageTopology topology, CollageModePayload collagePayload)
        {
            if (collagePayload == null)
            {
                return NativeMethods.NTStatus.InvalidParameters;
            }

            // Stays empty until GetCUITopology fills it by reference. The loops below read its
            // current bezel values and sizes, so that call must come first.
            DisplayDataLegacy.CUI_ESC_GET_SET_BEZEL_ARGS bezelGetSetArg = new DisplayDataLegacy.CUI_ESC_GET_SET_BEZEL_ARGS();

            DisplayDataLegacy.CUI_ESC_TOPOLOGY cuiTopology = GetCUITopology(topology, ref bezelGetSetArg);
            // The collage orientation comes from the stored collage mode of the first adapter
            // matching both flags in the predicate, not from the collagePayload argument.
            CollageModePayload collageModePayload = DisplayManager.Instance.DisplayAdaptersList.Find(x => (x.intelAdapter && x.Active)).collageMode;

            cuiTopology.eCollageConfig = (DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE)(collageModePayload.VerticalCollage ?
                                (uint)DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.VERTICAL_COLLAGE : (uint)DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.HORIZONTAL_COLLAGE);

            // The larger tile count becomes the single tile count for the chosen orientation.
            // Example: 3 horizontal and 1 vertical tiles give maxTile 3; a horizontal collage then
            // gets H=3 and V=0, and a vertical one gets H=0 and V=3.
            int maxTile = (topology.TotalNumberOfHTiles > topology.TotalNumberOfVTiles) ? topology.TotalNumberOfHTiles : topology.TotalNumberOfVTiles;

            //update type 1: horizontal 2: vertical
            topology.TotalNumberOfHTiles = (cuiTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.HORIZONTAL_COLLAGE) ? maxTile : 0;
            topology.TotalNumberOfVTiles = (cuiTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.VERTICAL_COLLAGE) ? maxTile : 0;

            // calculate total offset of Gfx Driver
            int xOffset = 0;
            // These sums are the bezel offsets already applied to the paths. They are subtracted
            // from each source position further down before the new total is added.
            int yOffset = 0;
            foreach (DisplayDataLegacy.CUI_ESC_BEZEL_VALUES cuiBezelValue in bezelGetSetArg.stBezelValues)
            {
                xOffset += cuiBezelValue.lBezelX;
                yOffset += cuiBezelValue.lBezelY;
            }

            bezelGetSetArg.ulCollageConfig = (uint)cuiTopology.eCollageConfig;

            // Disabling zeroes every reported bezel slot up to ulNumBezelValues. Enabling writes
            // only slots 0 and 1, on the axis that matches the collage orientation.
            if (!collagePayload.BezelInfo.BezelEnabled)
            {
                bezelGetSetArg.bBezelStatus = 0;

                // set all bezel value 0.
                for (int i = 0; i < bezelGetSetArg.ulNumBezelValues; i++)
                {
                    bezelGetSetArg.stBezelValues[i].lBezelX = 0;
                    bezelGetSetArg.stBezelValues[i].lBezelY = 0;
                }
            }
            else
            {
                bezelGetSetArg.bBezelStatus = 1;
                if (cuiTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.VERTICAL_COLLAGE)
                {
                    bezelGetSetArg.stBezelValues[0].lBezelY = collagePayload.BezelInfo.BezelValue0;

                    bezelGetSetArg.stBezelValues[1].lBezelY = collagePayload.BezelInfo.BezelValue1;
                }
                else
                {
                    bezelGetSetArg.stBezelValues[0].lBezelX = collagePayload.BezelInfo.BezelValue0;

                    bezelGetSetArg.stBezelValues[1].lBezelX = collagePayload.BezelInfo.BezelValue1;
                }
            }

            // The escape is sent with the updated bezel values before the path offsets are
            // changed.
            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_SET_BEZEL);
            // The escape is sent before the source offsets below are adjusted. Its status is
            // returned when it fails; otherwise the later collage update status is returned.
            NativeMethods.NTStatus retStatus = DriverInterface<DisplayDataLegacy.CUI_ESC_GET_SET_BEZEL_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref bezelGetSetArg);

            //Calculate total offset for gfx driver
            int totalXYOffset = collagePayload.BezelInfo.BezelEnabled ? (collagePayload.BezelInfo.BezelValue0 + collagePayload.BezelInfo.BezelValue1) : 0;

            // Each path moves along the collage axis by the new total minus the old one. Example:
            // an old X sum of 40 and new values 20 and 30 give 40 - 40 + 50, a net shift of +10 on
            // usSourceX. The subtractions and additions are done in ushort.
            for (int i = 0; i < cuiTopology.ulNumOfPaths; i++)
            {
                if (cuiTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.VERTICAL_COLLAGE)
                {
                    cuiTopology.stPathInfo[i].stModeInfo.usSourceY -= (ushort)yOffset;
                    cuiTopology.stPathInfo[i].stModeInfo.usSourceY += (ushort)totalXYOffset;
                }
                else
                {
                    cuiTopology.stPathInfo[i].stModeInfo.usSourceX -= (ushort)xOffset;
                    cuiTopology.stPathInfo[i].stModeInfo.usSourceX += (ushort)totalXYOffset;
                }
            }
            NativeMethods.NTStatus updateStatus = UpdateCollageBezel(topology, cuiTopology);
            // A failed bezel escape takes priority; otherwise the caller gets the result of the
            // collage update.
            return (retStatus == NativeMethods.NTStatus.Success) ? updateStatus : retStatus;
        }


        /// <summary>
        /// Collage is turned on first. If that works, ValidateAndAdviseConfig adjusts the topology
        /// by reference, GetRRConvert fills a one-element timing array, and
        /// ApplyCollageModeResolution applies it. If the apply step fails, collage is turned off
        /// again. The first failing step's status is returned.
        /// </summary>
        public NativeMethods.NTStatus UpdateCollageBezel(CollageTopology topology, DisplayDataLegacy.CUI_ESC_TOPOLOGY cuiTopology)
        {
            //Step 1: enable collage
            NativeMethods.NTStatus retStatus = SetCollageStatus(true);

            if (retStatus == NativeMethods.NTStatus.Success)
            {
                // Modetiming Information for collage
                CollageModeTimingInfo[] collageModeTiming = new CollageModeTimingInfo[1];

                ValidateAndAdviseConfig(ref cuiTopology);

                // 2: Loop and call toppology and resource to get PreferredModeInfo
                retStatus = GetRRConvert(cuiTopology, ref collageModeTiming);

                if (retStatus == NativeMethods.NTStatus.Success)
                {
                    //3: SetModeInfo for target
                    retStatus = ApplyCollageModeResolution(topology, collageModeTiming);
                    if (retStatus != NativeMethods.NTStatus.Success)
                    {
                        LoggingServices.Instance.WriteLine<EscapeCallLegacy>("UpdateCollageBezel: unable to apply collage mode", LogLevel.Error);
                        SetCollageStatus(false);
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<EscapeCallLegacy>("UpdateCollageBezel: unable to set intermediat mode", LogLevel.Error);
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallLegacy>("UpdateCollageBezel: unable to get collage timings", LogLevel.Error);
                }
            }
            return retStatus;
        }


        public NativeMethods.NTStatus GetBezelStatus(CollageTopology topology, ref BezelStatus bezelStatus)
        {
            // Nothing in this method changes retStatus, so the block below runs on each call and
            // the value returned is 0 cast to NTStatus.
            int retStatus = FALSE;
            DisplayDataLegacy.CUI_ESC_GET_SET_BEZEL_ARGS bezelGetSetArg = new DisplayDataLegacy.CUI_ESC_GET_SET_BEZEL_ARGS();

            DisplayDataLegacy.CUI_ESC_TOPOLOGY cuiTopology = GetCUITopology(topology, ref bezelGetSetArg);

            if (retStatus == 0)
            {
                bezelStatus.bBezelStatus = bezelGetSetArg.bBezelStatus;
                // Horizontal collages report X values and all other types report Y. Each maximum
                // is the sum of the two neighbouring slots. Example: horizontal maximums of 100
                // and 120 give bezelValue0Max 220.
                bezelStatus.bezelValue0 = (cuiTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.HORIZONTAL_COLLAGE) ? bezelGetSetArg.stBezelValues[0].lBezelX : bezelGetSetArg.stBezelValues[0].lBezelY;
                bezelStatus.bezelValue0Max = (cuiTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.HORIZONTAL_COLLAGE) ? bezelGetSetArg.stMaxBezelValues[0].lBezelX + bezelGetSetArg.stMaxBezelValues[1].lBezelX
                                                                                                                                        : bezelGetSetArg.stMaxBezelValues[0].lBezelY + bezelGetSetArg.stMaxBezelValues[1].lBezelY;
                // A second bezel value exists only with three paths, built from slots 1 and 2.
                // With any other path count bezelValue1 and bezelValue1Max are left as they came
                // in.
                if (cuiTopology.ulNumOfPaths == 3)
                {
                    bezelStatus.bezelValue1 = (cuiTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.HORIZONTAL_COLLAGE) ? bezelGetSetArg.stBezelValues[1].lBezelX : bezelGetSetArg.stBezelValues[1].lBezelY;
                    bezelStatus.bezelValue1Max = (cuiTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.HORIZONTAL_COLLAGE) ? bezelGetSetArg.stMaxBezelValues[1].lBezelX + bezelGetSetArg.stMaxBezelValues[2].lBezelX
                                                                                                                                            : bezelGetSetArg.stMaxBezelValues[1].lBezelY + bezelGetSetArg.stMaxBezelValues[2].lBezelY;
                }
                bezelStatus.bUsesMax = 1;
            }
            return (NativeMethods.NTStatus)retStatus;
        }
        #endregion Bezel

        /// <summary>
        /// A failed escape counts as unsupported. Otherwise collage is supported unless the driver
        /// sets ulErr to the not-supported code; any other ulErr value counts as supported.
        /// </summary>
        public bool IsCollageSupported(List<uint> targetList = null)
        {
            DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS collageArgs = new DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS();
            collageArgs.eOperation = DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_OP.CUI_ESC_COLLAGE_GET;
            collageArgs.bCollage = 0;

            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_ENABLE_DISABLE_COLLAGE);
            NativeMethods.NTStatus retValue = DriverInterface<DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref collageArgs);
            if (retValue != NativeMethods.NTStatus.Success)
                return false;

            return collageArgs.ulErr != EscapeError.ERROR_COLLAGE_NOT_SUPPPORTED;
        }

        /// <summary>
        /// bEnable is set from the reply even when the escape failed. The orientation comes from a
        /// separate query whose status is not returned, and bVerticalCollage keeps its incoming
        /// value if that query fails.
        /// </summary>
        public NativeMethods.NTStatus GetCollageStatus(ref bool bEnable, ref bool bVerticalCollage)
        {
            // get collage status
            DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS collageArgs = new DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS();
            collageArgs.eOperation = DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_OP.CUI_ESC_COLLAGE_GET;
            collageArgs.bCollage = 0;

            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_ENABLE_DISABLE_COLLAGE);
            NativeMethods.NTStatus ntStatus = DriverInterface<DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref collageArgs);

            bEnable = collageArgs.bCollage == 1 ? true : false;

            GetCollageType(ref bVerticalCollage);

            return ntStatus;
        }

        /// <summary>
        /// Steps must run in this order. A clone failure is only logged, and its status is replaced
        /// by the intermediate mode step, so enabling carries on. Only a failure while applying the
        /// collage resolution triggers DisableCollage and turns the result into Unsuccessful.
        /// </summary>
        public NativeMethods.NTStatus EnableCollage(CollageTopology topology)
        {
            //Step 1: enable collage
            NativeMethods.NTStatus retStatus = SetCollageStatus(true);

            if (retStatus == NativeMethods.NTStatus.Success)
            {
                CollageModeTimingInfo[] collageModeTiming = new CollageModeTimingInfo[1];

                // Fills the one-element timing array from the topology before any display layout
                // is changed, so a timing failure leaves the displays as they were.
                retStatus = GetCollageTimings(topology, ref collageModeTiming);

                //Clone all displya
                if (retStatus == NativeMethods.NTStatus.Success)
                {
                    retStatus = CloneAllDisplays();
                    if (retStatus != NativeMethods.NTStatus.Success)
                    {
                        LoggingServices.Instance.WriteLine<EscapeCallLegacy>("EnableCollage: unable to clone all display for collage", LogLevel.Error);
                    }

                    retStatus = SetIntermediateModeSet(topology, true);
                    if (retStatus == NativeMethods.NTStatus.Success)
                    {
                        //3: SetModeInfo for target
                        retStatus = ApplyCollageModeResolution(topology, collageModeTiming);
                        if (retStatus != NativeMethods.NTStatus.Success)
                        {
                            LoggingServices.Instance.WriteLine<EscapeCallLegacy>("EnableCollage: unable to apply collage mode", LogLevel.Error);
                            DisableCollage(topology);
                            retStatus = NativeMethods.NTStatus.Unsuccessful;
                        }
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<EscapeCallLegacy>("EnableCollage: unable to set intermediat mode", LogLevel.Error);
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallLegacy>("EnableCollage: unable to get collage timings", LogLevel.Error);
                }
            }
            return retStatus;
        }

        /// <summary>
        /// Collage is turned off before the intermediate mode is cleared. Only when both succeed
        /// are all devices enabled in extended mode and the previous state restored. If the
        /// intermediate step fails, its status is returned without a log entry. Any exception gives
        /// Unsuccessful.
        /// </summary>
        public NativeMethods.NTStatus DisableCollage(CollageTopology topology)
        {
            NativeMethods.NTStatus retStatus;
            try
            {
                retStatus = SetCollageStatus(false);
                if (retStatus == NativeMethods.NTStatus.Success)
                {
                    retStatus = SetIntermediateModeSet(topology, false);
                    if (retStatus == NativeMethods.NTStatus.Success)
                    {
                        DisplayManager.Instance.EnableAllDevices(DCTopologyId.Extend);
                        RestorePreviousState();
                        retStatus = NativeMethods.NTStatus.Success;
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallLegacy>("DisableCollage: invalid Topology", LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                retStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("DisableCollage. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return retStatus;
        }


        /// <summary>
        /// Reading the collage topology back is not supported on this path.
        /// </summary>
        public NativeMethods.NTStatus GetCollageTopology(ref CollageTopology topology)
        {
            return NativeMethods.NTStatus.NotSupported;
        }


        /// <summary>
        /// isVertical is written only when the query escape succeeds; on failure it keeps the
        /// caller's value and the failing status is returned.
        /// </summary>
        public NativeMethods.NTStatus GetCollageType(ref bool isVertical)
        {
            DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS queryCurrentCfgArgs = new DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();
            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);
            NativeMethods.NTStatus ntStatus = DriverInterface<DisplayDataLegacy.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref queryCurrentCfgArgs);

            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                isVertical = queryCurrentCfgArgs.stTopology.eCollageConfig == DisplayDataLegacy.CUI_ESC_COLLAGE_TYPE.VERTICAL_COLLAGE;
                return ntStatus;
            }

            LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetCollageType: esacpe call is not a success", LogLevel.Error);
            return ntStatus;
        }

        // ULTRA GAMING COLLAGE IMPLEMENTATION LEGACY GFX
        /// <summary>
        /// Set Collage Status for collage 
        /// </summary>
        private NativeMethods.NTStatus SetCollageStatus(bool bEnable)
        {
            DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS collageArgs = new DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS();
            collageArgs.eOperation = DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_OP.CUI_ESC_COLLAGE_SET;
            collageArgs.bCollage = 0;

            if (bEnable)
            {
                collageArgs.bCollage = 1;
            }

            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_ENABLE_DISABLE_COLLAGE);
            NativeMethods.NTStatus ntStatus = DriverInterface<DisplayDataLegacy.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref collageArgs);
            if (ntStatus != NativeMethods.NTStatus.Success)
            {
                return ntStatus;
            }
            if (EscapeError.ERROR_COLLAGE_NOT_SUPPPORTED == collageArgs.ulErr ||
                    EscapeError.ERROR_INVALID_ROTATION_ANGLE == collageArgs.ulErr)
            {
                ntStatus = NativeMethods.NTStatus.InvalidParameters;
            }
            return ntStatus;
        }


        /// <summary>
        /// Same topology-to-timings path as the middle of UpdateCollageBezel: build the driver
        /// topology, let ValidateAndAdviseConfig adjust it, then convert it into the caller's
        /// timing array. The bezel arguments filled here are discarded.
        /// </summary>
        private NativeMethods.NTStatus GetCollageTimings(CollageTopology topology, ref CollageModeTimingInfo[] targetModeTimings)
        {
            DisplayDataLegacy.CUI_ESC_GET_SET_BEZEL_ARGS bezelGetSetArg = new DisplayDataLegacy.CUI_ESC_GET_SET_BEZEL_ARGS();

            DisplayDataLegacy.CUI_ESC_TOPOLOGY cuiTopology = GetCUITopology(topology, ref bezelGetSetArg);

            ValidateAndAdviseConfig(ref cuiTopology);

            return GetRRConvert(cuiTopology, ref targetModeTimings);
        }
    }
}
