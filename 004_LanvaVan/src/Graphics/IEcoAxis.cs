/*
 * Contract for a plot axis. It covers the label and tick text appearance, the scale type and mode,
 * reversal, minimum and maximum scale values with separate expanded bounds, significant digits and
 * position. Its NumberFormatter, with the style set by FormatStyle, formats the values.
 */
using LanvaVan.NPlot;

namespace LanvaVan.Graphics
{
    public interface IEcoAxis
    {
        bool ShowLabel { get; set;}
        string Label { get; set; }
        System.Drawing.Color LabelColor { get; set;}
        System.Drawing.Font LabelFont { get; set;}
        System.Drawing.Color AxisColor {get; set;}
        System.Drawing.Color TickTextColor { get; set;}
        System.Drawing.Font TickTextFont { get; set;}
        float TickTextAngle {get;set;}
        AxisType AxisType { get; set; }
        ScaleMode ScaleMode { get; set;}
        bool Reversed { get; set; }
        double ScaleMinValue { get; set;}
        double ScaleMaxValue { get; set;}

        double ScaleMinValueExpand { get; set; }
        double ScaleMaxValueExpand { get; set; }

        int NumberSignificantDigits { get; set; }

        AxisPosition Position { get; set; }

        NumberFormatter NumberFormatter { get;}
        NumberFormatter.Style FormatStyle { get; set;}

        bool Enabled { get; set; }
    }
}
