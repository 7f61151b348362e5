/*
 * Load reads the settings from one XML file in the user's local application data folder. A missing
 * or unreadable file gives a fresh instance instead of an error. Save writes the current instance
 * back to that file. Each location falls back on a subfolder of the user's documents folder when
 * empty, and the getter keeps that fallback in its field.
 */
namespace LanvaVan.Shared.Database
{
    using System.IO;
    using LanvaVan.Utils;

    /// <summary>
    /// Where the program keeps the user's data files and user-defined circuits. The settings are
    /// kept in the user's application data folder; without a settings file both locations lie in
    /// the user's documents folder of the program.
    /// </summary>
    public class DatabaseManagerSettings
    {
        private const string SettingsFileName = "DatabaseManagerSettings.xml";

        private string _dataLocation;
        private string _circuitsLocation;

        public string DataLocation
        {
            get
            {
                if (string.IsNullOrEmpty(_dataLocation))
                {
                    // For a documents folder D the default is D\Data. It is stored here, so later
                    // reads return the same path.
                    _dataLocation = Path.Combine(EcoEnvironment.GetUserMyDocumentsFolder(), "Data");
                }
                return _dataLocation;
            }
            // Setting null or an empty string makes the next read fall back to the default again.
            set { _dataLocation = value; }
        }

        public string CircuitsLocation
        {
            get
            {
                if (string.IsNullOrEmpty(_circuitsLocation))
                {
                    _circuitsLocation = Path.Combine(EcoEnvironment.GetUserMyDocumentsFolder(), "Circuits");
                }
                return _circuitsLocation;
            }
            set { _circuitsLocation = value; }
        }

        private static string SettingsFile
        {
            get { return Path.Combine(EcoEnvironment.GetUserLocalApplicationDataFolder(), SettingsFileName); }
        }

        public static DatabaseManagerSettings Load()
        {
            DatabaseManagerSettings settings = null;
            string fileName = SettingsFile;
            if (File.Exists(fileName))
            {
                try
                {
                    // The `as` cast turns a result of another type into null, which also leads to
                    // a fresh instance.
                    settings = XmlSerialize.Load(fileName, typeof(DatabaseManagerSettings)) as DatabaseManagerSettings;
                }
                catch
                {
                    // The error is traced and the defaults are used. The unreadable file stays in
                    // place until the next Save overwrites it.
                    EcoTrace.TraceError("Error loading settings from '{0}'", fileName, "Load");
                }
            }
            return settings ?? new DatabaseManagerSettings();
        }

        public void Save()
        {
            // Errors while writing are not caught here and reach the caller.
            XmlSerialize.Save(SettingsFile, this);
        }
    }
}
