/*
 * Serializable list of DisplayPayload entries tagged with one adapter LUID, plus DisplayAvailable
 * and Log flags; the list starts null.
 */
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class DisplayPayloadCollection : System.Object
    {
        public bool Log { get; set; }

        public LUID AdapterID { get; set; }

        public bool DisplayAvailable { get; set; }

        public List<DisplayPayload> DisplayPayloads { get; set; }
    }
}
