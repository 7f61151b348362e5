/*
 * Axis settings for three-dimensional plots. They add a Position entry whose fallback is
 * AxisPosition.Minimum. ApplyTo sets the axis position first and then runs the base copy of every
 * shared option.
 */
using System;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics.Datastore;

namespace LanvaVan.Graphics.Settings
{
    [Serializable]
    public class NPlotAxisSettingsTable3D : NPlotAxisSettingsTable
    {
        private const AxisPosition DefaultPosition = AxisPosition.Minimum;

        public NPlotAxisSettingsTable3D(SettingsTable mergeTable)
            : base(mergeTable)
        {

        }

        public NPlotAxisSettingsTable3D()
        {
            
        }
        
        /// <summary>
        /// This property has no DisplayName attribute, so a property grid shows the raw name
        /// Position. Its value is stored under that same key.
        /// </summary>
        public AxisPosition Position
        {
            get
            {
                return (AxisPosition)GetValue("Position", DefaultPosition);
            }
            set
            {
                SetValue("Position", value);
            }
        }

        public override void ApplyTo(IEcoAxis axis)
        {
            axis.Position = this.Position;
            base.ApplyTo(axis);
        }
    }
}
