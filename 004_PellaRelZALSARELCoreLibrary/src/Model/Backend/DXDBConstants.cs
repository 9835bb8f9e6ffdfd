/*
 * Holds one string constant whose value is identical to its name.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public static class DXDBConstants
    {
        public const string DXDBGameOverrideVersion = "DXDBGameOverrideVersion";
    }
}
