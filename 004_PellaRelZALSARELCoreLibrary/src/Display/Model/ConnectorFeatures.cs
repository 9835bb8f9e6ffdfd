/*
 * Groups one connector's display processing, adaptive sync, quantization range and aspect ratio
 * states.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct ConnectorFeatures
    {
        public DisplayProcessing displayProcessing;
        public AdaptiveSync adaptiveSync;
        public QuantizationRange quantizationRange;
        public AspectRatio aspectRatio;
    }
}
