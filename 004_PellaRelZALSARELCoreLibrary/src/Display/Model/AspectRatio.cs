/*
 * Bit flags for the aspect ratios a display offers, and a struct holding support, the set of
 * offered ratios and the current ratio.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Flags]
    public enum AspectRatioFlags : int
    {
        FourByThree = 0x1,
        SixteenByNine = 0x2,
        TwentyOneByNine = 0x4
    }
    public struct AspectRatio
    {
        public bool Supported;
        public AspectRatioFlags SupportedRatios;
        public AspectRatioFlags CurrentRatio;
    }
}
