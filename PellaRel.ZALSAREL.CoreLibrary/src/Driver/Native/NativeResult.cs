namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// Results of the display configuration calls under the names DisplayManager compares with.
    /// </summary>
    public static class NativeResult
    {
        public const NativeMethods.WinError Succeed = NativeMethods.WinError.Success;
    }
}
