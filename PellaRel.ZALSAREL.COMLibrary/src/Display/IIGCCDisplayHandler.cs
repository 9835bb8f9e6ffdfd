/*
 * Declares the dual COM interface for the display get and set calls, so clients can bind through
 * the vtable or through IDispatch.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.COMLibrary.Display
{
    [ComVisible(true)]
    [Guid("181cc149-cf53-4199-84b6-db872993fc4a")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IIGCCDisplayHandler
    {
        byte[] GetDisplayData(string strGUID, byte[] inputByteData, out int errorCode);
        byte[] SetDisplayData(string strGUID, byte[] inputByteData, out int errorCode);
    }
}
