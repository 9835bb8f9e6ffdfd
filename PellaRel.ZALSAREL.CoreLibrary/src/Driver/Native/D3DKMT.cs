/*
 * Sequential layouts of the kernel-mode thunk structures that NativeMethods passes by ref to the
 * gdi32 D3DKMT functions. An adapter is opened from a device name or a device context, which fills
 * hAdapter and AdapterLuid. That handle then addresses escapes and adapter queries until
 * D3DKMT_CLOSEADAPTER releases it.
 */
using System;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// Driver escape: PrivateDriverDataSize bytes at pPrivateDriverData go to the adapter's driver
    /// and come back with its answer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct D3DKMT_ESCAPE
    {
        /// <summary>
        /// Handle filled by one of the open calls; it must still be open when the escape is sent.
        /// </summary>
        public uint hAdapter;
        public uint hDevice;
        public D3DKMT_ESCAPETYPE Type;
        public D3DDDI_ESCAPEFLAGS Flags;
        /// <summary>
        /// Points to unmanaged memory, so the block must stay allocated and unmoved until
        /// D3DKMTEscape returns.
        /// </summary>
        public IntPtr pPrivateDriverData;
        public uint PrivateDriverDataSize;
        public uint hContext;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct D3DKMT_OPENADAPTERFROMDEVICENAME
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pDeviceName;
        public uint hAdapter;
        public LUID AdapterLuid;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct D3DKMT_OPENADAPTERFROMHDC
    {
        public IntPtr hDc;
        public uint hAdapter;
        public LUID AdapterLuid;
        public uint VidPnSourceId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct D3DKMT_CLOSEADAPTER
    {
        public uint hAdapter;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct D3DKMT_QUERYADAPTERINFO
    {
        public uint hAdapter;
        public KMTQUERYADAPTERINFOTYPE Type;
        public IntPtr pPrivateDriverData;
        /// <summary>
        /// The size is a signed int here, while the escape structure uses uint.
        /// </summary>
        public int PrivateDriverDataSize;
    }

    /// <summary>
    /// Answer to KMTQAITYPE_GETSEGMENTSIZE, in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct D3DKMT_SEGMENTSIZEINFO
    {
        public ulong DedicatedVideoMemorySize;
        public ulong DedicatedSystemMemorySize;
        public ulong SharedSystemMemorySize;
    }
}
