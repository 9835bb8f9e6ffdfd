/*
 * Defines payload kinds and an interface exposing a payload's kind and target device id.
 */
namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    public enum DisplayPayloadType
    {
        Resolution,
        RefreshRate,
        Orientation,
        Scaling,
        Brightness,
        Contrast,
        HueSaturation,
        YCbCr,
        Generic,
        AdpativeSync,
        DisplayProcessing,
        QuantizationRange,
        AspectRatio,
        ColorAccuracy,
        CustomScaling,
        AdpativeSyncHighFPS,
        AdpativeSyncLowFPS,
        HueSaturationColorGamut,
        ColorFormat,
        ColorDepth
    }

    /// <summary>
    /// Both properties are getters only, so consumers read Type and DeviceId but cannot set them
    /// through this interface.
    /// </summary>
    public interface IDisplayPayload
    {
        DisplayPayloadType Type { get; }
        string DeviceId { get; }
    }
}
