using System;
using System.Threading.Tasks;
using LogLevel = IXROREL.CommonLibrary.Logging.LogLevel;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc;


namespace PellaRel.ZALSAREL.WinService.BackgroundActivity.System
{
    /// <summary>
    /// This Class used for Uploading diagnosis info to server.
    /// </summary>
    public class SystemInfo
    {

        /// <summary>
        /// Invoke task checks and uploads system ifo.
        /// </summary>
        /// <returns><see cref="Task" />
        ///: A task indicating the completion of the invoke activity</returns>
        public async Task Invoke()
        {
            try
            {
                // The result is discarded; only the call's side effects matter here.
                var SystemInfoJsonResult = await new SystemSvcInterface().GetSystemData("00000000-0000-0000-0000-000000000000", null);
            }
            catch (Exception Ex)
            {

                // Errors are logged and swallowed, so the returned task always completes without a
                // fault.
                LoggingServices.Instance.WriteLine<SystemInfo>("Invoke. Exception:" + Ex.Message + Ex.InnerException, LogLevel.Error);
            }
        }
    }
}
