using System;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using Windows.Devices.Sensors;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    /// <summary>
    /// What the platform's graphics adapters can do, as EscapeCall reports them, and whether it
    /// has an ambient light sensor.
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

        /// <summary>
        /// 3D features of the adapter with this LUID: adaptive tessellation from Gen11 on, whose
        /// global 3D settings layout carries it.
        /// </summary>
        public static D3DFeatures GetD3DFeatures(LUID adapterID)
        {
            return new D3DFeatures { AdaptiveTessellation = GetCoreFamily(adapterID) >= CoreFamily.Gen11 };
        }

        /// <summary>
        /// GOP version of the first graphics adapter of ours; empty when there is none.
        /// </summary>
        public static string GetGOPVersion()
        {
            try
            {
                foreach (GraphicsAdapterInfoPayload adapter in new EscapeCall().GetGraphicsAdapters())
                {
                    if (adapter.bIntelAdapter)
                    {
                        return adapter.GfxGOPVersion ?? string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("GetGOPVersion. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return string.Empty;
        }

        /// <summary>
        /// Whether any graphics adapter of ours is present.
        /// </summary>
        public static bool IsIntelAdapterPresent()
        {
            try
            {
                return new EscapeCall().GetGraphicsAdapters().Exists(adapter => adapter.bIntelAdapter);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("IsIntelAdapterPresent. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Whether an ambient light sensor is present and gives a reading.
        /// </summary>
        public static bool ALSSensorAvailable()
        {
            try
            {
                return LightSensor.GetDefault()?.GetCurrentReading() != null;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("ALSSensorAvailable. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return false;
        }
    }
}
