/*
 * Managed layouts and flag sets for the Windows display configuration API. They cover flags for
 * querying and applying paths, rational refresh rates and path source data with packed indices.
 * They also cover the device-info packets passed to DisplayConfigGetDeviceInfo and the
 * DISPLAY_DEVICE and DEVMODE records of the older enumeration calls. The only behavior lies in the
 * rate helpers on DCRational and the bit-field accessors on DCPathSourceInfo.
 */
using System;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// QueryDisplayConfig and GetDisplayConfigBufferSizes flags (QDC_*).
    /// </summary>
    [Flags]
    public enum QueryDisplayFlags : uint
    {
        /// <summary>
        /// QueryDisplayConfig needs exactly one of AllPaths, OnlyActivePaths or DatabaseCurrent;
        /// the virtual-aware bits may be added to it.
        /// </summary>
        AllPaths = 0x00000001,
        OnlyActivePaths = 0x00000002,
        DatabaseCurrent = 0x00000004,
        VirtualModeAware = 0x00000010,
        VirtualRefreshRateAware = 0x00000040
    }

    /// <summary>
    /// SetDisplayConfig flags (SDC_*).
    /// </summary>
    [Flags]
    public enum SdcFlags : uint
    {
        /// <summary>
        /// For SetDisplayConfig, UseSuppliedDisplayConfig takes the caller's path and mode arrays,
        /// Apply makes the change take effect and SaveToDatabase also stores it.
        /// </summary>
        UseSuppliedDisplayConfig = 0x00000020,
        Apply = 0x00000080,
        NoOptimization = 0x00000100,
        SaveToDatabase = 0x00000200,
        AllowChanges = 0x00000400,
        ForceModeEnumeration = 0x00001000,
        VirtualModeAware = 0x00008000,
        VirtualRefreshRateAware = 0x00020000
    }

    /// <summary>
    /// Video signal standard of a target mode (D3DKMDT_VIDEO_SIGNAL_STANDARD).
    /// </summary>
    public enum D3DmdtVideoSignalStandard : uint
    {
        Other = 255
    }

    /// <summary>
    /// A rate as numerator over denominator, such as a refresh rate of 60000/1001.
    /// </summary>
    public struct DCRational
    {
        public uint numerator;
        public uint denominator;

        /// <summary>
        /// Whole hertz, truncated; a zero denominator throws DivideByZeroException.
        /// </summary>
        public uint GetHz()
        {
            // Integer division truncates, so 60000/1001 gives 59, not 60.
            return numerator / denominator;
        }

        public void SetHz(uint hz)
        {
            numerator = hz;
            // A denominator of 1 makes GetHz return hz unchanged.
            denominator = 1;
        }
    }

    public struct POINTL
    {
        public int x;
        public int y;
    }

    public struct RECTL
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Source half of a display path. modeInfoIdx packs the clone group in its low 16 bits and the
    /// source mode index in its high 16 bits.
    /// </summary>
    public struct DCPathSourceInfo
    {
        public LUID adapterId;
        public uint id;
        public uint modeInfoIdx;
        public DCSourceStatus statusFlags;

        public ushort cloneGroupId
        {
            // With modeInfoIdx 0x00030002, cloneGroupId reads 2 and sourceModeIdx reads 3.
            get { return (ushort)(modeInfoIdx & 0x0000FFFF); }
            // The mask keeps the high half, so setting the clone group leaves the source mode
            // index intact.
            set { modeInfoIdx = (modeInfoIdx & 0xFFFF0000) | value; }
        }

        public ushort sourceModeIdx
        {
            get { return (ushort)(modeInfoIdx >> 16); }
            // The new value is shifted into the high half while the mask keeps the low half, so
            // setting 5 on 0x00030002 gives 0x00050002.
            set { modeInfoIdx = (modeInfoIdx & 0x0000FFFF) | ((uint)value << 16); }
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DCTargetDeviceName
    {
        public DCDeviceInfoHeader header;
        public DCTargetDeviceNameFlags flags;
        public DCVideoOutputTechnology outputTechnology;
        public ushort edidManufactureId;
        public ushort edidProductCodeId;
        public uint connectorInstance;
        /// <summary>
        /// ByValTStr reserves SizeConst UTF-16 characters inline, terminator included, so at most
        /// 63 characters of the name survive marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string monitorFriendlyDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string monitorDevicePath;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DCSourceDeviceName
    {
        public DCDeviceInfoHeader header;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string viewGdiDeviceName;
    }

    /// <summary>
    /// Without an attribute a C# struct still gets sequential layout, so this matches the native
    /// packet the same way the attributed ones do.
    /// </summary>
    public struct DCTargetBaseType
    {
        public DCDeviceInfoHeader header;
        public DCVideoOutputTechnology OutputTechnology;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DCAdapterName
    {
        public DCDeviceInfoHeader header;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string AdapterDevicePath;
    }

    /// <summary>
    /// Bit 0 of DisableMonitorVirtualResolution turns the monitor's virtual resolution off.
    /// </summary>
    public struct DCSupportVirtualResolution
    {
        public DCDeviceInfoHeader header;
        public uint DisableMonitorVirtualResolution;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DISPLAY_DEVICE
    {
        /// <summary>
        /// EnumDisplayDevices requires cb to hold the structure size before the call.
        /// </summary>
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        public DisplayStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }

    /// <summary>
    /// The display form of the Win32 DEVMODEW.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public ushort dmSpecVersion;
        public ushort dmDriverVersion;
        /// <summary>
        /// Must hold the structure size before EnumDisplaySettings. dmDriverExtra counts driver
        /// bytes after the structure and stays zero with this fixed layout.
        /// </summary>
        public ushort dmSize;
        public ushort dmDriverExtra;
        public DMFlags dmFields;
        /// <summary>
        /// dmPosition, the orientation and the fixed output fill the union that printer DEVMODEs
        /// use for paper fields, so the later field offsets match the native structure.
        /// </summary>
        public POINTL dmPosition;
        public DMOrientation dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public ushort dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public DMFlags dmDisplayFlags;
        /// <summary>
        /// The refresh rate is in hertz; 0 or 1 means the hardware default.
        /// </summary>
        public int dmDisplayFrequency;
        public uint dmICMMethod;
        public uint dmICMIntent;
        public uint dmMediaType;
        public uint dmDitherType;
        public uint dmReserved1;
        public uint dmReserved2;
        public uint dmPanningWidth;
        public uint dmPanningHeight;
    }
}
