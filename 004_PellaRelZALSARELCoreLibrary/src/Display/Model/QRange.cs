/*
 * Quantization range choice: default at zero, limited, or full.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{    
    public enum QRange
    {
            Default = 0,
            Limited = 1,
            Full = 2
    }
}
