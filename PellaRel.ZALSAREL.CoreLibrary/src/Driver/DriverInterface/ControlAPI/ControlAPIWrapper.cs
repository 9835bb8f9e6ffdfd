/*
 * Wraps the native control library so callers get a result code back from each call. One native
 * module handle is kept in a static field that every instance shares. wCtlInit loads the library
 * only when that handle is zero, and every call looks up its export by name against the handle.
 * When the lookup yields a null delegate, the call returns CTL_RESULT_ERROR_NOT_INITIALIZED. After
 * a successful wCtlClose the handle is zero, so later lookups run against a zero handle until
 * wCtlInit loads the library again.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI
{
    /// <summary>
    /// Calls the control library's exports through delegates resolved from the loaded library.
    /// wCtlInit loads the library; wCtlClose closes the API handle and unloads it again.
    /// </summary>
    public class ControlAPIWrapper : IControlAPIWrapper
    {
        private const string ControlLibraryName = "ControlLib.dll";

        /// <summary>
        /// Static, so all wrapper instances share one loaded module; zero means no module is held.
        /// </summary>
        private static IntPtr _hModule = IntPtr.Zero;

        public ctl_result_t wCtlInit(ref ctl_init_args_t pInitDesc, out IntPtr phAPIHandle)
        {
            // The out parameter must be assigned before any return, so the not-initialized path
            // hands back a zero API handle.
            phAPIHandle = IntPtr.Zero;
            // A repeated wCtlInit reuses the module it already holds instead of loading the
            // library a second time.
            if (_hModule == IntPtr.Zero)
            {
                _hModule = NativeMethods.LoadLibrary(ControlLibraryName);
            }
            ctl_pfnInit_t ctlInit = CAPILibrary<ctl_pfnInit_t>.GetDelegateFunction(_hModule, "ctlInit");
            // A null delegate is logged at Info level and reported as not initialized, and
            // phAPIHandle stays zero.
            if (ctlInit == null)
            {
                LoggingServices.Instance.WriteLine<ControlAPIWrapper>("wCtlInit. Control library not found.", LogLevel.Info, null, LogFilters.None);
                return ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED;
            }
            return ctlInit(ref pInitDesc, out phAPIHandle);
        }

        public ctl_result_t wCtlClose(IntPtr hAPIHandle)
        {
            ctl_pfnClose_t ctlClose = CAPILibrary<ctl_pfnClose_t>.GetDelegateFunction(_hModule, "ctlClose");
            if (ctlClose == null)
            {
                return ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED;
            }
            ctl_result_t result = ctlClose(hAPIHandle);
            // The module is freed only after a successful close, so a failed close keeps the
            // library loaded and the handle available for another attempt.
            if (result == ctl_result_t.CTL_RESULT_SUCCESS)
            {
                NativeMethods.FreeLibrary(_hModule);
                // Resetting the field to zero lets the next wCtlInit load the library afresh
                // instead of reusing a freed handle.
                _hModule = IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// This is the count-only form. It passes 0 in place of the device array pointer, so only
        /// pCount is exchanged by reference.
        /// </summary>
        public ctl_result_t wCtlEnumerateDevices(nint hAPIHandle, ref uint pCount)
        {
            ctl_pfnEnumerateDevices_null_t ctlEnumerateDevices = CAPILibrary<ctl_pfnEnumerateDevices_null_t>.GetDelegateFunction(_hModule, "ctlEnumerateDevices");
            return ctlEnumerateDevices == null ? ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED : ctlEnumerateDevices(hAPIHandle, ref pCount, 0);
        }

        /// <summary>
        /// phDevices is passed by reference, so the native side receives the address of the
        /// caller's storage together with pCount.
        /// </summary>
        public ctl_result_t wCtlEnumerateDevices(nint hAPIHandle, ref uint pCount, ref nint phDevices)
        {
            ctl_pfnEnumerateDevices_t ctlEnumerateDevices = CAPILibrary<ctl_pfnEnumerateDevices_t>.GetDelegateFunction(_hModule, "ctlEnumerateDevices");
            return ctlEnumerateDevices == null ? ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED : ctlEnumerateDevices(hAPIHandle, ref pCount, ref phDevices);
        }

        /// <summary>
        /// This follows the same count-only pattern as device enumeration, but for one adapter's
        /// display outputs.
        /// </summary>
        public ctl_result_t wCtlEnumerateDisplayOutputs(nint hDeviceAdapter, ref uint pCount)
        {
            ctl_pfnEnumerateDisplayOutputs_null_t ctlEnumerateDisplayOutputs = CAPILibrary<ctl_pfnEnumerateDisplayOutputs_null_t>.GetDelegateFunction(_hModule, "ctlEnumerateDisplayOutputs");
            return ctlEnumerateDisplayOutputs == null ? ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED : ctlEnumerateDisplayOutputs(hDeviceAdapter, ref pCount, 0);
        }

        public ctl_result_t wCtlEnumerateDisplayOutputs(nint hDeviceAdapter, ref uint pCount, ref nint phDisplayOutputs)
        {
            ctl_pfnEnumerateDisplayOutputs_t ctlEnumerateDisplayOutputs = CAPILibrary<ctl_pfnEnumerateDisplayOutputs_t>.GetDelegateFunction(_hModule, "ctlEnumerateDisplayOutputs");
            return ctlEnumerateDisplayOutputs == null ? ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED : ctlEnumerateDisplayOutputs(hDeviceAdapter, ref pCount, ref phDisplayOutputs);
        }

        public ctl_result_t wCtlGetDeviceProperties(nint hDAhandle, ref ctl_device_adapter_properties_t pProperties)
        {
            ctl_pfnGetDeviceProperties_t ctlGetDeviceProperties = CAPILibrary<ctl_pfnGetDeviceProperties_t>.GetDelegateFunction(_hModule, "ctlGetDeviceProperties");
            return ctlGetDeviceProperties == null ? ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED : ctlGetDeviceProperties(hDAhandle, ref pProperties);
        }

        public ctl_result_t wCtlGetSupportedVideoProcessingCapabilities(nint hDAhandle, ref ctl_video_processing_feature_caps_t pFeatureCaps)
        {
            ctl_pfnGetSupportedVideoProcessingCapabilities_t ctlGetCapabilities = CAPILibrary<ctl_pfnGetSupportedVideoProcessingCapabilities_t>.GetDelegateFunction(_hModule, "ctlGetSupportedVideoProcessingCapabilities");
            return ctlGetCapabilities == null ? ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED : ctlGetCapabilities(hDAhandle, ref pFeatureCaps);
        }

        /// <summary>
        /// Getting and setting both go through this one export. pFeature is passed by reference, so
        /// whatever the native side writes comes back in the caller's struct.
        /// </summary>
        public ctl_result_t wCtlGetSetVideoProcessingFeature(nint hDAhandle, ref ctl_video_processing_feature_getset_t pFeature)
        {
            ctl_pfnGetSetVideoProcessingFeature_t ctlGetSetFeature = CAPILibrary<ctl_pfnGetSetVideoProcessingFeature_t>.GetDelegateFunction(_hModule, "ctlGetSetVideoProcessingFeature");
            return ctlGetSetFeature == null ? ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED : ctlGetSetFeature(hDAhandle, ref pFeature);
        }
    }
}
