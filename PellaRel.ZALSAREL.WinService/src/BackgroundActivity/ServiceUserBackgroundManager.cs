/*
 * Runs three startup steps in order (setting a machine environment variable, the ALS sensor step,
 * and making sure a registry key exists) and logs any exception as critical instead of rethrowing
 * it.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.SysmanEnvironment;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.System;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.Video;
using System;
using System.Threading.Tasks;
using LogLevel = IXROREL.CommonLibrary.Logging.LogLevel;

namespace PellaRel.ZALSAREL.WinService.BackgroundActivity
{
    public class ServiceUserBackgroundManager
    {

        /// <summary>
        /// Each step is awaited before the next one starts, so an exception from any step skips the
        /// remaining ones and goes to the catch below.
        /// </summary>
        public async Task InvokeAsync(Sysman sysman, ALSSensor alsSensor, MediaKeysInitializer mediaKeysInitializer)
        {
            try
            {
                await sysman.Invoke();

                await alsSensor.Invoke();

                await mediaKeysInitializer.Invoke();
            }
            catch (Exception ex)
            {
                // The error is only logged, so the returned task still completes normally and
                // callers cannot tell that a step failed.
                LoggingServices.Instance.WriteLine<ServiceUserBackgroundManager>(
                    "SvcUserBackgroundManager.Invoke. Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Critical,
                    null,
                    LogFilters.None
                );
            }
        }
    }
}
