/*
 * Carries the offline flag and package path read by detection and settings calls.
 */
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Game.Model
{
    public class AGS_OfflineReturnType
    {
        public bool IsOffline { get; set; }
        public string OfflinePackagePath { get; set; }
    }
}
