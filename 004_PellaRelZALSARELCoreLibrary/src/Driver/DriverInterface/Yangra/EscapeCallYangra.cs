/*
 * Sends display-driver escape calls for one adapter and converts their payloads to and from the
 * library's display and power models, covering adaptive sync (VRR), async compute, capped FPS and
 * collage bezels. Most methods follow one path: fill a payload struct with an operation code, get
 * a header from GetDisplayHeader for the escape function, pass both with this.AdapterID (or a
 * given LUID) to DriverInterface<T>.InvokeDriverEscape, and read the driver's reply from the same
 * struct only when the status is Success. Async compute takes a kernel-mode path instead:
 * CreateAsyncComputeHeader serializes its argument struct into a KM_ESCAPE_INFO for
 * InvokeDriverEscapeKMD, and GetAsyncComputePayload reverses that serialization. GetCollageType
 * and SetBezelLegacy return fixed statuses without calling the driver, and GetBezelStatus reads
 * only the topology object it is given.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    using System;
    using System.Linq;

    using Managed.IGCS.APIs.PSR.Entities;

    using PellaRel.ZALSAREL.CoreLibrary.Tools;
    using PellaRel.ZALSAREL.CoreLibrary.Logging;
    using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.DisplayData;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;

    using System.Runtime.InteropServices;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
    using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
    using PellaRel.ZALSAREL.CoreLibrary.Model.Power;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.ControlAPI;

    public partial class EscapeCallYangra : IEscapeInterface
    {
        #region Statics & Global Objects
        /// <summary>
        /// Driver payload flags are single bytes; fields are compared against BYTE_TRUE, so only
        /// the value 1 counts as true and any other byte is treated as false.
        /// </summary>
        private const byte BYTE_FALSE = 0;
        private const byte BYTE_TRUE = 1;
        /// <summary>
        /// 1024 * 1024 * 16 = 16,777,216 (2^24), the count of distinct 24-bit values;
        /// MAX_24BIT_VALUE below is one less, 16,777,215, the largest such value.
        /// </summary>
        private const int MAX_24BIT_NUM = 1024 * 1024 * 16;
        private const int MAX_24BIT_VALUE = 1024 * 1024 * 16 - 1;
        /// <summary>
        /// 1024 * 64 = 65,536 distinct 16-bit values; MAX_16BIT_VALUE is 65,535 and is declared as
        /// double, so any arithmetic that uses it is done in floating point.
        /// </summary>
        private const int MAX_16BIT_NUM = 1024 * 64;
        private const double MAX_16BIT_VALUE = 1024 * 64 - 1;
        /// <summary>
        /// 0xFFFF is the value named as an invalid escape version, kept apart from the real version
        /// numbers 1 and 2 declared below it.
        /// </summary>
        const ushort INVALID_ESCAPE_VERSION = 0xFFFF;
        const ushort DD_CUI_ESC_VERSION = 0x0001;
        const ushort DD_CUI_ESC_FILE_VERSION = 0x0002;
        #endregion Statics & Global Objects

        #region Global Variables
        /// <summary>
        /// Static, so one header instance is shared by every EscapeCallYangra object rather than
        /// held per adapter.
        /// </summary>
        private static GFX_ESCAPE_HEADER _escapeHeader = new GFX_ESCAPE_HEADER();
        private bool _controlApiSupported;
        /// <summary>
        /// Fixes the escape function used for NN scaling as a compile-time constant.
        /// </summary>
        private const DD_ESCAPE_FUNC NNScalingEscapeFunction = DD_ESCAPE_FUNC.DD_ESC_GET_SET_NN_SCALING;
        #endregion Global Objects

        private PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.PowerDataLegacy.PowerFeatures supportedFeatures;

        #region Privacy Guard Methods
        # endregion Privacy Guard Methods

        #region Adaptive Sync
        /// <summary>
        /// Check if AdaptiveSync Display exists
        /// </summary>
        public bool AdaptiveSyncDisplayPresent(int uDisplayID = -1)
        {
            // Issues the VRR escape with the GET_INFO operation; the driver fills the adapter-wide
            // flags, NumDisplays and the per-display EscVrrInfo entries in the same struct.
            var escapeHeaderInfo = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            var adaptiveSyncPayload = new DD_CUI_ESC_GET_SET_VRR_ARGS
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_GET_INFO
            };
            // Targets this.AdapterID; any status other than Success skips the scan and falls
            // through to false.
            var nStatus = DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(this.AdapterID, escapeHeaderInfo, ref adaptiveSyncPayload);
            if (nStatus == NativeMethods.NTStatus.Success)
            {
                // NumDisplays comes from the driver and bounds the EscVrrInfo index. Example:
                // NumDisplays = 2 with TargetIds 0 and 5 and VrrSupported = 1 returns true at i =
                // 1, because a TargetId of 0 is not counted as a display.
                for (var i = 0U; i < adaptiveSyncPayload.NumDisplays; ++i)
                {
                    // VrrSupported is a single adapter-level byte, so when it is not 1 no entry
                    // can match, whatever the per-display data holds.
                    if ((adaptiveSyncPayload.VrrSupported == BYTE_TRUE) && (adaptiveSyncPayload.EscVrrInfo[i].TargetId != 0))
                    {
                        return true;
                    }
                }
            }

            // Reached when the escape fails, NumDisplays is 0, VRR is unsupported, or every listed
            // TargetId is 0.
            return false;
        }
        /// <summary>
        /// get adaptive sync settings from driver
        /// </summary>
        /// <param name="displayID">target display ID</param>
        /// <param name="vrrInfo">return adaptive sync info</param>
        /// <returns></returns>
        public NativeMethods.NTStatus GetAdaptiveSyncInfo(int displayID, PellaRel.ZALSAREL.CoreLibrary.Model.Backend.LUID luid, ref PellaRel.ZALSAREL.CoreLibrary.Display.Model.AdaptiveSync vrrInfo)
        {
            var escapeHeaderInfo = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            var adaptiveSyncPayload = new DD_CUI_ESC_GET_SET_VRR_ARGS
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_GET_INFO
            };
            // Unlike the other VRR methods, this one addresses the adapter through the luid
            // argument, not this.AdapterID.
            var nStatus = DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(luid, escapeHeaderInfo, ref adaptiveSyncPayload);
            if (nStatus == NativeMethods.NTStatus.Success)
            {
                if (adaptiveSyncPayload.VrrSupported == BYTE_TRUE)
                {
                    for (var i = 0U; i < adaptiveSyncPayload.NumDisplays; ++i)
                    {
                        // vrrInfo is written only when an entry's TargetId equals displayID; if
                        // several entries match, the last one wins, and with no match vrrInfo
                        // keeps whatever the caller passed in.
                        if (adaptiveSyncPayload.VrrSupported == BYTE_TRUE && displayID == adaptiveSyncPayload.EscVrrInfo[i].TargetId)
                        {
                            vrrInfo.Supported = true;
                            // Min and max refresh rates come from the matching per-display entry,
                            // while the three enable flags below are adapter-wide bytes, each true
                            // only when it equals 1.
                            vrrInfo.MaxRefreshRate = adaptiveSyncPayload.EscVrrInfo[i].MaxRr;
                            vrrInfo.MinRefreshRate = adaptiveSyncPayload.EscVrrInfo[i].MinRr;
                            vrrInfo.VRREnable = (adaptiveSyncPayload.VrrEnabled == BYTE_TRUE);
                            vrrInfo.VRRHighFPSEnabled = (adaptiveSyncPayload.VrrHighFpsSolnEnabled == BYTE_TRUE);
                            vrrInfo.VRRHLowFPSEnabled = (adaptiveSyncPayload.VrrLowFpsSolnEnabled == BYTE_TRUE);
                        }
                    }
                }
            }
            // Returns the raw escape status, which is Success even when no entry matched
            // displayID, so the status alone cannot tell a caller whether vrrInfo was filled.
            return nStatus;
        }

        /// <summary>
        /// set adaptive sync settings to driver
        /// </summary>
        /// <param name="displayID">target display ID</param>
        /// <param name="bEnable">enable/disable</param>
        /// <returns></returns>
        public NativeMethods.NTStatus SetAdaptiveSync(int displayID, bool bEnable)
        {
            // The payload carries only an Operation and no target, so displayID does not pick a
            // display for this request.
            var escapeHeaderInfo = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            var adaptiveSyncPayload = new DD_CUI_ESC_GET_SET_VRR_ARGS()
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_ENABLE
            };
            // The operation defaults to ENABLE and is switched to DISABLE only when bEnable is
            // false.
            if (bEnable == false)
            {
                adaptiveSyncPayload.Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_DISABLE;
            }
            // The driver status is returned unchanged; nothing is read back from the payload.
            NativeMethods.NTStatus nStatus = DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(this.AdapterID, escapeHeaderInfo, ref adaptiveSyncPayload);
            return nStatus;
        }

        /// <summary>
        /// set adaptive sync LFPS settings to driver
        /// </summary>
        /// <param name="displayID">target display ID</param>
        /// <param name="bEnable">enable/disable</param>
        /// <returns></returns>
        public NativeMethods.NTStatus SetAdaptiveSyncLowFPS(int displayID, bool bEnable)
        {
            // Same flow as SetAdaptiveSync, but with the low-FPS enable and disable operations of
            // the VRR escape.
            var escapeHeaderInfo = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            var adaptiveSyncPayload = new DD_CUI_ESC_GET_SET_VRR_ARGS()
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_LOW_FPS_ENABLE
            };
            if (bEnable == false)
            {
                adaptiveSyncPayload.Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_LOW_FPS_DISABLE;
            }
            NativeMethods.NTStatus nStatus = DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(this.AdapterID, escapeHeaderInfo, ref adaptiveSyncPayload);
            return nStatus;
        }

        /// <summary>
        /// set adaptive sync HFPS settings to driver
        /// </summary>
        /// <param name="displayID">target display ID</param>
        /// <param name="bEnable">enable/disable</param>
        /// <returns></returns>
        public NativeMethods.NTStatus SetAdaptiveSyncHighFPS(int displayID, bool bEnable)
        {
            // Same flow again, using the high-FPS enable and disable operations.
            var escapeHeaderInfo = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_VRR);
            var adaptiveSyncPayload = new DD_CUI_ESC_GET_SET_VRR_ARGS()
            {
                Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_HIGH_FPS_ENABLE
            };
            if (bEnable == false)
            {
                adaptiveSyncPayload.Operation = DD_CUI_ESC_VRR_OPERATION.DD_CUI_ESC_VRR_OPERATION_HIGH_FPS_DISABLE;
            }
            NativeMethods.NTStatus nStatus = DriverInterface<DD_CUI_ESC_GET_SET_VRR_ARGS>.InvokeDriverEscape(this.AdapterID, escapeHeaderInfo, ref adaptiveSyncPayload);
            return nStatus;
        }
        #endregion Adaptive Sync

        #region ASync Compute
        public NativeMethods.NTStatus GetASyncCompute(ref PellaRel.ZALSAREL.CoreLibrary.Display.Model.ASyncComputePayload asyncComputePayload)
        {
            // NotImplemented is what a null payload gets back; the try block below returns
            // NotSupported instead.
            NativeMethods.NTStatus nStatus = NativeMethods.NTStatus.NotImplemented;

            if (asyncComputePayload == null)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetASyncCompute: ASync Compute data is Null", LogLevel.Error, null, LogFilters.None);
                return nStatus;
            }

            try
            {
                // All three flags are cleared and NotSupported is returned without any driver
                // call, so callers always see async compute as unsupported here. The catch is
                // reached only if setting a property throws.
                asyncComputePayload.RebootRequired = false;
                asyncComputePayload.Status = false;
                asyncComputePayload.Supported = false;

                return NativeMethods.NTStatus.NotSupported;
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"GetASyncCompute: Failed. ", LogLevel.Error, null, LogFilters.None);
            }
            return nStatus;
        }

        public NativeMethods.NTStatus SetASyncCompute(PellaRel.ZALSAREL.CoreLibrary.Display.Model.ASyncComputePayload asyncComputePayload)
        {
            NativeMethods.NTStatus nStatus = NativeMethods.NTStatus.NotImplemented;

            if (asyncComputePayload == null)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("SetASyncCompute: ASync Compute data is Null", LogLevel.Error, null, LogFilters.None);
                return nStatus;
            }

            try
            {
                // Maps the boolean request onto the driver's status enum: OFF unless Status is
                // true.
                ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_STATUS status = ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_OFF;
                if (asyncComputePayload.Status)
                {
                    status = ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_ON;
                }

                // Builds the kernel-mode escape with the SET opcode; if building fails,
                // CreateAsyncComputeHeader returns a default KM_ESCAPE_INFO, and that is still
                // sent.
                KM_ESCAPE_INFO kmdEscapeData = CreateAsyncComputeHeader(ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_OP.KM_ESCAPE_IGCC_SET_ASYNC_COMPUTE, status);
                // Its status becomes the result; an exception anywhere in the try leaves the
                // initial NotImplemented.
                nStatus = DriverInterface<KM_ESCAPE_INFO>.InvokeDriverEscapeKMD(this.AdapterID, ref kmdEscapeData);                
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"SetASyncCompute: Failed. ", LogLevel.Error, null, LogFilters.None);
            }

            return nStatus;
        }

        private KM_ESCAPE_INFO CreateAsyncComputeHeader(ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_OP opCode, ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_STATUS status)
        {
            KM_ESCAPE_INFO kmdEscapeData = new KM_ESCAPE_INFO();
            try
            {
                // Argument version is fixed at 1. The support field is always sent as
                // NOT_SUPPORTED, and GetAsyncComputePayload reads that field back from the
                // driver's reply.
                ASyncComputeYangra.DD_IGCC_ESC_GET_SET_ASYNC_COMPUTE_ARGS escapeArgs = new ASyncComputeYangra.DD_IGCC_ESC_GET_SET_ASYNC_COMPUTE_ARGS()
                {
                    IGCCSupportedVersion = 1,
                    OpCode = opCode,
                    AsyncComputeValue = status,
                    AsyncComputeSupport = ASyncComputeYangra.DD_IGCC_ESC_ASYNC_SUPPORT.ASYNC_COMPUTE_NOT_SUPPORTED
                };
                // The struct is flattened into raw bytes, and its marshalled size is passed
                // separately so GetKMDHeader knows how much input the escape carries.
                byte[] escapeData = DriverInterface<ASyncComputeYangra.DD_IGCC_ESC_GET_SET_ASYNC_COMPUTE_ARGS>.GetByteArray(escapeArgs);
                int inputBufferSize = Marshal.SizeOf(typeof(ASyncComputeYangra.DD_IGCC_ESC_GET_SET_ASYNC_COMPUTE_ARGS));
                // The outer KM operation is the combined GET_SET one; the opCode inside escapeArgs
                // decides between get and set.
                kmdEscapeData = GetKMDHeader(KM_ESCAPE_OPERATION.KM_ESCAPE_IGCC_GET_SET_ASYNC_COMPUTE, escapeData, inputBufferSize);
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"CreateAsyncComputeHeader: Failed. ", LogLevel.Error, null, LogFilters.None);
            }

            // On exception this is the empty KM_ESCAPE_INFO created at the top, not a partly built
            // one.
            return kmdEscapeData;
        }

        private PellaRel.ZALSAREL.CoreLibrary.Display.Model.ASyncComputePayload GetAsyncComputePayload(KM_ESCAPE_INFO kmdEscapeData)
        {
            PellaRel.ZALSAREL.CoreLibrary.Display.Model.ASyncComputePayload asyncComputePayload = new PellaRel.ZALSAREL.CoreLibrary.Display.Model.ASyncComputePayload();

            try
            {
                // Only the first Marshal.SizeOf bytes of EscapeData are copied. If EscapeData is
                // null or shorter, Array.Copy throws, the catch logs it, and the payload is
                // returned with the defaults set so far.
                int inputBufferSize = Marshal.SizeOf(typeof(ASyncComputeYangra.DD_IGCC_ESC_GET_SET_ASYNC_COMPUTE_ARGS));
                byte[] escapeData = new byte[inputBufferSize];
                Array.Copy(kmdEscapeData.EscapeData, escapeData, inputBufferSize);

                ASyncComputeYangra.DD_IGCC_ESC_GET_SET_ASYNC_COMPUTE_ARGS escapeArgs = DriverInterface<ASyncComputeYangra.DD_IGCC_ESC_GET_SET_ASYNC_COMPUTE_ARGS>.GetStructure(escapeData);

                // Supported is true only for the exact SUPPORTED value.
                asyncComputePayload.Supported = (escapeArgs.AsyncComputeSupport == ASyncComputeYangra.DD_IGCC_ESC_ASYNC_SUPPORT.ASYNC_COMPUTE_SUPPORTED);
                asyncComputePayload.Status = false;             

                // AsyncComputeValue is tested as a set of bit flags, so ON can appear together
                // with ACTIVE or INACTIVE in one value.
                if (escapeArgs.AsyncComputeValue.HasFlag(ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_ON))
                {
                    asyncComputePayload.Status = true;
                }

                // RebootRequired is set when ON is absent but ACTIVE is present. Example: a value
                // holding ACTIVE only gives Status false and RebootRequired true.
                if (!asyncComputePayload.Status && escapeArgs.AsyncComputeValue.HasFlag(ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_ACTIVE))
                {
                    asyncComputePayload.RebootRequired = true;
                }

                // The mirror case: ON together with INACTIVE gives Status true and RebootRequired
                // true. In every other combination RebootRequired stays as the new payload was
                // constructed.
                if (asyncComputePayload.Status && escapeArgs.AsyncComputeValue.HasFlag(ASyncComputeYangra.DD_IGCC_ESC_ASYNC_COMPUTE_STATUS.ASYNC_COMPUTE_INACTIVE))
                {
                    asyncComputePayload.RebootRequired = true;
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"GetAsyncComputePayload: Failed. ", LogLevel.Error, null, LogFilters.None);
            }

            return asyncComputePayload;
        }
        #endregion Async Compute

        #region NN Scaling
        #endregion NN Scaling

        #region CFPS methods
        public NativeMethods.NTStatus GetCFPS(ref PellaRel.ZALSAREL.CoreLibrary.Power.Model.CFPSPayload cfpsPayload)
        {
            NativeMethods.NTStatus nStatus;
            try
            {
                // A null payload is logged and returns CommandFailed without a driver call.
                if(cfpsPayload == null)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCFPS: CFPS data is Null", LogLevel.Error, null, LogFilters.None);
                    return NativeMethods.NTStatus.CommandFailed;
                }       

                // Defaults are written first, so a failed escape leaves the caller's payload
                // reporting unsupported and disabled.
                cfpsPayload.Supported = false;
                cfpsPayload.CFPSState = CoreLibrary.Display.Model.CFPS_State.Disable;

                // GET request; the state and support fields start at DISABLE and 0, and the driver
                // overwrites them in place.
                var cfpsArgs = new DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS();
                cfpsArgs.OpCode = DD_CUI_ESC_CAPPED_FPS_OPCODE.DD_CUI_ESC_GET_CAPPED_FPS;
                cfpsArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.DISABLE;
                cfpsArgs.CappedFpsSupport = 0;

                var escFuncHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_CAPPED_FPS);
                nStatus = DriverInterface<DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS>.InvokeDriverEscape(this.AdapterID, escFuncHeader, ref cfpsArgs);

                if (nStatus == NativeMethods.NTStatus.Success)
                {
                    // Support is true only when the driver returns exactly 1; the state is mapped
                    // only in that case.
                    cfpsPayload.Supported = (cfpsArgs.CappedFpsSupport == 1);
                    if(cfpsPayload.Supported)
                    {
                        // Driver states map one-to-one onto the UI enum; any unknown state is
                        // reported as Disable and also forces Supported back to false.
                        switch (cfpsArgs.CappedFpsState)
                        {
                            case DD_CUI_ESC_CAPPED_FPS_STATE.DISABLE:
                                cfpsPayload.CFPSState = PellaRel.ZALSAREL.CoreLibrary.Display.Model.CFPS_State.Disable;
                                break;
                            case DD_CUI_ESC_CAPPED_FPS_STATE.ENABLE:
                                cfpsPayload.CFPSState = PellaRel.ZALSAREL.CoreLibrary.Display.Model.CFPS_State.Enable;
                                break;
                            case DD_CUI_ESC_CAPPED_FPS_STATE.AUTO:
                                cfpsPayload.CFPSState = PellaRel.ZALSAREL.CoreLibrary.Display.Model.CFPS_State.Auto;
                                break;
                            default:
                                cfpsPayload.CFPSState = PellaRel.ZALSAREL.CoreLibrary.Display.Model.CFPS_State.Disable;
                                cfpsPayload.Supported = false;
                                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"GetCFPS: Invalid DFPS State.  Mark Not supported.", LogLevel.Error, null, LogFilters.None);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception makes the result NotSupported, while any payload fields already set
                // keep their values.
                nStatus = NativeMethods.NTStatus.NotSupported;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCFPS. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return nStatus;
        }

        public NativeMethods.NTStatus SetCFPS(PellaRel.ZALSAREL.CoreLibrary.Power.Model.CFPSPayload cfpsPayload)
        {
            if (cfpsPayload == null)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetCFPS: CFPS data is Null", LogLevel.Error, null, LogFilters.None);
                return NativeMethods.NTStatus.CommandFailed;
            }

            // Returned unchanged if anything in the try throws before the escape status is
            // assigned.
            NativeMethods.NTStatus nStatus = NativeMethods.NTStatus.NotSupported;
            try
            {
                var cfpsArgs = new DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS();
                // An unrecognized UI state is logged and sent as DISABLE instead of being
                // rejected, so the escape is still issued.
                switch (cfpsPayload.CFPSState)
                {
                    case PellaRel.ZALSAREL.CoreLibrary.Display.Model.CFPS_State.Disable:
                        cfpsArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.DISABLE;
                        break;
                    case PellaRel.ZALSAREL.CoreLibrary.Display.Model.CFPS_State.Enable:
                        cfpsArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.ENABLE;
                        break;
                    case PellaRel.ZALSAREL.CoreLibrary.Display.Model.CFPS_State.Auto:
                        cfpsArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.AUTO;
                        break;
                    default:
                        LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetCFPS: Invalid CFPS State sent from UI.", LogLevel.Error, null, LogFilters.None);
                        cfpsArgs.CappedFpsState = DD_CUI_ESC_CAPPED_FPS_STATE.DISABLE; 
                        break;
                }
                // Support is sent as 1 together with the SET opcode; the driver's status is the
                // only result read back.
                cfpsArgs.CappedFpsSupport = 1;
                cfpsArgs.OpCode = DD_CUI_ESC_CAPPED_FPS_OPCODE.DD_CUI_ESC_SET_CAPPED_FPS;

                var escFuncHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_CAPPED_FPS);
                nStatus = DriverInterface<DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS>.InvokeDriverEscape(this.AdapterID, escFuncHeader, ref cfpsArgs);
            }
            catch(Exception ex)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetCFPS. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return nStatus;
        }
        #endregion CFPS methods

        #region Collage methods
        public NativeMethods.NTStatus GetCollageType(ref bool isVertical)
        {
            // Always NotSupported with no driver call; isVertical is left as the caller passed it.
            NativeMethods.NTStatus nStatus = NativeMethods.NTStatus.NotSupported;
            return nStatus;
        }

        public NativeMethods.NTStatus GetBezelStatus(PellaRel.ZALSAREL.CoreLibrary.Display.Collage.CollageTopology topology, ref PellaRel.ZALSAREL.CoreLibrary.Display.Collage.BezelStatus bezelStatus)
        {
            // Starts as Success and is never changed, so even the exception path below returns
            // Success.
            NativeMethods.NTStatus nStatus = NativeMethods.NTStatus.Success;
            try
            {
                //Enumerate all child info for all tiles
                foreach (Display.Collage.CollageTileInfo collageTileInfo in topology.CollageChildInfo)
                {
                    // Every iteration copies from the first tile, so with N tiles the same values
                    // are written N times and bezelStatus ends up matching the first tile's bezel
                    // sizes and the topology's enable flag; an empty tile list leaves bezelStatus
                    // unchanged.
                    bezelStatus.bBezelStatus = topology.bBezelEnabled;
                    if (topology.CollageChildInfo.Any())
                    {
                        Display.Collage.CollageTileInfo pCollageTileInfo = topology.CollageChildInfo.FirstOrDefault();
                        bezelStatus.bezelLeft = pCollageTileInfo.Gen11BezelInfo.LeftBezelSize;
                        bezelStatus.bezelTop = pCollageTileInfo.Gen11BezelInfo.TopBezelSize;
                        bezelStatus.bezelRight = pCollageTileInfo.Gen11BezelInfo.RightBezelSize;
                        bezelStatus.bezelBottom = pCollageTileInfo.Gen11BezelInfo.BottomBezelSize;
                        // bUsesMax is always cleared to 0 for every topology.
                        bezelStatus.bUsesMax = 0;


                    }
                }
            }
            catch (Exception)
            {
                // A null topology or tile list throws here; the error is logged, and the method
                // still returns Success with bezelStatus untouched.
                LoggingServices.Instance.WriteLine<EscapeCallYangra>($"CollageModeYangra.GetBezelStatus. Failed:", LogLevel.Error, null, LogFilters.None);
            }
            return nStatus;
        }

        public NativeMethods.NTStatus SetBezelLegacy(PellaRel.ZALSAREL.CoreLibrary.Display.Collage.CollageTopology topology, PellaRel.ZALSAREL.CoreLibrary.Display.Model.CollageModePayload collagePayload)
        {
            // Always returns InvalidDisplayAdapter without reading topology or collagePayload.
            NativeMethods.NTStatus nStatus = NativeMethods.NTStatus.InvalidDisplayAdapter;
            return nStatus;
        }
        #endregion Collage methods
    }
}
