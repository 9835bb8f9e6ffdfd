using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Argument layouts of the colour escapes: the pipe gamma LUT, the CSC matrix and the colour
    /// model of a display.
    /// </summary>
    public static class ColorDataYangra
    {
        /// <summary>
        /// Identifies the AVI infoframe in the custom infoframe escape; the same value as the
        /// legacy escape's.
        /// </summary>
        public static readonly Guid DD_CUI_ESC_AVI_INFOFRAME_GUID = new Guid("DFCB113B-E54F-49A2-B5E3-78D0C6B4F4CB");

        /// <summary>
        /// A relative LUT is applied on top of the OS gamma, an absolute one replaces it.
        /// </summary>
        [Flags]
        public enum DD_CUI_ESC_COLOR_CONFIG_FLAGS : uint
        {
            DD_CUI_ESC_COLOR_CONFIG_FLAG_RELATIVE_TRANSFORM = 0x1,
            DD_CUI_ESC_COLOR_CONFIG_FLAG_ABSOLUTE_TRANSFORM = 0x2,
        }

        /// <summary>
        /// One LUT entry per colour, each in 8.24 fixed point (1.0 is 0x01000000).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_RGB_DDU8_24
        {
            public uint Red;
            public uint Green;
            public uint Blue;
        }

        /// <summary>
        /// NumSamples of the LUT entries are used: 256 for a relative LUT, 1024 for an absolute one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_COLOR_1DLUT_CONFIG
        {
            public DD_CUI_ESC_COLOR_CONFIG_FLAGS Flags;
            public uint NumSamples;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public DD_CUI_ESC_RGB_DDU8_24[] LUTData;
        }

        /// <summary>
        /// Size is the byte size of this struct, as the driver checks it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_GET_SET_GAMMA_ARGS
        {
            public uint Size;
            public uint TargetId;
            public DD_CUI_ESC_COLOR_OPERATION Operation;
            public DD_CUI_ESC_COLOR_1DLUT_CONFIG PipeLUTParams;
        }

        public enum DD_CUI_ESC_COLOR_MATRIX_TYPE : uint
        {
            DD_CUI_ESC_COLOR_MATRIX_NON_LINEAR,
        }

        /// <summary>
        /// A 3×3 matrix, row by row, in 16.16 fixed point (1.0 is 65536).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_COLOR_MATRIX_CONFIG
        {
            public uint Enable;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public int[] Coefficients;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_SET_CSC_ARGS
        {
            public uint Size;
            public int TargetId;
            public DD_CUI_ESC_COLOR_OPERATION Operation;
            public DD_CUI_ESC_COLOR_MATRIX_TYPE MatrixType;
            public DD_CUI_ESC_COLOR_MATRIX_CONFIG PipeMatrix;
        }

        /// <summary>
        /// The output colour model of a display.
        /// </summary>
        public enum DD_CUI_ESC_COLOR_MODEL : uint
        {
            DD_CUI_ESC_COLOR_MODEL_UNKNOWN = 0,
            DD_CUI_ESC_COLOR_MODEL_S_RGB = 1,
            DD_CUI_ESC_COLOR_MODEL_YCBCR_601 = 5,
            DD_CUI_ESC_COLOR_MODEL_YCBCR_709 = 6,
            DD_CUI_ESC_COLOR_MODEL_YCBCR_2020 = 7,
        }

        /// <summary>
        /// The two choices a user makes, each the DD_CUI_ESC_COLOR_MODEL value it is sent as.
        /// </summary>
        public enum DD_CUI_ESC_COLOR_MODELS : uint
        {
            DD_CUI_ESC_COLOR_MODEL_RGB = DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_S_RGB,
            DD_CUI_ESC_COLOR_MODEL_YCbCr = DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_709,
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS
        {
            public DD_CUI_ESC_COLOR_OPERATION Operation;
            public int TargetID;
            public DD_CUI_ESC_COLOR_MODEL ColorModel;
        }
    }
}
