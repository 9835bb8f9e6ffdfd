/*
 * Names the offline package archive file and lists the bridge request kinds: detection (online or
 * offline), applying and restoring settings, optimization, starting a game, running an executable,
 * rescanning, asset auto-update and generic IGT toggling.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Game.Model
{
    public static class AGSConstants
    {
        public const string AGS_OfflinePackage= "AgsOfflinePackage.zip";
    }
    public enum AGS_IGLOO_BridgeType
    {
        Detect,
        DetectOffline,
        ApplySettings,
        RestoreSettings,
        OptimizationActive,
        StartGame,
        RunExecutable,
        ReScan,
        AutoUpdateAssets,
        GenericIGTEnable,
        GenericIGTDisable
    };
}
