/*
 * One graphics adapter as a byte-packed, fixed-size struct with Unicode text, so it can be
 * marshaled to and from native memory.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK.Model
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct GFXAdapter
    {
        /// <summary>
        /// Held inline as 260 UTF-16 chars, so at most 259 plus a null; longer text is cut.
        /// DeviceID works the same way.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string AdapterName;
        public LUID AdapterID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DeviceID;
        /// <summary>
        /// Marshaled as a 4-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool IntelAdapter;
        public GFX_PRODUCT_FAMILY ProductFamily;
        public CoreFamily GenCoreFamily;
    }
}
