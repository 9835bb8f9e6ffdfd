using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Argument layouts of the adaptive sync (VRR) escape.
    /// </summary>
    public static class GfxEscapeDataColor
    {
        public enum DD_CUI_ESC_VRR_OPERATION : uint
        {
            DD_CUI_ESC_VRR_OPERATION_GET_INFO,
            DD_CUI_ESC_VRR_OPERATION_ENABLE,
            DD_CUI_ESC_VRR_OPERATION_DISABLE,
            DD_CUI_ESC_VRR_OPERATION_LOW_FPS_ENABLE,
            DD_CUI_ESC_VRR_OPERATION_LOW_FPS_DISABLE,
            DD_CUI_ESC_VRR_OPERATION_HIGH_FPS_ENABLE,
            DD_CUI_ESC_VRR_OPERATION_HIGH_FPS_DISABLE,
        }

        /// <summary>
        /// Refresh range of one VRR-capable target, in Hz.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_VRR_INFO
        {
            public uint TargetId;
            public uint MinRr;
            public uint MaxRr;
        }

        /// <summary>
        /// The flags are 1 when true and apply to the whole adapter; EscVrrInfo holds NumDisplays
        /// targets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_CUI_ESC_GET_SET_VRR_ARGS
        {
            public DD_CUI_ESC_VRR_OPERATION Operation;
            public byte VrrSupported;
            public byte VrrEnabled;
            public byte VrrHighFpsSolnEnabled;
            public byte VrrLowFpsSolnEnabled;
            public uint NumDisplays;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public DD_CUI_ESC_VRR_INFO[] EscVrrInfo;
        }
    }
}
