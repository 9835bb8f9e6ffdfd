/*
 * Declares managed mirrors of native display data: adapter kinds, display-state and mode-change
 * flag bits, escape flags and types, and the display-configuration path, mode and signal records.
 * Most types are plain structs with default sequential layout, so field order must follow the
 * native order. DCModeInfo overlays three mode payloads at one offset, and the type field in front
 * of them tells which one applies. Flag enums are meant to be combined with bitwise OR.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// MAX is 3, the count of the kinds before it, so it can bound a loop or size a table over
    /// those kinds.
    /// </summary>
    public enum AdapterType
    {
        Integrated = 0,  // Intel Integrated Processor Graphics
        IntelDiscrete,  // Intel Discrete Processor Graphics
        ThirdParty,
        MAX
    };
    /// <summary>
    /// Each member is one bit, so states combine; for example, DeviceActive | PrimaryDevice is 0x5.
    /// </summary>
    [Flags]
    public enum DisplayStateFlags : uint
    {
        DeviceActive = 0x00000001,
        MultiDriver = 0x00000002,
        PrimaryDevice = 0x00000004,
        MirroringDriver = 0x00000008,
        VGACompatible = 0x00000010,
        Removable = 0x00000020,
        ModesPruned = 0x08000000,
        RemoteDesktop = 0x01000000,
        Remote = 0x04000000,
        Disconnect = 0x02000000
    }

    /// <summary>
    /// CDS_NONE (0) means no option bits. For example, CDS_UPDATEREGISTRY | CDS_NORESET gives
    /// 0x10000001.
    /// </summary>
    [Flags]
    public enum CDSFlags : uint
    {
        CDS_NONE = 0x00000000,
        CDS_UPDATEREGISTRY = 0x00000001,
        CDS_TEST = 0x00000002,
        CDS_FULLSCREEN = 0x00000004,
        CDS_GLOBAL = 0x00000008,
        CDS_SET_PRIMARY = 0x00000010,
        CDS_VIDEOPARAMETERS = 0x00000020,
        CDS_ENABLE_UNSAFE_MODES = 0x00000100,
        CDS_RESET = 0x40000000,
        CDS_RESET_EX = 0x20000000,
        CDS_NORESET = 0x10000000,
        CDS_DISABLE_UNSAFE_MODES = 0x00000200
    }

    #region kick esc enums
    /// <summary>
    /// Every member is a distinct single bit, from 0x01 to 0x80.
    /// </summary>
    [Flags]
    public enum D3DDDI_ESCAPEFLAGS : uint
    {
        HardwareAccess = 0x00000001,

        DeviceStatusQuery = 0x00000002,

        ChangeFrameLatency = 0x00000004,

        NoAdapterSynchronization = 0x00000008,

        Reserved = 0x00000010,

        VirtualMachineData = 0x00000020,

        DriverKnownEscape = 0x00000040,

        DriverCommonEscape = 0x00000080
    }
    /// <summary>
    /// DRIVERPRIVATE is 0, so a zero-initialized field reads as that type.
    /// </summary>
    public enum D3DKMT_ESCAPETYPE : uint
    {
        D3DKMT_ESCAPE_DRIVERPRIVATE = 0,
        D3DKMT_ESCAPE_VIDMM,
        D3DKMT_ESCAPE_TDRDBGCTRL,
        D3DKMT_ESCAPE_VIDSCH,
        D3DKMT_ESCAPE_DEVICE,
        D3DKMT_ESCAPE_DMM
    };
    #endregion

    #region Display Configure API

    #region Base structures

    [Flags]
    public enum DCFlags : uint
    {
        PathActive = 0x00000001
    }

    /// <summary>
    /// These values are codes, not independent bits: DesktopImage (3) has the same bits as Source |
    /// Target (1 | 2), so HasFlag(Source) is also true for DesktopImage. ForceUint32 sets all 32
    /// bits.
    /// </summary>
    [Flags]
    public enum DCModeInfoType : uint
    {
        Source = 1,
        Target = 2,
        DesktopImage = 3,
        ForceUint32 = 0xFFFFFFFF
    }

    public struct DC2DRegion
    {
        public uint cx;
        public uint cy;
    }

    /// <summary>
    /// This enum is int-backed, unlike the uint-backed enums around it.
    /// </summary>
    [Flags]
    public enum DCSourceStatus : int
    {
        InUse = unchecked((int)0x00000001)
    }

    [Flags]
    public enum DCTargetStatus : uint
    {
        InUse = 0x00000001,
        FORCIBLE = 0x00000002,
        ForcedAvailabilityBoot = 0x00000004,
        ForcedAvailabilityPath = 0x00000008,
        ForcedAvailabilitySystem = 0x00000010
    }

    /// <summary>
    /// DCPathValidFlags is 0x1 | 0x4 | 0x8 = 0xD, so flags &amp; DCPathValidFlags keeps only the
    /// three named bits above it.
    /// </summary>
    [Flags]
    public enum DCPathInfoFlags : uint
    {
        DCPathActive = 0x00000001,
        DCPathPreferredUpscaled = 0x00000004,
        DCPathSupportVirtualMode = 0x00000008,
        DCPathValidFlags = 0x0000000D
    }

    /// <summary>
    /// These are sequential codes 1–5, not bits: 24Bpp (3) has the same bits as 8Bpp | 16Bpp.
    /// </summary>
    [Flags]
    public enum DCPixelFormat : uint
    {
        Pixelformat8Bpp = 0x00000001,
        Pixelformat16Bpp = 0x00000002,
        Pixelformat24Bpp = 0x00000003,
        Pixelformat32Bpp = 0x00000004,
        PixelformatNongdi = 0x00000005,
        PixelformatForceUint32 = 0xFFFFFFFF
    }
    #endregion

    #region Vidpns Models from DPLK
    /// <summary>
    /// None is 0, four members are single bits, and ForceUint32 is -1, which has all 32 bits set in
    /// the int backing type.
    /// </summary>
    [Flags]
    public enum DCTopologyId : int
    {
        None = 0,
        Internal = 0x00000001,
        Clone = 0x00000002,
        Extend = 0x00000004,
        External = 0x00000008,
        ForceUint32 = -1
    }

    [Flags]
    public enum DCScanLineOrdering : uint
    {
        Unspecified = 0x00000000,
        Progressive = 0x00000001,
        Interlaced = 0x00000002,
        /// <summary>
        /// This shares value 2 with Interlaced, so the two names are aliases, and ToString on 2 may
        /// give either name. LowerFieldFirst (3) has the same bits as Progressive | Interlaced.
        /// </summary>
        InterlacedUpperfieldfirst = 0x00000002,
        InterlacedLowerfieldfirst = 0x00000003,
        ForceUint32 = 0xFFFFFFFF
    }
    #endregion

    #region Structs
    public struct DCTargetPreferredMode
    {
        public DCDeviceInfoHeader header;
        public int Width;
        public int Height;
        public DCTargetMode TargetMode;
    }

    public struct DCTargetDeviceNameFlags
    {
        public uint value;
    }

    public struct DCDesktopImageInfo
    {
        public POINTL PathSourceSize;
        public RECTL DesktopImageRegion;
        public RECTL DesktopImageClip;
    }

    /// <summary>
    /// Numbering starts at 1, so 0 is not a named request type; the eight members run 1–8.
    /// </summary>
    public enum DCDeviceInfoType : uint
    {
        GetSourceName = 1,
        GetTargetName,
        GetTargetPreferredMode,
        GetAdapterName,
        SetTargetPersistence,
        GetTargetBaseType,
        GetVirtualResoultionSupport,
        SetVirtualResolutionSupport
    }

    /// <summary>
    /// type selects the request, and size gives the byte length of the whole record this header
    /// starts. adapterId with id names the source or target the request concerns.
    /// </summary>
    public struct DCDeviceInfoHeader
    {
        public DCDeviceInfoType type;
        public uint size;
        public LUID adapterId;
        public uint id;
    }
    #endregion

    /// <summary>
    /// infoType uses bytes 0–3, id bytes 4–7 and adapterId starts at 8. The three payloads all
    /// start at byte 16 and overlap, so writing one changes the bytes the others read. Source,
    /// Target and DesktopImage line up by name with sourceMode, targetMode and desktopImageInfo.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct DCModeInfo
    {
        [FieldOffset(0)]
        public DCModeInfoType infoType;
        [FieldOffset(4)]
        public uint id;
        [FieldOffset(8)]
        public LUID adapterId;
        [FieldOffset(16)]
        public DCTargetMode targetMode;
        [FieldOffset(16)]
        public DCSourceMode sourceMode;
        [FieldOffset(16)]
        public DCDesktopImageInfo desktopImageInfo;
    };

    public struct DCPathInfo
    {
        public DCPathSourceInfo sourceInfo;
        public DCPathTargetInfo targetInfo;
        /// <summary>
        /// flags holds DCPathInfoFlags bits, such as DCPathActive (0x1).
        /// </summary>
        public DCPathInfoFlags flags;
    }

    /// <summary>
    /// Plain sequential values, not flags.
    /// </summary>
    public enum DisplayFixedOutput
    {
        Default = 0,
        Stretch = 1,
        Center = 2
    }
    public struct DCSourceMode
    {
        public int width;
        public int height;
        public DCPixelFormat pixelFormat;
        public POINTL position;
    }

    public struct DCVideoSignalInfo
    {
        /// <summary>
        /// The pixel rate is 64-bit, while the sync frequencies are rationals and not integers.
        /// </summary>
        public long pixelRate;
        public DCRational hSyncFreq;
        public DCRational vSyncFreq;
        /// <summary>
        /// activeSize is the visible area in cx by cy, and totalSize sits next to it in the same
        /// form.
        /// </summary>
        public DC2DRegion activeSize;
        public DC2DRegion totalSize;
        /// <summary>
        /// Ideally should have been a union of standard timing fields
        /// </summary>
        public D3DmdtVideoSignalStandard videoStandard;
        public DCScanLineOrdering ScanLineOrdering;
    }
    public struct DCTargetMode
    {
        public DCVideoSignalInfo targetVideoSignalInfo;
    }

    /// <summary>
    /// Explicitly sequential: a 16-byte Guid followed by a 4-byte property ID.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DEVPROPKEY
    {
        public Guid fmtid;                        // format ID
        public uint pid;                         // property ID

    }

    /// <summary>
    /// Bits combine to name several fields at once; for example, DM_PELSWIDTH | DM_PELSHEIGHT gives
    /// 0x00180000.
    /// </summary>
    [Flags]
    public enum DMFlags : uint
    {
        DM_GRAYSCALE = 0x00000001,
        DM_INTERLACED = 0x00000002,
        DM_TEXTMODE = 0x00000004,
        DM_POSITION = 0x00000020,
        DM_DISPLAYORIENTATION = 0x00000080,
        DM_BITSPERPEL = 0x00040000,
        DM_PELSWIDTH = 0x00080000,
        DM_PELSHEIGHT = 0x00100000,
        DM_DISPLAYFLAGS = 0x00200000,
        DM_DISPLAYFREQUENCY = 0x00400000,
        DM_DISPLAYFIXEDOUTPUT = 0x20000000
    }
    #endregion   //Display Configure API
}
