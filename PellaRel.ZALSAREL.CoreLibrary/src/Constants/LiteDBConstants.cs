namespace PellaRel.ZALSAREL.CoreLibrary.Constants
{
    /// <summary>
    /// Names of the database collections, the same names the backend store uses.
    /// </summary>
    public static class LiteDBConstants
    {
        public const string D3DData = "D3DData";
        public const string D3DAppDriverData = "D3DAppDriverData";
        public const string D3DGlobalSettingData = "D3DGlobalSettingData";
        public const string DisplayColorTable = "DisplayColorTable";
        public const string SystemData = "SystemData";
    }
}
