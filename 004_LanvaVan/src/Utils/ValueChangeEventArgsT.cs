using System;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Carries a changed value of type T and, where the sender knows it, the value it had before.
    /// </summary>
    public class ValueChangeEventArgs<T> : EventArgs
    {
        private readonly T _oldValue;
        private readonly T _value;

        public ValueChangeEventArgs(T value)
            : this(default(T), value)
        {
        }

        public ValueChangeEventArgs(T oldValue, T value)
        {
            _oldValue = oldValue;
            _value = value;
        }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        public T Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Gets the value before the change (the default of T when the sender did not pass it).
        /// </summary>
        public T OldValue
        {
            get { return _oldValue; }
        }
    }
}
