/*
 * Reads and writes a CFPS payload for the graphics adapter identified by a LUID. Each call builds
 * a new EscapeCall and asks it for that adapter's escape interface. Exceptions are caught and
 * logged at error level instead of being thrown, so SetCFPS gives callers no sign of failure.
 */
using System;
using System.Management;

using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;

namespace PellaRel.ZALSAREL.CoreLibrary
{
    public static class CFPS
    {
        public static void SetCFPS(CFPSPayload cfpsPayload, LUID luid)
        {
            try
            {
                EscapeCall dv = new EscapeCall();
                IEscapeInterface escapeInterface = dv.GetEscapeInterface(luid);
                escapeInterface.SetCFPS(cfpsPayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetCFPS. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
        }

        public static CFPSPayload GetCFPS(LUID luid)
        {
            CFPSPayload cfpsPayload = new CFPSPayload();
            try
            {
                if(cfpsPayload != null)
                {
                    // These defaults are what the caller gets back if the interface lookup or the
                    // driver query throws.
                    cfpsPayload.Supported = false;
                    cfpsPayload.CFPSState = Display.Model.CFPS_State.Auto;
                }
                
                EscapeCall dv = new EscapeCall();
                IEscapeInterface escapeInterface = dv.GetEscapeInterface(luid);

                // The payload is passed by ref, so the escape interface can fill it in or replace
                // it.
                escapeInterface.GetCFPS(ref cfpsPayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<CorePowerManager>("GetCFPS. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return cfpsPayload;
        }
    }
}
