/*
 * Sends display driver escape calls for collage layouts (displays tiled in a grid) and for
 * per-display color: gamma, the hue/saturation matrix and YCbCr colorimetry. Each collage method
 * fills one collage-mode argument struct, sets its Operation to GET, VALIDATE, ENABLE or DISABLE,
 * and passes it by reference to DriverCollageOperation, so the driver's answer comes back in the
 * same struct. Changes either read the current topology, edit it and then disable and re-enable
 * collage, or validate a proposed topology before enabling it. Each color method fills a sized
 * argument struct, gets a header for its escape function and invokes the escape on this adapter.
 * Every escape failure is logged and the driver status is returned to the caller.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Display.Collage;
    using Display.Model;
    using Driver.Native;
    using Logging;
    using Yangra.Model;

    /// <summary>
    /// Class of APIs for plutton display DD driver support
    /// including display enumeration, gamma, Independence Mode display adjustment, hdr tone mapping config, etc.
    /// </summary>
    public partial class EscapeCallYangra : IEscapeInterface
    {
        /// <summary>
        /// set the BezelInformation For collage Display
        /// </summary>
        /// <param name="bezelInfo">bezel information, including location child id, bezel size and display resolution.</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus SetBezelYangra(CollageBezelYangraPayload bezelInfo)
        {
            // Starts as Success, so a null payload or null child list is only logged and the
            // method still returns Success.
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Success;

            if ((bezelInfo != null) && (bezelInfo.CollageChildInfo != null))
            {
                // Read-modify-write: the live topology is fetched first, so tile positions and
                // child ids stay as the driver reported them and only the bezel fields change.
                DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS topology = new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();
                topology.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;
                status = this.DriverCollageOperation(ref topology);
                if (status == NativeMethods.NTStatus.Success)
                {
                    // With zero horizontal or vertical tiles there is no active collage, so no
                    // bezel is written, but the disable and enable steps below still run with the
                    // topology as fetched.
                    if ((topology.CollageTopology.TotalNumberOfHTiles != 0) && (topology.CollageTopology.TotalNumberOfVTiles != 0))
                    {
                        foreach (var item in bezelInfo.CollageChildInfo)
                        {
                            CollageChildInfo currentChildInfo = item;
                            // The driver topology holds four tile slots. Each payload child is
                            // compared against all four, and every slot with a matching ChildId
                            // gets the bezel sizes. A child with no match changes nothing.
                            for (int i = 0; i < 4; i++)
                            {
                                if (currentChildInfo.ChildId == topology.CollageTopology.CollageChildInfo[i].ChildId)
                                {
                                    // Each size is cast to byte, which keeps only the low eight
                                    // bits, so a size of 300 is stored as 44.
                                    topology.CollageTopology.CollageChildInfo[i].TileBezelInformation.TopBezelsize = (byte)currentChildInfo.BezelInfo.TopBezelSize;
                                    topology.CollageTopology.CollageChildInfo[i].TileBezelInformation.BottomBezelsize = (byte)currentChildInfo.BezelInfo.BottomBezelSize;
                                    topology.CollageTopology.CollageChildInfo[i].TileBezelInformation.LeftBezelsize = (byte)currentChildInfo.BezelInfo.LeftBezelSize;
                                    topology.CollageTopology.CollageChildInfo[i].TileBezelInformation.RightBezelsize = (byte)currentChildInfo.BezelInfo.RightBezelSize;
                                }
                            }
                        }
                    }

                    // The new bezel values are applied by switching collage off and back on with
                    // the edited topology. The status of the disable call is not checked.
                    topology.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_DISABLE;
                    this.DriverCollageOperation(ref topology);

                    topology.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_ENABLE;
                    // Only the enable result becomes the return value, so a failed disable still
                    // reports Success when the enable succeeds.
                    status = this.DriverCollageOperation(ref topology);
                }
            }
            else
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetBezelYangra. Failed:", LogLevel.Error);
            }

            return status;
        }

        /// <summary>
        /// IsCollageSupported API
        /// </summary>
        /// <param name="targetList">list of displays included in collage</param>
        /// <returns>Collage supported or not</returns>
        public bool IsCollageSupported(List<uint> targetList = null)
        {
            bool status = false;

            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS topology = new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();
            topology.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;

            // A null list is a plain capability query. A non-null list asks the driver whether
            // those specific displays can form a collage.
            if (targetList == null)
            {
                NativeMethods.NTStatus ret = this.DriverCollageOperation(ref topology);
                if (ret == NativeMethods.NTStatus.Success)
                {
                    // The driver reports support as the integer 1. Any other value gives false.
                    status = topology.CollageSupported == 1 ? true : false;
                }
                else
                {
                    LoggingServices.Instance.WriteLine<EscapeCallYangra>("IsCollageSupported. Failed:", LogLevel.Error);
                    status = false;
                }
            }
            else
            {
                // Builds a single-row proposal: one horizontal tile per target and one vertical
                // tile. For the list [5, 9], target 5 sits at column 0 and target 9 at column 1,
                // both in row 0.
                topology.CollageSupported = 1;
                topology.CollageTopology.TotalNumberOfHTiles = (byte)targetList.Count;
                topology.CollageTopology.TotalNumberOfVTiles = (byte)1;
                // The tile table is allocated with four entries, the fixed slot count that the
                // other collage methods also index.
                topology.CollageTopology.CollageChildInfo = new DisplayDataYangra.DD_CUI_ESC_COLLAGE_TILE_INFO[4];

                for (int i = 0; i < topology.CollageTopology.TotalNumberOfHTiles; i++)
                {
                    topology.CollageTopology.CollageChildInfo[i].ChildId = targetList[i];
                    topology.CollageTopology.CollageChildInfo[i].HTileLocation = (byte)i;
                    topology.CollageTopology.CollageChildInfo[i].VTileLocation = 0;
                }

                // VALIDATE only asks the driver whether the proposal is possible. It does not
                // switch collage on.
                topology.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_VALIDATE;
                var result = this.DriverCollageOperation(ref topology);
                if (result == NativeMethods.NTStatus.Success)
                {
                    // The driver answers through CollageConfigPossible. When the escape itself
                    // fails, status stays false, and the failure is logged only inside
                    // DriverCollageOperation.
                    if (topology.CollageConfigPossible != 0)
                    {
                        status = true;
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<EscapeCallYangra>("IsCollageSupported. Gen11 Requires two exact monitors for collage", LogLevel.Error);
                        status = false;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// GetCollageStatus API
        /// </summary>
        /// <param name="bEnable">collage enabled or not</param>
        /// <param name="bVerticalCollage">setting as vertical collage or not</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus GetCollageStatus(ref bool bEnable, ref bool bVerticalCollage)
        {
            NativeMethods.NTStatus ret = NativeMethods.NTStatus.NotSupported;
            // bEnable is cleared up front, so it reads false on every path that does not find an
            // active collage. bVerticalCollage is written only when a collage is active, so
            // otherwise it keeps the caller's value.
            bEnable = false;

            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS topology = new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();
            topology.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;

            ret = this.DriverCollageOperation(ref topology);
            if (ret == NativeMethods.NTStatus.Success)
            {
                // Collage counts as enabled only when the driver reports support and a grid with
                // at least one column and one row.
                if ((topology.CollageSupported == 1) && (topology.CollageTopology.TotalNumberOfHTiles != 0) && (topology.CollageTopology.TotalNumberOfVTiles != 0))
                {
                    bEnable = true;
                    bVerticalCollage = false;
                    // Orientation comes from comparing tile counts. A 1x2 grid (one column, two
                    // rows) is vertical. A 2x1 or a square 2x2 grid is reported as horizontal.
                    if (topology.CollageTopology.TotalNumberOfHTiles < topology.CollageTopology.TotalNumberOfVTiles)
                    {
                        bVerticalCollage = true;
                    }
                }
            }
            else
            {
                bEnable = false;
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetCollageStatus. Failed:", LogLevel.Error);
            }

            return ret;
        }

        /// <summary>
        /// GetCollageTopology API
        /// </summary>
        /// <param name="topology">topology information, including targetID, location.</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus GetCollageTopology(ref CollageTopology topology)
        {
            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS collageModeArgs = new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();
            // The request fields are pre-filled before GET. The tile table is allocated so that it
            // already has four slots when the driver fills it.
            collageModeArgs.CollageSupported = 1;

            collageModeArgs.CollageTopology.TotalNumberOfHTiles = 0;
            collageModeArgs.CollageTopology.TotalNumberOfVTiles = 0;
            collageModeArgs.CollageTopology.CollageChildInfo = new DisplayDataYangra.DD_CUI_ESC_COLLAGE_TILE_INFO[4];

            collageModeArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;
            NativeMethods.NTStatus ret = this.DriverCollageOperation(ref collageModeArgs);
            if (ret == NativeMethods.NTStatus.Success)
            {
                // A successful GET with zero columns or rows means no active collage. The method
                // then returns Unsuccessful and leaves the caller's topology untouched.
                if ((collageModeArgs.CollageTopology.TotalNumberOfHTiles != 0) && (collageModeArgs.CollageTopology.TotalNumberOfVTiles != 0))
                {
                    topology.TotalNumberOfHTiles = collageModeArgs.CollageTopology.TotalNumberOfHTiles;
                    topology.TotalNumberOfVTiles = collageModeArgs.CollageTopology.TotalNumberOfVTiles;
                    // All four driver slots are copied, including any unused ones. The caller
                    // therefore gets a four-entry array no matter how many tiles the grid has.
                    topology.CollageChildInfo = new CollageTileInfo[4];

                    for (int i = 0; i < 4; i++)
                    {
                        // The driver's unsigned child id becomes the signed TargetID. Driver bezel
                        // sizes are copied into the Gen11BezelInfo fields.
                        topology.CollageChildInfo[i].TargetID = (int)collageModeArgs.CollageTopology.CollageChildInfo[i].ChildId;
                        topology.CollageChildInfo[i].HTileLocation = collageModeArgs.CollageTopology.CollageChildInfo[i].HTileLocation;
                        topology.CollageChildInfo[i].VTileLocation = collageModeArgs.CollageTopology.CollageChildInfo[i].VTileLocation;
                        topology.CollageChildInfo[i].Gen11BezelInfo.TopBezelSize = collageModeArgs.CollageTopology.CollageChildInfo[i].TileBezelInformation.TopBezelsize;
                        topology.CollageChildInfo[i].Gen11BezelInfo.BottomBezelSize = collageModeArgs.CollageTopology.CollageChildInfo[i].TileBezelInformation.BottomBezelsize;
                        topology.CollageChildInfo[i].Gen11BezelInfo.LeftBezelSize = collageModeArgs.CollageTopology.CollageChildInfo[i].TileBezelInformation.LeftBezelsize;
                        topology.CollageChildInfo[i].Gen11BezelInfo.RightBezelSize = collageModeArgs.CollageTopology.CollageChildInfo[i].TileBezelInformation.RightBezelsize;
                    }

                    ret = NativeMethods.NTStatus.Success;
                }
                else
                {
                    ret = NativeMethods.NTStatus.Unsuccessful;
                }
            }
            else
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetCollageTopology. Failed:", LogLevel.Error);
            }

            return ret;
        }

        /// <summary>
        /// EnableCollage API
        /// </summary>
        /// <param name="topology">topology information, including targetID, location.</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus EnableCollage(CollageTopology topology)
        {
            // A zero tile count in either direction is treated as 1, so a caller that sets only
            // the columns gets a single-row grid. For example, H=3 and V=0 is sent as 3x1.
            if (topology.TotalNumberOfHTiles == 0)
            {
                topology.TotalNumberOfHTiles = 1;
            }

            if (topology.TotalNumberOfVTiles == 0)
            {
                topology.TotalNumberOfVTiles = 1;
            }

            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS collageModeArgs = new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();
            collageModeArgs.CollageSupported = 1;

            // Counts and tile locations are narrowed to byte for the driver struct.
            collageModeArgs.CollageTopology.TotalNumberOfHTiles = (byte)topology.TotalNumberOfHTiles;
            collageModeArgs.CollageTopology.TotalNumberOfVTiles = (byte)topology.TotalNumberOfVTiles;
            collageModeArgs.CollageTopology.CollageChildInfo = new DisplayDataYangra.DD_CUI_ESC_COLLAGE_TILE_INFO[4];

            // The loop runs over the caller's tile array length. The driver table holds four
            // slots.
            for (int i = 0; i < topology.CollageChildInfo.Length; i++)
            {
                collageModeArgs.CollageTopology.CollageChildInfo[i].ChildId = (uint)topology.CollageChildInfo[i].TargetID;
                collageModeArgs.CollageTopology.CollageChildInfo[i].HTileLocation = (byte)(topology.CollageChildInfo[i].HTileLocation);
                collageModeArgs.CollageTopology.CollageChildInfo[i].VTileLocation = (byte)(topology.CollageChildInfo[i].VTileLocation);
            }

            // The proposal is validated first, and ENABLE is sent only when the driver says the
            // configuration is possible.
            collageModeArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_VALIDATE;
            NativeMethods.NTStatus ret = this.DriverCollageOperation(ref collageModeArgs);
            if (ret == NativeMethods.NTStatus.Success)
            {
                if (collageModeArgs.CollageConfigPossible != 0)
                {
                    collageModeArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_ENABLE;
                    ret = this.DriverCollageOperation(ref collageModeArgs);
                }
                else
                {
                    // A valid escape that rejects the configuration is reported as NotSupported
                    // rather than as the escape's Success.
                    ret = NativeMethods.NTStatus.NotSupported;
                }
            }
            else
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("EnableCollage. Failed:", LogLevel.Error);
            }

            return ret;
        }

        /// <summary>
        /// DisableCollage API
        /// </summary>
        /// <param name="topology">topology information, including targetID, location.</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus DisableCollage(CollageTopology topology)
        {
            DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS collageModeArgs = new DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS();
            // The current state is read first, and DISABLE is sent only when that read succeeds.
            collageModeArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_GET;

            NativeMethods.NTStatus ret = this.DriverCollageOperation(ref collageModeArgs);
            if (ret == NativeMethods.NTStatus.Success)
            {
                collageModeArgs.Operation = DisplayDataYangra.DD_CUI_ESC_COLLAGE_OPERATION.DD_CUI_ESC_COLLAGE_OPERATION_DISABLE;
                // The disable request carries an empty topology: zero columns, zero rows and a
                // child id of 0 in all four slots.
                collageModeArgs.CollageSupported = 1;

                collageModeArgs.CollageTopology.TotalNumberOfHTiles = 0;
                collageModeArgs.CollageTopology.TotalNumberOfVTiles = 0;

                collageModeArgs.CollageTopology.CollageChildInfo = new DisplayDataYangra.DD_CUI_ESC_COLLAGE_TILE_INFO[4];
                for (int i = 0; i < 4; i++)
                {
                    collageModeArgs.CollageTopology.CollageChildInfo[i].ChildId = 0;
                }

                ret = this.DriverCollageOperation(ref collageModeArgs);
            }
            else
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetCollageStatus. Failed:", LogLevel.Error);
            }

            return ret;
        }

        /// <summary>
        /// The single path every collage method uses to reach the driver. It gets the header for
        /// the collage-mode escape function and invokes the escape on this adapter. Because the
        /// args are passed by reference, GET and VALIDATE results such as CollageSupported,
        /// CollageConfigPossible and the topology are read back from the same struct.
        /// </summary>
        private NativeMethods.NTStatus DriverCollageOperation(ref DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS collageModeArgs)
        {
            // Qury the display header for collage operation
            GFX_ESCAPE_HEADER header = this.GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_COLLAGE_MODE);

            NativeMethods.NTStatus ret = DriverInterface<DisplayDataYangra.DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref collageModeArgs, false);
            if (ret != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("DriverCollageOperation. Failed:", LogLevel.Error);
            }

            return ret;
        }

        /// <summary>
        /// API used to get display color feature (gamma, HueSaturation, YCbCr support) for one display
        /// </summary>
        /// <param name="displayID">display id of target display</param>
        /// <returns>display color features</returns>
        public DisplayColorFeatures GetDisplayColorsFeatures(int displayID)
        {
            // Collects gamma, hue/saturation support and YCbCr support for one display into a new
            // DisplayColorFeatures.
            DisplayColorFeatures displayFeature = new DisplayColorFeatures();

            // Query Query Current multi-stage and pipe gamma Configuration
            ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS dispGamma = new ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS();
            // The current gamma is read from the driver. On success it is converted into the
            // GammaData format and marked as not default.
            NativeMethods.NTStatus ret = this.GetDriverGamma(displayID, ref dispGamma);
            if (ret == NativeMethods.NTStatus.Success)
            {
                displayFeature.GammaData.LoadDefault = false;
                this.ConvertToGCPGamma(dispGamma, ref displayFeature.GammaData);
            }
            else
            {
                // When the gamma read fails, GammaData gets three 4096-entry channel arrays left
                // at zero, and LoadDefault is set to signal that the default ramp applies.
                displayFeature.GammaData.usValidEntries = 4096;
                displayFeature.GammaData.Red = new uint[(int)displayFeature.GammaData.usValidEntries];
                displayFeature.GammaData.Green = new uint[(int)displayFeature.GammaData.usValidEntries];
                displayFeature.GammaData.Blue = new uint[(int)displayFeature.GammaData.usValidEntries];
                displayFeature.GammaData.LoadDefault = true;
            }

            // The Hue/Saturation and Yccbcr checking is added as per cuic dll implementation
            DisplayDataYangra.DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS displayDetails = this.GetDisplayDeviceInfo(displayID);
            // Both hue/saturation support and YCbCr support are decided from the same
            // YCbCrCSCSupport field of the display details, each by its own helper.
            if (this.HueSaurationSupported(displayDetails.DispFtrSupport.YCbCrCSCSupport))
            {
                displayFeature.HueSaturationSupported = true;
            }

            if (this.YcBCrSupported(displayDetails.DispFtrSupport.YCbCrCSCSupport))
            {
                displayFeature.YCbCrSupport = true;
                // The preference starts false and is set to true only when the display's current
                // color model is YCbCr 601, 709 or 2020. An RGB model leaves it false.
                displayFeature.YCbCrEnablePreference = false;
                ColorDataYangra.DD_CUI_ESC_COLOR_MODEL colorMetry = EscapeCallYangra.GetCOLORMETRYInfo(displayID);

                if ((colorMetry == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_601) ||
                    (colorMetry == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_709) ||
                    (colorMetry == ColorDataYangra.DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_2020))
                {
                    displayFeature.YCbCrEnablePreference = true;
                }
            }

            return displayFeature;
        }

        /// <summary>
        /// API to get display gamma from driver
        /// </summary>
        /// <param name="deviceID">current device id</param>
        /// <param name="dispGamma">current gamma, output</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus GetDriverGamma(int deviceID, ref ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS dispGamma)
        {
            // Target, operation and Size are set here, so callers only supply the struct. Size is
            // the unmanaged marshaled size of the gamma struct, not its managed size.
            dispGamma.TargetId = (uint)deviceID;
            dispGamma.Operation = ColorDataYangra.DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_GET;
            dispGamma.Size = (uint)Marshal.SizeOf(typeof(ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS));

            // Qury the display header for gamma info query
            GFX_ESCAPE_HEADER header = this.GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_GAMMA);

            // The driver writes the current gamma back into dispGamma through the ref parameter.
            // The caller must check the returned status before using it.
            NativeMethods.NTStatus ret = DriverInterface<ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref dispGamma, false);
            if (ret != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDriverGamma. Driver Escape Failed.", LogLevel.Error);
            }

            return ret;
        }

        /// <summary>
        /// Set display gamma to driver
        ///  type 0 means Relative, 1 means Absolute Transform, 2 means OS provided LUT.
        /// </summary>
        /// <param name="deviceID">current device id</param>
        /// <param name="dispGamma">input gamma</param>
        /// <param name="type">parameter to identify the gamma type</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus SetDriverGamma(int deviceID, ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS dispGamma, ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS type)
        {
            // Target, operation and Size are overwritten here, so values the caller set in these
            // fields are ignored.
            dispGamma.TargetId = (uint)deviceID;
            dispGamma.Operation = ColorDataYangra.DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_SET;
            dispGamma.Size = (uint)Marshal.SizeOf(typeof(ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS));

            // For gamma configuration, config flag need set according to the config type.
            // Relative=0, --equal  ddf_msc_CscColorModel_Pipe_LUT_3D_Relative(0)
            // Absolute=1,  --equal  ddf_msc_CscColorModel_Pipe_LUT_3D(1)
            // Default = 2,  --equal  DDF_GAMMA_CAPS_DEFAULT; ddf_msc_gamma_caps_ddfDefault(2)

            // Relative Transform is need to support MPO, use relative mode in CPL app.
            if (type == ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_RELATIVE_TRANSFORM)
            {
                // Relative transform uses a 256-sample pipe LUT. Absolute transform uses 1024
                // samples. Any other type leaves the PipeLUTParams sample count and flags as the
                // caller supplied them.
                dispGamma.PipeLUTParams.NumSamples = 256;
                dispGamma.PipeLUTParams.Flags = ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_RELATIVE_TRANSFORM;
            }
            else if (type == ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_ABSOLUTE_TRANSFORM)
            {
                dispGamma.PipeLUTParams.NumSamples = 1024;
                dispGamma.PipeLUTParams.Flags = ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_ABSOLUTE_TRANSFORM;
            }

            // Qury the display header for gamma info query
            GFX_ESCAPE_HEADER header = this.GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_GAMMA);
            NativeMethods.NTStatus ret = DriverInterface<ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref dispGamma, false);
            if (ret != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDriverGamma. Driver Escape Failed.", LogLevel.Error);
            }

            return ret;
        }

        /// <summary>
        /// API to set brightness and contrast for SDR and SDR->HDR tonemapping
        /// </summary>
        /// <param name="dispColorData">brightness info is in dispColorData.ColorFeatures.GammaData</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus SetBrightnessContrast(DisplayColorData dispColorData)
        {
            // Brightness and contrast travel as a gamma ramp: the GammaData in dispColorData is
            // converted to the driver's gamma layout and then set.
            ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS driverGamma = new ColorDataYangra.DD_CUI_ESC_GET_SET_GAMMA_ARGS();
            this.ConvertToDriverGamma(dispColorData.ColorFeatures.GammaData, ref driverGamma);
            // This path always uses the relative transform, so the driver gets a 256-sample LUT.
            return this.SetDriverGamma(dispColorData.DisplayID, driverGamma, ColorDataYangra.DD_CUI_ESC_COLOR_CONFIG_FLAGS.DD_CUI_ESC_COLOR_CONFIG_FLAG_RELATIVE_TRANSFORM);
        }

        /// <summary>
        /// API to set Hue and Saturation to driver
        /// </summary>
        /// <param name="dispColorData">hue and saturation info is in dispColorData.Hue/ dispColorData.Saturation</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus SetHueSaturation(DisplayColorData dispColorData)
        {
            // First Build 3x3 Matrix from Given Saturation and Hue.
            float[] setMatrix = new float[9];
            // ValidateAndCorrect fills setMatrix in place with the nine coefficients of the 3x3
            // matrix built from the hue and saturation.
            this.ValidateAndCorrect(dispColorData.Hue, dispColorData.Saturation, true, ref setMatrix);

            ColorDataYangra.DD_CUI_ESC_SET_CSC_ARGS cscData = new ColorDataYangra.DD_CUI_ESC_SET_CSC_ARGS();
            cscData.Size = (uint)Marshal.SizeOf(typeof(ColorDataYangra.DD_CUI_ESC_SET_CSC_ARGS));
            cscData.TargetId = dispColorData.DisplayID;
            cscData.Operation = ColorDataYangra.DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_SET;
            // The matrix is sent as enabled and marked as a non-linear matrix type.
            cscData.PipeMatrix.Enable = 1;
            cscData.MatrixType = ColorDataYangra.DD_CUI_ESC_COLOR_MATRIX_TYPE.DD_CUI_ESC_COLOR_MATRIX_NON_LINEAR;
            cscData.PipeMatrix.Coefficients = new int[9];

            for (int i = 0; i < 9; i++)
            {
                // Each coefficient becomes 16.16 fixed point: multiplied by 65536, plus 0.5, then
                // truncated toward zero. For example, 1.0 becomes 65536 and 0.5 becomes 32768. For
                // a negative value such as -0.25, -16384 + 0.5 = -16383.5 truncates to -16383.
                cscData.PipeMatrix.Coefficients[i] = (int)((setMatrix[i] * 65536f) + 0.5);
            }

            // Qury the display header for csc info
            GFX_ESCAPE_HEADER header = this.GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_SET_CSC);
            // The CSC args are sent by reference on this adapter with the set-CSC header. Only the
            // status is used afterwards.
            NativeMethods.NTStatus ret = DriverInterface<ColorDataYangra.DD_CUI_ESC_SET_CSC_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref cscData, false);
            if (ret != NativeMethods.NTStatus.Success)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetHueSaturation. Driver Escape Failed.", LogLevel.Error);
            }

            return ret;
        }

        /// <summary>
        /// API to set YCbCr info to drvier
        /// </summary>
        /// <param name="dispColorData">identify whether transform to YCbCr is needed or not.</param>
        /// <returns>driver return status</returns>
        public NativeMethods.NTStatus SetYCbCr(DisplayColorData dispColorData)
        {
            // YCbCr is applied by setting the display's colorimetry to the YCbCrValue carried in
            // dispColorData.
            return this.SetCOLORIMETRYInfo(dispColorData.DisplayID, dispColorData.YCbCrValue);
        }
    }
}
