/*
 * Serializable records for one display: its identity, raw and textual EDID, physical and
 * power-management traits, adaptive sync range and announced modes. DisplayEDIDPayloadCollection
 * gathers them in a list, and AdaptiveSyncInfo nests the refresh range inside each record.
 */
using System.Collections.Generic;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// What a display's EDID and its driver tell about it.
    /// </summary>
    [System.Serializable]
    public class GeneralInformation
    {
        public int DisplayId { get; set; }

        /// <summary>
        /// DisplayId together with AdapterId, the adapter's LUID, names a display the same way the
        /// request payload does, so a record can be matched back to the request that produced it.
        /// </summary>
        public LUID AdapterId { get; set; }

        public string DisplayName { get; set; }

        public bool IntelAdapter { get; set; }

        public DCVideoOutputTechnology ConnectorType { get; set; }

        public byte[] EDIDBlock1Byte { get; set; }

        /// <summary>
        /// EDIDBlock2 is a property of its own, separate from EDIDBlock2Byte, so a reader checks
        /// both instead of inferring one from the other.
        /// </summary>
        public bool EDIDBlock2 { get; set; }

        public byte[] EDIDBlock2Byte { get; set; }

        public string FullEDID { get; set; }

        public string SerialNo { get; set; }

        public DisplayType DisplayType { get; set; }

        public bool DDC2Protocol { get; set; }

        public double Gamma { get; set; }

        public double HorizontalSize { get; set; }

        public double VerticalSize { get; set; }

        public bool DPMSStandby_Supported { get; set; }

        public bool DPMSSuspend_Supported { get; set; }

        public bool DPMSActiveOff_Supported { get; set; }

        public AdaptiveSyncInfo AdaptiveSyncInfo { get; set; }

        public List<SupportedMode> SupportedModes { get; set; }

        public HDCPConstants HDCPEnabled { get; set; }

        public string DeviceType { get; set; }
    }

    /// <summary>
    /// Adaptive sync support of a display and its refresh range.
    /// </summary>
    [System.Serializable]
    public class AdaptiveSyncInfo
    {
        /// <summary>
        /// MinRefreshRate and MaxRefreshRate are plain ints that are set independently of Supported
        /// and of each other.
        /// </summary>
        public bool Supported { get; set; }

        public int MaxRefreshRate { get; set; }

        public int MinRefreshRate { get; set; }
    }
}
