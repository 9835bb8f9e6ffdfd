using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    //This enum is being used in maintaining Color Depth and Color Format option enable/disble in case of input source like HDMI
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
