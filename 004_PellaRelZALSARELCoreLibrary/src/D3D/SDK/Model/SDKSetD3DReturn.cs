/*
 * Byte-packed result record: an integer status, followed by an error string inlined as 260 Unicode
 * characters.
 */
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.SDK.Model
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct SDKSetD3DReturn
    {
        public int Status;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Error;
    }
}
