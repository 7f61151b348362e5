using System;
using System.Collections;

namespace LanvaVan.Utils.Datastore
{
    /// <summary>
    /// A table of named settings. A key that was never set reads as null through the indexer, or
    /// as the given default through GetValue. Tables that belong to something (a plot, a dataset)
    /// apply themselves to it through ApplyTo.
    /// </summary>
    [Serializable]
    public class SettingsTable
    {
        private readonly Hashtable _values = new Hashtable();

        public virtual object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; }
        }

        /// <summary>
        /// Gets the value of a key, or defaultValue when the key was never set (a key set to null
        /// gives null).
        /// </summary>
        public virtual object GetValue(string key, object defaultValue)
        {
            return _values.ContainsKey(key) ? _values[key] : defaultValue;
        }

        public virtual void SetValue(string key, object value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// Sets a key that is not in the table yet; an existing key throws.
        /// </summary>
        public void Add(string key, object value)
        {
            if (ContainsKey(key))
            {
                throw new ArgumentException(string.Format("The key '{0}' is already in the table.", key), "key");
            }
            SetValue(key, value);
        }

        public virtual bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public virtual ICollection Keys
        {
            get { return _values.Keys; }
        }

        /// <summary>
        /// Applies the settings to the object they are for; tables that apply to something
        /// override this.
        /// </summary>
        public virtual void ApplyTo(object target)
        {
        }

        /// <summary>
        /// Applies the settings to an item of a plot; tables for plot items override this.
        /// </summary>
        public virtual void ApplyTo(object plot, object item)
        {
        }
    }
}
