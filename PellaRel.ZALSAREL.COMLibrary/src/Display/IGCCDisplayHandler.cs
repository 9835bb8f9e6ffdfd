/*
 * Exposes a COM class through IIGCCDisplayHandler whose get and set calls forward a GUID string
 * and input bytes to DisplayCOMInterface. The handler returns that result and error code without
 * inspecting or changing either.
 */
using System;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Display.SDK;

namespace PellaRel.ZALSAREL.COMLibrary.Display
{
    [ComVisible(true)]
    [Guid("79dbfe7a-93c0-4819-b14c-5532a6ea9efb")]
    [ProgId("CallIGCC_Display")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IIGCCDisplayHandler))]

    public class IGCCDisplayHandler : IIGCCDisplayHandler
    {
        public byte[] GetDisplayData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // Each call builds its own DisplayCOMInterface, so nothing is shared between a get and
            // a later set.
            DisplayCOMInterface sdk = new DisplayCOMInterface();
            return sdk.GetDisplayData(strGUID, inputByteData, out errorCode);
        }

        /// <summary>
        /// The set path mirrors the get path, with only the target method differing.
        /// </summary>
        public byte[] SetDisplayData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            DisplayCOMInterface sdk = new DisplayCOMInterface();
            return sdk.SetDisplayData(strGUID, inputByteData, out errorCode);
        }
    }
}
