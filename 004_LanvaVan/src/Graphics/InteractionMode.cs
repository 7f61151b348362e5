using System;

namespace LanvaVan.Graphics
{
    /// <summary>
    /// The three handlers share one signature, so one method can serve all selection events.
    /// </summary>
    public delegate void SinglePointEventHandler(object sender, SelectPointsEventArgs e);
    public delegate void LinePointsEventHandler(object sender, SelectPointsEventArgs e);
    public delegate void LinePointsContinuousEventHandler(object sender, SelectPointsEventArgs e);

    /// <summary>
    /// NOTICE: to prevent confusion of Bundel Contents the values are listet non-bitwise.
    /// </summary>
    public enum InteractionMode
    {
        /// <summary>
        /// The numbers are sequential, not bit flags, so modes cannot be combined.
        /// </summary>
        None = 0,// = eplotmode.none,
        ZoomOrRotate = 1,// = eplotmode.pointer,
        DatasetSelection = 2,// = eplotmode.selectdataset,
        StepThroughData = 3,// = eplotmode.stepthroughdata,
        Range = 4,// = eplotmode.selectrange,
        Point = 5,// = eplotmode.selectpoint,
        Line = 6,// = eplotmode.selectline,
        DataLine = 7,// = eplotmode.selectdataline,
        MultiPointLine = 8,// = eplotmode.selectpointline,
    }
}
