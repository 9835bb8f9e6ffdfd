/*
 * Defines byte-exact managed mirrors of driver escape structures for HDMI parameters, AVI
 * InfoFrames and connector information, along with the codes, flags, masks and GUIDs they carry.
 * Every struct uses sequential layout with Pack = 1, so Marshal.SizeOf is the plain sum of its
 * field sizes. CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS is the shared carrier: a display ID followed by
 * a fixed 278-byte payload. One of three request structs is serialised into the payload with Set
 * and read back with the matching accessor, both through DriverInterface byte conversion.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    public static class HDMIDataLegacy
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS
        {
            public uint ulDisplayUID;
            /// <summary>
            /// The 278 bytes hold the largest struct here, which is 98 bytes, so each fits; the
            /// unused tail stays zero after construction.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 278)]
            public byte[] displayParamData;

            /// <summary>
            /// Build through this constructor, because default(...) leaves displayParamData null
            /// and every Set or accessor would then throw in Array.Copy.
            /// </summary>
            public CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS(uint displayID)
            {
                ulDisplayUID = displayID;
                displayParamData = new byte[278];
            }

            public void Set(CUI_ESC_AVI_INFOFRAME_CUSTOM data)
            {
                // Only the first iSize bytes are overwritten (98 for this type), and any later
                // bytes keep whatever they held before.
                uint iSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_AVI_INFOFRAME_CUSTOM));

                Array.Copy(DriverInterface<CUI_ESC_AVI_INFOFRAME_CUSTOM>.GetByteArray(data), displayParamData, iSize);
            }
            public void Set(CUI_ESC_HDMI_PARAMETERS data)
            {
                // 43 bytes: Guid 16, command 4, two single bytes, 17-byte AVI buffer, misc value
                // 4.
                uint iSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_HDMI_PARAMETERS));
                Array.Copy(DriverInterface<CUI_ESC_HDMI_PARAMETERS>.GetByteArray(data), displayParamData, iSize);
            }

            public void Set(CUI_ESC_GET_CONNECTOR_INFO data)
            {
                uint iSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_GET_CONNECTOR_INFO));
                Array.Copy(DriverInterface<CUI_ESC_GET_CONNECTOR_INFO>.GetByteArray(data), displayParamData, iSize);
            }

            /// <summary>
            /// No type tag is checked: the leading bytes are read as this struct whatever was last
            /// stored. Calling this after Set with AVI data reinterprets those AVI bytes.
            /// </summary>
            public CUI_ESC_HDMI_PARAMETERS HDMIParamters()
            {
                uint iSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_HDMI_PARAMETERS));
                byte[] b = new byte[iSize];
                Array.Copy(displayParamData, b, iSize);
                return DriverInterface<CUI_ESC_HDMI_PARAMETERS>.GetStructure(b);
            }

            public CUI_ESC_AVI_INFOFRAME_CUSTOM AVIInfoFrame()
            {
                uint iSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_AVI_INFOFRAME_CUSTOM));
                byte[] b = new byte[iSize];
                Array.Copy(displayParamData, b, iSize);
                return DriverInterface<CUI_ESC_AVI_INFOFRAME_CUSTOM>.GetStructure(b);
            }

            public CUI_ESC_GET_CONNECTOR_INFO ConnectorInfo()
            {
                uint iSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_GET_CONNECTOR_INFO));
                byte[] b = new byte[iSize];
                Array.Copy(displayParamData, b, iSize);
                return DriverInterface<CUI_ESC_GET_CONNECTOR_INFO>.GetStructure(b);
            }

        }



        /// <summary>
        /// AVI Info Frame - version 2
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_AVI_IF
        {
            /// <summary>
            /// Seventeen bytes inline, matching CUI_ESC_AVI_TOTAL_LENGTH.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] ucAviBuf;
        }


        /// <summary>
        /// Marshalled size is 98 bytes: Guid 16, five uints 20, two bytes 2, bar info 8, then
        /// thirteen 4-byte fields 52.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_AVI_INFOFRAME_CUSTOM
        {
            public Guid guid;
            public CUI_ESC_HDMI_COMMAND dwCommand;
            public CUI_ESC_INFOFRAME_FLAG dwFlags;
            public CUI_ESC_HDMI_INFO_TYPE uiTypeCode;
            public uint uiVersion;
            public uint uiLength;
            public byte bR3R0Valid;
            public byte bITContent;
            /// <summary>
            /// Eight bytes stored inline in the struct, not as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] byBarInfo;
            public uint dwActiveFormatAspectRatio;
            public uint dwNonUniformScaling;
            public uint dwRGBYCCIndicator;
            public uint dwExtColorimetry;
            public uint dwPixelFactor;
            public uint bBarInfoValid;
            public uint dwColorimetry;
            public uint dwAspectRatio;
            public CUI_ESC_INFOFRAME_QRANGE dwQuantRange;
            public uint dwVideoCode;
            public uint dwScanInfo;
            public CUI_ESC_AVI_IT_CONTENT dwITContentType;
            public CUI_ESC_AVI_IT_CONTENT_TYPE stITContentCaps;

        }

        public static Guid CUI_ESC_HDMI_PARAMETERS_GUID = new Guid("6FD3BE0E-80F9-4206-86B7-3714FA439634");

        public static Guid CUI_ESC_AVI_INFOFRAME_GUID = new Guid("DFCB113B-E54F-49A2-B5E3-78D0C6B4F4CB");

        /// <summary>
        /// Each total here is four more than the matching entry in CUI_ESC_INFOFRAME_LENGTH; for
        /// example, AVI is 17 against 13.
        /// </summary>
        public enum CUI_ESC_INFOFRAME_TOTAL_LENGTH : uint
        {
            CUI_ESC_VS_MAX_TOTAL_LENGTH = 31,
            CUI_ESC_AVI_TOTAL_LENGTH = 17,
            CUI_ESC_SPD_TOTAL_LENGTH = 29,
            CUI_ESC_AUDIO_TOTAL_LENGTH = 14,
            CUI_ESC_MS_TOTAL_LENGTH = 14,
            CUI_ESC_DRM_TOTAL_LENGTH = 30,
        };

        public enum CUI_ESC_INFOFRAME_LENGTH : uint
        {
            CUI_ESC_VS_MAX_LENGTH   =   27,
            CUI_ESC_AVI_LENGTH      =   13,
            CUI_ESC_SPD_LENGTH      =   25,
            CUI_ESC_AUDIO_LENGTH    =   10,
            CUI_ESC_MS_LENGTH       =   10,
            CUI_ESC_PR_PE_LENGTH    =   4,
            CUI_ESC_AUDIO_CAPS_LENGTH =  4,
            CUI_ESC_DRM_LENGTH      =   26,
        };

        /// <summary>
        /// 28 bytes: Guid 16 plus three uint connector masks.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_GET_CONNECTOR_INFO
        {
            public Guid Guid;
            public uint dwSupportedConnectors;
            public uint dwAttachedConnectors;
            public uint dwActiveConnectors;
        };

        public enum CUI_ESC_HDMI_COMMAND : uint
        {
            CUI_ESC_HDMI_COMMAND_GET,
            CUI_ESC_HDMI_COMMAND_SET,
        };

        public enum CUI_ESC_HDMI_INFO_TYPE : uint
        {
            /// <summary>
            /// The first two members take the implicit values 0 and 1. The rest are explicit, so
            /// DRM 0x87 listed before PR_PE 0x86 changes nothing.
            /// </summary>
            CUI_ESC_ELD_TYPE,
            CUI_ESC_EELD_TYPE,
            CUI_ESC_VS_TYPE = 0x81,
            CUI_ESC_AVI_TYPE = 0x82,
            CUI_ESC_SPD_TYPE = 0x83,
            CUI_ESC_AUDIO_TYPE = 0x84,
            CUI_ESC_MS_TYPE = 0x85,
            CUI_ESC_DRM_TYPE = 0x87,
            CUI_ESC_PR_PE_TYPE = 0x86,
            CUI_ESC_AUDIO_ENABLE_FLAGS_TYPE = 0x88,
            CUI_ESC_AUDIO_BUFFER_CAPS_TYPE = 0x89,
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_HDMI_PARAMETERS
        {
            public Guid Guid;
            public CUI_ESC_HDMI_COMMAND dwCommand;
            public byte ucType;
            public byte ucSize;
            public CUI_ESC_AVI_IF AVI_INFOFRAME;
            public CUI_ESC_MISC_HDMI_DATA stMiscData;
        };


        /// <summary>
        /// 2 bit unsigned integer
        /// </summary>
        public enum CUI_ESC_INFOFRAME_QRANGE : uint
        {
            CUI_AVIFRAME_QRANGE_DEFAULT = 0,
            CUI_AVIFRAME_QRANGE_LIMITED = 1,
            CUI_AVIFRAME_QRANGE_FULL = 2,
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_MISC_HDMI_DATA
        {
            public uint value;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_AVI_IT_CONTENT_TYPE
        {
            public byte bGraphicsContent;
            public byte bPhotoContent;
            public byte bCinemaContent;
            public byte bGameContent;
        }

        /// <summary>
        /// The bits are distinct and combine with OR; for example, ITCONTENT | RGB_QUANT_RANGE is
        /// 0x840000.
        /// </summary>
        [Flags]
        public enum CUI_ESC_INFOFRAME_FLAG : uint
        {
            CUI_ESC_AVI_FLAG_ITCONTENT = 0x800000,
            CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE = 0x040000,
            CUI_ESC_AVI_FLAG_SCAN_INFO = 0x000001,
            CUI_ESC_AVI_FLAG_BAR_INFO = 0x000010,
            CUI_ESC_AVI_FLAG_PAR_INFO = 0x001000,
        };

        [Flags]
        public enum CUI_ESC_AVI_IT_CONTENT : uint
        {
            /// <summary>
            /// The values 0 to 3 form one code rather than separate bits, and NODATA and GRAPHICS
            /// share 0.
            /// </summary>
            CUI_ESC_AVI_ITC_NODATA = 0x0,
            CUI_ESC_AVI_ITC_GRAPHICS = 0x0,
            CUI_ESC_AVI_ITC_PHOTO = 0x1,
            CUI_ESC_AVI_ITC_CINEMA = 0x2,
            CUI_ESC_AVI_ITC_GAME = 0x3,
        };

        [Flags]
        public enum CUI_ESC_CONNECTOR_TYPE : uint
        {
            /// <summary>
            /// The bits are distinct, so a uint mask of 0x108 has both HDMI (0x8) and DP (0x100)
            /// set.
            /// </summary>
            CUI_ESC_CONNECTOR_DVI = 0x00000004,
            CUI_ESC_CONNECTOR_HDMI = 0x00000008,
            CUI_ESC_CONNECTOR_DP = 0x00000100,
            CUI_ESC_CONNECTOR_EDP = 0x00000200,
            CUI_ESC_CONNECTOR_MIPI = 0x00000400
        };

        /// <summary>
        /// ANDing a uint with this mask keeps its low 16 bits; for example, 0x30002 &amp; 0xFFFF is
        /// 0x2.
        /// </summary>
        public static uint CUI_ESC_AVIFRAMEINFO_CURRENT_VALUE_MASK = 0xFFFF;

        /// <summary>
        /// Covers bits 16 and 17, which lie outside the 0xFFFF mask above; for example, 0x30002
        /// &amp; 0x30000 is 0x30000.
        /// </summary>
        public static uint CUI_ESC_AVIFRAME_INFO_PAR_SUPPORTED_VALUES = 0x30000;

        public static Guid CUI_ESC_INTEL_GETCONNECTOR_INFO_GUID = new Guid("E79CF31D-8E4D-4a91-BD49-CCCDD76693F7");
    }
}
