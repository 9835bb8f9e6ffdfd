using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Input of SetDisplayColorYCbCr: 4 + 4 = 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKSetDisplayYCbCr
    {
        /// <summary>
        /// The Display id, above zero
        /// </summary>
        public int DisplayUID;

        /// <summary>
        /// 1 enables YCbCr, any other value disables it
        /// </summary>
        public int Value;
    }
}
