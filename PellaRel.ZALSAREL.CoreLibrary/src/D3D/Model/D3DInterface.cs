using System;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// Bit flags: 2x = 2, 4x = 4, 8x = 8, 16x = 16. Zero leaves the choice to the application.
    /// </summary>
    [Flags]
    public enum D3D_MSAA : uint
    {
        CUSTOM_MSAA_APPLICATION_CHOICE = 0,
        CUSTOM_MSAA_DISABLED = 1,
        CUSTOM_MSAA_2X = (1 << 1),
        CUSTOM_MSAA_4X = (1 << 2),
        CUSTOM_MSAA_8X = (1 << 3),
        CUSTOM_MSAA_16X = (1 << 4),
    }

    public enum D3D_VERTICAL_SYNC : uint
    {
        CUSTOM_VSYNC_APPLICATION_CHOICE = 0,
        CUSTOM_VSYNC_ALWAYS_ON,
        CUSTOM_VSYNC_ALWAYS_OFF
    }

    [Flags]
    public enum D3D_ANISOTROPIC_FILTERING : uint
    {
        CUSTOM_ANISOTROPIC_APPLICATION_CHOICE = 0,
        /// <summary>
        /// Each level's value equals its sample count, so 16X is 16.
        /// </summary>
        CUSTOM_ANISOTROPIC_2X = 2,
        CUSTOM_ANISOTROPIC_4X = 4,
        CUSTOM_ANISOTROPIC_8X = 8,
        CUSTOM_ANISOTROPIC_16X = 16
    }

    public enum SHARPENSTATE: uint
    {
        SHARPEN_DISABLE,
        SHARPEN_ENABLE
    }

    public enum D3D_AIL : uint
    {
        AIL_ENABLE,
        AIL_DISABLE
    }

    public enum TEXTUREFILTER : uint
    {
        TRILINEAR_FILTER_PERFORMANCE,
        TRILINEAR_FILTER_QUALITY
    }

    public enum NEGATIVE_LOD_BIAS_CLAMPING : uint
    {
        LOD_BIAS_CLAMPING_OFF,
    }

    // Driver is changed from 1-Enable (2-disable in previous) to 0-Enable(1-disable in previous) to align with new min. requirement of having 
    // TriggerAppEnableDisableAntiAliasingOverride as 1ull << 11 and TriggerAppEnableDisableAntiAliasingOverride as 1ull << 0
    // As the other unified settings(SetAnisotropicFiltering, SetVerticalSync and SetMSAA) were already supporting 0-enable(referred as default), it was not an issue.
    // Hence, dynamic change was added to map these values in DXDB code from 0-disable to 1-enable and so on.
    public enum D3D_AT : uint
    {
        /// <summary>
        /// Here 1 means enable and 0 means disable; the note above says DXDB code remaps these
        /// values.
        /// </summary>
        CUSTOM_AT_ENABLE = 1,
        CUSTOM_AT_DISABLE = 0,
    }

    public enum D3D_CMAA : uint
    {
        D3D_CMAA_SETTING_TURN_OFF = 0,
        D3D_CMAA_OVERRIDE_APPLICATION = 1,// Force ON
        D3D_CMAA_ENHANCE_APPLICATION = 2,// Anti-Aliasing ON
    }

    [Serializable]
    [Flags]
    public enum TextureFilterMode
    {
        /// <summary>
        /// Tied to TEXTUREFILTER, so Performance is 0 and Quality is 1.
        /// </summary>
        Performance = (int)TEXTUREFILTER.TRILINEAR_FILTER_PERFORMANCE,
        Quality = (int)TEXTUREFILTER.TRILINEAR_FILTER_QUALITY,
        /// <summary>
        /// Default aliases Performance, so it also has value 0.
        /// </summary>
        Default = Performance
    }

    [Serializable]
    [Flags]
    public enum SharpeningFilterMode
    {
        Performance = (int)SHARPENSTATE.SHARPEN_DISABLE,
        Quality = (int)SHARPENSTATE.SHARPEN_ENABLE,
        /// <summary>
        /// Default is sharpening on, which is 1.
        /// </summary>
        Default = Quality
    }

    public static class DXDBGamesConstantTitleIds
    {
        public const int CSGO = 642078;
        public const int RocketLeague = 236676;
        public const int Fortnite = 641893;
        public const int WorldOfWarcraft = 626536;
        public const int ArkhamOrigins = 3959;
        public const int BattleField5 = 692586;
        public const int BattleField1 = 656204;
        public const int ShadowOfTombRaider = 688656;
        public const int WorldOfTanks = 631404;
        public const int Civ6 = 656622;
        //GTAV title id is hardcoded in isf-control-panel
        public const int GTAV = 3;
        public const int FarCry5 = 675966;
    }

    public static class DXDBPlatformConstants
    {
        public const string i71185g7 = "i71185g7";
        public const string i71165g7 = "i71165g7";
        public const string i71160g7 = "i71160g7";
    }

    /// <summary>
    /// AlwaysOff is 0, so a HasFlag test for it is always true. Compare with == instead.
    /// </summary>
    [Flags]
    public enum AntiAliasing
    {
        AlwaysOff = 0,
        AlwaysOn = 1,
        ApplicationControlled = 2,
        Default = AlwaysOff
    }

    [Flags]
    public enum AnisotropicFiltering
    {
        AlwaysOff = 0,
        AlwaysOn = 1,
        ApplicationControlled = 2,
        Default = ApplicationControlled
    }

    [Serializable]
    [Flags]
    public enum AnisotropicFilterLevel
    {
        Two = 2,
        Four = 4,
        Eight = 8,
        Sixteen = 16,
        /// <summary>
        /// Default aliases Two, so it has the same value, 2.
        /// </summary>
        Default = Two
    }

    [Serializable]
    [Flags]
    public enum AntiAliasingTypes
    {
        /// <summary>
        /// These are sequential indexes (0 to 4), not bit values, despite the Flags attribute;
        /// MSAA_x8 = 3 overlaps x2 | x4.
        /// </summary>
        CMAA = 0,
        MSAA_x2 = 1,
        MSAA_x4 = 2,
        MSAA_x8 = 3,
        MSAA_x16 = 4,
        Default = 0
    }

}
