/*
 * Command name strings for the system handler area.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.System.Model
{
    public static class SystemHandlerData
    {
        /// <summary>
        /// The value is GetDriverVersion, which differs from the constant's name.
        /// </summary>
        public const string GetGFXDriverVersions = "GetDriverVersion";
        public const string GetAdapters = "GetAdapters";
    }
}
