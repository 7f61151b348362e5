/*
 * Loads a settings object of type T from an XML file, or returns a new T when the file is absent;
 * Save writes the current instance after calling FilePath.CreateFolderIfNotExists.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace LanvaVan.Utils.Datastore
{
    public abstract class XmlSettingsBase
    {
        public static T Load<T>(string fileName)
        {
            if (File.Exists(fileName))
            {
                return (T) XmlSerialize.Load(fileName, typeof (T));
            }
            return Activator.CreateInstance<T>();
        }

        public void Save(string fileName)
        {
            FilePath.CreateFolderIfNotExists(fileName);
            XmlSerialize.Save(fileName, this);
        }
    }
}
