using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    /// <summary>
    /// Reads or writes one DWORD value of the driver's registry; the DWORD twin of
    /// CUI_ESC_REGISTRY_BINARY_ARGS.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct CUI_ESC_REGISTRY_DWORD_ARGS
    {
        public ushort Action;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string pwszValueName;
        public uint dwValue;
        public CUI_ESC_REG_LOC eLocation;
    }
}
