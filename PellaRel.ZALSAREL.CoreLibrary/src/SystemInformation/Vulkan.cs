/*
 * Finds the graphics Vulkan API version. It loads the Vulkan loader library, creates an instance,
 * enumerates physical devices and reads the apiVersion of the first device with vendor ID 0x8086.
 * The loader path comes from a driver-store registry folder (vulkan-1-64.dll) or, when that value
 * is empty, from the system directory (vulkan-1.dll). Every native entry point is resolved with
 * GetProcAddress on the shared handle _hModule, so the helper wrappers only act while GetVersion
 * holds the library loaded, and its finally block frees it. The result is cached in a static
 * field, where "0" means not found or failed.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using System;
using System.Runtime.InteropServices;
using IntPtr = System.IntPtr;
using ApplicationInfo = PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model.VulkanData.ApplicationInfo;
using InstanceCreateInfo = PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model.VulkanData.InstanceCreateInfo;
using StructureType = PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model.VulkanData.StructureType;
using Result = PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model.VulkanData.Result;
using VkPhysicalDeviceProperties = PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model.VulkanData.VkPhysicalDeviceProperties;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    public static class Vulkan
    {
        /// <summary>
        /// Cache for the version text. Empty means not yet queried. It is set to "0" before the
        /// attempt, so a failed query is cached too and never retried.
        /// </summary>
        static string vkVersion = string.Empty;
        /// <summary>
        /// Module handle shared by all the helpers; it is non-zero only between LoadLibrary and the
        /// finally block in GetVersion.
        /// </summary>
        static IntPtr _hModule = IntPtr.Zero;

        public static string GetVersion()
        {
            if (!string.IsNullOrEmpty(vkVersion))
            {
                return vkVersion;
            }

            // Set before the try so that every early return below yields "0".
            vkVersion = "0";

            try
            {
                // The registry value names a folder. When it is present, the loader inside that
                // folder must exist, otherwise the method stops at "0" without trying the system
                // directory.
                string driverStoreFolder = RegistryService.GetRegDriverInfo<string>(
                    "DriverStorePathForMDF", Microsoft.Win32.RegistryValueKind.String);
                string szDllPath = string.Empty;
                if (!string.IsNullOrEmpty(driverStoreFolder))
                {
                    szDllPath = System.IO.Path.Combine(driverStoreFolder, "vulkan-1-64.dll");
                    if (!System.IO.File.Exists(szDllPath))
                    {
                        return vkVersion;
                    }
                }
                else if (!string.IsNullOrEmpty(Environment.SystemDirectory))
                {
                    // Used only when the registry value is empty or missing.
                    szDllPath = System.IO.Path.Combine(Environment.SystemDirectory, "vulkan-1.dll");
                    if (!System.IO.File.Exists(szDllPath))
                    {
                        return vkVersion;
                    }
                }

                // Still empty only when both the registry value and SystemDirectory are empty.
                if (string.IsNullOrEmpty(szDllPath))
                {
                    LoggingServices.Instance.WriteLine<PlatformCapability>("Vulkan library not found.", LogLevel.Info);
                    return vkVersion;
                }

                // If loading fails, the handle stays zero, every step below is skipped and "0" is
                // returned.
                _hModule = NativeMethods.LoadLibrary(szDllPath);
                if (_hModule != IntPtr.Zero)
                {
                    uint uiCount = 0;
                    string[] layers = Array.Empty<string>();

                    var applicationInfo = new ApplicationInfo
                    {
                        sType = StructureType.STRUCTURE_TYPE_APPLICATION_INFO,
                        pApplicationName = "VersionQuery",
                        applicationVersion = 0,
                        pEngineName = "VersionQuery",
                        engineVersion = 0,
                        apiVersion = 0,
                    };

                    var instanceCreateInfo = new InstanceCreateInfo();
                    instanceCreateInfo.sType = StructureType.STRUCTURE_TYPE_INSTANCE_CREATE_INFO;
                    instanceCreateInfo.pNext = null;
                    instanceCreateInfo.flags = 0;
                    instanceCreateInfo.pApplicationInfo = applicationInfo;
                    instanceCreateInfo.enabledLayerCount = 0;
                    // Both counts are 0, so the empty array only fills the field and no layers or
                    // extensions are enabled.
                    instanceCreateInfo.ppEnabledExtensionNames = layers;
                    instanceCreateInfo.enabledExtensionCount = 0;

                    uint apiVersion = 0;
                    // No allocator is passed. A non-success result or a zero handle skips all
                    // device queries.
                    Result result = CreateInstance(instanceCreateInfo, IntPtr.Zero, out IntPtr instancePtr);
                    if (result == Result.SUCCESS && instancePtr != IntPtr.Zero)
                    {
                        // First call of the two-call pattern: a null array makes the loader write
                        // only the device count into uiCount.
                        result = EnumeratePhysicalDevices(instancePtr, ref uiCount);
                        if (uiCount > 0 && result == Result.SUCCESS)
                        {
                            // The array is sized from the first call's count, and the second call
                            // fills it and may lower uiCount to the number written.
                            IntPtr[] gpuDevices = new IntPtr[uiCount];
                            EnumeratePhysicalDevices(instancePtr, ref uiCount, gpuDevices);

                            // Takes the first device with a non-zero apiVersion and vendor 0x8086;
                            // later devices are ignored even if they report a higher version.
                            for (int i = 0; i < uiCount; i++)
                            {
                                GetPhysicalDeviceProperties(gpuDevices[i], out VkPhysicalDeviceProperties pProperties);
                                if (pProperties.apiVersion > 0 && pProperties.vendorID == 0x8086)
                                {
                                    // Intel Vendor 0x8086
                                    apiVersion = pProperties.apiVersion;
                                    break;
                                }
                            }

                            // Stays 0 when no device matched, which leaves the cached "0" in
                            // place.
                            if (apiVersion > 0)
                            {
                                vkVersion = ConvertVersion(apiVersion);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("Vulkan - GetVersion. " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            finally
            {
                // Runs on every path after a successful load, including the early returns inside
                // the try; resetting the handle to zero turns later helper calls into no-ops.
                if (_hModule != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(_hModule);
                    _hModule = IntPtr.Zero;
                }
            }

            return vkVersion;
        }

        /// <summary>
        /// Signature for the filling call: the marshaler passes the IntPtr array for the loader to
        /// write device handles into.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Result vkEnumeratePhysicalDevices(IntPtr instance, ref uint pPhysicalDeviceCount, IntPtr[] pPhysicalDevices);

        /// <summary>
        /// The same native function, declared with a raw pointer parameter so IntPtr.Zero can be
        /// passed as a null array in the count-only call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Result vkEnumeratePhysicalDevicesQuery(IntPtr instance, ref uint pPhysicalDeviceCount, IntPtr pPhysicalDevices);

        /// <summary>
        /// Count-only query. If the module is not loaded or the export is missing, it returns
        /// SUCCESS without calling anything and uiCount keeps its value, which is why GetVersion
        /// also checks that the count is above 0.
        /// </summary>
        private static Result EnumeratePhysicalDevices(IntPtr instance, ref uint pPhysicalDeviceCount)
        {
            Result eRtn = Result.SUCCESS;
            try
            {
                if (_hModule != IntPtr.Zero)
                {
                    // nameof yields the delegate name, which is spelled like the exported
                    // function, so it also serves as the lookup key.
                    IntPtr enumPhysicalDeviceFunctionAddress = NativeMethods.GetProcAddress(_hModule, nameof(vkEnumeratePhysicalDevices));
                    if (enumPhysicalDeviceFunctionAddress != IntPtr.Zero)
                    {
                        var enumPhysicalDevice = Marshal.GetDelegateForFunctionPointer<vkEnumeratePhysicalDevicesQuery>(enumPhysicalDeviceFunctionAddress);
                        eRtn = enumPhysicalDevice(instance, ref pPhysicalDeviceCount, IntPtr.Zero);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("EnumeratePhysicalDevices. Exception:"
                    + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return eRtn;
        }

        /// <summary>
        /// Fills physicalDevices, whose length must be at least pPhysicalDeviceCount; on a missing
        /// module or export it returns SUCCESS and leaves the array untouched.
        /// </summary>
        private static Result EnumeratePhysicalDevices(IntPtr instance, ref uint pPhysicalDeviceCount, IntPtr[] physicalDevices)
        {
            Result eRtn = Result.SUCCESS;
            try
            {
                if (_hModule != IntPtr.Zero)
                {
                    IntPtr enumPhysicalDeviceFunctionAddress = NativeMethods.GetProcAddress(_hModule, nameof(vkEnumeratePhysicalDevices));
                    if (enumPhysicalDeviceFunctionAddress != IntPtr.Zero)
                    {
                        var enumPhysicalDevice = Marshal.GetDelegateForFunctionPointer<vkEnumeratePhysicalDevices>(enumPhysicalDeviceFunctionAddress);
                        eRtn = enumPhysicalDevice(instance, ref pPhysicalDeviceCount, physicalDevices);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("EnumeratePhysicalDevices. Exception:"
                    + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return eRtn;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Result vkCreateInstance(InstanceCreateInfo instanceCreateInfo, IntPtr pAllocator, out IntPtr instance);
        /// <summary>
        /// Passes the create info by value through the delegate. instance starts at zero, so a
        /// missing module or export leaves it zero while the result still reads SUCCESS; GetVersion
        /// guards against this by also checking the handle.
        /// </summary>
        private static Result CreateInstance(InstanceCreateInfo instanceCreateInfo, IntPtr pAllocator, out IntPtr instance)
        {
            Result eRtn = Result.SUCCESS;
            instance = IntPtr.Zero;
            try
            {
                if (_hModule != IntPtr.Zero)
                {
                    IntPtr enumPhysicalDeviceFunctionAddress = NativeMethods.GetProcAddress(_hModule, nameof(vkCreateInstance));
                    if (enumPhysicalDeviceFunctionAddress != IntPtr.Zero)
                    {
                        var enumPhysicalDevice = Marshal.GetDelegateForFunctionPointer<vkCreateInstance>(enumPhysicalDeviceFunctionAddress);
                        eRtn = enumPhysicalDevice(instanceCreateInfo, pAllocator, out instance);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("CreateInstance. Exception:"
                    + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return eRtn;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void vkGetPhysicalDeviceProperties(IntPtr physicalDevice, out VkPhysicalDeviceProperties pProperties);
        /// <summary>
        /// pProperties starts as a default struct, so if the export cannot be resolved the caller
        /// sees apiVersion 0 and vendorID 0 and skips that device.
        /// </summary>
        private static void GetPhysicalDeviceProperties(IntPtr physicalDevice, out VkPhysicalDeviceProperties pProperties)
        {
            pProperties = new VkPhysicalDeviceProperties();
            try
            {
                if (_hModule != IntPtr.Zero)
                {
                    IntPtr enumPhysicalDeviceFunctionAddress = NativeMethods.GetProcAddress(_hModule, nameof(vkGetPhysicalDeviceProperties));
                    if (enumPhysicalDeviceFunctionAddress != IntPtr.Zero)
                    {
                        var enumPhysicalDevice = Marshal.GetDelegateForFunctionPointer<vkGetPhysicalDeviceProperties>(enumPhysicalDeviceFunctionAddress);
                        enumPhysicalDevice(physicalDevice, out pProperties);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("GetPhysicalDeviceProperties. Exception:"
                    + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// Unpacks a Vulkan packed version: bits 22 and up are the major part, the next 10 bits the
        /// minor part and the low 12 bits the patch. For example, 0x00403000 gives major 1, minor
        /// 0x403 &amp; 0x3ff = 3 and patch 0, which is "1.3.0".
        /// </summary>
        private static string ConvertVersion(uint apiVersion)
        {
            uint major = apiVersion >> 22;
            uint minor = (apiVersion >> 12) & 0x3ff;
            uint subminor = apiVersion & 0xfff;
            return major.ToString() + "." + minor.ToString() + "." + subminor.ToString();
        }
    }
}
