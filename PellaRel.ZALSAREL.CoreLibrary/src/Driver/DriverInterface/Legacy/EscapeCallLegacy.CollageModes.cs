/*
 * Builds and applies display collage configurations for the legacy driver path. It combines driver
 * escape calls, sent through DriverInterface with this.AdapterID, with the Windows display
 * configuration API. GetCUITopology turns a CollageTopology into a driver topology plus bezel
 * arguments. That topology is what ValidateAndAdviseConfig lets the driver check or adjust, and
 * what GetRRConvert turns into per-path rational timings. ApplyCollageModeResolution consumes
 * those timings to build one path and mode set for SetDisplayConfig, while SetIntermediateModeSet
 * and DisableVirtualResolution prepare each tile's target beforehand. CloneAllDisplays and
 * RestorePreviousState work through the DisplayManager singleton to put displays back into a
 * non-collage state.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    using System;
    using System.Runtime.InteropServices;
    using PellaRel.ZALSAREL.CoreLibrary.Display.Collage;
    using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
    using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
    using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.DisplayDataLegacy;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
    using PellaRel.ZALSAREL.CoreLibrary.Logging;
    using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
    using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

    /// <summary>
    /// This Class talks to Display Driver
    /// </summary>
    /// <seealso cref="PellaRel.IGCC.CoreLibrary.Driver.DriverInterface.IEscapeInterface" />
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        #region Display Driver Escape
        /// <summary>
        /// Gets the display configuration.
        /// </summary>
        /// <param name="topology">The topology.</param>
        /// <param name="bezelArgs">Do we set the Bezel is specified.</param>
        /// <returns></returns>
        private CUI_ESC_TOPOLOGY GetCUITopology(CollageTopology topology, ref CUI_ESC_GET_SET_BEZEL_ARGS bezelArgs)
        {
            // Local Variables
            CUI_ESC_TOPOLOGY cuiTopology = new CUI_ESC_TOPOLOGY();
            NTStatus eEscape;
            // Receives the driver's current configuration; its per-target mode info is copied into
            // the new topology below.
            CUI_ESC_QUERY_CURRENT_CONFIG_ARGS escCurrentConfigCfg = new CUI_ESC_QUERY_CURRENT_CONFIG_ARGS();

            // Resets the caller's bezel arguments before filling them, so stale values from an
            // earlier call cannot leak into the bezel query.
            bezelArgs = default(CUI_ESC_GET_SET_BEZEL_ARGS);
            this.InitializeBezelArgs(ref bezelArgs);

            // Get Current Query
            GFX_ESCAPE_HEADER escHead = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG);
            // If this query fails, the method returns a topology with three zeroed paths and zero
            // path count, and the bezel query is not sent.
            eEscape = DriverInterface<CUI_ESC_QUERY_CURRENT_CONFIG_ARGS>.InvokeDriverEscape(
                this.AdapterID,
                escHead,
                ref escCurrentConfigCfg);

            // Copy the values from the Collage topology structure.
            cuiTopology.stPathInfo = new CUI_ESC_PATH_INFO[3];

            // The path array is allocated before the status check, so callers always get a
            // three-entry array even on failure.
            if (eEscape == NTStatus.Success)
            {
                // A strictly taller layout becomes a vertical collage; ties such as 1x1 or 2x2
                // fall to the horizontal branch. The path array holds three entries, so more than
                // three tiles would index past it.
                if (topology.TotalNumberOfVTiles > topology.TotalNumberOfHTiles)
                {
                    cuiTopology.eCollageConfig = CUI_ESC_COLLAGE_TYPE.VERTICAL_COLLAGE;
                    cuiTopology.ulNumOfPaths = (uint)(topology.TotalNumberOfVTiles);

                    for (int tileIndex = 0; tileIndex < topology.TotalNumberOfVTiles; tileIndex++)
                    {
                        // VTileLocation reorders the tiles: path i takes the child found at that
                        // location. The location index becomes the path's source id.
                        int index = topology.CollageChildInfo[tileIndex].VTileLocation;
                        cuiTopology.stPathInfo[tileIndex].ulTargetId = (uint)topology.CollageChildInfo[index].TargetID;
                        cuiTopology.stPathInfo[tileIndex].ulSourceId = (uint)index;
                        cuiTopology.stPathInfo[tileIndex].eModeInfoType = CUI_ESC_MODE_INFO_TYPE.MODE_PINNED;

                        // Use existing topology's target information. 
                        bezelArgs.ulDisplayUIDs[tileIndex] = cuiTopology.stPathInfo[tileIndex].ulTargetId;

                        // Looks up the same target in the driver's current configuration and
                        // reuses its mode info; with several matches the last one wins, and with
                        // none stModeInfo stays zeroed.
                        foreach (CUI_ESC_PATH_INFO pPath in escCurrentConfigCfg.stTopology.stPathInfo)
                        {
                            if (cuiTopology.stPathInfo[tileIndex].ulTargetId == pPath.ulTargetId)
                            {
                                cuiTopology.stPathInfo[tileIndex].stModeInfo = pPath.stModeInfo;
                            }
                        }
                    }
                }
                else
                {
                    cuiTopology.eCollageConfig = CUI_ESC_COLLAGE_TYPE.HORIZONTAL_COLLAGE;
                    cuiTopology.ulNumOfPaths = (uint)topology.TotalNumberOfHTiles;

                    for (int tileIndex = 0; tileIndex < topology.TotalNumberOfHTiles; tileIndex++)
                    {
                        // Same mapping as the vertical branch, using HTileLocation. Example: with
                        // 3x1 tiles and CollageChildInfo[0].HTileLocation of 2, path 0 takes child
                        // 2's target id and gets source id 2.
                        int index = topology.CollageChildInfo[tileIndex].HTileLocation;

                        cuiTopology.stPathInfo[tileIndex].ulTargetId = (uint)topology.CollageChildInfo[index].TargetID;
                        cuiTopology.stPathInfo[tileIndex].ulSourceId = (uint)index;
                        cuiTopology.stPathInfo[tileIndex].eModeInfoType = CUI_ESC_MODE_INFO_TYPE.MODE_PINNED;

                        // Use existing topology's target information. 
                        bezelArgs.ulDisplayUIDs[tileIndex] = cuiTopology.stPathInfo[tileIndex].ulTargetId;

                        foreach (CUI_ESC_PATH_INFO pPath in escCurrentConfigCfg.stTopology.stPathInfo)
                        {
                            if (cuiTopology.stPathInfo[tileIndex].ulTargetId == pPath.ulTargetId)
                            {
                                cuiTopology.stPathInfo[tileIndex].stModeInfo = pPath.stModeInfo;
                            }
                        }
                    }
                }

                // Bezel values describe the gaps between adjacent tiles, so there is one fewer
                // than the number of paths: 3 tiles give 2 bezel values.
                bezelArgs.ulCollageConfig = (uint)cuiTopology.eCollageConfig;
                bezelArgs.ulNumBezelValues = cuiTopology.ulNumOfPaths - 1;
                escHead = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_BEZEL);
                // The driver writes the bezel result into the caller's bezelArgs through the ref
                // parameter.
                DriverInterface<CUI_ESC_GET_SET_BEZEL_ARGS>.InvokeDriverEscape(
                    this.AdapterID,
                    escHead,
                    ref bezelArgs);
            }

            return cuiTopology;
        }

        /// <summary>
        /// Converts to rr rational.
        /// </summary>
        /// <param name="cuiTopology">The cui topology.</param>
        /// <param name="targetModeTimings">The target mode timings.</param>
        /// <returns></returns>
        private NTStatus GetRRConvert(CUI_ESC_TOPOLOGY cuiTopology, ref CollageModeTimingInfo[] targetModeTimings)
        {
            // Counts only the rational entries that carry a usable vertical sync rate; it is both
            // the output index and the path index.
            int count = 0;

            // Convert RR Rational.
            var cuiConvert = default(CUI_ESC_CONVERT_RR_RATIONAL_ARGS);
            // The driver reads this topology and fills stRR_RationalInfo with rational timings for
            // it.
            cuiConvert.stTopology = cuiTopology;
            GFX_ESCAPE_HEADER escHead = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_CONVERT_RR_RATIONAL);
            NTStatus eEscape = DriverInterface<CUI_ESC_CONVERT_RR_RATIONAL_ARGS>.InvokeDriverEscape(
                this.AdapterID,
                escHead,
                ref cuiConvert);

            // On failure the caller's targetModeTimings array is left as it was passed in.
            if (eEscape == NTStatus.Success)
            {
                // One timing slot per path, sized from the topology the driver returned rather
                // than the one passed in.
                targetModeTimings = new CollageModeTimingInfo[cuiConvert.stTopology.ulNumOfPaths];

                foreach (CUI_ESC_RR_RATIONAL_INFO rrRationalInfo in cuiConvert.stRR_RationalInfo)
                {
                    // Entries with a zero numerator or denominator are skipped, so they do not
                    // consume a path slot. Example: two paths and entries [valid, zero, valid] map
                    // entry 0 to path 0 and entry 2 to path 1.
                    if (rrRationalInfo.ulVSyncNumerator != 0 && rrRationalInfo.ulVSyncDenominator != 0)
                    {
                        DCVideoSignalInfo timingInfo = default(DCVideoSignalInfo);
                        timingInfo.vSyncFreq.numerator = rrRationalInfo.ulVSyncNumerator;
                        timingInfo.vSyncFreq.denominator = rrRationalInfo.ulVSyncDenominator;
                        timingInfo.hSyncFreq.numerator = rrRationalInfo.ulHSyncNumerator;
                        timingInfo.hSyncFreq.denominator = rrRationalInfo.ulHSyncDenominator;
                        timingInfo.pixelRate = rrRationalInfo.ulPixelRate;
                        timingInfo.activeSize.cx = rrRationalInfo.ulHActive;
                        timingInfo.activeSize.cy = rrRationalInfo.ulVActive;
                        timingInfo.totalSize.cx = rrRationalInfo.ulHTotal;
                        timingInfo.totalSize.cy = rrRationalInfo.ulVTotal;
                        // The driver reply carries no scan-line or signal-standard data, so
                        // progressive and Other are fixed here.
                        timingInfo.ScanLineOrdering = DCScanLineOrdering.Progressive;
                        timingInfo.videoStandard = D3DmdtVideoSignalStandard.Other;

                        // Pairs the count-th usable timing with the count-th path's source, target
                        // and source size. Surplus usable entries are logged and dropped.
                        if (count < cuiConvert.stTopology.ulNumOfPaths)
                        {
                            targetModeTimings[count].SourceID = cuiConvert.stTopology.stPathInfo[count].ulSourceId;
                            targetModeTimings[count].TargetID = cuiConvert.stTopology.stPathInfo[count].ulTargetId;
                            targetModeTimings[count].TargetTimingInfo = timingInfo;
                            targetModeTimings[count].SourceModeInfo.Width = cuiConvert.stTopology.stPathInfo[count].stModeInfo.usSourceX;
                            targetModeTimings[count].SourceModeInfo.Height = cuiConvert.stTopology.stPathInfo[count].stModeInfo.usSourceY;
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetCollageTiming. Number of Paths are invalid.", LogLevel.Error);
                        }

                        count++;
                    }
                }
            }

            return eEscape;
        }

        /// <summary>
        /// Validates the and advise configuration.
        /// </summary>
        /// <param name="cuiTopology">The cui topology.</param>
        /// <returns></returns>
        private NTStatus ValidateAndAdviseConfig(ref CUI_ESC_TOPOLOGY cuiTopology)
        {
            // One args structure is reused for up to four escape calls. Each call reads the
            // topology left by the previous one.
            var cuiValidateConfigArgs = default(CUI_ESC_VAL_ADV_CFG_MODE_ARGS);
            // One validation error slot per path, matching the three-path array of the topology.
            cuiValidateConfigArgs.ulValidatePathError = new uint[3];

            // Copying the structure copies only the reference to the stPathInfo array, so the
            // source-id reset below also changes the caller's path entries.
            cuiValidateConfigArgs.stTopology = cuiTopology;

            cuiValidateConfigArgs.stTopology.eCollageConfig = cuiTopology.eCollageConfig;

            // Every path is given source id 0 before validation.
            for (int count = 0; count < cuiTopology.ulNumOfPaths; count++)
            {
                cuiValidateConfigArgs.stTopology.stPathInfo[count].ulSourceId = 0;
            }

            GFX_ESCAPE_HEADER escHead = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_VALIDATE_OR_ADVISE_CONFIG_OR_MODE);

            // The first pass validates the whole configuration.
            cuiValidateConfigArgs.Operation = CUI_ESC_VAL_ADV_CFG_MODE_OPERATION.CUI_ESC_VALIDATE_CFG;

            // Validation Config
            NTStatus eEscape = DriverInterface<CUI_ESC_VAL_ADV_CFG_MODE_ARGS>.InvokeDriverEscape(
                this.AdapterID,
                escHead,
                ref cuiValidateConfigArgs);

            // Retry Advise once if validation fails
            if (eEscape != NTStatus.Success || cuiValidateConfigArgs.ulError != COM_NO_ERROR)
            {
                // When validation fails, the driver is asked to advise a configuration instead.
                // That call's status is not kept, and the mode validation below runs on whatever
                // topology the args now hold.
                cuiValidateConfigArgs.Operation = CUI_ESC_VAL_ADV_CFG_MODE_OPERATION.CUI_ESC_ADVISE_CFG;

                DriverInterface<CUI_ESC_VAL_ADV_CFG_MODE_ARGS>.InvokeDriverEscape(
                    this.AdapterID,
                    escHead,
                    ref cuiValidateConfigArgs);
            }

            // Validate Mode
            cuiValidateConfigArgs.Operation = CUI_ESC_VAL_ADV_CFG_MODE_OPERATION.CUI_ESC_VALIDATE_MODE;
            // Mode validation uses the same header with a different operation. Its status replaces
            // the earlier one.
            eEscape = DriverInterface<CUI_ESC_VAL_ADV_CFG_MODE_ARGS>.InvokeDriverEscape(
                this.AdapterID,
                escHead,
                ref cuiValidateConfigArgs);

            // Retry Advise Mode once if validation fails
            if (eEscape != NTStatus.Success || cuiValidateConfigArgs.ulError != COM_NO_ERROR)
            {
                // ADVISE MODE
                cuiValidateConfigArgs.Operation = CUI_ESC_VAL_ADV_CFG_MODE_OPERATION.CUI_ESC_ADVISE_MODE;
                // A failed mode validation gets one advise-mode attempt. This result decides
                // whether the topology is updated and what is returned.
                eEscape = DriverInterface<CUI_ESC_VAL_ADV_CFG_MODE_ARGS>.InvokeDriverEscape(
                    this.AdapterID,
                    escHead,
                    ref cuiValidateConfigArgs);
            }

            // Updated Value of Topology. 
            if (eEscape == NTStatus.Success && cuiValidateConfigArgs.ulError == COM_NO_ERROR)
            {
                // The caller's topology is replaced only when both the escape status and the
                // driver error code report success. A Success return with a driver error leaves
                // the topology unchanged.
                cuiTopology = cuiValidateConfigArgs.stTopology;
            }

            return eEscape;
        }

        /// <summary>
        /// Clones all displays.
        /// </summary>
        /// <returns></returns>
        private NTStatus CloneAllDisplays()
        {
            try
            {
                // These one-element arrays serve only as placeholders for the ref call. The
                // lengths read below come from the arrays GetDisplayConfig hands back.
                DCPathInfo[] dcPaths = new DCPathInfo[1];
                DCModeInfo[] dcModes = new DCModeInfo[1];
                QueryDisplayFlags queryFlags;
                queryFlags = QueryDisplayFlags.OnlyActivePaths;

                // Only active paths are read, so the clone is built from displays that are
                // currently on.
                if (DisplayManager.Instance.GetDisplayConfig(queryFlags, ref dcPaths, ref dcModes) == WinError.Success)
                {
                    int pathCount = dcPaths.Length;
                    int modeCount = dcModes.Length;
                    // The first active path's source becomes the one every display will show.
                    uint sourceModeIndex = dcPaths[0].sourceInfo.modeInfoIdx;
                    uint id = dcPaths[0].sourceInfo.id;

                    // The shared source is placed at the desktop origin.
                    dcModes[sourceModeIndex].sourceMode.position.x = 0;
                    dcModes[sourceModeIndex].sourceMode.position.y = 0;

                    // Pointing every path at the same source id and source mode makes all active
                    // displays mirror one source.
                    for (int pathIndex = 0; pathIndex < pathCount; pathIndex++)
                    {
                        dcPaths[pathIndex].sourceInfo.modeInfoIdx = sourceModeIndex;
                        dcPaths[pathIndex].sourceInfo.id = id;
                    }

                    SdcFlags sdcFlags;
                    // Applies the edited configuration immediately and saves it so it persists.
                    sdcFlags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;

                    //set topology only
                    if (NativeMethods.SetDisplayConfig((uint)pathCount, dcPaths, (uint)modeCount, dcModes, sdcFlags) == WinError.SUCCESS)
                    {
                        return NTStatus.Success;
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<EscapeCallLegacy>("CloneAllDisplays: Couldn't clone all displays.", LogLevel.Error);
                        return NTStatus.Unsuccessful;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("CloneAllDisplays: Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            // Reached when GetDisplayConfig fails or an exception is logged.
            return NTStatus.Unsuccessful;
        }

        /// <summary>
        /// Sets the intermediate mode set.
        /// </summary>
        /// <param name="topology">The topology.</param>
        /// <param name="bDisableVirtualResolution">if set to <c>true</c> [b disable virtual resolution].</param>
        /// <returns></returns>
        private NTStatus SetIntermediateModeSet(CollageTopology topology, bool bDisableVirtualResolution)
        {
            // Stays Unsuccessful when there are no tiles or every SetDisplayConfig call fails.
            // Otherwise it holds the result of the last virtual-resolution change.
            NTStatus status = NTStatus.Unsuccessful;

            try
            {
                // Rearrange the displays to default side by side. This is required to create a virtual mode.
                foreach (CollageTileInfo tileInfo in topology.CollageChildInfo)
                {
                    DCPathInfo[] modeSetPath;
                    LUID adapterId = topology.adapterId;
                    uint adapterTargetID = (uint)tileInfo.TargetID;

                    // Each tile gets its own single-path configuration: source 0 driving that
                    // tile's target as an active path.
                    modeSetPath = new DCPathInfo[1];

                    modeSetPath[0].sourceInfo.id = 0;
                    modeSetPath[0].sourceInfo.cloneGroupId = 0;
                    modeSetPath[0].sourceInfo.adapterId = adapterId;
                    modeSetPath[0].sourceInfo.sourceModeIdx = 65535;

                    modeSetPath[0].targetInfo.adapterId = adapterId;
                    modeSetPath[0].targetInfo.desktopModeIdx = 65535;
                    modeSetPath[0].targetInfo.targetModeIdx = 65535;
                    modeSetPath[0].targetInfo.id = adapterTargetID;
                    modeSetPath[0].targetInfo.outputTechnology = DCVideoOutputTechnology.Hd15;
                    modeSetPath[0].targetInfo.refreshRate.numerator = 0;
                    modeSetPath[0].targetInfo.refreshRate.denominator = 0;
                    modeSetPath[0].targetInfo.scanLineOrdering = DCScanLineOrdering.Unspecified;
                    modeSetPath[0].targetInfo.rotation = DCRotation.Identity;
                    modeSetPath[0].targetInfo.scaling = DCScaling.Preferred;
                    modeSetPath[0].flags = DCPathInfoFlags.DCPathActive;

                    // Virtual-mode-aware flag matches the sourceModeIdx/desktopModeIdx fields used
                    // in this path; no mode array is supplied, so the mode count is 0 and the
                    // array is null.
                    SdcFlags SDC_Flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.VirtualModeAware;

                    // A tile whose SetDisplayConfig call fails is skipped without logging, and the
                    // loop moves on to the next tile.
                    if (NativeMethods.SetDisplayConfig(1, modeSetPath, 0, null, SDC_Flags) == WinError.SUCCESS)
                    {
                        status = this.DisableVirtualResolution(adapterId, adapterTargetID, bDisableVirtualResolution);

                        // The first failed virtual-resolution change stops the loop, and the
                        // remaining tiles are not processed.
                        if (status != NTStatus.Success)
                        {
                            return NTStatus.Unsuccessful;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // After an exception, status keeps whatever value it had before the throw.
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("SetIntermediateModeSet. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// Disables the virtual resolution.
        /// </summary>
        /// <param name="adapterId">The adapter id.</param>
        /// <param name="targetID">The target identifier.</param>
        /// <param name="bDisable">if set to <c>true</c> [b disable].</param>
        /// <returns></returns>
        private NTStatus DisableVirtualResolution(LUID adapterId, uint targetID, bool bDisable)
        {
            DCSupportVirtualResolution virtualSpport = new DCSupportVirtualResolution();
            uint disableCollageMode;

            try
            {
                // Maps the flag to the numeric field the device-info packet expects: 1 disables
                // monitor virtual resolution, 0 leaves it enabled.
                disableCollageMode = 0;

                if (bDisable == true)
                {
                    disableCollageMode = 1;
                }

                // The header size must equal the full packet size for the device-info calls to
                // accept it.
                virtualSpport.header.size = (uint)Marshal.SizeOf(typeof(DCSupportVirtualResolution));
                virtualSpport.header.adapterId = adapterId;
                virtualSpport.header.id = targetID;
                virtualSpport.header.type = DCDeviceInfoType.GetVirtualResoultionSupport;
                virtualSpport.DisableMonitorVirtualResolution = disableCollageMode;

                // Reads the target's current virtual-resolution support first. The set below is
                // only attempted when this read succeeds.
                WinError status = NativeMethods.DisplayConfigGetDeviceInfo(ref virtualSpport);

                if (status == WinError.ERROR_SUCCESS)
                {
                    // The same packet is reused for the set. The requested value is written again
                    // because the get may have overwritten it.
                    virtualSpport.header.type = DCDeviceInfoType.SetVirtualResolutionSupport;
                    virtualSpport.DisableMonitorVirtualResolution = disableCollageMode;

                    status = NativeMethods.DisplayConfigSetDeviceInfo(virtualSpport);

                    if (status == WinError.ERROR_SUCCESS)
                    {
                        return NTStatus.Success;
                    }
                    else
                    {
                        // GetLastError is logged alongside the returned status to aid diagnosis.
                        uint lastError = NativeMethods.GetLastError();
                        LoggingServices.Instance.WriteLine<EscapeCallLegacy>("DisableVirtualResolution: Error DisplayConfigSetDeviceInfo status: " + status.ToString() + "lastErr = " + lastError.ToString(), LogLevel.Error);

                        return NTStatus.Unsuccessful;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("DisableVirtualResolution: Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            // Reached when the get fails or an exception is logged, so both cases report
            // Unsuccessful.
            return NTStatus.Unsuccessful;
        }

        /// <summary>
        /// Applies collage mode resolution.
        /// </summary>
        /// <param name="topology">The topology.</param>
        /// <param name="collageTiming">The collage timing.</param>
        /// <returns></returns>
        private NTStatus ApplyCollageModeResolution(CollageTopology topology, CollageModeTimingInfo[] collageTiming)
        {
            // Stays InvalidParameters when SetDisplayConfig fails or throws. Only a successful
            // apply changes it.
            NTStatus status = NTStatus.InvalidParameters;

            try
            {
                // The path count is the larger of the horizontal and vertical tile counts.
                uint numberOfPaths = (uint)topology.TotalNumberOfHTiles;

                if (topology.TotalNumberOfVTiles > numberOfPaths)
                {
                    numberOfPaths = (uint)topology.TotalNumberOfVTiles;
                }

                // One path per tile, taken from the larger of the horizontal and vertical tile
                // counts; a 3x1 layout gives 3 paths.
                DCPathInfo[] path = new DCPathInfo[numberOfPaths];
                uint pathCount = (uint)path.Length;
                // Mode array size comes from NumModesPerPath. The loop below advances three slots
                // per path, writing a target mode and a source mode and leaving the third slot
                // zeroed.
                uint modeCount = numberOfPaths * NumModesPerPath;
                DCModeInfo[] modes = new DCModeInfo[modeCount];
                // NoOptimization and ForceModeEnumeration make the supplied collage paths and
                // modes be applied as given.
                SdcFlags SDC_Flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.NoOptimization |
                                            SdcFlags.SaveToDatabase | SdcFlags.ForceModeEnumeration | SdcFlags.VirtualModeAware;

                // The running index into modes. Path i uses slot 3i for its target mode and slot
                // 3i+1 for its source mode.
                ushort modeOffset = 0;
                // These hold the last matched timing's source values. A path with no matching
                // timing reuses the previous path's values, or zeros for the first path.
                uint sourceX = 0;
                uint sourceY = 0;
                uint sourceID = 0;

                for (int pathIndex = 0; pathIndex < numberOfPaths; pathIndex++)
                {
                    // Configure the path array for a collage topology
                    path[pathIndex].flags = DCPathInfoFlags.DCPathActive;
                    // This is set from the previous path's source id at first and overwritten
                    // after the timing lookup below.
                    path[pathIndex].sourceInfo.id = sourceID;
                    path[pathIndex].sourceInfo.cloneGroupId = 65535;
                    path[pathIndex].sourceInfo.adapterId = topology.adapterId;
                    path[pathIndex].sourceInfo.sourceModeIdx = 65535;
                    path[pathIndex].sourceInfo.statusFlags = DCSourceStatus.InUse;

                    path[pathIndex].targetInfo.adapterId = topology.adapterId;
                    path[pathIndex].targetInfo.desktopModeIdx = 65535;
                    path[pathIndex].targetInfo.targetModeIdx = 65535;
                    // Tile i supplies path i's target, so CollageChildInfo needs at least as many
                    // entries as there are paths.
                    path[pathIndex].targetInfo.id = (uint)topology.CollageChildInfo[pathIndex].TargetID;
                    path[pathIndex].targetInfo.outputTechnology = DCVideoOutputTechnology.Hd15;
                    path[pathIndex].targetInfo.refreshRate.numerator = 0;
                    path[pathIndex].targetInfo.refreshRate.denominator = 0;
                    path[pathIndex].targetInfo.scanLineOrdering = DCScanLineOrdering.Progressive;
                    path[pathIndex].targetInfo.rotation = DCRotation.Identity;
                    path[pathIndex].targetInfo.scaling = DCScaling.Stretched;

                    // Links the path to the target mode slot filled next.
                    path[pathIndex].targetInfo.targetModeIdx = modeOffset;

                    // Configure the Target
                    modes[modeOffset].infoType = DCModeInfoType.Target;
                    modes[modeOffset].adapterId = path[pathIndex].targetInfo.adapterId;
                    modes[modeOffset].id = path[pathIndex].targetInfo.id;

                    // Get the Timing.
                    foreach (CollageModeTimingInfo item in collageTiming)
                    {
                        // Timings are matched to paths by target id; if several share a target,
                        // the last one wins.
                        CollageModeTimingInfo targetModeTimings = item;

                        // Let's assume that given adapter will have only one target,zero to many source. so 1 to one target to source.

                        if (targetModeTimings.TargetID == path[pathIndex].targetInfo.id)
                        {
                            modes[modeOffset].targetMode.targetVideoSignalInfo = targetModeTimings.TargetTimingInfo;
                            sourceX = targetModeTimings.SourceModeInfo.Width;
                            sourceY = targetModeTimings.SourceModeInfo.Height;
                            sourceID = targetModeTimings.SourceID;
                        }
                    }

                    // The path's refresh rate and scan-line ordering are taken from the matched
                    // timing. Without a match they are zero.
                    path[pathIndex].targetInfo.refreshRate.numerator = modes[modeOffset].targetMode.targetVideoSignalInfo.vSyncFreq.numerator;
                    path[pathIndex].targetInfo.refreshRate.denominator = modes[modeOffset].targetMode.targetVideoSignalInfo.vSyncFreq.denominator;
                    path[pathIndex].targetInfo.scanLineOrdering = modes[modeOffset].targetMode.targetVideoSignalInfo.ScanLineOrdering;
                    modeOffset++;

                    // The preferred mode returned here is not used.
                    DisplayManager.Instance.GetTargetPreferredMode(path[pathIndex].targetInfo);

                    // Configure the base resolution.
                    modes[modeOffset].infoType = DCModeInfoType.Source;
                    // The source mode gives the desktop size for this tile at 32 bits per pixel,
                    // using the source id and size from the matched timing.
                    modes[modeOffset].adapterId = path[pathIndex].sourceInfo.adapterId;
                    modes[modeOffset].sourceMode.pixelFormat = DCPixelFormat.Pixelformat32Bpp;
                    modes[modeOffset].sourceMode.width = (int)sourceX;
                    modes[modeOffset].sourceMode.height = (int)sourceY;
                    modes[modeOffset].id = sourceID;
                    path[pathIndex].sourceInfo.id = sourceID;
                    // Links the path to the source mode slot.
                    path[pathIndex].sourceInfo.sourceModeIdx = modeOffset;
                    path[pathIndex].sourceInfo.id = sourceID;
                    // Two increments: one moves past the source slot, and one skips the unused
                    // third slot for this path.
                    modeOffset++;
                    modeOffset++;
                }

                // All paths and modes are applied in one call, so the collage takes effect as a
                // single configuration.
                if (NativeMethods.SetDisplayConfig(pathCount, path, modeCount, modes, SDC_Flags) == WinError.SUCCESS)
                {
                    status = NTStatus.Success;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("EnableCollageMode. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// Restores the previous state.
        /// </summary>
        /// <returns></returns>
        private NTStatus RestorePreviousState()
        {
            // Walks every adapter the DisplayManager knows about and acts only on inactive ones.
            foreach (DisplayAdapter adaptor in DisplayManager.Instance.DisplayAdaptersList)
            {
                if (adaptor.Active == false)
                {
                    // The validity result is not used. Deactivation below happens whatever it
                    // returns.
                    DisplayManager.Instance.IsDisplayIDValid(adaptor.displayUID.ToString() + string.Empty);

                    // Deleting the passive adapter to restore the Display settings.
                    DisplayManager.Instance.DeActivateDisplay(adaptor.displayUID);
                }
            }

            // Always reports Success, whatever the deactivation calls did.
            return NTStatus.Success;
        }

        #endregion
    }
}
