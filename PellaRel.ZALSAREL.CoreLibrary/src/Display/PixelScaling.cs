/*
 * Reads and writes a pixel scaling setting as JSON through the escape interface that EscapeCall
 * returns for the given LUID. GetPixelScaling starts from a disabled, unsupported default and lets
 * the escape interface fill it in. It then serializes whatever the object holds, so a failed query
 * still returns that default as JSON. SetPixelScaling deserializes the caller's JSON and, for any
 * mode other than Disable, first turns off custom settings on all displays through DisplayManager.
 * It then applies the setting and calls SetMARForPixelScaling when the escape call reports that it
 * is needed. Both methods log errors instead of throwing them.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display
{
    public class PixelScaling
    {
        private static string _localizedNotificationString;

        public string GetPixelScaling(CoreLibrary.Model.Backend.LUID luid)
        {
            PixelScalingData objPixelScalingData = new PixelScalingData()
            {
                ScalingMode = PixelScalingMode.Disable,
                LocalizedNotificationString = null,
                Supported = false
            };
            try
            {
                EscapeCall objNativeInterface = new EscapeCall();
                objNativeInterface.GetEscapeInterface(luid).GetPixelScaling(ref objPixelScalingData);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PixelScaling>("GetPixelScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            string jsonData = JsonConvert.SerializeObject(objPixelScalingData);
            return jsonData;
        }

        public void SetPixelScaling(string strPixelData, CoreLibrary.Model.Backend.LUID luid)
        {
            try
            {
                PixelScalingData objPixelScalingData = JsonConvert.DeserializeObject<PixelScalingData>(strPixelData);
                if (objPixelScalingData is null)
                {
                    LoggingServices.Instance.WriteLine<PixelScaling>("SetPixelScaling: pixel scaling is Null", LogLevel.Error);
                    // This throw is caught by the method's own catch block, so the caller only
                    // gets a logged error and nothing is applied.
                    throw new ArgumentException("PixelScalingData");
                }
                if (objPixelScalingData.ScalingMode != PixelScalingMode.Disable)
                {
                    DisplayManager.Instance.DisableCustomForAllDisplays();
                }

                // The escape call sets this through ref; it stays false unless that call changes
                // it.
                bool isMARChangeRequired = false;
                EscapeCall objNativeInterface = new EscapeCall();
                objNativeInterface.GetEscapeInterface(luid).SetPixelScaling(objPixelScalingData, ref isMARChangeRequired);
                if (isMARChangeRequired)
                {
                    DisplayManager.Instance.SetMARForPixelScaling();
                }
                // A null or empty string keeps the value stored by an earlier call. The field is
                // static, so every instance shares it.
                if (!string.IsNullOrEmpty(objPixelScalingData.LocalizedNotificationString))
                {
                    _localizedNotificationString = objPixelScalingData.LocalizedNotificationString;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PixelScaling>("SetPixelScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }
    }
}
