/*
 * Holds the sort field and order for one location, persisted as an XML file in that folder. Load
 * always returns an instance bound to its file path, and each property change writes it back at
 * once.
 */
namespace LanvaVan.Shared.Database
{
    using System.IO;
    using System.Windows.Forms;
    using LanvaVan.Utils;

    public class LocationManagerSettings<T>
    {
        private string _settingsFile;
        /// <summary>
        /// Defaults to sorting by the "_text" field in ascending order.
        /// </summary>
        private string _sortField = "_text";
        private SortOrder _sortOrder = SortOrder.Ascending;

        public string SortField
        {
            get { return _sortField; }
            set
            {
                _sortField = value;
                Save();
            }
        }

        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set
            {
                _sortOrder = value;
                Save();
            }
        }

        /// <summary>
        /// A missing or unreadable file falls back to defaults. The path is bound only after
        /// deserialization, so any setter run during loading finds it unset, and Save writes
        /// nothing.
        /// </summary>
        public static LocationManagerSettings<T> Load(string fileName)
        {
            LocationManagerSettings<T> settings = null;
            if (File.Exists(fileName))
            {
                try
                {
                    settings = XmlSerialize.Load(fileName, typeof(LocationManagerSettings<T>)) as LocationManagerSettings<T>;
                }
                catch
                {
                    EcoTrace.TraceError("Error loading settings from '{0}'", fileName, "Load");
                }
            }
            if (settings == null)
            {
                settings = new LocationManagerSettings<T>();
            }
            settings._settingsFile = fileName;
            return settings;
        }

        public void Save()
        {
            if (!string.IsNullOrEmpty(_settingsFile))
            {
                // Nothing is written when the settings folder does not exist.
                if (Directory.Exists(Path.GetDirectoryName(_settingsFile)))
                {
                    XmlSerialize.Save(_settingsFile, this);
                }
            }
        }
    }
}
