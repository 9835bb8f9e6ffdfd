/*
 * Routes byte-array requests, keyed by an identifier string, to one of three queries: driver
 * version, core family or graphics adapters. Each query fills an output object, logs it as JSON at
 * debug level and turns it into bytes through DriverInterface<T>.GetByteArray. The query helpers
 * catch their own exceptions, so a failed lookup still returns a default-filled object with
 * errorCode 0. Only exceptions that escape the dispatch set FAILED. Unknown identifiers, and every
 * set request, return the NOT_SUPPORTED code bytes with errorCode -1, and no state is kept between
 * calls.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK.Model;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK
{
    public class SystemCOMInterface
    {
        /// <summary>
        /// inputByteData is not read by any of the three queries.
        /// </summary>
        public byte[] GetSystemData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            errorCode = 0;
            try
            {
                switch (strGUID)
                {
                    case SystemGuids.GUID_GET_DRIVER_VERSION:
                        {
                            return GetDriverVersion();
                        }
                    case SystemGuids.GUID_GET_CORE_FAMILY:
                        {
                            return GetCoreFamily();
                        }
                    case SystemGuids.GUID_GET_GFX_ADAPTERS:
                        {
                            return GetAdapters();
                        }

                    default:
                        {
                            errorCode = -1;
                            return COMUtil.GetCode(ErrorCode.NOT_SUPPORTED);
                        }
                }
            }
            catch (Exception ex)
            {
                // Reached only when something outside the helpers throws, since each helper
                // catches its own errors; the returned bytes are then the FAILED code instead of a
                // serialized object.
                errorCode = (int)ErrorCode.FAILED;
                LoggingServices.Instance.WriteLine<SystemCOMInterface>("GetDisplayData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return COMUtil.GetCode(ErrorCode.FAILED);
            }
        }

        /// <summary>
        /// Every identifier is rejected here: errorCode becomes -1 and the NOT_SUPPORTED code bytes
        /// are returned.
        /// </summary>
        public byte[] SetSystemData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            errorCode = 0;
            try
            {
                // Not supported yet. 
                errorCode = -1;
                return COMUtil.GetCode(ErrorCode.NOT_SUPPORTED);
            }
            catch (Exception ex)
            {
                errorCode = (int)ErrorCode.FAILED;
                LoggingServices.Instance.WriteLine<SystemCOMInterface>("SetSystemData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return COMUtil.GetCode(ErrorCode.FAILED);
            }
        }

        private byte[] GetDriverVersion()
        {
            // Created before the try so a failed lookup still serializes an object, with Version
            // left at its default.
            OutputDataDriverVersion itemData = new OutputDataDriverVersion();
            try
            {
                SystemInfoManager systemInfoManager = new SystemInfoManager();
                itemData.Version = systemInfoManager.GetPlatformInfo().GfxDriverVersion;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystemCOMInterface>("GetDriverVersion. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            LoggingServices.Instance.WriteLine<SystemCOMInterface>("GetDriverVersion. Output Data:" + JsonConvert.SerializeObject(itemData), LogLevel.Debug);
            return DriverInterface<OutputDataDriverVersion>.GetByteArray(itemData);
        }

        private byte[] GetCoreFamily()
        {
            OutputDataCoreFamily itemData = new OutputDataCoreFamily();
            try
            {
                // The family is stored as the name text produced by ToString, not as a number.
                itemData.Family = PlatformCapability.GetCoreFamily().ToString();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystemCOMInterface>("GetCoreFamily. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            LoggingServices.Instance.WriteLine<SystemCOMInterface>("GetCoreFamily. Output Data:" + JsonConvert.SerializeObject(itemData), LogLevel.Debug);
            return DriverInterface<OutputDataCoreFamily>.GetByteArray(itemData);
        }

        private byte[] GetAdapters()
        {
            GFXAdapters gfxAdapters = new GFXAdapters();
            try
            {
                EscapeCall CIME = new EscapeCall();
                List<GraphicsAdapterInfoPayload> GfxAdapterPayload = CIME.GetGraphicsAdapters(false);
                // Fixed at 50 slots, and unused slots stay null. A 51st adapter would throw
                // IndexOutOfRangeException at the write below; the catch logs it, the first 50
                // entries stay filled and AdapterCount is left unset.
                gfxAdapters.Adapters = new GFXAdapter[50];
                int index = 0;
                foreach (GraphicsAdapterInfoPayload item in GfxAdapterPayload)
                {
                    // A null or empty adapter name becomes the text None; the other fields are
                    // copied as given.
                    GFXAdapter temp = new GFXAdapter()
                    {
                        AdapterID = item.AdapterID,
                        AdapterName = string.IsNullOrEmpty(item.AdapterName) ? "None" : item.AdapterName,
                        IntelAdapter = item.bIntelAdapter,
                        DeviceID = item.DeviceID,
                        GenCoreFamily = item.GenCoreFamily,
                        ProductFamily = item.ProductFamily
                    };

                    gfxAdapters.Adapters[index++] = temp;
                }

                // Taken from the payload list, so it equals the number of filled slots when the
                // loop finishes.
                gfxAdapters.AdapterCount = GfxAdapterPayload.Count;

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystemCOMInterface>("GetAdapters. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            LoggingServices.Instance.WriteLine<SystemCOMInterface>("GetAdapters. Output Data:" + JsonConvert.SerializeObject(gfxAdapters), LogLevel.Debug);
            return DriverInterface<GFXAdapters>.GetByteArray(gfxAdapters);
        }
    }
}
