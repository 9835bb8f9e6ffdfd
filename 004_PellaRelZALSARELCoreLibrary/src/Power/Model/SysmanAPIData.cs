using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.Model
{
    /// <summary>
    /// Managed mirrors of Level Zero Sysman enums and structs; field order, field types and packing
    /// must match the native layout exactly, or every field after a mismatch is read at the wrong
    /// offset.
    /// </summary>
    public static class SysmanAPIData
    {
        /// <summary>
        /// Values are plain indices, not bit flags, so compare them for equality rather than
        /// testing bits.
        /// </summary>
        [Flags]
        public enum zes_temp_sensors_t : uint
        {
            ZES_TEMP_SENSORS_GLOBAL = 0,                ///< [Out] Global Temperature Sensor (ASIC)
            ZES_TEMP_SENSORS_GPU,                       ///< [Out] GPU Temperature Sensor
            ZES_TEMP_SENSORS_MEMORY,                    ///< [Out] GPU Memory DDR Temperature Sensor
            ZES_TEMP_SENSORS_GLOBAL_MIN,                ///< [Out] Global Temperature - Minimum of all sensors
            ZES_TEMP_SENSORS_GPU_MIN,                   ///< [Out] GPU Temperature - Minimum of all sensors
            ZES_TEMP_SENSORS_MEMORY_MIN,                ///< [Out] GPU Memory Temperature - Minimum of all sensors
            /// <summary>
            /// The 0x7fffffff member keeps the underlying size at 32 bits, matching the native enum
            /// width; the same holds for every FORCE_UINT32 member below.
            /// </summary>
            ZES_TEMP_SENSORS_FORCE_UINT32 = 0x7fffffff  ///< Value marking end of ZES_TEMP_SENSORS_* ENUMs
        }

        /// <summary>
        /// Pack = 1 removes all padding, so the double follows the two bytes directly at offset 2.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct temp_threshold_t
        {
            /// <summary>
            /// Booleans are single bytes here, mirroring the native one-byte bool; 0 is false and
            /// any nonzero value is true.
            /// </summary>
            public byte enableLowToHigh;                ///< [in] Trigger event when ambient temperature is higher than threshold
            public byte enableHighToLow;                ///< [in] Trigger event when ambient temperature is lower than specified threshold

            public double threshold;                    ///< [in] [optional] This field is not used while enabling threshold such as
                                                        ///< enableLowToHigh and enableHighToLow. Temperature threshold to trip a
                                                        ///< critical event.

        }
        /// <summary>
        /// Members are sequential group numbers, so combining them with bitwise OR gives no
        /// meaningful group.
        /// </summary>
        [Flags]
        public enum zes_engine_group_t : uint
        {
            ZES_ENGINE_GROUP_ALL = 0,                   ///< Access information about all engines combined.
            ZES_ENGINE_GROUP_COMPUTE_ALL = 1,           ///< Access information about all compute engines combined. Compute engines
                                                        ///< can only access the computeruntime.
            ZES_ENGINE_GROUP_MEDIA_ALL = 2,             ///< Access information about all media engines combined.
            ZES_ENGINE_GROUP_COPY_ALL = 3,              ///< Access information about all copy (blitter) engines combined.
            ZES_ENGINE_GROUP_COMPUTE_SINGLE = 4,        ///< Access information about a single compute engine - this is an engine that
                                                        ///< can support GPGPU walkers.
            ZES_ENGINE_GROUP_RENDER_SINGLE = 5,         ///< Access information about a single render engine - this is an engine that
                                                        ///< supports the 3D pipeline.
            ZES_ENGINE_GROUP_MEDIA_DECODE_SINGLE = 6,   ///< Access information about a single media decode engine.
            ZES_ENGINE_GROUP_MEDIA_ENCODE_SINGLE = 7,   ///< Access information about a single media encode engine.
            ZES_ENGINE_GROUP_COPY_SINGLE = 8,           ///< Access information about a single media encode engine.
            ZES_ENGINE_GROUP_FORCE_UINT32 = 0x7fffffff  ///< Value marking end of ZES_ENGINE_GROUP_* ENUMs
        }
   

    /// <summary>
    /// Domain numbers select the GPU core or local memory, and are compared for equality.
    /// </summary>
    [Flags]
    public enum zes_freq_domain_t : uint
        {
            ZES_FREQ_DOMAIN_GPU = 0,                    ///< GPU Core Domain.
            ZES_FREQ_DOMAIN_MEMORY = 1,                 ///< Local Memory Domain.
            ZES_FREQ_DOMAIN_FORCE_UINT32 = 0x7fffffff   ///< Value marking end of ZES_FREQ_DOMAIN_* ENUMs
        }
    /// <summary>
    /// Health levels are ordered values from UNKNOWN up to REPLACE, not combinable bits.
    /// </summary>
    [Flags]
    public enum zes_mem_health_t : uint
        {
            UNKNOWN = 0,                                ///< The memory health cannot be determined.
            OK = 1,                                     ///< All memory channels are healthy.
            DEGRADED = 2,                               ///< Excessive correctable errors have been detected on one or more channels.
                                                        ///< Device should be reset.
            CRITICAL = 3,                               ///< Operating with reduced memory to cover banks with too many uncorrectable
                                                        ///< errors.
            REPLACE = 4,                                ///< Device needs to be replaced. Operating with reduced memory to cover banks
                                                        ///< with too many uncorrectable errors.
            ZES_MEM_HEALTH_FORCE_UINT32 = 0x7fffffff    ///< Value marking end of ZES_MEM_HEALTH_* ENUMs
        }
    [Flags]
    public enum zes_mem_loc_t : uint
        {
            ZES_MEM_LOC_SYSTEM = 0,                     ///< System memory
            ZES_MEM_LOC_DEVICE = 1,                     ///< On board local device memory
            ZES_MEM_LOC_FORCE_UINT32 = 0x7fffffff       ///< Value marking end of ZES_MEM_LOC_* ENUMs
        }
    /// <summary>
    /// Type codes are consecutive indices matched one to one with the native memory types.
    /// </summary>
    [Flags]
    public enum zes_mem_type_t : uint
        {
            ZES_MEM_TYPE_0 = 0,                         ///< Unknown
            ZES_MEM_TYPE_DDR = 1,                       ///< DDR
            ZES_MEM_TYPE_DDR3 = 2,                      ///< DDR3
            ZES_MEM_TYPE_DDR4 = 3,                      ///< DDR4
            ZES_MEM_TYPE_DDR5 = 4,                      ///< DDR5
            ZES_MEM_TYPE_LPDDR = 5,                     ///< LPDDR
            ZES_MEM_TYPE_LPDDR3 = 6,                    ///< LPDDR3
            ZES_MEM_TYPE_LPDDR4 = 7,                    ///< LPDDR4
            ZES_MEM_TYPE_LPDDR5 = 8,                    ///< LPDDR5
            ZES_MEM_TYPE_SRAM = 9,                      ///< SRAM
            ZES_MEM_TYPE_L1 = 10,                       ///< L1 - the cache closest to the compute unit
            ZES_MEM_TYPE_L3 = 11,                       ///< L3 - module level cache
            ZES_MEM_TYPE_GRF = 12,                      ///< GRF - General purpose register file
            ZES_MEM_TYPE_SLM = 13,                      ///< SLM - Share Local Memory
            ZES_MEM_TYPE_FORCE_UINT32 = 0x7fffffff      ///< Value marking end of ZES_MEM_TYPE_* ENUMs
        }
      /// <summary>
      /// These are true bit values, 1 and 2, so several quality issues can be reported together in
      /// one field.
      /// </summary>
      [Flags]
      public enum zes_pci_link_qual_issue_flag_t : uint
        {
            ZES_PCI_LINK_QUAL_ISSUE_FLAG_REPLAYS = 1,       ///< The link has excessive replays.
            ZES_PCI_LINK_QUAL_ISSUE_FLAG_SPEED = 2,         ///< Link is not operating at maximum speed.
            ZES_PCI_LINK_QUAL_ISSUE_FLAG_FORCE_UINT32 = 0x7fffffff  ///< Value marking end of ZES_PCI_LINK_QUAL_ISSUE_FLAG_* ENUMs
        }
     /// <summary>
     /// A single bit is defined, so any nonzero value other than the sentinel means retraining was
     /// reported.
     /// </summary>
     [Flags]
     public enum zes_pci_link_stab_issue_flag_t : uint
        {
            ZES_PCI_LINK_STAB_ISSUE_FLAG_RETRAINING = 1,    ///< Link has needed to be retrained more than expected number of times.
            ZES_PCI_LINK_STAB_ISSUE_FLAG_FORCE_UINT32 = 0x7fffffff  ///< Value marking end of ZES_PCI_LINK_STAB_ISSUE_FLAG_* ENUMs
        }

      /// <summary>
      /// Status values are exclusive states; the separate issue fields carry the bit details.
      /// </summary>
      [Flags]
      public enum zes_pci_link_status_t : uint
        {
            ZES_PCI_LINK_STATUS_UNKNOWN = 0,                ///< The link status could not be determined
            ZES_PCI_LINK_STATUS_GOOD = 1,                   ///< The link is up and operating as expected.
            ZES_PCI_LINK_STATUS_QUALITY_ISSUES = 2,         ///< Although the link is up, quality issues have been detected.
            ZES_PCI_LINK_STATUS_STABILITY_ISSUES = 3,       ///< Although the link is up, unstable issues have been detected.
            ZES_PCI_LINK_STATUS_FORCE_UINT32 = 0x7fffffff   ///< Value marking end of ZES_PCI_LINK_STATUS_* ENUMs
        }


      /// <summary>
      /// This struct has no StructLayout attribute, so it takes default sequential layout with
      /// natural alignment and padding, unlike the Pack = 1 structs.
      /// </summary>
      public struct zes_pci_speed_t
        {
            public int gen;                         ///< [out] The link generation.

            public int width;                       ///< [out] The number of lanes.

            /// <summary>
            /// A value of 0 means bandwidth is unsupported, so do not divide by it when computing a
            /// link usage ratio.
            /// </summary>
            public long maxBandwidth;               ///< [out] The theoretical max bandwdith in bytes/sec (0=unsupported).

        }
      /// <summary>
      /// Default layout applies here too, so the padding placed before pNext and speed must match
      /// the native alignment.
      /// </summary>
      public struct zes_pci_state_t
        {
            public zes_structure_type_t stype;      ///< [in] type of this structure

            public IntPtr pNext;                    ///< [in][optional] must be null or a pointer to an extension-specific
                                                    ///< structure (i.e. contains stype and pNext).

            public zes_pci_link_status_t status;    ///< [out] The current status of the port

            public zes_pci_link_qual_issue_flag_t qualityIssues;  ///< [out] If status is; set to ::ZES_PCI_LINK_STATUS_QUALITY_ISSUES, this
                                                           ///< gives a combination of ::zes_pci_link_qual_issue_flag_t for quality
                                                           ///< issues that have been detected;

            public zes_pci_link_stab_issue_flag_t stabilityIssues; ///< [out] If status is set to ::ZES_PCI_LINK_STATUS_QUALITY_ISSUES, this gives
                                                            ///< a combination of ::zes_pci_link_stab_issue_flag_t for reliabilty issues
                                                            ///< that have been detected.

            public zes_pci_speed_t speed;           ///< [out] The current speed of the link (static configuration, not
                                                    ///< run-time performance)

        }

        /// <summary>
        /// Pack = 1 layout: the byte flags sit with no padding between them and the following uint
        /// and int fields.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct zes_power_properties_t
        {
            public zes_structure_type_t stype;      ///< [in] type of this structure

            public IntPtr pNext;                    ///< [in][optional] must be null or a pointer to an extension-specific
                                                    ///< structure (i.e. contains stype and pNext).

            public byte onSubdevice;                ///< [out] True if this resource is located on a sub-device; false means the
                                                    ///< resource is on the device of the calling Sysman handle.

            public uint subdeviceId;                ///< [out] If onSubdevice is true, this gives the ID of the sub-device.

            public byte canControl;                 ///< [out] True if the power limit can be modified using
                                                    ///< ::zesPowerSetLimits.

            public byte isEnergyThresholdSupported; ///< [out] True if this power domain supports event
                                                    ///< ::ZES_EVENT_TYPE_FLAG_ENERGY_THRESHOLD_CROSSED

            public int defaultLimit;                ///< [out] (mW) The factory default TDP power limit of the part.
                                                    ///< Needed for UI sliders that need percent TDP.
                                                    ///< -1 indicates the device can operate unconstrained, up to its maximum HW capability.

            public int minLimit;                    ///< [out] (mW) The minimum power limit in milliwatts that can be requested.
                                                    ///< -1 indicates the device can operate unconstrained down to 0 Watts.

            public int maxLimit;                    ///< [out] (mW) The maximum power limit in milliwatts that can be requested.
                                                    ///< -1 indicates the device can operate unconstrained, up to its maximum HW capability.
        }


        /// <summary>
        /// Each value tags one struct kind in its stype field; the native side reads the tag to
        /// decide how to interpret the struct.
        /// </summary>
        [Flags]
        public enum zes_structure_type_t : uint
        {
            ZES_STRUCTURE_TYPE_DEVICE_PROPERTIES = 0x1,             ///< ::zes_device_properties_t
            ZES_STRUCTURE_TYPE_PCI_PROPERTIES = 0x2,                ///< ::zes_pci_properties_t
            ZES_STRUCTURE_TYPE_PCI_BAR_PROPERTIES = 0x3,            ///< ::zes_pci_bar_properties_t
            ZES_STRUCTURE_TYPE_DIAG_PROPERTIES = 0x4,               ///< ::zes_diag_properties_t
            ZES_STRUCTURE_TYPE_ENGINE_PROPERTIES = 0x5,             ///< ::zes_engine_properties_t
            ZES_STRUCTURE_TYPE_FABRIC_PORT_PROPERTIES = 0x6,        ///< ::zes_fabric_port_properties_t
            ZES_STRUCTURE_TYPE_FAN_PROPERTIES = 0x7,                ///< ::zes_fan_properties_t
            ZES_STRUCTURE_TYPE_FIRMWARE_PROPERTIES = 0x8,           ///< ::zes_firmware_properties_t
            ZES_STRUCTURE_TYPE_FREQ_PROPERTIES = 0x9,               ///< ::zes_freq_properties_t
            ZES_STRUCTURE_TYPE_LED_PROPERTIES = 0xa,                ///< ::zes_led_properties_t
            ZES_STRUCTURE_TYPE_MEM_PROPERTIES = 0xb,                ///< ::zes_mem_properties_t
            ZES_STRUCTURE_TYPE_PERF_PROPERTIES = 0xc,               ///< ::zes_perf_properties_t
            ZES_STRUCTURE_TYPE_POWER_PROPERTIES = 0xd,              ///< ::zes_power_properties_t
            ZES_STRUCTURE_TYPE_PSU_PROPERTIES = 0xe,                ///< ::zes_psu_properties_t
            ZES_STRUCTURE_TYPE_RAS_PROPERTIES = 0xf,                ///< ::zes_ras_properties_t
            ZES_STRUCTURE_TYPE_SCHED_PROPERTIES = 0x10,             ///< ::zes_sched_properties_t
            ZES_STRUCTURE_TYPE_SCHED_TIMEOUT_PROPERTIES = 0x11,     ///< ::zes_sched_timeout_properties_t
            ZES_STRUCTURE_TYPE_SCHED_TIMESLICE_PROPERTIES = 0x12,   ///< ::zes_sched_timeslice_properties_t
            ZES_STRUCTURE_TYPE_STANDBY_PROPERTIES = 0x13,           ///< ::zes_standby_properties_t
            ZES_STRUCTURE_TYPE_TEMP_PROPERTIES = 0x14,              ///< ::zes_temperature_properties_t
            ZES_STRUCTURE_TYPE_DEVICE_STATE = 0x15,                 ///< ::zes_device_state_t
            ZES_STRUCTURE_TYPE_PROCESS_STATE = 0x16,                ///< ::zes_process_state_t
            ZES_STRUCTURE_TYPE_PCI_STATE = 0x17,                    ///< ::zes_pci_state_t
            ZES_STRUCTURE_TYPE_FABRIC_PORT_CONFIG = 0x18,           ///< ::zes_fabric_port_config_t
            ZES_STRUCTURE_TYPE_FABRIC_PORT_STATE = 0x19,            ///< ::zes_fabric_port_state_t
            ZES_STRUCTURE_TYPE_FAN_CONFIG = 0x1a,                   ///< ::zes_fan_config_t
            ZES_STRUCTURE_TYPE_FREQ_STATE = 0x1b,                   ///< ::zes_freq_state_t
            ZES_STRUCTURE_TYPE_OC_CAPABILITIES = 0x1c,              ///< ::zes_oc_capabilities_t
            ZES_STRUCTURE_TYPE_LED_STATE = 0x1d,                    ///< ::zes_led_state_t
            ZES_STRUCTURE_TYPE_MEM_STATE = 0x1e,                    ///< ::zes_mem_state_t
            ZES_STRUCTURE_TYPE_PSU_STATE = 0x1f,                    ///< ::zes_psu_state_t
            ZES_STRUCTURE_TYPE_BASE_STATE = 0x20,                   ///< ::zes_base_state_t
            ZES_STRUCTURE_TYPE_RAS_CONFIG = 0x21,                   ///< ::zes_ras_config_t
            ZES_STRUCTURE_TYPE_RAS_STATE = 0x22,                    ///< ::zes_ras_state_t
            ZES_STRUCTURE_TYPE_TEMP_CONFIG = 0x23,                  ///< ::zes_temperature_config_t
            ZES_STRUCTURE_TYPE_FORCE_UINT32 = 0x7fffffff            ///< Value marking end of ZES_STRUCTURE_TYPE_* ENUMs
        }

        /// <summary>
        /// The inline byte arrays make this struct far larger than a pointer; each 64-byte field
        /// holds text that ends at its first zero byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zes_device_properties_t
        {
            public zes_structure_type_t stype;                  ///< [in] type of this structure
            /// <summary>
            /// Must be IntPtr.Zero unless it points to a valid extension struct, because the native
            /// side follows the chain.
            /// </summary>
            public IntPtr pNext;                                ///< [in,out][optional] must be null or a pointer to an extension-specific
                                                                ///< structure (i.e. contains stype and pNext).
            public ze_device_properties_t core;              ///< [out] (Deprecated) Core device properties

            /// <summary>
            /// 0 means no sub-devices, so it is not the count of all devices.
            /// </summary>
            public uint numSubdevices;                          ///< [out] Number of sub-devices. A value of 0 indicates that this device
                                                                ///< doesn't have sub-devices.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] serialNumber;                      ///< [out] Manufacturing serial number (NULL terminated string value). Will be
                                                             ///< set to the string "unkown" if the serial number is not available for this device.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] boardNumber;                        ///< [out] Manufacturing board number (NULL terminated string value). Will be
                                                              ///< set to the string "unkown" if the board number is not available for this device.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] brandName;                              ///< [out] Brand name of the device (NULL terminated string value). Will be set
                                                            ///< to the string "unkown" if the brand name is not available for this device.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] modelName;                              ///< [out] Model name of the device (NULL terminated string value). Will be set
                                                               ///< to the string "unkown" if the model name is not available for this device.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] vendorName;                             ///< [out] Vendor name of the device (NULL terminated string value). Will be set
                                                            ///< to the string "unkown" if the vendor name is not available for this device.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] driverVersion;                        ///< [out] iAll driver components on device have the same version (NULL
                                                                ///< terminated string value). Will be set to the string "unkown" if the a
                                                                ///< driver version is not available for this device.
        }

        /// <summary>
        /// Nested by value inside zes_device_properties_t, so its size shifts every field that
        /// follows core.
        /// </summary>
        public struct ze_device_properties_t
        {
            public Ze_structure_type_t stype;                   ///< [in] type of this structure

            public IntPtr pNext;                                ///< [in,out][optional] must be null or a pointer to an extension-specific
                                                                ///< structure (i.e. contains stype and pNext).

            public ze_device_type_t deviceType;                 ///< [out] generic device type

            /// <summary>
            /// 0xffffffff marks a virtual or emulated device rather than a real PCI id.
            /// </summary>
            public uint vendorId;                               ///< [out] vendor id from PCI, 0xffffffff for virtual/emulated devices

            public uint deviceId;                               ///< [out] device id from PCI, 0xffffffff for virtual/emulated devices

            public ze_device_property_flags_t flags;            ///< [out] 0 (none) or a valid combination of ::ze_device_property_flag_t

            /// <summary>
            /// Read this only when the SUBDEVICE flag is set in flags; otherwise the value carries
            /// no meaning.
            /// </summary>
            public uint subDeviceId;                            ///< [out] sub-device id. Only valid if
                                                                ///< ::ZE_DEVICE_PROPERTY_FLAG_SUBDEVICE is set.

            public uint coreClockRate;                          ///< [out] Clock rate for device core.

            public UInt64 maxMemAllocSize;                      ///< [out] Maximum memory allocation size.

            public uint maxHardwareContexts;                    ///< [out] Maximum number of logical hardware contexts.

            public uint maxCommandQueuePriority;                ///< [out] Maximum priority for command queues. Higher value is higher
                                                                ///< priority.

            public uint numThreadsPerEU;                        ///< [out] Number of threads per EU.

            public uint physicalEUSimdWidth;                    ///< [out] The physical EU simd width.

            public uint numEUsPerSubslice;                      ///< [out] Number of EUs per sub-slice.

            public uint numSubslicesPerSlice;                   ///< [out] Number of sub-slices per slice.

            public uint numSlices;                              ///< [out] Number of slices.

            /// <summary>
            /// Nanoseconds per cycle, so a cycle delta of 1000 at a resolution of 83 gives 83000
            /// ns.
            /// </summary>
            public UInt64 timerResolution;                      ///< [out] Returns the resolution of device timer used for profiling, timer
                                                                ///< stamps on module/kernel. Units are nanoseconds per cycle.

            public uint timestampValidBits;                     ///< [out] Returns the number of valid bits in the timestamp value.

            public uint kernelTimestampValidBits;               ///< [out] Returns the number of valid bits in the kernel timestamp values

            public ze_device_uuid_t uuid;                       ///< [out] universal unique identifier. Note: Subdevices will have their own

            /// <summary>
            /// A fixed 256-byte inline name buffer; the text ends at the first zero byte.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] name;
        }
        /// <summary>
        /// These are real bit flags, so test membership with HasFlag or a bitwise AND.
        /// </summary>
        [Flags]
        public enum ze_device_property_flags_t : uint
        {
            ZE_DEVICE_PROPERTY_FLAG_INTEGRATED = (1 << 0),  ///< Device is integrated with the Host.
            ZE_DEVICE_PROPERTY_FLAG_SUBDEVICE = (1 << 1),  ///< Device handle used for query represents a sub-device.
            ZE_DEVICE_PROPERTY_FLAG_ECC = (1 << 2),  ///< Device supports error correction memory access.
            ZE_DEVICE_PROPERTY_FLAG_ONDEMANDPAGING = (1 << 3),  ///< Device supports on-demand page-faulting.
            ZE_DEVICE_PROPERTY_FLAG_FORCE_UINT32 = 0x7fffffff
        }
        [Flags]
        public enum ze_device_type_t : uint
        {
            ZE_DEVICE_TYPE_GPU = 1,                         ///< Graphics Processing Unit
            ZE_DEVICE_TYPE_CPU = 2,                         ///< Central Processing Unit
            ZE_DEVICE_TYPE_FPGA = 3,                        ///< Field Programmable Gate Array
            ZE_DEVICE_TYPE_MCA = 4,                         ///< Memory Copy Accelerator
            ZE_DEVICE_TYPE_FORCE_UINT32 = 0x7fffffff        ///< Value marking end of ZE_DEVICE_TYPE_* ENUMs
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ze_device_uuid_t
        {
            /// <summary>
            /// An opaque 16-byte identifier; compare it byte by byte and do not interpret it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] id;                               ///< [out] opaque data representing a device UUID
        }

        /// <summary>
        /// Version numbers are exclusive values, not bits.
        /// </summary>
        [Flags]
        public enum ze_api_version_t
        {
            ZE_API_VERSION_1_0 = 0,  // Level Zero 1.0 API
            ZE_API_VERSION_CURRENT = 1,  // Latest known Level Zero  API

            ZE_API_VERSION_FORCE_UINT32 = 0x7fffffff
        }
       /// <summary>
       /// Core-API structure tags; the numbering overlaps the Sysman tags, so check which enum a
       /// struct's stype uses.
       /// </summary>
       [Flags]
       public enum Ze_structure_type_t : uint
        {
            ZE_STRUCTURE_TYPE_DRIVER_PROPERTIES = 0x1,              ///< ::ze_driver_properties_t
            ZE_STRUCTURE_TYPE_DRIVER_IPC_PROPERTIES = 0x2,          ///< ::ze_driver_ipc_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_PROPERTIES = 0x3,              ///< ::ze_device_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_COMPUTE_PROPERTIES = 0x4,      ///< ::ze_device_compute_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_MODULE_PROPERTIES = 0x5,       ///< ::ze_device_module_properties_t
            ZE_STRUCTURE_TYPE_COMMAND_QUEUE_GROUP_PROPERTIES = 0x6, ///< ::ze_command_queue_group_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_MEMORY_PROPERTIES = 0x7,       ///< ::ze_device_memory_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_MEMORY_ACCESS_PROPERTIES = 0x8,    ///< ::ze_device_memory_access_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_CACHE_PROPERTIES = 0x9,        ///< ::ze_device_cache_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_IMAGE_PROPERTIES = 0xa,        ///< ::ze_device_image_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_P2P_PROPERTIES = 0xb,          ///< ::ze_device_p2p_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_EXTERNAL_MEMORY_PROPERTIES = 0xc,  ///< ::ze_device_external_memory_properties_t
            ZE_STRUCTURE_TYPE_CONTEXT_DESC = 0xd,                   ///< ::ze_context_desc_t
            ZE_STRUCTURE_TYPE_COMMAND_QUEUE_DESC = 0xe,             ///< ::ze_command_queue_desc_t
            ZE_STRUCTURE_TYPE_COMMAND_LIST_DESC = 0xf,              ///< ::ze_command_list_desc_t
            ZE_STRUCTURE_TYPE_EVENT_POOL_DESC = 0x10,               ///< ::ze_event_pool_desc_t
            ZE_STRUCTURE_TYPE_EVENT_DESC = 0x11,                    ///< ::ze_event_desc_t
            ZE_STRUCTURE_TYPE_FENCE_DESC = 0x12,                    ///< ::ze_fence_desc_t
            ZE_STRUCTURE_TYPE_IMAGE_DESC = 0x13,                    ///< ::ze_image_desc_t
            ZE_STRUCTURE_TYPE_IMAGE_PROPERTIES = 0x14,              ///< ::ze_image_properties_t
            ZE_STRUCTURE_TYPE_DEVICE_MEM_ALLOC_DESC = 0x15,         ///< ::ze_device_mem_alloc_desc_t
            ZE_STRUCTURE_TYPE_HOST_MEM_ALLOC_DESC = 0x16,           ///< ::ze_host_mem_alloc_desc_t
            ZE_STRUCTURE_TYPE_MEMORY_ALLOCATION_PROPERTIES = 0x17,  ///< ::ze_memory_allocation_properties_t
            ZE_STRUCTURE_TYPE_EXTERNAL_MEMORY_EXPORT_DESC = 0x18,   ///< ::ze_external_memory_export_desc_t
            ZE_STRUCTURE_TYPE_EXTERNAL_MEMORY_IMPORT_FD = 0x19,     ///< ::ze_external_memory_import_fd_t
            ZE_STRUCTURE_TYPE_EXTERNAL_MEMORY_EXPORT_FD = 0x1a,     ///< ::ze_external_memory_export_fd_t
            ZE_STRUCTURE_TYPE_MODULE_DESC = 0x1b,                   ///< ::ze_module_desc_t
            ZE_STRUCTURE_TYPE_MODULE_PROPERTIES = 0x1c,             ///< ::ze_module_properties_t
            ZE_STRUCTURE_TYPE_KERNEL_DESC = 0x1d,                   ///< ::ze_kernel_desc_t
            ZE_STRUCTURE_TYPE_KERNEL_PROPERTIES = 0x1e,             ///< ::ze_kernel_properties_t
            ZE_STRUCTURE_TYPE_SAMPLER_DESC = 0x1f,                  ///< ::ze_sampler_desc_t
            ZE_STRUCTURE_TYPE_PHYSICAL_MEM_DESC = 0x20,             ///< ::ze_physical_mem_desc_t
            /// <summary>
            /// Extension tags start at 0x00010001, away from the core numbering.
            /// </summary>
            ZE_STRUCTURE_TYPE_RAYTRACING_MEM_ALLOC_EXT_DESC = 0x00010001,   ///< ::ze_raytracing_mem_alloc_ext_desc_t
            ZE_STRUCTURE_TYPE_FORCE_UINT32 = 0x7fffffff             ///< Value marking end of ZE_STRUCTURE_TYPE_* ENUMs
        }

        /// <summary>
        /// Same numeric values as zes_structure_type_t with shorter names, so both encode the same
        /// tags.
        /// </summary>
        [Flags]
        public enum structure_type_t : uint
        {
            DEVICE_PROPERTIES = 0x1,
            PCI_PROPERTIES = 0x2,
            PCI_BAR_PROPERTIES = 0x3,
            DIAG_PROPERTIES = 0x4,
            ENGINE_PROPERTIES = 0x5,
            FABRIC_PORT_PROPERTIES = 0x6,
            FAN_PROPERTIES = 0x7,
            FIRMWARE_PROPERTIES = 0x8,
            FREQ_PROPERTIES = 0x9,
            LED_PROPERTIES = 0xa,
            MEM_PROPERTIES = 0xb,
            PERF_PROPERTIES = 0xc,
            POWER_PROPERTIES = 0xd,
            PSU_PROPERTIES = 0xe,
            RAS_PROPERTIES = 0xf,
            SCHED_PROPERTIES = 0x10,
            SCHED_TIMEOUT_PROPERTIES = 0x11,
            SCHED_TIMESLICE_PROPERTIES = 0x12,
            STANDBY_PROPERTIES = 0x13,
            TEMP_PROPERTIES = 0x14,
            DEVICE_STATE = 0x15,
            PROCESS_STATE = 0x16,
            PCI_STATE = 0x17,
            FABRIC_PORT_CONFIG = 0x18,
            FABRIC_PORT_STATE = 0x19,
            FAN_CONFIG = 0x1a,
            FREQ_STATE = 0x1b,
            OC_CAPABILITIES = 0x1c,
            LED_STATE = 0x1d,
            MEM_STATE = 0x1e,
            PSU_STATE = 0x1f,
            BASE_STATE = 0x20,
            RAS_CONFIG = 0x21,
            RAS_STATE = 0x22,
            TEMP_CONFIG = 0x23,
            FORCE_UINT32 = 0x7fffffff
        }

        /// <summary>
        /// Wraps the raw 32-bit throttle reason bit mask exactly as the native side returns it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct freq_throttle_reason_flags_t
        {
            public uint value;
        }

        /// <summary>
        /// Frequencies are doubles; a negative value from the native side means the value is
        /// unknown.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct freq_state_t
        {
            public structure_type_t stype;
            public IntPtr pNext;
            public double currentVoltage;
            public double request;
            public double tdp;
            public double efficient;
            public double actual;
            public freq_throttle_reason_flags_t throttleReasons;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_engine_properties_t
        {
            public zes_structure_type_t stype;
            public IntPtr pNext;
            public zes_engine_group_t type;
            public byte onSubdevice;
            public uint subDeviceId;
        }

        /// <summary>
        /// Utilization is the change in activeTime divided by the change in timeStamp between two
        /// samples, for example 500 over 1000 gives 50 percent.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_engine_stats_t
        {
            public ulong activeTime;
            public ulong timeStamp;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_freq_properties_t
        {
            public zes_structure_type_t stype;
            public IntPtr pNext;
            public zes_freq_domain_t type;
            public byte onSubdevice;
            public uint subDeviceId;
            public byte canControl;
            public byte isThrottleEventSupported;
            public double min;
            public double max;
        }

        /// <summary>
        /// min comes before max, as in zet_freq_properties_t and the native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_freq_range_t
        {
            public double min;
            public double max;
        }

        /// <summary>
        /// The throttled fraction is the change in throttleTime over the change in timeStamp across
        /// two reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_freq_throttle_time_t
        {
            public ulong throttleTime;
            public ulong timeStamp;
        }

        /// <summary>
        /// Default layout. Bandwidth use comes from counter deltas between two samples compared
        /// against maxBandwidth over the elapsed time.
        /// </summary>
        public struct zet_mem_bandwidth_t
        {
            public ulong readCounter;
            public ulong writeCounter;
            public ulong maxBandwidth;
            public ulong timeStamp;
        }

        public struct zet_mem_properties_t
        {
            public zes_structure_type_t stype;
            public IntPtr pNext;
            public zes_mem_type_t type;
            public byte onSubdevice;
            public uint subDeviceId;
            public zes_mem_loc_t location;
            public ulong physicalSize;
            public int busWidth;
            public int numChannels;
        }

        /// <summary>
        /// Used memory is size minus free, for example 8 GiB minus 6 GiB leaves 2 GiB in use.
        /// </summary>
        public struct zet_mem_state_t
        {
            public zes_structure_type_t stype;
            public IntPtr pNext;
            public zes_mem_health_t health;
            public ulong free;
            public ulong size;
        }

        public struct zet_pci_address_t
        {
            public uint domain;
            public uint bus;
            public uint device;
            public uint function;
        }

        public struct zet_pci_properties_t
        {
            public zes_structure_type_t stype;
            public IntPtr pNext;
            public zet_pci_address_t address;
            public zes_pci_speed_t maxSpeed;
            public byte haveBandwidthCounters;
            public byte havePacketCounters;
            public byte haveReplayCounters;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_power_burst_limit_t
        {
            public byte enabled;
            public int power;
        }

        /// <summary>
        /// Average power is the change in energy over the change in timeStamp; 2,000,000 µJ over
        /// 1,000,000 µs is 2 W.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_power_energy_counter_t
        {
            public ulong energy;
            public ulong timeStamp;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_power_peak_limit_t
        {
            public int powerAC;
            public int powerDC;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_power_properties_t
        {
            public zes_structure_type_t stype;
            public IntPtr pNext;
            public byte onSubDevice;
            public uint subDeviceId;
            public byte canControl;
            public byte isEnergyThresholdSupported;
            public int defaultLimit;
            public int minLimit;
            public int maxLimit;
        }

        /// <summary>
        /// The power limit is in milliwatts and the averaging interval is in milliseconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_power_sustained_limit_t
        {
            public byte enabled;
            public int power;
            public int interval;
        }

        /// <summary>
        /// Each threshold is embedded by value with Pack = 1, taking 10 bytes apiece.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_temp_config_t
        {
            public structure_type_t stype;
            public IntPtr pNext;
            public byte enableCritical;
            public temp_threshold_t threshold1;
            public temp_threshold_t threshold2;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zet_temp_properties_t
        {
            public zes_structure_type_t stype;
            public IntPtr pNext;
            public zes_temp_sensors_t type;
            public byte onSubdevice;
            public uint subdeviceId;
            public double maxTemperature;
            public byte isCriticalTempSupported;
            public byte isThreshold1Supported;
            public byte isThreshold2Supported;
        }
    }
}
