namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// Driver-wide 3D settings of one adapter: application optimal mode, whether an application
    /// profile exists, and adaptive tessellation.
    /// </summary>
    public struct D3DGlobalSettings
    {
        public D3D_AIL ApplicationOptimalModeEnable;
        public bool ApplicationProfileExist;
        public D3D_AT AdaptiveTessellation;
    }
}
