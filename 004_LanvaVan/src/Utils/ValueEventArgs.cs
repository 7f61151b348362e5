using System;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Carries one value with an event.
    /// </summary>
    public class ValueEventArgs : EventArgs
    {
        private readonly object _value;

        public ValueEventArgs(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
