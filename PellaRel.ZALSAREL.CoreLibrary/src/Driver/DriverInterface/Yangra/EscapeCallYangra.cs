/*
 * Wraps graphics driver escape calls for adaptive sync (VRR), capped FPS, async compute and
 * collage bezel queries behind NTStatus-returning methods. VRR and capped-FPS calls build a
 * GFX_ESCAPE_HEADER with GetDisplayHeader for one escape function code, fill an args struct with
 * an operation or opcode, and pass it by ref to DriverInterface<T>.InvokeDriverEscape. Fields the
 * driver writes back are then read from that same struct. Setting async compute takes a separate
 * route: CreateAsyncComputeHeader serializes its args to bytes and GetKMDHeader wraps them in a
 * KM_ESCAPE_INFO for InvokeDriverEscapeKMD. Exceptions are caught and logged, so failures arrive
 * as status codes rather than throws.
 */
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Collage;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.GfxEscapeDataColor;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Gen11CFPS;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    // This class issues the control api calls to driver by wrapping it for ease of integration from managed code
    public partial class EscapeCallYangra : IEscapeInterface
    {
        #region Constants
        private const byte BYTE_FALSE = 0;
        private const byte BYTE_TRUE = 1;
        /// <summary>
        /// 0x01000000 is 16777216, one more than MAX_24BIT_VALUE, so it is the count of distinct
        /// 24-bit values rather than the largest one.
        /// </summary>
        private const int MAX_24BIT_NUM = 0x01000000;
        private const int MAX_24BIT_VALUE = 16777215; //0x00FFFFFF
        /// <summary>
        /// 0x00010000 is 65536, the count of 16-bit values, one above MAX_16BIT_VALUE.
        /// </summary>
        private const int MAX_16BIT_NUM = 0x00010000;
        private const double MAX_16BIT_VALUE = 65535; //0x0000FFFF
        private const UInt16 INVALID_ESCAPE_VERSION = 0xFFFF;
        private const UInt16 DD_CUI_ESC_VERSION = 0x0001;
        private const UInt16 DD_CUI_ESC_FILE_VERSION = 0x0002;
        /// <summary>
        /// Alias for the escape function code used for nearest-neighbour scaling requests.
        /// </summary>
        private const DD_ESCAPE_FUNC NNScalingEscapeFunction = DD_ESCAPE_FUNC.DD_ESC_GET_SET_NN_SCALING;
        #endregion

        #region  Data Members        
        /// <summary>
        /// Starts false on every new instance.
        /// </summary>
        public bool ControlAPISupported = false;
        /// <summary>
        /// Created eagerly, so each instance has its own handler from construction onward.
        /// </summary>
        public ControlAPI.ControlAPIHandler controlAPIHandler = new ControlAPI.ControlAPIHandler();
        /// <summary>
        /// Static, so every instance of this class shares this one header value.
        /// </summary>
        private static GFX_ESCAPE_HEADER _escapeHeader;
        private PowerDataLegacy.PowerFeatures supportedFeatures;
        #endregion

        #region DFPS

        #region VRR

        /// <summary>
        /// Answers for the whole adapter: it returns true when the driver reports VRR support and
        /// at least one display entry has a nonzero TargetId, without consulting uDisplayID.
        /// </summary>
        public bool AdaptiveSyncDisplayPresent(int uDisplayID = -1)
        {
            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            DD_CUI_ESC_GET_SET_VRR_ARGS get_set_vrr_args = new DD_CUI_ESC_GET_SET_VRR_ARGS
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_GET_INFO
            };
            // Both sides are cast to uint so the status can be compared as a raw value; any
            // non-success status skips the loop and yields false.
            if ((uint)NativeMethods.NTStatus.Success == (uint)DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(AdapterID, header, ref get_set_vrr_args))
            {
                // Bounded by the driver-reported NumDisplays. For example, with NumDisplays 2 and
                // TargetIds 0 and 0x1040, the first entry is passed over and the second returns
                // true.
                for (uint DisplayIndex = 0; DisplayIndex < get_set_vrr_args.NumDisplays; DisplayIndex++)
                {
                    // VrrSupported is one adapter-wide flag, so when it is not 1 no entry can
                    // match; a TargetId of 0 counts as an empty slot.
                    if ((get_set_vrr_args.VrrSupported == 1) && (get_set_vrr_args.EscVrrInfo[DisplayIndex].TargetId != 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Queries the adapter named by luid rather than AdapterID. vrrInfo is filled only for the
        /// entry whose TargetId equals displayID; if none matches, vrrInfo keeps its incoming
        /// values even when the returned status is Success.
        /// </summary>
        public NativeMethods.NTStatus GetAdaptiveSyncInfo(int displayID, LUID luid, ref AdaptiveSync vrrInfo)
        {
            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            DD_CUI_ESC_GET_SET_VRR_ARGS get_set_vrr_args = new DD_CUI_ESC_GET_SET_VRR_ARGS
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_GET_INFO
            };

            var status = DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(luid, header, ref get_set_vrr_args);

            // VRR support is checked before the loop so that an unsupported adapter never touches
            // EscVrrInfo.
            if (((uint)status == (uint)NativeMethods.NTStatus.Success) && (get_set_vrr_args.VrrSupported == 1))
            {

                for (uint DisplayIndex = 0; DisplayIndex < get_set_vrr_args.NumDisplays; DisplayIndex++)
                {
                    // When several entries share the same TargetId, the last one overwrites the
                    // earlier values.
                    if ((get_set_vrr_args.VrrSupported == 1) && (displayID == get_set_vrr_args.EscVrrInfo[DisplayIndex].TargetId))
                    {
                        vrrInfo.Supported = true;
                        vrrInfo.MaxRefreshRate = get_set_vrr_args.EscVrrInfo[DisplayIndex].MaxRr;
                        vrrInfo.MinRefreshRate = get_set_vrr_args.EscVrrInfo[DisplayIndex].MinRr;
                        // The enabled flag and the low/high FPS flags are adapter-wide fields of
                        // the reply, copied into the matched display's info.
                        vrrInfo.VRREnable = (get_set_vrr_args.VrrEnabled == 1);
                        vrrInfo.VRRHighFPSEnabled = (get_set_vrr_args.VrrHighFpsSolnEnabled == 1);
                        vrrInfo.VRRHLowFPSEnabled = (get_set_vrr_args.VrrLowFpsSolnEnabled == 1);
                    }
                }
            }
            // The raw escape status is returned whether or not a display matched.
            return status;
        }

        /// <summary>
        /// The operation alone carries the request; displayID is not written into the args, so the
        /// driver receives only ENABLE or DISABLE for AdapterID.
        /// </summary>
        public NativeMethods.NTStatus SetAdaptiveSync(int displayID, bool bEnable)
        {
            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            DD_CUI_ESC_GET_SET_VRR_ARGS set_vrr = new DD_CUI_ESC_GET_SET_VRR_ARGS
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_ENABLE
            };

            // Defaults to the enable operation and swaps to disable here, so exactly one of the
            // two is sent.
            if (!bEnable)
            {
                set_vrr.Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_DISABLE;
            }
            return DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(AdapterID, header, ref set_vrr);
        }

        /// <summary>
        /// Toggles the VRR low-FPS solution in the same way SetAdaptiveSync toggles VRR, through
        /// the LOW_FPS enable and disable operations.
        /// </summary>
        public NativeMethods.NTStatus SetAdaptiveSyncLowFPS(int displayID, bool bEnable)
        {
            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            DD_CUI_ESC_GET_SET_VRR_ARGS set_vrr = new DD_CUI_ESC_GET_SET_VRR_ARGS
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_LOW_FPS_ENABLE
            };

            if (!bEnable)
            {
                set_vrr.Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_LOW_FPS_DISABLE;
            }
            return DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(AdapterID, header, ref set_vrr);
        }

        /// <summary>
        /// Toggles the VRR high-FPS solution through the HIGH_FPS enable and disable operations,
        /// using the same VRR escape function.
        /// </summary>
        public NativeMethods.NTStatus SetAdaptiveSyncHighFPS(int displayID, bool bEnable)
        {
            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            DD_CUI_ESC_GET_SET_VRR_ARGS set_vrr = new DD_CUI_ESC_GET_SET_VRR_ARGS
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_HIGH_FPS_ENABLE
            };

            if (!bEnable)
            {
                set_vrr.Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_HIGH_FPS_DISABLE;
            }
            return DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(AdapterID, header, ref set_vrr);
        }

        #endregion
        #endregion

        #region PowerSaver

        #region ASYNC
        /// <summary>
        /// No driver call is made: a null payload returns NotImplemented after logging, and any
        /// other payload has its three flags cleared and gets NotSupported.
        /// </summary>
        public NativeMethods.NTStatus GetASyncCompute(ref ASyncComputePayload asyncComputePayload)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.NotImplemented;
            if (asyncComputePayload == null)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetASyncCompute: ASync Compute data is Null", LogLevel.Error);
                return status;
            }

            try
            {
                asyncComputePayload.RebootRequired = false;
                asyncComputePayload.Status = false;
                asyncComputePayload.Supported = false;
                // Callers see Supported false and RebootRequired false, which is what a UI needs
                // to hide or disable the option.
                return NativeMethods.NTStatus.NotSupported;
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetASyncCompute: Failed. ", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Maps the payload's Status boolean onto the driver's ON/OFF value and sends a set request
        /// through the kernel-mode escape path. If building or sending throws, the result stays
        /// NotImplemented.
        /// </summary>
        public NativeMethods.NTStatus SetASyncCompute(ASyncComputePayload asyncComputePayload)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.NotImplemented;
            if (asyncComputePayload == null)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetASyncCompute: ASync Compute data is Null", LogLevel.Error);
                return status;
            }

            try
            {
                ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS computestate = ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_OFF;
                if (asyncComputePayload.Status)
                {
                    computestate = ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_ON;
                }

                // The set opcode and requested state are serialized into the KMD escape buffer
                // before it is sent.
                KM_ESCAPE_INFO kmdEscapeData = CreateAsyncComputeHeader(ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_OP.KM_ESCAPE_ZALSAREL_SET_ASYNC_COMPUTE, computestate);

                // This goes through InvokeDriverEscapeKMD with the whole KM_ESCAPE_INFO, unlike
                // the VRR and capped-FPS calls that send a display header plus args.
                status = DriverInterface<KM_ESCAPE_INFO>.InvokeDriverEscapeKMD(AdapterID, ref kmdEscapeData);
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetASyncCompute: Failed. ", LogLevel.Error);
            }
            return status;
        }

        //This refers to the KMD Common Cui escape version for EDG-12.67 and upwards
        private KM_ESCAPE_INFO CreateAsyncComputeHeader(ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_OP opCode, ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS status)
        {
            // If serialization throws, this default-constructed value is what gets returned and
            // then passed on to the driver call.
            KM_ESCAPE_INFO kmdEscapeData = new KM_ESCAPE_INFO();
            try
            {
                //header 
                byte[] escapeData = DriverInterface<ASyncComputeYangra.DD_ZALSAREL_ESC_GET_SET_ASYNC_COMPUTE_ARGS>.GetByteArray(
                                                                                new ASyncComputeYangra.DD_ZALSAREL_ESC_GET_SET_ASYNC_COMPUTE_ARGS()
                                                                                {
                                                                                    ZALSARELSupportedVersion = 1, //KMD Common Cui version - EDG-12.67 or higher for NV
                                                                                    OpCode = opCode,
                                                                                    AsyncComputeValue = status,
                                                                                    AsyncComputeSupport = ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_SUPPORT.ASYNC_COMPUTE_NOT_SUPPORTED
                                                                                });
                // The marshalled size of the args struct tells GetKMDHeader how many bytes of
                // escapeData are meaningful.
                int escapeBufferLength = Marshal.SizeOf(typeof(ASyncComputeYangra.DD_ZALSAREL_ESC_GET_SET_ASYNC_COMPUTE_ARGS));

                kmdEscapeData = GetKMDHeader(KM_ESCAPE_OPERATION.KM_ESCAPE_ZALSAREL_GET_SET_ASYNC_COMPUTE, escapeData, escapeBufferLength);

            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("CreateAsyncComputeHeader: Failed. ", LogLevel.Error);
            }
            return kmdEscapeData;
        }

        /// <summary>
        /// Decodes a KMD reply into a payload. The first sizeof(args) bytes of EscapeData are
        /// copied and unmarshalled; Supported comes from the support field, and RebootRequired is
        /// raised when the requested state and the active state disagree. If EscapeData is shorter
        /// than the struct, Array.Copy throws and the payload returns with its constructed
        /// defaults.
        /// </summary>
        private ASyncComputePayload GetAsyncComputePayload(KM_ESCAPE_INFO kmdEscapeData)
        {
            ASyncComputePayload payload = new ASyncComputePayload();

            try
            {
                int escapeBufferLength = Marshal.SizeOf(typeof(ASyncComputeYangra.DD_ZALSAREL_ESC_GET_SET_ASYNC_COMPUTE_ARGS));
                byte[] escapeData = new byte[escapeBufferLength];
                Array.Copy(kmdEscapeData.EscapeData, escapeData, escapeBufferLength);
                ASyncComputeYangra.DD_ZALSAREL_ESC_GET_SET_ASYNC_COMPUTE_ARGS asyncComputeInfo = DriverInterface<ASyncComputeYangra.DD_ZALSAREL_ESC_GET_SET_ASYNC_COMPUTE_ARGS>.GetStructure(escapeData);

                payload.Supported = (asyncComputeInfo.AsyncComputeSupport == ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_SUPPORT.ASYNC_COMPUTE_SUPPORTED);
                // Status is reset first so that it reflects only the ON bit below.
                payload.Status = false;

                if (asyncComputeInfo.AsyncComputeValue.HasFlag(ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_ON))
                {
                    payload.Status = true;
                }

                // HasFlag treats the value as bit flags. For example, ACTIVE without ON gives
                // Status false and RebootRequired true, since the compute path is still running.
                if (!payload.Status && asyncComputeInfo.AsyncComputeValue.HasFlag(ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_ACTIVE))
                {
                    payload.RebootRequired = true;
                }

                // For example, ON together with INACTIVE gives Status true and RebootRequired
                // true, because the requested state is not yet in effect.
                if (payload.Status && asyncComputeInfo.AsyncComputeValue.HasFlag(ASyncComputeYangra.DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_INACTIVE))
                {
                    payload.RebootRequired = true;
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetAsyncComputePayload: Failed. ", LogLevel.Error);
            }

            return payload;
        }
        #endregion

        #region CFPS
        /// <summary>
        /// Queries capped-FPS support and state. A null payload returns CommandFailed; otherwise
        /// the payload is reset to unsupported/Disable before the call, so a failed escape still
        /// leaves defined values.
        /// </summary>
        public NativeMethods.NTStatus GetCFPS(ref CFPSPayload cfpsPayload)
        {
            var NTStatus = NativeMethods.NTStatus.NotSupported;
            try
            {
                if (cfpsPayload == null)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCFPS: CFPS data is Null", LogLevel.Error);
                    return NativeMethods.NTStatus.CommandFailed;
                }

                // These defaults stay in place whenever the escape fails or the driver reports no
                // support.
                cfpsPayload.Supported = false;
                cfpsPayload.CFPSState = CFPS_State.Disable;

                var DriverArgs = new DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS()
                {
                    OpCode = DD_CUI_ESC_CAPPED_FPS_OPCODE.DD_CUI_ESC_GET_CAPPED_FPS,
                    CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.DISABLE,
                    CappedFpsSupport = 0
                };

                GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_CAPPED_FPS);
                NTStatus = DriverInterface<DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS>.InvokeDriverEscape(AdapterID, header, ref DriverArgs);

                if ((uint)NTStatus == (uint)NativeMethods.NTStatus.Success)
                {
                    // Only a CappedFpsSupport value of exactly 1 counts as supported.
                    cfpsPayload.Supported = (DriverArgs.CappedFpsSupport == 1) ? true : false;

                    if (cfpsPayload.Supported)
                    {
                        switch (DriverArgs.CappedFpsState)
                        {
                            case DD_CUI_ESC_CAPPED_FPS_STATE.DISABLE:
                                cfpsPayload.CFPSState = CFPS_State.Disable;
                                break;

                            case DD_CUI_ESC_CAPPED_FPS_STATE.ENABLE:
                                cfpsPayload.CFPSState = CFPS_State.Enable;
                                break;

                            case DD_CUI_ESC_CAPPED_FPS_STATE.AUTO:
                                cfpsPayload.CFPSState = CFPS_State.Auto;
                                break;

                            // An unknown driver state clears Supported and reports Disable, even
                            // though the returned status is still Success.
                            default:
                                cfpsPayload.CFPSState = CFPS_State.Disable;
                                cfpsPayload.Supported = false;
                                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCFPS: Invalid DFPS State.  Mark Not supported.", LogLevel.Error);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception reports NotSupported, whatever status the escape returned before
                // it.
                NTStatus = NativeMethods.NTStatus.NotSupported;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCFPS. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            return NTStatus;
        }

        /// <summary>
        /// Sends the requested capped-FPS state with the SET opcode. A null payload returns
        /// CommandFailed, and an exception leaves NotSupported as the result.
        /// </summary>
        public NativeMethods.NTStatus SetCFPS(CFPSPayload cfpsPayload)
        {
            if (cfpsPayload == null)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetCFPS: CFPS data is Null", LogLevel.Error);
                return NativeMethods.NTStatus.CommandFailed;
            }

            NativeMethods.NTStatus NTStatus = NativeMethods.NTStatus.NotSupported;
            try
            {
                var DriverArgs = new DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS();

                switch (cfpsPayload.CFPSState)
                {
                    case CFPS_State.Disable:
                        DriverArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.DISABLE;
                        break;

                    case CFPS_State.Enable:
                        DriverArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.ENABLE;
                        break;

                    case CFPS_State.Auto:
                        DriverArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.AUTO;
                        break;

                    // An out-of-range UI value is logged and sent to the driver as DISABLE rather
                    // than rejected.
                    default:
                        LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetCFPS: Invalid CFPS State sent from UI.", LogLevel.Error);
                        DriverArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.DISABLE;
                        break;
                }

                // The request always claims support, whatever the driver reported on the last
                // query.
                DriverArgs.CappedFpsSupport = 1;
                DriverArgs.OpCode = DD_CUI_ESC_CAPPED_FPS_OPCODE.DD_CUI_ESC_SET_CAPPED_FPS;

                GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_CAPPED_FPS);
                NTStatus = DriverInterface<DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS>.InvokeDriverEscape(AdapterID, header, ref DriverArgs);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetCFPS. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return NTStatus;
        }

        #endregion

        #endregion
        #region Common

        /// <summary>
        /// Always NotSupported with no driver call; isVertical is left unchanged.
        /// </summary>
        public NativeMethods.NTStatus GetCollageType(ref bool isVertical)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// Reads the bezel state from the topology passed in, not from the driver. The enabled flag
        /// and the first child's four bezel sizes are copied, and bUsesMax is set to 0. An empty
        /// child list leaves bezelStatus untouched but still returns Success.
        /// </summary>
        public NativeMethods.NTStatus GetBezelStatus(CollageTopology topology, ref BezelStatus bezelStatus)
        {
            var status = NativeMethods.NTStatus.Success;

            try
            {
                // Each pass assigns the same values taken from the first child, so the outcome
                // matches a single pass.
                foreach (var CollageTileInfoChild in topology.CollageChildInfo)
                {
                    bezelStatus.bBezelStatus = topology.bBezelEnabled;

                    if (topology.CollageChildInfo.Any())
                    {
                        var topInfo = topology.CollageChildInfo.FirstOrDefault();
                        bezelStatus.bezelLeft = topInfo.Gen11BezelInfo.LeftBezelSize;
                        bezelStatus.bezelTop = topInfo.Gen11BezelInfo.TopBezelSize;
                        bezelStatus.bezelRight = topInfo.Gen11BezelInfo.RightBezelSize;
                        bezelStatus.bezelBottom = topInfo.Gen11BezelInfo.BottomBezelSize;
                        bezelStatus.bUsesMax = 0;

                    }
                }
            }
            catch (Exception)
            {
                // A null topology or child ends up here; the failure is logged and the method
                // still returns Success.
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("CollageModeYangra.GetBezelStatus. Failed:", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Returns InvalidDisplayAdapter without reading either argument.
        /// </summary>
        public NativeMethods.NTStatus SetBezelLegacy(
          CollageTopology topology,
          CollageModePayload collagePayload)
        {
            return NativeMethods.NTStatus.InvalidDisplayAdapter;
        }

        #endregion
    }
}
