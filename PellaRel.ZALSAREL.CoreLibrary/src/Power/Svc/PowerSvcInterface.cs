/*
 * Dispatches power service requests by GUID string and answers with a string in every path. One
 * recognised GUID returns sysman data as JSON; anything else returns a code from SvcUtil.GetCode.
 * GetSysmanData awaits SysmanManager.GetSysmanDataAsync, marks the result Supported when it
 * carries payloads, and serializes it. Exceptions in the public methods are logged with the GUID
 * and turned into the SvcUtil.GetCode(-2) string. The inputData argument is not read by either
 * public method.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Power.L0Sysman;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.Svc
{
    public class PowerSvcInterface
    {
        /// <summary>
        /// Get Power System Analysis Data
        /// </summary>
        public async Task<string> GetPowerData(string strGUID, string inputData)
        {
            try
            {
                // Only the one literal GUID is matched. Any other value, including null, falls
                // through to default.
                switch (strGUID)
                {
                    case "36b1ae94-c035-4ec6-b9f7-575b44960c6a":
                        return await GetSysmanData();
                        
                    default:
                        return await Task.FromResult<string>(SvcUtil.GetCode(101));
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<PowerSvcInterface>("GetPowerData. GUID: " + strGUID + " Exception:" + e.Message + e.InnerException, LogLevel.Error);
                return await Task.FromResult<string>(SvcUtil.GetCode(-2));
            }
        }

        /// <summary>
        /// No GUID is handled here. The call returns the same GetCode(101) string as an
        /// unrecognised GetPowerData request, unless producing it throws.
        /// </summary>
        public async Task<string> SetPowerData(string strGUID, string inputData)
        {
            try
            {
                return await Task.FromResult<string>(SvcUtil.GetCode(101));
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<PowerSvcInterface>("SetPowerData. GUID: " + strGUID + " Exception:" + e.Message + e.InnerException, LogLevel.Error);
                return await Task.FromResult<string>(SvcUtil.GetCode(-2));
            }
        }

        /// <summary>
        /// If the query throws, the serialized default SysmanAllPayloadInfo is returned. If the
        /// query returns null, the JSON text null is returned.
        /// </summary>
        private async Task<string> GetSysmanData()
        {
            SysmanAllPayloadInfo result = new SysmanAllPayloadInfo();
            try
            {
                result = await SysmanManager.GetSysmanDataAsync();
                LoggingServices.Instance.WriteLine<PowerSvcInterface>("GetSysmanData. Result: " + JsonConvert.SerializeObject(result), LogLevel.Debug);
                // Supported is set true only when the payload list is present; otherwise it keeps
                // the value the query returned.
                if (result != null && result.SysmanAllPayloads != null)
                {
                    result.Supported = true;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<PowerSvcInterface>("GetSysmanData. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return await Task.FromResult<string>(JsonConvert.SerializeObject(result));
        }
    }
}
