namespace IXROREL.CommonLibrary.Flags
{
    /// <summary>
    ///     This class contains Common code enable and disable flags.
    /// </summary>
    public static class Enable
    {
        /// <summary>
        /// This flag will disable capture from the build.
        /// </summary>
        public const bool bCaptureEnabled = false;

        /// <summary>
        /// This flag enables capping at 60 bit rate for HDMI Out Video on PPV
        /// </summary>
        public const bool bCapBitrateAt60Enabled = false;

        /// <summary>
        /// Survey flag to enable/disable survey
        /// </summary>
        public const bool bSurveyEnabled = false;

        /// <summary>
        /// Flag to use kache servers to check beta build survey validity
        /// </summary>
        public const bool bUseBetaSurvey = false;

        /// <summary>
        /// Flag to allow DSA Notification alert dialog.
        /// </summary>
        public const bool bDSANotificationEnabled = false;

        /// <summary>
        /// Flag to enable CFPS
        /// </summary>
        public const bool bCFPSEnable = true;

        /// <summary>
        ///  Flag to enable in stream FPS overlay.
        /// </summary>
        public const bool bISFEnabled = true;

        /// <summary>
        ///     This flag will disable igt (in game toolkit) from the build.
        /// </summary>
        public const bool bIGTEnabled = false;

        /// <summary>
        /// If flag is enabled and system has single display adapter, this flag will enforce IGCC to always display adapter selection widget
        /// </summary>
        public const bool bAlwaysShowAdapter = false;

        /// <summary>
        /// This flag will disable Light Mode support from the build.
        /// </summary>
        public const bool bLightModeSupported = false;

        /// <summary>
        /// This flag will allow us to create custom themes.
        /// </summary>
        public const bool bIsCustomThemesEnabled = false;

        /// <summary>
        /// Feature flag for Bezel
        /// </summary>
        public const bool bBezelEnabled = true;

        /// <summary>
        /// Flag for Yangra Bezel.
        /// </summary>
        public const bool bBezelYangraEnabled = true;

        /// <summary>
        ///Flag to enable display color overrides
        /// </summary>
        public const bool bColorOverridesEnabled = true;

        /// <summary>
        /// Flag to enable Capture control from system tray
        /// </summary>
        public const bool bEnableCaptureInSystray = false;

        /// <summary>
        /// These are const, so their values are copied into callers at compile time; changing one
        /// requires rebuilding every assembly that reads it.
        /// </summary>
        public const bool bBetaApp = false;       
        
    }
}
