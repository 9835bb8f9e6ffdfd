/*
 * Holds int title ids for particular games, uint enums of D3D setting values, and a few processor
 * model strings. Some of these enums number the same choices differently from the int enums in
 * D3D10Model, so converting between them needs an explicit mapping rather than a cast.
 */
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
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
        public const int GTAV = 3;
        public const int FarCry5 = 675966;
    }

    public enum D3D_VERTICAL_SYNC : uint
    {
        CUSTOM_VSYNC_APPLICATION_CHOICE = 0,
        CUSTOM_VSYNC_ALWAYS_ON = 1,
        CUSTOM_VSYNC_ALWAYS_OFF = 2
    }

    public enum TEXTUREFILTER : uint
    {
        TRILINEAR_FILTER_PERFORMANCE = 0,
        TRILINEAR_FILTER_QUALITY = 1,
    };

    /// <summary>
    /// The level values equal those of AnisotropicFilterLevel (2, 4, 8 and 16 = 0x10), so those two
    /// convert by cast, and 0 leaves the choice to the application.
    /// </summary>
    [FlagsAttribute]
    public enum D3D_ANISOTROPIC_FILTERING : uint
    {
        CUSTOM_ANISOTROPIC_APPLICATION_CHOICE = 0,
        CUSTOM_ANISOTROPIC_2X = 0x00000002,
        CUSTOM_ANISOTROPIC_4X = 0x00000004,
        CUSTOM_ANISOTROPIC_8X = 0x00000008,
        CUSTOM_ANISOTROPIC_16X = 0x00000010,
    };

    public enum D3D_AT : uint
    {
        CUSTOM_AT_ENABLE = 1,
        CUSTOM_AT_DISABLE = 0
    };

    /// <summary>
    /// Polarity is the reverse of D3D_AT: here 0 enables and 1 disables.
    /// </summary>
    public enum D3D_AIL : uint
    {
        AIL_ENABLE = 0,
        AIL_DISABLE = 1
    };

    public enum SHARPENSTATE : uint
    {
        SHARPEN_DISABLE = 0,
        SHARPEN_ENABLE = 1
    };

    public enum NEGATIVE_LOD_BIAS_CLAMPING : uint
    {
        LOD_BIAS_CLAMPING_OFF = 0
    };

    public enum D3D_CMAA : uint
    {
        D3D_CMAA_SETTING_TURN_OFF = 0,
        D3D_CMAA_OVERRIDE_APPLICATION = 1,
        D3D_CMAA_ENHANCE_APPLICATION = 2
    }

    /// <summary>
    /// The 2x to 16x values equal their sample counts, while AntiAliasingTypes numbers its levels 1
    /// to 4, so MSAA_x4 (2) cast here becomes CUSTOM_MSAA_2X. 0 means the application chooses,
    /// which is distinct from DISABLED at 1.
    /// </summary>
    [FlagsAttribute]
    public enum D3D_MSAA : uint
    {
        CUSTOM_MSAA_APPLICATION_CHOICE = 0,
        CUSTOM_MSAA_DISABLED = 1,
        CUSTOM_MSAA_2X = 0x00000002,
        CUSTOM_MSAA_4X = 0x00000004,
        CUSTOM_MSAA_8X = 0x00000008,
        CUSTOM_MSAA_16X = 0x00000010,
    }

    public static class DXDBPlatformConstants
    {
        public const string i71185g7 = "i71185g7";
        public const string i71165g7 = "i71165g7";
        public const string i71160g7 = "i71160g7";
    }
}
