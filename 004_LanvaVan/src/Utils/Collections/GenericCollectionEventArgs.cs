using System;

namespace LanvaVan.Utils.Collections
{
    /// <summary>
    /// Generic Collection Event Args
    /// </summary>
    public class GenericCollectionEventArgs<T> : System.EventArgs
    {
        T _object;
        T _oldObject;
        /// <summary>
        /// Leaves both values at default(T).
        /// </summary>
        public GenericCollectionEventArgs()
        {
        }

        /// <summary>
        /// Only the new value is set here; OldValue stays default(T).
        /// </summary>
        public GenericCollectionEventArgs(T Value)
        {
            _object = Value;
        }

        public GenericCollectionEventArgs(T oldValue, T Value)
        {
            _oldObject = oldValue;
            _object = Value;
        }

        /// <summary>
        /// The value passed to the overridden function
        /// </summary>
        public T Value
        {
            get
            {
                return _object;
            }
            // Setters are public, so one handler can change what later handlers of the same event
            // see.
            set
            {
                _object = value;
            }
        }

        /// <summary>
        /// The value that Value is replacing
        /// </summary>
        public T OldValue
        {
            get
            {
                return _oldObject;
            }
            set
            {
                _oldObject = value;
            }
        }
    }
}
