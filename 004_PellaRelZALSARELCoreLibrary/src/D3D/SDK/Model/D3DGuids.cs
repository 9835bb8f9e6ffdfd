/*
 * Holds command GUIDs as lowercase hyphenated strings, so callers must parse them or compare the
 * text without regard to case.
 */
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.SDK.Model
{
    public static class D3DGuids
    {
        public const string GUID_GET_GAME_SETTINGS = "6261ae9a-94bc-40a8-bdf1-17fbe883c77f";
        public const string GUID_GET_GLOBAL_GAME_SETTINGS = "e1e39d7a-c07c-4044-9ee7-e001849838e4";
        public const string GUID_SAVE_GAME_DATA = "17358675-8247-41cd-a2aa-a9da6d013cee";
        public const string GUID_SET_D3D_DISPLAYSHARPNESS = "479c804b-ebca-4bd0-998b-c08f0397036c";
    }
}
