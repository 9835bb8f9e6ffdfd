/*
 * Exposes a COM class through IIGCCPowerHandler whose get and set calls forward a GUID string and
 * input bytes to PowerCOMInterface. The handler passes back that class's byte result and error
 * code unchanged.
 */
using System;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Power.COM;

namespace PellaRel.ZALSAREL.COMLibrary.Power
{
    [ComVisible(true)]
    [Guid("9aca6658-20d3-4418-b096-af34caae98f4")]
    [ProgId("CallIGCC_Power")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IIGCCPowerHandler))]
    public class IGCCPowerHandler : IIGCCPowerHandler
    {
        public byte[] GetPowerData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // A fresh PowerCOMInterface per call means no state carries over between calls.
            PowerCOMInterface sdk = new PowerCOMInterface();
            return sdk.GetPowerData(strGUID, inputByteData, out errorCode);
        }

        public byte[] SetPowerData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            PowerCOMInterface sdk = new PowerCOMInterface();
            return sdk.SetPowerData(strGUID, inputByteData, out errorCode);
        }
    }
}
