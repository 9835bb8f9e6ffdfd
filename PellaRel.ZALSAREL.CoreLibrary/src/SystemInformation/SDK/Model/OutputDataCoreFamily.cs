using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK.Model
{
    /// <summary>
    /// The graphics core family's name as a fixed 260-character Unicode string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct OutputDataCoreFamily
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string Family;
    }
}
