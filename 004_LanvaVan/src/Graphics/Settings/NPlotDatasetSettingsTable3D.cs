/*
 * Three-dimensional dataset settings with no options of their own. Both constructors pass through
 * to NPlotDatasetSettingsTable, the parameterless one reaching its new-SettingsTable constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics.Datastore;

namespace LanvaVan.Graphics.Settings
{
    [Serializable]
    public class NPlotDatasetSettingsTable3D : NPlotDatasetSettingsTable
    {
        public NPlotDatasetSettingsTable3D(SettingsTable mergeTable)
            : base(mergeTable)
        {

        }

        public NPlotDatasetSettingsTable3D()
        {

        }
    }
}
