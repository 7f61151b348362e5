using System;

namespace LanvaVan.Utils.Datastore
{
    /// <summary>
    /// The settings a command (or the program as a whole) keeps for showing its data: the plot,
    /// dataset and drawable tables for 2D and 3D, the tree view table, and free keys (set through
    /// the indexer or Add). A table this table does not hold itself reads as null, so a caller
    /// that changes one creates it here rather than changing the one of a merged (ancestor's)
    /// table; the tables it holds read the keys they lack from the tables of the same name in the
    /// merged tables.
    /// </summary>
    [Serializable]
    public class GeneralSettingsTable : SettingsTableWrapperbase
    {
        private const string NPlotSettingsTable2DKey = "NPlotSettingsTable2D";
        private const string NPlotSettingsTable3DKey = "NPlotSettingsTable3D";
        private const string NPlotDatasetSettingsTable2DKey = "NPlotDatasetSettingsTable2D";
        private const string NPlotDatasetSettingsTable3DKey = "NPlotDatasetSettingsTable3D";
        private const string NPlotDrawableSettingsTable2DKey = "NPlotDrawableSettingsTable2D";
        private const string NPlotDrawableSettingsTable3DKey = "NPlotDrawableSettingsTable3D";
        private const string TreeViewSettingsTableKey = "TreeViewSettingsTable";

        public SettingsTable NPlotSettingsTable2D
        {
            get { return GetOwnTable(NPlotSettingsTable2DKey); }
            set { SetValue(NPlotSettingsTable2DKey, value); }
        }

        public SettingsTable NPlotSettingsTable3D
        {
            get { return GetOwnTable(NPlotSettingsTable3DKey); }
            set { SetValue(NPlotSettingsTable3DKey, value); }
        }

        public SettingsTable NPlotDatasetSettingsTable2D
        {
            get { return GetOwnTable(NPlotDatasetSettingsTable2DKey); }
            set { SetValue(NPlotDatasetSettingsTable2DKey, value); }
        }

        public SettingsTable NPlotDatasetSettingsTable3D
        {
            get { return GetOwnTable(NPlotDatasetSettingsTable3DKey); }
            set { SetValue(NPlotDatasetSettingsTable3DKey, value); }
        }

        public SettingsTable NPlotDrawableSettingsTable2D
        {
            get { return GetOwnTable(NPlotDrawableSettingsTable2DKey); }
            set { SetValue(NPlotDrawableSettingsTable2DKey, value); }
        }

        public SettingsTable NPlotDrawableSettingsTable3D
        {
            get { return GetOwnTable(NPlotDrawableSettingsTable3DKey); }
            set { SetValue(NPlotDrawableSettingsTable3DKey, value); }
        }

        public SettingsTable TreeViewSettingsTable
        {
            get { return GetOwnTable(TreeViewSettingsTableKey); }
            set { SetValue(TreeViewSettingsTableKey, value); }
        }

        private SettingsTable GetOwnTable(string key)
        {
            return ContainsKey(key) ? (SettingsTable)GetValue(key, null) : null;
        }
    }
}
