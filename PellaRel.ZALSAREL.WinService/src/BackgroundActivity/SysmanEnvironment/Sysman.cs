/*
 * Sets ZES_ENABLE_SYSMAN to 1 at machine scope and logs any failure as critical instead of
 * throwing.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Threading.Tasks;
using LogLevel = IXROREL.CommonLibrary.Logging.LogLevel;

namespace PellaRel.ZALSAREL.WinService.BackgroundActivity.SysmanEnvironment
{
    public class Sysman
    {
        /// <summary>
        /// There is no await here, so the work runs synchronously and the returned task is already
        /// complete.
        /// </summary>
        public async Task Invoke()
        {
            try
            {
                // Machine scope writes the system-wide environment, which needs administrative
                // rights; without them this throws and the catch logs it.
                Environment.SetEnvironmentVariable("ZES_ENABLE_SYSMAN", "1", EnvironmentVariableTarget.Machine);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<Sysman>(
                    "Failed to set Sysman variable" + ex.Message + ex.InnerException,
                    LogLevel.Critical,
                    null,
                    LogFilters.None
                );
            }
        }
    }
}
