/*
 * Lists the marker shapes available for plotted points, and PointStyleTypeConverter handles
 * conversion of the values.
 */
using System.ComponentModel;
using LanvaVan.NPlot;
using LanvaVan.Utils.Collections;
using System.Drawing;

namespace LanvaVan.Graphics
{
    [TypeConverter(typeof(PointStyleTypeConverter))]
    public enum PointStyle
    {
        /// <summary>
        /// Dot is declared first, so it is the zero value and the default of an unset PointStyle.
        /// </summary>
        Dot,
        Cross,
        Plus,
        Star,
        Pyramid,
        UpsidedownPyramid,
        TriangleUp,
        TriangleDown,
        ArrowUp,
        ArrowDown,
        Square,
        SquareFilled,
        Circle,
        Diamond,
        DiamondFilled,
        Diabolo,
        DiaboloFilled,
        FlagUp,
        FlagUpFilled,
        FlagDown,
        FlagDownFilled
    }
}
