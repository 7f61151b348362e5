using System;
using System.IO;
using System.Xml.Serialization;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Saves objects to and loads them from XML with the XmlSerializer.
    /// </summary>
    public static class XmlSerialize
    {
        public static void Save(string fileName, object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                serializer.Serialize(writer, obj);
            }
        }

        public static object Load(string fileName, Type type)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Load(stream, type);
            }
        }

        public static object Load(Stream stream, Type type)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            return serializer.Deserialize(stream);
        }

        public static T Load<T>(string fileName)
        {
            return (T)Load(fileName, typeof(T));
        }

        public static T Load<T>(Stream stream)
        {
            return (T)Load(stream, typeof(T));
        }

        /// <summary>
        /// Loads the file, or gives the default when the file is missing or cannot be read.
        /// </summary>
        public static T LoadOrDefault<T>(string fileName, T defaultValue)
        {
            if (!File.Exists(fileName))
            {
                return defaultValue;
            }
            try
            {
                return Load<T>(fileName);
            }
            catch (Exception ex)
            {
                EcoTrace.TraceWarning("LoadOrDefault {0} -> {1}", fileName, ex.Message);
                return defaultValue;
            }
        }

        /// <summary>
        /// Copies an object by writing it to XML and reading it back.
        /// </summary>
        public static T Clone<T>(T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, obj);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
