using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// The descriptions of the displays a request asked for.
    /// </summary>
    [System.Serializable]
    public class DisplayEDIDPayloadCollection
    {
        public List<GeneralInformation> GeneralInformation { get; set; }
    }
}
