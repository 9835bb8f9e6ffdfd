/*
 * Declares fixed-layout structs, GUIDs, enums and masks used to marshal HDMI parameter, AVI
 * infoframe and connector data as raw bytes. CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS pairs a display ID
 * with a 278-byte payload. Its Set overloads serialize one of three structs into the front of that
 * payload, and its readers rebuild the same struct from the leading bytes, so one buffer carries
 * whichever layout the caller chose. Every struct uses Pack = 1, so field sizes add up with no
 * padding, and Marshal.SizeOf gives the byte counts that are copied.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    public static class HDMIDataLegacy
    {
        public static Guid CUI_ESC_HDMI_PARAMETERS_GUID          = new Guid("6FD3BE0E-80F9-4206-86B7-3714FA439634");
        public static Guid CUI_ESC_AVI_INFOFRAME_GUID            = new Guid("DFCB113B-E54F-49A2-B5E3-78D0C6B4F4CB"); // {dfcb113b-e54f-49a2-b5e3-78d0c6b4f4cb}
        public static Guid CUI_ESC_INTEL_GETCONNECTOR_INFO_GUID  = new Guid("E79CF31D-8E4D-4a91-BD49-CCCDD76693F7");

        /// <summary>
        /// Covers the low 16 bits (bits 0 to 15) of a value.
        /// </summary>
        public static uint CUI_ESC_AVIFRAMEINFO_CURRENT_VALUE_MASK  = 0x0000FFFF;
        /// <summary>
        /// Sets bits 16 and 17, just above the range of the mask above, so the two never overlap.
        /// </summary>
        public static uint CUI_ESC_AVIFRAME_INFO_PAR_SUPPORTED_VALUES = 0x00030000;
        /// <summary>
        /// Sequential with Pack = 1 makes the marshaled size 4 bytes of ID plus the 278-byte array,
        /// 282 bytes in all.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS
        {
            public uint ulDisplayUID;
            /// <summary>
            /// SizeConst fixes the marshaled array at 278 inline bytes, and the constructor below
            /// allocates exactly that many.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 278)]
            public byte[] displayParamData;

            /// <summary>
            /// Only this constructor allocates displayParamData; a default-constructed value leaves
            /// it null, and Set or the readers then throw.
            /// </summary>
            public CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS(uint displayID)
            {
                ulDisplayUID = displayID;
                displayParamData = new byte[278];
            }

            /// <summary>
            /// Copies the 98 marshaled bytes of the infoframe struct over the start of
            /// displayParamData; bytes after that keep their earlier contents.
            /// </summary>
            public void Set(CUI_ESC_AVI_INFOFRAME_CUSTOM data)
            {
                uint dataSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(CUI_ESC_AVI_INFOFRAME_CUSTOM));

                //Get the byte representation of the structure
                byte[] dataBytes = DriverInterface<CUI_ESC_AVI_INFOFRAME_CUSTOM>.GetByteArray(data);
                System.Array.Copy(dataBytes, displayParamData, dataSize);
            }
            /// <summary>
            /// Copies the 43 bytes of the HDMI parameters struct to the start of the payload: 16
            /// for the GUID, 4 for the command, 1 for the type, 1 for the size, 17 for the AVI
            /// buffer and 4 for the misc data.
            /// </summary>
            public void Set(CUI_ESC_HDMI_PARAMETERS data)
            {
                uint dataSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(CUI_ESC_HDMI_PARAMETERS));

                //Get the byte representation of the structure
                byte[] dataBytes = DriverInterface<CUI_ESC_HDMI_PARAMETERS>.GetByteArray(data);
                System.Array.Copy(dataBytes, displayParamData, dataSize);
            }
            /// <summary>
            /// Copies the 28 bytes of the connector struct, a 16-byte GUID plus three uints, to the
            /// start of the payload.
            /// </summary>
            public void Set(CUI_ESC_GET_CONNECTOR_INFO data)
            {
                uint dataSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(CUI_ESC_GET_CONNECTOR_INFO));

                //Get the byte representation of the structure
                byte[] dataBytes = DriverInterface<CUI_ESC_GET_CONNECTOR_INFO>.GetByteArray(data);
                System.Array.Copy(dataBytes, displayParamData, dataSize);
            }

            /// <summary>
            /// Rebuilds the struct from the first 43 bytes only, so calling it after a different
            /// Set overload reinterprets that struct's bytes.
            /// </summary>
            public CUI_ESC_HDMI_PARAMETERS HDMIParamters()
            {
                uint dataSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(CUI_ESC_HDMI_PARAMETERS));

                //Get the byte representation of the structure
                byte[] dataBytes = new byte[dataSize];
                System.Array.Copy(displayParamData, dataBytes, dataSize);

                return (DriverInterface<CUI_ESC_HDMI_PARAMETERS>.GetStructure(dataBytes));
            }

            /// <summary>
            /// Reads the first 98 bytes. The layout is a 16-byte GUID, five 4-byte fields, two
            /// single bytes, 8 bar bytes, twelve 4-byte fields and the 4-byte caps struct.
            /// </summary>
            public CUI_ESC_AVI_INFOFRAME_CUSTOM AVIInfoFrame()
            {
                uint dataSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(CUI_ESC_AVI_INFOFRAME_CUSTOM));

                //Get the byte representation of the structure
                byte[] dataBytes = new byte[dataSize];
                System.Array.Copy(displayParamData, dataBytes, dataSize);

                return (DriverInterface<CUI_ESC_AVI_INFOFRAME_CUSTOM>.GetStructure(dataBytes));
            }
            /// <summary>
            /// Reads the first 28 bytes back into the connector struct.
            /// </summary>
            public CUI_ESC_GET_CONNECTOR_INFO ConnectorInfo()
            {
                uint dataSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(CUI_ESC_GET_CONNECTOR_INFO));

                //Get the byte representation of the structure
                byte[] dataBytes = new byte[dataSize];
                System.Array.Copy(displayParamData, dataBytes, dataSize);

                return (DriverInterface<CUI_ESC_GET_CONNECTOR_INFO>.GetStructure(dataBytes));
            }

        }

        /// <summary>
        /// GET is 0 and SET is 1 in the 4-byte command field.
        /// </summary>
        public enum CUI_ESC_HDMI_COMMAND : uint
        {
            CUI_ESC_HDMI_COMMAND_GET,
            CUI_ESC_HDMI_COMMAND_SET
        }

        /// <summary>
        /// Each flag is a separate bit (bits 0, 4, 12, 18 and 23), so flags combine with | and are
        /// tested with &amp;.
        /// </summary>
        [System.Flags]
        public enum CUI_ESC_INFOFRAME_FLAG : uint
        {
            CUI_ESC_AVI_FLAG_ITCONTENT     = 0x00800000,
            CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE = 0x00040000,
            CUI_ESC_AVI_FLAG_SCAN_INFO       = 0x00000001,
            CUI_ESC_AVI_FLAG_BAR_INFO        = 0x00000010,
            CUI_ESC_AVI_FLAG_PAR_INFO        = 0x00001000
        }

        public enum CUI_ESC_INFOFRAME_QRANGE:uint
        {
            CUI_AVIFRAME_QRANGE_DEFAULT = 0,
            CUI_AVIFRAME_QRANGE_LIMITED = 1,
            CUI_AVIFRAME_QRANGE_FULL    = 2
        }

        /// <summary>
        /// Payload lengths in bytes; the totals enum below adds 4 to each length it lists, so AVI's
        /// 13 becomes 17.
        /// </summary>
        public enum CUI_ESC_INFOFRAME_LENGTH : uint
        {
            CUI_ESC_VS_MAX_LENGTH = 27,
            CUI_ESC_AVI_LENGTH = 13,
            CUI_ESC_SPD_LENGTH = 25,
            CUI_ESC_AUDIO_LENGTH = 10,
            CUI_ESC_MS_LENGTH = 10,
            CUI_ESC_PR_PE_LENGTH = 4,
            CUI_ESC_AUDIO_CAPS_LENGTH = 4,
            CUI_ESC_DRM_LENGTH = 26
        };

        /// <summary>
        /// Each total equals the matching length plus 4: 27 to 31, 13 to 17, 25 to 29, 10 to 14
        /// twice, and 26 to 30.
        /// </summary>
        public enum CUI_ESC_INFOFRAME_TOTAL_LENGTH : uint
        {
            CUI_ESC_VS_MAX_TOTAL_LENGTH = 31,
            CUI_ESC_AVI_TOTAL_LENGTH = 17,
            CUI_ESC_SPD_TOTAL_LENGTH = 29,
            CUI_ESC_AUDIO_TOTAL_LENGTH = 14,
            CUI_ESC_MS_TOTAL_LENGTH = 14,
            CUI_ESC_DRM_TOTAL_LENGTH = 30
        }

        /// <summary>
        /// The two ELD entries use 0 and 1, while the infoframe types run from 0x81 to 0x89.
        /// </summary>
        public enum CUI_ESC_HDMI_INFO_TYPE : uint
        {
            CUI_ESC_ELD_TYPE = 0,
            CUI_ESC_EELD_TYPE = 1,
            CUI_ESC_VS_TYPE = 0x00000081,
            CUI_ESC_AVI_TYPE = 0x00000082,
            CUI_ESC_SPD_TYPE = 0x00000083,
            CUI_ESC_AUDIO_TYPE = 0x00000084,
            CUI_ESC_MS_TYPE = 0x00000085,
            CUI_ESC_DRM_TYPE = 0x00000087,
            CUI_ESC_PR_PE_TYPE = 0x00000086,
            CUI_ESC_AUDIO_ENABLE_FLAGS_TYPE = 0x00000088,
            CUI_ESC_AUDIO_BUFFER_CAPS_TYPE = 0x00000089
        }

        /// <summary>
        /// GRAPHICS and NODATA share the value 0, so a 0 stored in dwITContentType matches both
        /// names.
        /// </summary>
        [System.Flags]
        public enum CUI_ESC_AVI_IT_CONTENT : uint
        {
            CUI_ESC_AVI_ITC_GRAPHICS = 0,
            CUI_ESC_AVI_ITC_NODATA = 0,
            CUI_ESC_AVI_ITC_PHOTO = 1,
            CUI_ESC_AVI_ITC_CINEMA = 2,
            CUI_ESC_AVI_ITC_GAME = 3
        }

        /// <summary>
        /// With Pack = 1 this layout is 28 bytes: a 16-byte GUID and three 4-byte connector masks.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct CUI_ESC_GET_CONNECTOR_INFO
        {
            public Guid Guid;
            public uint dwSupportedConnectors;
            public uint dwAttachedConnectors;
            public uint dwActiveConnectors;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct CUI_ESC_HDMI_PARAMETERS
        {
            public Guid Guid;
            public CUI_ESC_HDMI_COMMAND dwCommand;
            public byte ucType;
            public byte ucSize;
            public CUI_ESC_AVI_IF AVI_INFOFRAME;
            public CUI_ESC_MISC_HDMI_DATA stMiscData;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct CUI_ESC_AVI_IF
        {
            /// <summary>
            /// Marshaled as exactly 17 inline bytes, the same size as CUI_ESC_AVI_TOTAL_LENGTH.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray,SizeConst = 17)]
            public byte[] ucAviBuf;
        }

        /// <summary>
        /// Each enum-typed field marshals as 4 bytes because every enum here has uint as its
        /// underlying type; this keeps the total at 98 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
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
            /// Eight inline bytes sit between the two single-byte fields and the run of uints.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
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

        /// <summary>
        /// Four single-byte capability fields, 4 bytes in all at the end of the infoframe struct.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct CUI_ESC_AVI_IT_CONTENT_TYPE
        {
            public byte bGraphicsContent;
            public byte bPhotoContent;
            public byte bCinemaContent;
            public byte bGameContent;
        }

        /// <summary>
        /// Wraps a single uint, so it adds 4 bytes where it is embedded.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct CUI_ESC_MISC_HDMI_DATA
        {
            public uint value;
        }

        [Flags]
        public enum CUI_ESC_CONNECTOR_TYPE : uint
        {
            CUI_ESC_CONNECTOR_DVI = 0x00000004, // 0x01 << 2
            CUI_ESC_CONNECTOR_HDMI = 0x00000008, //0x01 << 3
            CUI_ESC_CONNECTOR_DP = 0x00000100, // 0x01 << 8
            CUI_ESC_CONNECTOR_EDP = 0x00000200, // 0x01 << 9
            CUI_ESC_CONNECTOR_MIPI = 0x00000400, // 0x01 << 10
        }
    }
}
