/*
 * Reads and overrides the pixel encoding and bits per color that a display outputs. Each operation
 * first tries the control library through a ControlApiHandler that is created and disposed per
 * call, and uses the driver escape interface when that attempt returns false or throws. The
 * setters build a payload with one field set to the requested value and the other marked not
 * supported. They then turn the display ID string into a target ID and reset the override when a
 * default value is requested. After an escape-path set they force mode enumeration. Exceptions are
 * logged and not rethrown.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;


namespace PellaRel.ZALSAREL.CoreLibrary.Display.Color
{
    public static class OverrideOutputFormat
    {
        public class ColorFomatLogger
        {

        }
        /// <summary>
        /// This routine  gets the supported BitDepth and PixelEncoding for a display
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns></returns>
        public static OverrideOutputFormatPayload GetSupportedEncoderAndBPC(int displayUID)
        {
            // The payload is created outside the try, so even after an exception the caller gets a
            // payload, in whatever state it was left.
            OverrideOutputFormatPayload colorValuePayload = new OverrideOutputFormatPayload();
            try
            {

                bool status = GetSupportedEncoderAndBPCWithControlLibrary((uint)displayUID, ref colorValuePayload);
                if (status)
                    return colorValuePayload;

                // This is reached only when the control library call reports false. The escape
                // call fills the same payload through ref, and that payload is returned.
                IEscapeInterface igfxEscapeObj = new DriverInterface.EscapeCall().GetEscapeInterface(displayUID);
                igfxEscapeObj.GetOverrideOutputFormat((uint)displayUID, ref colorValuePayload);

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>("SetColorFormat. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return colorValuePayload;
        }

        /// <summary>
        /// This routine will set the Color format (YCbCr444 or YCbCr420 ) on the specified Display  
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="colorFormat"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetColorFormat(string displayUID, int colorFormat)
        {
            // This value is returned unchanged if building the payload or the set call throws.
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidParameters;
            try
            {
                OverrideOutputFormatPayload colorValuePayload = new OverrideOutputFormatPayload();
                // The cast accepts any int, with no range check. A colorFormat equal to
                // ENC_DEFAULT takes the reset path in SetSupportedEncoderAndBPC, and any other
                // value goes to the set calls.
                colorValuePayload.OutputEncoding = (OverrideOutputEncoding)colorFormat;
                colorValuePayload.OutputBPC = OverrideOutputBPC.BPC_NOT_SUPPORTED;
                ntStatus = SetSupportedEncoderAndBPC(displayUID, colorValuePayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>("SetColorFormat. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return ntStatus;
        }


        /// <summary>
        /// This routine will set the Color depth (Refer OverrideOutputBPC enum) on the specified Display  
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="colorDepth"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetColorDepth(string displayUID, int colorDepth)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidParameters;
            try
            {
                OverrideOutputFormatPayload colorValuePayload = new OverrideOutputFormatPayload();
                // This mirrors SetColorFormat: only the depth carries the request, so a colorDepth
                // equal to BPC_DEFAULT is what triggers the reset path.
                colorValuePayload.OutputEncoding = OverrideOutputEncoding.ENC_NOT_SUPPORTED;
                colorValuePayload.OutputBPC = (OverrideOutputBPC)colorDepth;
                ntStatus = SetSupportedEncoderAndBPC(displayUID, colorValuePayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>("SetColorDepth. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return ntStatus;
        }


        /// <summary>
        /// This routine will set the Color format/ depth  (YCbCr444/YCbCr420 and  ColorDepth - refer Enums OverrideOutputEncoding /OverrideOutputBPC) on the specified Display  
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="colorValuePayload"></param>
        /// <returns></returns>

        static NativeMethods.NTStatus SetSupportedEncoderAndBPC(string displayUID, OverrideOutputFormatPayload colorValuePayload)
        {
            // This value stays InvalidParameters when the display ID is not recognised, because
            // the block below is then skipped.
            NativeMethods.NTStatus status = NativeMethods.NTStatus.InvalidParameters;

            // A result of -1 means the ID is not valid. Any other result is the target ID that
            // every backend call below receives in place of the string.
            int touchedTargetID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
            if (touchedTargetID != -1)
            {
              
                // A default in either field triggers the reset. The reset takes only the target
                // ID, so what it clears is not limited to the field that asked for the default.
                if (colorValuePayload.OutputBPC == OverrideOutputBPC.BPC_DEFAULT || colorValuePayload.OutputEncoding == OverrideOutputEncoding.ENC_DEFAULT)
                {
                    bool resetStatus = ResetOverrideOutputFormat((uint)touchedTargetID);
                    // If the reset fails, the payload that still holds the DEFAULT value is passed
                    // on to the normal set paths.
                    if (resetStatus)
                        return NativeMethods.NTStatus.Success;

                }

                // Success here returns at once, so the mode enumeration after the escape path does
                // not run for control-library sets.
                bool controlSetStatus = SetSupportedEncoderAndBPCWithControlLibrary((uint)touchedTargetID, colorValuePayload);
                if (controlSetStatus)
                    return NativeMethods.NTStatus.Success;

                IEscapeInterface igfxEscapeObj = new DriverInterface.EscapeCall().GetEscapeInterface(touchedTargetID);
               // The escape result becomes the method's return value. The mode enumeration that
               // follows runs whatever that result is, and its status is only logged.
               status = igfxEscapeObj.SetOverrideOutputFormat((uint)touchedTargetID, colorValuePayload);
              
                //SDC call after setting Override Color Format
                DispModeError sdcStatus = DisplayManager.Instance.ForceModeEnumeration(true);
                LoggingServices.Instance.WriteLine<ColorFomatLogger>("SetSupportedEncoderAndBPC. SDC call status: " + sdcStatus.ToString(), LogLevel.Info, null, LogFilters.None);
            }
            return status;
        }

        /// <summary>
        /// Used as the first attempt by GetSupportedEncoderAndBPC. An exception is logged and
        /// reported as false, which makes the caller fall back to the escape interface with the
        /// same ref payload.
        /// </summary>
        private static bool GetSupportedEncoderAndBPCWithControlLibrary(uint displayUID, ref OverrideOutputFormatPayload colorValuePayload)
        {
            bool status = false;
            try
            {
                // The using block disposes the handler even when the call inside it throws.
                using (ControlApiHandler controlHandler = new ControlApiHandler())
                {
                    status = controlHandler.GetOverrideOutputFormat(displayUID, ref colorValuePayload);

                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetSupportedEncoderAndBPCWithControlLibrary " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);

            }
            return status;
        }

        /// <summary>
        /// Any exception becomes false, so SetSupportedEncoderAndBPC goes on to the escape path.
        /// </summary>
        private static bool SetSupportedEncoderAndBPCWithControlLibrary(uint displayUID, OverrideOutputFormatPayload colorValuePayload)
        {
            bool status = false;
            try
            {
                using (ControlApiHandler controlHandler = new ControlApiHandler())
                {
                    status = controlHandler.SetOverrideOutputFormat(displayUID, colorValuePayload);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("SetSupportedEncoderAndBPCWithControlLibrary " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);

            }
            return status;
        }

        /// <summary>
        /// Returns false on failure or exception. The caller then continues to the set attempts
        /// instead of reporting success.
        /// </summary>
        private static bool ResetOverrideOutputFormat(uint displayUID)
        {
            bool status = false;
            try
            {
                using (ControlApiHandler controlHandler = new ControlApiHandler())
                {
                    status = controlHandler.ResetOverrideOutputFormat(displayUID);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("ResetOverrideOutputFormat " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);

            }
            return status;
        }
    }


}
