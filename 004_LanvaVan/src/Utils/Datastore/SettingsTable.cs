using System;
using System.Collections;

namespace LanvaVan.Utils.Datastore
{
    /// <summary>
    /// A table of named settings. A key that was never set reads as null through the indexer, or
    /// as the given default through GetValue.
    /// </summary>
    [Serializable]
    public class SettingsTable
    {
        private readonly Hashtable _values = new Hashtable();

        public object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; }
        }

        /// <summary>
        /// Gets the value of a key, or defaultValue when the key was never set (a key set to null
        /// gives null).
        /// </summary>
        public object GetValue(string key, object defaultValue)
        {
            return _values.ContainsKey(key) ? _values[key] : defaultValue;
        }

        public void SetValue(string key, object value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// Adds a key that is not in the table yet; an existing key throws.
        /// </summary>
        public void Add(string key, object value)
        {
            _values.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public ICollection Keys
        {
            get { return _values.Keys; }
        }
    }
}
