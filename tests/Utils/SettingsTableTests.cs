/*
 * Checks that NPlotDatasetSettingsTable keeps its values in the SettingsTable it wraps, so a
 * second wrapper over the same store reads them back. A value that is not set is taken from a
 * merged table first and then from the built-in default.
 */
using System.Drawing;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;
using LanvaVan.Utils.Datastore;
using Xunit;

namespace Tests.Utils
{
    /// <summary>A plot's data set settings kept in a settings table, with defaults from a merged table.</summary>
    public class SettingsTableTests
    {
        [Fact]
        public void ADatasetSettingsTableKeepsItsValuesInTheTableItWraps()
        {
            var store = new SettingsTable();
            var settings = new NPlotDatasetSettingsTable(store) { PointSize = 7, PointColor = Color.Red };

            // A new wrapper over the same store, so the values can only come from the store.
            var again = new NPlotDatasetSettingsTable(store);

            Assert.Equal(7, again.PointSize);
            Assert.Equal(Color.Red, again.PointColor);
        }

        [Fact]
        public void AValueNotSetFallsBackToTheMergedTableThenToTheDefault()
        {
            var general = new NPlotDatasetSettingsTable(PlotStyle.CombiPlot, 1, Color.Blue);
            var own = new NPlotDatasetSettingsTable { LineSize = 4 };
            var defaults = new NPlotDatasetSettingsTable();

            // own sets only LineSize. After the merge, values it did not set are read from
            // general, while its own LineSize of 4 is kept.
            own.MergeWithTable(general);

            Assert.Equal(4, own.LineSize);
            Assert.Equal(3, own.PointSize);
            Assert.Equal(PlotStyle.CombiPlot, own.PlotStyle);
            // defaults is never merged, so Dot here is the built-in default.
            Assert.Equal(PointStyle.Dot, defaults.PointStyle);
        }
    }
}
