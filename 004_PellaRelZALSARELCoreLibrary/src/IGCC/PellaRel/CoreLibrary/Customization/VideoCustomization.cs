/*
 * Exposes the OEM values "EnableSTE" and "EnableACE". Each is returned unchanged from
 * OEMExtension.GetOEMCustomizationValue, the same lookup that PowerCustomization uses for
 * "PSRDisableInAC".
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using Microsoft.Win32;
using System.Management;
using System.Windows;
using PellaRel.ZALSAREL.CoreLibrary.Registry;

namespace IGCC.PellaRel.CoreLibrary.Customization
{
    public class VideoCustomization
    {
        public static int EnableSTEValueInRegistry()
        {
            int Value = OEMExtension.GetOEMCustomizationValue("EnableSTE");
            return Value;
        }

        public static int EnableACEValueInRegistry()
        {
            int Value = OEMExtension.GetOEMCustomizationValue("EnableACE");
            return Value;
        }
    }
}
