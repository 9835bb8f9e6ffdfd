using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Constants
{
    /// <summary>
    /// Return value for the UWP API from the COM Library.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct ReturnData
    {
        /// <summary>
        /// The return value.
        /// </summary>
        public Int32 Code;
    }
}
