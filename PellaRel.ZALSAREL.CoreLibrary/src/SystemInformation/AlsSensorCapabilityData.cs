/*
 * Carries an adapter LUID and a flag saying whether that adapter was found, as two settable
 * properties with no validation.
 */
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    internal class AlsSensorCapabilityData
    {
        private LUID _adapterId;
        public LUID AdapterId
        {
            get { return _adapterId; }
            set { _adapterId = value; }
        }
        /// <summary>
        /// Starts false, and setting AdapterId does not change it.
        /// </summary>
        private bool _adapterFound;
        public bool AdapterFound
        {
            get { return _adapterFound; }
            set { _adapterFound = value; }
        }
    }
}
