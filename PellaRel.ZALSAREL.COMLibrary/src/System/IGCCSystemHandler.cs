/*
 * Exposes a COM class through IIGCCSystemHandler whose get and set calls forward a GUID string and
 * input bytes to SystemCOMInterface. The byte result and error code are returned unchanged.
 */
using System;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK;

namespace PellaRel.ZALSAREL.COMLibrary.System
{
    [ComVisible(true)]
    [Guid("66c90e46-27fb-412d-a39e-4cd61c96f0b4")]
    [ProgId("CallIGCC_System")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IIGCCSystemHandler))]

    public class IGCCSystemHandler:IIGCCSystemHandler
    {
        public byte[] GetSystemData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // Each call creates its own SystemCOMInterface, so the handler holds no state between
            // calls.
            SystemCOMInterface sdk = new SystemCOMInterface();
            return sdk.GetSystemData(strGUID, inputByteData, out errorCode);
        }

        public byte[] SetSystemData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            SystemCOMInterface sdk = new SystemCOMInterface();
            return sdk.SetSystemData(strGUID, inputByteData, out errorCode);
        }
    }
}
