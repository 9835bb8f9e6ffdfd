using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI
{
	// Control Initialization Flags 
	public enum ctl_init_flag_t : uint
	{
		/// <summary>
		/// Each flag is one bit; MAX sits at bit 31 (0x80000000), which compiles only because the
		/// underlying type is uint.
		/// </summary>
		CTL_INIT_FLAG_USE_LEVEL_ZERO = (1 << 0),
		CTL_INIT_FLAG_MAX = 0x80000000
	};

	// Types of Adapters enumeration
	public enum ctl_device_type_t : uint
	{
		CTL_DEVICE_TYPE_GRAPHICS = 1,
		CTL_DEVICE_TYPE_SYSTEM = 2,
		/// <summary>
		/// Implicitly 3, one past the last device type.
		/// </summary>
		CTL_DEVICE_TYPE_MAX
	};

	/// <summary>
	/// Each of these handles wraps one pointer-sized nint: 4 bytes in a 32-bit process, 8 in a
	/// 64-bit one.
	/// </summary>
	public struct ctl_api_handle_t
	{
		public nint data;
	};
	public struct ctl_device_adapter_handle_t
	{
		/// <summary>
		/// Unlike the other handles this holds an array reference, so it is not blittable and does
		/// not share their single-pointer layout.
		/// </summary>
		public nint[] data;
	};
	public struct ctl_freq_handle_t
	{
		public nint data;
	};
	public struct ctl_fan_handle_t
	{
		public nint data;
	};
	public struct ctl_pwr_handle_t
	{
		public nint data;
	};
	public struct ctl_engine_handle_t
	{
		public nint data;
	};
	public struct ctl_mem_handle_t
	{
		public nint data;
	};
	public delegate ctl_result_t ctl_pfnInit_t(
		 ref ctl_init_args_t ctl_Init_Args,
		 out nint ctl_Api_Handle);

	public delegate ctl_result_t ctl_pfnClose_t(
		 nint ctl_api_handle_t);

	/// <summary>
	/// Takes pDevices by value, so a zero pointer can be passed; the _t form below passes the
	/// address of the caller's nint instead.
	/// </summary>
	public delegate ctl_result_t ctl_pfnEnumerateDevices_null_t(
		nint ctl_Api_Handle,
		ref uint pCount,
		nint pDevices);

	public delegate ctl_result_t ctl_pfnEnumerateDevices_t(
		nint ctl_Api_Handle,
		ref uint pCount,
		ref nint pDevices);

	public delegate ctl_result_t ctl_pfnEnumerateDisplayOutputs_null_t(
		nint ctl_Device_Adapter_Handle, 
		ref uint pCount, 
		nint ctl_Display_Output_Handle);

	public delegate ctl_result_t ctl_pfnEnumerateDisplayOutputs_t(
		nint ctl_Device_Adapter_Handle,
		ref uint pCount,
		ref nint ctl_Display_Output_Handle);

	public delegate ctl_result_t ctl_pfnGetDeviceProperties_t(
		 nint ctl_Device_Adapter_Handle,
		 ref ctl_device_adapter_properties_t ctl_Device_Adapter_Properties);

	public delegate ctl_result_t ctl_pfnGetSupportedVideoProcessingCapabilities_t(
	    nint ctl_Device_Adapter_Handle,
	    ref ctl_video_processing_feature_caps_t ctl_Video_Processing_Feature_Caps);

	public delegate ctl_result_t ctl_pfnGetSetVideoProcessingFeature_t(
	    nint ctl_Device_Adapter_Handle,
	    ref ctl_video_processing_feature_getset_t ctl_Video_Processing_Feature_Getset);

	public delegate ctl_result_t ctl_pfnSetRuntimePath_t(
	    ref ctl_runtime_path_args_t ctl_Runtime_Path_Args);

	public enum ctl_adapter_properties_flag_t : uint
	{
		CTL_ADAPTER_PROPERTIES_FLAG_INTEGRATED = (1 << 0),
		CTL_ADAPTER_PROPERTIES_FLAG_MAX = 0x80000000
	};

	// Defines the value type of ctl_property_value_t
	public enum ctl_property_value_type_t : uint
	{
		CTL_PROPERTY_VALUE_TYPE_BOOL = 0,
		CTL_PROPERTY_VALUE_TYPE_FLOAT = 1,
		CTL_PROPERTY_VALUE_TYPE_INT32 = 2,
		CTL_PROPERTY_VALUE_TYPE_UINT32 = 3,
		CTL_PROPERTY_VALUE_TYPE_ENUM = 4,
		CTL_PROPERTY_VALUE_TYPE_CUSTOM = 5,
		/// <summary>
		/// Implicitly 6; CUSTOM (5) is the last real value type.
		/// </summary>
		CTL_PROPERTY_VALUE_TYPE_MAX
	};

	// @brief Union of containers for different data type values
	[StructLayout(LayoutKind.Explicit)]
	public struct ctl_data_value_t
	{
		[FieldOffset(0)]
		public sbyte data8;                ///< [out] 8-bit int
		[FieldOffset(0)]
		public byte datau8;               ///< [out] 8-bit unsigned int
		[FieldOffset(0)]
		public Int16 data16;               ///< [out] 16-bit int
		[FieldOffset(0)]
		public UInt16 datau16;              ///< [out] 16-bit unsigned int
		[FieldOffset(0)]
		public Int32 data32;               ///< [out] 32-bit int
		[FieldOffset(0)]
		public UInt32 datau32;              ///< [out] 32-bit unsigned int
		[FieldOffset(0)]
		public Int64 data64;               ///< [out] 64-bit int
		[FieldOffset(0)]
		public UInt64 datau64;              ///< [out] 64-bit unsigned int
		[FieldOffset(0)]
		public float datafloat;          ///< [out] single-precision float
		[FieldOffset(0)]
		public double datadouble;        ///< [out] double-precision float			
	};

	// @brief Union of containers for different property info types
	// Should be referenced with ctl_property_value_type_t containing type of current value
	[StructLayout(LayoutKind.Explicit)]
	public struct ctl_property_info_t
	{
		[FieldOffset(0)]
		public ctl_property_info_boolean_t BoolType;
		[FieldOffset(0)]
		public ctl_property_info_float_t FloatType;
		[FieldOffset(0)]
		public ctl_property_info_int_t IntType;
		[FieldOffset(0)]
		public ctl_property_info_enum_t EnumType;
		[FieldOffset(0)]
		public ctl_property_info_uint_t UIntType;          
	};

	// @brief Union of containers for different property types
	// Should be referenced with ctl_property_value_type_t containing type of current value
	[StructLayout(LayoutKind.Explicit)]
	public struct ctl_property_t
	{
		[FieldOffset(0)]
		public ctl_property_boolean_t BoolType;
		[FieldOffset(0)]
		public ctl_property_float_t FloatType;
		[FieldOffset(0)]
		public ctl_property_int_t IntType;
		[FieldOffset(0)]
		public ctl_property_enum_t EnumType;
		[FieldOffset(0)]
		public ctl_property_uint_t UIntType;
	};
}
