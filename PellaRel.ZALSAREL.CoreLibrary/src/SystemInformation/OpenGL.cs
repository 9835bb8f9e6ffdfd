/*
 * Exposes a static GetVersion method that returns an empty string on every call.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    public static class OpenGL
    {
        private static string oglVersion = string.Empty;

        public static string GetVersion()
        {
            return string.Empty;
        }
    }
}
