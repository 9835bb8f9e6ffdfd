/*
 * Serializable set of three flags telling which of the standby, suspend and active-off modes are
 * supported.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class PowerManagementSupport
    {
        public bool StandbyMode { get; set; }

        public bool SuspendMode { get; set; }

        public bool ActiveOffMode { get; set; }
    }
}
