/*
 * Two-dimensional axis settings that add no entries of their own: both constructors and ApplyTo
 * defer entirely to NPlotAxisSettingsTable.
 */
using System;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Graphics.Settings
{
    [Serializable]
    public class NPlotAxisSettingsTable2D:NPlotAxisSettingsTable 
    {
        public NPlotAxisSettingsTable2D(SettingsTable mergeTable)
            : base(mergeTable)
        {

        }

        public NPlotAxisSettingsTable2D()
        {

        }

        public override void ApplyTo(IEcoAxis axis)
        {
            base.ApplyTo(axis);
        }
    }
}
