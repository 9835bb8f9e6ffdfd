/*
 * Byte-packed input that pairs a game name, inlined as 260 Unicode characters, with application
 * settings laid out directly after it.
 */
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.SDK.Model
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct InputDataSaveD3DGameSettings
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string GameName;

        public D3DApplicationSettings d3DApplicationSettings;
    }
}
