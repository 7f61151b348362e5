/*
 * Mirrors a few display options for drawable items across a 2D and a 3D settings table. Each
 * getter returns the 2D table's value, and each setter writes the value to both tables. Each
 * AllTheSame property tells whether the 3D table matches, so an editor can show a single value or
 * mark it as mixed. Both tables must be assigned before any member is used, because none of them
 * checks for null.
 */
using System.ComponentModel;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;

namespace LanvaVan.Overall.Settings
{
    public class DrawableSettingsController
    {
        public NPlotDrawableSettingsTable DrawableSettings2D { get; set; }
        public NPlotDrawableSettingsTable DrawableSettings3D { get; set; }

        /// <summary>
        /// Returns false when the 3D table's color differs from the 2D one, which can only arise
        /// when a table is changed without going through this controller. Color equality also
        /// compares how a color was named, not just its ARGB value.
        /// </summary>
        public bool ColorAllTheSame
        {
            get
            {
                if (Color != DrawableSettings3D.Color)
                {
                    return false;
                }
                return true;
            }
        }
        public System.Drawing.Color Color
        {
            get { return DrawableSettings2D.Color; }
            set
            {
                DrawableSettings2D.Color = value;
                DrawableSettings3D.Color = value;
            }
        }

        public bool PointStyleAllTheSame
        {
            get
            {
                if (PointStyle != DrawableSettings3D.PointStyle)
                {
                    return false;
                }
                return true;
            }
        }
        public PointStyle PointStyle
        {
            get { return DrawableSettings2D.PointStyle; }
            set
            {
                DrawableSettings2D.PointStyle = value;
                DrawableSettings3D.PointStyle = value;
            }
        }

        public bool PointSizeAllTheSame
        {
            get
            {
                if (PointSize != DrawableSettings3D.PointSize)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// PointSize is read from the 2D table only; the 3D value shows up only through
        /// PointSizeAllTheSame.
        /// </summary>
        public int PointSize
        {
            get { return DrawableSettings2D.PointSize; }
            set
            {
                DrawableSettings2D.PointSize = value;
                DrawableSettings3D.PointSize = value;
            }
        }

        public bool LineSizeAllTheSame
        {
            get
            {
                if (LineSize != DrawableSettings3D.LineSize)
                {
                    return false;
                }
                return true;
            }
        }
        public int LineSize
        {
            get { return DrawableSettings2D.LineSize; }
            set
            {
                DrawableSettings2D.LineSize = value;
                DrawableSettings3D.LineSize = value;
            }
        }

        /// <summary>
        /// Resets every property of each table that its TypeDescriptor descriptor reports as
        /// resettable and leaves the rest untouched. The 2D and 3D tables are handled one after the
        /// other with no shared state.
        /// </summary>
        public void ResetAllSettings()
        {
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(DrawableSettings2D))
            {
                if (d.CanResetValue(DrawableSettings2D))
                {
                    d.ResetValue(DrawableSettings2D);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(DrawableSettings3D))
            {
                if (d.CanResetValue(DrawableSettings3D))
                {
                    d.ResetValue(DrawableSettings3D);
                }
            }
        }

    }
}
