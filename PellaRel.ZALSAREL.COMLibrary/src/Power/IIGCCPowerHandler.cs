/*
 * Declares the dual COM interface for the power get and set calls, callable through the vtable or
 * through IDispatch.
 */
using System;
using System.Runtime.InteropServices;


namespace PellaRel.ZALSAREL.COMLibrary.Power
{
    [ComVisible(true)]
    [Guid("3e3df1fc-fbfc-4c3a-a145-b50d5c6dff68")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IIGCCPowerHandler
    {
        byte[] GetPowerData(string strGUID, byte[] inputByteData, out int errorCode);
        byte[] SetPowerData(string strGUID, byte[] inputByteData, out int errorCode);
    }
}
