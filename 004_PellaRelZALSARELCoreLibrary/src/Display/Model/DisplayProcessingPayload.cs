/*
 * Serializable pair of flags saying whether display processing is supported and whether it is
 * enabled.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class DisplayProcessingPayload
    {
        public bool Supported { get; set; }

        public bool Enabled { get; set; }
    }
}
