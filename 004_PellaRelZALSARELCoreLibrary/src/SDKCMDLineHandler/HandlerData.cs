/*
 * String keys for the five handler areas; each value equals its constant's name.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler{
    public static class HandlerData
    {
        public const string Power = "Power";
        public const string System = "System";
        public const string Display = "Display";
        public const string D3D = "D3D";
        public const string ALS = "ALS";
    }
}
