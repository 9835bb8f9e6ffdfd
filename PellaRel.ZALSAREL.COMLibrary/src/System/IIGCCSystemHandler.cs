/*
 * Declares the dual COM interface for the system get and set calls, so clients can bind through
 * the vtable or through IDispatch.
 */
using System;
using System.Runtime.InteropServices;


namespace PellaRel.ZALSAREL.COMLibrary.System
{
    [ComVisible(true)]
    [Guid("2249c636-e550-4c7b-8588-ef8deed2a027")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IIGCCSystemHandler
    {
        byte[] GetSystemData(string strGUID, byte[] inputByteData, out int errorCode);
        byte[] SetSystemData(string strGUID, byte[] inputByteData, out int errorCode);
    }
}
