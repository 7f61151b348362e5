using System;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Carries a key (a setting name or a dotted property path) and the value set under it.
    /// </summary>
    public class KeyValueEventArgs : EventArgs
    {
        private readonly string _keyName;
        private readonly object _value;

        public KeyValueEventArgs(string keyName, object value)
        {
            _keyName = keyName;
            _value = value;
        }

        public string KeyName
        {
            get { return _keyName; }
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
