/*
 * Two-state enum marking generic IGT as enabled or disabled.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Game.Model
{
    public enum IGTStatus
    {
        GenericEnable,
        GenericDisable
    }
}
