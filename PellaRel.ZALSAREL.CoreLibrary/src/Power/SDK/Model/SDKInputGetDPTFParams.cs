using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.SDK.Model
{
    /// <summary>
    /// The request sent to read one parameter value; the read-side twin of SDKInputSetDPTFParams.
    /// </summary>
    public struct SDKInputGetDPTFParams
    {
        public KPE_OPERATION OPERATIONType;
        public DPTF_OPS ParamType;
    }
}
