/*
 * Byte-packed sequential struct carrying a single adapter LUID as marshalled input to native code.
 */
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.SDK.Model
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct InputDataD3DGlobalSettings
    {
        public LUID luid;
    }
}
