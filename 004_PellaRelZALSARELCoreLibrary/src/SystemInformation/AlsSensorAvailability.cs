/*
 * Answers whether ambient light sensing is usable, by asking Windows for the default light sensor
 * and whether it returns a current reading, and by reading a driver registry DWORD that can switch
 * the feature off. GetAlsSensorSupportedAsync runs the registry check first and, when it is set,
 * never queries the sensor. AlsSensorAvailableAsync and GetDisableLaceValueAsync catch and log
 * their own exceptions and fall back to false.
 */
using Windows.Devices.Sensors;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using Microsoft.Win32;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    public static class AlsSensorAvailability
    {
        /// <summary>
        /// True when the default light sensor gives a reading; false otherwise, and after an error,
        /// which is logged.
        /// </summary>
        public static async Task<bool> AlsSensorAvailableAsync()
        {
            bool sensorAvailable = false;

            try
            {
                LightSensor lightSensor = LightSensor.GetDefault();

                if (lightSensor != null)
                {
                    // Setting LuxPercentage changes the default sensor's report threshold to 5
                    // percent as a side effect of this check, before the reading is taken.
                    LightSensorDataThreshold threshold = lightSensor.ReportThreshold;
                    threshold.LuxPercentage = 5;

                    LightSensorReading reading = lightSensor.GetCurrentReading();

                    if (reading != null)
                            sensorAvailable = true;
                    else
                        sensorAvailable = false;
                }
                else
                {
                    sensorAvailable = false;
                }
            }
            catch (Exception ex)
            {
                // sensorAvailable is still false here, so any failure, including one from the
                // threshold write, reads as no sensor.
                LoggingServices.Instance.WriteLine<PlatformCapability>("AlsSensorAvailableAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            return sensorAvailable;
        }

        /// <summary>
        /// Reads DisableALSLace from the driver's registry info as an int; only exactly 1 gives
        /// true, so 0, 2 or any other value gives false, as does any exception, which is logged.
        /// </summary>
        public static async Task<bool> GetDisableLaceValueAsync()
        {
            bool bRegValue = false;

            try
            {
                int intRegValue = RegistryService.GetRegDriverInfo<int>("DisableALSLace", RegistryValueKind.DWord);

                if (intRegValue == 1)
                {
                    bRegValue = await Task.FromResult(true);
                    return bRegValue;

                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("GetDisableLaceValueAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            return bRegValue;
        }

        /// <summary>
        /// 1 when the default light sensor gives a reading and the driver's DisableALSLace value is
        /// not 1, else 0. An exception reaches the caller, which answers 2 (unknown).
        /// </summary>
        public static async Task<int> GetAlsSensorSupportedAsync()
        {
            if (await GetDisableLaceValueAsync())
            {
                return 0;
            }
            LightSensor lightSensor = LightSensor.GetDefault();
            return lightSensor != null && lightSensor.GetCurrentReading() != null ? 1 : 0;
        }
    }
}
