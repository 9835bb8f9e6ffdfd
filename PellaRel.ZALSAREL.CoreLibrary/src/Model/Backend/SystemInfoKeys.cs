/*
 * Defines a one-member system-info kind and the string key for the DXDB game override version.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public enum SystemInfoType
    {
        CoreFamily = 0,
    }
    public static class DXDBConstants
    {
        public const string DXDBGameOverrideVersion = "DXDBGameOverrideVersion";
    }
}
