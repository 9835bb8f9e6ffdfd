/*
 * Validation check flags with one bit each, from 0x01 to 0x10, that can be combined; no member
 * equals zero.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Flags]
    public enum ModeValidationType : int
    {
        NoModeValidation = 0x01,
        CheckMinMaxSize = 0x02,
        CheckDriverSupport = 0x04,
        CheckCustomMode = 0x08,
        CheckRefreshRateSupport = 0x10
    }
}
