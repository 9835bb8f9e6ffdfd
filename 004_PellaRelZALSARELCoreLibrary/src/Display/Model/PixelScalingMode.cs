/*
 * Pixel scaling choice: disabled at zero, integer scaling, or nearest-neighbor.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum PixelScalingMode : uint
    {
        Disable = 0x00,
        IntegerScaling = 0x01,
        NearestNeighbor = 0x02
    }
}
