/*
 * Serializable output format state: the supported BPC and encoding values beside the current ones,
 * with each pair sharing one enum type.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class OverrideOutputFormatPayload
    {
        public OverrideOutputBPC SupportedBPC { get; set; }
        public OverrideOutputEncoding SupportedEncoding { get; set; }
        public OverrideOutputBPC OutputBPC { get; set; }
        public OverrideOutputEncoding OutputEncoding { get; set; }
    }
}
