using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Answer of the DD_ESC_GET_VERSION escape: the escape and file versions that every later
    /// escape header carries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DD_CUI_ESC_GET_VERSION_ARGS
    {
        public ushort EscapeVer;
        public ushort FileVer;
    }
}
