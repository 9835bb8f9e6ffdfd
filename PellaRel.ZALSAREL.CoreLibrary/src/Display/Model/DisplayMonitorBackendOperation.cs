namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// The colour setting a DisplayColorTable row holds (its SubType).
    /// </summary>
    public enum DisplayMonitorBackendOperation
    {
        Saturation = 0,
        HueValue = 1,
        ColorGamutExpansionLevel = 2,
        YCbCrValue = 3
    }
}
