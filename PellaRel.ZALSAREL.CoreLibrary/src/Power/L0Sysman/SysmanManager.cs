/*
 * Loads the native oneAPI Level Zero loader, ze_loader.dll, from a driver store folder read from
 * the registry. It resolves exports by name at run time and builds a payload for each GPU device,
 * holding its ids, PCI and memory data, which GetSysmanData serialises to JSON. GetSysmanDataAsync
 * sets the order: load the library, call zeInit, enumerate drivers, then devices, where each GPU
 * device's PCI and memory readers run. State lives in static fields, so each step relies on fields
 * an earlier step filled. Most non-zero native return codes are logged and execution continues
 * rather than stopping.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using static PellaRel.ZALSAREL.CoreLibrary.Power.Model.SysmanAPIData;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.L0Sysman
{
    /// <summary>
    /// All members are static, so there is one shared set of handles and results per process, and
    /// each call to GetSysmanDataAsync resets the payload dictionary and module handle that the
    /// other methods read.
    /// </summary>
    public class SysmanManager
    {

        /// <summary>
        /// Module handle returned by LoadLibrary in GetSysmanDataAsync; GetDelegateFunctionPointer
        /// resolves every export against it, so lookups only work between that LoadLibrary and the
        /// FreeLibrary in its finally block.
        /// </summary>
        private static IntPtr _hModule = IntPtr.Zero;
        /// <summary>
        /// Filled by SysmanZetSysmanGet and passed as the parent handle to the engine, power,
        /// frequency and temperature enumerators, so those must run after it.
        /// </summary>
        private static IntPtr hSysmanHandle = IntPtr.Zero;
        /// <summary>
        /// Sized and filled by SysmanZeDriverGet from the count in driverCount; SysmanZeDeviceGet
        /// walks it by index.
        /// </summary>
        private static IntPtr[] allDrivers;
        /// <summary>
        /// Reallocated for each driver in SysmanZeDeviceGet, so after the loop it holds only the
        /// devices of the last driver; SysmanZetSysmanGet reads its first element.
        /// </summary>
        private static IntPtr[] allDevices;
        /// <summary>
        /// Passed by ref to zeDriverGet twice: the first call stores the driver count, the second
        /// call is given an array of that size.
        /// </summary>
        private static int driverCount;
        /// <summary>
        /// Passed unchanged to zetSysmanGet; nothing in this class assigns it, so it keeps the
        /// default value of 0.
        /// </summary>
        private static uint _version;
        /// <summary>
        /// Handles of devices whose reported type is GPU, appended in SysmanZeDeviceGet; the list
        /// is cleared at the start of each driver's pass.
        /// </summary>
        private static List<IntPtr> allGPUDevices = new List<IntPtr>();
        /// <summary>
        /// Payload per GPU device keyed by its hex device id; a second device with the same id
        /// overwrites the first entry.
        /// </summary>
        private static Dictionary<string, SysmanPayloadInfo> symanAllPayloads;

        /// <summary>
        /// Each private delegate mirrors the signature of one native export so
        /// Marshal.GetDelegateForFunctionPointer can turn a raw address into a callable; an int
        /// return of 0 is treated as success everywhere.
        /// </summary>
        private delegate int zeInit(int flag);

        /// <summary>
        /// Two-call pattern: a null array makes the native side report the count in pCount, a
        /// second call with an array of that length fills it.
        /// </summary>
        private delegate int zeDriverGet(ref int pCount, [Out] IntPtr[] handle);

        /// <summary>
        /// First parameter is the driver handle whose devices are listed; deviceCount works like
        /// pCount in zeDriverGet, count first and then fill.
        /// </summary>
        private delegate int zeDeviceGet(IntPtr pCount, ref uint deviceCount, [Out] IntPtr[] device);

        private delegate int zeDeviceGetProperties(IntPtr device, ref ze_device_properties_t deviceProperties);

        //hardware properties
        private delegate int zetInit(int flag);
        /// <summary>
        /// Writes a sysman handle for a device into the ref parameter; its result feeds
        /// hSysmanHandle.
        /// </summary>
        private delegate int zetSysmanGet(IntPtr powerHandle, uint version, ref IntPtr powerProperties);
        /// <summary>
        /// Bound to the export zesDevicePciGetProperties in SysmanZetSysmanPciGetProperties, with
        /// the zet_pci_properties_t layout.
        /// </summary>
        private delegate int zetSysmanPciGetProperties(IntPtr handle, ref zet_pci_properties_t pciProperties);
        private delegate int zesDevicePciGetState(IntPtr handle, ref zes_pci_state_t pciState);

        //Engine
        private delegate int zetSysmanEngineGet(IntPtr handle, ref uint count, [Out] IntPtr[] engineHandle);
        private delegate int zetSysmanEngineGetProperties(IntPtr handle, ref zet_engine_properties_t properties);
        private delegate int zetSysmanEngineGetActivity(IntPtr handle, ref zet_engine_stats_t properties);

        //Power
        private delegate int zetSysmanPowerGet(IntPtr handle, ref uint PowerHandlerCount, [Out] IntPtr[] powerHandle);
        private delegate int zetSysmanPowerGetEnergyCounter(IntPtr handle, ref zet_power_energy_counter_t energyCounter);
        private delegate int zetSysmanPowerGetLimits(IntPtr handle, ref zet_power_sustained_limit_t pl1, ref zet_power_burst_limit_t pl2, ref zet_power_peak_limit_t pl4);

        private delegate int zetSysmanPowerGetProperties(IntPtr handle, ref zet_power_properties_t properties);

        //Frequency
        private delegate int zetSysmanFrequencyGet(IntPtr handle, ref uint count, [Out] IntPtr[] freqHandle);
        /// <summary>
        /// Same count-then-fill pattern as the enumerators, but fills a double array of clock
        /// values instead of handles.
        /// </summary>
        private delegate int zetSysmanFrequencyGetAvailableClocks(IntPtr handle, ref uint count, [Out] double[] clocks);
        private delegate int zetSysmanFrequencyGetProperties(IntPtr handle, ref zet_freq_properties_t proeprties);
        private delegate int zetSysmanFrequencyGetRange(IntPtr handle, ref zet_freq_range_t range);
        private delegate int zetSysmanFrequencyGetState(IntPtr handle, ref freq_state_t state);
        private delegate int zetSysmanFrequencyGetThrottleTime(IntPtr handle, ref zet_freq_throttle_time_t time);

        //Temperature
        private delegate int zetSysmanTemperatureGet(IntPtr handle, ref uint count, [Out] IntPtr[] ptr);
        private delegate int zetSysmanTemperatureGetConfig(IntPtr handle, ref zet_temp_config_t config);
        private delegate int zetSysmanTemperatureGetProperties(IntPtr handle, ref zet_temp_properties_t properties);
        /// <summary>
        /// Returns the sensor reading through a single double rather than a struct.
        /// </summary>
        private delegate int zetSysmanTemperatureGetState(IntPtr handle, ref double temp);

        //Memory
        private delegate int zetSysmanMemoryGet(IntPtr handle, ref uint count, [Out] IntPtr[] ptr);
        private delegate int zetSysmanMemoryGetBandwidth(IntPtr handle, ref zet_mem_bandwidth_t memoryBandwidth);
        private delegate int zetSysmanMemoryGetProperties(IntPtr handle, ref zet_mem_properties_t properties);
        private delegate int zetSysmanMemoryGetState(IntPtr handle, ref zet_mem_state_t state);

        /// <summary>
        /// Resolves a named export from _hModule and wraps it in delegate type T; returns null
        /// (default of a delegate type) when the name is not exported, so a caller invoking the
        /// result without a check gets a NullReferenceException.
        /// </summary>
        public static T GetDelegateFunctionPointer<T>(string function)
        {
            // GetProcAddress returns IntPtr.Zero both when the export is missing and when _hModule
            // is not a loaded module.
            IntPtr funcPtr = GetProcAddress(_hModule, function);
            if(funcPtr == IntPtr.Zero)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("address not found in GetDelegateFunctionPointer " + function, LogLevel.Error);
                return default(T);
            }
            // The delegate is built fresh on every call; none is cached, so each wrapper below
            // repeats the name lookup each time it runs.
            T getDelegateFunction = Marshal.GetDelegateForFunctionPointer<T>(funcPtr);
            if(funcPtr == IntPtr.Zero)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("address not found in GetDelegateFunctionPointer while marshalling " + function, LogLevel.Error);
                return default(T);
            }
            return getDelegateFunction;
        }

        /// <summary>
        /// Initialises the loader with flag 0 and returns the native code; GetSysmanDataAsync
        /// treats any non-zero value as unsupported and stops there.
        /// </summary>
        public static int SysmanZeInit()
        {
            // No try/catch here, so if zeInit is missing the null delegate throws into
            // GetSysmanDataAsync, whose catch only handles ArgumentException.
            var getZeInit = GetDelegateFunctionPointer<zeInit>("zeInit");
            var ret = getZeInit(0);
            if(ret!=0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZeInit. Error:" + ret, LogLevel.Error);
            }
            return ret;
        }

        /// <summary>
        /// Runs zeInit a second time through the zetInit delegate type; the result is only logged
        /// and the returned task is already completed.
        /// </summary>
        public static Task SysmanZetInit()
        {
            var getZeInit = GetDelegateFunctionPointer<zetInit>("zeInit");
            var ret = getZeInit(0);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetInit. Error:" + ret, LogLevel.Error);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fills driverCount and allDrivers using the count-then-fill pattern; must run after
        /// zeInit and before SysmanZeDeviceGet, which iterates these fields.
        /// </summary>
        public static Task SysmanZeDriverGet()
        {
            var gzeDriverGet = GetDelegateFunctionPointer<zeDriverGet>("zeDriverGet");
            // Null array: the loader writes the number of drivers into driverCount. If this fails
            // driverCount may stay 0, giving an empty allDrivers and no device pass.
            int ret = gzeDriverGet(ref driverCount, null);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZeDriverGet. Error:" + ret, LogLevel.Error);
            }
            // Array sized from the count just returned, e.g. driverCount 1 gives a one-element
            // array for the second call to fill.
            allDrivers = new IntPtr[driverCount];
            ret = gzeDriverGet(ref driverCount, allDrivers);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZeDriverGet after Marshalling. Error:" + ret, LogLevel.Error);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// For each driver it lists devices, reads their properties, and for GPU devices builds a
        /// SysmanPayloadInfo from device ids, EU count, PCI data and memory modules, storing it in
        /// symanAllPayloads and allGPUDevices. Requires SysmanZeDriverGet and a fresh
        /// symanAllPayloads from GetSysmanDataAsync.
        /// </summary>
        public static Task SysmanZeDeviceGet()
        {
            for (int drivercount = 0; drivercount < driverCount; drivercount++)
            {
                uint deviceCount = 0;
                var gzeDevideGet = GetDelegateFunctionPointer<zeDeviceGet>("zeDeviceGet");
                // First call with a null array only gets this driver's device count into
                // deviceCount.
                int ret = gzeDevideGet((IntPtr)allDrivers[drivercount], ref deviceCount, null);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZeDeviceGet. Error:" + ret, LogLevel.Error);
                }
                // Clearing here, inside the driver loop, leaves allGPUDevices with just the GPU
                // devices found for the last driver processed.
                allGPUDevices.Clear();
                allDevices = new IntPtr[deviceCount];
                ret = gzeDevideGet((IntPtr)allDrivers[drivercount], ref deviceCount, allDevices);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZeDeviceGet after Marshalling. Error:" + ret, LogLevel.Error);
                }
                // Loop bound is the count after the second call, which the native side may have
                // updated.
                for (int devicecount = 0; devicecount < deviceCount; devicecount++)
                {
                    ze_device_properties_t hProperties = new ze_device_properties_t();
                    var getZeDeviceGetProperties = GetDelegateFunctionPointer<zeDeviceGetProperties>("zeDeviceGetProperties");
                    // The return code of this call is not checked; if it fails, hProperties stays
                    // zero-initialised and its deviceType decides the branch below.
                    getZeDeviceGetProperties(allDevices[devicecount], ref hProperties);
                    // Only devices reporting the GPU type get a payload; other device types are
                    // skipped without logging.
                    if (hProperties.deviceType == ze_device_type_t.ZE_DEVICE_TYPE_GPU)
                    {
                        SysmanPayloadInfo sysmanAllPayload = new SysmanPayloadInfo();
                        SysmanDevicePropertiesPayloadInfo sysmanDevicePropertiesPayload = new SysmanDevicePropertiesPayloadInfo();
                        // Ids are formatted as upper-case hex with no prefix or padding, e.g. a
                        // deviceId of 1234 becomes "4D2"; this string is also the dictionary key
                        // below.
                        sysmanDevicePropertiesPayload.DeviceId = hProperties.deviceId.ToString("X", CultureInfo.InvariantCulture);
                        sysmanDevicePropertiesPayload.VendoId = hProperties.vendorId.ToString("X", CultureInfo.InvariantCulture);
                        // Total EU count is the product of the three per-level counts, e.g. 8 EUs
                        // per subslice × 8 subslices per slice × 2 slices = 128, stored as "128".
                        sysmanDevicePropertiesPayload.NumberEUs = (hProperties.numEUsPerSubslice * hProperties.numSubslicesPerSlice * hProperties.numSlices)
                                    .ToString(CultureInfo.InvariantCulture);
                        // Both readers catch their own exceptions and return whatever they filled,
                        // so a failing PCI or memory query still yields a payload entry.
                        SysmanPCIPayloadInfo sysmanSysmanPciPayload = SysmanZetSysmanPciGetProperties(allDevices[devicecount]);
                        Dictionary<string, SysmanMemoryPayloadInfo> sysmanZetSysmanMemoryPayload = SysmanZetSysmanMemoryGet(allDevices[devicecount]);
                        sysmanAllPayload.DevicePropertiesPayload = sysmanDevicePropertiesPayload;
                        sysmanAllPayload.SysmanPciPayload = sysmanSysmanPciPayload;
                        sysmanAllPayload.SysmanMemoryPayload = sysmanZetSysmanMemoryPayload;
                        // Indexer assignment rather than Add, so a repeated device id replaces the
                        // earlier entry instead of throwing.
                        symanAllPayloads[sysmanDevicePropertiesPayload.DeviceId] = sysmanAllPayload;
                        allGPUDevices.Add(allDevices[devicecount]);
                    }
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads vendor and device id for one device handle and returns them as hex strings; any
        /// exception is logged and the partly filled object is returned.
        /// </summary>
        public static SysmanDevicePropertiesPayloadInfo SysmanZeGetDeviceProperties(IntPtr handle)
        {
            SysmanDevicePropertiesPayloadInfo sysmanDevicePropertiesPayloadInfo = new SysmanDevicePropertiesPayloadInfo();
            try
            {
                ze_device_properties_t hProperties = new ze_device_properties_t();
                var getZeDeviceGetProperties = GetDelegateFunctionPointer<zeDeviceGetProperties>("zeDeviceGetProperties");
                int ret = getZeDeviceGetProperties(handle, ref hProperties);
                // Ids are formatted before the return code is checked, so on failure they come
                // from the zero-initialised struct, e.g. "0".
                sysmanDevicePropertiesPayloadInfo.VendoId = hProperties.vendorId.ToString("X", CultureInfo.InvariantCulture);
                sysmanDevicePropertiesPayloadInfo.DeviceId = hProperties.deviceId.ToString("X", CultureInfo.InvariantCulture);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZeGetDeviceProperties. Error:" + ret, LogLevel.Error);
                }
            }
            catch (Exception exception)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanPciGetProperties. Crash:" + exception.Message + exception.InnerException, LogLevel.Error);
            }
            return sysmanDevicePropertiesPayloadInfo;
        }

        /// <summary>
        /// Performs no native call; returns an already completed task.
        /// </summary>
        public static Task SysmanZeDriverGetApiVersion()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets a sysman handle for the first device of allDevices into hSysmanHandle; needs
        /// SysmanZeDeviceGet to have left at least one device there, or the index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Task SysmanZetSysmanGet()
        {
            var getZetSysmanGet = GetDelegateFunctionPointer<zetSysmanGet>("zetSysmanGet");
            int ret = getZetSysmanGet(allDevices[0], _version, ref hSysmanHandle);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanGet. Error:" + ret, LogLevel.Error);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads static PCI properties and current PCI state for one device and formats four fields
        /// from the first and one from the second; exceptions, including a missing export, are
        /// logged and the partly filled object is returned.
        /// </summary>
        public static SysmanPCIPayloadInfo SysmanZetSysmanPciGetProperties(IntPtr handle)
        {
            SysmanPCIPayloadInfo sysmanPCIPayloadInfo = new SysmanPCIPayloadInfo();
            try
            {
                // Resolves the zes-named export into the zet-named delegate type, so the struct
                // layout of zet_pci_properties_t is what the native data is read into.
                var getSysmanPciProperties = GetDelegateFunctionPointer<zetSysmanPciGetProperties>("zesDevicePciGetProperties");
                zet_pci_properties_t pciProperties = new zet_pci_properties_t();
                int ret = getSysmanPciProperties(handle, ref pciProperties);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanPciGetProperties. Error:" + ret, LogLevel.Error);
                }

                var getZetSysmanDevicePciGetState = GetDelegateFunctionPointer<zesDevicePciGetState>("zesDevicePciGetState");
                zes_pci_state_t pciState = new zes_pci_state_t();
                ret = getZetSysmanDevicePciGetState(handle, ref pciState);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("zesDevicePciGetState. Error:" + ret, LogLevel.Error);
                }

                // Gen and Width come from the maximum link speed reported in the properties, while
                // GenSpeed below comes from the current state, so the two gen values can differ.
                sysmanPCIPayloadInfo.Gen = Convert.ToString(pciProperties.maxSpeed.gen, CultureInfo.InvariantCulture);
                sysmanPCIPayloadInfo.Width = Convert.ToString(pciProperties.maxSpeed.width, CultureInfo.InvariantCulture);
                sysmanPCIPayloadInfo.Bus = Convert.ToString(pciProperties.address.bus, CultureInfo.InvariantCulture);
                sysmanPCIPayloadInfo.Domain = Convert.ToString(pciProperties.address.domain, CultureInfo.InvariantCulture);
                // Fields are assigned even when either call returned non-zero, in which case they
                // reflect the default struct values.
                sysmanPCIPayloadInfo.GenSpeed = Convert.ToString(pciState.speed.gen, CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanPciGetProperties. Crash:" + exception.Message + exception.InnerException, LogLevel.Error);
            }
            return sysmanPCIPayloadInfo;
        }

        /// <summary>
        /// Lists engine groups under hSysmanHandle, then for each queries properties and activity
        /// counters into local structs, logging non-zero codes; requires SysmanZetSysmanGet to have
        /// set the handle.
        /// </summary>
        public static Task SysmanZetSysmanEngineGet()
        {
            var gEngineGet = GetDelegateFunctionPointer<zetSysmanEngineGet>("zetSysmanEngineGet");
            uint engineCount = 0;
            int ret = gEngineGet(hSysmanHandle, ref engineCount, null);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("pZetSysmanEngineGet. Error:" + ret, LogLevel.Error);
            }
            // If the count call failed and left engineCount at 0, the array is empty and the loop
            // below does nothing.
            IntPtr[] engineHandle = new IntPtr[engineCount];
            ret = gEngineGet(hSysmanHandle, ref engineCount, engineHandle);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("pZetSysmanEngineGet after marshalling. Error:" + ret, LogLevel.Error);
            }
            for (int i = 0; i < engineCount; i++)
            {
                zet_engine_properties_t properties = new zet_engine_properties_t();
                ret = SysmanZetSysmanEngineGetProperties(engineHandle[i], ref properties);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanEngineGetProperties. Error:" + ret, LogLevel.Error);
                }
                zet_engine_stats_t engineActivity = new zet_engine_stats_t();
                ret = SysmanZetSysmanEngineGetActivity(engineHandle[i], ref engineActivity);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanEngineGetActivity. Error:" + ret, LogLevel.Error);
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Same count-then-fill over power domains under hSysmanHandle; per domain it reads
        /// properties, the energy counter and the three limit structs in that order, logging each
        /// non-zero code.
        /// </summary>
        public static Task SysmanZetSysmanPowerGet()
        {
            uint powerCount = 0;
            var gPowerGet = GetDelegateFunctionPointer<zetSysmanPowerGet>("zetSysmanPowerGet");
            int ret = gPowerGet(hSysmanHandle, ref powerCount, null);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanPowerGet. Error:" + ret, LogLevel.Error);
            }
            IntPtr[] powerHandle = new IntPtr[powerCount];
            ret = gPowerGet(hSysmanHandle, ref powerCount, powerHandle);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanPowerGet after marshalling. Error:" + ret, LogLevel.Error);
            }
            for (int i = 0; i < powerCount; i++)
            {
                zet_power_properties_t properties = new zet_power_properties_t();
                ret = SysmanZetSysmanPowerGetProperties(powerHandle[i], ref properties);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanPowerGetProperties. Error:" + ret, LogLevel.Error);
                }
                zet_power_energy_counter_t powerCounter = new zet_power_energy_counter_t();
                ret = SysmanZetSysmanGetEnergyCounter(powerHandle[i], ref powerCounter);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanGetEnergyCounter. Error:" + ret, LogLevel.Error);
                }
                // The three limit structs are passed together because the native call fills all of
                // them in one call.
                zet_power_sustained_limit_t pl1 = new zet_power_sustained_limit_t();
                zet_power_burst_limit_t pl2 = new zet_power_burst_limit_t();
                zet_power_peak_limit_t pl4 = new zet_power_peak_limit_t();

                ret = SysmanZetSysmanPowerGetLimits(powerHandle[i], ref pl1, ref pl2, ref pl4);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanPowerGetLimits. Error:" + ret, LogLevel.Error);
                }
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Enumerates frequency domains under hSysmanHandle and for each reads properties, state,
        /// throttle time, the list of available clocks and the range, logging non-zero codes.
        /// </summary>
        public static Task SysmanZetSysmanFrequencyGet()
        {
            var getFrequency = GetDelegateFunctionPointer<zetSysmanFrequencyGet>("zetSysmanFrequencyGet");
            uint frequencyCount = 0;
            int ret = getFrequency(hSysmanHandle, ref frequencyCount, null);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanFrequencyGet. Error:" + ret, LogLevel.Error);
            }
            IntPtr[] freqHandle = new IntPtr[frequencyCount];
            ret = getFrequency(hSysmanHandle, ref frequencyCount, freqHandle);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanFrequencyGet after marshalling. Error:" + ret, LogLevel.Error);
            }
            for (int i = 0; i < frequencyCount; i++)
            {
                zet_freq_properties_t proeprties = new zet_freq_properties_t();
                ret = SysmanZetSysmanFrequencyGetProperties(freqHandle[i], ref proeprties);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanFrequencyGetProperties. Error:" + ret, LogLevel.Error);
                }
                freq_state_t state = new freq_state_t();
                ret = SysmanZetSysmanFrequencyGetState(freqHandle[i], ref state);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanFrequencyGetState. Error:" + ret, LogLevel.Error);
                }
                zet_freq_throttle_time_t time = new zet_freq_throttle_time_t();
                ret = SysmanZetSysmanFrequencyGetThrottleTime(freqHandle[i], ref time);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanFrequencyGetThrottleTime. Error:" + ret, LogLevel.Error);
                }
                // Inner count-then-fill for the clock list: the first call sets count, the second
                // fills a double array of that length.
                uint count = 0;
                var sysmanGetFrequencyGetAvailableClocks = GetDelegateFunctionPointer<zetSysmanFrequencyGetAvailableClocks>("zetSysmanFrequencyGetAvailableClocks");
                ret = sysmanGetFrequencyGetAvailableClocks(freqHandle[i], ref count, null);
                double[] unsafearray = new double[count];
                // Only this second call's code is checked; the first call's code is overwritten by
                // this assignment.
                ret = sysmanGetFrequencyGetAvailableClocks(freqHandle[i], ref count, unsafearray);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("pZzetSysmanFrequencyGetAvailableClocks. Error:" + ret, LogLevel.Error);
                }
                zet_freq_range_t range = new zet_freq_range_t();
                ret = SysmanZetSysmanFrequencyGetRange(freqHandle[i], ref range);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanFrequencyGetRange. Error:" + ret, LogLevel.Error);
                }
            }
            return Task.CompletedTask;
        }


        /// <summary>
        /// Enumerates temperature sensors under hSysmanHandle and for each reads properties,
        /// configuration and the current reading, logging non-zero codes.
        /// </summary>
        public static Task SysmanZetSysmanTemperatureGet()
        {
            uint sensorCount = 0;
            var getTemperature = GetDelegateFunctionPointer<zetSysmanTemperatureGet>("zetSysmanTemperatureGet");
            int ret = getTemperature(hSysmanHandle, ref sensorCount, null);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanTemperatureGet. Error:" + ret, LogLevel.Error);
            }
            IntPtr[] sensorArray = new IntPtr[sensorCount];
            ret = getTemperature(hSysmanHandle, ref sensorCount, sensorArray);
            if (ret != 0)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanTemperatureGet after marshalling. Error:" + ret, LogLevel.Error);
            }
            for (int i = 0; i < sensorCount; i++)
            {
                zet_temp_properties_t properties = new zet_temp_properties_t();
                ret = SysmanZetSysmanTemperatureGetProperties(sensorArray[i], ref properties);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanTemperatureGetProperties. Error:" + ret, LogLevel.Error);
                }
                zet_temp_config_t config = new zet_temp_config_t();
                ret = SysmanZetSysmanTemperatureGetConfig(sensorArray[i], ref config);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanTemperatureGetConfig. Error:" + ret, LogLevel.Error);
                }
                // The reading is returned through this double by ref; it starts at 0 so a failed
                // call leaves 0.
                double temp = 0;
                var zetTemperatureGetState = GetDelegateFunctionPointer<zetSysmanTemperatureGetState>("zetSysmanTemperatureGetState");
                ret = zetTemperatureGetState(sensorArray[i], ref temp);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("pZetSysmanTemperatureGetState. Error:" + ret, LogLevel.Error);
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Lists memory modules of one device and returns one SysmanMemoryPayloadInfo per module,
        /// keyed by its position as a string ("0", "1", ...); on an exception the entries built so
        /// far are returned.
        /// </summary>
        public static Dictionary<string, SysmanMemoryPayloadInfo> SysmanZetSysmanMemoryGet(IntPtr hSysmanDevice)
        {
            uint memoryCount = 0;
            Dictionary<string, SysmanMemoryPayloadInfo> sysmanZetSysmanMemoryPayload = new Dictionary<string, SysmanMemoryPayloadInfo>();
            try
            {
                // Unlike the other readers, this uses the device handle passed in rather than
                // hSysmanHandle.
                var getMemory = GetDelegateFunctionPointer<zetSysmanMemoryGet>("zesDeviceEnumMemoryModules");
                int ret = getMemory(hSysmanDevice, ref memoryCount, null);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("zesDeviceEnumMemoryModules. Error:" + ret, LogLevel.Error);
                }
                IntPtr[] pphMemory = new IntPtr[memoryCount];
                ret = getMemory(hSysmanDevice, ref memoryCount, pphMemory);
                if (ret != 0)
                {
                    LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanMemoryGet after marshalling. Error:" + ret, LogLevel.Error);
                }
                // Per module it reads properties, bandwidth and state, then formats them; failed
                // reads leave zeroed structs that are still formatted and stored.
                for (int i = 0; i < memoryCount; i++)
                {
                    zet_mem_properties_t properties = new zet_mem_properties_t();
                    ret = SysmanZetSysmanMemoryGetProperties(pphMemory[i], ref properties);
                    if (ret != 0)
                    {
                        LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanMemoryGetProperties. Error:" + ret, LogLevel.Error);
                    }
                    zet_mem_bandwidth_t memoryBandwidth = new zet_mem_bandwidth_t();
                    ret = SysmanZetSysmanMemoryGetBandwidth(pphMemory[i], ref memoryBandwidth);
                    if (ret != 0)
                    {
                        LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanMemoryGetBandwidth. Error:" + ret, LogLevel.Error);
                    }
                    zet_mem_state_t state = new zet_mem_state_t();
                    ret = SysmanZetSysmanMemoryGetState(pphMemory[i], ref state);
                    if (ret != 0)
                    {
                        LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanMemoryGetState. Error:" + ret, LogLevel.Error);
                    }
                    SysmanMemoryPayloadInfo sysmanMemoryPayload = new SysmanMemoryPayloadInfo();
                    // Divides the maximum bandwidth by one million and appends " MBps", e.g.
                    // 25,600,000,000 becomes "25600 MBps".
                    sysmanMemoryPayload.MemoryBandwidth = Convert.ToString(memoryBandwidth.maxBandwidth /1000000 + " MBps", CultureInfo.InvariantCulture);
                    sysmanMemoryPayload.MemoryHealth = Convert.ToString(state.health, CultureInfo.InvariantCulture);
                    // Size in bytes goes through BytesTOGigabytes, e.g. 8,589,934,592 bytes gives
                    // "8 GB".
                    sysmanMemoryPayload.MemorySize = Convert.ToString(BytesTOGigabytes(state.size) + " GB", CultureInfo.InvariantCulture);
                    sysmanMemoryPayload.BusWidth = Convert.ToString(properties.busWidth + " bits", CultureInfo.InvariantCulture);
                    sysmanMemoryPayload.MemoryType = Convert.ToString(properties.type, CultureInfo.InvariantCulture);
                    sysmanMemoryPayload.NumChannels = Convert.ToString(properties.numChannels, CultureInfo.InvariantCulture);
                    // Keys are loop indexes, so they stay unique within one call and follow the
                    // enumeration order of the modules.
                    sysmanZetSysmanMemoryPayload[Convert.ToString(i, CultureInfo.InvariantCulture)] = sysmanMemoryPayload;
                }
            }
            catch (Exception exception) 
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("SysmanZetSysmanMemoryGet. Crash:" + exception.Message + exception.InnerException, LogLevel.Error);
            }
            return sysmanZetSysmanMemoryPayload;
        }

        /// <summary>
        /// Serialises the payload that GetSysmanDataAsync returns with Newtonsoft.Json default
        /// settings.
        /// </summary>
        public static string GetSysmanData()
        {
            // GetSysmanDataAsync does its work synchronously and always returns a completed task,
            // so reading Result here does not wait.
            string jsonOutput = JsonConvert.SerializeObject(GetSysmanDataAsync().Result);
            return jsonOutput;
        }

        /// <summary>
        /// Loads the loader library, initialises it, enumerates drivers and GPU devices, and
        /// returns the collected payloads with Supported and Status flags; the library is freed
        /// before returning on every path that loaded it.
        /// </summary>
        public static Task<SysmanAllPayloadInfo> GetSysmanDataAsync()
        {
            SysmanAllPayloadInfo allPayloadInfo = new SysmanAllPayloadInfo();
            // Both flags start false and stay false on the early returns for a failed load or a
            // failed zeInit.
            allPayloadInfo.Supported = false;
            allPayloadInfo.Status = false;
            // Replaced on every call so results from an earlier call do not carry over;
            // SysmanZeDeviceGet writes into this instance.
            symanAllPayloads = new Dictionary<string, SysmanPayloadInfo>();
            // The folder comes from the registry value DriverStorePathForMDF and the loader file
            // name is appended with Path.Combine.
            string dllPath = Path.Combine(RegistryService.GetRegDriverInfo<string>("DriverStorePathForMDF", RegistryValueKind.String),"ze_loader.dll");
            // LoadLibrary returns IntPtr.Zero when the file cannot be loaded, which is the
            // not-supported result below.
            _hModule = NativeMethods.LoadLibrary(dllPath);
            if (_hModule == IntPtr.Zero)
            {
                return Task.FromResult(allPayloadInfo);
            }
            try
            {
                // A non-zero zeInit code returns the flags-false payload; the finally block still
                // frees the library.
                if(SysmanZeInit()!=0)
                {
                    return Task.FromResult(allPayloadInfo);
                }
                // Discarding the tasks is enough because each method finishes its work before
                // returning a completed task.
                _ = SysmanZetInit();
                _ = SysmanZeDriverGet();
                // Device enumeration fills symanAllPayloads; it must follow SysmanZeDriverGet,
                // which supplies driverCount and allDrivers.
                _ = SysmanZeDeviceGet();
                allPayloadInfo.SysmanAllPayloads = symanAllPayloads;
            }
            catch(ArgumentException ex)
            {
                LoggingServices.Instance.WriteLine<SysmanManager>("LoadSysMan. Error:" + ex, LogLevel.Error);
            }
            finally
            {
                // Runs after the early return above as well as after normal completion; _hModule
                // is not reset, so it keeps the freed handle value.
                _ = NativeMethods.FreeLibrary(_hModule);
            }
            // Reached after the try block completes or after an ArgumentException is logged; both
            // flags are then set true.
            allPayloadInfo.Supported = true;
            allPayloadInfo.Status = true;
            return Task.FromResult(allPayloadInfo);
        }

        /// <summary>
        /// Each private wrapper below resolves one export by name on every call and forwards its
        /// arguments; if the export is missing the null delegate throws at the call.
        /// </summary>
        private static int SysmanZetSysmanFrequencyGetProperties(
                              IntPtr handle,
                              ref zet_freq_properties_t properties)
        {
            var getZetSysmanFrequencyGetProperties = GetDelegateFunctionPointer<zetSysmanFrequencyGetProperties>("zetSysmanFrequencyGetProperties");
            return getZetSysmanFrequencyGetProperties(handle, ref properties);
        }

        private static int SysmanZetSysmanFrequencyGetState(
                              IntPtr handle,
                              ref freq_state_t state)
        {
            var getZetzetSysmanFrequencyGetState = GetDelegateFunctionPointer<zetSysmanFrequencyGetState>("zetSysmanFrequencyGetState");
            return getZetzetSysmanFrequencyGetState(handle, ref state);
        }

        private static int SysmanZetSysmanFrequencyGetThrottleTime(
                              IntPtr handle,
                              ref zet_freq_throttle_time_t time)
        {
            var getZzetSysmanFrequencyGetThrottleTime = GetDelegateFunctionPointer<zetSysmanFrequencyGetThrottleTime>("zetSysmanFrequencyGetThrottleTime");
            return getZzetSysmanFrequencyGetThrottleTime(handle, ref time);
        }


        private static int SysmanZetSysmanFrequencyGetRange(
                              IntPtr handle,
                              ref zet_freq_range_t range)
        {
            var getZetSysmanFrequencyGetRange = GetDelegateFunctionPointer<zetSysmanFrequencyGetRange>("zetSysmanFrequencyGetRange");
            return getZetSysmanFrequencyGetRange(handle, ref range);
        }


        private static int SysmanZetSysmanMemoryGetProperties(
                              IntPtr handle,
                              ref zet_mem_properties_t properties)
        {
            // Memory wrappers bind the zes-named exports while the delegate types keep the zet
            // names.
            var getZetSysmanMemoryGetProperties = GetDelegateFunctionPointer<zetSysmanMemoryGetProperties>("zesMemoryGetProperties");
            return getZetSysmanMemoryGetProperties(handle, ref properties);
        }

        private static int SysmanZetSysmanPowerGetProperties(
                              IntPtr handle,
                              ref zet_power_properties_t properties)
        {
            var getZetSysmanPowerGetProperties = GetDelegateFunctionPointer<zetSysmanPowerGetProperties>("zetSysmanPowerGetProperties");
            return getZetSysmanPowerGetProperties(handle, ref properties);
        }

        private static int SysmanZetSysmanMemoryGetBandwidth(
                              IntPtr handle,
                              ref zet_mem_bandwidth_t properties)
        {
            var getZetSysmanMemoryGetBandwidth = GetDelegateFunctionPointer<zetSysmanMemoryGetBandwidth>("zesMemoryGetBandwidth");
            return getZetSysmanMemoryGetBandwidth(handle, ref properties);
        }

        private static int SysmanZetSysmanMemoryGetState(
                              IntPtr handle,
                              ref zet_mem_state_t state)
        {
            var getZetSysmanMemoryGetState = GetDelegateFunctionPointer<zetSysmanMemoryGetState>("zesMemoryGetState");
            return getZetSysmanMemoryGetState(handle, ref state);
        }

        private static int SysmanZetSysmanTemperatureGetProperties(
                              IntPtr handle,
                              ref zet_temp_properties_t properties)
        {
            var getZetSysmanTemperatureGetProperties = GetDelegateFunctionPointer<zetSysmanTemperatureGetProperties>("zetSysmanTemperatureGetProperties");
            return getZetSysmanTemperatureGetProperties(handle, ref properties);
        }

        private static int SysmanZetSysmanTemperatureGetConfig(
                              IntPtr handle,
                              ref zet_temp_config_t config)
        {
            var getZetSysmanTemperatureGetConfig = GetDelegateFunctionPointer<zetSysmanTemperatureGetConfig>("zetSysmanTemperatureGetConfig");
            return getZetSysmanTemperatureGetConfig(handle, ref config);
        }

        private static int SysmanZetSysmanEngineGetProperties(
                              IntPtr handle, 
                              ref zet_engine_properties_t properties)
        {
            var getZetSysmanEngineGetProperties = GetDelegateFunctionPointer<zetSysmanEngineGetProperties>("zetSysmanEngineGetProperties");
            return getZetSysmanEngineGetProperties(handle, ref properties);
        }

        private static int SysmanZetSysmanEngineGetActivity(
                              IntPtr handle,
                              ref zet_engine_stats_t engineStats)
        {
            var getZetSysmanEngineGetActivity = GetDelegateFunctionPointer<zetSysmanEngineGetActivity>("zetSysmanEngineGetActivity");
            return getZetSysmanEngineGetActivity(handle, ref engineStats);
        }

        private static int SysmanZetSysmanGetEnergyCounter(
                              IntPtr handle,
                              ref zet_power_energy_counter_t energyCounter)
        {
            var getsysmanPowerGetEnergyCounter = GetDelegateFunctionPointer<zetSysmanPowerGetEnergyCounter>("zetSysmanPowerGetEnergyCounter");
            return getsysmanPowerGetEnergyCounter(handle, ref energyCounter);
        }

        /// <summary>
        /// Forwards all three limit structs by ref so the native call can fill the sustained, burst
        /// and peak limits together.
        /// </summary>
        private static int SysmanZetSysmanPowerGetLimits(
                              IntPtr handle,
                              ref zet_power_sustained_limit_t pl1,
                              ref zet_power_burst_limit_t pl2,
                              ref zet_power_peak_limit_t pl4)
        {
            var getZetSysmanPowerGetLimits = GetDelegateFunctionPointer<zetSysmanPowerGetLimits>("zetSysmanPowerGetLimits");
            return getZetSysmanPowerGetLimits(handle, ref pl1, ref pl2, ref pl4);
        }

        /// <summary>
        /// Converts bytes to whole gibibytes by dividing by 1024 three times and rounding.
        /// Math.Round uses banker's rounding, so 2.5 GiB (2,684,354,560 bytes) gives 2 and 1.5 GiB
        /// gives 2.
        /// </summary>
        private static uint BytesTOGigabytes(ulong bytes)
        {
            return (uint)Math.Round((double)(bytes) / 1024 / 1024 / 1024);
        }

    }
}
