namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// Collage bezel sizes as stored in the registry, and whether all four could be read.
    /// </summary>
    [System.Serializable]
    public class DisplayBezelPayload
    {
        public int LeftBezel { get; set; }

        public int RightBezel { get; set; }

        public int TopBezel { get; set; }

        public int BottomBezel { get; set; }

        public bool Success { get; set; }
    }
}
