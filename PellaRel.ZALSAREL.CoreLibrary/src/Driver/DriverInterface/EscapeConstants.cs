using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// Status values shared by the escape calls.
    /// </summary>
    public static class EscapeConstants
    {
        /// <summary>
        /// The status an escape returns when the driver handled it.
        /// </summary>
        public const NativeMethods.NTStatus EscapeSuccess = NativeMethods.NTStatus.Success;
    }
}
