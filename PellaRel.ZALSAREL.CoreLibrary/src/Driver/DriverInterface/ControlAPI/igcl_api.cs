/*
 * Managed mirrors of the control library's C interface: a version helper, result and feature
 * enums, and sequential structs that are marshalled to and from native calls. The request structs
 * open with Size and Version. Memory the library fills is passed as an IntPtr with a separate
 * size, so the marshaller copies only the pointer, never the data behind it. Property structs come
 * in pairs: the value form holds an enable byte and a current value, and the info form holds a
 * default, a range and a step.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI
{
    /// <summary>
    /// Version helpers of the control library interface this binding is written against.
    /// </summary>
    public class igcl_api
    {
        /// <summary>
        /// CTL_MAKE_VERSION combines these two values. For example, 1 and 1 give 0x00010001, which
        /// is 65537.
        /// </summary>
        public readonly uint CTL_IMPL_MAJOR_VERSION = 1;
        public readonly uint CTL_IMPL_MINOR_VERSION = 1;

        /// <summary>
        /// Major version in the high 16 bits, minor version in the low 16 bits.
        /// </summary>
        public uint CTL_MAKE_VERSION(uint major, uint minor)
        {
            // The minor version is masked to 16 bits so that it cannot spill into the major. The
            // major is shifted in a uint, so its bits above 15 are lost. For example, major 2 and
            // minor 0x12345 give 0x00022345.
            return (major << 16) | (minor & 0x0000FFFF);
        }
    }

    /// <summary>
    /// Zero is success, and the other members are numbered implicitly from it, so
    /// CTL_RESULT_ERROR_UNKNOWN is 7. Inserting or reordering members shifts every later value.
    /// </summary>
    public enum ctl_result_t : uint
    {
        CTL_RESULT_SUCCESS = 0,
        CTL_RESULT_ERROR_NOT_INITIALIZED,
        CTL_RESULT_ERROR_INVALID_ARGUMENT,
        CTL_RESULT_ERROR_INVALID_NULL_POINTER,
        CTL_RESULT_ERROR_INVALID_SIZE,
        CTL_RESULT_ERROR_NOT_IMPLEMENTED,
        CTL_RESULT_ERROR_PLATFORM_NOT_SUPPORTED,
        CTL_RESULT_ERROR_UNKNOWN
    }

    /// <summary>
    /// The numbering is implicit: film mode detection is 0 and skin tone enhancement is 6. These
    /// values travel as FeatureType in the details and get/set structs, so the order of members
    /// matters.
    /// </summary>
    public enum ctl_video_processing_feature_t : uint
    {
        CTL_VIDEO_PROCESSING_FEATURE_FILM_MODE_DETECTION,
        CTL_VIDEO_PROCESSING_FEATURE_NOISE_REDUCTION,
        CTL_VIDEO_PROCESSING_FEATURE_SHARPNESS,
        CTL_VIDEO_PROCESSING_FEATURE_ADAPTIVE_CONTRAST_ENHANCEMENT,
        CTL_VIDEO_PROCESSING_FEATURE_STANDARD_COLOR_CORRECTION,
        CTL_VIDEO_PROCESSING_FEATURE_TOTAL_COLOR_CORRECTION,
        CTL_VIDEO_PROCESSING_FEATURE_SKIN_TONE_ENHANCEMENT
    }

    /// <summary>
    /// Identifies the calling application to the library, laid out like a GUID.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_application_id_t
    {
        /// <summary>
        /// Data1, Data2, Data3 and the eight Data4 bytes total 16 bytes, which is the same field
        /// layout as System.Guid.
        /// </summary>
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        /// <summary>
        /// Marshalled inline as 8 bytes rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
    }

    /// <summary>
    /// This struct uses default packing, unlike the Pack = 1 escape structs. The native side
    /// therefore sees three padding bytes after the one-byte Version, before AppVersion.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_init_args_t
    {
        public uint Size;
        public byte Version;
        public uint AppVersion;
        public ctl_init_flag_t flags;
        public uint SupportedVersion;
        public ctl_application_id_t ApplicationUID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_runtime_path_args_t
    {
    }

    /// <summary>
    /// pDeviceID points to a buffer of device_id_size bytes that receives the adapter LUID.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ctl_device_adapter_properties_t
    {
        public uint Size;
        public byte Version;
        /// <summary>
        /// Only the pointer value crosses into native code. The buffer it points to must stay
        /// allocated and unmoved for as long as the library writes into it.
        /// </summary>
        public IntPtr pDeviceID;
        public uint device_id_size;
        public ctl_device_type_t device_type;
        public uint supported_subfunction_flags;
        public ulong driver_version;
        public ulong firmware_major_version;
        public ulong firmware_minor_version;
        public ulong firmware_build_number;
        public uint pci_vendor_id;
        public uint pci_device_id;
        public uint rev_id;
        public uint num_eus_per_sub_slice;
        public uint num_sub_slices_per_slice;
        public uint num_slices;
        /// <summary>
        /// Marshalled inline as a fixed field of 100 ANSI characters, not as a pointer to a string.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string name;
        public ctl_adapter_properties_flag_t graphics_adapter_properties;
        public uint Frequency;
        public ushort pci_subsys_id;
        public ushort pci_subsys_vendor_id;
        public byte bus;
        public byte device;
        public byte function;
        /// <summary>
        /// These 112 inline bytes count toward the struct's marshalled size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 112)]
        public byte[] reserved;
    }

    public struct ctl_mux_output_handle_t
    {
    }

    public struct ctl_mux_properties_t
    {
    }

    /// <summary>
    /// Property values and their ranges; a one-byte 1 or 0 stands for the library's bool.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_boolean_t
    {
        public byte Enable;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_info_boolean_t
    {
        public byte DefaultState;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_enum_t
    {
        public uint EnableType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_info_enum_t
    {
        /// <summary>
        /// With default packing the struct is 16 bytes: 8 for SupportedTypes, 4 for DefaultType and
        /// 4 trailing bytes that keep 8-byte alignment.
        /// </summary>
        public ulong SupportedTypes;
        public uint DefaultType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_float_t
    {
        /// <summary>
        /// Default packing puts three padding bytes after Enable, so Value sits at offset 4 and the
        /// struct is 8 bytes.
        /// </summary>
        public byte Enable;
        public float Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_info_float_t
    {
        /// <summary>
        /// After the byte and its padding, the four floats sit at offsets 4, 8, 12 and 16, for 20
        /// bytes in all. The int and uint info structs have the same shape and size.
        /// </summary>
        public byte DefaultEnable;
        public float min_possible_value;
        public float max_possible_value;
        public float step_size;
        public float default_value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_int_t
    {
        public byte Enable;
        public int Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_info_int_t
    {
        public byte DefaultEnable;
        public int min_possible_value;
        public int max_possible_value;
        public int step_size;
        public int default_value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_uint_t
    {
        public byte Enable;
        public uint Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_property_info_uint_t
    {
        public byte DefaultEnable;
        public uint min_possible_value;
        public uint max_possible_value;
        public uint step_size;
        public uint default_value;
    }

    /// <summary>
    /// One feature's capabilities; a custom feature answers into the pCustomValue buffer of
    /// CustomValueSize bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_feature_details_t
    {
        public uint Size;
        public byte Version;
        public ctl_video_processing_feature_t FeatureType;
        public ctl_property_value_type_t ValueType;
        public ctl_property_info_t Value;
        public int CustomValueSize;
        public IntPtr pCustomValue;
    }

    /// <summary>
    /// pFeatureDetails points to NumSupportedFeatures feature details.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_feature_caps_t
    {
        public uint Size;
        public byte Version;
        public uint NumSupportedFeatures;
        /// <summary>
        /// To read the array, a caller steps from this pointer NumSupportedFeatures times by the
        /// marshalled size of ctl_video_processing_feature_details_t.
        /// </summary>
        public IntPtr pFeatureDetails;
    }

    /// <summary>
    /// bSet 1 writes Value (or the custom buffer) to the driver; bSet 0 reads it back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_feature_getset_t
    {
        public uint Size;
        public byte Version;
        public ctl_video_processing_feature_t FeatureType;
        /// <summary>
        /// This is a raw pointer, and its length is held in the signed byte ApplicationNameLength,
        /// which can express at most 127.
        /// </summary>
        public IntPtr ApplicationName;
        public sbyte ApplicationNameLength;
        public byte bSet;
        public ctl_property_value_type_t ValueType;
        public ctl_property_t Value;
        public int CustomValueSize;
        public IntPtr pCustomValue;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_noise_reduction_info_t
    {
        public ctl_property_info_uint_t noise_reduction;
        public byte noise_reduction_auto_detect_supported;
        public ctl_property_info_boolean_t noise_reduction_auto_detect;
        /// <summary>
        /// Sixteen inline uints, or 64 bytes, that count toward the struct's marshalled size. The
        /// other video processing structs with ReservedFields use the same layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] ReservedFields;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_noise_reduction_t
    {
        public ctl_property_uint_t noise_reduction;
        public ctl_property_boolean_t noise_reduction_auto_detect;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] ReservedFields;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_adaptive_contrast_enhancement_info_t
    {
        public ctl_property_info_uint_t adaptive_contrast_enhancement;
        public byte adaptive_contrast_enhancement_coexistence_supported;
        public ctl_property_info_boolean_t adaptive_contrast_enhancement_coexistence;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] ReservedFields;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_adaptive_contrast_enhancement_t
    {
        public ctl_property_uint_t adaptive_contrast_enhancement;
        public ctl_property_boolean_t adaptive_contrast_enhancement_coexistence;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] ReservedFields;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_standard_color_correction_info_t
    {
        public byte standard_color_correction_default_enable;
        public ctl_property_info_float_t brightness;
        public ctl_property_info_float_t contrast;
        public ctl_property_info_float_t hue;
        public ctl_property_info_float_t saturation;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_standard_color_correction_t
    {
        /// <summary>
        /// The enable flag is one byte followed by padding, so brightness sits at offset 4 and the
        /// four floats bring the struct to 20 bytes.
        /// </summary>
        public byte standard_color_correction_enable;
        public float brightness;
        public float contrast;
        public float hue;
        public float saturation;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_total_color_correction_info_t
    {
        /// <summary>
        /// The enable byte is padded to 4, and it is followed by six 20-byte range records, for 124
        /// bytes in all.
        /// </summary>
        public byte total_color_correction_default_enable;
        public ctl_property_info_uint_t red;
        public ctl_property_info_uint_t green;
        public ctl_property_info_uint_t blue;
        public ctl_property_info_uint_t yellow;
        public ctl_property_info_uint_t cyan;
        public ctl_property_info_uint_t magenta;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ctl_video_processing_total_color_correction_t
    {
        /// <summary>
        /// The enable byte is padded to 4, and it is followed by six uints, for 28 bytes in all.
        /// </summary>
        public byte total_color_correction_enable;
        public uint red;
        public uint green;
        public uint blue;
        public uint yellow;
        public uint cyan;
        public uint magenta;
    }
}
