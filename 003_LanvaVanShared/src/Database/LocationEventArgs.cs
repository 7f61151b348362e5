/*
 * Wraps a single value of any type as event data.
 */
using System;

namespace LanvaVan.Shared.Database
{
    public class LocationEventArgs<T> : EventArgs
    {
        T _value;

        public LocationEventArgs(T value) 
        {
            Value = value;
        }

        public T Value 
        {
            get
            {
                return _value;
            }
            // Private, so handlers receiving these args can read but not replace Value.
            private set
            {
                _value = value;
            }
        }
    }
}
