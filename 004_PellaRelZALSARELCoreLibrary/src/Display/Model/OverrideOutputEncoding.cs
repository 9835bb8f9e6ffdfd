/*
 * Output encoding flags with one bit per option, from default through YCbCr 4:4:4; zero means not
 * supported.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Flags]
    public enum OverrideOutputEncoding : uint
    {
        ENC_NOT_SUPPORTED = 0x00000000,
        ENC_DEFAULT = 0x00000001,
        RGB = 0x00000002,
        YCBCR_420 = 0x00000004,
        YCBCR_422 = 0x00000008,
        YCBCR_444 = 0x00000010
    }
}
