// Stand-in for the WinRT ambient light sensor (Windows.Devices.Sensors.LightSensor): the device is a
// text file holding the current illuminance in lux, named by the environment variable
// LIGHT_SENSOR_LUX_FILE. While a handler is subscribed the file is read every ReportInterval
// milliseconds, and a value that moved by at least the report threshold raises ReadingChanged.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Windows.Foundation;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Devices.Sensors
{
    /// <summary>
    /// The light sensor.
    /// </summary>
    public sealed class LightSensor
    {
        private const string Setting = "LIGHT_SENSOR_LUX_FILE";
        private const int ReportInterval = 100;

        private readonly string _file;
        private readonly object _lock = new object();
        private TypedEventHandler<LightSensor, LightSensorReadingChangedEventArgs> _readingChanged;
        private Timer _timer;
        private float? _lastReported;

        private LightSensor(string file)
        {
            _file = file;
        }

        /// <summary>
        /// The sensor, or null when the setting names no existing file (no sensor on this machine).
        /// </summary>
        public static LightSensor GetDefault()
        {
            string file = Environment.GetEnvironmentVariable(Setting);
            return !string.IsNullOrEmpty(file) && File.Exists(file) ? new LightSensor(file) : null;
        }

        public LightSensorDataThreshold ReportThreshold { get; } = new LightSensorDataThreshold();

        /// <summary>
        /// The value now in the file, or null when it cannot be read as a number.
        /// </summary>
        public LightSensorReading GetCurrentReading()
        {
            try
            {
                return new LightSensorReading(float.Parse(File.ReadAllText(_file).Trim(), CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public event TypedEventHandler<LightSensor, LightSensorReadingChangedEventArgs> ReadingChanged
        {
            add
            {
                lock (_lock)
                {
                    _readingChanged += value;
                    _lastReported ??= GetCurrentReading()?.IlluminanceInLux;
                    _timer ??= new Timer(_ => Poll(), null, ReportInterval, ReportInterval);
                }
            }
            remove
            {
                lock (_lock)
                {
                    _readingChanged -= value;
                    if (_readingChanged == null)
                    {
                        _timer?.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Raises ReadingChanged when the value moved by LuxPercentage percent of the last reported
        /// value (any change when that is zero).
        /// </summary>
        private void Poll()
        {
            LightSensorReading reading = GetCurrentReading();
            TypedEventHandler<LightSensor, LightSensorReadingChangedEventArgs> handlers;
            lock (_lock)
            {
                if (reading == null || reading.IlluminanceInLux == _lastReported
                    || (_lastReported.HasValue && Math.Abs(reading.IlluminanceInLux - _lastReported.Value) < Math.Abs(_lastReported.Value) * ReportThreshold.LuxPercentage / 100))
                {
                    return;
                }
                _lastReported = reading.IlluminanceInLux;
                handlers = _readingChanged;
            }
            handlers?.Invoke(this, new LightSensorReadingChangedEventArgs(reading));
        }
    }

    /// <summary>
    /// How far the value must move before ReadingChanged is raised.
    /// </summary>
    public sealed class LightSensorDataThreshold
    {
        public float LuxPercentage { get; set; }
    }

    public sealed class LightSensorReading
    {
        internal LightSensorReading(float illuminanceInLux)
        {
            IlluminanceInLux = illuminanceInLux;
        }

        public float IlluminanceInLux { get; }
    }

    public sealed class LightSensorReadingChangedEventArgs
    {
        internal LightSensorReadingChangedEventArgs(LightSensorReading reading)
        {
            Reading = reading;
        }

        public LightSensorReading Reading { get; }
    }
}
