/*
 * Reads and writes a display's sharpness through the escape interface obtained for that display's
 * id. GetSharpness copies the driver's payload into a Sharpness object only when the call reports
 * Success. SetSharpness forwards a payload the caller builds and, on success, calls
 * DisplayManager.Instance.SetDummyDriverMode when the payload requests it. Both methods log
 * exceptions instead of throwing them.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.GeneralSettings
{
    public static class GeneralSettings
    {
        public static Sharpness GetSharpness(int DisplayId)
        {
            // Returned unchanged when the escape call fails or throws, so callers get its default
            // field values rather than an error.
            Sharpness sharpness = new Sharpness();
            try
            {
                IEscapeInterface escapeinterface = new EscapeCall().GetEscapeInterface(DisplayId);
                DisplaySharpnessPayload sharpnessPayload = new DisplaySharpnessPayload();
                sharpnessPayload.DisplayId = DisplayId;

                // Both sides are compared as uint, and any status other than Success leaves
                // sharpness untouched.
                if ((uint)escapeinterface.GetDisplaySharpness(ref sharpnessPayload) == (uint)NativeMethods.NTStatus.Success)
                {
                    sharpness.Enable = sharpnessPayload.Enable;
                    sharpness.Supported = sharpnessPayload.Supported;
                    sharpness.SharpnessIntensity = sharpnessPayload.SharpnessIntensity;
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
            NativeMethods.NTStatus addscaling = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                // A null payload returns CommandFailed without contacting the driver.
                if (payload == null)
                {
                    return NativeMethods.NTStatus.CommandFailed;
                }

                IEscapeInterface escapeinterface = new EscapeCall().GetEscapeInterface(payload.DisplayId);
                // The payload is passed by ref, so ModeSet below is read from the payload as it
                // stands after the driver call.
                addscaling = escapeinterface.SetDisplaySharpness(ref payload);

                if ((uint)addscaling == (uint)NativeMethods.NTStatus.Success)
                {
                    if (payload.ModeSet)
                    {
                        DisplayManager.Instance.SetDummyDriverMode();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetSharpness. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            // On an exception, this holds Unsuccessful if the throw came before the driver call.
            // If the throw came later, for example from SetDummyDriverMode, it holds the driver's
            // status.
            return addscaling;
        }
    }
}
