/*
 * Command name strings for the power handler area; each value equals its constant's name.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.Power.Model
{
    public static class PowerHandlerData
    {
        public const string SetPowerPlan = "SetPowerPlan";
        public const string SetPowerCFG = "SetPowerCFG";
        public const string GetSysmanData = "GetSysmanData";
    }
}
