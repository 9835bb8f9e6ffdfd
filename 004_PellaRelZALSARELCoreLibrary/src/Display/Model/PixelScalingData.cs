/*
 * Serializable scaling state: a support flag, the active PixelScalingMode and a localized
 * notification string.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class PixelScalingData : System.Object
    {
        public bool Supported { get; set; }

        public PixelScalingMode ScalingMode { get; set; }

        public string LocalizedNotificationString { get; set; }
    }
}
