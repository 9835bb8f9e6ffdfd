using PellaRel.ZALSAREL.CoreLibrary.Video.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    /// <summary>
    /// One video colour adjustment: its current value, its default, range and step, the
    /// registry-style name it is known by, and whether it starts enabled.
    /// </summary>
    public class ColorData
    {
        private float _value;
        private readonly float _defaultValue;
        private readonly float _minValue;
        private readonly float _maxValue;
        private readonly float _step;
        private readonly string _name;
        private readonly bool _enabled;

        public ColorData(float value, float defaultValue, float minValue, float maxValue, float step, string name, bool enabled)
        {
            _value = value;
            _defaultValue = defaultValue;
            _minValue = minValue;
            _maxValue = maxValue;
            _step = step;
            _name = name;
            _enabled = enabled;
        }

        /// <summary>
        /// Gets the current value.
        /// </summary>
        public float Get()
        {
            return _value;
        }

        /// <summary>
        /// Sets the current value.
        /// </summary>
        public void Set(float value)
        {
            _value = value;
        }

        /// <summary>
        /// Gets the whole record of the adjustment.
        /// </summary>
        public ColorSettings GetData()
        {
            return new ColorSettings
            {
                Name = _name,
                Enabled = _enabled,
                Value = _value,
                DefaultValue = _defaultValue,
                MinValue = _minValue,
                MaxValue = _maxValue,
                Step = _step
            };
        }
    }
}
