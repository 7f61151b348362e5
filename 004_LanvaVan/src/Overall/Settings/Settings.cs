/*
 * Persists the program's graphical plot settings as files in a per-user application data folder
 * and hands them out through static properties. The overall table is loaded once, on first read,
 * and kept in a static field. The measurement, 2D, 3D and cyclic voltammetry tables are read from
 * disk afresh on every get and written on every set, so each read returns a new object and edits
 * reach disk only when assigned back. Missing or unreadable files never throw on load, because the
 * loaders fall back to newly built default tables. The save methods have no exception handling of
 * their own.
 */
using LanvaVan.Graphics.Settings;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
namespace LanvaVan.Overall.Settings
{
    public class Settings
	{
        const string GraphicalSettingsOverallFileName = "GraphicalSettingsOverall.xml";
        const string GraphicalSettingsMeasurementFileName = "GraphicalSettingsMeasurement.xml";
        const string GraphicalSettingsPlot2DFileName = "GraphicalSettingsPlot2D.xml";
        const string GraphicalSettingsPlot3DFileName = "GraphicalSettingsPlot3D.xml";
        const string GraphicalSettingsCyclicVoltammetryFileName = "GraphicalSettingsCyclicVoltammetry.xml";

        private static GeneralSettingsTable _graphicalSettingsOverall;

        #region Save/Load
        protected static string UserFile(string fileName)
		{
            return System.IO.Path.Combine(EcoEnvironment.GetUserLocalApplicationDataFolder(), fileName);
		}

        /// <summary>
        /// Returns default(T), which is null for reference types, both when the file is absent and
        /// when deserialization fails. Failures are traced as errors, but the caller cannot tell a
        /// missing file from a corrupt one by the result.
        /// </summary>
        protected static T LoadObjectXml<T>(string fileName)
        {
            FilePath.CreateFolderIfNotExists(System.IO.Path.GetFullPath(fileName)); 
            if (!System.IO.File.Exists(fileName))
            {
                return default( T );
            }
            try
            {
                return XmlSerialize.Load<T>(fileName);
            }
            catch( System.Exception ex )
            {
                EcoTrace.TraceError("LoadObjectXml<T> {0} -> {1}", fileName, ex);
            }
            return default(T);
        }
        protected static object LoadObjectXml(string fileName, System.Type type )
        {
            FilePath.CreateFolderIfNotExists(System.IO.Path.GetFullPath(fileName)); 
            if (!System.IO.File.Exists(fileName))
            {
                return null;
            }
            try
            {
                return XmlSerialize.Load(fileName, type);
            }
            catch (System.Exception ex)
            {
                EcoTrace.TraceError("LoadObjectXml {0} -> {1}", fileName, ex);
            }
            return null;
        }
        protected static void SaveObjectXml(string fileName, object obj )
		{
            FilePath.CreateFolderIfNotExists(System.IO.Path.GetFullPath(fileName));
            XmlSerialize.Save(fileName, obj);
		}

        /// <summary>
        /// Returns null for a missing file or for any exception, tracing failures as warnings.
        /// Callers cast the result with as, so an object of another type also ends up as null.
        /// </summary>
        protected static object LoadObject( string fileName, System.Type type )
		{
            FilePath.CreateFolderIfNotExists(System.IO.Path.GetFullPath(fileName)); 
            if( !System.IO.File.Exists(fileName) )
            {
                return null;
            }
            try
            {
                return SerializeHelper.DeserializeBinaryformat(fileName);
            }
            catch( System.Exception ex )
            {
                EcoTrace.TraceWarning("LoadObject {0} -> {1}", fileName, ex);
            }
            return null;
		}
        protected static void SaveObject(string fullFileName, object obj)
		{
            FilePath.CreateFolderIfNotExists(System.IO.Path.GetFullPath(fullFileName));
            SerializeHelper.SerializeBinaryformat(fullFileName, obj);
		}

        /// <summary>
        /// Falls back to a new GeneralSettingsTable when the file is missing, unreadable or holds
        /// another type, so the fallback always has both its 2D and 3D sub-tables set. A table that
        /// did load is returned as read.
        /// </summary>
        private static GeneralSettingsTable LoadNPlotSettingsTable(string fileName)
        {
            var table = LoadObject(UserFile(fileName), typeof(GeneralSettingsTable)) as GeneralSettingsTable;
            if( table == null )
            {
                table = new GeneralSettingsTable();
                table.NPlotSettingsTable2D = new NPlotSettingsTable2D();
                table.NPlotSettingsTable3D = new NPlotSettingsTable3D();

                table.NPlotSettingsTable2D = new NPlotSettingsTable2D();
                table.NPlotSettingsTable3D = new NPlotSettingsTable3D();
            }
            return table;
        }

        /// <summary>
        /// The 2D and 3D loaders differ only in the default built when loading yields nothing: a
        /// new NPlotSettingsTable2D here and an NPlotSettingsTable3D in the next method.
        /// </summary>
        private static SettingsTableWrapperbase LoadNPlotSettingsTable2D(string fileName)
        {
            var table = LoadObject(UserFile(fileName), typeof(SettingsTableWrapperbase)) as SettingsTableWrapperbase;
            if (table == null)
            {
                table = new NPlotSettingsTable2D();
            }
            return table;
        }

        private static SettingsTableWrapperbase LoadNPlotSettingsTable3D(string fileName)
        {
            var table = LoadObject(UserFile(fileName), typeof(SettingsTableWrapperbase)) as SettingsTableWrapperbase;
            if (table == null)
            {
                table = new NPlotSettingsTable3D();
            }
            return table;
        }

        private static void SaveNPlotSettingsTable(string fileName, SettingsTableWrapperbase table)
        {
            SaveObject(fileName, table);
        }

		#endregion Save/Load

        /// <summary>
        /// Loads lazily on first read and caches the result, so later reads return the same
        /// instance. Changes made to that instance stay in memory until the setter saves them. The
        /// setter replaces the cache and writes the file at once.
        /// </summary>
        public static GeneralSettingsTable GraphicalSettingsOverall
        {
            get
            {
                if( _graphicalSettingsOverall == null )
                {
                    _graphicalSettingsOverall = LoadNPlotSettingsTable(UserFile(GraphicalSettingsOverallFileName));
                }
                return _graphicalSettingsOverall;
            }
            set
            {
                _graphicalSettingsOverall = value;
                SaveNPlotSettingsTable(UserFile(GraphicalSettingsOverallFileName), _graphicalSettingsOverall);
            }

        }
        /// <summary>
        /// Each read deserializes the file again, so two reads give independent objects. Changes
        /// reach disk only through the setter.
        /// </summary>
        public static SettingsTableWrapperbase GraphicalSettingsMeasurement
        {
            get
            {
                return LoadNPlotSettingsTable2D(UserFile(GraphicalSettingsMeasurementFileName));
            }
            set
            {
                SaveNPlotSettingsTable(UserFile(GraphicalSettingsMeasurementFileName), value);
            }
        }
        /// <summary>
        /// Starts from a freshly loaded measurement table and calls MergeWithTable with the cached
        /// overall table. Since the measurement table is a new object on each read, the merged
        /// result is not written back to disk.
        /// </summary>
        public static SettingsTableWrapperbase GraphicalSettingsMeasurementMerged
        {
            get
            {
                var retVal = GraphicalSettingsMeasurement;
                retVal.MergeWithTable(GraphicalSettingsOverall);
                return retVal;
            }
        }

        public static SettingsTableWrapperbase GraphicalSettingsPlot2D
        {
            get
            {
                return LoadNPlotSettingsTable2D(UserFile(GraphicalSettingsPlot2DFileName));
            }
            set
            {
                SaveNPlotSettingsTable(UserFile(GraphicalSettingsPlot2DFileName), value);
            }
        }
        public static SettingsTableWrapperbase GraphicalSettingsPlot3D
        {
            get
            {
                return LoadNPlotSettingsTable3D(UserFile(GraphicalSettingsPlot3DFileName));
            }
            set
            {
                SaveNPlotSettingsTable(UserFile(GraphicalSettingsPlot3DFileName), value);
            }
        }
        /// <summary>
        /// Uses the GeneralSettingsTable loader, so the fallback for this file is a general table
        /// with fresh 2D and 3D sub-tables rather than a single plot table.
        /// </summary>
        public static SettingsTableWrapperbase GraphicalSettingsCyclicVoltammetry
        {
            get
            {
                return LoadNPlotSettingsTable(UserFile(GraphicalSettingsCyclicVoltammetryFileName));
            }
            set
            {
                SaveNPlotSettingsTable(UserFile(GraphicalSettingsCyclicVoltammetryFileName), value);
            }
        }
    }
}
