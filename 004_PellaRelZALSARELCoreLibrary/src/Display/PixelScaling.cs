/*
 * Reads and writes the pixel scaling setting of the adapter identified by a LUID through the
 * escape interface, exchanging it as JSON. Reading starts from a Disable, unsupported default.
 * Writing turns off custom resolutions on all displays before any mode other than Disable, asks
 * the display manager to apply a mode change when the driver reports one is needed, and keeps the
 * last non-empty notification string in a static field.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display
{
    public class PixelScaling
    {
        /// <summary>
        /// Static, so it is shared by all instances; it is written only in SetPixelScaling and is
        /// never cleared by a null or empty string.
        /// </summary>
        private static string _localizedNotificationString = null;
        public string GetPixelScaling(LUID luid)
        {
            // When the escape call throws, these defaults are what gets serialized and returned.
            PixelScalingData pixelScalingData = new PixelScalingData()
            {
                ScalingMode = PixelScalingMode.Disable,
                LocalizedNotificationString = null,
                Supported = false
            };

            try
            {
                IEscapeInterface escInterface = new EscapeCall().GetEscapeInterface(luid);
                escInterface.GetPixelScaling(ref pixelScalingData);
            }
            catch (Exception exp)
            {
                LoggingServices.Instance.WriteLine<PixelScaling>("GetPixelScaling. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }

            return JsonConvert.SerializeObject(pixelScalingData);
        }

        public void SetPixelScaling(string strPixelData, LUID luid)
        {
            try
            {
                // The JSON text "null" yields a null object, which is rejected below; malformed
                // JSON throws. Both cases are caught and logged, and nothing is applied.
                PixelScalingData pixelData = JsonConvert.DeserializeObject<PixelScalingData>(strPixelData);
                if (pixelData == null)
                {
                    //failed to deserialize JSON data.
                    LoggingServices.Instance.WriteLine<PixelScaling>("SetPixelScaling: pixel scaling is Null", LogLevel.Error);
                    throw new ArgumentException("PixelScalingData");
                }

                // Custom resolutions are disabled before the driver call, so they are already off
                // when the new scaling mode takes effect.
                if (pixelData.ScalingMode != PixelScalingMode.Disable)
                {
                    // Disable custom resolution before set pixel mapping
                    DisplayManager.Instance.DisableCustomForAllDisplays();
                }

                bool modeChangeRequired = false;
                IEscapeInterface escInterface = new EscapeCall().GetEscapeInterface(luid);
                escInterface.SetPixelScaling(pixelData, ref modeChangeRequired);
                // The driver reports through the ref flag whether a mode change must follow; with
                // false, no mode set is requested.
                if (modeChangeRequired == true)
                    DisplayManager.Instance.SetMARForPixelScaling();

                if (!string.IsNullOrEmpty(pixelData.LocalizedNotificationString))
                    _localizedNotificationString = pixelData.LocalizedNotificationString;

            }
            catch (Exception exp)
            {
                LoggingServices.Instance.WriteLine<PixelScaling>("SetPixelScaling. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }
        }
    }
}
