using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Utils.Datastore
{
    /// <summary>
    /// Base of the typed settings tables: a settings table whose values live in a wrapped
    /// SettingsTable (which can be shared). Each property of a derived table reads its key through
    /// GetValue with a default and writes it through SetValue.
    /// Other tables can be merged in: a key this table does not hold is then read from them, in
    /// the order they were merged, so values set closer to a command take precedence over those of
    /// its ancestors and the overall settings. Nested tables (a table kept under a key) are merged
    /// the same way, key by key.
    /// </summary>
    [Serializable]
    public abstract class SettingsTableWrapperbase : SettingsTable
    {
        private SettingsTable _table;

        [NonSerialized]
        private List<SettingsTable> _mergedTables;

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

        private List<SettingsTable> MergedTables
        {
            get
            {
                if (_mergedTables == null)
                {
                    _mergedTables = new List<SettingsTable>();
                }
                return _mergedTables;
            }
        }

        /// <summary>
        /// Gets the value of a key: this table's own, else that of the first merged table that
        /// has it, else the default. A default that is itself a settings table is kept in this
        /// table (merged with the nested tables of the merged tables), so changes made to it stay.
        /// </summary>
        public override object GetValue(string key, object defaultValue)
        {
            if (_table.ContainsKey(key))
            {
                return _table[key];
            }
            SettingsTableWrapperbase nested = defaultValue as SettingsTableWrapperbase;
            if (nested != null)
            {
                _table.SetValue(key, nested);
                foreach (SettingsTable merged in MergedTables)
                {
                    nested.MergeWithTable(GetValueOf(merged, key) as SettingsTable);
                }
                return nested;
            }
            object value;
            return TryGetMergedValue(key, out value) ? value : defaultValue;
        }

        public override void SetValue(string key, object value)
        {
            _table.SetValue(key, value);
        }

        public override object this[string key]
        {
            get { return GetValue(key, null); }
            set { SetValue(key, value); }
        }

        /// <summary>
        /// Says whether this table itself (not a merged one) holds the key.
        /// </summary>
        public override bool ContainsKey(string key)
        {
            return _table.ContainsKey(key);
        }

        public override ICollection Keys
        {
            get { return _table.Keys; }
        }

        /// <summary>
        /// Reads the keys this table does not hold from the given table from now on (after the
        /// tables merged before it).
        /// </summary>
        public void MergeWithTable(SettingsTable table)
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
                    nested.MergeWithTable(GetValueOf(table, (string)key) as SettingsTable);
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

        /// <summary>
        /// Gets the value a table gives for a key: its own or, for a settings table wrapper, that
        /// of its merged tables; null when it gives none.
        /// </summary>
        private static object GetValueOf(SettingsTable table, string key)
        {
            SettingsTableWrapperbase wrapper = table as SettingsTableWrapperbase;
            if (wrapper != null)
            {
                return wrapper.GetMergedValue(key);
            }
            return table.GetValue(key, null);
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
            foreach (SettingsTable merged in MergedTables)
            {
                if (merged.ContainsKey(key))
                {
                    value = merged[key];
                    return true;
                }
                SettingsTableWrapperbase wrapper = merged as SettingsTableWrapperbase;
                if (wrapper != null && wrapper.TryGetMergedValue(key, out value))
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
            foreach (SettingsTable merged in MergedTables)
            {
                SettingsTableWrapperbase wrapper = merged as SettingsTableWrapperbase;
                if (wrapper != null)
                {
                    keys.UnionWith(wrapper.GetKeys());
                }
                else
                {
                    foreach (object key in merged.Keys)
                    {
                        keys.Add((string)key);
                    }
                }
            }
            return keys;
        }
    }
}
