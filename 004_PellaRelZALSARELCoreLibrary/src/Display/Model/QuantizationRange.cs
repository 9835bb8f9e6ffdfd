/*
 * A support flag plus the display's current quantization range.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct QuantizationRange
    {
        public bool Supported;
        public QRange CurrentQRange;
    }
}
