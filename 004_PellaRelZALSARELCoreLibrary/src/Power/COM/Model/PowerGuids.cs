/*
 * Holds a GUID as a string constant rather than a Guid value.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Power.COM.Model
{
    public static class PowerGuids
    {
        public const string GUID_GET_PARAMETERS = "0d97108e-d009-4461-9220-854f1981d5df";
    }
}
