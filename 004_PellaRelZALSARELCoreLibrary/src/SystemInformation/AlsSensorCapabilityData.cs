using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.DisplayManager;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;


namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    /// <summary>
    /// Holds the graphics adapter ID together with a flag saying whether that adapter was found, so
    /// a default ID can be told apart from a real one.
    /// </summary>
    class AlsSensorCapabilityData
    {
        /// <summary>
        /// The unique ID of the graphics adapter.
        /// </summary>
        private LUID _adapterId = new LUID();        

        /// <summary>
        /// Whether the graphics adapter was found.
        /// </summary>
        private bool _adapterFound = false;

        public LUID AdapterId { get => _adapterId; set => _adapterId = value; }        

        public bool AdapterFound { get => _adapterFound; set => _adapterFound = value; }
    }
}
