using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Result of a sharpness set: the driver status (-1 when the input was refused) and a message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SDKSetDisplaySharpnessReturn
    {
        /// <summary>
        /// The status the driver returned, or -1
        /// </summary>
        public int Status;

        /// <summary>
        /// Why the input was refused, if it was
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Error;
    }
}
