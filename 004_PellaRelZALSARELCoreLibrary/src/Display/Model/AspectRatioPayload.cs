/*
 * Serializable data holder for a support flag plus the current ratio and the supported ratios,
 * both typed AspectRatioFlags.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class AspectRatioPayload
    {
        public bool Supported { get; set; }

        public AspectRatioFlags CurrentRatio { get; set; }

        public AspectRatioFlags SupportedRatios { get; set; }
    }
}
