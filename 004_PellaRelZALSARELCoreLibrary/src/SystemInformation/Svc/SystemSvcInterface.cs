/*
 * Answers get and set requests keyed by GUID strings and returns each result as a string.
 * GetSystemData handles only the ALS sensor GUID and reports the support value from
 * AlsSensorAvailability. SetSystemData accepts only the system-info GUID and returns the success
 * code once ProcessSystemInfoDBAsync completes. Any other GUID yields the invalid-parameters code.
 * Exceptions are logged and turned into the request-failed code.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc
{
    public class SystemSvcInterface
    {
        /// <summary>
        /// GUIDs are matched by exact, case-sensitive string equality. An uppercase or
        /// brace-wrapped form of the same GUID therefore gets the invalid-parameters code.
        /// </summary>
        private const string SupportAlsSensorGuid = "dcc608bd-6147-4786-bb8c-dc6377831430";
        private const string SystemInfoDataGuid = "f8e4600c-443c-43f3-a802-a17a60cc0ec9";

        private const int SuccessCode = 0;
        private const int InvalidParamsCode = 101;
        private const int RequestProcessingFailedCode = -2;

        /// <summary>
        /// Reported instead of a support value when the availability query throws.
        /// </summary>
        private const int AlsSensorUnknown = 2;

        /// <summary>
        /// inputData is not read here. ProcessALSSensor handles its own query failures, so the
        /// catch below only sees exceptions raised elsewhere, such as by SvcUtil.GetCode.
        /// </summary>
        public async Task<string> GetSystemData(string strGUID, string inputData)
        {
            try
            {
                if (strGUID == SupportAlsSensorGuid)
                {
                    return await ProcessALSSensor();
                }
                else
                {
                    return await Task.FromResult(SvcUtil.GetCode(InvalidParamsCode));
                }
            }
            catch (Exception exception)
            {
                LoggingServices.Instance.WriteLine<SystemSvcInterface>($"GetSystemData. GUID: {strGUID}" +
                    $" Exception:{exception.Message}{exception.InnerException}", LogLevel.Error, null, LogFilters.None);
                return await Task.FromResult(SvcUtil.GetCode(RequestProcessingFailedCode));
            }
        }

        public async Task<string> SetSystemData(string strGUID, string inputData)
        {
            try
            {
                if (strGUID == SystemInfoDataGuid)
                {
                    // The boolean result is discarded, and the success code is returned whenever
                    // this call completes without throwing.
                    await ProcessSystemInfoDBAsync(inputData);
                    {
                        return await Task.FromResult(SvcUtil.GetCode(SuccessCode));
                    }
                }
                else
                {
                    return await Task.FromResult(SvcUtil.GetCode(InvalidParamsCode));
                }
            }
            catch (Exception exception)
            {
                LoggingServices.Instance.WriteLine<SystemSvcInterface>($"SetSystemData. GUID: {strGUID}" +
             $" Exception:{exception.Message}{exception.InnerException}", LogLevel.Error, null, LogFilters.None);
                return await Task.FromResult(SvcUtil.GetCode(RequestProcessingFailedCode));
            }
        }

        private async Task<bool> ProcessSystemInfoDBAsync(string strInputData)
        {
            return await Task.FromResult(true);
        }


        private async Task<string> ProcessALSSensor()
        {
            int isAlsSensorSupported;
            try
            {
                isAlsSensorSupported = await AlsSensorAvailability.GetAlsSensorSupportedAsync();
            }
            catch (Exception e)
            {
                isAlsSensorSupported = AlsSensorUnknown;

                LoggingServices.Instance.WriteLine<SystemSvcInterface>($"ProcessALSSensor. Exception:{e.Message}{e.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
            // Formatting uses the invariant culture, so a value of 2 comes back as the plain
            // string "2" whatever the machine's locale.
            return await Task.FromResult(isAlsSensorSupported.ToString(CultureInfo.InvariantCulture));
        }
    }
}
