/*
 * Shared display labels, operation-mode names, app-package image URIs and horizontal pixel widths
 * used to classify high resolutions.
 */
namespace IXROREL.CommonLibrary.Constants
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
        /// Appended to a display number string to mark a disabled display, so "2" becomes
        /// "2_disabled".
        /// </summary>
        public const string DisplayNumber_Disabled_Suffix = "_disabled";
        public const string IntelAdapterImagePath = "ms-appx:///Assets/en-us/Logo/Intel-logo-48x48-allwhite.png";
        public const string ColorSwatchPath = "ms-appx:///Assets/en-us/Content/color-swatch.png";
        public const string PrimaryAdapterImagePath = "ms-appx:///Assets/en-us/Icons/24px/Star.png";
        public const string DisabledAdapterImagePath = "ms-appx:///Assets/en-us/Icons/24px/No.png";
        public const string Display = "Display";


        //Resolutions 

        public const int i4KResolution = 3840;
        /// <summary>
        /// Widths are horizontal pixel counts: 5120 for 5K sits above 3840 for 4K, and each later
        /// constant is wider still.
        /// </summary>
        public const int i5KResolution = 5120;
        public const int i8KResolution16x9 = 7680; // 16:9 8K
        public const int i8KResoltuion16x10 = 8192; // 16:10 8K
        public const int i16KResolution1 = 15360; // 16:9 16K
        public const int i16KResolution2 = 16200; // 48:27 16K
        public const int i16KResolution3 = 16384; // 16:9 16K

    }
}
