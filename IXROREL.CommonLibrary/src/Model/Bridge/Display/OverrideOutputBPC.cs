/*
 * Bit flags for bits per color that can combine, e.g. BPC_8 | BPC_10 is 0x0C.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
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
