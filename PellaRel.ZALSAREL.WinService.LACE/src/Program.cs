using ControlApi;
using PellaRel.ZALSAREL.WinService.LACE;
using PellaRel.ZALSAREL.WinService.LACE.Driver;
using PellaRel.ZALSAREL.WinService.LACE.IGCL;
using PellaRel.ZALSAREL.WinService.LACE.Registry;
using Shared;
using Windows.Devices.Sensors;

namespace PellaRel.ZALSAREL.WinService.LACE
{
    /// <summary>
    /// This class is the entry point of the application for LACE LUX settings update
    /// based on the ambient light sensor.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// MinValue makes the first elapsed-time check in the reading handler always exceed 15
        /// seconds, so the adapter list is re-queried unless start-up has already stamped it.
        /// </summary>
        private static DateTime _lastAdaptersUpdate = DateTime.MinValue;
        private static List<GfxAdapter> _adapters = new();
        private static LightSensor? _lightSensor;
        /// <summary>
        /// Starts at 0, so the first reading of 30 lux or more is pushed to the driver even if the
        /// light has not changed since start-up.
        /// </summary>
        private static uint _lastLuxValue;

        /// <summary>
        /// Program entry point.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int Main(string[] args)
        {
            const int maxRetries = 5;  // Adjust as needed
            const int delayMilliseconds = 2000; // Delay between retries (2 seconds)

            // Counts only failures that may be retried; registry, support and disable results
            // return before the counter is touched.
            int attempt = 0;
            ExitCode exitCode = ExitCode.UnknownError;

            // Each pass sleeps 2 seconds first, so five failing passes hold start-up for about 10
            // seconds before giving up.
            while (attempt < maxRetries)
            {
                // Try initializing and checking conditions
                System.Threading.Thread.Sleep(2000);
                exitCode = TryInitializeAndCheck();

                // Events are subscribed only after every check passes, so no reading reaches the
                // driver while the registry or adapter checks are still pending.
                if (exitCode == ExitCode.Success)
                {
                    RegisterEvents();
                    Logger.Instance.Info("Initialization and checks succeeded.");
                    break; // Exit the retry loop on success
                }

                // Handle failure based on exit code
                if (exitCode == ExitCode.RegistryAccessError
                    || exitCode == ExitCode.LaceNotSupported
                    || exitCode == ExitCode.LaceDisabledInRegistry)
                {
                    // These outcomes will not change on retry, so the process ends with 0 rather
                    // than a failure code.
                    Logger.Instance.Info("Exiting process");
                    return 0;
                }

                // Retry logic: Increment attempt and log retry
                attempt++;
                // The message says "before attempt" but the 2 second wait happens at the top of
                // the next pass, not here.
                Logger.Instance.Info($"Waiting {delayMilliseconds / 1000} seconds before attempt {attempt} of {maxRetries}...");
            }

            // If retries exhausted, log and exit
            if (attempt == maxRetries)
            {
                Logger.Instance.Info("Maximum retry attempts reached. Exiting application.");
                // Returns the last failure, for example SensorNotInitialized or InitError, as the
                // process exit code.
                return (int)exitCode;
            }

            // Keep the application running (to listen light sensor events)
            Console.ReadKey(); // Waits for a key press
            return 0;
        }

        /// <summary>
        /// Helper method to handle initialization logic.
        /// </summary>
        /// <returns></returns>
        private static ExitCode TryInitializeAndCheck()
        {
            try
            {
                // Check registry settings
                var exitCode = IsLegacySvcDisabledInRegistry();
                // The legacy-service check runs first; a value of 1 ends start-up with
                // LaceSvcDisabledInRegistry, which is not in the list of immediate exits in Main
                // and so is retried.
                if (exitCode != ExitCode.Success)
                {
                    return exitCode;
                }

                exitCode = IsLaceDisabledInRegistry();
                if (exitCode != ExitCode.Success)
                {
                    return exitCode;
                }

                Logger.Instance.Info("TryInitializeAndCheck. LACE isn't disabled in registry.");

                // Also fills the adapter list and stamps its time, so the first reading does not
                // re-query adapters.
                if (!IsLaceSupported())
                {
                    return ExitCode.LaceNotSupported;
                }

                // The sensor is opened last, so a missing or silent sensor is the failure most
                // likely to be retried.
                if (!InitializeLightSensor())
                {
                    return ExitCode.SensorNotInitialized;
                }

                return ExitCode.Success;
            }
            catch (Exception e)
            {
                Logger.Instance.Exception("TryInitializeAndCheck. Exception: ", e);
                return ExitCode.InitError;
            }
        }

        /// <summary>
        /// Light sensor changed event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void LightSensor_ReadingChanged(LightSensor sender, LightSensorReadingChangedEventArgs e)
        {
            try
            {
                // Fractional lux is truncated by the cast, so 29.9 becomes 29.
                var reading = (uint)e.Reading.IlluminanceInLux;
                // If the lux value has changed by 30 or more, update the LUX value for all adapters
                if (Math.Abs((double)_lastLuxValue - reading) < 30)
                {
                    return;
                }

                // The adapter list is at most 15 seconds old when used, and is re-queried at once
                // after any failure because the failure paths reset the stamp to MinValue.
                if ((DateTime.Now - _lastAdaptersUpdate).TotalSeconds >= 15)
                {
                    // refresh adapters every 15 seconds (this list is going to be used in other devices, externals too)
                    using var igcl = new IGCLHandler();
                    _adapters = igcl.GetAdapters();
                    _lastAdaptersUpdate = DateTime.Now;
                }

                foreach (var gfxAdapter in _adapters)
                {
                    var driverComm = new DriverCommunication(gfxAdapter.AdapterId);
                    if (!driverComm.SetLaceLUX(reading))
                    {
                        // One adapter failing forces a re-query on the next event, but the
                        // remaining adapters are still updated.
                        _lastAdaptersUpdate = DateTime.MinValue;
                        Logger.Instance.Error($"LightSensor_ReadingChanged. Unable to set lace lux value for adapter: Name: {gfxAdapter.Name}, ID: {gfxAdapter.AdapterId}");
                    }
                }

                // Stored even when some adapters failed, so the same value is not retried until
                // the light moves another 30 lux.
                _lastLuxValue = reading;
            }
            catch (Exception ex)
            {
                // invalidating adapters list to be re-queried on next trigger event since it might be the reason of the failure....
                _lastAdaptersUpdate = DateTime.MinValue;
                Logger.Instance.Exception(nameof(LightSensor_ReadingChanged), ex);
            }
        }

        /// <summary>
        /// Check if LACE is supported by any of the available adapters
        /// </summary>
        /// <returns></returns>
        private static bool IsLaceSupported()
        {
            using var igcl = new IGCLHandler();
            // Replaces the shared list and stamps it, so the first reading handler reuses it.
            _adapters = igcl.GetAdapters();
            _lastAdaptersUpdate = DateTime.Now;
            if (_adapters.Count == 0)
            {
                Logger.Instance.Error("GetLaceSupportingAdapter. Unable to get graphics adapters");
                return false;
            }

            foreach (var gfxAdapter in _adapters)
            {
                // Returns on the first supporting adapter, but the whole list is kept and later
                // every adapter in it is sent lux values, supporting or not.
                if (igcl.IsLaceSupported(gfxAdapter.AdapterId))
                {
                    Logger.Instance.Info("GetLaceSupportingAdapter. Adapters supporting LACE found");
                    return true;
                }
            }

            Logger.Instance.Info("GetLaceSupportingAdapter. Lace isn't supported by any adapter");
            return false;
        }

        /// <summary>
        /// Register events for light sensor and process exit
        /// </summary>
        private static void RegisterEvents()
        {
            if (_lightSensor is not null)
            {
                // Subscribed only once, from Main on success; a second call would add a second
                // handler and each reading would be sent twice.
                _lightSensor.ReadingChanged += LightSensor_ReadingChanged;
                Logger.Instance.Info("Subscribed to Light Sensor reading changed events");
            }

            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        /// <summary>
        /// Process exit event handler
        /// </summary>
        /// <param name="sender">Object that triggered the event</param>
        /// <param name="e">Event args</param>
        private static void OnProcessExit(object? sender, EventArgs e)
        {
            if (_lightSensor is not null)
            {
                // Unsubscribes only the sensor handler; the process-exit handler is left in place
                // because the process is ending.
                _lightSensor.ReadingChanged -= LightSensor_ReadingChanged;
                Logger.Instance.Info("Unsubscribed from Light Sensor reading changed events");
            }

            Logger.Instance.Info("Process exited");
        }

        /// <summary>
        /// Initialize light sensor based adaptability
        /// </summary>
        /// <returns>True if sensor is initialize, else False</returns>
        private static bool InitializeLightSensor()
        {   
            // get the light sensor
            _lightSensor = LightSensor.GetDefault();
            if (_lightSensor is null)
            {
                Logger.Instance.Error("InitializeLightSensor. Can't initialize LightSensor");
                return false;
            }

            // 5% seems reasonable to report a new LUX value
            _lightSensor.ReportThreshold.LuxPercentage = 5;

            // Try to get the sensor to give us data, stop whole process if its not available
            var reading = _lightSensor.GetCurrentReading();
            // A sensor that gives no current reading is dropped, so later subscription and
            // unsubscription skip it.
            if (reading is null)
            {
                _lightSensor = null;
                Logger.Instance.Error("InitializeLightSensor. Can't read sensor values");
                return false;
            }
            Logger.Instance.Info($"{nameof(InitializeLightSensor)}. Light sensor initialized.");
            return true;
        }

        /// <summary>
        /// Check if LACE is disabled in registry for latest service.
        /// </summary>
        /// <returns></returns>
        private static ExitCode IsLaceDisabledInRegistry()
        {
            try
            {
                var isLaceDisabled = RegistryService.GetRegDriverInfo<int>("DisableALSLace", Microsoft.Win32.RegistryValueKind.DWord);
                // Any value other than 1 counts as enabled; a missing value comes back as -1 and
                // passes.
                if (isLaceDisabled == 1)
                {
                    Logger.Instance.Info($"Lace is disabled in registry");
                    return ExitCode.LaceDisabledInRegistry;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception($"{nameof(IsLaceDisabledInRegistry)}", ex);
                // A throwing read is final: Main exits with 0 and does not retry.
                return ExitCode.RegistryAccessError;
            }
            return ExitCode.Success;
        }

        /// <summary>
        /// Check if Legacy LACE service is disabled in registry.
        /// </summary>
        /// <returns></returns>
        private static ExitCode IsLegacySvcDisabledInRegistry()
        {
            try
            {
                var isLegacySvcDisabled = RegistryService.GetRegDriverInfo<int>("DisableLegacyALSService", Microsoft.Win32.RegistryValueKind.DWord);
                if (isLegacySvcDisabled == 1)
                {
                    Logger.Instance.Info($"Legacy Lace service is disabled in registry");
                    return ExitCode.LaceSvcDisabledInRegistry;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception($"{nameof(IsLegacySvcDisabledInRegistry)}", ex);
                return ExitCode.RegistryAccessError;
            }
            return ExitCode.Success;
        }
    }
}
