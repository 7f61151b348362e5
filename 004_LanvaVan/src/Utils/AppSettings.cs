/*
 * Keeps named setting values in a sorted list keyed by string and saves or loads that whole list
 * with either a SOAP or a binary formatter. The Load overloads run from a file name to a read-only
 * FileStream to an IFormatter, and the deserialized list replaces the current one; the Save
 * overloads follow the same path to write it out. Overloads that take only a file name use SOAP.
 * Getters return the caller's default when the key is absent, and SetValue replaces any existing
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Utils
{
    public class AppSettings
    {

        // Constructor
        public AppSettings()
        {
            // The list starts empty, so getters, SetValue and Count work before any Load.
            m_ObjectList = new SortedList();
        }

        #region Public Load Methods
        public void Load(FileStream fs, FormatterType type)
        {
            IFormatter f;

            if (type == FormatterType.Soap)
            {
                f = new SoapFormatter();
            }
            else
            {
                f = new BinaryFormatter();
            }

            Load(fs, f);
        }

        public void Load(FileStream fs, IFormatter Formatter)
        {
            // The list is cleared first, so if deserialization fails with something other than a
            // SerializationException it stays null and GetValue returns defaults.
            m_ObjectList = null;

            if (fs != null)
            {
                try
                {
                    // A settings file holds only the sorted list (and its comparer) of string and number values.
                    Formatter.Binder = new AllowedTypesSerializationBinder(new string[0],
                        new[] { "mscorlib:System.Collections.SortedList", "mscorlib:System.Collections.Comparer", "mscorlib:System.Globalization.CompareInfo" });
                    // If the stream holds an object that is not a SortedList, the cast throws
                    // InvalidCastException and the list stays null.
                    m_ObjectList = (SortedList)Formatter.Deserialize(fs);
                }
                catch (SerializationException e)
                {
                    // On a format error the list is reset to empty before the exception is
                    // rethrown.
                    m_ObjectList = new SortedList();
                    throw e;
                }

            }
            else
            {
                // A null stream gives an empty list rather than an error.
                m_ObjectList = new SortedList();
            }
        }

        public void Load(string fileName)
        {
            Load(fileName, FormatterType.Soap);
        }

        public void Load(string fileName, FormatterType type)
        {
            FileStream fs = null;

            try
            {
                // FileMode.Open throws if the file does not exist, before the list is touched, so
                // earlier values remain.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                Load(fs, type);

            }
            finally
            {
                if (fs != null)
                {
                    // Closing in finally releases the handle even when deserialization throws.
                    fs.Close();
                }
            }
        }
        #endregion

        #region Public Save Methods
        public void Save(FileStream fs, IFormatter Formatter)
        {
            try
            {
                // The whole list is written as one object graph, which is the shape Load casts
                // back to SortedList.
                Formatter.Serialize(fs, m_ObjectList);
            }
            catch (SerializationException e)
            {
                throw e;
            }
        }

        public void Save(FileStream fs, FormatterType type)
        {
            IFormatter f;

            if (type == FormatterType.Soap)
            {
                f = new SoapFormatter();
            }
            else
            {
                f = new BinaryFormatter();
            }

            Save(fs, f);
        }

        public void Save(string fileName)
        {
            Save(fileName, FormatterType.Soap);
        }

        public void Save(string FileName, FormatterType type)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Create makes a new file or truncates an existing one before anything is
                // written.
                fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);

                Save(fs, type);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
        #endregion

        #region GetSetMethods
        public string GetValue(string Key, string defaultValue)
        {
            return (string)GetValue(Key, (object)defaultValue);
        }

        public object GetValue(string Key, object defaultValue)
        {
            if (m_ObjectList == null)
            {
                return defaultValue;
            }
            if (m_ObjectList.ContainsKey(Key))
            {
                // The stored object is returned as is, with no conversion to the caller's expected
                // type.
                return m_ObjectList[Key];
            }
            else
            {
                return defaultValue;
            }
        }

        public string GetValueString(string Key, string defaultValue)
        {
            return (string)GetValue(Key, (object)defaultValue);
        }

        public int GetValueInt(string Key, int defaultValue)
        {
            // The unboxing cast needs a boxed int; a stored string such as "5" throws
            // InvalidCastException, while a missing key returns the boxed default, which unboxes
            // fine.
            return (int)GetValue(Key, defaultValue);
        }

        public void SetValue(string Key, object Object)
        {

            // SortedList.Add throws on a duplicate key, so an existing entry is removed first;
            // setting "Width" to 1 and then to 2 leaves 2.
            if (m_ObjectList.ContainsKey(Key))
            {
                m_ObjectList.Remove(Key);
            }
            m_ObjectList.Add(Key, Object);
        }

        #endregion

        #region properties
        public int Count
        {
            get
            {
                return m_ObjectList.Count;
            }
        }
        #endregion

        #region Private fields

        private SortedList m_ObjectList;
        #endregion

    }
}
