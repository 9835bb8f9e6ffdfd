/*
 * Async service entry points that take and return strings and dispatch on an identifier string.
 * Get supports only the ALS sensor query, which returns the support value as invariant-culture
 * text. Set supports only the background system-info identifier: it awaits the database step and
 * then reports SUCCESS. Any other identifier yields the NOT_SUPPORTED code, and exceptions that
 * escape a branch are logged and turned into the FAILED code.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc.Model;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc
{
    public class SystemSvcInterface
    {
        public async Task<string> GetSystemData(string strGUID, string inputData)
        {
            try
            {
                if (strGUID == SystemSvcGuids.GUID_PROCESS_ALSSENSOR)
                {
                    return await ProcessALSSensor();
                }
                else
                {
                    // Awaiting Task.FromResult awaits an already completed task, so this branch
                    // finishes synchronously.
                    return await Task.FromResult(SvcUtil.GetCode(ErrorCode.NOT_SUPPORTED));
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystemSvcInterface>("GetSystemData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return await Task.FromResult(SvcUtil.GetCode(ErrorCode.FAILED));
            }
        }


        /// <summary>
        /// Sets the system data.
        /// </summary>
        /// <param name="strGUID">The string unique identifier.</param>
        /// <param name="inputData">The input data.</param>
        /// <returns>SvcErrorCode.</returns>
        public async Task<string> SetSystemData(string strGUID, string inputData)
        {
            try
            {
                if (strGUID == SystemSvcGuids.GUID_SET_SYSTEM_INFO_BACKGROUND)
                {
                    // The boolean from this step is discarded; SUCCESS is reported whatever it
                    // returns, unless it throws.
                    await ProcessSystemInfoDBAsync(inputData);
                    return await Task.FromResult(SvcUtil.GetCode(ErrorCode.SUCCESS));
                }
                else
                {
                    return await Task.FromResult(SvcUtil.GetCode(ErrorCode.NOT_SUPPORTED));
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystemSvcInterface>("SetSystemData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return await Task.FromResult(SvcUtil.GetCode(ErrorCode.FAILED));
            }
        }

        private async Task<bool> ProcessSystemInfoDBAsync(string strInputData)
        {
            return await Task.FromResult(true);
        }

        private async Task<string> ProcessALSSensor()
        {
            int alsSensorSupport = 0;
            try
            {
                alsSensorSupport = await AlsSensorAvailability.GetAlsSensorSupportedAsync();
            }
            catch (Exception ex)
            {
                // A failed availability check becomes the value 2 instead of an exception, so the
                // GetSystemData catch is never reached from here; a throwing check therefore
                // returns the string "2".
                alsSensorSupport = 2;
                LoggingServices.Instance.WriteLine<SystemSvcInterface>("ProcessALSSensor. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            
            // Invariant culture keeps the digits independent of the current locale.
            return await Task.FromResult(alsSensorSupport.ToString(CultureInfo.InvariantCulture));          
        }
    }
}
