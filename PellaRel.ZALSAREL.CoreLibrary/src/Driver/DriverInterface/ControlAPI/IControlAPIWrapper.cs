/*
 * Declares the control-library calls a wrapper must expose, each returning a ctl_result_t status
 * for the caller to check.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI
{
    public interface IControlAPIWrapper
    {
        /// <summary>
        /// phAPIHandle receives the handle that wCtlClose and wCtlEnumerateDevices take as
        /// hAPIHandle.
        /// </summary>
        ctl_result_t wCtlInit(ref ctl_init_args_t pInitDesc,
                     out IntPtr phAPIHandle);

        ctl_result_t wCtlClose(IntPtr hAPIHandle);

        /// <summary>
        /// This overload only reports a count through pCount; the next overload also returns device
        /// handles through phDevices.
        /// </summary>
        ctl_result_t wCtlEnumerateDevices(nint hAPIHandle, ref uint pCount);

        ctl_result_t wCtlEnumerateDevices(nint hAPIHandle, ref uint pCount, ref nint phDevices);

        /// <summary>
        /// As with devices, this form only reports a count, and the next also returns output
        /// handles.
        /// </summary>
        ctl_result_t wCtlEnumerateDisplayOutputs(nint hDeviceAdapter, ref uint pCount);

        ctl_result_t wCtlEnumerateDisplayOutputs(nint hDeviceAdapter, ref uint pCount, ref nint phDisplayOutputs);

        ctl_result_t wCtlGetDeviceProperties(nint hDAhandle, ref ctl_device_adapter_properties_t pProperties);

        ctl_result_t wCtlGetSupportedVideoProcessingCapabilities(nint hDAhandle, ref ctl_video_processing_feature_caps_t pFeatureCaps);

        ctl_result_t wCtlGetSetVideoProcessingFeature(
            nint hDAhandle,
            ref ctl_video_processing_feature_getset_t pFeature);
    }
}
