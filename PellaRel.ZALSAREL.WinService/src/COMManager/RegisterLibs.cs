using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace PellaRel.ZALSAREL.WinService.COMManager
{
    /// <summary>
    /// P/Invoke declarations for the Oleaut32 type library registration functions; both return an
    /// HRESULT, where 0 means S_OK.
    /// </summary>
    public static class RegisterLibs
    {
        /// <summary>
        ///  Registration of the TypeLib with the Physical Location Object instance
        /// </summary>
        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 RegisterTypeLib(ITypeLib tlib, [MarshalAs(UnmanagedType.LPWStr)] string szFullPath, [MarshalAs(UnmanagedType.LPWStr)] string szHelpDir);

        /// <summary>
        ///  Un-Register of the TypeLib from the system
        /// </summary>
        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 UnRegisterTypeLib(ref Guid libID, ushort wVerMajor, ushort wVerMinor, int lcid, System.Runtime.InteropServices.ComTypes.SYSKIND syskind);
    }
}
