/*
 * Reads and writes a display's sharpness through a driver escape interface fetched for each
 * display id. GetSharpness sends a payload carrying only the id, and copies Enable, Supported and
 * SharpnessIntensity into a Sharpness model when the driver reports success. SetSharpness forwards
 * the caller's payload; on success with ModeSet true, it has the DisplayManager singleton apply
 * its dummy driver mode. Both methods log exceptions rather than throw them.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Structs;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.GeneralSettings
{
    public static class GeneralSettings
    {
        public static Sharpness GetSharpness(int DisplayId)
        {
            // Created before the try so that a failed status or an exception still returns a
            // Sharpness with default field values.
            Sharpness sharpness = new Sharpness();
            try
            {
                EscapeCall escapecall = new EscapeCall();
                IEscapeInterface escapeInterface = escapecall.GetEscapeInterface((int)DisplayId);
                DisplaySharpnessPayload payload = new DisplaySharpnessPayload();
                payload.DisplayId = (int)DisplayId;
                // The payload is passed by ref, and its fields are copied out only when the status
                // is Succeeded.
                NativeMethods.NTStatus status = escapeInterface.GetDisplaySharpness(ref payload);
                if (status == NativeMethods.NTStatus.Succeeded)
                {
                    sharpness.Enable = payload.Enable;
                    sharpness.Supported = payload.Supported;
                    sharpness.SharpnessIntensity = payload.SharpnessIntensity;                
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetSharpness. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return sharpness;
        }

        public static NativeMethods.NTStatus SetSharpness(DisplaySharpnessPayload payload)
        {
            // Stays Unsuccessful if an exception is thrown before the escape call assigns a
            // status.
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                // A null payload returns CommandFailed without reaching the driver.
                if (payload == null)
                {
                    return NativeMethods.NTStatus.CommandFailed;
                }
                EscapeCall escapecall = new EscapeCall();
                IEscapeInterface escapeInterface = escapecall.GetEscapeInterface((int)payload.DisplayId);
                ntStatus = escapeInterface.SetDisplaySharpness(ref payload);
                // ModeSet is read after the ref call, so it holds whatever value the payload has
                // once the escape returns.
                if (ntStatus == NativeMethods.NTStatus.Succeeded && payload.ModeSet == true)
                {
                    DisplayManager.Instance.SetDummyDriverMode();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetSharpness. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return ntStatus;
        }
    }
}
