/*
 * Byte-packed sequential input struct holding one game name, marshalled inline as a fixed buffer
 * of 260 Unicode characters.
 */
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.SDK.Model
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct InputDataGetD3DGameSettings
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string GameName;
    }
}
