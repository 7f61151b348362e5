using System;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Searches the smallest whole value (a step or interval time) for which a trial still works,
    /// between a value known to fail (LastErrorValue) and one known to work: it halves the gap after
    /// each trial, and doubles the value while nothing has worked yet.
    /// </summary>
    public class Optimizer
    {
        private int? _lastOkValue;

        /// <summary>
        /// The largest value known to fail.
        /// </summary>
        public int LastErrorValue { get; set; }

        /// <summary>
        /// True while the gap between the failing and the working value can still be narrowed.
        /// </summary>
        public bool HasNewValue
        {
            get { return !_lastOkValue.HasValue || _lastOkValue.Value - LastErrorValue > 1; }
        }

        /// <summary>
        /// The trial with this value worked: the next value to try.
        /// </summary>
        public int NextValueOk(int value)
        {
            _lastOkValue = value;
            return HasNewValue ? LastErrorValue + (value - LastErrorValue) / 2 : value;
        }

        /// <summary>
        /// The trial with this value failed: the next value to try.
        /// </summary>
        public int NextValueNot(int value)
        {
            LastErrorValue = Math.Max(LastErrorValue, value);
            if (!_lastOkValue.HasValue)
                return Math.Max(value * 2, value + 1);
            return HasNewValue ? LastErrorValue + (_lastOkValue.Value - LastErrorValue) / 2 : _lastOkValue.Value;
        }

        /// <summary>
        /// Runs the trial from <paramref name="startValue"/> on and returns the smallest value that
        /// worked.
        /// </summary>
        public int Find(Func<int, bool> trial, int startValue)
        {
            int value = startValue;
            while (HasNewValue)
                value = trial(value) ? NextValueOk(value) : NextValueNot(value);
            return _lastOkValue.Value;
        }
    }
}
