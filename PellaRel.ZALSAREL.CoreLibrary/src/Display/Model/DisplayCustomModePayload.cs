namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// A basic custom mode to add to a display.
    /// </summary>
    [System.Serializable]
    public class DisplayBasicCustomPayload
    {
        public string DisplayUID { get; set; }

        public BasicCustomMode BasicModeParams { get; set; }
    }

    /// <summary>
    /// A custom mode with its detailed timing to add to a display.
    /// </summary>
    [System.Serializable]
    public class DisplayAdvancedCustomPayload
    {
        public string DisplayUID { get; set; }

        public AdvancedCustomMode AdvancedModeParams { get; set; }
    }

    /// <summary>
    /// A resolution-only custom mode to add to a display.
    /// </summary>
    [System.Serializable]
    public class DisplayStandardCustomPayload
    {
        public string DisplayUID { get; set; }

        public StandardCustomModeN StandardModeParams { get; set; }
    }
}
