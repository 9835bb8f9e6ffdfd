/*
 * Wraps a native control library, reached through ControlAPIWrapper, so that video processing
 * settings can be read and written on the adapters the library reports. Initialize opens the
 * library handle. EnumerateDevices then fills hDevices with one native handle per adapter, and
 * InitializeDisplaySettings caches each adapter's properties in stdeviceAdapterProperties, keyed
 * by index. GetSetVideoProcessingFeature is the public entry for video settings: it asks the
 * library for the feature's capabilities, then dispatches to a typed getter or setter that
 * marshals a struct into unmanaged memory, calls the library against hDevices[0] and frees the
 * memory. Failures come back as ctl_result_t or NTStatus codes, and exceptions are logged rather
 * than rethrown.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI
{
    using Logging;
    using Model.Backend;
    using NTStatus = Native.NativeMethods.NTStatus;
    using Video.Model;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    // \brief This class handles all interactions with Control Library API DLL .
    public class ControlAPIHandler
    {
        /// <summary>
        /// Single wrapper instance through which every native call in this class is made.
        /// </summary>
        private ControlAPIWrapper controlAPIWrapper = new ControlAPIWrapper();

        /// <summary>
        /// Used here only for CTL_MAKE_VERSION and the implementation version constants when the
        /// init arguments are built.
        /// </summary>
        private igcl_api igcl = new igcl_api();

        /// <summary>
        /// Upper bound on the adapter count the library may report. EnumerateDevices rejects a
        /// larger count, for example 26, with CTL_RESULT_ERROR_INVALID_SIZE before it allocates any
        /// buffer.
        /// </summary>
        private const int MAX_REASONABLE_ADAPTER_COUNT = 25;

        /// <summary>
        /// Library handle that wCtlInit fills in Initialize and that enumeration and Close pass
        /// back to the library. Close resets it to a zero IntPtr after a successful close.
        /// </summary>
        private IntPtr hAPIHandle;

        /// <summary>
        /// One native handle per adapter, in the order the library enumerated them. It is null
        /// until EnumerateDevices reaches its second call. Index 0 is the adapter that every video
        /// processing get and set in this class talks to.
        /// </summary>
        private IntPtr[] hDevices;
        private ctl_mux_output_handle_t[] hMuxDevices;
        private ctl_mux_properties_t[] muxProperties;

        /// <summary>
        /// Adapter count reported by the library. InitializeDisplaySettings iterates from 0 up to
        /// adapter_count - 1.
        /// </summary>
        private uint adapter_count = 0;

        private Dictionary<int, IntPtr[]> hDisplayOutput;

        private uint[] display_count = new uint[2];

        /// <summary>
        /// Cache of adapter properties keyed by adapter index. GetDeviceAdapterProperties fills it
        /// and GetDeviceProperties reads it. Nothing in this class removes entries, and
        /// Dictionary.Add throws if an index is already present.
        /// </summary>
        private Dictionary<int, AdapterProperties> stdeviceAdapterProperties = new Dictionary<int, AdapterProperties>();

        private byte defaultVideoFeaturesVersion = 0;

        private sbyte ApplicationNameLength = 64;

        /// <summary>
        /// Releases the library handle through Close when the object is collected. After an
        /// explicit successful Close, hAPIHandle is already zero when this runs.
        /// </summary>
        ~ControlAPIHandler()
        {
            Close();
        }

        /// <summary>
        /// Intialize
        /// </summary>
        public ctl_result_t Initialize()
        {
            // Opens the library, then enumerates adapters. It must run before the other methods,
            // because they use hAPIHandle or hDevices. Returns the first non-success code, or
            // success when both steps pass.
            ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;

            try
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("Initialize for ControlAPI. Started: ", LogLevel.Info, null, LogFilters.None);

                // The init arguments carry the requested API version, no flags, the marshalled
                // struct size and a fixed application identifier.
                ctl_init_args_t init_args = new ctl_init_args_t();
                init_args.AppVersion = igcl.CTL_MAKE_VERSION(igcl.CTL_IMPL_MAJOR_VERSION, igcl.CTL_IMPL_MINOR_VERSION);
                init_args.flags = 0;
                init_args.Size = (uint)Marshal.SizeOf(typeof(ctl_init_args_t));
                init_args.Version = 0;
                init_args.ApplicationUID = new ctl_application_id_t();
                // Fixed identifier passed to the library as ApplicationUID. Data4 takes an
                // eight-byte array.
                init_args.ApplicationUID.Data1 = 0x372464B5;
                init_args.ApplicationUID.Data2 = 0xD1B4;
                init_args.ApplicationUID.Data3 = 0x419D;
                init_args.ApplicationUID.Data4 = new byte[8] { 0x82, 0xE7, 0xEF, 0xE5, 0x1B, 0x84, 0xFD, 0x8B };

                // On success wCtlInit writes the library handle into hAPIHandle, which
                // EnumerateDevices uses next.
                result = controlAPIWrapper.wCtlInit(ref init_args, out hAPIHandle);

                if (result != ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    LoggingServices.Instance.WriteLine<ControlAPIHandler>("Initialize. ctlInit failed", LogLevel.Info, null, LogFilters.None);
                    return result;
                }
                else
                {
                    // Enumeration also fills the adapter-properties cache through
                    // InitializeDisplaySettings. EnumerateDevices does not check that step's
                    // result, so success here only means the adapter handles were obtained.
                    result = EnumerateDevices();

                    if (result != ctl_result_t.CTL_RESULT_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<ControlAPIHandler>("Initialize. Our EnumerateDevices method failed", LogLevel.Info, null, LogFilters.None);
                        return result;
                    }
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("Initialize for ControlAPI. Successful:", LogLevel.Info, null, LogFilters.None);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. The returned code is whatever result last
                // held, which is still success if the throw came before wCtlInit returned.
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("Initialize. Exception: " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return result;
        }

        /// <summary>
        /// Close control API
        /// </summary>
        /// <returns>status</returns>
        public ctl_result_t Close()
        {
            // Closes the library handle opened by Initialize. A failing close leaves hAPIHandle
            // unchanged and returns the library's code. An exception is logged, and the method
            // then returns the last result.
            ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;

            try
            {
                result = controlAPIWrapper.wCtlClose(hAPIHandle);
                if (result != ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    LoggingServices.Instance.WriteLine<ControlAPIHandler>("Close. Error closing handle. Status: " + result.ToString(), LogLevel.Info, null, LogFilters.None);
                    return result;
                }
                else
                {
                    // Zeroing the handle after a successful close means a later Close, such as the
                    // one in the finalizer, passes a zero handle rather than the one already
                    // released.
                    hAPIHandle = new IntPtr();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("Close. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return result;
        }

        /// <summary>
        /// Identify the adapters in the host system that support control API.
        /// </summary>
        /// <returns>status</returns>
        public ctl_result_t EnumerateDevices()
        {
            // Asks the library for the adapter count, then for the handles, stores them in
            // hDevices and then caches each adapter's properties. hDevices and the unused-here mux
            // arrays are reset first, so an early return leaves them null rather than holding
            // values from an earlier enumeration.
            ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;

            try
            {
                hDevices = null;
                hMuxDevices = null;
                muxProperties = null;
                adapter_count = 0;

                // First call of a two-step query: with no buffer passed, the library only reports
                // how many adapters exist.
                result = controlAPIWrapper.wCtlEnumerateDevices(hAPIHandle, ref adapter_count);

                int res = Marshal.GetLastWin32Error();

                // A failed count query and a count above the limit both end enumeration. In the
                // oversized case the code is replaced with CTL_RESULT_ERROR_INVALID_SIZE;
                // otherwise the library's own code is returned.
                if (result != ctl_result_t.CTL_RESULT_SUCCESS || adapter_count > MAX_REASONABLE_ADAPTER_COUNT || adapter_count < 0)
                {
                    if (adapter_count > MAX_REASONABLE_ADAPTER_COUNT || adapter_count < 0)
                    {
                        result = ctl_result_t.CTL_RESULT_ERROR_INVALID_SIZE;
                    }

                    LoggingServices.Instance.WriteLine<ControlAPIHandler>("EnumerateDevices. ctlEnumerateDevices failed.", LogLevel.Info, null, LogFilters.None);
                    return result;
                }

                // The buffer holds one native pointer per adapter.
                IntPtr[] handles = new IntPtr[Math.Max(adapter_count, 1)];

                // The buffer always has at least one slot so that handles[0] can be passed by ref
                // even when the count is 0, because indexing an empty array would throw. The
                // library writes the handles starting at that element, and it may update
                // adapter_count through the ref parameter.
                result = controlAPIWrapper.wCtlEnumerateDevices(hAPIHandle, ref adapter_count, ref handles[0]);
                res = Marshal.GetLastWin32Error();

                // hDevices is sized from the count after the second call and filled using the
                // smaller of the two lengths. With a count of 0, the one-slot buffer copies
                // nothing. If the count grew from 2 to 3, two handles are copied and hDevices[2]
                // stays IntPtr.Zero.
                hDevices = new IntPtr[adapter_count];
                Array.Copy(handles, hDevices, Math.Min(handles.Length, hDevices.Length));

                // A failed handle query returns CTL_RESULT_ERROR_UNKNOWN instead of the library's
                // code, and hDevices has already been replaced by then.
                if (result != ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    LoggingServices.Instance.WriteLine<ControlAPIHandler>("EnumerateDevices.ctlEnumerateDevices failed", LogLevel.Info, null, LogFilters.None);
                    return ctl_result_t.CTL_RESULT_ERROR_UNKNOWN;
                }
                else
                {
                    // Caches properties for each adapter. Its result is not checked, so
                    // enumeration reports success even if caching failed. The cache is not cleared
                    // first, so indices cached by an earlier enumeration are already present when
                    // this runs again.
                    InitializeDisplaySettings();
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("EnumerateDevices. Successful ", LogLevel.Info, null, LogFilters.None);
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the method returns the last value of result.
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("EnumerateDevices. Exception: " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return result;
        }

        ///<summary>return adapter properties</summary>
        //// <param name="deviceIntex">device/adapter number</param>
        ////<param name="adapterPropertiesOut">[out] local adapter data</param>
        ////<returns>status</returns>
        public ctl_result_t GetDeviceProperties(Int32 deviceIndex, ref AdapterProperties adapterPropertiesOut)
        {
            // Returns the cached properties for deviceIndex and fetches them from the library on a
            // cache miss. adapterPropertiesOut is written only when an entry is found; otherwise
            // it keeps the caller's value and the fetch's code is returned.
            ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;

            try
            {
                AdapterProperties deviceAdapterProperties = new AdapterProperties();

                // A null cache is recreated so the fetch below has a dictionary to add to.
                if (stdeviceAdapterProperties != null)
                {
                    // On a miss, TryGetValue overwrites deviceAdapterProperties with the default
                    // value, so the new instance created above is never returned.
                    bool exists = stdeviceAdapterProperties.TryGetValue(deviceIndex, out deviceAdapterProperties);

                    if (exists == true)
                    {
                        adapterPropertiesOut = deviceAdapterProperties;
                        return ctl_result_t.CTL_RESULT_SUCCESS;
                    }
                }
                else
                {
                    stdeviceAdapterProperties = new Dictionary<int, AdapterProperties>();
                }

                // GetDeviceAdapterProperties adds the entry even when it reports failure. After a
                // failed fetch, this call returns the error code, while a later call for the same
                // index finds the entry and returns success.
                result = GetDeviceAdapterProperties(deviceIndex);

                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    bool exists = stdeviceAdapterProperties.TryGetValue(deviceIndex, out deviceAdapterProperties);

                    if (exists == true)
                    {
                        adapterPropertiesOut = deviceAdapterProperties;
                        return ctl_result_t.CTL_RESULT_SUCCESS;
                    }
                }

                // Reached after a failed fetch or when no entry was added. Logging here does not
                // change the returned code.
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetDeviceProperties. Failed to get adapter with device index", LogLevel.Error, null, LogFilters.None);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetDeviceProperties. Exception: " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return result;
        }

        /// <summary>
        /// fetch adapter properties using control library API
        /// </summary>
        /// <param name="deviceIndex">device/adapter number</param>
        /// <returns>status</returns>
        public ctl_result_t GetDeviceAdapterProperties(Int32 deviceIndex)
        {
            // Queries one adapter's properties and caches them under deviceIndex together with the
            // adapter's LUID. hDevices must have been filled by EnumerateDevices; a null array
            // gives CTL_RESULT_ERROR_NOT_INITIALIZED and caches nothing.
            ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;

            try
            {
                if (hDevices == null)
                {
                    LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetDeviceAdapterProperties. No devices.", LogLevel.Error, null, LogFilters.None);
                    result = ctl_result_t.CTL_RESULT_ERROR_NOT_INITIALIZED;
                }
                else
                {
                    LUID mLUID = new LUID();

                    ctl_device_adapter_properties_t properties = new ctl_device_adapter_properties_t();
                    properties.Version = 0;

                    properties.Size = (uint)Marshal.SizeOf(typeof(ctl_device_adapter_properties_t));

                    // The LUID is marshalled into unmanaged memory and its address is passed to
                    // the library in pDeviceID. device_id_size gives the byte size of that block.
                    properties.pDeviceID = DriverInterface<LUID>.GetIntPtr(mLUID);
                    properties.device_id_size = (uint)Marshal.SizeOf(typeof(LUID));

                    // deviceIndex is not range-checked. An index outside hDevices throws
                    // IndexOutOfRangeException, which the catch below logs while result still
                    // holds its initial success value.
                    result = controlAPIWrapper.wCtlGetDeviceProperties(hDevices[deviceIndex], ref properties);

                    // A failed query is only logged. The type check and caching below still run on
                    // whatever the struct then holds.
                    if (result != ctl_result_t.CTL_RESULT_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetDeviceAdapterProperties. ctlGetDeviceProperties returned failure code.", LogLevel.Info, null, LogFilters.None);
                    }

                    // A non-graphics device turns the result into
                    // CTL_RESULT_ERROR_INVALID_ARGUMENT, overriding the library's code, yet the
                    // entry below is still cached.
                    if (properties.device_type != ctl_device_type_t.CTL_DEVICE_TYPE_GRAPHICS)
                    {
                        LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetDeviceAdapterProperties. This is not a Graphics device.", LogLevel.Info, null, LogFilters.None);
                        result = ctl_result_t.CTL_RESULT_ERROR_INVALID_ARGUMENT;
                    }

                    AdapterProperties tempAdapterProperty;

                    // The LUID is copied back out of unmanaged memory before that memory is freed
                    // below.
                    tempAdapterProperty.adapterId = DriverInterface<LUID>.GetStructure(properties.pDeviceID);
                    tempAdapterProperty.properties = properties;

                    // Add throws ArgumentException if deviceIndex is already cached, and the catch
                    // logs it.
                    stdeviceAdapterProperties.Add(deviceIndex, tempAdapterProperty);

                    //Free memory.
                    if (properties.pDeviceID != IntPtr.Zero)
                    {
                        // The cached copy of properties keeps this address in pDeviceID after the
                        // block is freed, so read the adapter's LUID from adapterId instead.
                        Marshal.FreeHGlobal(properties.pDeviceID);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetDeviceAdapterProperties. Exception: " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return result;
        }

        /// <summary>
        /// Preloads a list of adapter control settings (properties)
        /// </summary>
        /// <returns>status</returns>
        public ctl_result_t InitializeDisplaySettings()
        {
            // Fetches and caches properties for every adapter index in order until one fails;
            // after that the loop keeps running but skips the remaining indices. With three
            // adapters and a failure at index 1, index 2 is not fetched and index 1's code is
            // returned. With zero adapters it returns success without any library call.
            ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;

            for (uint adapterNum = 0; adapterNum < adapter_count; adapterNum++)
            {
                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    result = GetDeviceAdapterProperties((int)adapterNum);
                    if (result != ctl_result_t.CTL_RESULT_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<ControlAPIHandler>("InitializeDisplaySettings. GetDeviceAdapterProperties returned failure code.", LogLevel.Info, null, LogFilters.None);
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Set or Get Video Proccessing Feature using Control Library API
        /// </summary>
        /// <param name="featureSelect">feature to be updated/fetch</param>
        /// <param name="featureValue">updated value (Set)</param>
        /// <param name="bSet">bSet defines set or get</param>
        /// <returns>status</returns>
        public NTStatus GetSetVideoProcessingFeature(Video_Procesing_Features featureSelect, ref AllVideoSettings featureValue, bool bSet)
        {
            // Public entry for reading (bSet false) or writing (bSet true) one video processing
            // feature through featureValue. Returns NotSupported when an exception escapes
            // GetSetCtlVideoProcessingValue.
            NTStatus status = NTStatus.NotSupported;

            try
            {
                status = GetSetCtlVideoProcessingValue(featureSelect, ref featureValue, bSet);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetSetVideoProcessingFeature - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Get the supported feature count, feature version count and feature GUIDs.
        /// </summary>
        /// <param name="FeatureType">FeatureType </param>
        /// <param name="pCustomValue">pCustomValue to find size</param>
        /// <param name="customValueSize">Size of the pCustomValue</param>
        /// <returns></returns>
        private ctl_result_t GetSupportedVideoProcessingCapabilities(ctl_video_processing_feature_t FeatureType, ref IntPtr pCustomValue, int customValueSize)
        {
            // Asks the library for the capabilities of one feature on the first adapter. The
            // request holds one feature-details struct, marshalled to unmanaged memory, whose
            // pCustomValue points at the caller's buffer of customValueSize bytes for the library
            // to fill. The result stays CTL_RESULT_ERROR_PLATFORM_NOT_SUPPORTED if an exception is
            // thrown before the call returns.
            ctl_result_t result = ctl_result_t.CTL_RESULT_ERROR_PLATFORM_NOT_SUPPORTED;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {
                ctl_video_processing_feature_caps_t capability = new ctl_video_processing_feature_caps_t();
                ctl_video_processing_feature_details_t featureDetails = new ctl_video_processing_feature_details_t();

                capability.Size = (uint)Marshal.SizeOf(typeof(ctl_video_processing_feature_caps_t));
                featureDetails.Size = (uint)Marshal.SizeOf(typeof(ctl_video_processing_feature_details_t));

                featureDetails.FeatureType = FeatureType;
                featureDetails.pCustomValue = pCustomValue;
                featureDetails.CustomValueSize = customValueSize;

                // Exactly one details entry is declared, matching the single struct placed at
                // pFeatureDetails.
                capability.NumSupportedFeatures = 1;

                tempAddress = DriverInterface<ctl_video_processing_feature_details_t>.GetIntPtr(featureDetails);

                capability.pFeatureDetails = tempAddress;

                // Always queries hDevices[0]. With hDevices null or empty this throws, and the
                // catch frees the details block.
                result = controlAPIWrapper.wCtlGetSupportedVideoProcessingCapabilities(hDevices[0], ref capability);

                // The details block is needed only during the call and is freed right after it.
                // The caller's pCustomValue buffer is not freed here.
                Marshal.FreeHGlobal(tempAddress);
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetSupportedVideoProcessingCapabilities - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return result;
        }

        /// <summary>
        /// Get Custom Video Processing Feature
        /// </summary>
        /// <param name="FeatureType">FeatureType</param>
        /// <param name="customValueSize">Size of the pCustomValue</param>
        /// <returns>feature value</returns>
        private IntPtr GetCustomVideoProcesingFeature(ctl_video_processing_feature_t FeatureType, int customValueSize)
        {
            try
            {
                // Reads a custom-typed feature value into a new buffer of customValueSize bytes.
                // On success the caller receives that buffer and must free it with
                // Marshal.FreeHGlobal. IntPtr.Zero means the read failed or threw.
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_feature_getset_t getSetVideoPro = new ctl_video_processing_feature_getset_t();
                IntPtr pCustomValue = Marshal.AllocHGlobal(customValueSize);
                getSetVideoPro.Size = (uint)Marshal.SizeOf(typeof(ctl_video_processing_feature_getset_t));
                getSetVideoPro.FeatureType = FeatureType;
                getSetVideoPro.bSet = 0;
                // The CUSTOM value type makes the request carry its data through pCustomValue and
                // CustomValueSize rather than the Value field.
                getSetVideoPro.ValueType = ctl_property_value_type_t.CTL_PROPERTY_VALUE_TYPE_CUSTOM;
                getSetVideoPro.CustomValueSize = customValueSize;
                getSetVideoPro.pCustomValue = pCustomValue;

                if (getSetVideoPro.pCustomValue == IntPtr.Zero)
                {
                    return IntPtr.Zero;
                }

                // Reads from hDevices[0] only. Any other result than success falls through to the
                // IntPtr.Zero return below.
                result = controlAPIWrapper.wCtlGetSetVideoProcessingFeature(hDevices[0], ref getSetVideoPro);
                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    return getSetVideoPro.pCustomValue;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetCustomVideoProcesingFeature - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Get Bool Video Processing Feature
        /// </summary>
        /// <param name="FeatureType">FeatureType</param>
        /// <returns>Feature Value</returns>
        private bool GetBoolVideoProcesingFeature(ctl_video_processing_feature_t FeatureType)
        {
            try
            {
                // Reads an on/off feature from the first adapter. A failed call and an exception
                // both return false, so callers cannot tell a disabled feature from a failed read.
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_feature_getset_t getSetVideoPro = new ctl_video_processing_feature_getset_t();
                getSetVideoPro.Size = (uint)Marshal.SizeOf(typeof(ctl_video_processing_feature_getset_t));
                getSetVideoPro.FeatureType = FeatureType;
                getSetVideoPro.bSet = 0;
                getSetVideoPro.ValueType = ctl_property_value_type_t.CTL_PROPERTY_VALUE_TYPE_BOOL;

                result = controlAPIWrapper.wCtlGetSetVideoProcessingFeature(hDevices[0], ref getSetVideoPro);
                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    // Only an Enable of exactly 1 counts as on; any other value reads as false.
                    return getSetVideoPro.Value.BoolType.Enable == 1 ? true : false;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetBoolVideoProcesingFeature - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return false;
        }
        /// <summary>
        /// Get Uint Video processing values
        /// </summary>
        /// <param name="FeatureType">Feature</param>
        /// <returns>ctl_property_uint_t</returns>
        private ctl_property_uint_t GetUintVideoProcesingFeature(ctl_video_processing_feature_t FeatureType)
        {
            try
            {
                // Reads a feature that has both an enable flag and an unsigned value. On failure
                // or exception it returns a default ctl_property_uint_t, whose Enable and Value
                // are both zero.
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_feature_getset_t getSetVideoPro = new ctl_video_processing_feature_getset_t();
                getSetVideoPro.Size = (uint)Marshal.SizeOf(typeof(ctl_video_processing_feature_getset_t));
                getSetVideoPro.FeatureType = FeatureType;
                getSetVideoPro.bSet = 0;
                getSetVideoPro.ValueType = ctl_property_value_type_t.CTL_PROPERTY_VALUE_TYPE_UINT32;

                result = controlAPIWrapper.wCtlGetSetVideoProcessingFeature(hDevices[0], ref getSetVideoPro);
                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    return getSetVideoPro.Value.UIntType;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetUintVideoProcesingFeature - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return new ctl_property_uint_t();
        }

        /// <summary>
        /// Get Contrast Enhancement Value
        /// </summary>
        /// <param name="featureValue"></param>
        /// <returns></returns>
        private NTStatus GetContrastEnhancementValue(ref AllVideoSettings featureValue)
        {
            // Reads adaptive contrast enhancement into featureValue.ContrastEnhancement. When the
            // library read fails, status stays InvalidParameters and featureValue is left
            // untouched.
            NTStatus status = NTStatus.InvalidParameters;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {
                int size = Marshal.SizeOf(typeof(ctl_video_processing_adaptive_contrast_enhancement_t));
                // The buffer is sized to the marshalled struct so GetStructure below can read the
                // whole struct from it.
                tempAddress = GetCustomVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_ADAPTIVE_CONTRAST_ENHANCEMENT, size);

                if (tempAddress != IntPtr.Zero)
                {
                    ctl_video_processing_adaptive_contrast_enhancement_t rstrctCAlgoApply = DriverInterface<ctl_video_processing_adaptive_contrast_enhancement_t>.GetStructure(tempAddress);
                    // The struct is copied out first, so the buffer from
                    // GetCustomVideoProcesingFeature can be freed before featureValue is filled.
                    Marshal.FreeHGlobal(tempAddress);


                    featureValue.ContrastEnhancement.Enabled = false;

                    // Enable maps to a bool with only 1 meaning enabled; for example, 1 gives true
                    // and 2 gives false.
                    if (rstrctCAlgoApply.adaptive_contrast_enhancement.Enable == 1)
                    {
                        featureValue.ContrastEnhancement.Enabled = true;
                    }

                    featureValue.ContrastEnhancement.Value = rstrctCAlgoApply.adaptive_contrast_enhancement.Value;
                    status = NTStatus.Success;
                }
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetContrastEnhancementValue - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Get Standard Color Correction Value
        /// </summary>
        /// <param name="featureValue"></param>
        /// <returns></returns>
        private NTStatus GetStandardColorCorrectionValue(ref AllVideoSettings featureValue)
        {
            NTStatus status = NTStatus.InvalidParameters;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {

                // Reads standard color correction into featureValue.SCC: the enable flag, plus
                // brightness, contrast, hue and saturation copied as the library returned them. On
                // a failed read, status stays InvalidParameters and SCC is unchanged.
                int size = Marshal.SizeOf(typeof(ctl_video_processing_standard_color_correction_t));
                tempAddress = GetCustomVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION, size);

                if (tempAddress != IntPtr.Zero)
                {
                    ctl_video_processing_standard_color_correction_t rstrctStdColorCorrApply = DriverInterface<ctl_video_processing_standard_color_correction_t>.GetStructure(tempAddress);
                    // Copy out, then free. The buffer belongs to this method once
                    // GetCustomVideoProcesingFeature returns it.
                    Marshal.FreeHGlobal(tempAddress);

                    featureValue.SCC.bEnabled = false;

                    // Only an enable value of 1 sets bEnabled.
                    if (rstrctStdColorCorrApply.standard_color_correction_enable == 1)
                    {
                        featureValue.SCC.bEnabled = true;
                    }

                    featureValue.SCC.Brightness = rstrctStdColorCorrApply.brightness;
                    featureValue.SCC.Contrast = rstrctStdColorCorrApply.contrast;
                    featureValue.SCC.Hue = rstrctStdColorCorrApply.hue;
                    featureValue.SCC.Saturation = rstrctStdColorCorrApply.saturation;

                    status = NTStatus.Success;
                }
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetStandardColorCorrectionValue - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Get Total Color Correction Value
        /// </summary>
        /// <param name="featureValue"></param>
        /// <returns></returns>
        private NTStatus GetTotalColorCorrectionValue(ref AllVideoSettings featureValue)
        {
            NTStatus status = NTStatus.InvalidParameters;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {

                // Reads total color correction into featureValue.TCC: the enable flag and the red,
                // green, blue, cyan, magenta and yellow values. A failed read leaves TCC unchanged
                // and returns InvalidParameters.
                int size = Marshal.SizeOf(typeof(ctl_video_processing_total_color_correction_t));
                tempAddress = GetCustomVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_TOTAL_COLOR_CORRECTION, size);

                if (tempAddress != IntPtr.Zero)
                {
                    ctl_video_processing_total_color_correction_t rstrctTotalColorCorrApply = DriverInterface<ctl_video_processing_total_color_correction_t>.GetStructure(tempAddress);
                    // Freed right after copying, as in the other custom getters.
                    Marshal.FreeHGlobal(tempAddress);

                    
                    featureValue.TCC.bEnabled = false;
                          
                    // Only 1 counts as enabled.
                    if (rstrctTotalColorCorrApply.total_color_correction_enable == 1)
                    {
                        featureValue.TCC.bEnabled= true;
                    }

                    featureValue.TCC.Red = rstrctTotalColorCorrApply.red;
                    featureValue.TCC.Green = rstrctTotalColorCorrApply.green;
                    featureValue.TCC.Blue = rstrctTotalColorCorrApply.blue;
                    featureValue.TCC.Cyan = rstrctTotalColorCorrApply.cyan;
                    featureValue.TCC.Magenta = rstrctTotalColorCorrApply.magenta;
                    featureValue.TCC.Yellow = rstrctTotalColorCorrApply.yellow;
                    status = NTStatus.Success;
                }
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetTotalColorCorrectionValue - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Get Noise Reduction Value
        /// </summary>
        /// <param name="featureValue"></param>
        /// <returns></returns>
        private NTStatus GetNoiseReductionValue(ref AllVideoSettings featureValue)
        {
            NTStatus status = NTStatus.InvalidParameters;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {

                // Reads noise reduction into featureValue.NoiseReduction: an enable flag and a
                // value. A failed read leaves it unchanged and returns InvalidParameters.
                int size = Marshal.SizeOf(typeof(ctl_video_processing_noise_reduction_t));
                tempAddress = GetCustomVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_NOISE_REDUCTION, size);

                if (tempAddress != IntPtr.Zero)
                {
                    ctl_video_processing_noise_reduction_t rstrctNoiseRedApply = DriverInterface<ctl_video_processing_noise_reduction_t>.GetStructure(tempAddress);
                    // Freed once the struct has been copied out.
                    Marshal.FreeHGlobal(tempAddress);

                    featureValue.NoiseReduction.Enabled = false;

                    // Only an Enable of 1 sets Enabled; any other value leaves it false.
                    if (rstrctNoiseRedApply.noise_reduction.Enable == 1)
                    {
                        featureValue.NoiseReduction.Enabled = true; 
                    }

                    featureValue.NoiseReduction.Value = rstrctNoiseRedApply.noise_reduction.Value;
                    status = NTStatus.Success;
                }
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("GetNoiseReductionValue - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Set Custom Video Processing Feature value to Control Lib
        /// </summary>
        /// <param name="FeatureType"></param>
        /// <param name="pCustomValue"></param>
        /// <param name="customValueSize"></param>
        /// <returns></returns>
        private ctl_result_t SetCustomVideoProcesingFeature(ctl_video_processing_feature_t FeatureType, ref IntPtr pCustomValue, int customValueSize)
        {
            // Writes a custom-typed feature to the first adapter from the caller's buffer of
            // customValueSize bytes. The buffer stays owned by the caller, who frees it after this
            // returns. A zero pointer is rejected with CTL_RESULT_ERROR_INVALID_NULL_POINTER
            // before any library call.
            ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
            try
            {
                if (pCustomValue == IntPtr.Zero)
                {
                    return ctl_result_t.CTL_RESULT_ERROR_INVALID_NULL_POINTER;
                }

                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    ctl_video_processing_feature_getset_t getSetVideoPro = new ctl_video_processing_feature_getset_t();
                    getSetVideoPro.Size = (uint)Marshal.SizeOf(typeof(ctl_video_processing_feature_getset_t));
                    getSetVideoPro.FeatureType = FeatureType;
                    // bSet set to 1 makes the same get/set entry point write the value instead of
                    // reading it.
                    getSetVideoPro.bSet = 1;
                    getSetVideoPro.ValueType = ctl_property_value_type_t.CTL_PROPERTY_VALUE_TYPE_CUSTOM;
                    getSetVideoPro.CustomValueSize = customValueSize;
                    getSetVideoPro.pCustomValue = pCustomValue;

                    // Writes to hDevices[0]. If an exception is thrown before result is assigned,
                    // it is logged and the method returns the initial success value.
                    result = controlAPIWrapper.wCtlGetSetVideoProcessingFeature(hDevices[0], ref getSetVideoPro);
                }
                else
                {
                    return ctl_result_t.CTL_RESULT_ERROR_INVALID_NULL_POINTER;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("SetCustomVideoProcesingFeature - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return result;
        }

        /// <summary>
        /// Set Standard Color Correction Value
        /// </summary>
        /// <param name="featureValue"></param>
        /// <returns></returns>
        private NTStatus SetStandardColorCorrectionValue(AllVideoSettings featureValue)
        {
            // Writes featureValue.SCC to the library: the bool becomes 1 or 0, and the four values
            // are copied unchanged. The struct is marshalled into unmanaged memory, passed to
            // SetCustomVideoProcesingFeature and then freed. Returns Success only when the library
            // accepts the write, and CommandFailed otherwise.
            NTStatus status = NTStatus.CommandFailed;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_standard_color_correction_t rstrctStdColorCorrApply = new ctl_video_processing_standard_color_correction_t();
                // Enable defaults to 0, so a false bEnabled is sent explicitly as off.
                rstrctStdColorCorrApply.standard_color_correction_enable = 0;

                if (featureValue.SCC.bEnabled == true)
                {
                    rstrctStdColorCorrApply.standard_color_correction_enable = 1;
                }

                rstrctStdColorCorrApply.brightness = featureValue.SCC.Brightness;
                rstrctStdColorCorrApply.contrast = featureValue.SCC.Contrast;
                rstrctStdColorCorrApply.hue = featureValue.SCC.Hue;
                rstrctStdColorCorrApply.saturation = featureValue.SCC.Saturation;

                int customValueSize = Marshal.SizeOf(typeof(ctl_video_processing_standard_color_correction_t));
                // GetIntPtr returns unmanaged memory that this method frees after the call, on the
                // normal path and in the catch.
                tempAddress = DriverInterface<ctl_video_processing_standard_color_correction_t>.GetIntPtr(rstrctStdColorCorrApply);
                result = SetCustomVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION, ref tempAddress, customValueSize);

               
                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    status = NTStatus.Success;
                }
                else
                {
                    status = NTStatus.CommandFailed;
                }

                Marshal.FreeHGlobal(tempAddress);
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("SetStandardColorCorrectionValue - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Set Total Color Correction Value
        /// </summary>
        /// <param name="featureValue"></param>
        /// <returns></returns>
        private NTStatus SetTotalColorCorrectionValue(AllVideoSettings featureValue)
        {
            // Writes featureValue.TCC, with each of the six colour values cast to uint before
            // marshalling. Status follows the library result as in the standard color correction
            // setter, and the marshalled block is freed after the call.
            NTStatus status = NTStatus.CommandFailed;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_total_color_correction_t rstrctTotalColorCorrApply = new ctl_video_processing_total_color_correction_t();
                rstrctTotalColorCorrApply.total_color_correction_enable = 0;

                if (featureValue.TCC.bEnabled == true)
                {
                    rstrctTotalColorCorrApply.total_color_correction_enable = 1;
                }

                rstrctTotalColorCorrApply.red = (uint)featureValue.TCC.Red;
                rstrctTotalColorCorrApply.green = (uint)featureValue.TCC.Green;
                rstrctTotalColorCorrApply.blue = (uint)featureValue.TCC.Blue;
                rstrctTotalColorCorrApply.cyan = (uint)featureValue.TCC.Cyan;
                rstrctTotalColorCorrApply.magenta = (uint)featureValue.TCC.Magenta;
                rstrctTotalColorCorrApply.yellow = (uint)featureValue.TCC.Yellow;

                int customValueSize = Marshal.SizeOf(typeof(ctl_video_processing_total_color_correction_t));
                // The marshalled copy is passed by address and freed below once the library call
                // returns.
                tempAddress = DriverInterface<ctl_video_processing_total_color_correction_t>.GetIntPtr(rstrctTotalColorCorrApply);
                result = SetCustomVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_TOTAL_COLOR_CORRECTION, ref tempAddress, customValueSize);

              

                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    status = NTStatus.Success;
                }
                else
                {
                    status = NTStatus.CommandFailed;
                }

                Marshal.FreeHGlobal(tempAddress);
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("SetTotalColorCorrectionValue - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Set Contrast Enhancement Value
        /// </summary>
        /// <param name="featureValue"></param>
        /// <returns></returns>
        private NTStatus SetContrastEnhancementValue(AllVideoSettings featureValue)
        {
            // Writes featureValue.ContrastEnhancement: enable becomes 1 or 0, and the value is
            // cast to uint. Success only when the library accepts the write.
            NTStatus status = NTStatus.CommandFailed;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_adaptive_contrast_enhancement_t rstrctCAlgoApply = new ctl_video_processing_adaptive_contrast_enhancement_t();

                rstrctCAlgoApply.adaptive_contrast_enhancement.Enable = 0;

                if(featureValue.ContrastEnhancement.Enabled == true)
                { 
                    rstrctCAlgoApply.adaptive_contrast_enhancement.Enable = 1;
                }

                rstrctCAlgoApply.adaptive_contrast_enhancement.Value = (uint)featureValue.ContrastEnhancement.Value;
                // The coexistence enable is always sent as 1, regardless of featureValue.
                rstrctCAlgoApply.adaptive_contrast_enhancement_coexistence.Enable = 1;


                int customValueSize = Marshal.SizeOf(typeof(ctl_video_processing_adaptive_contrast_enhancement_t));
                // Marshalled into unmanaged memory that is freed after the write, on both the
                // normal and the exception path.
                tempAddress = DriverInterface<ctl_video_processing_adaptive_contrast_enhancement_t>.GetIntPtr(rstrctCAlgoApply);
                result = SetCustomVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_ADAPTIVE_CONTRAST_ENHANCEMENT, ref tempAddress, customValueSize);

                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    status = NTStatus.Success;
                }
                else
                {
                    status = NTStatus.CommandFailed;
                }

                Marshal.FreeHGlobal(tempAddress);
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("SetTotalColorCorrectionValue - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Set Noise Reduction Value
        /// </summary>
        /// <param name="featureValue"></param>
        /// <returns></returns>
        private NTStatus SetNoiseReductionValue(AllVideoSettings featureValue)
        {
            // Writes featureValue.NoiseReduction: enable becomes 1 or 0, and the value is cast to
            // uint. The marshalled struct is freed after the call, and status is Success only on a
            // library success.
            NTStatus status = NTStatus.CommandFailed;
            IntPtr tempAddress = IntPtr.Zero;
            try
            {
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_noise_reduction_t rstrctNoiseReduApply = new ctl_video_processing_noise_reduction_t();
                rstrctNoiseReduApply.noise_reduction.Enable = 0;
                if (featureValue.NoiseReduction.Enabled == true)
                {
                    rstrctNoiseReduApply.noise_reduction.Enable = 1;
                }
                rstrctNoiseReduApply.noise_reduction.Value = (uint)featureValue.NoiseReduction.Value;

                int customValueSize = Marshal.SizeOf(typeof(ctl_video_processing_noise_reduction_t));
                // Same ownership as the other custom setters: this method allocates the block
                // through GetIntPtr and frees it after SetCustomVideoProcesingFeature returns.
                tempAddress = DriverInterface<ctl_video_processing_noise_reduction_t>.GetIntPtr(rstrctNoiseReduApply);
                result = SetCustomVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_NOISE_REDUCTION, ref tempAddress, customValueSize);
                
              

                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    status = NTStatus.Success;
                }
                else
                {
                    status = NTStatus.CommandFailed;
                }

                Marshal.FreeHGlobal(tempAddress);
            }
            catch (Exception ex)
            {
                if (tempAddress != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempAddress);
                }

                LoggingServices.Instance.WriteLine<ControlAPIHandler>("SetTotalColorCorrectionValue - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }


        /// <summary>
        /// Set Bool Video Processing Feature
        /// </summary>
        /// <param name="FeatureType">FeatureType</param>
        /// <param name="value">bool value to be set</param>
        private NTStatus SetBoolVideoProcesingFeature(ctl_video_processing_feature_t FeatureType, bool value)
        {
            // Writes an on/off feature to the first adapter through the BoolType value, sending
            // true as 1 and false as 0. Returns Success only when the library reports success; a
            // failure or an exception gives CommandFailed.
            NTStatus status = NTStatus.CommandFailed;
            try
            {
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_feature_getset_t getSetVideoPro = new ctl_video_processing_feature_getset_t();
                getSetVideoPro.Size = (uint)Marshal.SizeOf(typeof(ctl_video_processing_feature_getset_t));
                getSetVideoPro.FeatureType = FeatureType;
                getSetVideoPro.bSet = 1;
                getSetVideoPro.ValueType = ctl_property_value_type_t.CTL_PROPERTY_VALUE_TYPE_BOOL;
                // Starts from 0 so that false is sent explicitly, not left to the struct's
                // default.
                getSetVideoPro.Value.BoolType.Enable = 0;

                if (value)
                {
                    getSetVideoPro.Value.BoolType.Enable = 1;
                }

                result = controlAPIWrapper.wCtlGetSetVideoProcessingFeature(hDevices[0], ref getSetVideoPro);
                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    return NTStatus.Success;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("SetBoolVideoProcesingFeature - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Set Uint Video Processing Value
        /// </summary>
        /// <param name="FeatureType">Feature Type</param>
        /// <param name="value">value to be set</param>
        private NTStatus SetUintVideoProcesingFeature(ctl_video_processing_feature_t FeatureType, ctl_property_uint_t value)
        {
            // Writes an enable flag and an unsigned value, given together in one
            // ctl_property_uint_t, to the first adapter. The caller builds the struct; this method
            // only wraps it in a set request. Returns Success only on a library success, and
            // CommandFailed otherwise.
            NTStatus status = NTStatus.CommandFailed;
            try
            {
                ctl_result_t result = ctl_result_t.CTL_RESULT_SUCCESS;
                ctl_video_processing_feature_getset_t getSetVideoPro = new ctl_video_processing_feature_getset_t();
                getSetVideoPro.Size = (uint)Marshal.SizeOf(typeof(ctl_video_processing_feature_getset_t));
                getSetVideoPro.FeatureType = FeatureType;
                getSetVideoPro.bSet = 1;
                getSetVideoPro.ValueType = ctl_property_value_type_t.CTL_PROPERTY_VALUE_TYPE_UINT32;
                getSetVideoPro.Value.UIntType = value;

                result = controlAPIWrapper.wCtlGetSetVideoProcessingFeature(hDevices[0], ref getSetVideoPro);
                if (result == ctl_result_t.CTL_RESULT_SUCCESS)
                {
                    return NTStatus.Success;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIHandler>("SetUintVideoProcesingFeature - Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }

            return status;
        }

        /// <summary>
        /// Checks whether featureSelect can be used before GetSetCtlVideoProcessingValue reads or
        /// writes it. For the four custom-typed features, it allocates an info struct in unmanaged
        /// memory, stores the address in pVideoCapability and asks the library to fill it; the
        /// caller owns that block. Film mode detection, sharpness and skin tone enhancement are
        /// accepted without a library query. Super resolution and any other value return
        /// NotSupported.
        /// </summary>
        private NTStatus GetVideoProcessingCapabilities(Video_Procesing_Features featureSelect, ref IntPtr pVideoCapability)
        {
            NTStatus status = NTStatus.NotSupported;
            // result starts at NOT_IMPLEMENTED, so the cases that never set it, super resolution
            // and the default, leave status at NotSupported.
            ctl_result_t result = ctl_result_t.CTL_RESULT_ERROR_NOT_IMPLEMENTED;

            switch (featureSelect)
            {
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_ADAPTIVE_CONTRAST_ENHANCEMENT:
                    {
                        int customValueSize = Marshal.SizeOf(typeof(ctl_video_processing_adaptive_contrast_enhancement_info_t));

                        ctl_video_processing_adaptive_contrast_enhancement_info_t CAlgoCap = new ctl_video_processing_adaptive_contrast_enhancement_info_t();

                        // The capability block is allocated before the query and stays in
                        // pVideoCapability whether or not the query succeeds.
                        pVideoCapability = DriverInterface<ctl_video_processing_adaptive_contrast_enhancement_info_t>.GetIntPtr(CAlgoCap);
                 
                        result = GetSupportedVideoProcessingCapabilities(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_ADAPTIVE_CONTRAST_ENHANCEMENT, ref pVideoCapability, customValueSize);
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION:
                    {
                        int customValueSize = Marshal.SizeOf(typeof(ctl_video_processing_standard_color_correction_info_t));
                        ctl_video_processing_standard_color_correction_info_t StdColorCorrCap = new ctl_video_processing_standard_color_correction_info_t();

                        pVideoCapability = DriverInterface<ctl_video_processing_standard_color_correction_info_t>.GetIntPtr(StdColorCorrCap);
                        result = GetSupportedVideoProcessingCapabilities(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION, ref pVideoCapability, customValueSize);
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_TOTAL_COLOR_CORRECTION:
                    {
                        int customValueSize = Marshal.SizeOf(typeof(ctl_video_processing_total_color_correction_info_t));
                        ctl_video_processing_total_color_correction_info_t TotalColorCorrCap = new ctl_video_processing_total_color_correction_info_t();

                        pVideoCapability = DriverInterface<ctl_video_processing_total_color_correction_info_t>.GetIntPtr(TotalColorCorrCap);
                        result = GetSupportedVideoProcessingCapabilities(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_TOTAL_COLOR_CORRECTION, ref pVideoCapability, customValueSize);
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_NOISE_REDUCTION:
                    {
                        int customValueSize = Marshal.SizeOf(typeof(ctl_video_processing_noise_reduction_info_t));
                        ctl_video_processing_noise_reduction_info_t noiseRedCap = new ctl_video_processing_noise_reduction_info_t();

                        pVideoCapability = DriverInterface<ctl_video_processing_noise_reduction_info_t>.GetIntPtr(noiseRedCap);
                        result = GetSupportedVideoProcessingCapabilities(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_NOISE_REDUCTION, ref pVideoCapability, customValueSize);
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_FILM_MODE_DETECTION:
                    {
                        // The bool and uint features have no capability query here; they are
                        // simply accepted.
                        result = ctl_result_t.CTL_RESULT_SUCCESS;
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_SHARPNESS:
                    {
                        result = ctl_result_t.CTL_RESULT_SUCCESS;
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_SKIN_TONE_ENHANCEMENT:
                    {
                        result = ctl_result_t.CTL_RESULT_SUCCESS;
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_SUPER_RESOLUTION:
                    {
                        status = NTStatus.NotSupported;
                    }
                    break;

                default:
                    {
                        status = NTStatus.NotSupported;
                    }
                    break;
            }

            // A success from the switch maps to NTStatus.Success, and any other library code
            // leaves NotSupported; for example, a capability query returning
            // CTL_RESULT_ERROR_UNKNOWN gives NotSupported.
            if (result == ctl_result_t.CTL_RESULT_SUCCESS)
            {
                status = NTStatus.Success;
            }

            return status;
        }

        /// <summary>
        /// Gate and dispatch. The capability check must pass before the typed getter or setter for
        /// featureSelect runs, and the capability block it allocates is freed at the end. Custom
        /// features go to their struct-based getters and setters, film mode detection to the bool
        /// helpers, and sharpness and skin tone enhancement to the uint helpers.
        /// </summary>
        private NTStatus GetSetCtlVideoProcessingValue(Video_Procesing_Features featureSelect, ref AllVideoSettings featureValue, bool bSet)
        {
            NTStatus status = NTStatus.NotSupported;
            IntPtr pVideoCapability = IntPtr.Zero;

            status = GetVideoProcessingCapabilities(featureSelect, ref pVideoCapability);
            // An unsupported feature or a failed capability check returns here with its status,
            // before any value is read or written.
            if(status != NTStatus.Success)
            {
                return status;
            }
            switch (featureSelect)
            {
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_ADAPTIVE_CONTRAST_ENHANCEMENT:
                    {
                        if (bSet == false)
                        {
                            status = GetContrastEnhancementValue(ref featureValue);
                        }
                        else
                        {
                            status = SetContrastEnhancementValue(featureValue);
                        }
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION:
                    {
                        if (bSet == false)
                        {
                            status = GetStandardColorCorrectionValue(ref featureValue);
                        }
                        else
                        {
                            status = SetStandardColorCorrectionValue(featureValue);
                        }
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_TOTAL_COLOR_CORRECTION:
                    {
                        if (bSet == false)
                        {
                            status = GetTotalColorCorrectionValue(ref featureValue);
                        }
                        else
                        {
                            status = SetTotalColorCorrectionValue(featureValue);
                        }
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_NOISE_REDUCTION:
                    {
                        if (bSet == false)
                        {
                            status = GetNoiseReductionValue(ref featureValue);
                        }
                        else
                        {
                            status = SetNoiseReductionValue(featureValue);
                        }
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_FILM_MODE_DETECTION:
                    {
                        if (bSet == false)
                        {
                            // The bool getter reports failures as false, so a get on this feature
                            // always reports Success.
                            bool enable = GetBoolVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_FILM_MODE_DETECTION);
                            featureValue.FilmModeDetection.Enabled = enable;
                            status = NTStatus.Success;
                        }
                        else
                        {
                            status = SetBoolVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_FILM_MODE_DETECTION, featureValue.FilmModeDetection.Enabled);
                        }
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_SHARPNESS:
                    {
                        if (bSet == false)
                        {
                            // Value is copied and Enable is mapped with only 1 meaning enabled.
                            // Because the uint getter returns a zeroed struct on failure, a failed
                            // read shows up as disabled with value 0 and still reports Success.
                            ctl_property_uint_t uintValue = GetUintVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_SHARPNESS);

                            featureValue.Sharpness.Value = uintValue.Value;

                            featureValue.Sharpness.Enabled = false;

                            if (uintValue.Enable == 1)
                            {
                                featureValue.Sharpness.Enabled = true;
                            }

                            status = NTStatus.Success;
                        }
                        else
                        {
                            // The set request is built from featureValue.Sharpness: the value is
                            // cast to uint, and Enabled is sent as 1 or 0.
                            ctl_property_uint_t uintValue = new ctl_property_uint_t();
                            uintValue.Value = (uint)featureValue.Sharpness.Value;
                            uintValue.Enable = 0;
                            if (featureValue.Sharpness.Enabled == true)
                            {
                                uintValue.Enable = 1;
                            }

                            status = SetUintVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_SHARPNESS, uintValue);
                        }
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_SKIN_TONE_ENHANCEMENT:
                    {
                        if (bSet == false)
                        {
                            // Same mapping as sharpness: a failed read yields disabled with value
                            // 0 and still reports Success.
                            ctl_property_uint_t uintValue = GetUintVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_SKIN_TONE_ENHANCEMENT);

                            featureValue.SkinTone.Value = uintValue.Value;

                            featureValue.SkinTone.Enabled = false;

                            if (uintValue.Enable == 1)
                            {
                                featureValue.SkinTone.Enabled = true;
                            }

                            status = NTStatus.Success;
                        }
                        else
                        {
                            // Built from featureValue.SkinTone the same way as the sharpness set
                            // request.
                            ctl_property_uint_t uintValue = new ctl_property_uint_t();
                            uintValue.Value = (uint)featureValue.SkinTone.Value;
                            uintValue.Enable = 0;
                            if (featureValue.SkinTone.Enabled == true)
                            {
                                uintValue.Enable = 1;
                            }

                            status = SetUintVideoProcesingFeature(ctl_video_processing_feature_t.CTL_VIDEO_PROCESSING_FEATURE_SKIN_TONE_ENHANCEMENT, uintValue);
                        }
                    }
                    break;
                case Video_Procesing_Features.VIDEO_PROCESSING_FEATURE_SUPER_RESOLUTION:
                    {
                        // The capability check above already returns NotSupported for this
                        // feature, so this branch gives the same answer.
                        status = NTStatus.NotSupported;
                    }
                    break;

                default:
                    status = NTStatus.NotSupported;
                    break;
            }

            // Frees the capability block allocated by GetVideoProcessingCapabilities. Features
            // with no capability query leave the pointer zero and skip this.
            if (pVideoCapability != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pVideoCapability);
            }

            return status;
        }
    }
}
