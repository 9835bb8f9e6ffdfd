namespace PellaRel.ZALSAREL.CoreLibrary.SDKHandler.Display.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using PellaRel.ZALSAREL.CoreLibrary.Display.Model;

    /// <summary>
    /// The Payload for Display collection sent from frontEnd
    /// </summary>
    [Serializable]
    public sealed class DisplayPayloadCollection
    {
        /// <summary>
        /// Gets or sets a value indicating whether display is available
        /// </summary>
        public bool DisplayAvailable { get; set; }

        /// <summary>
        /// Gets or sets the collection of display payload.
        /// </summary>
        public List<DisplayPayload> DisplayPayloads { get; set; }
    }

    /// <summary>
    /// Payload for display objects sent from front end.
    /// </summary>
    [Serializable]
    public sealed class DisplayPayload
    {
        /// <summary>
        /// Gets or sets the unique display identity.
        /// </summary>
        public uint DeviceGUID { get; set; }

        /// <summary>
        /// Gets or sets the base Display Id and should pass this for display Changes
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display device is primary
        /// </summary>
        public bool Primary { get; set; }

        /// <summary>
        /// Gets or sets the Display Adapter Name
        /// </summary>
        public string AdapterName { get; set; }

        /// <summary>
        /// Gets or sets the Display Monitor Name
        /// </summary>
        public string MonitorName { get; set; }

        /// <summary>
        /// Gets or sets the windows OS Device ID
        /// </summary>
        public string OSDeviceID { get; set; }

        /// <summary>
        /// Gets or sets the Display OS name
        /// </summary>
        public string OSDeviceName { get; set; }

        /// <summary>
        /// Gets or sets the HW Vendor ID
        /// </summary>
        public string HWVendorID { get; set; }

        /// <summary>
        /// Gets or sets the HW Device Id
        /// </summary>
        public string HWDeviceID { get; set; }

        /// <summary>
        /// Gets or sets the HW Revision ID
        /// </summary>
        public string HWRevisionID { get; set; }

        /// <summary>
        /// Gets or sets list of supported modes for a display
        /// </summary>
        public List<DisplayModePayload> Modes { get; set; }

        /// <summary>
        /// Gets or sets current Display mode
        /// </summary>
        public DisplayModePayload CurrentDisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the Display monitor type as literal
        /// </summary>
        public string MonitorType { get; set; }

        /// <summary>
        /// Gets or sets the X position of the display
        /// </summary>
        public int XPosition { get; set; }

        /// <summary>
        /// Gets or sets the Y position of the display
        /// </summary>
        public int YPosition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display device is removable
        /// </summary>
        public bool Removable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display device is active
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display device is wireless
        /// </summary>
        public bool Wireless { get; set; }

        /// <summary>
        /// Gets or sets the Operational mode of the display
        /// </summary>
        public string OpMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display device is custom
        /// </summary>
        public bool IsCustom { get; set; }

        /// <summary>
        /// Gets or sets the Adaptive sync related information
        /// </summary>
        public AdaptiveSyncPayload AdaptiveSync { get; set; }

        /// <summary>
        /// Gets or sets the display processing related info
        /// </summary>
        public DisplayProcessingPayload DisplayProcessing { get; set; }

        /// <summary>
        /// Gets or sets the Quantization range info
        /// </summary>
        public QuantizationRangePayload QuantizationRange { get; set; }

        /// <summary>
        /// Gets or sets the Aspect ratio info
        /// </summary>
        public AspectRatioPayload AspectRatio { get; set; }

        /// <summary>
        /// Gets or sets the device core name
        /// </summary>
        public string Core { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device is a intel adapter
        /// </summary>
        public bool IntelAdapter { get; set; }

        /// <summary>
        /// Gets or sets the max image size
        /// </summary>
        public ImageSize ImageSize { get; set; }

        /// <summary>
        /// Gets or sets the Display Max Power Saving mode
        /// </summary>
        public PowerManagementSupport PowerManagementSupport { get; set; }

        /// <summary>
        /// Gets or sets the Color Feature Data
        /// </summary>
        public DisplayColorFeatureData ColorFeatures { get; set; }
    }

    /// <summary>
    /// Payload from front end for display mode.
    /// </summary>
    [Serializable]
    public sealed class DisplayModePayload
    {
        /// <summary>
        /// Gets or sets the display device name
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the width of the mode
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the mode
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the refresh rate of the mode
        /// </summary>
        public int RefreshRate { get; set; }

        /// <summary>
        /// Gets or sets the refresh rate label
        /// </summary>
        public string RefreshRateLabel { get; set; }

        /// <summary>
        /// Gets or sets the rotation of the mode
        /// </summary>
        public DCRotation Orientation { get; set; }

        /// <summary>
        /// Gets or sets the scaling value e.g GPU or Display
        /// </summary>
        public DCScaling Scaling { get; set; }

        /// <summary>
        /// Gets or sets the display flags from the hardware
        /// </summary>
        public int DisplayFlags { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the mode is Portrait or not
        /// </summary>
        public bool PortraitMode { get; set; }

        /// <summary>
        /// Gets or sets the supported scaling
        /// </summary>
        public ScalingType SupportedScaling { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether custom mode is supported or not.
        /// </summary>
        public bool IsCustom { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display mode is interlaced
        /// </summary>
        public bool Interlaced { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the mode is recommended
        /// </summary>
        public bool IsRecommended { get; set; }

        /// <summary>
        /// The string representation of the object.
        /// </summary>
        /// <returns>The object in string representation</returns>
        public override string ToString()
        {
            // Formats only the resolution, for example Width 1920 and Height 1080 give "1920 x
            // 1080". Invariant culture keeps the digits the same whatever culture the process runs
            // under. Refresh rate, orientation, scaling, interlacing and flags are left out, so
            // two modes that differ only in those fields give the same text. Anything that
            // compares, groups or looks up modes by this string will treat such modes as one.
            // Negative sizes print with a leading minus sign, and zero prints as "0".
            return this.Width.ToString(CultureInfo.InvariantCulture) + " x " + this.Height.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Adaptive sync payload as a response to the front end for the collection
    /// </summary>
    [Serializable]
    public sealed class AdaptiveSyncPayload
    {
        /// <summary>
        /// Gets or sets the Adaptive sync values
        /// </summary>
        public AdaptiveSync Values { get; set; }
    }

    /// <summary>
    /// Display processing response that is sent as response to the frontEnd
    /// </summary>
    [Serializable]
    public sealed class DisplayProcessingPayload
    {
        /// <summary>
        /// Gets or sets a value indicating whether display processing is supported or not
        /// </summary>
        public bool Supported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether display processing is enabled or disabled
        /// </summary>
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// Quantization related info sent as response.
    /// </summary>
    [Serializable]
    public sealed class QuantizationRangePayload
    {
        /// <summary>
        /// Gets or sets a value indicating whether QRange is supported or not
        /// </summary>
        public bool Supported { get; set; }

        /// <summary>
        /// Gets or sets the current QRange selected
        /// </summary>
        public QRange CurrentQRange { get; set; }
    }

    /// <summary>
    /// Aspect ratio related info sent as a response.
    /// </summary>
    [Serializable]
    public sealed class AspectRatioPayload
    {
        /// <summary>
        /// Gets or sets a value indicating whether the aspect ratio is supported or not.
        /// </summary>
        public bool Supported { get; set; }

        /// <summary>
        /// Gets  or sets the current aspect ratio.
        /// </summary>
        public AspectRatioFlags CurrentRatio { get; set; }

        /// <summary>
        /// Gets or sets the supported aspect ratios.
        /// </summary>
        public AspectRatioFlags SupportedRatios { get; set; }
    }

    /// <summary>
    /// Image Size info ready for the front end
    /// </summary>
    [Serializable]
    public sealed class ImageSize
    {
        /// <summary>
        /// Gets or sets the max horizontal size for the monitor
        /// </summary>
        public string MaxHorizontalSize { get; set; }

        /// <summary>
        /// Gets or sets the max vertical size for the monitor
        /// </summary>
        public string MaxVerticalSize { get; set; }
    }

    /// <summary>
    /// Power management support information.
    /// </summary>
    [Serializable]
    public sealed class PowerManagementSupport
    {
        /// <summary>
        /// Gets or sets a value indicating whether the device supports Standby Mode or not
        /// </summary>
        public bool StandbyMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device supports Suspend mode or not
        /// </summary>
        public bool SuspendMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device supports Active Off mode or not
        /// </summary>
        public bool ActiveOffMode { get; set; }
    }
}
