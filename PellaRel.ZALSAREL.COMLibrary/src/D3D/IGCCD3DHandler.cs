/*
 * Exposes a COM class through IIGCCD3DHandler whose get and set calls pass a GUID string and a
 * byte buffer to D3DCOMInterface. The returned bytes and error code come back to the caller
 * unchanged.
 */
using System;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.D3D.SDK;

namespace PellaRel.ZALSAREL.COMLibrary.D3D
{
    [ComVisible(true)]
    [Guid("301060a1-b08a-43f5-82ae-171fd91aae3b")]
    [ProgId("CallIGCC_D3D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IIGCCD3DHandler))]
    public class IGCCD3DHandler : IIGCCD3DHandler
    {
        public byte[] GetD3DData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // A new D3DCOMInterface is created for each call, so the handler keeps no state
            // between calls and calls need no set order.
            D3DCOMInterface sdk = new D3DCOMInterface();
            return sdk.GetD3DData(strGUID, inputByteData, out errorCode);
        }

        public byte[] SetD3DData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            D3DCOMInterface sdk = new D3DCOMInterface();
            return sdk.SetD3DData(strGUID, inputByteData, out errorCode);
        }
    }
}
