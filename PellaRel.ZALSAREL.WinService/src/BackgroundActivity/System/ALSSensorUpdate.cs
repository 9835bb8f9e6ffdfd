using System.Diagnostics;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using LogLevel = IXROREL.CommonLibrary.Logging.LogLevel;

namespace PellaRel.ZALSAREL.WinService.BackgroundActivity.System
{
    /// <summary>
    /// Starts and stops the light-sensor helper, which pushes the ambient light to the driver. The
    /// helper is built next to the service and runs as its child process, sharing its console.
    /// </summary>
    public class ALSSensorUpdate
    {
        private const string HelperName = "PellaRelZALSARELWinServiceLACE";

        private readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);
        private Process _helper;

        /// <summary>
        /// true starts the helper unless it is already running; false ends it if it runs. Errors are
        /// logged and not rethrown.
        /// </summary>
        public async Task Invoke(bool start)
        {
            await _gate.WaitAsync();
            try
            {
                if (start && (_helper == null || _helper.HasExited))
                {
                    _helper?.Dispose();
                    _helper = Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, HelperName)) { UseShellExecute = false });
                    LoggingServices.Instance.WriteLine<ALSSensorUpdate>("Invoke. Helper started, process " + _helper.Id, LogLevel.Info, null, LogFilters.None);
                }
                else if (!start && _helper != null)
                {
                    if (!_helper.HasExited)
                    {
                        _helper.Kill();
                        await _helper.WaitForExitAsync();
                    }

                    LoggingServices.Instance.WriteLine<ALSSensorUpdate>("Invoke. Helper stopped", LogLevel.Info, null, LogFilters.None);
                    _helper.Dispose();
                    _helper = null;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ALSSensorUpdate>("Invoke. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            finally
            {
                _gate.Release();
            }
        }
    }
}
