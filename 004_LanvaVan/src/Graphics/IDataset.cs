/*
 * Contract for one plotted series. It belongs to a plot and keeps its X, Y and optional Z values
 * in separate IDataArray<double> stores. It also exposes the legend text, units, and point and
 * line styling used to draw it. Points are added one at a time or as parallel lists. DataChanged,
 * SettingsChanged and SelectionChanged notify listeners.
 */
using System.Collections.Generic;
using System.Collections;

namespace LanvaVan.Graphics
{    
    public interface IDataset
    {
        IPeldaDor Plot { get; set;}
        
        event LanvaVan.Utils.KeyValueEventHandler DataChanged;
        event LanvaVan.Utils.KeyValueEventHandler SettingsChanged;
        event LanvaVan.Utils.ValueChangeEventHandler SelectionChanged;
      
        void AddDatapoint(double x, double y);
        void AddDatapoint(double x, double y, double z);
        void AddDatapoint(LanvaVan.Utils.XYPosition point);
        void AddDatapoint(LanvaVan.Utils.XYZPosition point);
        /// <summary>
        /// The list overloads take parallel lists with one entry per point, at the same index in
        /// each list, either typed as double or untyped.
        /// </summary>
        void AddDataPoints(IList<double> x, IList<double> y);
        void AddDataPoints(IList<double> x, IList<double> y, IList<double> z);
        void AddDataPoints(IList x, IList y);
        void AddDataPoints(IList x, IList y, IList z);
        void Clear();

        /// <summary>
        /// Each coordinate has its own store, so the stores of one dataset are expected to stay the
        /// same length.
        /// </summary>
        IDataArray<double> X { get; set;}
        IDataArray<double> Y { get; set;}
        IDataArray<double> Z { get; set;}

        DrawableCollection DrawableItems { get; set; }
        DrawableCollection DrawableItemsAdditional { get; set; }

        string LegendText { get; set; }
        bool UseDefaultYAxis { get; set; }       
        PlotStyle PlotStyle { get; set; }
        bool PlotStyleIsFixed { get; set; }
        bool DrawAxes { get; set; }
        bool ZUse { get; set; }
        string Name { get; set; }
        string PointLabel { get; set; }
        bool Visible { get; set; }
        int PointSize{ get; set; }
        int LineSize { get; set; }
        PointStyle PointStyle { get; set; }
        System.Drawing.Color PointColor { get; set; }
        System.Drawing.Color LineColor { get; set; }
        int DatapointVsMarkerRate { get; set; }
        string UnitX { get; set;}
        string UnitY { get; set; }
        string UnitZ { get; set; }
        bool ShowUnitInValues { get; set; }
        bool HighLight { get; set; }

        NPlot.Marker MarkerRealTime { get; }
        bool IsRealTime {get;set;}

        System.Drawing.Drawing2D.DashStyle LineStyle { get; set; }
    }
}
