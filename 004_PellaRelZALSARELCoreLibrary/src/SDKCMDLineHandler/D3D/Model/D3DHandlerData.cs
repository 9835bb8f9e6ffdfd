/*
 * Two command name strings for the D3D handler area.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.D3D.Model
{
    public static class D3DHandlerData
    {
        public const string DXDBGPUAffinityInvoke = "DXDBGPUAffinityInvoke";
        public const string AGSAutoUpdate = "AGSAutoUpdate";
    }
}
