/*
 * Names driver settings as ints numbered from None = 0, so AsyncCompute is 6.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    public enum ApplyDriverSettings
    {
        None = 0,
        PixelScaling,
        AdaptiveSync,
        AdaptiveSyncHighFPS,
        AdaptiveSyncLowFPS,
        CFPS,
        AsyncCompute
    }
}
