using System;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Carries a changed value and, where the sender knows it, the value it had before.
    /// </summary>
    public class ValueChangeEventArgs : EventArgs
    {
        private readonly object _oldValue;
        private readonly object _value;

        public ValueChangeEventArgs(object value)
            : this(null, value)
        {
        }

        public ValueChangeEventArgs(object oldValue, object value)
        {
            _oldValue = oldValue;
            _value = value;
        }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        public object Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Gets the value before the change (null when the sender did not pass it).
        /// </summary>
        public object OldValue
        {
            get { return _oldValue; }
        }
    }
}
