/*
 * Members take implicit values from 0 in declaration order, so Unknown is 0 and each member is one
 * more than the one before it. Inserting or reordering a member shifts the value of every member
 * after it. This matters wherever the numeric value is stored or sent across a boundary.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// Bridge commands used between UI and BridgeLayer
    /// </summary>
    public enum BridgeCommand
    {
        /// <summary>
        /// Value 0, so it is also the value of any BridgeCommand field that was never assigned.
        /// </summary>
        Unknown,
        InitialBSTLoad,
        Get_All_InitializationFeatures,
        DRIVER_CUI_INFO, //Driver will call to get cui (control.exe) info
        UI_SUSPENDED,
        UI_RESUMED,
        Set_Localization,
        Log_IGCC_Version,
        Terminate_App,

        /*DSA/DU*/
        DSA_GetUpdates,
        /// <summary>
        /// Value 10; DSA_GetUpdates is 9, right after Terminate_App at 8.
        /// </summary>
        DSA_UpdateDriver,

        // Capture Commands
        CaptureSDK,
        /// <summary>
        /// Value 12; CaptureSDK is 11.
        /// </summary>
        CaptureStatus,

        /*Video*/
        Video_GetMediaFeatures,
        Video_AllSettings,
        Video_SCC,
        Video_TCC,
        Video_Sharpness,
        Video_SkinToneEnhancement,
        Video_NoiseReduction,
        Video_ContrastEnhancement,
        Video_FilmModeDetection,
        Video_InputRange,
        Video_SplitScreen,
        Video_IntelAdapterStatus,
        Video_IsAutoProcessingEnabled,

        /*Display*/
        Display_Info,
        /// <summary>
        /// Value 27; Display_Info is 26, after the thirteen Video commands numbered 13 to 25.
        /// </summary>
        Display_Set_Mode_Resolution,
        Display_Set_Mode_RefreshRate,
        Display_Set_Mode_Rotation,
        Display_Set_Scaling,
        Display_ColorBrightness,
        Display_ColorContrast,
        Display_ColorHueSaturation,
        Display_ColorYCbCr,
        Display_ColorAccuracy,
        Display_ColorDepth,
        Display_ColorFormat,
        Display_HueSatColorGamut,
        Display_Set_Adaptive_Sync,
        Display_Set_Adaptive_Sync_HighFPS,
        Display_Set_Adaptive_Sync_LowFPS,
        Display_Set_Display_Processing,
        Display_Set_Quantization_Range,
        Display_Set_Aspect_Ratio,
        Display_GeneralInfo,
        Display_Get_Custom_Scaling,
        Display_Set_Custom_Scaling,
        Display_CollageMode,
        Display_CollageModeYangra,
        Display_SetCollageBezelLegacy,
        Display_GetCollageBezelYangra,
        Display_SetCollageBezelYangra,
        /// <summary>
        /// Value 53.
        /// </summary>
        Identify_Monitors,
        Display_Detect,
        Display_Make_Primary,
        Display_Mirror_Primary,
        Display_Extend_Primary,
        Display_Toggle_Active_InActive,
        Display_Apply_New_Display_Positions,
        Add_Basic_Custom_Settings,
        Delete_Custom_Settings,
        Add_Advanced_Custom_Settings,

        /*System*/
        System_GetPlatformId,
        /// <summary>
        /// Value 64; System_GetPlatformId is 63, right after Add_Advanced_Custom_Settings at 62.
        /// </summary>
        System_GetPlatformInfo,

        /*HotKeys*/
        HotKey_Toggle,
        HotKey_GetKeys,
        HotKey_SetKeys,
        HotKey_Restore,

        /*Power*/
        Power_Panel_Self_Refresh,
        /// <summary>
        /// Value 70; Power_Panel_Self_Refresh is 69, after the HotKey commands at 65 to 68.
        /// </summary>
        Power_Select_Plan,
        Power_DPST,
        Power_Get_Enabled_Features,
        Power_Get_Supported_Features,
        Power_DPST_Level,
        Power_DPST_EPSM,
        Power_Get_Active_Plan,
        Power_Set_EBLG,
        Power_Set_DRRS,
        Power_Set_DRRS_Level,
        Power_AdaptiveBrightness,
        Power_Get_All_Initialization_Features,
        Power_Set_Lace,
        Power_RefreshGraphicsAdapterInfo,

        /*Support*/
        Support_GenerateCaptcha,
        /// <summary>
        /// Value 85; Support_GenerateCaptcha is 84, after the Power group ends at 83.
        /// </summary>
        Support_SpeakCaptcha,

         /*Preference General*/
        Preferences_GeneralSetting,

        //System Tray
        TRAY_ICON_TOGGLE,

        /*AdvancedSettings Feature*/
        GlobalSettings_Get,
        GlobalSettings_Set,

        /*Telemetry*/
        Telemetry_Info,
        /// <summary>
        /// Value 91; File_Operations after it is 92, the highest value.
        /// </summary>
        Telemetry_Write,

        /*IGFX Hub*/
        File_Operations,

    }
}
