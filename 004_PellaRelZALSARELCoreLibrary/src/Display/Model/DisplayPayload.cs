/*
 * Serializable snapshot of one display: OS and hardware identifiers, adapter and monitor names,
 * its list of modes and current mode, its desktop position and its connection flags. It also holds
 * the feature payloads defined alongside it, such as adaptive sync, quantization range, aspect
 * ratio, color features, collage mode and sharpness. Each is a separate settable reference that
 * this class never creates, so any of them may be null.
 */
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class DisplayPayload
    {
        public uint DeviceGUID { get; set; }

        public int DeviceId { get; set; }

        public bool Primary { get; set; }

        public string AdapterName { get; set; }

        public string MonitorName { get; set; }

        public string OSDeviceID { get; set; }

        public string OSDeviceName { get; set; }

        public string HWVendorID { get; set; }

        public string HWDeviceID { get; set; }

        public string HWRevisionID { get; set; }

        /// <summary>
        /// Not initialized here, so a new instance has a null Modes, not an empty list.
        /// </summary>
        public List<DisplayModePayload> Modes { get; set; }

        /// <summary>
        /// Held as its own reference; nothing here keeps it equal to an entry in Modes.
        /// </summary>
        public DisplayModePayload CurrentDisplayMode { get; set; }

        public string MonitorType { get; set; }

        public int XPosition { get; set; }

        public int YPosition { get; set; }

        public bool Removable { get; set; }

        public bool Active { get; set; }

        public bool Wireless { get; set; }

        public string OpMode { get; set; }

        public bool IsCustom { get; set; }

        public AdaptiveSyncPayload AdaptiveSync { get; set; }

        public DisplayProcessingPayload DisplayProcessing { get; set; }

        public QuantizationRangePayload QuantizationRange { get; set; }

        public AspectRatioPayload AspectRatio { get; set; }

        public CoreFamily Core { get; set; }

        public bool IntelAdapter { get; set; }

        public ImageSize ImageSize { get; set; }

        public PowerManagementSupport PowerManagementSupport { get; set; }

        public DisplayColorFeatureData ColorFeatures { get; set; }

        public CollageModePayload CollageMode { get; set; }

        public bool DisableRotation { get; set; }

        public LUID AdapterID { get; set; }

        public DCVideoOutputTechnology DisplayType { get; set; }
        public Sharpness Sharpness { get; set; }

        public bool InternalPortrait { get; set; }
    }


}
