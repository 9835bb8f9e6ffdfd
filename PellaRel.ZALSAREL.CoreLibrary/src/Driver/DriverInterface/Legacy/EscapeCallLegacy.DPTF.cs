using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Power.SDK.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    /// <summary>
    /// The DPTF handler of the power-control escape.
    /// </summary>
    public partial class EscapeCallLegacy
    {
        /// <summary>
        /// The DPTF handler is reached through the kernel power-control escape, which does not
        /// depend on the display escape generation, so the request is the one the Yangra escapes
        /// build.
        /// </summary>
        public NTStatus ProcessGetKMDDTPFCall(SDKInputGetDPTFParams inputData, ref KPE_DATA outputData)
        {
            return new EscapeCallYangra(AdapterID).ProcessGetKMDDTPFCall(inputData, ref outputData);
        }
    }
}
