using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Payload of the async compute kernel escape, carried in KM_ESCAPE_INFO.EscapeData.
    /// </summary>
    public static class ASyncComputeYangra
    {
        /// <summary>
        /// Set operation; 0 would read, as with the other get/set opcodes.
        /// </summary>
        public enum DD_ZALSAREL_ESC_ASYNC_COMPUTE_OP : uint
        {
            KM_ESCAPE_ZALSAREL_SET_ASYNC_COMPUTE = 1,
        }

        /// <summary>
        /// ON/OFF is the requested state, ACTIVE/INACTIVE what runs now; they differ until a
        /// reboot.
        /// </summary>
        [Flags]
        public enum DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS : uint
        {
            ASYNC_COMPUTE_OFF = 0x0,
            ASYNC_COMPUTE_ON = 0x1,
            ASYNC_COMPUTE_ACTIVE = 0x2,
            ASYNC_COMPUTE_INACTIVE = 0x4,
        }

        public enum DD_ZALSAREL_ESC_ASYNC_SUPPORT : uint
        {
            ASYNC_COMPUTE_NOT_SUPPORTED = 0,
            ASYNC_COMPUTE_SUPPORTED = 1,
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DD_ZALSAREL_ESC_GET_SET_ASYNC_COMPUTE_ARGS
        {
            public uint ZALSARELSupportedVersion;
            public DD_ZALSAREL_ESC_ASYNC_COMPUTE_OP OpCode;
            public DD_ZALSAREL_ESC_ASYNC_COMPUTE_STATUS AsyncComputeValue;
            public DD_ZALSAREL_ESC_ASYNC_SUPPORT AsyncComputeSupport;
        }
    }
}
