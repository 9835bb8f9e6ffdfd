/*
 * Refresh rate kind: none at zero, fractional at 1, or integer at 2.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum RefreshRateType : uint
    {
        RRNone = 0x00,
        // Fractional, 60 -> 59.97 and 24 -> 23.97
        RRFractional = 0x01,
        RRInteger = 0x2
    }
}
