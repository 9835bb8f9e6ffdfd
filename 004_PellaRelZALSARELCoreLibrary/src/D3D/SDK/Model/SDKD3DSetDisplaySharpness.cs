/*
 * Byte-packed sharpness request made of two 32-bit integers, followed by ModeSet marshalled as a
 * 4-byte Win32 BOOL.
 */
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.SDK.Model
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct SDKD3DSetDisplaySharpness
    {
        public int Enable;
        public int Intensity;
        [MarshalAs(UnmanagedType.Bool)]
        public bool ModeSet;
    }
}
