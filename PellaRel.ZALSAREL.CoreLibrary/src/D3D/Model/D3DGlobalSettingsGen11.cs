using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// The binary "Global"/"GlobalN" 3D registry value as the Gen11 and later drivers lay it out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct D3DGlobalSettingsGen11
    {
        public D3D_AIL ApplicationOptimalModeEnable;
        [MarshalAs(UnmanagedType.Bool)]
        public bool ApplicationProfileExist;
        public D3D_AT AdaptiveTessellation;
    }
}
