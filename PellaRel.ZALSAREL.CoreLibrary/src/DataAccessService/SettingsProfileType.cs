/*
 * Kinds of settings profile, numbered explicitly from 0 to 2.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.DataAccessService
{
    public enum SettingsProfileType
    {
        DefaultSetting = 0,
        IntelOptimized = 1,
        Custom = 2,
    }
}
