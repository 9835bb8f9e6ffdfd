using Microsoft.Win32;
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using PellaRel.ZALSAREL.CoreLibrary.Registry;

namespace PellaRel.ZALSAREL.CoreLibrary.Customization
{
    /// <summary>
    /// Display behaviour customized through the graphics driver key.
    /// </summary>
    public static class DisplayCustomization
    {
        /// <summary>
        /// True when the driver key's DisableRotation DWORD is set to a non-zero value.
        /// </summary>
        public static bool DisableRotation()
        {
            return RegistryService.GetRegDriverInfo<int>(DataConstants.REG_SUBKEY_DisableRotation, RegistryValueKind.DWord) > 0;
        }
    }
}
