/*
 * Declares the dual COM interface behind CallIGCC: two echo methods, plus one that returns a plain
 * Object.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.COMLibrary
{
    [ComVisible(true)]
	[Guid("778e46ae-e318-437e-8fc4-09a73d397ea9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICallIGCC
	{
        int PingInt(int iValue);
        string PingString(string sValue);

        Object CallObjectFunction();
    }
}
