/*
 * Bit masks for AVI frame information values; the two 16-bit masks select the same low field.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    using System;

    public static class HDMIDataYangra
    {
        #region Constants

        public const UInt32 AVIFRAMEINFO_CURRENT_VALUE_MASK = 0xFFFF;
        public const UInt32 AVIFRAME_INFO_QUANTIZATION_RANGE_MASK = 0xFFFF; //1111 1111 1111 1111b
        /// <summary>
        /// 0x70000 sets bits 16 to 18, just above the 16-bit masks, so ANDing with it keeps only
        /// those three bits.
        /// </summary>
        public const UInt32 AVIFRAME_INFO_PAR_SUPPORTED_VALUES = 0x70000;   //0111 0000 0000 0000 0000b

        #endregion Constants

    }
}
