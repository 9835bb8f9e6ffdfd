namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// Result of a display operation: a flag, or the DispModeError value as an int.
    /// </summary>
    [System.Serializable]
    public class DisplayResultPayload
    {
        public bool Success { get; set; }

        public int Result { get; set; }
    }
}
