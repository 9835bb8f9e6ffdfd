/*
 * Reads and changes a display's output encoding and bits per channel through the driver's escape
 * interface. Each public setter builds a payload that carries its own value and marks the other
 * field as not supported, then hands it to a private helper. The helper resolves the display UID,
 * reads the current format, fills each marked field from that reading, and writes the merged
 * payload back. The public methods log any exception and return either an empty payload or the
 * InvalidParameters status.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Color
{
    /// <summary>
    /// Serves only as the type argument that tags the log lines written by the methods below.
    /// </summary>
    public class ColorFomatLogger { }
    public static class OverrideOutputFormat
    {
        /// <summary>
        /// Get Encoder and BPC values
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns></returns>
        public static OverrideOutputFormatPayload GetSupportedEncoderAndBPC(int displayUID)
        {
            var outputFormatResult = new OverrideOutputFormatPayload();
            try
            {
              // The int UID is cast and passed straight to the driver, with no IsDisplayIDValid
              // lookup as in the setters. The returned status is ignored, so a failed read yields
              // the freshly constructed payload.
              new EscapeCall().GetEscapeInterface(displayUID).GetOverrideOutputFormat((uint)displayUID, ref outputFormatResult);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>($"{nameof(SetColorFormat)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
            
            return outputFormatResult;
        }

        /// <summary>
        /// Set ColorFormat
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="colorFormat"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetColorFormat(string displayUID, int colorFormat)
        {
            // Stays InvalidParameters if anything in the try block throws before the helper
            // returns.
            var statusResult = NativeMethods.NTStatus.InvalidParameters;
            try
            {
                OverrideOutputFormatPayload colorFormatValuePayload = new OverrideOutputFormatPayload();
                // The int is cast to the enum without a range check, so any value reaches the
                // driver unchanged.
                colorFormatValuePayload.OutputEncoding = (OverrideOutputEncoding)colorFormat;
                // BPC_NOT_SUPPORTED acts as a marker that the helper replaces with the display's
                // current BPC, so only the encoding changes.
                colorFormatValuePayload.OutputBPC = OverrideOutputBPC.BPC_NOT_SUPPORTED;
                statusResult = SetSupportedEncoderAndBPC(displayUID, colorFormatValuePayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>($"{nameof(SetColorFormat)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
            return statusResult;
        }

        /// <summary>
        /// Set ColorDepth
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="colorDepth"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetColorDepth(string displayUID, int colorDepth)
        {
            var statusResult = NativeMethods.NTStatus.InvalidParameters;
            try
            {
                OverrideOutputFormatPayload colorFormatValuePayload = new OverrideOutputFormatPayload();
                // ENC_NOT_SUPPORTED is the marker that makes the helper keep the current encoding,
                // so only the depth changes.
                colorFormatValuePayload.OutputEncoding = OverrideOutputEncoding.ENC_NOT_SUPPORTED;
                colorFormatValuePayload.OutputBPC = (OverrideOutputBPC)colorDepth;
                statusResult = SetSupportedEncoderAndBPC(displayUID, colorFormatValuePayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>($"{nameof(SetColorDepth)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
            return statusResult;
        }
        

        private static NativeMethods.NTStatus SetSupportedEncoderAndBPC(string displayUID, OverrideOutputFormatPayload colorValuePayload)
        {
            var statusResult = NativeMethods.NTStatus.InvalidParameters;
            // A result of -1 means the UID was not resolved, and then InvalidParameters is
            // returned without touching the driver.
            var displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
            if (displayID != -1)
            {
                var driver = new EscapeCall().GetEscapeInterface(displayID);
                var outputFormatResult = new OverrideOutputFormatPayload();
                // The current format must be read first, because the marked fields are copied from
                // it. If the read fails, its status is returned and nothing is written.
                statusResult = driver.GetOverrideOutputFormat((uint)displayID, ref outputFormatResult);
                if (statusResult == NativeMethods.NTStatus.Success)
                {
                    // For example, after SetColorDepth(uid, d) the payload holds BPC d and
                    // ENC_NOT_SUPPORTED, and the second check below swaps in the current encoding.
                    if (colorValuePayload.OutputBPC == OverrideOutputBPC.BPC_NOT_SUPPORTED)
                    {
                        colorValuePayload.OutputBPC = outputFormatResult.OutputBPC;
                    }
                    if (colorValuePayload.OutputEncoding == OverrideOutputEncoding.ENC_NOT_SUPPORTED)
                    {
                        colorValuePayload.OutputEncoding = outputFormatResult.OutputEncoding;
                    }
                    statusResult = driver.SetOverrideOutputFormat((uint)displayID, colorValuePayload);
                    //Internal displays are switched to dummy driver mode after the output format change.
                    var internalDisplayList = DisplayManager.Instance.GetInternalDisplayIDs();
                    foreach (var item in internalDisplayList)
                    {
                        // SetDummyDriverMode runs once for each list entry equal to displayID.
                        if (item == displayID)
                        {
                            DisplayManager.Instance.SetDummyDriverMode();

                        }
                    }
                }
            }
            // Returns the status of the set call, or the failing read status, or InvalidParameters
            // for an unresolved UID.
            return statusResult;
        }
    }
}
