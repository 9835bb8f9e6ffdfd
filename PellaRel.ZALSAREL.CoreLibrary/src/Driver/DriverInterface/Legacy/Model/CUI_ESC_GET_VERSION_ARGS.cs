using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    /// <summary>
    /// Answer of the version escape: the escape and file versions that every later escape header
    /// carries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CUI_ESC_GET_VERSION_ARGS
    {
        public ushort EscapeVersion;
        public ushort FileVersion;
    }
}
