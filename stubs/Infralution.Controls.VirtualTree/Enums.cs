// Stand-in for the Infralution VirtualTree grid control: its enumerations, with the members the
// callers use.
using System;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>Which grid lines are drawn between cells.</summary>
    public enum LineStyle
    {
        None = 0,
        Vertical = 1,
        Horizontal = 2,
        VerticalAndHorizontal = 3,
        Both = VerticalAndHorizontal
    }

    /// <summary>How a column's width is chosen; this stand-in only sizes columns on request.</summary>
    public enum ColumnAutoSizePolicy
    {
        Manual = 0,
        AutoSize = 1
    }

    public enum ColumnSortDirection
    {
        None = 0,
        Ascending = 1,
        Descending = 2
    }

    /// <summary>
    /// Where a dragged item lands relative to a row: above it, below it or onto it (the row
    /// becomes its parent). Before/After/Over name the same places. Inside is a drop into the row's
    /// own children list; the stand-in's mouse handling never produces it.
    /// </summary>
    [Flags]
    public enum RowDropLocation
    {
        None = 0,
        Above = 1,
        Below = 2,
        OnParent = 4,
        Inside = 8,
        Before = Above,
        After = Below,
        Over = OnParent
    }
}
