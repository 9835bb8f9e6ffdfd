/*
 * Serializable pair of a support flag and the current QRange value.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class QuantizationRangePayload
    {
        public bool Supported { get; set; }

        public QRange CurrentQRange { get; set; }
    }
}
