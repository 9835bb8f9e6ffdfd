/*
 * Serializable data holder with three flags: whether the feature is supported, its current status,
 * and whether a reboot is required.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class ASyncComputePayload : System.Object
    {
        public ASyncComputePayload() : base() { }

        public bool Supported { get; set; }

        public bool Status { get; set; }
        public bool RebootRequired { get; set; }
    }
}
