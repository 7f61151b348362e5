/*
 * Keeps a key-value table that can be saved to a file in SOAP format and read back. Save
 * serializes the whole object. The static Load overloads rebuild it, and the two-argument form can
 * return an empty table when the file is absent.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Soap;

namespace LanvaVan.Shared
{

    #region DataStoreTable


    [Serializable]
    public class DataStoreTable
    {
        private Hashtable _hashtable;
        public DataStoreTable()
        {
            _hashtable = new Hashtable();
        }
        /// <summary>
        /// A key stored with a null value returns null, not defaultValue, because only the key's
        /// presence is tested.
        /// </summary>
        public object GetValue(object key, object defaultValue)
        {
            if (_hashtable.ContainsKey(key))
                return _hashtable[key];
            return defaultValue;
        }


        public Hashtable Table
        {
            get { return _hashtable; }
            set { _hashtable = value; }
        }

        /// <summary>
        /// Removing the key first makes Add overwrite an existing entry instead of throwing, as
        /// Hashtable.Add does on a duplicate key.
        /// </summary>
        public void Add(object key, object value)
        {
            if (_hashtable.ContainsKey(key))
                _hashtable.Remove(key);

            _hashtable.Add(key, value);
        }
        public void Save(string fileName)
        {
            System.IO.FileStream fs = null;
            try
            {
                // FileMode.Create truncates an existing file, so each save replaces the previous
                // contents.
                fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
                SoapFormatter f = new SoapFormatter();
                f.Serialize(fs, this);
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        public static DataStoreTable Load(string fileName, bool create)
        {
            // When the file is missing and create is false, control falls to the one-argument
            // Load, whose FileMode.Open throws.
            if (!System.IO.File.Exists(fileName))
            {
                if (create)
                    return new DataStoreTable();
            }
            return Load(fileName);
        }

        public static DataStoreTable Load(string fileName)
        {
            DataStoreTable table = null;
            System.IO.FileStream fs = null;

            try
            {
                fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open);

                SoapFormatter f = new SoapFormatter();
                table = (DataStoreTable)f.Deserialize(fs);
            }
            finally
            {
                // The stream is closed even when deserialization throws, and the exception still
                // reaches the caller.
                if (fs != null) fs.Close();
            }
            return table;
            
        }
    }
    #endregion

}
