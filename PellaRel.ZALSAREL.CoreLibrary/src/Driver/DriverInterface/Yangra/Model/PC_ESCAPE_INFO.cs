using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// The power-control escape: a version-2 header, the operation, and the addresses and sizes of
    /// the caller's input and output blocks. Addresses are carried as 64-bit values, with the
    /// natural alignment of the driver's structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PC_ESCAPE_INFO
    {
        public GFX_ESCAPE_HEADER_VER_2 Header;
        public PC_ESCAPE_OPERATION EscapeOperation;
        public uint DataInSize;
        public uint DataOutSize;
        public ulong pDataIn;
        public ulong pDataOut;
    }

    /// <summary>
    /// Input and output block of the DPTF handler: the operation (read or write), the driver's
    /// status, five parameters (Param1 is the parameter code) and the address of a KPE_DATA
    /// that describes the value buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PC_ESCAPE_KPE_DPTF_DATA
    {
        public uint Operation;
        public uint Status;
        public uint Param1;
        public uint Param2;
        public uint Param3;
        public uint Param4;
        public uint Param5;
        public ulong KpeData;
    }

    /// <summary>
    /// A typed value buffer: its data type, the buffer size, the bytes used and the buffer address.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KPE_DATA
    {
        public KPE_DATA_TYPE Type;
        public uint BufferLength;
        public uint DataLength;
        public ulong PBuffer;
    }

    /// <summary>
    /// Input and output block of the event-registration power escape; it carries no fields of
    /// its own.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PC_ESCAPE_ZALSAREL_DATA
    {
    }
}
