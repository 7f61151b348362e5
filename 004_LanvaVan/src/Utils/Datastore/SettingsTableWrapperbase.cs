using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Utils.Datastore
{
    /// <summary>
    /// Base of the typed settings tables: each property of a derived table reads its key through
    /// GetValue with a default and writes it through SetValue, into the wrapped SettingsTable.
    /// Other tables can be merged in: a key this table does not hold is then read from them, in
    /// the order they were merged, so values set closer to a command take precedence over those of
    /// its ancestors and the overall settings. Nested tables (a table kept under a key) are merged
    /// the same way, key by key.
    /// </summary>
    [Serializable]
    public abstract class SettingsTableWrapperbase
    {
        private SettingsTable _table;

        [NonSerialized]
        private List<SettingsTableWrapperbase> _mergedTables;

        protected SettingsTableWrapperbase()
            : this(new SettingsTable())
        {
        }

        /// <summary>
        /// Wraps the given table, so values read and written here live in that table.
        /// </summary>
        protected SettingsTableWrapperbase(SettingsTable table)
        {
            _table = table ?? new SettingsTable();
        }

        private List<SettingsTableWrapperbase> MergedTables
        {
            get
            {
                if (_mergedTables == null)
                {
                    _mergedTables = new List<SettingsTableWrapperbase>();
                }
                return _mergedTables;
            }
        }

        /// <summary>
        /// Gets the value of a key: this table's own, else that of the first merged table that
        /// has it, else the default. A default that is itself a settings table is kept in this
        /// table (merged with the nested tables of the merged tables), so changes made to it stay.
        /// </summary>
        public object GetValue(string key, object defaultValue)
        {
            if (_table.ContainsKey(key))
            {
                return _table[key];
            }
            SettingsTableWrapperbase nested = defaultValue as SettingsTableWrapperbase;
            if (nested != null)
            {
                _table.SetValue(key, nested);
                foreach (SettingsTableWrapperbase merged in MergedTables)
                {
                    nested.MergeWithTable(merged.GetMergedValue(key) as SettingsTableWrapperbase);
                }
                return nested;
            }
            object value;
            return TryGetMergedValue(key, out value) ? value : defaultValue;
        }

        public void SetValue(string key, object value)
        {
            _table.SetValue(key, value);
        }

        /// <summary>
        /// Says whether this table itself (not a merged one) holds the key.
        /// </summary>
        protected bool ContainsKey(string key)
        {
            return _table.ContainsKey(key);
        }

        /// <summary>
        /// Reads the keys this table does not hold from the given table from now on (after the
        /// tables merged before it).
        /// </summary>
        public void MergeWithTable(SettingsTableWrapperbase table)
        {
            if (table == null || table == this || MergedTables.Contains(table))
            {
                return;
            }
            MergedTables.Add(table);
            foreach (object key in _table.Keys)
            {
                SettingsTableWrapperbase nested = _table[(string)key] as SettingsTableWrapperbase;
                if (nested != null)
                {
                    nested.MergeWithTable(table.GetMergedValue((string)key) as SettingsTableWrapperbase);
                }
            }
        }

        /// <summary>
        /// Forgets all merged tables, here and in the nested tables.
        /// </summary>
        public void ResetMerge()
        {
            MergedTables.Clear();
            foreach (object key in _table.Keys)
            {
                SettingsTableWrapperbase nested = _table[(string)key] as SettingsTableWrapperbase;
                if (nested != null)
                {
                    nested.ResetMerge();
                }
            }
        }

        /// <summary>
        /// Makes a table of the same type that holds every value this one gives, its own and the
        /// merged ones, and merges with nothing.
        /// </summary>
        public virtual object Clone()
        {
            SettingsTableWrapperbase copy = (SettingsTableWrapperbase)MemberwiseClone();
            copy._table = new SettingsTable();
            copy._mergedTables = null;
            foreach (string key in GetKeys())
            {
                object value = GetMergedValue(key);
                SettingsTableWrapperbase nested = value as SettingsTableWrapperbase;
                copy._table.SetValue(key, nested != null ? nested.Clone() : value);
            }
            return copy;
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

        /// <summary>
        /// Throws when a combination of settings is not allowed; tables with such rules override
        /// this.
        /// </summary>
        public virtual void ValidateSettings()
        {
        }

        /// <summary>
        /// Corrects the combinations ValidateSettings rejects; tables with such rules override
        /// this.
        /// </summary>
        public virtual void FixSettings()
        {
        }

        private object GetMergedValue(string key)
        {
            if (_table.ContainsKey(key))
            {
                return _table[key];
            }
            object value;
            return TryGetMergedValue(key, out value) ? value : null;
        }

        private bool TryGetMergedValue(string key, out object value)
        {
            foreach (SettingsTableWrapperbase merged in MergedTables)
            {
                if (merged._table.ContainsKey(key))
                {
                    value = merged._table[key];
                    return true;
                }
                if (merged.TryGetMergedValue(key, out value))
                {
                    return true;
                }
            }
            value = null;
            return false;
        }

        private IEnumerable<string> GetKeys()
        {
            HashSet<string> keys = new HashSet<string>();
            foreach (object key in _table.Keys)
            {
                keys.Add((string)key);
            }
            foreach (SettingsTableWrapperbase merged in MergedTables)
            {
                keys.UnionWith(merged.GetKeys());
            }
            return keys;
        }
    }
}
