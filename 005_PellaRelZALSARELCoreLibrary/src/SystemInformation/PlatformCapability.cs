using System;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    /// <summary>
    /// What the platform's graphics adapters can do, as EscapeCall reports them.
    /// </summary>
    public class PlatformCapability
    {
        private static CoreFamily? _genCore;

        /// <summary>
        /// Core family of the first graphics adapter of ours, read once. While it is being read it
        /// is GenUnknown, so an escape that fails during that read does not read it again.
        /// </summary>
        public static CoreFamily GenCore
        {
            get
            {
                if (_genCore == null)
                {
                    _genCore = CoreFamily.GenUnknown;
                    _genCore = GetCoreFamily();
                }
                return _genCore.Value;
            }
        }

        /// <summary>
        /// Core family of the first graphics adapter of ours; GenUnknown when there is none.
        /// </summary>
        public static CoreFamily GetCoreFamily()
        {
            try
            {
                foreach (GraphicsAdapterInfoPayload adapter in new EscapeCall().GetGraphicsAdapters())
                {
                    if (adapter.bIntelAdapter)
                    {
                        return adapter.GenCoreFamily;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("GetCoreFamily. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return CoreFamily.GenUnknown;
        }

        /// <summary>
        /// Core family of the adapter with this LUID; GenUnknown when there is none.
        /// </summary>
        public static CoreFamily GetCoreFamily(LUID adapterID)
        {
            try
            {
                foreach (GraphicsAdapterInfoPayload adapter in new EscapeCall().GetGraphicsAdapters())
                {
                    if (adapter.AdapterID == adapterID)
                    {
                        return adapter.GenCoreFamily;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("GetCoreFamily. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return CoreFamily.GenUnknown;
        }
    }
}
