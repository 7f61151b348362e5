using System;
using System.Collections.Generic;

namespace LanvaVan.Utils
{
    /// <summary>
    /// The limits on the values of type T of one setting: a minimum and a maximum where set, and a
    /// list of the supported values where one is given. Limits not set do not restrict.
    /// </summary>
    public class ValueLimits<T> : ValueLimits, IValueLimits<T>
    {
        private T _maximum;
        private T _minimum;
        private bool _hasMaximum;
        private bool _hasMinimum;
        private IList<T> _supportedValues = new List<T>();

        public virtual T MaximumT
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                _hasMaximum = true;
            }
        }

        public virtual T MinimumT
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                _hasMinimum = true;
            }
        }

        /// <summary>
        /// Gets or sets the supported values, in the order they are offered; empty when any value
        /// within the minimum and maximum is supported.
        /// </summary>
        public virtual IList<T> SupportedValuesT
        {
            get { return _supportedValues; }
            set { _supportedValues = value ?? new List<T>(); }
        }

        public virtual bool SupportsValue(T value)
        {
            Comparer<T> comparer = Comparer<T>.Default;
            if (_hasMaximum && comparer.Compare(value, _maximum) > 0)
            {
                return false;
            }
            if (_hasMinimum && comparer.Compare(value, _minimum) < 0)
            {
                return false;
            }
            if (_supportedValues.Count > 0 && !_supportedValues.Contains(value))
            {
                return false;
            }
            return true;
        }

        public override bool SupportsValue(object value)
        {
            return value is T && SupportsValue((T)value);
        }

        /// <summary>
        /// Brings a value that lies just outside the limits (by at most percentageAllowed percent
        /// of the limit) onto the limit, so rounding in the entry does not make it fail; other
        /// values are returned as they are.
        /// </summary>
        public static double FixValue(ValueLimits<double> limits, double value, double percentageAllowed)
        {
            double maximum = limits.MaximumT;
            double minimum = limits.MinimumT;
            if (value > maximum && value - maximum <= Math.Abs(maximum) * percentageAllowed / 100.0)
            {
                return maximum;
            }
            if (value < minimum && minimum - value <= Math.Abs(minimum) * percentageAllowed / 100.0)
            {
                return minimum;
            }
            return value;
        }
    }
}
