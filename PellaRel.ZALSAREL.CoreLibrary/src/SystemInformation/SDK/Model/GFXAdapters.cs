using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK.Model
{
    /// <summary>
    /// The packed record of the graphics adapters: their number, then 50 fixed slots of which the
    /// first AdapterCount are filled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct GFXAdapters
    {
        public int AdapterCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)] public GFXAdapter[] Adapters;
    }
}
