using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// The binary "Global" 3D registry value as the Gen9 driver lays it out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct D3DGlobalSettingsGen9
    {
        public D3D_AIL ApplicationOptimalModeEnable;
        [MarshalAs(UnmanagedType.Bool)]
        public bool ApplicationProfileExist;
    }
}
