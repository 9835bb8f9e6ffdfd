/*
 * Reads and rewrites the Windows display configuration for this part of DisplayManager. It clones
 * one display onto another, moves the primary display, activates a display path, and looks up the
 * name, output type, portrait state and current mode of display targets. Each change method
 * queries paths and modes through GetDisplayConfig, edits the returned arrays in place, and hands
 * the same arrays back to NativeMethods.SetDisplayConfig with flags that apply and save the
 * result. DCCloneDisplays falls back to ActivateDisplay when the display to clone is not yet
 * active, and it asks IsInternalDisplayPortrait, which uses GetTargetPreferredMode, how to rotate
 * the other displays. The lookup helpers fill a device-info header with size, adapter, id and
 * request type before calling DisplayConfigGetDeviceInfo.
 */
using NLog;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public partial class DisplayManager : IDisplayManager
    {
        /// <summary>
        /// The dc clone displays
        /// </summary>
        /// <param name="displayID">The display identifier.</param>
        /// <param name="srcDisplayID">The display identifier.</param>
        /// <returns></returns>
        private DispModeError DCCloneDisplays(int displayID, int srcDisplayID)
        {
            // Makes displayID show the same image as srcDisplayID. Both paths, plus any active
            // path whose clone group matches either one, are put in the source's clone group with
            // their mode indices cleared. Returns Failed unless the activation fallback or the
            // final SetDisplayConfig succeeds, and returns BadParam when the source display has no
            // active path.
            DispModeError retValue = DispModeError.Failed;

            try
            {
                NativeMethods.WinError hResult = NativeMethods.WinError.InvalidParameter;
                // Clone group ids are read before the path query. The map is keyed by target id:
                // it is looked up with full ids first and later with only the low 24 bits of an
                // id.
                Dictionary<uint, ushort> cloneGroupId = QueryCloneGroup();
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
                DCPathInfo[] dcPathInfo = new DCPathInfo[1];
                DCModeInfo[] dcModeInfo = new DCModeInfo[1];
                // The one-element arrays are passed by ref, and the lengths they have after the
                // call are used as the path and mode counts below.
                hResult = GetDisplayConfig(queryFlags, ref dcPathInfo, ref dcModeInfo);

                if (hResult != NativeMethods.WinError.Success)
                {
                    return retValue;
                }
                uint cpathInfo = (uint)dcPathInfo.Count();
                uint mpathInfo = (uint)dcModeInfo.Count();

                // GetPathIndex yields -1 when displayID has no active path. In that case the
                // display is activated straight into the clone topology and none of the steps
                // below run.
                int indexFromDisplayID = GetPathIndex(displayID, dcPathInfo);

                if (indexFromDisplayID == -1)
                {
                    DispModeError error = ActivateDisplay(displayID, DCTopologyId.Clone);

                    if (error != DispModeError.Successful)
                    {
                        LoggingServices.Instance.WriteLine<DisplayInfo>("CloneDisplays: Bad Display for cloning.", LogLevel.Error);
                    }
                    else
                    {
                        retValue = DispModeError.Successful;
                    }

                    // retValue is still Failed here when activation fails, because it is only set
                    // on success.
                    return retValue;
                }

                // Unlike the display being cloned, the source must already be active; it is never
                // activated on demand.
                int indexFromSrcDisplayID = GetPathIndex(srcDisplayID, dcPathInfo);

                if (indexFromSrcDisplayID == -1)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("CloneDisplays: Something bad is going on No Primary Display Found.", LogLevel.Error);
                    return DispModeError.BadParam;
                }

                // The primary's index is taken from this same path array, before the two indices
                // may be swapped below.
                int primaryDisplayIndex = GetPrimayDisplayPathIndex(dcPathInfo, dcModeInfo);

                // The source's current rotation is the reference that the other paths are aligned
                // to in the loop below.
                DCRotation orientation = dcPathInfo[indexFromSrcDisplayID].targetInfo.rotation;

                int internalDisplayUID = 0;
                // internalDisplayUID is set only when an active internal panel is found to be
                // portrait; otherwise it stays 0.
                bool portraitMode = IsInternalDisplayPortrait(ref internalDisplayUID);

                // Rotations are adjusted across all active paths, not only the two being cloned.
                // The source keeps its rotation. When the source is the portrait internal panel,
                // every other path gets ConvertFromInternalPortraitOrientation(orientation).
                // Otherwise only the internal panel's path gets
                // ConvertToInternalPortraitOrientation(orientation), and the remaining paths keep
                // their rotation.
                for (int index = 0; index < cpathInfo; index++)
                {
                    if (dcPathInfo[index].targetInfo.id == srcDisplayID)
                    {
                        dcPathInfo[index].targetInfo.rotation = orientation;
                        continue;
                    }

                    if (portraitMode && dcPathInfo[indexFromSrcDisplayID].targetInfo.id == internalDisplayUID)
                    {
                        DCRotation convertOrientation = ConvertFromInternalPortraitOrientation(orientation);
                        dcPathInfo[index].targetInfo.rotation = convertOrientation;
                        continue;
                    }

                    if (portraitMode && dcPathInfo[index].targetInfo.id == internalDisplayUID)
                    {
                        DCRotation convertOrientation = ConvertToInternalPortraitOrientation(orientation);
                        dcPathInfo[index].targetInfo.rotation = convertOrientation;
                        continue;
                    }
                }
                // When the display being cloned is the primary, the two indices trade places, so
                // the primary's path is treated as the clone source from here on and cdevCGIDSrc
                // comes from the primary.
                if (indexFromDisplayID == primaryDisplayIndex)
                {
                    int temp = indexFromSrcDisplayID;
                    indexFromSrcDisplayID = indexFromDisplayID;
                    indexFromDisplayID = temp;
                }

                // TryGetValue leaves the group id at 0 when a target id has no entry in the map.
                cloneGroupId.TryGetValue(dcPathInfo[indexFromSrcDisplayID].targetInfo.id, out ushort cdevCGIDSrc);
                cloneGroupId.TryGetValue(dcPathInfo[indexFromDisplayID].targetInfo.id, out ushort cdevCGIDDst);
                // 65535 marks each mode index as not set, so the path is no longer tied to an
                // entry of dcModeInfo, and uint.MaxValue leaves the source id unassigned. The
                // destination takes the source's clone group, not its own; paths given the same
                // cloneGroupId form one clone set.
                dcPathInfo[indexFromDisplayID].sourceInfo.sourceModeIdx = 65535;
                dcPathInfo[indexFromDisplayID].targetInfo.targetModeIdx = 65535;
                dcPathInfo[indexFromDisplayID].targetInfo.desktopModeIdx = 65535;
                dcPathInfo[indexFromDisplayID].sourceInfo.cloneGroupId = cdevCGIDSrc;
                dcPathInfo[indexFromDisplayID].sourceInfo.id = uint.MaxValue;

                // The source path gets the same reset and keeps its own group id.
                dcPathInfo[indexFromSrcDisplayID].sourceInfo.sourceModeIdx = 65535;
                dcPathInfo[indexFromSrcDisplayID].targetInfo.targetModeIdx = 65535;
                dcPathInfo[indexFromSrcDisplayID].targetInfo.desktopModeIdx = 65535;
                dcPathInfo[indexFromSrcDisplayID].sourceInfo.cloneGroupId = cdevCGIDSrc;
                dcPathInfo[indexFromSrcDisplayID].sourceInfo.id = uint.MaxValue;

                // Every active path whose group equals either display's group is folded into the
                // source's group with its modes cleared, so a display already cloned with either
                // side stays in the clone. The key here is only the low 24 bits of the target id,
                // unlike the full-id lookups above. A path with no entry reads 0, so it joins
                // whenever either group id is 0.
                for (int index = 0; index < cpathInfo; index++)
                {
                    uint sourceAdapterId = dcPathInfo[index].targetInfo.id & 0x00FFFFFF;
                    cloneGroupId.TryGetValue(sourceAdapterId, out ushort cdevCGID);

                    if (cdevCGID == cdevCGIDSrc || cdevCGID == cdevCGIDDst)
                    {
                        dcPathInfo[index].sourceInfo.sourceModeIdx = 65535;
                        dcPathInfo[index].targetInfo.targetModeIdx = 65535;
                        dcPathInfo[index].targetInfo.desktopModeIdx = 65535;
                        dcPathInfo[index].sourceInfo.cloneGroupId = cdevCGIDSrc;
                        dcPathInfo[index].sourceInfo.id = uint.MaxValue;
                    }
                }

                // SaveToDatabase stores the applied clone as the saved configuration rather than
                // only the current one. AllowChanges is not passed here, unlike in
                // ActivateDisplay.
                SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.VirtualModeAware;
                hResult = NativeMethods.SetDisplayConfig((uint)cpathInfo, dcPathInfo, (uint)mpathInfo, dcModeInfo, flags);

                if (hResult == NativeMethods.WinError.Success)
                {
                    retValue = DispModeError.Successful;
                }
            }
            catch (Exception e)
            {
                // Any exception from the helper calls also ends here, and the method returns
                // Failed.
                LoggingServices.Instance.WriteLine<DisplayInfo>($"CloneDisplays: Exception:{e.Message}{e.InnerException?.ToString()}", LogLevel.Error);
            }

            return retValue;
        }


        /// <summary>
        /// The dc set primary display
        /// </summary>
        /// <param name="displayID">The display identifier.</param>
        /// <returns></returns>
        private DispModeError DCSetPrimaryDisplay(int displayID)
        {
            // Makes displayID the primary by moving its source to (0, 0) and shifting every other
            // source by the same offset, so the layout keeps its relative positions. Returns
            // Failed when the query or SetDisplayConfig fails or an exception occurs, and BadParam
            // when displayID has no active path.
            DispModeError retValue = DispModeError.Failed;

            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
                DCPathInfo[] dcPathInfo = new DCPathInfo[1];
                DCModeInfo[] dcModeInfo = new DCModeInfo[1];
                NativeMethods.WinError hResult = GetDisplayConfig(queryFlags, ref dcPathInfo, ref dcModeInfo);

                if (hResult != NativeMethods.WinError.Success)
                {
                    return retValue;
                }

                uint cpathInfo = (uint)dcPathInfo.Count();
                uint cModeInfo = (uint)dcModeInfo.Count();

                int pathIndex = GetPathIndex(displayID, dcPathInfo);

                if (pathIndex != -1)
                {
                    // The source mode index is used directly as an index into dcModeInfo, so the
                    // precondition is that the chosen path carries a valid source mode index and
                    // not 65535.
                    ushort sourceModeIdx = dcPathInfo[pathIndex].sourceInfo.sourceModeIdx;
                    int originalX = dcModeInfo[sourceModeIdx].sourceMode.position.x;
                    // The original position is saved before it is zeroed, because it is the offset
                    // every other source is moved by.
                    int originalY = dcModeInfo[sourceModeIdx].sourceMode.position.y;

                    // Example: the chosen display sits at (1920, 0) and another at (0, 0). After
                    // the shift the chosen one is at (0, 0) and the other at (-1920, 0), so their
                    // relative placement is kept.
                    dcModeInfo[sourceModeIdx].sourceMode.position.x = 0;
                    dcModeInfo[sourceModeIdx].sourceMode.position.y = 0;

                    // Tracks mode indices already shifted; HashSet.Add returns false for a repeat,
                    // which stops a shared mode from being moved twice.
                    HashSet<ushort> shiftedModes = new HashSet<ushort>();
                    for (int index = 0; index < cpathInfo; index++)
                    {
                        // Paths with the chosen path's source id and source mode index are
                        // skipped, so the mode already zeroed is not shifted again; a source mode
                        // that several paths share is shifted once.
                        if (dcPathInfo[pathIndex].sourceInfo.id == dcPathInfo[index].sourceInfo.id &&
                               dcPathInfo[pathIndex].sourceInfo.sourceModeIdx == dcPathInfo[index].sourceInfo.sourceModeIdx)
                        {
                            continue;
                        }
                        ushort srcModeIdx = dcPathInfo[index].sourceInfo.sourceModeIdx;
                        if (shiftedModes.Add(srcModeIdx))
                        {
                            dcModeInfo[srcModeIdx].sourceMode.position.x -= originalX;
                            dcModeInfo[srcModeIdx].sourceMode.position.y -= originalY;
                        }
                    }

                    // VirtualModeAware matches the query flags, so the mode indices read above are
                    // interpreted the same way when the configuration is set.
                    SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.VirtualModeAware;
                    hResult = NativeMethods.SetDisplayConfig(cpathInfo, dcPathInfo, (uint)cModeInfo, dcModeInfo, flags);

                    if (hResult == NativeMethods.WinError.Success)
                    {
                        retValue = DispModeError.Successful;
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("DCSetPrimaryDisplay: Bad Display for setting primary.", LogLevel.Error);
                    retValue = DispModeError.BadParam;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"DCSetPrimaryDisplay: Exception:{e.Message}{e.InnerException?.ToString()}", LogLevel.Error);
            }

            return retValue;
        }
        /// <summary>
        /// The activate display
        /// </summary>
        /// <param name="displayUID">The display identifier.</param>
        /// <param name="topologyId">The topology to join.</param>
        /// <returns></returns>
        private DispModeError ActivateDisplay(int displayUID, DCTopologyId topologyId = DCTopologyId.None)
        {
            // Brings displayUID's path into the active set. With Clone the path shares the
            // primary's source, with Extend it gets a new source mode placed right of the
            // rightmost source, and with None only the active flags change. BadParam is returned
            // for every failure: a failed query, an unknown display, a failed SetDisplayConfig, or
            // an exception.
            DispModeError retValue = DispModeError.BadParam;

            try
            {
                // AllPaths is needed because a display that is not active has no path in an
                // OnlyActivePaths query.
                QueryDisplayFlags queryFlags = QueryDisplayFlags.AllPaths | QueryDisplayFlags.VirtualModeAware;
                DCPathInfo[] dcPathInfo = new DCPathInfo[1];
                DCModeInfo[] dcModeInfo = new DCModeInfo[1];
                NativeMethods.WinError hResult = GetDisplayConfig(queryFlags, ref dcPathInfo, ref dcModeInfo);

                if (hResult != NativeMethods.WinError.Success)
                {
                    return retValue;
                }

                int indexFromDisplayID = GetPathIndex(displayUID, dcPathInfo);

                if (indexFromDisplayID != -1)
                {
                    // Setting DCPathActive turns the path on when the configuration is applied.
                    // The virtual-mode flag matches the VirtualModeAware flags used for both the
                    // query and the set.
                    dcPathInfo[indexFromDisplayID].flags |= DCPathInfoFlags.DCPathActive | DCPathInfoFlags.DCPathSupportVirtualMode;

                    if (topologyId == DCTopologyId.Clone)
                    {
                        // GetPrimayDisplayPathIndex receives the full path list from the AllPaths
                        // query. The new path reuses the primary's source id and source mode
                        // index, so both targets show one source.
                        int primaryDisplayIndex = GetPrimayDisplayPathIndex(dcPathInfo, dcModeInfo);
                        dcPathInfo[indexFromDisplayID].sourceInfo.id = dcPathInfo[primaryDisplayIndex].sourceInfo.id;
                        dcPathInfo[indexFromDisplayID].sourceInfo.sourceModeIdx = dcPathInfo[primaryDisplayIndex].sourceInfo.sourceModeIdx;
                    }
                    else if (topologyId == DCTopologyId.Extend)
                    {
                        // A new mode entry is appended to the queried mode array and becomes
                        // the new source mode, so the existing entries stay intact.
                        Array.Resize(ref dcModeInfo, dcModeInfo.Length + 1);
                        // The new entry's index is the last slot of the grown mode array, cast to
                        // ushort to fit the path's source mode index.
                        ushort appendModeAt = (ushort)(dcModeInfo.Length - 1);

                        DCSourceMode dcSourceMode = new DCSourceMode();
                        // The new source takes the target's preferred resolution; its position is
                        // set further below.
                        DisplayMode info = GetTargetPreferredMode(dcPathInfo[indexFromDisplayID].targetInfo);
                        dcSourceMode.height = info.Height;
                        dcSourceMode.width = info.Width;
                        dcModeInfo[appendModeAt].sourceMode = dcSourceMode;

                        dcModeInfo[appendModeAt].infoType = DCModeInfoType.Source;
                        dcModeInfo[appendModeAt].adapterId = dcPathInfo[indexFromDisplayID].sourceInfo.adapterId;
                        // uint.MaxValue leaves the source id unassigned; the same value is copied
                        // to the path's source id below.
                        dcModeInfo[appendModeAt].id = uint.MaxValue;

                        // Finds the source with the largest x among paths that have a source mode;
                        // because of <=, a later path at the same x wins and its width is used.
                        // Example: sources at x 0 with width 1920 and at x 1920 with width 2560
                        // put the new source at x 4480. Since maxValue starts at 0, sources at
                        // negative x are never chosen, and if none has x of 0 or more the new
                        // source lands at x 0.
                        int maxValue = 0;
                        int appendedWidth = 0;
                        foreach (DCPathInfo pathInfo in dcPathInfo)
                        {
                            // A path whose source mode index is 65535 has no entry in the mode
                            // array to read, so it is skipped.
                            if (pathInfo.sourceInfo.sourceModeIdx == 65535)
                            {
                                continue;
                            }

                            if (maxValue <= dcModeInfo[pathInfo.sourceInfo.sourceModeIdx].sourceMode.position.x)
                            {
                                maxValue = dcModeInfo[pathInfo.sourceInfo.sourceModeIdx].sourceMode.position.x;
                                appendedWidth = dcModeInfo[pathInfo.sourceInfo.sourceModeIdx].sourceMode.width;
                            }
                        }

                        dcModeInfo[appendModeAt].sourceMode.position.x = maxValue + appendedWidth;
                        dcModeInfo[appendModeAt].sourceMode.position.y = 0;

                        dcPathInfo[indexFromDisplayID].sourceInfo.id = dcModeInfo[appendModeAt].id;
                        dcPathInfo[indexFromDisplayID].sourceInfo.sourceModeIdx = appendModeAt;
                    }

                    // Unlike the clone and primary-display methods, AllowChanges is passed so
                    // SetDisplayConfig may modify the supplied configuration if required. Counts
                    // are read from the arrays again because Extend grew the mode array.
                    SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges | SdcFlags.VirtualModeAware;
                    hResult = NativeMethods.SetDisplayConfig((uint)dcPathInfo.Count(), dcPathInfo, (uint)dcModeInfo.Count(), dcModeInfo, flags);

                    if (hResult == NativeMethods.WinError.Success)
                    {
                        retValue = DispModeError.Successful;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"ActivateDisplay: Exception:{e.Message}{e.InnerException?.ToString()}", LogLevel.Error);
            }

            return retValue;
        }
        /// <summary>
        /// The get monitor name
        /// </summary>
        /// <param name="targetInfo">The target information.</param>
        /// <returns></returns>
        private string GetMonitorName(DCPathTargetInfo targetInfo)
        {
            // Returns the monitor's friendly name, or an empty string when the device-info call
            // fails or throws.
            string retStatus = string.Empty;

            try
            {
                DCTargetDeviceName dcTargetDeviceName = new DCTargetDeviceName();

                dcTargetDeviceName.header.size = (uint)Marshal.SizeOf(typeof(DCTargetDeviceName));
                dcTargetDeviceName.header.adapterId = targetInfo.adapterId;
                dcTargetDeviceName.header.id = targetInfo.targetID;
                // header.id here is targetInfo.targetID, while DCGetTargetOutputType uses
                // targetInfo.id for its request.
                dcTargetDeviceName.header.type = DCDeviceInfoType.GetTargetName;
                NativeMethods.WinError retVal = NativeMethods.DisplayConfigGetDeviceInfo(ref dcTargetDeviceName);
                if (retVal == NativeMethods.WinError.Success)
                {
                    retStatus = dcTargetDeviceName.monitorFriendlyDeviceName;

                    // An empty friendly name on an internal, embedded DisplayPort or embedded UDI
                    // output is replaced by a fixed label, so built-in panels still get a name. An
                    // empty name on any other output is returned as is.
                    if ((string.IsNullOrEmpty(retStatus)) && ((targetInfo.outputTechnology == DCVideoOutputTechnology.Internal) || (targetInfo.outputTechnology == DCVideoOutputTechnology.DisplayportEmbedded) || (targetInfo.outputTechnology == DCVideoOutputTechnology.UdiEmbedded)))
                    {
                        retStatus = "Built-In Display";
                    }
                }
                else
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("GetMonitorName: DisplayConfigGetDeviceInfo call failed!", LogLevel.Error);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetMonitorName: Exception:{e.Message}{e.InnerException?.ToString()}", LogLevel.Error);
            }

            return retStatus;
        }

        /// <summary>
        /// The dc get target device info
        /// </summary>
        /// <param name="targetInfo">The target information.</param>
        /// <returns></returns>
        private DCTargetDeviceName DCGetTargetDeviceInfo(DCPathTargetInfo targetInfo)
        {
            // Requests the same target-name record as GetMonitorName but returns the whole struct.
            // The struct is returned whether or not the call succeeds; a failure is only logged,
            // and the header fields set here are present in either case.
            DCTargetDeviceName deviceName = new DCTargetDeviceName();

            try
            {
                deviceName.header.size = (uint)Marshal.SizeOf(typeof(DCTargetDeviceName));
                deviceName.header.adapterId = targetInfo.adapterId;
                deviceName.header.id = targetInfo.targetID;
                deviceName.header.type = DCDeviceInfoType.GetTargetName;

                NativeMethods.WinError retVal = NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);

                if (retVal != NativeMethods.WinError.Success)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetTargetDeviceInfo: DisplayConfigGetDeviceInfo failed", LogLevel.Error);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"DCGetTargetDeviceInfo: Exception:{e.Message}{e.InnerException?.ToString()}", LogLevel.Error);
            }

            return deviceName;
        }

        /// <summary>
        /// Gets type of the target output.
        /// </summary>
        /// <param name="targetInfo">The target information.</param>
        /// <returns>Target output type</returns>
        private DCVideoOutputTechnology DCGetTargetOutputType(DCPathTargetInfo targetInfo)
        {
            // Other is returned only when an exception occurs before the assignment at the end of
            // the try block.
            DCVideoOutputTechnology outputTechnology = DCVideoOutputTechnology.Other;

            try
            {
                DCTargetBaseType targetBaseType = new DCTargetBaseType();
                targetBaseType.header.size = (uint)Marshal.SizeOf(typeof(DCTargetBaseType));
                targetBaseType.header.adapterId = targetInfo.adapterId;
                targetBaseType.header.id = targetInfo.id;
                targetBaseType.header.type = DCDeviceInfoType.GetTargetBaseType;
                // The base-type request uses targetInfo.id as its id, unlike the name requests,
                // which use targetID.
                NativeMethods.WinError retVal = NativeMethods.DisplayConfigGetDeviceInfo(ref targetBaseType);

                if (retVal != NativeMethods.WinError.Success)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("DCGetTargetOutputType: DisplayConfigGetDeviceInfo failed", LogLevel.Error);
                    // When the query fails, the path's own output technology replaces the queried
                    // base type.
                    targetBaseType.OutputTechnology = targetInfo.outputTechnology;
                }

                // An internal-like technology on the path overrides whatever the query returned
                // and is reported as Internal, so embedded DisplayPort and UDI panels are grouped
                // with internal ones.
                if (targetInfo.outputTechnology == DCVideoOutputTechnology.Internal ||
                    targetInfo.outputTechnology == DCVideoOutputTechnology.DisplayportEmbedded ||
                    targetInfo.outputTechnology == DCVideoOutputTechnology.UdiEmbedded)
                {
                    targetBaseType.OutputTechnology = DCVideoOutputTechnology.Internal;
                }

                outputTechnology = targetBaseType.OutputTechnology;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"DCGetTargetOutputType: Exception:{e.Message}{e.InnerException?.ToString()}", LogLevel.Error);
            }

            return outputTechnology;
        }

        /// <summary>
        /// Determines whether [is internal display portrait] [the specified target identifier].
        /// </summary>
        /// <param name="targetID">The target identifier.</param>
        /// <returns>true - if portrait</returns>
        private bool IsInternalDisplayPortrait(ref int targetID)
        {
            // This method has no try block, so exceptions from the query or from
            // GetTargetPreferredMode reach the caller. Only active paths are queried, and
            // VirtualModeAware is not requested.
            bool retVal = false;
            QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
            DCPathInfo[] dcPathInfo = new DCPathInfo[1];
            DCModeInfo[] dcModeInfo = new DCModeInfo[1];
            NativeMethods.WinError hResult = GetDisplayConfig(queryFlags, ref dcPathInfo, ref dcModeInfo);

            if (hResult == NativeMethods.WinError.Success)
            {
                foreach (DCPathInfo info in dcPathInfo)
                {
                    DCPathInfo pathInfo = info;

                    // Only outputs reported exactly as Internal are checked; embedded DisplayPort
                    // and UDI outputs are not.
                    if (pathInfo.targetInfo.outputTechnology == DCVideoOutputTechnology.Internal)
                    {
                        DisplayMode info1 = GetTargetPreferredMode(pathInfo.targetInfo);
                        // Portrait means the preferred mode is taller than wide while unrotated or
                        // turned 180 degrees, or wider than tall while turned 90 or 270 degrees.
                        // Example: 1080 x 1920 at Identity is portrait, and 1920 x 1080 at
                        // Rotate90 is portrait too.
                        if ((info1.Height > info1.Width &&
                             (info1.Orientation == DCRotation.Identity || info1.Orientation == DCRotation.Rotate180)) ||
                            (info1.Height < info1.Width &&
                             (info1.Orientation == DCRotation.Rotate90 || info1.Orientation == DCRotation.Rotate270)))
                        {
                            retVal = true;
                            // The loop does not stop at a match, so with several internal portrait
                            // panels targetID ends as the last one; it is left unchanged when none
                            // matches.
                            targetID = (int)pathInfo.targetInfo.id;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the target current mode.
        /// </summary>
        /// <param name="targetID">The target identifier.</param>
        /// <param name="inPathInfo">if set to <c>true</c> [in path information].</param>
        /// <param name="bInternalPortrait">if set to <c>true</c> [b internal portrait].</param>
        /// <returns>DisplayMode information.</returns>
        private DisplayMode GetTargetCurrentMode(int targetID, out bool inPathInfo, bool bInternalPortrait, LUID adapterId)
        {
            // Returns default(DisplayMode) with inPathInfo false when the query fails, when no
            // active path matches both targetID and adapterId, or when an exception is thrown
            // before a match.
            DisplayMode retInfo = default(DisplayMode);
            inPathInfo = false;

            try
            {
                QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
                DCPathInfo[] dcPathInfo = new DCPathInfo[1];
                DCModeInfo[] dcModeInfo = new DCModeInfo[1];
                NativeMethods.WinError hResult = GetDisplayConfig(queryFlags, ref dcPathInfo, ref dcModeInfo);

                if (hResult == NativeMethods.WinError.Success)
                {
                    foreach (DCPathInfo info in dcPathInfo)
                    {
                        DCPathInfo pathInfo = info;

                        // The target id is compared together with the adapter LUID, since a target
                        // id identifies a target only within its adapter.
                        if (pathInfo.targetInfo.id == targetID && pathInfo.targetInfo.adapterId == adapterId)
                        {
                            inPathInfo = true;
                            // This query omits VirtualModeAware, and mode indices are read through
                            // modeInfoIdx, while the methods that query with VirtualModeAware use
                            // sourceModeIdx, targetModeIdx and desktopModeIdx.
                            DCTargetMode targetMode = dcModeInfo[pathInfo.targetInfo.modeInfoIdx].targetMode;
                            DCSourceMode sourceMode = dcModeInfo[pathInfo.sourceInfo.modeInfoIdx].sourceMode;
                            // A zero width or height falls back to DefaultHeight and DefaultWidth,
                            // and that fallback is also what ends up in PinnedModeInfo below.
                            if (sourceMode.height == 0 || sourceMode.width == 0)
                            {
                                sourceMode.height = DefaultHeight;
                                sourceMode.width = DefaultWidth;
                                LoggingServices.Instance.WriteLine<DisplayInfo>("GetTargetCurrentMode: Invalid Current Mode.", LogLevel.Error);
                            }

                            retInfo.DeviceName = GetSourceName(pathInfo.sourceInfo);
                            retInfo.DisplayUID = targetID;
                            retInfo.Orientation = pathInfo.targetInfo.rotation;
                            retInfo.PortraitMode = IsPortrait(retInfo.Orientation);
                            // Width and height are swapped in portrait. Example: when IsPortrait
                            // is true for the rotation, a source mode 1920 wide and 1080 high is
                            // reported as Width 1080 and Height 1920.
                            if (retInfo.PortraitMode)
                            {
                                retInfo.Width = sourceMode.height;
                                retInfo.Height = sourceMode.width;
                            }
                            else
                            {
                                retInfo.Width = sourceMode.width;
                                retInfo.Height = sourceMode.height;
                            }

                            retInfo.xPosition = sourceMode.position.x;
                            retInfo.yPosition = sourceMode.position.y;
                            // The refresh rate comes from CalculateRefreshRate, which takes the
                            // output technology as well as the signal timing.
                            retInfo.RefreshRate = CalculateRefreshRate(targetMode.targetVideoSignalInfo, pathInfo.targetInfo.outputTechnology);

                            if (targetMode.targetVideoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced)
                            {
                                retInfo.Interlaced = true;
                            }

                            // DCGetScaling is looked up by target id alone, without the adapter
                            // LUID used in the match above.
                            retInfo.Scaling = DCGetScaling(targetID);
                            retInfo.DisplayUID = targetID;
                            retInfo.PinnedModeInfo.targetMode = targetMode;
                            retInfo.PinnedModeInfo.sourceMode = sourceMode;

                            // Stops at the first path that matches both the target and the
                            // adapter.
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetTargetCurrentMode: Exception:{e.Message}{e.InnerException?.ToString()}", LogLevel.Error);
            }

            return retInfo;
        }

        /// <summary>
        /// Gets the name of the source.
        /// </summary>
        /// <param name="sourceInfo">The source information.</param>
        /// <returns>Friendly display name</returns>
        private string GetSourceName(DCPathSourceInfo sourceInfo)
        {
            // Returns the GDI device name of the source, or an empty string if an exception
            // occurs.
            string sourceName = string.Empty;

            try
            {
                DCSourceDeviceName deviceName = new DCSourceDeviceName();
                deviceName.header.size = (uint)Marshal.SizeOf(typeof(DCSourceDeviceName));
                deviceName.header.adapterId = sourceInfo.adapterId;
                deviceName.header.id = sourceInfo.id;
                deviceName.header.type = DCDeviceInfoType.GetSourceName;
                // The result code of this call is not checked; the name is read from the struct
                // either way.
                NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);
                sourceName = deviceName.viewGdiDeviceName;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetSourceName: Exception:{e.Message}{e.InnerException?.ToString()}", LogLevel.Error);
            }

            return sourceName;
        }
    }
}
