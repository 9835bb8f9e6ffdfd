namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// A mode a display's EDID announces.
    /// </summary>
    [System.Serializable]
    public class SupportedMode
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public int RefreshRate { get; set; }

        public SCAN_LINE_ORDER bInterlaced { get; set; }

        public DCRotation Rotation { get; set; }
    }
}
