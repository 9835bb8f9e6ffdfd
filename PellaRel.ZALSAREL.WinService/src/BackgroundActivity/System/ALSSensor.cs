/*
 * Asks AlsSensorAvailability whether the ALS sensor is available. If that call throws, it writes
 * the exception to the file log at error level instead of passing it on, so Invoke still completes
 * normally.
 */
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using LogFilters = IXROREL.CommonLibrary.Logging.LogFilters;
using LogLevel = IXROREL.CommonLibrary.Logging.LogLevel;
using LoggingServices = PellaRel.ZALSAREL.CoreLibrary.Logging.LoggingServices;

namespace PellaRel.ZALSAREL.WinService.BackgroundActivity.System
{
    public class ALSSensor
    {
        public async Task Invoke()
        {
            var isSensorAvailable = false;
            try
            {
                isSensorAvailable = await AlsSensorAvailability.AlsSensorAvailableAsync();
            }
            catch (Exception ex)
            {
                isSensorAvailable = false;
                // The message and the inner exception are joined with no separator, and a null
                // InnerException adds nothing to the text.
                LoggingServices.Instance.WriteLine<ALSSensor>("AlsSensor.Invoke. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, filters: LogFilters.File);
            }
        }
    }
}
