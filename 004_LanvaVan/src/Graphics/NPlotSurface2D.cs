/*
 * A WinForms plot control that wraps a two-dimensional plot surface and adds zoom undo, axis
 * visibility, legend placement, grid selection and clipboard export on top of it. Draw copies each
 * Axes entry's Enabled setting onto the inner surface's axis Hidden flag, then hands drawing to
 * the inner surface. Before zooming, CacheAxes stores clones of the four axes. OriginalDimensions
 * puts those clones back and empties the cache. Clear and ClearData also empty the cache, so a
 * later restore cannot bring back axes that belonged to removed data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty.Interactions;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics
{
  [ToolboxBitmap(typeof(NPlotSurface2D), "icon.ico")]
  public class NPlotSurface2D : NPlotSurface
  {
    private ToolTip _coordinates;

    /// <summary>
    /// Snapshots of the axes as they were before zooming, filled by CacheAxes. A null value means
    /// no snapshot is held, and the four fields are set and reset together.
    /// </summary>
    private Axis _xAxisZoomCache;
    private Axis _yAxisZoomCache;
    private Axis _xAxis2ZoomCache;
    private Axis _yAxis2ZoomCache;

    public PlotSurface2D InnerPlotSurface2D
    {
      // The 'as' cast yields null when _ps is unset or holds another surface type, and members
      // such as Clear use the result without a null check.
      get { return this._ps as PlotSurface2D; }
    }

    /// <summary>
    /// Combined with the zoom cache in IsOriginalDimensions, so a surface counts as unzoomed only
    /// when no snapshot exists and this flag is set.
    /// </summary>
    private bool _originalDimensions = true;
    private System.ComponentModel.IContainer components;
    public bool DateTimeToolTip;

    public NPlotSurface2D()
    {
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._coordinates = new System.Windows.Forms.ToolTip(this.components);
    }

    #region Methods

    #region Overrides of NPlotSurface

    /// <summary>
    /// Sets inner plot surface to an instance of PlotSurface2D.
    /// </summary>
    protected override void SetInnerPlotSurface()
    {
      this._ps = new PlotSurface2D();
    }

    /// <summary>
    /// At design time a placeholder frame is drawn first, and the real plot is then drawn over it
    /// when possible. Any exception is logged by message only and swallowed, so a failed paint does
    /// not reach the caller.
    /// </summary>
    public override void Draw(System.Drawing.Graphics g, Rectangle bounds, PaintEventArgs pe)
    {
      try
      {
        //Only draw a test pattern in design mode.
        if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        {
          this.drawDesignMode(g, bounds);
        }

        // Zero-size bounds or a missing inner surface skip all drawing, which avoids layout on an
        // empty area.
        if (this._ps == null || bounds.Height == 0 || bounds.Width == 0)
          return;

        //Control the display of axes.
        if (this.Axes[0] != null && this.InnerPlotSurface2D.XAxis != null)
          this.InnerPlotSurface2D.XAxis.Hidden = !this.Axes[0].Enabled;

        // Axes index 0 controls XAxis, 1 controls YAxis and 2 controls YAxis2, the same order as
        // InnerAxes. XAxis2 has no Enabled mapping here.
        if (this.Axes[1] != null && this.InnerPlotSurface2D.YAxis != null)
          this.InnerPlotSurface2D.YAxis.Hidden = !this.Axes[1].Enabled;

        if (this.Axes[2] != null && this.InnerPlotSurface2D.YAxis2 != null)
          this.InnerPlotSurface2D.YAxis2.Hidden = !this.Axes[2].Enabled;

        this.InnerPlotSurface2D.Draw(g, bounds, pe);
      }
      catch (Exception ex)
      {
        Utils.EcoTrace.TraceError(ex.Message, null, "Draw");
      }
    }

    /// <summary>
    /// The fix flag is ignored, so this overload draws exactly as the three-argument one does.
    /// </summary>
    public override void Draw(System.Drawing.Graphics g, Rectangle bounds, PaintEventArgs pe, bool fix)
    {
      this.Draw(g, bounds, pe);
    }

    /// <summary>
    /// Draws design mode, if in design mode
    /// </summary>
    /// <param name="g">graphing object</param>
    /// <param name="bounds">bounds to draw in</param>
    private void drawDesignMode(System.Drawing.Graphics g, Rectangle bounds)
    {
      // The frame is inset by 2 pixels on each side. For bounds (0,0,100,50) the rectangle is at
      // (2,2) with size 96x46. The title text starts at the centre point (50,25), so it begins at
      // the centre rather than being centred.
      g.DrawRectangle(new Pen(Color.Black), bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4);
      g.DrawString("PlotSurface2D: " + this.Title, this.TitleFont, this.TitleBrush, bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
    }

    #endregion

    /// <summary>
    /// Clear all data and drawables in the control
    /// </summary>
    public void Clear()
    {
      // Reset the cached axis transformations
      this._xAxisZoomCache = null;
      this._yAxisZoomCache = null;
      this._xAxis2ZoomCache = null;
      this._yAxis2ZoomCache = null;

      // Clear data
      this.InnerPlotSurface2D.Clear();
      // Unlike ClearData, this also drops the registered user interactions.
      this.UserInteractions.Clear();
    }

    /// <summary>
    /// Resets the zoom cache and the data but keeps interactions and other settings that Clear
    /// would remove.
    /// </summary>
    public void ClearData()
    {
      // Reset the cached axis transformations
      this._xAxisZoomCache = null;
      this._yAxisZoomCache = null;
      this._xAxis2ZoomCache = null;
      this._yAxis2ZoomCache = null;

      // Clear data
      this.InnerPlotSurface2D.ClearData();
    }

    #region Overloaded Set Interactions

    /// <summary>
    /// Gets the step through data interaction.
    /// </summary>
    /// <returns></returns>
    protected override ExtendedInteraction GetStepThroughDataInteraction()
    {
      // Supplies the 2D variant of the interaction the base control asks for. The next two
      // overrides follow the same pattern.
      return new StepThroughData2D();
    }

    /// <summary>
    /// Gets the dataset selection interaction.
    /// </summary>
    /// <returns></returns>
    protected override ExtendedInteraction GetDatasetSelectionInteraction()
    {
      return new DatasetSelection2D();
    }

    /// <summary>
    /// Gets the point selection interaction.
    /// </summary>
    /// <returns></returns>
    protected override ExtendedInteraction GetPointSelectionInteraction()
    {
      return new PointSelection2D();
    }

    /// <summary>
    /// Repaints after every interaction so that selections and stepping show at once.
    /// </summary>
    public override void OnInteractionOccured(object sender)
    {
      base.Refresh();
    }

    #endregion

    /// <summary>
    /// Internal axis indexes
    /// </summary>
    public override Axis[] InnerAxes
    {
      get
      {
        // A new array is built on each access, in the order X, Y, Y2, X2. Entries are null for
        // axes the inner surface does not have.
        return new Axis[]
               {
                   this.InnerPlotSurface2D.XAxis,
                   this.InnerPlotSurface2D.YAxis,
                   this.InnerPlotSurface2D.YAxis2,
                   this.InnerPlotSurface2D.XAxis2
               };
      }
    }


    /// <summary>
    /// Sets the axes to their original dimensions.
    /// </summary>
    /// <remarks>Requires zooming to have been performed.</remarks>
    public virtual void OriginalDimensions()
    {
      // Only the X axis snapshot gates the restore, but all four axes are then assigned. An axis
      // that was null when cached therefore becomes null again. Clearing the cache afterwards lets
      // the next CacheAxes take a fresh snapshot.
      if (this._xAxisZoomCache != null)
      {
        this.InnerPlotSurface2D.XAxis = this._xAxisZoomCache;
        this.InnerPlotSurface2D.YAxis = this._yAxisZoomCache;
        this.InnerPlotSurface2D.XAxis2 = this._xAxis2ZoomCache;
        this.InnerPlotSurface2D.YAxis2 = this._yAxis2ZoomCache;
        this._xAxisZoomCache = null;
        this._yAxisZoomCache = null;
        this._xAxis2ZoomCache = null;
        this._yAxis2ZoomCache = null;
      }

      // Refresh axes and data
      this.Refresh(true, true);

      // Invalidate cached plot image
      this.Invalidate();
      // Set last, so IsOriginalDimensions reports true once the cache has been emptied above.
      this._originalDimensions = true;
    }

    protected override void CreateLegend()
    {
      // Each call builds a new Legend2D and replaces any earlier legend rather than changing it.
      if (this.ShowLegend)
      {
        var legend = new Legend2D();

        legend.BorderStyle = this.LegendBorderStyle;
        legend.HorizontalEdgePlacement = Legend2D.Placement.Inside;
        legend.Font = this.LegendFont;
        legend.TextColor = this.LegendTextColor;
        legend.ContextMenuStrip = this._contextMenuLegend;

        // Inside positions use offsets of 10 pointing inward from the attached corner, for example
        // -10,-10 for bottom right. Outside positions move only horizontally, by -40 on the left
        // or 20 on the right. A value not listed gets no offsets and no AttachTo call.
        switch (LegendPosition)
        {
          case PositionLegend.TopLeftIn:
            legend.XOffset = 10;
            legend.YOffset = 10;
            legend.AttachTo(PlotSurface.XAxisPosition.Top, PlotSurface.YAxisPosition.Left);
            legend.VerticalEdgePlacement = Legend2D.Placement.Inside;
            break;
          case PositionLegend.BottomLeftIn:
            legend.XOffset = 10;
            legend.YOffset = -10;
            legend.AttachTo(PlotSurface.XAxisPosition.Bottom, PlotSurface.YAxisPosition.Left);
            legend.VerticalEdgePlacement = Legend2D.Placement.Inside;
            break;
          case PositionLegend.TopRightIn:
            legend.XOffset = -10;
            legend.YOffset = 10;
            legend.AttachTo(PlotSurface.XAxisPosition.Top, PlotSurface.YAxisPosition.Right);
            legend.VerticalEdgePlacement = Legend2D.Placement.Inside;
            break;
          case PositionLegend.BottomRightIn:
            legend.XOffset = -10;
            legend.YOffset = -10;
            legend.AttachTo(PlotSurface.XAxisPosition.Bottom, PlotSurface.YAxisPosition.Right);
            legend.VerticalEdgePlacement = Legend2D.Placement.Inside;
            break;
          case PositionLegend.TopLeftOut:
            legend.XOffset = -40;
            legend.YOffset = 0;
            legend.AttachTo(PlotSurface.XAxisPosition.Top, PlotSurface.YAxisPosition.Left);
            legend.VerticalEdgePlacement = Legend2D.Placement.Outside;
            break;
          case PositionLegend.BottomLeftOut:
            legend.XOffset = -40;
            legend.YOffset = 0;
            legend.AttachTo(PlotSurface.XAxisPosition.Bottom, PlotSurface.YAxisPosition.Left);
            legend.VerticalEdgePlacement = Legend2D.Placement.Outside;
            break;
          case PositionLegend.TopRightOut:
            legend.XOffset = 20;
            legend.YOffset = 0;
            legend.AttachTo(PlotSurface.XAxisPosition.Top, PlotSurface.YAxisPosition.Right);
            legend.VerticalEdgePlacement = Legend2D.Placement.Outside;
            break;
          case PositionLegend.BottomRightOut:
            legend.XOffset = 20;
            legend.YOffset = 0;
            legend.AttachTo(PlotSurface.XAxisPosition.Bottom, PlotSurface.YAxisPosition.Right);
            legend.VerticalEdgePlacement = Legend2D.Placement.Outside;
            break;
        }
        this.Legend = legend;
      }
      else
      {
        // When the legend is off, a legend object still exists but is made invisible, so code
        // reading Legend does not meet null.
        if (this.Legend == null)
          this.Legend = new Legend2D();

        this.Legend.Visible = false;
      }
    }

    #endregion

    #region Properties

    public bool IsOriginalDimensions
    {
      // Returns false whenever a zoom snapshot is held, whatever the flag says. For example, right
      // after CacheAxes it returns false even if the flag is true.
      get { return this._xAxisZoomCache == null && this._originalDimensions; }
      set { this._originalDimensions = value; }
    }

    /// <summary>
    /// Copys all data from the plot to the clipboard.
    /// </summary>
    public override void CopyDataToClipboard()
    {
      // The text begins with a title line ending in CRLF, then each plot appends its own data.
      var sb = new StringBuilder();

      sb.Append("Title: ");
      sb.Append(this.Title);
      sb.Append("\r\n");
      for (int a = 0; a < this.Drawables.Count; a++)
      {
        // Drawables that are not IPlot2D, such as annotations, add nothing to the text.
        if (this.Drawables[a] is IPlot2D)
        {
          var plot = this.Drawables[a] as IPlot2D;

          Axis xAxis = this.InnerPlotSurface2D.WhichXAxis(plot);
          Axis yAxis = this.InnerPlotSurface2D.WhichYAxis(plot);

          // The extent is the world range of the axes this plot is bound to. For example, X from 0
          // to 10 and Y from -5 to 5 give the rectangle (0,-5,10,10).
          var ext = new RectangleD(xAxis.WorldMin, yAxis.WorldMin, xAxis.WorldMax - xAxis.WorldMin,
                                   yAxis.WorldMax - yAxis.WorldMin);

          plot.WriteData(sb, ext, false);
        }
      }

      // Passing true asks the clipboard to keep the text after the application exits.
      Clipboard.SetDataObject(sb.ToString(), true);
    }

    /// <summary>
    /// Cache the axes so that they can be restored later
    /// </summary>
    /// <remarks>used to remember them while zooming etc</remarks>
    public virtual void CacheAxes()
    {
      PlotSurface2D plotSurface = this.InnerPlotSurface2D;

      // A snapshot is taken only when none is held, so repeated zoom steps keep the first,
      // unzoomed axes. Clones are stored so that later zooming of the live axes cannot change the
      // snapshot.
      if (this._xAxisZoomCache == null && this._xAxis2ZoomCache == null && this._yAxisZoomCache == null &&
          this._yAxis2ZoomCache == null)
      {
        if (plotSurface.XAxis != null)
          this._xAxisZoomCache = (Axis)plotSurface.XAxis.Clone();

        if (plotSurface.YAxis != null)
          this._yAxisZoomCache = (Axis)plotSurface.YAxis.Clone();

        if (plotSurface.XAxis2 != null)
          this._xAxis2ZoomCache = (Axis)plotSurface.XAxis2.Clone();

        if (plotSurface.YAxis2 != null)
          this._yAxis2ZoomCache = (Axis)plotSurface.YAxis2.Clone();
      }
    }

    #endregion

    public override void SetGridType(GridType value)
    {
      // The value is stored before mapping. None removes the grid, and values not listed leave the
      // current Grid unchanged.
      this._gridType = value;

      switch (this._gridType)
      {
        case LanvaVan.Graphics.GridType.None:
          this.Grid = null;
          break;
        case LanvaVan.Graphics.GridType.Coarse:
          this.Grid = new Grid2D(GridBase.GridType.Coarse);
          break;
        case LanvaVan.Graphics.GridType.Fine:
          this.Grid = new Grid2D(GridBase.GridType.Fine);
          break;
        default:
          break;
      }
    }

  }
}
