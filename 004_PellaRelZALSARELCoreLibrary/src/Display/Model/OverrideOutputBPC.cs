/*
 * Bits-per-color flags with one bit per option, from default up to 12; zero means not supported.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Flags]
    public enum OverrideOutputBPC : uint
    {
        BPC_NOT_SUPPORTED = 0x00000000,
        BPC_DEFAULT = 0x00000001,
        BPC_6 = 0x00000002,
        BPC_8 = 0x00000004,
        BPC_10 = 0x00000008,
        BPC_12 = 0x00000010
    }
}
