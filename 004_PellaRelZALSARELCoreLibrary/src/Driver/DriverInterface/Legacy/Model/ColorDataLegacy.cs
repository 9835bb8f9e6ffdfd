/*
 * Declares the fixed-layout structs, enums and size constants that color-related driver escape
 * calls exchange with native code: gamma tables, CSC matrices, custom wide-gamut parameters,
 * colorspace selection and display chromaticity. The constants size the inline arrays, so each
 * struct's byte size follows from them. Payloads nest: CUI_ESC_SET_GAMMA_ARGS embeds
 * CUI_ESC_GAMMA_DATA, the CSC argument structs embed either CUI_ESC_CSCUNIT_CONFIG_PARAMS or
 * CUI_ESC_CSC_CUSTOM_WG_PARAMS, and the latter embeds chromaticity details built from coordinates.
 * With Sequential layout and Pack = 1, fields sit in declaration order with no padding, so
 * reordering or retyping any field changes the native layout. An operation-type field in the
 * argument structs picks get or set.
 */
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    #pragma warning disable
    public static class ColorDataLegacy
    {
        /// <summary>
        /// Sizes byGBDPayLoad, making CUI_ESC_MEDIA_SOURCE_HDMI_GBD 2 + 4 + 28 = 34 bytes under
        /// Pack = 1.
        /// </summary>
        public const int CUI_ESC_GBD_DATA_SIZE = 28;
        /// USHORT[1024]
        public const int CUI_ESC_MAX_GAMMA_ELEMENTS = 1024;
        /// <summary>
        /// CSC_MATRIX_COEFFICIENTS sizes the four matrices of CUI_CSC_CUSTOM_WG_PARAMS, while
        /// CUI_ESC_NUM_CSC_COEFFICIENTS sizes CUI_ESC_CSCUNIT_CONFIG_PARAMS; both are 9, but
        /// changing one leaves the other unchanged.
        /// </summary>
        public const int CSC_MATRIX_COEFFICIENTS = 9;
        public const int CUI_ESC_NUM_CSC_COEFFICIENTS = 9;
        /// <summary>
        /// Sizes flGELUTCoefficients: 17 floats, 68 bytes inline.
        /// </summary>
        public const int CUI_ESC_NUM_GE_LUT_COEFFICIENTS = 17;
        public const int GAMUT_EXPANSION_MIN = 1;
        public const int GAMUT_EXPANSION_MAX = 5;
        public const int COLOR_ACCURACY_DEFAULT = 1;
        /// <summary>
        /// The default level is the top of the 1–5 range, 5.
        /// </summary>
        public const int MAIN_GAMUT_EXPANSION_LEVEL_DEFAULT = GAMUT_EXPANSION_MAX;
        /// <summary>
        /// 9 * 4 Coefficients
        /// </summary>
        private const int MAXCustomWGMatrixArraySize = 36;

        /// <summary>
        /// Without a StructLayout attribute this struct is still sequential, as C# structs are by
        /// default, but it uses default packing.
        /// </summary>
        public struct COORDINATE
        {
            public float x;
            public float y;
            public float z;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_CSC_CUSTOM_WG_PARAMS
        {
            /// <summary>
            /// A bool field marshals by default as a 4-byte BOOL, unlike the byte flags in
            /// CUI_ESC_CSC_CUSTOM_WG_PARAMS; with four 9-float matrices the struct is 4 + 4 + 144 =
            /// 152 bytes.
            /// </summary>
            public bool bEnable;
            public uint dwFlag;
            /// <summary>
            /// ByValArray fields are marshaled inline with SizeConst elements, so arrays assigned
            /// here should hold 9 floats; a shorter array cannot be marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CSC_MATRIX_COEFFICIENTS)]
            public float[] fLFPCSCMatrix_601;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CSC_MATRIX_COEFFICIENTS)]
            public float[] fLFPCSCMatrix_709;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CSC_MATRIX_COEFFICIENTS)]
            public float[] fLFPCSCMatrix_601_YUV;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CSC_MATRIX_COEFFICIENTS)]
            public float[] fLFPCSCMatrix_709_YUV;
        }

        /// <summary>
        /// No StructLayout attribute, so packing is the default and the bool fields marshal as
        /// 4-byte BOOLs.
        /// </summary>
        public struct CUI_DISPLAY_LACE
        {
            public uint dwDeviceUID;
            public bool LACESupported;
            public bool LACEEnabled;
            public bool DefaultLACE;
            public uint AgressivenessLevelCurrent;
            public uint AgressivenessLevelDefault;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_CHROMATICITY_COORDINATE
        {
            /// <summary>
            /// Two ushorts make each coordinate 4 bytes, so the four coordinates in the
            /// chromaticity details take 16 bytes.
            /// </summary>
            public ushort usXScaledBy1024;
            public ushort usYScaledBy1024;
        };

        public enum CUI_ESC_COLORSPACE_SUPPORTED : uint
        {
            CUI_ESC_SUPPORTS_COLORSPACE_NONE        = 0,
            CUI_ESC_SUPPORTS_COLORSPACE_YCbCr       = 1,
            CUI_ESC_SUPPORTS_COLORSPACE_xvYCC       = 2,
        };

        /// <summary>
        /// Backed by int so that -1 fits. Standard spaces run 0 through 6 and eMaxColorSpace (7)
        /// marks the end of that run; eCustomColorSpace (255) and eInvalidSpace (-1) lie outside
        /// it.
        /// </summary>
        public enum CUI_ESC_COLORSPACE_TYPES : int
        {
            CUI_ESC_eInvalidSpace           = -1,
            CUI_ESC_eSRGB                   = 0,
            CUI_ESC_eYCrCb601               = 1, // SMPTE C (Standard Definition)
            CUI_ESC_eYCrCb709               = 2, // Rec. 709 (Standard HD)
            CUI_ESC_eYCrCb601_xvYCC         = 3, // SMPTE C (Standard Definition)
            CUI_ESC_eYCrCb709_xvYCC         = 4, // Rec. 709 (Standard HD)
            CUI_ESC_eYCrCb2020              = 5, // Rec. 2020 (Ultra HD)
            CUI_ESC_eRGB2020                = 6, // Also known as Rec.2100
            CUI_ESC_eMaxColorSpace          = 7,
            CUI_ESC_eCustomColorSpace       = 255,
        };

        /// <summary>
        /// Nine floats (36 bytes) followed by a 4-byte mode give 40 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_CSCUNIT_CONFIG_PARAMS
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_NUM_CSC_COEFFICIENTS)]
            public float[] flCSCCoefecients;
            public CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN eCSCMode;
        }

        public enum CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN : uint
        {
            CUI_ESC_eCSC_NotActive = 0,
            CUI_ESC_eCSC_Rgb_Yuv = 1,
            CUI_ESC_eCSC_Rgb_Rgb = 2,
            CUI_ESC_eCSC_Yuv_Rgb = 3,
        }

        public enum CUI_ESC_CSC_CUSTOM_FLAG_EN : uint
        {
            CUI_ESC_eEnCustomCSCForDesktop = 1,
            CUI_ESC_eEnCustomCSCForVideo = 2,
            /// <summary>
            /// 3 is the bitwise OR of desktop (1) and video (2).
            /// </summary>
            CUI_ESC_eEnCustomCSCForDesktopAndVideo = 3,
        }

        /// <summary>
        /// The flags here are bytes rather than bool, so each takes one byte; the struct is 1 + 4 +
        /// 144 + 68 + 1 + 22 + 1 = 241 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_CSC_CUSTOM_WG_PARAMS
        {
            public byte bEnable;
            public CUI_ESC_CSC_CUSTOM_FLAG_EN eFlag;

            /// <summary>
            /// The size is 36 = 9 coefficients × 4, matching the four entries before
            /// eMaxCustomWGMatrix in CUI_ESC_CSC_WG_MATRIX_OFFSET_EN.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXCustomWGMatrixArraySize)]
            public float[] flCSCCoefecients;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_NUM_GE_LUT_COEFFICIENTS)]
            public float[] flGELUTCoefficients;

            public byte bEnableGamutExpansion;
            public CUI_ESC_DISPLAY_CHROMATICITY_DETAILS stChromaticityDetails;
            public byte bIsGamutExpansionEnabled;
        }

        public enum CUI_ESC_CSC_MATRIX_TYPE_EN :
           uint
        {
            CUI_ESC_eHueAndSaturationMatrixType = 0,
            CUI_ESC_eCustomWideGamutMatrixType = 1,
            CUI_ESC_eCustomGamutLUTMatrix = 2,
            CUI_ESC_eCustomNarrowGamutMatrixType = 3,
            /// <summary>
            /// This value is one past the last matrix type, 3.
            /// </summary>
            CUI_ESC_eMaxCSCMatrixType = 4,
        };

        public enum CUI_ESC_CSC_OPERATION_TYPE : uint
        {
            CUI_ESC_GET_CSC_PARAMETERS = 1,
            CUI_ESC_SET_CSC_PARAMETERS = 2,
        }

        public enum CUI_ESC_CSC_WG_MATRIX_OFFSET_EN : uint
        {
            CUI_ESC_eCustomRGB601MatrixOffset = 0,
            CUI_ESC_eCustomRGB709MatrixOffset,
            CUI_ESC_eCustomYUV601MatrixOffset,
            CUI_ESC_eCustomYUV709MatrixOffset,
            /// <summary>
            /// Values run 0–3 implicitly, so this is 4, the number of 9-coefficient blocks in the
            /// 36-element flCSCCoefecients.
            /// </summary>
            CUI_ESC_eMaxCustomWGMatrix,
        }

        /// <summary>
        /// The layout is 1 + 1 + 4 (int-backed colorspace) + 4 × 4 coordinates = 22 bytes under
        /// Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_DISPLAY_CHROMATICITY_DETAILS
        {
            public byte bNarrowGamutChromacitySupported;

            public byte bOverrideEDIDChromaticityValues;

            public CUI_ESC_COLORSPACE_TYPES eDisplayColorSpace;


            // Chromacity coordinates being User defined or queryied from EDID.
            public CUI_ESC_CHROMATICITY_COORDINATE Red;
            public CUI_ESC_CHROMATICITY_COORDINATE Green;
            public CUI_ESC_CHROMATICITY_COORDINATE Blue;
            public CUI_ESC_CHROMATICITY_COORDINATE White;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_GAMMA_DATA
        {
            /// USHORT[1024]

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_MAX_GAMMA_ELEMENTS)]
            public ushort[] Red;

            /// USHORT[1024]

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_MAX_GAMMA_ELEMENTS)]
            public ushort[] Green;

            /// USHORT[1024]

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_MAX_GAMMA_ELEMENTS)]
            public ushort[] Blue;
            /// <summary>
            /// Follows the three 1024-entry ushort tables at byte offset 3 × 2048 = 6144, giving
            /// 6146 bytes in all.
            /// </summary>
            public ushort usValidEntries;
        }

        public enum CUI_ESC_GAMMA_LUT_TYPE : uint
        {
            CUI_ESC_LUT_TYPE_RELATIVE = 0,
            /// <summary>
            /// The implicit values are ABSOLUTE = 1 and DEFAULT = 2.
            /// </summary>
            CUI_ESC_LUT_TYPE_ABSOLUTE,
            CUI_ESC_LUT_TYPE_DEFAULT,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_GET_DEFAULT_GAMMA_ARGS
        {
            public int Gamma;
            public int Brightness;
            public int Contrast;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_GET_SET_COLORSPACE
        {
            public CUI_ESC_OPERATION_TYPE OpType;
            public int ulDisplayUID;
            public byte bEnablePreference;

            public CUI_ESC_COLORSPACE_SUPPORTED eColorspace;

            /// <summary>
            /// Pack = 1 places the fields at offsets 0, 4, 8 and 9, so this 34-byte block starts at
            /// 13 and the struct totals 47 bytes.
            /// </summary>
            public CUI_ESC_MEDIA_SOURCE_HDMI_GBD stMediaSourceHDMIGBD;
        };

        /// <summary>
        /// Totals 4 + 4 + 4 + 1 + 1 + 40 + 1 + 201 = 256 bytes, so the Reserved tail brings this
        /// layout to the same size as the WG variant below, which shares its first 14 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS
        {
            public CUI_ESC_CSC_OPERATION_TYPE eCSCOperationType;
            public int ulDisplayID;

            /// value type = typedef enum CUI_ESC_CSC_MATRIX_TYPE_EN

            public CUI_ESC_CSC_MATRIX_TYPE_EN eMatrixType;

            public byte bCSCFeatureSupport;

            public byte bIsWGFeatureSuported;

            /// CUI_ESC_CSCUNIT_CONFIG_PARAMS

            public CUI_ESC_CSCUNIT_CONFIG_PARAMS stConfigParams;

            public byte bIsNarrowGamutFeatureSuported;

            /// unsigned char[201]

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 201)]
            public byte[] Reserved;
        }

        /// <summary>
        /// Totals 4 + 4 + 4 + 1 + 1 + 241 + 1 = 256 bytes, matching the non-WG layout, with
        /// stCustomWGParams starting at byte 14.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG
        {
            public CUI_ESC_CSC_OPERATION_TYPE eCSCOperationType;
            public int ulDisplayID;

            /// value type = typedef enum CUI_ESC_CSC_MATRIX_TYPE_EN

            public CUI_ESC_CSC_MATRIX_TYPE_EN eMatrixType;

            public byte bCSCFeatureSupport;

            public byte bIsWGFeatureSuported;

            /// CUI_ESC_CSC_CUSTOM_WG_PARAMS

            public CUI_ESC_CSC_CUSTOM_WG_PARAMS stCustomWGParams;

            public byte bIsNarrowGamutFeatureSuported;
        }

        /// <summary>
        /// Pack = 1 removes padding, so ulSize sits unaligned at offset 2 and the payload at offset
        /// 6.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_MEDIA_SOURCE_HDMI_GBD
        {
            /// unsigned short
            public ushort usVersion;

            /// unsigned int->unsigned int
            public uint ulSize;

            /// unsigned char[28]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_GBD_DATA_SIZE)]
            public byte[] byGBDPayLoad;
        }

        public enum CUI_ESC_OPERATION_TYPE : uint
        {
            CUI_ESC_COLORSPACE_OPTYPE_UNKNOWN           = 0,  // no action
            CUI_ESC_COLORSPACE_OPTYPE_GET               = 1,  // Knowing colorspace
            CUI_ESC_COLORSPACE_OPTYPE_SET               = 2,  // change colorspace (session)
            CUI_ESC_COLORSPACE_OPTYPE_SET_PERSISTENCE   = 3,
            /// <summary>
            /// This value counts the operation values 0–3.
            /// </summary>
            CUI_ESC_NUM_OF_CUI_OPTYPE                   = 4,
        };

        // Payload for Gamma Escape call.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_SET_GAMMA_ARGS
        {
            /// <summary>
            /// With the 6146-byte GammaData and a 4-byte LUT type, the payload is 4 + 6146 + 4 =
            /// 6154 bytes.
            /// </summary>
            public int ulDeviceUID;

            /// CUI_ESC_GAMMA_DATA
            public CUI_ESC_GAMMA_DATA GammaData;

            /// value type = typedef enum CUI_ESC_GAMMA_LUT_TYPE

            public CUI_ESC_GAMMA_LUT_TYPE eLUTType;
        }
    }
    #pragma warning restore
}
