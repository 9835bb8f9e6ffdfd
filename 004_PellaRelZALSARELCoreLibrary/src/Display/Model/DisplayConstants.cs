/*
 * Shared string constants for display names, connector and operation-mode labels and an
 * app-package image path, so code that compares these strings uses one spelling.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public static class DisplayConstants
    {
        public const string Built_In_Display_Name = "Built-In Display";
        public const string HDMI_Display = "Hdmi";
        public const string Internal_Display = "Internal";
        public const string Gen11_Display = "Gen11";
        public const string Clone_OpMode_Display = "Clone";
        public const string Extend_OpMode_Display = "Extend";
        public const string Disable_OpMode_Display = "Disable";
        /// <summary>
        /// The ms-appx scheme resolves against the app package, so the image must ship at this
        /// path.
        /// </summary>
        public const string IntelAdapterImagePath = "ms-appx:///Assets/en-us/Icons/24px/Display_Splash_Logo.png";
        public const string Display = "Display";
    }
}
