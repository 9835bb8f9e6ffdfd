/*
 * Reads the "EnableHotKeys" DWORD through RegistryService.GetRegDriverInfo and returns it as an
 * int. What a missing entry yields depends on that method.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using Microsoft.Win32;

namespace IGCC.PellaRel.CoreLibrary.Customization
{
    public class SystemCustomization
    {
        public static int EnableHotKeysValueInRegistry()
        {
            int Value = 0;
            Value = RegistryService.GetRegDriverInfo<Int32>("EnableHotKeys", RegistryValueKind.DWord);
            return Value;
        }
    }
}
