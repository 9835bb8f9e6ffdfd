using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Argument layouts of the display escapes. Each struct is sent after the escape header and
    /// the driver writes its answer into the same bytes, so field order and Pack = 1 are the
    /// layout the driver reads.
    /// </summary>
    public static class DisplayDataYangra
    {
        #region Collage

        public enum DD_CUI_ESC_COLLAGE_OPERATION : uint
        {
            DD_CUI_ESC_COLLAGE_OPERATION_GET,
            DD_CUI_ESC_COLLAGE_OPERATION_ENABLE,
            DD_CUI_ESC_COLLAGE_OPERATION_DISABLE,
            DD_CUI_ESC_COLLAGE_OPERATION_VALIDATE,
        }

        /// <summary>
        /// GET fills support and the active topology; VALIDATE sets CollageConfigPossible for the
        /// topology sent.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_GET_SET_COLLAGE_MODE_ARGS
        {
            public DD_CUI_ESC_COLLAGE_OPERATION Operation;
            public byte CollageSupported;
            public byte CollageConfigPossible;
            public DD_CUI_ESC_COLLAGE_TOPOLOGY CollageTopology;
        }

        /// <summary>
        /// A grid of H × V tiles with four tile slots.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_COLLAGE_TOPOLOGY
        {
            public byte TotalNumberOfHTiles;
            public byte TotalNumberOfVTiles;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public DD_CUI_ESC_COLLAGE_TILE_INFO[] CollageChildInfo;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_COLLAGE_TILE_INFO
        {
            public uint ChildId;
            public byte HTileLocation;
            public byte VTileLocation;
            public DD_CUI_ESC_COLLAGE_BEZEL_INFO TileBezelInformation;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_COLLAGE_BEZEL_INFO
        {
            public byte TopBezelsize;
            public byte BottomBezelsize;
            public byte LeftBezelsize;
            public byte RightBezelsize;
        }

        #endregion

        #region Display details

        /// <summary>
        /// Connector bits, the same values as the legacy CUI_ESC_CONNECTOR_TYPE.
        /// </summary>
        [Flags]
        public enum DD_CUI_ESC_CONNECTOR_TYPE : uint
        {
            DD_CUI_ESC_CONNECTOR_DVI = 0x00000004,
            DD_CUI_ESC_CONNECTOR_HDMI = 0x00000008,
            DD_CUI_ESC_CONNECTOR_DP = 0x00000100,
            DD_CUI_ESC_CONNECTOR_EDP = 0x00000200,
            DD_CUI_ESC_CONNECTOR_MIPI = 0x00000400,
        }

        public enum DD_CUI_ESC_HDCP_VERSION : uint
        {
            DD_CUI_ESC_INVALIDHDCPVERSION = 0,
            DD_CUI_ESC_HDCP1_4,
            DD_CUI_ESC_HDCP2_2,
        }

        /// <summary>
        /// The caller sets TargetId; the driver fills the feature, connector and diagnostic parts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS
        {
            public int TargetId;
            public DD_CUI_ESC_DISPLAY_FEATURE_SUPPORT DispFtrSupport;
            public DD_CUI_ESC_CONNECTOR_INFO ConnectorInfo;
            public DD_CUI_ESC_DIAGNOSTIC_INFO DiagnosticInfo;
        }

        /// <summary>
        /// YCbCrCSCSupport is a bit set: bit 0 YCbCr output, bit 1 the hue/saturation CSC.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_DISPLAY_FEATURE_SUPPORT
        {
            public byte YCbCrCSCSupport;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_CONNECTOR_INFO
        {
            public DD_CUI_ESC_CONNECTOR_TYPE SupportedConnectors;
            public DD_CUI_ESC_CONNECTOR_TYPE ActiveConnectors;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_DIAGNOSTIC_INFO
        {
            public DD_CUI_ESC_HDCP_VERSION_INFO HdcpVersionInfo;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_HDCP_VERSION_INFO
        {
            public DD_CUI_ESC_HDCP_VERSION MonitorHdcpVersion;
        }

        /// <summary>
        /// DetectDeviceFlags 1 asks for a fresh detection; DispList.Displays is the count found.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_DETECT_DEVICE_ARGS
        {
            public uint DetectDeviceFlags;
            public DD_CUI_ESC_DISPLAY_LIST DispList;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_DISPLAY_LIST
        {
            public uint Displays;
        }

        /// <summary>
        /// One 128-byte EDID block of a display.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_GET_EDID_ARGS
        {
            public int DisplayUID;
            public uint EdidBlockNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] EdidData;
        }

        #endregion

        #region Mode table

        /// <summary>
        /// The fixed part of the mode table query: the pinned targets the caller sends, and the
        /// counts of target timings and source modes the driver appends after this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_QUERY_MODE_TABLE_ARGS
        {
            public byte NumPinnedTgt;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public DD_CUI_ESC_PINNED_MODE_INFO[] ModeInfo;
            public ushort NumTgtModes;
            public ushort NumSrcModes;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_PINNED_MODE_INFO
        {
            public uint TgtID;
            public DD_CUI_ESC_TIMING_INFO TgtMode;
            public DD_CUI_ESC_SOURCE_MODE_INFO SrcMode;
        }

        /// <summary>
        /// A target timing: pixel clock in Hz, totals and active sizes in pixels and lines, the
        /// line rate in Hz and the rounded refresh rate.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_TIMING_INFO
        {
            public uint DotClock;
            public uint HTotal;
            public uint HActive;
            public uint VTotal;
            public uint VActive;
            public uint HRefresh;
            public uint VRoundedRR;
            public byte IsInterlaced;
            public DD_CUI_ESC_MODE_ID ModeId;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_MODE_ID
        {
            public uint Value;
        }

        /// <summary>
        /// A source mode and the indexes of the target timings it maps to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_SOURCE_MODE_INFO
        {
            public uint VisibleScreenX;
            public uint VisibleScreenY;
            public uint PixelFormatMask;
            public uint NumMappedTgtModes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public ushort[] MappedTgtModeIndex;
        }

        #endregion

        #region Custom modes and scaling

        public enum DD_CUI_ESC_CUSTOM_MODE_OPERATION : uint
        {
            DD_CUI_ESC_CUSTOM_MODE_GET_MODES,
            DD_CUI_ESC_CUSTOM_MODE_ADD_MODES,
            DD_CUI_ESC_CUSTOM_MODE_REMOVE_MODES,
        }

        /// <summary>
        /// The values of the legacy CUI_ESC_CUSTOMMODE_ERRORCODES.
        /// </summary>
        public enum DD_CUI_ESC_CUSTOMMODE_ERRORCODES : uint
        {
            DD_CUI_ESC_CUSTOMMODE_NO_ERROR = 0,
            DD_CUI_ESC_CUSTOMMODE_INVALID_PARAMETER = 1,
            DD_CUI_ESC_CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS = 2,
            DD_CUI_ESC_CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS = 4,
            DD_CUI_ESC_CUSTOMMODE_INSUFFICIENT_MEMORY = 5,
            DD_CUI_ESC_CUSTOMMODE_GENERIC_ERROR_CODE = 8,
        }

        /// <summary>
        /// Sent as a raw buffer followed by NumOfModes DD_CUI_ESC_CUSTOM_SRC_MODE records.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS
        {
            public DD_CUI_ESC_CUSTOM_MODE_OPERATION CustomModeOp;
            public int TargetId;
            public uint NumOfModes;
            public DD_CUI_ESC_CUSTOMMODE_ERRORCODES ErrCode;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_CUSTOM_SRC_MODE
        {
            public uint SourceX;
            public uint SourceY;
        }

        /// <summary>
        /// Get 1 reads the display's custom scaling, Get 0 writes it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_GET_SET_CUSTOM_SCALING_ARGS
        {
            public int TargetId;
            public byte Get;
            public byte Supported;
            public byte Enable;
            public byte CustomScalingX;
            public byte CustomScalingY;
        }

        #endregion

        #region Rotation

        public enum DD_CUI_ESC_PIPE_ORIENTATION : uint
        {
            DD_CUI_ESC_PIPE_ORIENTATION_0,
            DD_CUI_ESC_PIPE_ORIENTATION_90,
            DD_CUI_ESC_PIPE_ORIENTATION_180,
            DD_CUI_ESC_PIPE_ORIENTATION_270,
        }

        /// <summary>
        /// Rotation of each active target, for up to four targets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_ROTATION_INFO_FOR_KVM_ARGS
        {
            public uint NumDisplays;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] TargetID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public DD_CUI_ESC_PIPE_ORIENTATION[] Rotation;
        }

        #endregion

        #region AVI infoframe

        public enum DD_CUI_ESC_HDMI_COMMAND : uint
        {
            DD_CUI_ESC_HDMI_COMMAND_GET,
            DD_CUI_ESC_HDMI_COMMAND_SET,
        }

        public enum DD_CUI_ESC_HDMI_INFO_TYPE : uint
        {
            DD_CUI_ESC_AVI_TYPE = 0x82,
        }

        /// <summary>
        /// Which infoframe parts are valid; the bits of the legacy CUI_ESC_INFOFRAME_FLAG.
        /// </summary>
        [Flags]
        public enum DD_CUI_ESC_INFOFRAME_FLAG : uint
        {
            DD_CUI_ESC_AVI_FLAG_PAR_INFO = 0x001000,
            DD_CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE = 0x040000,
            DD_CUI_ESC_AVI_FLAG_ITCONTENT = 0x800000,
        }

        public enum DD_CUI_ESC_AVI_IT_CONTENT : uint
        {
            DD_CUI_ESC_AVI_ITC_NODATA = 0x0,
            DD_CUI_ESC_AVI_ITC_PHOTO = 0x1,
            DD_CUI_ESC_AVI_ITC_CINEMA = 0x2,
            DD_CUI_ESC_AVI_ITC_GAME = 0x3,
        }

        /// <summary>
        /// Each flag is 1 when the sink supports that IT content type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_AVI_IT_CONTENT_CAPS
        {
            public byte GraphicsContent;
            public byte PhotoContent;
            public byte CinemaContent;
            public byte GameContent;
        }

        /// <summary>
        /// The AVI infoframe fields the driver lets the caller read and change. AspectRatio holds
        /// the active ratio in its low 16 bits and the supported ratios in bits 16 and 17.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_AVI_INFOFRAME_CUSTOM
        {
            public Guid Guid;
            public DD_CUI_ESC_HDMI_COMMAND Command;
            public DD_CUI_ESC_INFOFRAME_FLAG Flags;
            public DD_CUI_ESC_HDMI_INFO_TYPE TypeCode;
            public uint Length;
            public byte ITContent;
            public uint AspectRatio;
            public uint QuantRange;
            public DD_CUI_ESC_AVI_IT_CONTENT ITContentType;
            public DD_CUI_ESC_AVI_IT_CONTENT_CAPS ITContentCaps;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_GET_SET_CUSTOM_AVI_INFO_FRAME_ARGS
        {
            public DD_CUI_ESC_COLOR_OPERATION Operation;
            public uint TargetID;
            public DD_CUI_ESC_AVI_INFOFRAME_CUSTOM AVIInfoFrame;
        }

        #endregion

        #region Sharpness

        public enum DD_ZALSAREL_ESC_SHARPNESS_INTERFACE_VERSION : uint
        {
            ESC_SHARPNESS_INTERFACE_VERSION_1 = 1,
        }

        public enum DD_ZALSAREL_ESC_SHARPNESS_OPCODE : uint
        {
            DD_ZALSAREL_ESC_GET_SHARPNESS,
            DD_ZALSAREL_ESC_SET_SHARPNESS,
        }

        /// <summary>
        /// Sharpness of one display: Enable and Supported are 1 when true.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_ZALSAREL_ESC_GET_SET_SHARPNESS_ARGS
        {
            public DD_ZALSAREL_ESC_SHARPNESS_INTERFACE_VERSION EscVersion;
            public DD_ZALSAREL_ESC_SHARPNESS_OPCODE Opcode;
            public int TargetId;
            public byte Supported;
            public byte Enable;
            public byte SharpnessIntensity;
        }

        #endregion
    }
}
