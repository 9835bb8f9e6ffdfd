/*
 * Two GUID string constants for getting and setting DPTF parameters, plus the input struct for a
 * set request.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.SDK.Model
{
    public static class PowerGuids
    {
        public const string GUID_GET_DPTF_PARAMETERS = "0d97108e-d009-4461-9220-854f1981d5df";
        public const string GUID_SET_DPTF_PARAMETERS = "59c9c0af-9954-4494-bdc6-b58c9d3f23f1";
    }

    public struct SDKInputSetDPTFParams
    {
        public KPE_OPERATION OPERATIONType;
        public LUID AdapterID;
        public DPTF_OPS ParamType;
        /// <summary>
        /// One unsigned 32-bit value, whatever DPTF_OPS is selected.
        /// </summary>
        public uint Data;
    }
}
