namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    /// <summary>
    /// Values of the one-byte support and enable flags in the colour escape arguments.
    /// </summary>
    public static class OverrideDataLegacy
    {
        public const byte COMMON_ESC_IS_NOT_SUPPORTED = 0;
        public const byte COMMON_ESC_IS_SUPPORTED = 1;
        public const byte COMMON_ESC_IS_ENABLED = 1;
    }
}
