using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// Request for display descriptions: a DisplayId of zero or less asks for every display.
    /// </summary>
    [System.Serializable]
    public class DisplayEDIDRequestPayload
    {
        public bool ForceEnumeration { get; set; }

        public int DisplayId { get; set; }

        public LUID AdapterId { get; set; }
    }
}
