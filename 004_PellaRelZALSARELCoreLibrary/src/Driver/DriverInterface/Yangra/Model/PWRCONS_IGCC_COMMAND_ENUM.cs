/*
 * Command codes 0, 1 and 2 (register, trigger, unregister), stored as 32-bit values.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    [Flags]
    public enum PWRCONS_IGCC_COMMAND_ENUM : uint
    {
        IGCC_COMMAND_REGISTER = 0,
        IGCC_COMMAND_TRIGGER,
        IGCC_COMMAND_UNREGISTER
    }
}
