/*
 * None is 0 and the default; AsyncCompute is 6.
 */
namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    public enum ApplyDriverSettings
    {
        None,
        PixelScaling,
        AdaptiveSync,
        AdaptiveSyncHighFPS,
        AdaptiveSyncLowFPS,
        CFPS,
        AsyncCompute
    }
}
