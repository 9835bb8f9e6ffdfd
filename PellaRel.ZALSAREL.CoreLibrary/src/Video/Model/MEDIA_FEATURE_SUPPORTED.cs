/*
 * Bit flags for video features, combined with bitwise OR into a single uint mask.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model
{
    [Flags]
    public enum MEDIA_FEATURE_SUPPORTED : uint
    {
        VIDEO_CVT = 1 << 0,
        /// <summary>
        /// Bit 1 is unassigned, so FMD is 4.
        /// </summary>
        VIDEO_FMD = 1 << 2,
        VIDEO_NOISE = 1 << 3,
        VIDEO_PROCAMP = 1 << 4,
        VIDEO_NLAS = 1 << 5,
        VIDEO_SHARPNESS = 1 << 6,
        VIDEO_TCC = 1 << 7,
        VIDEO_STE = 1 << 8,
        VIDEO_ACE = 1 << 9,
        VIDEO_IS = 1 << 10,
        VIDEO_GC = 1 << 11,
        VIDEO_GE = 1 << 12
    }
}
