using System;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Carries one value of type T with an event.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        private readonly T _value;

        public ValueEventArgs(T value)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
        }
    }
}
