using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// The 16-byte header that starts every driver-private escape buffer: a reserved word, the
    /// escape and file versions the driver reported, then the major (escape group) and minor
    /// (function) codes. The payload follows it directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GFX_ESCAPE_HEADER
    {
        public uint ulReserved;
        public ushort usEscapeVersion;
        public ushort usFileVersion;
        public uint ulMajorEscapeCode;
        public uint uiMinorEscapeCode;
    }

    /// <summary>
    /// The second form of the same 16 bytes, used by the kernel-mode and power escapes: the
    /// payload size that follows the header, a checksum over it and the escape code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GFX_ESCAPE_HEADER_VER_2
    {
        public uint Size;
        public uint CheckSum;
        public uint EscapeCode;
        public uint ulReserved;
    }
}
