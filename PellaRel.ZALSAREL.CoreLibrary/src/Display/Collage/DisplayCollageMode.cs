/*
 * Builds, reads and removes a multi-display collage through the graphics driver's escape
 * interface, and reads and writes the bezel sizes used with it; several public methods return a
 * JSON-serialized result payload. The Legacy methods derive a tile topology from the screen
 * positions of the active non-embedded Windows display paths in GetCurrentCollageTopology. The
 * Yangra methods start from display IDs and the topology the driver already reports, adding one
 * target at a time in CreateCollageTopology. Each step gets an IEscapeInterface from a new
 * EscapeCall, and most driver calls count as successful only when they return
 * GFX_STATUS_SUCCESSFUL. Removing a collage waits in half-second steps for Windows to report the
 * restored paths, and adding to an existing Yangra collage first removes every collage to find a
 * free target. Most methods catch and log exceptions, so callers see a false Success, a null
 * topology or a default payload instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Registry;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public static class DisplayCollageMode
    {

        /// <summary>
        /// Tolerance in pixels used by GetCurrentCollageTopology when deciding whether a display's
        /// x or y origin counts as zero; a display at y = 5 still counts as aligned with the base
        /// row.
        /// </summary>
        private const int xyPixelAlignmentOffset = 20;
        /// <summary>
        /// Milliseconds passed to Thread.Sleep between path queries in UncollageWait and once more
        /// before it returns.
        /// </summary>
        private const int sleepTimeForPathToSettle = 500;
        /// <summary>
        /// The driver's bezel status reports its flags as integers, so they are compared with 1 to
        /// turn them into booleans.
        /// </summary>
        private const int TRUE = 1;
        /// <summary>
        /// Fills a CollageModePayload for one adapter from three driver queries: collage status,
        /// availability, and bezel status only when a collage is on. If the adapter is not in
        /// collage mode the bezel fields keep whatever the CollageModePayload constructor set.
        /// </summary>
        public static CollageModePayload GetCollagePayload(DisplayAdapter adapter)
        {
            bool bVerticalCollage = false;
            CollageModePayload payload = new CollageModePayload(false);

           
            // GetCollageStatus returns false when no escape interface exists or the call throws,
            // and it writes the vertical flag through the ref argument only when the driver
            // answers.
            payload.Enabled = GetCollageStatus(adapter.adapterID, ref bVerticalCollage);
            payload.VerticalCollage = bVerticalCollage;
            // Availability depends on Enabled, so the status query must run first; an enabled
            // collage always counts as available.
            payload.Available = IsCollageAvailable(adapter.adapterID, payload.Enabled);
            if (payload.Enabled)
            {
                BezelStatus bezelStatus = GetBezelStatus(adapter.adapterID);
                // Converts the driver's integer flags with the TRUE constant; any value other than
                // 1, including other nonzero values, becomes false.
                payload.BezelInfo.BezelEnabled = bezelStatus.bBezelStatus == TRUE;
                payload.BezelInfo.UsesMaxValues = bezelStatus.bUsesMax == TRUE;
                payload.BezelInfo.BezelLeft = bezelStatus.bezelLeft;
                payload.BezelInfo.BezelLeftMax = bezelStatus.bezelLeftMax;
                payload.BezelInfo.BezelTop = bezelStatus.bezelTop;
                payload.BezelInfo.BezelTopMax = bezelStatus.bezelTopMax;
                payload.BezelInfo.BezelRight = bezelStatus.bezelRight;
                payload.BezelInfo.BezelRightMax = bezelStatus.bezelRightMax;
                payload.BezelInfo.BezelBottom = bezelStatus.bezelBottom;
                payload.BezelInfo.BezelBottomMax = bezelStatus.bezelBottomMax;
            }

            return payload;
        }
        /// <summary>
        /// Reads the EnableBezel value that SetBezelYangra stores and returns it as Result in a
        /// JSON DisplayResultPayload; Success is true only when the value was found and unboxed.
        /// </summary>
        public static string GetShowBezelFromRegistry(string inputpayload)
        {
            DisplayResultPayload results = new DisplayResultPayload();
            DispModeError error = DispModeError.Failed;

            try
            {
                // Read bezel enable flag from registry
                object enableBezel = RegistryService.ReadHKLM("MISC",
                                                              "EnableBezel", true);
                // A missing value leaves error at Failed, so the caller gets Success false and the
                // default Result.
                if (enableBezel == null)
                {
                    LoggingServices.Instance.WriteLine<DisplayCollage>("GetShowBezelFromRegistry : reading registry failed. ", LogLevel.Error);
                }
                else
                {
                    // Unboxing with (int) works only when the stored object is a boxed int; any
                    // other type throws InvalidCastException, which the catch below turns into
                    // Success false.
                    results.Result = (int)enableBezel;
                    error = DispModeError.Successful;
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("GetShowBezelFromRegistry. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                error = DispModeError.Failed;
            }
            results.Success = error == DispModeError.Successful;
            return JsonConvert.SerializeObject(results);
        }
        /// <summary>
        /// Reads the four bezel sizes that SetBezelYangra stores and returns them as JSON; the
        /// payload reports Success only when all four values were read.
        /// </summary>
        public static string GetBezelValuesFromRegistry()
        {
            DisplayBezelPayload results = new DisplayBezelPayload();
            DispModeError error = DispModeError.Failed;

            try
            {
                // Read bezel values from registry
                object bezelLeftValue = RegistryService.ReadHKLM("MISC",
                                                                 "BezelLeft", true);
                object bezelRightValue = RegistryService.ReadHKLM("MISC",
                                                                  "BezelRight", true);
                object bezelTopValue = RegistryService.ReadHKLM("MISC",
                                                                "BezelTop", true);
                object bezelBottomValue = RegistryService.ReadHKLM("MISC",
                                                                   "BezelBottom", true);
                // If any one of the four values is missing none are copied, so a partial set is
                // never returned with Success true.
                if (((bezelLeftValue == null) || (bezelRightValue == null)) || ((bezelTopValue == null) || (bezelBottomValue == null)))
                {
                    LoggingServices.Instance.WriteLine<DisplayCollage>("GetBezelValuesFromRegistry : reading registry failed. ", LogLevel.Error);
                }
                else
                {
                    // Each cast must unbox an int stored in the registry; a value of another type
                    // throws and leaves Success false.
                    results.BottomBezel = (int)bezelBottomValue;
                    results.TopBezel = (int)bezelTopValue;
                    results.LeftBezel = (int)bezelLeftValue;
                    results.RightBezel = (int)bezelRightValue;
                    error = DispModeError.Successful;
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("GetShowBezelFromRegistry. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                error = DispModeError.Failed;
            }
            results.Success = error == DispModeError.Successful;
            return JsonConvert.SerializeObject(results);
        }
        /// <summary>
        /// Picks the escape interface used to remove a collage. A nonzero displayID goes straight
        /// to that display; with zero, it tries the adapter of each active path in turn and returns
        /// the first whose GetCollageTopology call succeeds.
        /// </summary>
        private static IEscapeInterface GetEscapeInterface(DCPathInfo[] collagedPathsInfos, int displayID)
        {

            // UnCollageAll(0), called from GetTargetDisplayIDForCollage, takes the search branch
            // below; SetCollageModeYangra passes the parsed device ID.
            if (displayID != 0)
            {
                return new EscapeCall().GetEscapeInterface(displayID);
            }
            else
            {
                // Paths are tried in array order, so with several adapters the first one that
                // reports a collage topology wins.
                foreach (DCPathInfo pathInfo in collagedPathsInfos)
                {
                    CollageTopology CollageInfo = new CollageTopology();

                    var escapeInterface = new EscapeCall().GetEscapeInterface(pathInfo.targetInfo.adapterId);
                    if (escapeInterface != null && escapeInterface.GetCollageTopology(ref CollageInfo) == (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL)
                    {
                        return escapeInterface;
                    }
                }
            }
            // Null when no path's adapter reports a topology; UnCollageAll then leaves its result
            // at ModeNotSupported.
            return null;
        }

        /// <summary>
        /// Turns off the current collage and blocks until Windows reports the restored displays.
        /// Returns ModeNotSupported when no topology can be built or no escape interface answers,
        /// BadParam when the driver rejects the disable request, and Successful otherwise.
        /// </summary>
        private static DispModeError UnCollageAll(int displayID)
        {

            DispModeError error = DispModeError.ModeNotSupported;
            try
            {
                // Passing false builds the topology in uncollage form: every non-embedded path is
                // put on the single axis the driver reports through GetCollageType.
                CollageTopology? collageInfo = GetCurrentCollageTopology(false);

                if (collageInfo != null)
                {
                    QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths;
                    DCPathInfo[] paths = new DCPathInfo[1];
                    DCModeInfo[] modeInfo = new DCModeInfo[1];
                    // The one-element arrays are passed by ref and read afterwards; paths.Length
                    // after this call is treated as the current number of active paths.
                    NativeMethods.WinError winError = DisplayManager.Instance.GetDisplayConfig(flags, ref paths, ref modeInfo);
                    if (winError == NativeMethods.WinError.SUCCESS)
                    {
                        // Estimate of how many paths should exist after uncollaging: the current
                        // count minus the collaged path, plus one per tile. With one collaged path
                        // and H = 2, V = 1 this is 0 + 2 + 1 - 1 = 2.
                        int displayCount = paths.Length - 1;

                        // let's uncollage, and wait while displays restore
                        CollageTopology collageInfoToUncollage = new CollageTopology();
                        // The driver's own topology is fetched here only to count tiles for the
                        // estimate; the disable request below is sent with the topology built from
                        // the Windows paths.
                        var escapeInterface = GetEscapeInterface(paths, displayID);
                        if (escapeInterface != null && escapeInterface.GetCollageTopology(ref collageInfoToUncollage) == (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL)
                        {
                            // Error becomes Successful before the disable call so that only a
                            // failing driver result changes it, to BadParam.
                            displayCount = displayCount + collageInfoToUncollage.TotalNumberOfHTiles + collageInfoToUncollage.TotalNumberOfVTiles - 1;
                            error = DispModeError.Successful;
                            if (escapeInterface.DisableCollage(collageInfo.Value) != (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL)
                            {
                                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageMode: Failed.", LogLevel.Error);
                                error = DispModeError.BadParam;
                            }
                            else
                            {
                                // Waiting only after a successful disable keeps callers from
                                // querying paths while Windows is still rebuilding them.
                                UncollageWait(paths, modeInfo, displayCount, flags, ref winError);
                            }
                        }


                    }

                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageMode. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return error;
        }
        /// <summary>
        /// Polls the active paths until at least displayCount of them are reported or ten polls
        /// have run, sleeping 500 ms before each, then sleeps 500 ms more; the longest wait is
        /// about 5.5 seconds.
        /// </summary>
        private static void UncollageWait(DCPathInfo[] collagedPathsInfos, DCModeInfo[] modeInfo, int displayCount, QueryDisplayFlags queryFlags, ref NativeMethods.WinError winError)
        {
            try
            {
                // Sleep or wait till the displays restore back to their original state.
                for (int nCounter = 10; ((collagedPathsInfos.Length < displayCount) && (nCounter > 0)); nCounter--)
                {
                    // The array parameter is replaced by each query, so the loop condition reads
                    // the newest path count; the caller's own array variable is not updated.
                    Thread.Sleep(sleepTimeForPathToSettle);
                    // Get all the paths path/modes
                    winError = DisplayManager.Instance.GetDisplayConfig(queryFlags, ref collagedPathsInfos, ref modeInfo);
                }
                // let's wait a bit before we return as windows needs time to settle down its paths.
                Thread.Sleep(sleepTimeForPathToSettle);
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("UncollageWait. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }
        /// <summary>
        /// Asks the driver whether the adapter is in collage mode; the vertical flag comes back
        /// through the ref argument. Any failure returns false and may leave bVerticalCollage
        /// unchanged.
        /// </summary>
        private static bool GetCollageStatus(LUID adapterID, ref bool bVerticalCollage)
        {

            bool bCollageEnabled = false;

            try
            {
                var escapeInterface = new EscapeCall().GetEscapeInterface(adapterID);
                if (escapeInterface != null)
                {
                    // The driver's return code is not checked here; the locals keep their starting
                    // values if the driver does not write them.
                    escapeInterface.GetCollageStatus(ref bCollageEnabled, ref bVerticalCollage);
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("GetCollageStatus. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return bCollageEnabled;
        }
        /// <summary>
        /// Asks the driver for bezel sizes of the current collage; returns a default BezelStatus if
        /// the adapter has no escape interface or any step throws.
        /// </summary>
        private static BezelStatus GetBezelStatus(LUID adapterID)
        {

            BezelStatus bezelStatus = new BezelStatus();

            try
            {
                var escapeInterface = new EscapeCall().GetEscapeInterface(adapterID);
                if (escapeInterface != null)
                {
                    // The topology is rebuilt from Windows path positions; if it cannot be built
                    // it is null, Value throws InvalidOperationException, and the catch returns
                    // the default status.
                    CollageTopology? collageTopology = GetCurrentCollageTopology(true);
                    escapeInterface.GetBezelStatus(collageTopology.Value, ref bezelStatus);
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("GetBezelStatus. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return bezelStatus;
        }
        /// <summary>
        /// Decides whether a collage may be offered on this adapter. Driver support is checked
        /// first, then multi-adapter limits, then the active paths on this adapter: at least two
        /// must be non-embedded and all must sit in distinct clone groups before the driver is
        /// asked about the specific targets.
        /// </summary>
        private static bool IsCollageAvailable(LUID adapterID, bool bEnabled)
        {

            bool bAvailable = false;
            try
            {
                // An enabled collage short-circuits every other check.
                if (bEnabled)       // we cant be in collage mode if collage is not supported.
                {
                    bAvailable = true;
                }
                else if (IsCollageSupportedByDriver(adapterID))
                {
                    var escape = new EscapeCall();
                    // The adapter list is scanned for the one whose LUID matches; if none matches,
                    // the loop ends and the result stays false.
                    List<GraphicsAdapterInfoPayload> adapterInfo = escape.GetGraphicsAdapters(false);
                    int Intelcount = adapterInfo.Count(x => x.bIntelAdapter); //Check for count policy
                    foreach (GraphicsAdapterInfoPayload adapter in adapterInfo)
                    {
                        if (adapter.AdapterID.LowPart == adapterID.LowPart && adapter.AdapterID.HighPart == adapterID.HighPart)
                        {
                            // Applies only below Gen13 and when more than one adapter is listed;
                            // there, more than one adapter flagged bIntelAdapter makes collage
                            // unavailable and the method returns false at once.
                            if ((adapterInfo.Count > 1) && ((int)adapter.GenCoreFamily < (int)DispGenCore.Gen13)) // Condition for PDR
                            {
                                if (Intelcount > 1) //Check for count policy
                                {
                                    //  Cannot collage as this is a MUX available system
                                    return (bAvailable);
                                }
                            }
                            // Queries only active paths, then keeps those whose target belongs to
                            // this adapter by comparing both LUID halves.
                            DCPathInfo[] paths = new DCPathInfo[1];
                            DCModeInfo[] modeInfo = new DCModeInfo[1];
                            QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths;

                            if (DisplayManager.Instance.GetDisplayConfig(flags, ref paths, ref modeInfo) == NativeMethods.WinError.SUCCESS)
                            {
                                var targetPath = paths.Where(paths => paths.targetInfo.adapterId.LowPart == adapter.AdapterID.LowPart && paths.targetInfo.adapterId.HighPart == adapter.AdapterID.HighPart);
                                int numDisplays = targetPath.Count();
                                // A single display cannot form a collage, so fewer than two paths
                                // on the adapter means not available.
                                if (numDisplays < 2)
                                {
                                    bAvailable = false;
                                }
                                else
                                {
                                    // Counters for the loop below: embedded panels are counted so
                                    // they can be excluded, external targets are collected for the
                                    // driver query, and clone group IDs are gathered without
                                    // duplicates.
                                    int iEmbeddedDisplay = 0;
                                    List<int> uniquePath = new List<int>();
                                    List<uint> collagePossible = new List<uint>();
                                    foreach (DCPathInfo path in targetPath)
                                    {
                                        // Internal, DisplayportEmbedded and UdiEmbedded outputs
                                        // are treated as built-in panels and are never offered for
                                        // collage.
                                        if ((path.targetInfo.outputTechnology == DCVideoOutputTechnology.Internal) || (path.targetInfo.outputTechnology == DCVideoOutputTechnology.DisplayportEmbedded) || (path.targetInfo.outputTechnology == DCVideoOutputTechnology.UdiEmbedded))
                                        {
                                            iEmbeddedDisplay++;
                                        }
                                        else
                                        {
                                            collagePossible.Add(path.targetInfo.id);
                                        }
                                        // Paths that clone the same source share a clone group ID,
                                        // so fewer distinct IDs than paths means some displays are
                                        // mirrored.
                                        if (!uniquePath.Contains((int)path.sourceInfo.cloneGroupId))
                                        {
                                            uniquePath.Add((int)path.sourceInfo.cloneGroupId);
                                        }

                                    }
                                    // Do not count Embedded displays
                                    int numDisplaysCanCollage = numDisplays - iEmbeddedDisplay;
                                    // Example: a built-in panel plus two externals each with their
                                    // own group gives 3 paths, 3 groups and 2 collage candidates;
                                    // if the two externals mirror each other there are only 2
                                    // groups, so the answer is false.
                                    if ((numDisplays != uniquePath.Count) && (!bEnabled)) // All displays should have unique path unless we are in collage mode.
                                    {
                                        bAvailable = false;
                                    }
                                    else
                                    {
                                        if (numDisplaysCanCollage >= 2) // We have 2 or more displays that can be collaged
                                        {
                                            // The final answer comes from the driver for the
                                            // collected external target IDs; a new escape
                                            // interface is taken for the adapter here.
                                            bAvailable = new EscapeCall().GetEscapeInterface(adapterID).IsCollageSupported(collagePossible);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("IsCollageAvailable. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return bAvailable;
        }
        /// <summary>
        /// Asks the driver whether it supports collage at all by passing null instead of a target
        /// list; an exception, including one from a missing escape interface, yields false.
        /// </summary>
        private static bool IsCollageSupportedByDriver(LUID adapterID)
        {
            bool bAvailable = false;
            try
            {
                bAvailable = (new EscapeCall().GetEscapeInterface(adapterID)).IsCollageSupported(null);
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("IsCollageAvailable. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return bAvailable;
        }
        /// <summary>
        /// Legacy entry point: deserializes a CollageModePayload and enables or disables collage
        /// from its Enabled flag, returning Success in JSON. Deserialization or driver exceptions
        /// give Success false.
        /// </summary>
        public static string SetCollageModeLegacy(string inputpayload)
        {
            DispModeError error;
            try
            {
                // Unpack the libinput array
                CollageModePayload collagePayload = JsonConvert.DeserializeObject<CollageModePayload>(inputpayload);
                // SetCollageLegacyDriver derives the tile layout from the current Windows path
                // positions, so the payload supplies only the Enabled flag here.
                error = SetCollageLegacyDriver(collagePayload);
                if (error != DispModeError.Successful)
                {
                    LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageModeLegacy: invalid Topology", LogLevel.Error);
                }
                return JsonConvert.SerializeObject(new DisplayResultPayload { Success = error == DispModeError.Successful });
            }
            catch (Exception ex)
            {
                error = DispModeError.Failed;
                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageModeLegacy. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return JsonConvert.SerializeObject(new DisplayResultPayload { Success = error == DispModeError.Successful });
        }
        /// <summary>
        /// Legacy bezel update: sends the payload's bezel values with a topology rebuilt from the
        /// active paths. A payload with Enabled false is logged but still reported as successful; a
        /// null payload or missing escape interface reports failure.
        /// </summary>
        public static string SetBezelLegacy(string inputpayload)
        {
            DispModeError error = DispModeError.Failed;
            try
            {
                CollageModePayload collagePayload = JsonConvert.DeserializeObject<CollageModePayload>(inputpayload);
                // The parameterless GetEscapeInterface is used here, unlike the Yangra methods,
                // which pick a display by ID.
                var escapeInterface = new EscapeCall().GetEscapeInterface();
                if (escapeInterface != null && collagePayload != null)
                {
                    if (collagePayload.Enabled == true)
                    {
                        // If the displays do not line up into one row or column the topology is
                        // null, and Value throws InvalidOperationException, which the first catch
                        // handles; Success is then false.
                        CollageTopology collageInfo = GetCurrentCollageTopology(collagePayload.Enabled).Value;
                        if (escapeInterface.SetBezelLegacy(collageInfo, collagePayload) == (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL)
                        {
                            error = DispModeError.Successful;
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<DisplayCollage>("SetBezelLegacy: Failed.", LogLevel.Error);
                            error = DispModeError.BadParam;
                        }
                    }
                    else
                    {
                        // No driver call is made in this branch, yet error is set to Successful so
                        // the caller sees success.
                        LoggingServices.Instance.WriteLine<DisplayCollage>("SetBezelLegacy: Collage is disabled, how did we get here?.", LogLevel.Error);
                        error = DispModeError.Successful;
                    }

                }
                if (error != DispModeError.Successful)
                {
                    LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageModeLegacy: invalid Topology", LogLevel.Error);
                }
            }
            catch (InvalidOperationException ex)
            {
                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageModeLegacy. InvalidOperationException:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageModeLegacy. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return JsonConvert.SerializeObject(new DisplayResultPayload { Success = error == DispModeError.Successful });
        }
        /// <summary>
        /// Builds a collage topology from the positions of the active non-embedded paths, or
        /// returns null if the paths fail to line up into one row or column or anything throws.
        /// With bEnable false the axis comes from the driver's current collage type; with true it
        /// is inferred from which origins lie near zero. Tiles are then sorted along the chosen
        /// axis and numbered from 0.
        /// </summary>
        public static CollageTopology? GetCurrentCollageTopology(bool bEnable)
        {

            try
            {

                CollageTopology collageInfo = new CollageTopology();

                // Get all the paths path/modes
                DCPathInfo[] paths = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];

                QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths;
                // Null is returned when the query fails, through the final return after this
                // block.
                if (DisplayManager.Instance.GetDisplayConfig(flags, ref paths, ref modeInfo) == NativeMethods.WinError.SUCCESS)
                {
                    // The adapter ID comes from EscapeCall's default adapter, not from the paths,
                    // so all tiles are assumed to be on that adapter.
                    collageInfo.adapterId = new EscapeCall().GetAdapterID();
                    int topologyCounter = 0;
                    // Sized for every path, but only non-embedded ones are filled; topologyCounter
                    // counts them and the array is copied to its exact size below.
                    CollageTileInfo[] tempChildInfo = new CollageTileInfo[paths.Length];

                    // Embedded panels are skipped, matching the exclusion in IsCollageAvailable.
                    foreach (DCPathInfo pathInfo in paths)
                    {
                        if ((pathInfo.targetInfo.outputTechnology != DCVideoOutputTechnology.Internal) && (pathInfo.targetInfo.outputTechnology != DCVideoOutputTechnology.DisplayportEmbedded) && (pathInfo.targetInfo.outputTechnology != DCVideoOutputTechnology.UdiEmbedded))
                        {
                            var sourceModeInfoIdx = pathInfo.sourceInfo.modeInfoIdx;
                            tempChildInfo[topologyCounter].TargetID = (int)pathInfo.targetInfo.id;
                            // Each path's sourceInfo.modeInfoIdx indexes into the mode array from
                            // the same query; the source mode holds the desktop position of that
                            // display.
                            tempChildInfo[topologyCounter].Position = modeInfo[(int)sourceModeInfoIdx].sourceMode.position;
                            topologyCounter++;
                        }
                    }
                    int iMinPosX = 0;
                    int iMinPosY = 0;
                    collageInfo.CollageChildInfo = new CollageTileInfo[topologyCounter];
                    for (int nCounter = 0; nCounter < topologyCounter; nCounter++)
                    {
                        collageInfo.CollageChildInfo[nCounter] = tempChildInfo[nCounter];
                        if (tempChildInfo[nCounter].Position.x < iMinPosX)
                        {
                            iMinPosX = tempChildInfo[nCounter].Position.x;
                        }
                        if (tempChildInfo[nCounter].Position.y < iMinPosY)
                        {
                            iMinPosY = tempChildInfo[nCounter].Position.y;
                        }
                    }

                    // If bEnable is false we are trying to first UnCollage (We do not have topology yet).
                    bool bVerticalCollage = false;
                    // On this uncollage path every non-embedded tile is placed on the axis the
                    // driver reports, and the other axis count is set to 0, so the tile count
                    // check below always passes.
                    if (!bEnable)
                    {
                        bool bCollageType = false;
                        var escapeInterface = new EscapeCall().GetEscapeInterface();
                        if (escapeInterface != null)
                        {
                            escapeInterface.GetCollageType(ref bCollageType);      // We want to uncollage the existing collage.
                        }
                        // GetCollageType leaves bCollageType false if the driver does not answer
                        // or no interface exists, which selects horizontal.
                        if (bCollageType == true)
                        {
                            collageInfo.TotalNumberOfVTiles = topologyCounter;     // uncollage vertical
                            collageInfo.TotalNumberOfHTiles = 0;                   // uncollage vertical
                            bVerticalCollage = true;
                        }
                        else
                        {
                            collageInfo.TotalNumberOfHTiles = topologyCounter;     // uncollage horizontal
                            collageInfo.TotalNumberOfVTiles = 0;                   // uncollage horizontal
                            bVerticalCollage = false;
                        }
                    }
                    else
                    {
                        // We are starting with 2 independent displays, so we need to calculate orientation.
                        // However this algorithm does not work all the time due to display X and Y positions.
                        // Microsoft does not guarantee that a collaged display will have an origin with a (0,0) coordinate.
                        // Some monitors may not align exactly on the X or Y axis. It can be off by a couple of pixels.
                        // There may not be in direct contact with the base monitor so a (0,0) Origin may not be the base monitor.
                        // To fix this accomodate fot an offset.
                        int countNumberSideBySide = 0;
                        int countNumberOneOnTop = 0;
                        // Example with a tolerance of 20: displays at (0,0), (1920,0) and (3840,5)
                        // give one x origin near zero and three y origins near zero, so the layout
                        // is read as horizontal with 3 tiles.
                        int iMinOffset = -xyPixelAlignmentOffset;
                        foreach (CollageTileInfo childInfo in collageInfo.CollageChildInfo)
                        {
                            // Each display whose x lies in [-20, 20] counts as a possible vertical
                            // stack member; the y test below does the same for a side-by-side row.
                            if ((childInfo.Position.x >= iMinOffset) && (childInfo.Position.x <= xyPixelAlignmentOffset))
                            {
                                countNumberOneOnTop++;       // same x origin both  collaged children
                            }
                            if ((childInfo.Position.y >= iMinOffset) && (childInfo.Position.y <= xyPixelAlignmentOffset))
                            {
                                countNumberSideBySide++;    // same y origin both  collaged children
                            }
                        }
                        // A tie goes to horizontal. Only one axis count is set here; the other
                        // keeps its initial value.
                        if ((countNumberOneOnTop) > (countNumberSideBySide))
                        {
                            collageInfo.TotalNumberOfVTiles = countNumberOneOnTop;   // collage vertical
                            bVerticalCollage = true;
                        }
                        else
                        {
                            collageInfo.TotalNumberOfHTiles = countNumberSideBySide;      // collage horizontal
                            bVerticalCollage = false;
                        }
                    }
                    // The inferred tile count must equal the number of non-embedded displays,
                    // otherwise null is returned. A 2x2 grid at (0,0), (1920,0), (0,1080),
                    // (1920,1080) counts 2 and 2, picks horizontal with 2 tiles, fails against 4
                    // displays and returns null.
                    if (bVerticalCollage == true)
                    {
                        if (collageInfo.TotalNumberOfVTiles != topologyCounter)
                        {
                            // tiles do not align properly so we foobared
                            return (null);
                        }
                        // Reorder according to lowest Y values.
                        var topologyOrderedByY = collageInfo.CollageChildInfo.OrderBy(x => x.Position.y);
                        // Writes the sorted tiles back in place from index 0 and sets
                        // VTileLocation to each tile's rank, so the topmost display becomes tile
                        // 0.
                        int arrayIndex = 0;
                        foreach (CollageTileInfo orderedTile in topologyOrderedByY)
                        {
                            collageInfo.CollageChildInfo[arrayIndex] = orderedTile;
                            collageInfo.CollageChildInfo[arrayIndex].VTileLocation = arrayIndex;
                            arrayIndex++;
                        }
                    }
                    else
                    {
                        // The same alignment rule as the vertical case, applied to the horizontal
                        // count.
                        if (collageInfo.TotalNumberOfHTiles != topologyCounter)
                        {
                            // tiles do not align properly so we foobared
                            return (null);
                        }
                        // Reorder according to lowest X values.
                        var topologyOrderedByX = collageInfo.CollageChildInfo.OrderBy(x => x.Position.x);
                        // Writes tiles back sorted by x and sets HTileLocation to each tile's
                        // rank, so the leftmost display becomes tile 0.
                        int arrayIndex = 0;
                        foreach (CollageTileInfo orderedTile in topologyOrderedByX)
                        {
                            collageInfo.CollageChildInfo[arrayIndex] = orderedTile;
                            collageInfo.CollageChildInfo[arrayIndex].HTileLocation = arrayIndex;
                            arrayIndex++;
                        }
                    }
                    return (collageInfo);
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("GetCurrentCollageTopology. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return (null);
            }
            // Reached only when the path query did not return SUCCESS.
            return (null);
        }

        /// <summary>
        /// Enables or disables collage with a topology derived from the current paths, following
        /// the payload's Enabled flag. Returns BadParam for a null payload or missing interface,
        /// ModeNotSupported when no topology can be built, and otherwise Successful or BadParam
        /// from the driver result.
        /// </summary>
        private static DispModeError SetCollageLegacyDriver(CollageModePayload collagePayload)
        {

            DispModeError error = DispModeError.ModeNotSupported;

            try
            {
                IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface();
                if (escapeInterface != null && collagePayload != null)
                {
                    // The Enabled flag also picks the mode of GetCurrentCollageTopology: inferring
                    // the layout to enable, or reading the driver's collage type to disable.
                    CollageTopology? collageInfo = GetCurrentCollageTopology(collagePayload.Enabled);
                    if (collageInfo != null)
                    {
                        CollageTopology info = collageInfo.Value;
                        if (collagePayload.Enabled)
                        {
                            if (escapeInterface.EnableCollage(info) == (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL)
                            {
                                error = DispModeError.Successful;
                            }
                            else
                            {
                                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageMode: Failed.", LogLevel.Error);
                                error = DispModeError.BadParam;
                            }
                        }
                        else
                        {
                            if (escapeInterface.DisableCollage(info) == (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL)
                            {
                                error = DispModeError.Successful;
                            }
                            else
                            {
                                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageMode: Failed.", LogLevel.Error);
                                error = DispModeError.BadParam;
                            }
                        }
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageMode: Failed.", LogLevel.Error);
                    error = DispModeError.BadParam;
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageMode. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return error;
        }
        /// <summary>
        /// Applies the payload's four bezel sizes to every tile of the collage on the first active
        /// Gen13 or later adapter whose collage is enabled, then saves them in the registry on
        /// success. Returns JSON with Success, or an empty string if that adapter's display UID is
        /// zero.
        /// </summary>
        public static string SetBezelYangra(string inputpayload)
        {
            DispModeError error = DispModeError.Failed;
            var results = new DisplayResultPayload();
            try
            {
                CollageModePayload collagePayload = JsonConvert.DeserializeObject<CollageModePayload>(inputpayload);
                // A payload that deserializes to null is answered with Success false without
                // touching the driver.
                if (collagePayload == null)
                {
                    results.Success = false;
                    return (JsonConvert.SerializeObject(results));
                }
                // Find returns the first matching adapter in list order; if none matches it
                // returns null and reading displayUID throws, which the catch below reports as
                // Success false.
                DisplayAdapter DisplayAdapter = DisplayManager.Instance.DisplayAdaptersList.Find(x => x.Active && (int)x.GenCore >= (int)DispGenCore.Gen13 && x.collageMode.Enabled);
                int displayID = (int)DisplayAdapter.displayUID;
                // A zero ID returns an empty string rather than a JSON result, so callers must
                // handle both forms.
                if (displayID == 0)
                {
                    return string.Empty;
                }
                // Starts from the driver's current topology so tile positions and target IDs are
                // sent back unchanged and only the bezel sizes are replaced.
                CollageBezelYangraPayload payload = GetBezelYangra(displayID.ToString(CultureInfo.InvariantCulture));


                //Setting Bezel values for all the tiles
                int tiles = payload.TotalNumberOfHTiles + payload.TotalNumberOfVTiles;
                // Every tile gets the same four sizes; the loop covers H + V entries, so with H =
                // 2 and V = 1 the first three entries of CollageChildInfo are written and that
                // array must be at least that long.
                for (int i = 0; i < tiles; i++)
                {
                    payload.CollageChildInfo[i].BezelInfo.LeftBezelSize = collagePayload.BezelInfo.BezelLeft;
                    payload.CollageChildInfo[i].BezelInfo.TopBezelSize = collagePayload.BezelInfo.BezelTop;
                    payload.CollageChildInfo[i].BezelInfo.RightBezelSize = collagePayload.BezelInfo.BezelRight;
                    payload.CollageChildInfo[i].BezelInfo.BottomBezelSize = collagePayload.BezelInfo.BezelBottom;
                }


                if (displayID != 0)
                {
                    IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(displayID);
                    if (escapeInterface != null)
                    {
                        // Mode enumeration and the registry writes run only after the driver
                        // accepts the bezels, so the saved values match what was applied.
                        if ((escapeInterface.SetBezelYangra(payload) == (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL))
                        {
                            // to set the corresponding display tile in started power mode
                            DisplayManager.Instance.ForceModeEnumeration();
                            error = DispModeError.Successful;


                            // These five values are the ones read back by GetShowBezelFromRegistry
                            // and GetBezelValuesFromRegistry.
                            RegistryService.WriteHKLM("MISC",
                                                      "EnableBezel",
                                                      collagePayload.BezelInfo.BezelEnabled,
                                                      RegistryValueKind.DWord);

                            RegistryService.WriteHKLM("MISC",
                                                      "BezelLeft",
                                                      collagePayload.BezelInfo.BezelLeft,
                                                      RegistryValueKind.DWord);

                            RegistryService.WriteHKLM("MISC",
                                                      "BezelRight",
                                                      collagePayload.BezelInfo.BezelRight,
                                                      RegistryValueKind.DWord);


                            RegistryService.WriteHKLM("MISC",
                                                      "BezelTop",
                                                      collagePayload.BezelInfo.BezelTop,
                                                      RegistryValueKind.DWord);

                            RegistryService.WriteHKLM("MISC",
                                                      "BezelBottom",
                                                      collagePayload.BezelInfo.BezelBottom,
                                                      RegistryValueKind.DWord);


                        }
                    }
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("SetBezelYangra. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return JsonConvert.SerializeObject(new DisplayResultPayload { Success = error == DispModeError.Successful });
        }
        /// <summary>
        /// Reads the driver's collage topology for a display UID given as a decimal string and
        /// copies the tile counts, tile locations, target IDs and bezel sizes into a
        /// CollageBezelYangraPayload. Returns an empty payload if the ID is zero, the string does
        /// not parse, no interface exists or the driver call fails.
        /// </summary>
        public static CollageBezelYangraPayload GetBezelYangra(string displayUID)
        {
            CollageBezelYangraPayload collageBezelYangraPayload = new CollageBezelYangraPayload();

            try
            {
                // int.Parse with the invariant culture throws FormatException or OverflowException
                // on bad input; the catch then returns the empty payload.
                int displayID = (int.Parse(displayUID, CultureInfo.InvariantCulture));
                if (displayID != 0)
                {
                    IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(displayID);
                    if (escapeInterface != null)
                    {
                        CollageTopology collageInfo = new CollageTopology();
                        if ((escapeInterface.GetCollageTopology(ref collageInfo) == (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL))
                        {
                            //fill only the required information from Collageinfo topology to the collageBezelYangraPayload Object
                            collageBezelYangraPayload.TotalNumberOfHTiles = collageInfo.TotalNumberOfHTiles;
                            collageBezelYangraPayload.TotalNumberOfVTiles = collageInfo.TotalNumberOfVTiles;
                            // The output array matches the driver's tile array length, which may
                            // be larger than H + V.
                            collageBezelYangraPayload.CollageChildInfo = new CollageChildInfo[collageInfo.CollageChildInfo.Length];

                            int index = 0;
                            // TargetID becomes ChildId, and each tile's bezel sizes are copied
                            // from its Gen11BezelInfo field.
                            foreach (CollageTileInfo childInfo in collageInfo.CollageChildInfo)
                            {
                                collageBezelYangraPayload.CollageChildInfo[index].HTileLocation = childInfo.HTileLocation;
                                collageBezelYangraPayload.CollageChildInfo[index].VTileLocation = childInfo.VTileLocation;
                                collageBezelYangraPayload.CollageChildInfo[index].ChildId = childInfo.TargetID;
                                collageBezelYangraPayload.CollageChildInfo[index].ChildId = childInfo.TargetID;
                                collageBezelYangraPayload.CollageChildInfo[index].HTileLocation = childInfo.HTileLocation;
                                collageBezelYangraPayload.CollageChildInfo[index].VTileLocation = childInfo.VTileLocation;
                                collageBezelYangraPayload.CollageChildInfo[index].BezelInfo.LeftBezelSize = childInfo.Gen11BezelInfo.LeftBezelSize;
                                collageBezelYangraPayload.CollageChildInfo[index].BezelInfo.TopBezelSize = childInfo.Gen11BezelInfo.TopBezelSize;
                                collageBezelYangraPayload.CollageChildInfo[index].BezelInfo.RightBezelSize = childInfo.Gen11BezelInfo.RightBezelSize;
                                collageBezelYangraPayload.CollageChildInfo[index].BezelInfo.BottomBezelSize = childInfo.Gen11BezelInfo.BottomBezelSize;
                                index++;
                            }

                        }
                        else
                        {
                            // On driver failure the payload keeps its default values, including a
                            // null CollageChildInfo.
                            LoggingServices.Instance.WriteLine<DisplayCollage>("GetBezelYangra. Failed", LogLevel.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("GetBezelYangra. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return collageBezelYangraPayload;
        }
        /// <summary>
        /// Yangra entry point: an UnCollageAll action removes the collage on DeviceId; any other
        /// action adds the Destination display to a collage with DeviceId. Both IDs must parse as
        /// integers or the result is Success false without any driver call.
        /// </summary>
        public static string SetCollageModeYangra(string inputpayload)
        {
            DispModeError error;
            DisplayResultPayload results = new DisplayResultPayload();
            try
            {
                int DeviceId = 0;
                CollageMonitorDeviceNamePayload collagePayload = JsonConvert.DeserializeObject<CollageMonitorDeviceNamePayload>(inputpayload);
                if (collagePayload == null)
                {
                    results.Success = false;
                    return (JsonConvert.SerializeObject(results));
                }

                // Only DeviceId is needed to uncollage, so Destination is not parsed in this
                // branch.
                if (collagePayload.Action == CollageType.UnCollageAll)
                {
                    int value;
                    if (int.TryParse(collagePayload.DeviceId, out value))
                    {
                        DeviceId = value;
                    }
                    else
                    {
                        results.Success = false;
                        return (JsonConvert.SerializeObject(results));
                    }

                    // UnCollageAll blocks until the paths settle, up to about 5.5 seconds.
                    error = UnCollageAll(DeviceId);
                    if (error != DispModeError.Successful)
                    {
                        LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageModeYangra: invalid Topology", LogLevel.Error);
                    }
                }
                else
                {
                    int value;
                    if (int.TryParse(collagePayload.DeviceId, out value))
                    {
                        DeviceId = value;
                    }
                    else
                    {
                        results.Success = false;
                        return (JsonConvert.SerializeObject(results));
                    }

                    // Destination is passed as the second display and becomes tile 0 when a new
                    // two-tile collage is created.
                    int destination = 0;
                    if (int.TryParse(collagePayload.Destination, out value))
                    {
                        destination = value;
                    }
                    else
                    {
                        results.Success = false;
                        return (JsonConvert.SerializeObject(results));
                    }

                    // The action, horizontal or vertical, becomes the collage axis.
                    error = SetCollageYangraDriver(DeviceId, destination, collagePayload.Action);

                    if (error != DispModeError.Successful)
                    {
                        // On any failure the collage on DeviceId is removed so the displays are
                        // not left partly collaged; the result still reports failure.
                        UnCollageAll(DeviceId);
                        LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageModeYangra: invalid Topology", LogLevel.Error);
                    }
                }
            }

            catch (Exception ex)
            {
                error = DispModeError.Failed;
                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageModeYangra. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return (JsonConvert.SerializeObject(new DisplayResultPayload { Success = error == DispModeError.Successful }));
            }

            return JsonConvert.SerializeObject(new DisplayResultPayload { Success = error == DispModeError.Successful });
        }
        /// <summary>
        /// Builds the target topology and asks the driver to enable it on the escape interface for
        /// displayID1. Returns ModeNotSupported if no interface or topology is available, BadParam
        /// if the driver rejects it, Successful otherwise.
        /// </summary>
        private static DispModeError SetCollageYangraDriver(int displayID1, int displayID2, CollageType collageType)
        {

            DispModeError error = DispModeError.ModeNotSupported;

            try
            {
                IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(displayID1);
                if (escapeInterface != null)
                {
                    // For an existing collage this call also uncollages everything through
                    // GetTargetDisplayIDForCollage before returning the extended topology.
                    CollageTopology? collageInfo = CreateCollageTopology(displayID1, displayID2, collageType);
                    if (collageInfo != null)
                    {
                        // Set before the driver call so only a rejected request changes it to
                        // BadParam.
                        error = DispModeError.Successful;
                        CollageTopology info = collageInfo.Value;
                        if (escapeInterface.EnableCollage(info) !=
                            (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL)
                        {
                            LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageMode: Failed.", LogLevel.Error);
                            error = DispModeError.BadParam;
                        }
                    }
                    // Runs whenever an escape interface exists, whether or not a topology was
                    // built or enabled, so the display manager refreshes its modes after any
                    // attempt.
                    DisplayManager.Instance.ForceModeEnumeration();
                }

            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("SetCollageMode. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return error;
        }
        /// <summary>
        /// Returns the topology to enable. With no current collage it creates a two-tile layout;
        /// with one it appends a free target as the next tile on the requested axis. Returns null
        /// for an unknown collage type, no free target, an axis with fewer than two tiles, or an
        /// exception.
        /// </summary>
        private static CollageTopology? CreateCollageTopology(int displayID1, int displayID2, CollageType collageType)
        {
            try
            {
                CollageTopology collageInfo = new CollageTopology();
                IEscapeInterface escapeInterface = new EscapeCall().GetEscapeInterface(displayID1);

                if (escapeInterface != null)
                {
                    // A failed topology query is read as no collage in place, so a new one is
                    // built from the two IDs.
                    if (escapeInterface.GetCollageTopology(ref collageInfo) !=
                            (uint)GFX_STATUS.GFX_STATUS_SUCCESSFUL)
                    {
                        // displayID2, the destination, takes index 0 and displayID1 takes index 1,
                        // so tile location 0 goes to the destination.
                        collageInfo.CollageChildInfo = new CollageTileInfo[2]; // In Gen 13+ We want the very first display that has a specific orientation to be [0] and rest in order.
                        collageInfo.CollageChildInfo[0].TargetID = displayID2;
                        collageInfo.CollageChildInfo[1].TargetID = displayID1;
                        // The perpendicular axis count is set to 1, not 0: H = 2, V = 1 for a row
                        // and H = 1, V = 2 for a column.
                        if (collageType == CollageType.CollageHorizontal)
                        {
                            collageInfo.CollageChildInfo[0].HTileLocation = 0;
                            collageInfo.CollageChildInfo[1].HTileLocation = 1;
                            collageInfo.TotalNumberOfHTiles = 2;
                            collageInfo.TotalNumberOfVTiles = 1;
                        }
                        else if (collageType == CollageType.CollageVertical)
                        {
                            collageInfo.CollageChildInfo[0].VTileLocation = 0;
                            collageInfo.CollageChildInfo[1].VTileLocation = 1;
                            collageInfo.TotalNumberOfHTiles = 1;
                            collageInfo.TotalNumberOfVTiles = 2;
                        }
                        else
                        {
                            return default(CollageTopology?);
                        }
                    }
                    // We need to find the targetID so that we add it to the mask.
                    else
                    {
                        // Side effect: this call uncollages every display before it looks for a
                        // free target.
                        int targetID = GetTargetDisplayIDForCollage(displayID1, displayID2, collageInfo);
                        if (targetID == 0)
                        {
                            return default(CollageTopology?);
                        }
                        // Only extension along the requested axis is handled; an existing collage
                        // must already have more than one tile on that axis.
                        if (collageType == CollageType.CollageHorizontal)
                        {
                            if (collageInfo.TotalNumberOfHTiles > 1)        // do not collage with itself
                            {
                                // The new tile goes in the slot just past the current count, so
                                // the driver's array must have that slot. With H = 2 the target
                                // lands at index 2 with HTileLocation 2 and H becomes 3.
                                collageInfo.CollageChildInfo[collageInfo.TotalNumberOfHTiles].TargetID = targetID;
                                collageInfo.CollageChildInfo[collageInfo.TotalNumberOfHTiles].HTileLocation = collageInfo.TotalNumberOfHTiles;
                                collageInfo.TotalNumberOfHTiles++;
                            }
                            else
                            {
                                return default(CollageTopology?);
                            }
                        }
                        else if (collageType == CollageType.CollageVertical)
                        {
                            if (collageInfo.TotalNumberOfVTiles > 1)        // do not collage with itself
                            {
                                collageInfo.CollageChildInfo[collageInfo.TotalNumberOfVTiles].TargetID = targetID;
                                collageInfo.CollageChildInfo[collageInfo.TotalNumberOfVTiles].VTileLocation = collageInfo.TotalNumberOfVTiles;
                                collageInfo.TotalNumberOfVTiles++;
                            }
                            else
                            {
                                return default(CollageTopology?);
                            }
                        }
                        else
                        {
                            return default(CollageTopology?);
                        }
                    }
                }
                return (collageInfo);
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("GetCurrentCollageTopology. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return (null);
            }
        }

        /// <summary>
        /// Finds which of the two display IDs can join an existing collage: existing tile targets
        /// are marked as collaged, everything is uncollaged, the active targets are added as free,
        /// and displayID1 is tried before displayID2. Returns 0 when neither is free or on any
        /// exception.
        /// </summary>
        private static int GetTargetDisplayIDForCollage(int displayID1, int displayID2, CollageTopology topology)
        {

            int targetID = 0;

            try
            {
                // Maps target ID to whether it is already in the collage; a repeated nonzero
                // target in the topology makes Add throw, so the catch returns 0.
                Dictionary<int, bool> CollagedTargets = new Dictionary<int, bool>();
                foreach (CollageTileInfo childInfo in topology.CollageChildInfo)
                {
                    if (childInfo.TargetID != 0)
                    {
                        // Zero IDs are skipped, since unused tile slots in the driver's array hold
                        // zero.
                        CollagedTargets.Add(childInfo.TargetID, true);
                    }
                }

                // Get all the paths path/modes
                DCPathInfo[] EnumPaths = new DCPathInfo[1];
                DCPathInfo[] paths = new DCPathInfo[1];
                DCModeInfo[] modeInfo = new DCModeInfo[1];
                QueryDisplayFlags flags = QueryDisplayFlags.OnlyActivePaths;
                // This first query only gates the rest; if it fails nothing is uncollaged and 0 is
                // returned.
                if (DisplayManager.Instance.GetDisplayConfig(flags, ref EnumPaths, ref modeInfo) == NativeMethods.WinError.SUCCESS)
                {
                    // uncollage, and wait while displays restore
                    if (UnCollageAll(0) != DispModeError.Successful)
                    {
                        LoggingServices.Instance.WriteLine<DisplayCollage>("GetTargetDisplayIDForCollage. uncollage failure:", LogLevel.Error);
                    }

                    // Paths are read again after uncollaging, when the former tiles show up as
                    // separate displays.
                    if (DisplayManager.Instance.GetDisplayConfig(flags, ref paths, ref modeInfo) == NativeMethods.WinError.SUCCESS)
                    {
                        // Add all displays to the dictionary with value as false indicator that the display has not Collaged. Displays that have been collaged will have a value of true.
                        foreach (DCPathInfo pathInfo in paths)
                        {
                            // Targets already marked true keep that value; only new ones are added
                            // as free.
                            if (!CollagedTargets.ContainsKey((int)pathInfo.targetInfo.id))
                            {
                                CollagedTargets.Add((int)pathInfo.targetInfo.id, false);
                            }
                        }
                        // Example: existing tiles 101 and 102, active targets 101, 102 and 103
                        // after uncollaging; displayID1 = 103 is free and returned, while
                        // displayID1 = 101 gives 0 and displayID2 is tried.
                        targetID = FindCollageTargetID(CollagedTargets, displayID1);
                        if (targetID == 0)
                        {
                            targetID = FindCollageTargetID(CollagedTargets, displayID2);
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<DisplayCollage>("GetTargetDisplayIDForCollage. Incorrect Display ID provided!!!", LogLevel.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("GetTargetDisplayIDForCollage. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return targetID;
        }

        /// <summary>
        /// Returns displayID if it is a key in the map with a false value, meaning a free target;
        /// otherwise 0, including when the ID is absent.
        /// </summary>
        private static int FindCollageTargetID(Dictionary<int, bool> CollagedTargets, int displayID)
        {
            int targetID = 0;
            try
            {
                if (CollagedTargets.ContainsKey(displayID))
                {
                    bool bCollaged = false;
                    CollagedTargets.TryGetValue(displayID, out bCollaged);

                    // display found was not already collaged, so we can use it.
                    if (!bCollaged)
                    {
                        // A collaged or unknown display leaves targetID at 0, which callers read
                        // as no usable target.
                        targetID = displayID;
                    }
                    // else we can just roll through the enumerations until we either get our maching target ID, or not match.
                    // In resume case the target may have been kicked off.
                }
            }
            catch (Exception ex)
            {

                LoggingServices.Instance.WriteLine<DisplayCollage>("FindCollageTargetID. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return targetID;
        }
    }
}
