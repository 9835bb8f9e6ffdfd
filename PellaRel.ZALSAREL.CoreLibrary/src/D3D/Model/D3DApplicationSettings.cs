using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// The binary per-application 3D registry value of drivers without image sharpening.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct D3DApplicationSettings
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ApplicationName;
        public D3D_ANISOTROPIC_FILTERING AnisotropicFiltering;
        public D3D_VERTICAL_SYNC VerticalSync;
        public D3D_MSAA MSAA;
        public D3D_CMAA CMAA;
        public TEXTUREFILTER TextureFilter;
    }

    /// <summary>
    /// The binary per-application 3D registry value of drivers with image sharpening: the older
    /// layout followed by the sharpening state and amount.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct D3DApplicationNewSettings
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ApplicationName;
        public D3D_ANISOTROPIC_FILTERING AnisotropicFiltering;
        public D3D_VERTICAL_SYNC VerticalSync;
        public D3D_MSAA MSAA;
        public D3D_CMAA CMAA;
        public TEXTUREFILTER TextureFilter;
        public SHARPENSTATE ISF;
        public uint ISFSharpenAmount;
    }
}
