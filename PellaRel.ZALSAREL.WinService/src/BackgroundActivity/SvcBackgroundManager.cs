/*
 * Runs one background pass by awaiting Invoke on a new AGS and logging any exception rather than
 * letting it reach the caller.
 */
using PellaRel.ZALSAREL.WinService.BackgroundActivity.Game;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.WinService.BackgroundActivity
{
    public class SvcBackgroundManager
    {
        public async Task InvokeAsync()
        {
            try
            {
                await new AGS().Invoke();
            }
            catch (Exception ex)
            {
                // Because the exception is caught here, the returned task still completes
                // normally, so callers cannot tell a failed pass from a successful one.
                LoggingServices.Instance.WriteLine<SvcBackgroundManager>("SvcBackgroundManager.Invoke. Exception:" + ex.Message + ex.InnerException);
            }
        }
    }
}
