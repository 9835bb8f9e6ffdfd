/*
 * Dual COM interface that exchanges 3D data as byte arrays selected by a GUID string, returning a
 * status through errorCode.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.COMLibrary.D3D
{
    [ComVisible(true)]
    [Guid("ee1f5e8e-31a5-47a3-8cb0-4f1b690d42ca")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IIGCCD3DHandler
    {
        byte[] GetD3DData(string strGUID, byte[] inputByteData, out int errorCode);
        byte[] SetD3DData(string strGUID, byte[] inputByteData, out int errorCode);
    }
}
