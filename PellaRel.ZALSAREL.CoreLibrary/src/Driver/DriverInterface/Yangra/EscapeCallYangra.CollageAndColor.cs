/*
 * Sends collage (tiled multi-display) and display color requests to the graphics driver through
 * escape calls. Each collage method fills a DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS struct, sets its
 * Operation and passes it to DriverCollageOperation. The driver writes its results back into that
 * same struct. Reads use GET. Enabling uses VALIDATE then ENABLE, disabling uses GET then DISABLE,
 * and a bezel change reads the live topology, patches it, then disables and re-enables collage.
 * The color methods build gamma and CSC escape structs the same way, and the YCbCr methods go
 * through the colorimetry helpers.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Display.Collage;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using NTStatus = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    public partial class EscapeCallYangra : IEscapeInterface
    {
        #region Collage 
        /// <summary>
        /// Reads the live topology and copies each requested child's four bezel sizes onto the tile
        /// with the same ChildId. It then disables and re-enables collage with the patched struct
        /// so the driver applies them. If bezelInfo or its child list is null, it logs and returns
        /// Success without any driver call. Otherwise it returns the status of the GET or of the
        /// final ENABLE.
        /// </summary>
        public NTStatus SetBezelYangra(CollageBezelYangraPayload bezelInfo)
        {
            NTStatus status = NTStatus.Success;


            if (bezelInfo != null && bezelInfo.CollageChildInfo != null)
            {
                DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS displayCollageArgs =
                    new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();

                displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;

                status = DriverCollageOperation(ref displayCollageArgs);


                if (status == NTStatus.Success)
                {
                    // When either tile count is zero, no bezel is patched, but the disable and
                    // enable pair below still runs on the struct as the driver returned it.
                    if ((displayCollageArgs.CollageTopology.TotalNumberOfHTiles != 0) && (displayCollageArgs.CollageTopology.TotalNumberOfVTiles != 0))
                    {
                        foreach (var childInfo in bezelInfo.CollageChildInfo)
                        {
                            // Walks all four tile slots. A requested child whose ID matches no
                            // slot is ignored, and if the same ID is requested twice, the later
                            // entry's sizes win. Each size is truncated to a byte, so 260 would
                            // become 4.
                            for (int i = 0; i < 4; i++)
                            {
                                if (childInfo.ChildId == displayCollageArgs.CollageTopology.CollageChildInfo[i].ChildId)
                                {
                                    displayCollageArgs.CollageTopology.CollageChildInfo[i].TileBezelInformation.TopBezelsize = (byte)childInfo.BezelInfo.TopBezelSize;
                                    displayCollageArgs.CollageTopology.CollageChildInfo[i].TileBezelInformation.BottomBezelsize = (byte)childInfo.BezelInfo.BottomBezelSize;
                                    displayCollageArgs.CollageTopology.CollageChildInfo[i].TileBezelInformation.LeftBezelsize = (byte)childInfo.BezelInfo.LeftBezelSize;
                                    displayCollageArgs.CollageTopology.CollageChildInfo[i].TileBezelInformation.RightBezelsize = (byte)childInfo.BezelInfo.RightBezelSize;
                                }
                            }
                        }
                    }

                    // Operation is the only field changed between these two calls, so ENABLE
                    // resubmits the full topology read above, now carrying the new bezel sizes.
                    displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_DISABLE;
                    DriverCollageOperation(ref displayCollageArgs);
                    displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_ENABLE;
                    status = DriverCollageOperation(ref displayCollageArgs);
                }
            }
            else
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetBezelYangra. Failed:", LogLevel.Error, null, LogFilters.None);
            }

            return status;

        }

        /// <summary>
        /// With no target list, reports whether the driver says collage is supported at all. With a
        /// list, it builds a single-row candidate topology in list order and asks the driver only
        /// to VALIDATE it. Support then means the driver marks that configuration possible. Nothing
        /// is enabled here, and any failure yields false.
        /// </summary>
        public bool IsCollageSupported(List<uint> targetList = null)
        {
            bool isSupported = false;

            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS displayCollageArgs =
                new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();

            displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;


            if (targetList == null)
            {
                if (DriverCollageOperation(ref displayCollageArgs) == NTStatus.Success)
                {
                    isSupported = displayCollageArgs.CollageSupported == 1;
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>("IsCollageSupported. Failed:", LogLevel.Error, null, LogFilters.None);
                    isSupported = false;
                }
            }
            else
            {
                // Example: targets [3, 7] give 2 horizontal tiles and 1 vertical. Slot 0 holds
                // child 3 at HTileLocation 0, and slot 1 holds child 7 at HTileLocation 1. The
                // remaining slots stay zeroed.
                displayCollageArgs.CollageSupported = 1;
                displayCollageArgs.CollageTopology.TotalNumberOfHTiles = (byte)targetList.Count;
                displayCollageArgs.CollageTopology.TotalNumberOfVTiles = 1;
                displayCollageArgs.CollageTopology.CollageChildInfo = new DisplayDataYangra.DD_CUI_ESC_COLLAGE_TILE_INFO[4];

                for (int index = 0; index < displayCollageArgs.CollageTopology.TotalNumberOfHTiles; index++)
                {
                    displayCollageArgs.CollageTopology.CollageChildInfo[index].ChildId = targetList[index];
                    displayCollageArgs.CollageTopology.CollageChildInfo[index].HTileLocation = (byte)index;
                    displayCollageArgs.CollageTopology.CollageChildInfo[index].VTileLocation = 0;
                }

                displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_VALIDATE;

                // If this VALIDATE escape fails, isSupported stays false and only
                // DriverCollageOperation logs the failure.
                NTStatus collageValidateStatus = DriverCollageOperation(ref displayCollageArgs);

                if (collageValidateStatus == NTStatus.Success)
                {
                    // Gen11 allows only two displays to have collage feature
                    if (displayCollageArgs.CollageConfigPossible != 0)
                    {
                        isSupported = true;
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<EscapeCallYangra>("IsCollageSupported. Gen11 Requires two exact monitors for collage", LogLevel.Error, null, LogFilters.None);
                        isSupported = false;
                    }
                }
            }

            return isSupported;
        }

        /// <summary>
        /// bEnable is cleared first, so every path that finds no active collage reports it
        /// disabled. bVerticalCollage is written only when an active topology is found and
        /// otherwise keeps the caller's value. The returned status is the GET status, so Success
        /// can come back with bEnable false when collage is unsupported or has no tiles.
        /// </summary>
        public NTStatus GetCollageStatus(ref bool bEnable, ref bool bVerticalCollage)
        {
            NTStatus status = NTStatus.NotSupported;

            bEnable = false;

            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS displayCollageArgs =
                new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();

            displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;

            status = DriverCollageOperation(ref displayCollageArgs);

            if (status == NTStatus.Success)
            {
                if (displayCollageArgs.CollageSupported == 1)
                {
                    if ((displayCollageArgs.CollageTopology.TotalNumberOfHTiles != 0) && (displayCollageArgs.CollageTopology.TotalNumberOfVTiles != 0))
                    {
                        bEnable = true;
                        bVerticalCollage = false;

                        // Vertical only when there are strictly more rows than columns. A layout
                        // of 1 horizontal by 2 vertical gives true, while 2 by 1 or 1 by 1 gives
                        // false.
                        if (displayCollageArgs.CollageTopology.TotalNumberOfHTiles < displayCollageArgs.CollageTopology.TotalNumberOfVTiles)
                        {
                            bVerticalCollage = true;
                        }
                    }
                }
            }
            else
            {
                bEnable = false;
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetCollageStatus. Failed:", LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Issues a GET and copies the result into the caller's topology only when both tile counts
        /// are nonzero. When the escape succeeds but no collage is active, it returns Unsuccessful
        /// and leaves topology untouched. All four slots are copied, including empty ones, and each
        /// uint ChildId becomes an int TargetID.
        /// </summary>
        public NTStatus GetCollageTopology(ref CollageTopology topology)
        {
            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS displayCollageArgs =
                new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();

            // Starts from a zeroed topology with a four-slot tile array; the GET below overwrites
            // these fields with what the driver reports.
            displayCollageArgs.CollageSupported = 1;
            displayCollageArgs.CollageTopology.TotalNumberOfHTiles = 0;
            displayCollageArgs.CollageTopology.TotalNumberOfVTiles = 0;
            displayCollageArgs.CollageTopology.CollageChildInfo = new DisplayDataYangra.DD_CUI_ESC_COLLAGE_TILE_INFO[4];
            displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;

            NTStatus status = DriverCollageOperation(ref displayCollageArgs);

            if (status == NTStatus.Success)
            {
                if ((displayCollageArgs.CollageTopology.TotalNumberOfHTiles != 0) && (displayCollageArgs.CollageTopology.TotalNumberOfVTiles != 0))
                {
                    topology.TotalNumberOfHTiles = displayCollageArgs.CollageTopology.TotalNumberOfHTiles;
                    topology.TotalNumberOfVTiles = displayCollageArgs.CollageTopology.TotalNumberOfVTiles;
                    topology.CollageChildInfo = new CollageTileInfo[4];

                    for (int index = 0; index < 4; index++)
                    {
                        topology.CollageChildInfo[index].TargetID = (int)(displayCollageArgs.CollageTopology.CollageChildInfo[index].ChildId);
                        topology.CollageChildInfo[index].HTileLocation = displayCollageArgs.CollageTopology.CollageChildInfo[index].HTileLocation;
                        topology.CollageChildInfo[index].VTileLocation = displayCollageArgs.CollageTopology.CollageChildInfo[index].VTileLocation;
                        //Gen11 bezel info
                        topology.CollageChildInfo[index].Gen11BezelInfo.TopBezelSize = displayCollageArgs.CollageTopology.CollageChildInfo[index].TileBezelInformation.TopBezelsize;
                        topology.CollageChildInfo[index].Gen11BezelInfo.BottomBezelSize = displayCollageArgs.CollageTopology.CollageChildInfo[index].TileBezelInformation.BottomBezelsize;
                        topology.CollageChildInfo[index].Gen11BezelInfo.LeftBezelSize = displayCollageArgs.CollageTopology.CollageChildInfo[index].TileBezelInformation.LeftBezelsize;
                        topology.CollageChildInfo[index].Gen11BezelInfo.RightBezelSize = displayCollageArgs.CollageTopology.CollageChildInfo[index].TileBezelInformation.RightBezelsize;
                    }

                    status = NTStatus.Success;
                }
                else
                {
                    status = NTStatus.Unsuccessful;
                }
            }
            else
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetCollageTopology. Failed:", LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// A zero tile count in either direction is treated as 1, so a request of 2 horizontal by 0
        /// vertical is sent as 2 by 1. The layout is validated first, and ENABLE is issued only if
        /// the driver marks it possible. Otherwise the method returns NotSupported without changing
        /// the display state.
        /// </summary>
        public NTStatus EnableCollage(CollageTopology topology)
        {
            if (topology.TotalNumberOfHTiles == 0)
            {
                //Assume TotalHorizontalMonitors is 1 for single tile topology.
                topology.TotalNumberOfHTiles = 1;
            }

            if (topology.TotalNumberOfVTiles == 0)
            {
                // Assume TotalVerticalMonitors is 1 for single tile topology.
                topology.TotalNumberOfVTiles = 1;
            }


            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS displayCollageArgs =
                new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();

            displayCollageArgs.CollageSupported = 1;
            displayCollageArgs.CollageTopology.TotalNumberOfHTiles = (byte)topology.TotalNumberOfHTiles;
            displayCollageArgs.CollageTopology.TotalNumberOfVTiles = (byte)topology.TotalNumberOfVTiles;
            displayCollageArgs.CollageTopology.CollageChildInfo = new DisplayDataYangra.DD_CUI_ESC_COLLAGE_TILE_INFO[4];

            // Copies every caller tile into the four-slot driver array, so the caller's
            // CollageChildInfo must hold at most four entries. TargetID is cast to uint and the
            // tile locations to byte.
            for (int index = 0; index < topology.CollageChildInfo.Length; index++)
            {
                displayCollageArgs.CollageTopology.CollageChildInfo[index].ChildId = (uint)topology.CollageChildInfo[index].TargetID;
                displayCollageArgs.CollageTopology.CollageChildInfo[index].HTileLocation = (byte)topology.CollageChildInfo[index].HTileLocation;
                displayCollageArgs.CollageTopology.CollageChildInfo[index].VTileLocation = (byte)topology.CollageChildInfo[index].VTileLocation;
            }

            displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_VALIDATE;
            NTStatus status = DriverCollageOperation(ref displayCollageArgs);

            if (status == NTStatus.Success)
            {
                if (displayCollageArgs.CollageConfigPossible != 0)
                {
                    displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_ENABLE;
                    status = DriverCollageOperation(ref displayCollageArgs);
                }
                else
                {
                    // NotSupported separates a layout the driver rejected from a failed escape,
                    // which keeps the driver's own status.
                    status = NTStatus.NotSupported;
                }
            }
            else
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("EnableCollage. Failed:", LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Confirms with a GET that the collage escape works, then sends DISABLE with an empty
        /// topology. If the GET fails, nothing is disabled and its status is returned.
        /// </summary>
        public NTStatus DisableCollage(CollageTopology topology)
        {
            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS displayCollageArgs =
                new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();

            displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;

            NTStatus status = DriverCollageOperation(ref displayCollageArgs);

            if (status == NTStatus.Success)
            {
                displayCollageArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_DISABLE;
                // The disable request carries zero tile counts and four slots whose ChildId is 0,
                // rather than the topology just read.
                displayCollageArgs.CollageSupported = 1;
                displayCollageArgs.CollageTopology.TotalNumberOfHTiles = 0;
                displayCollageArgs.CollageTopology.TotalNumberOfVTiles = 0;
                displayCollageArgs.CollageTopology.CollageChildInfo = new DisplayDataYangra.DD_CUI_ESC_COLLAGE_TILE_INFO[4];

                for (int index = 0; index < 4; index++)
                {
                    displayCollageArgs.CollageTopology.CollageChildInfo[index].ChildId = 0;
                }

                status = DriverCollageOperation(ref displayCollageArgs);

            }
            else
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetCollageStatus. Failed:", LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Every collage request in this class goes through here. It builds the
        /// DD_ESC_GET_SET_COLLAGE_MODE header and invokes the escape on AdapterID, and the
        /// Operation field tells the driver what to do. Because the args are passed by ref, GET
        /// results and CollageConfigPossible come back in the caller's struct. Any non-success is
        /// logged here, so the callers' own log lines are in addition to this one.
        /// </summary>
        private NTStatus DriverCollageOperation(ref DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS collageModeArgs)
        {
            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_COLLAGE_MODE);
            NTStatus status = DriverInterface<DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref collageModeArgs, false);

            if (status != NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("DriverCollageOperation. Failed:", LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }
        #endregion Collage
        #region Display Color

        /// <summary>
        /// Gets save values of data for display color class mentioned under display model.
        /// </summary>
        /// <param name="displayID">Display ID</param>
        /// <returns>Returns the display color features</returns>
        public DisplayColorFeatures GetDisplayColorsFeatures(int displayID)
        {
            DisplayColorFeatures dispColorData = new DisplayColorFeatures();
            ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS dispGamma = new ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS();

            //Driver get calls
            if (GetDriverGamma(displayID, ref dispGamma) == NTStatus.Success)
            {
                dispColorData.GammaData.LoadDefault = false;
                ConvertToGCPGamma(dispGamma, ref dispColorData.GammaData);
            }
            else
            {
                dispColorData.GammaData.usValidEntries = 4096;
                dispColorData.GammaData.Red = new uint[dispColorData.GammaData.usValidEntries];
                dispColorData.GammaData.Green = new uint[dispColorData.GammaData.usValidEntries];
                dispColorData.GammaData.Blue = new uint[dispColorData.GammaData.usValidEntries];
                dispColorData.GammaData.LoadDefault = true;
            }

            // Both the hue/saturation flag and the YCbCr flag are derived from the same
            // YCbCrCSCSupport field of the display query. Each stays false unless its helper
            // accepts that value.
            DisplayDataYangra.DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS query = GetDisplayDeviceInfo(displayID);

            if (HueSaurationSupported(query.DispFtrSupport.YCbCrCSCSupport))
            {
                dispColorData.HueSaturationSupported = true;
            }

            if (YcBCrSupported(query.DispFtrSupport.YCbCrCSCSupport))
            {
                dispColorData.YCbCrSupport = true;

                ColorDataYangra.DD_CUI_ESC_COLOR_MODEL ycbcr = GetCOLORMETRYInfo(displayID);

                // The preference is true only when the current color model is YCbCr 601, 709 or
                // 2020; any other model leaves it false.
                dispColorData.YCbCrEnablePreference = false;

                if (ycbcr == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_601 || ycbcr == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_709 || ycbcr == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_2020)
                {
                    dispColorData.YCbCrEnablePreference = true;
                }
            }
            return dispColorData;
        }

        /// <summary>
        /// Gamma data get for display
        /// </summary>
        /// <param name="deviceID">Device ID</param>
        /// <param name="dispGamma">Display gamma percentage</param>
        /// <returns>Native status 0.</returns>
        public NTStatus GetDriverGamma(int deviceID, ref ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS dispGamma)
        {
            // Targets the display, requests a GET and stamps Size with the marshalled struct size.
            // The driver then fills dispGamma's table through the ref argument.
            dispGamma.TargetId = (uint)deviceID;
            dispGamma.Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_GET;
            dispGamma.Size = (uint)Marshal.SizeOf(typeof(ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS));

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_GAMMA);

            NTStatus nStatus = DriverInterface<ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS>.InvokeDriverEscape(AdapterID, escHeader, ref dispGamma, false);

            if (nStatus != NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDriverGamma. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }

            return nStatus;
        }

        /// <summary>
        /// Gamma data set
        /// </summary>
        /// <param name="deviceID">Device ID</param>
        /// <param name="dispGamma">Display gamma percentage</param>
        /// <param name="type">Gamma type</param>
        /// <returns>Native status 0.</returns>
        public NTStatus SetDriverGamma(int deviceID, ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS dispGamma, ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS type)
        {
            dispGamma.TargetId = (uint)deviceID;
            dispGamma.Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_SET;
            dispGamma.Size = (uint)Marshal.SizeOf(typeof(ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS));

            // A relative transform sends 256 samples and an absolute one sends 1024. Any other
            // type leaves NumSamples and Flags as they arrived in dispGamma.
            if (type == ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_RELATIVE_TRANSFORM)
            {
                dispGamma.PipeLUTParams.NumSamples = 256;
                dispGamma.PipeLUTParams.Flags = ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_RELATIVE_TRANSFORM;
            }
            else if (type == ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_ABSOLUTE_TRANSFORM)
            {
                dispGamma.PipeLUTParams.NumSamples = 1024;
                dispGamma.PipeLUTParams.Flags = ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_ABSOLUTE_TRANSFORM;
            }

            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_GAMMA);

            NTStatus nStatus = DriverInterface<ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS>.InvokeDriverEscape(AdapterID, escHeader, ref dispGamma, false);

            if (nStatus != NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDriverGamma. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }

            return nStatus;
        }

        /// <summary>
        /// Set brightness and contrast values
        /// </summary>
        /// <param name="dispColorData">Color data</param>
        /// <returns>Returns native status</returns>
        public NTStatus SetBrightnessContrast(DisplayColorData dispColorData)
        {
            // Brightness and contrast travel inside GammaData. They are converted to the driver
            // gamma layout and always applied as a relative transform with 256 samples.
            ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS dispGamma = new ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS();
            ConvertToDriverGamma(dispColorData.ColorFeatures.GammaData, ref dispGamma);

            // Device update happens thru gamma call
            return SetDriverGamma(dispColorData.DisplayID, dispGamma, ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_RELATIVE_TRANSFORM);

        }

        /// <summary>
        /// Set Hue and Saturation values
        /// </summary>
        /// <param name="dispColorData">Color data</param>
        /// <returns>Returns native status</returns>
        public NTStatus SetHueSaturation(DisplayColorData dispColorData)
        {
            // ValidateAndCorrect fills this 3x3 matrix, in nine elements, from the requested hue
            // and saturation before the values are converted for the driver.
            float[] matrixElements = new float[9];

            ValidateAndCorrect(dispColorData.Hue, dispColorData.Saturation, true, ref matrixElements);

            ColorDataYangra.DD_CUI_ESC_SET_CSC_ARGS data = new ColorDataYangra.DD_CUI_ESC_SET_CSC_ARGS();
            data.Size = (uint)Marshal.SizeOf(typeof(ColorDataYangra.DD_CUI_ESC_SET_CSC_ARGS));
            data.TargetId = dispColorData.DisplayID;
            data.Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_SET;
            data.PipeMatrix.Enable = 1;
            data.MatrixType = ColorDataYangra.DD_CUI_ESC_COLOR_MATRIX_TYPE.DD_CUI_ESC_COLOR_MATRIX_NON_LINEAR;
            data.PipeMatrix.Coefficients = new Int32[9];

            //Convert the driver provided matrix with DCC Provided values
            for (int eachCoefficientIndex = 0; eachCoefficientIndex < 9; eachCoefficientIndex++)
            {
                // Converts each coefficient to fixed point with 16 fractional bits. Adding 0.5
                // before the truncating cast rounds non-negative values to the nearest step: 1.0
                // becomes 65536.5, then 65536, and 0.25 becomes 16384.5, then 16384.
                data.PipeMatrix.Coefficients[eachCoefficientIndex] = (int)((matrixElements[eachCoefficientIndex] * 65536f) + 0.5);
            }

            // The matrix is sent enabled, as the non-linear matrix type, through the separate
            // SET_CSC escape rather than the gamma escape.
            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_SET_CSC);
            NTStatus status = DriverInterface<ColorDataYangra.DD_CUI_ESC_SET_CSC_ARGS>.InvokeDriverEscape(AdapterID, escHeader, ref data, false);

            if (status != NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetHueSaturation. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        public NTStatus SetYCbCr(DisplayColorData dispColorData)
        {

            // Applies YCbCrValue as the display's colorimetry and returns that call's status
            // unchanged.
            return SetCOLORIMETRYInfo(dispColorData.DisplayID, dispColorData.YCbCrValue);
        }

        public bool GetYCbCr(int displayID)
        {
            bool YcBcrStatus = false;
            // Uses the same three-model test as GetDisplayColorsFeatures. Only YCbCr 601, 709 or
            // 2020 count as enabled.
            ColorDataYangra.DD_CUI_ESC_COLOR_MODEL ycbcr = GetCOLORMETRYInfo(displayID);

            if (ycbcr == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_601 || ycbcr == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_709 || ycbcr == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_2020)
            {
                YcBcrStatus = true;
            }

            return YcBcrStatus;
        }
        #endregion Display Color

    }
}
