/*
 * Persists a controlled object's DataStore to a file as XML and reads it back through a stream
 * deserializer that subclasses supply. Saving opens the file for writing and passes its stream to
 * the virtual SaveSettings(Stream); loading opens it read-only and passes the stream to the
 * abstract LoadSettings. Both wrap any failure in a new Exception and close the stream in finally.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace LanvaVan.Utils.Datastore.DataStorer
{
    /// <summary>
    /// provides filestream-functionality for an object
    /// </summary>
    public abstract class Datastorer
    {
        /// <summary>
        /// Deserializes the settings
        /// </summary>
        /// <param name="stream">Stream</param>
        protected abstract void LoadSettings(IDatastorerControlled controlledObject, Stream stream);

        /// <summary>
        /// Gets the filename of the settings file
        /// </summary>

        public string FileName { get; }

        /// <summary>
        /// Gets the controlled object
        /// </summary>

        public IDatastorerControlled ControlledObject { get; }

        /// <summary>
        /// Leaves ControlledObject and FileName null and loads nothing.
        /// </summary>
        public Datastorer()
        {
        }

        public Datastorer(IDatastorerControlled controlledObject, string fileName)
        {
            ControlledObject = controlledObject;
            FileName = fileName;
            // Loading runs from the constructor, so an overriding LoadSettings runs before a
            // derived constructor's body.
            try
            {
                LoadSettings();
            }
            catch
            {
                // Any load failure, a missing file included, falls back to writing the current
                // DataStore to FileName; an error there escapes the constructor.
                SaveSettings();
            }
        }

        /// <summary>
        /// Saves the data
        /// </summary>
        public void SaveSettings()
        {
            Stream stream = null;
            try
            {
                // StreamWriter creates the file or truncates an existing one.
                stream = new StreamWriter(FileName).BaseStream;
                SaveSettings(stream);
            }
            catch (Exception ex)
            {
                throw new Exception("Settings cannot be serialized. ", ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        protected virtual void SaveSettings(Stream stream)
        {
            var dataStore = ControlledObject.DataStore;
            // The serializer uses the runtime type, so a derived store is written with its own
            // members.
            XmlSerializer writer = new XmlSerializer(dataStore.GetType());
            writer.Serialize(stream, dataStore);
        }

        /// <summary>
        /// Loads the data
        /// </summary>
        public virtual void LoadSettings()
        {
            LoadSettings(ControlledObject, FileName);
        }

        /// <summary>
        /// Loads the properties
        /// </summary>
        private void LoadSettings(IDatastorerControlled controlledObject, string fileName)
        {
            FileStream stream = null;
            try
            {
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                LoadSettings(controlledObject, stream);
            }
            catch (Exception ex)
            {
                throw new Exception("Settings cannot be deserialized. ", ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }
    }
}
