/*
 * Describes one graphics adapter in a sequential, 1-byte-packed layout with UTF-16 text, so it can
 * be marshaled to and from native memory.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK.Model
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct GFXAdapter
    {
        /// <summary>
        /// Inline 260-character buffer, so marshaling keeps at most 259 characters plus a
        /// terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string AdapterName;
        public LUID AdapterID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string DeviceID;
        /// <summary>
        /// Marshaled as a 4-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)] public bool IntelAdapter;
        public GFX_PRODUCT_FAMILY ProductFamily;
        public CoreFamily GenCoreFamily;
    }
}
