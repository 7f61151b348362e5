/*
 * Hosts a 3D plot in a Windows Forms control built on the shared NPlotSurface logic. The
 * SetInnerPlotSurface hook stores a PlotSurface3D in _ps, and InnerPlotSurface3D casts it back so
 * the other members can reach its X, Y and Z axes, projection settings and drawing. The overrides
 * supply 3D versions of the legend, grid, interactions, inner-axes list and clipboard export.
 * Clear and ClearData both empty the drawables list. Clear discards the axes, while ClearData
 * keeps them and resets them.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LanvaVan.NPlot;
using LanvaVan.Graphics.ThirdParty.Interactions;
using LanvaVan.NPlot.P3D;

namespace LanvaVan.Graphics
{
    public class NPlotSurface3D :NPlotSurface
    {
      

        #region Constructor

        public NPlotSurface3D()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        #endregion Constructor

        #region properties

        public PlotSurface3D InnerPlotSurface3D
        {
            get 
            { 
                // The as cast yields null when _ps holds anything other than a PlotSurface3D.
                // Every member below dereferences the result without a check, so each relies on
                // SetInnerPlotSurface having stored one.
                return this._ps as PlotSurface3D; 
            }
        }

       #endregion properties

        #region method public

        protected override void SetInnerPlotSurface()
        {
            _ps = new PlotSurface3D();
        }

        public void Clear()
        {
            this.Drawables.Clear();
            // Setting the axes to null drops their configuration entirely. Use ClearData instead
            // when the same axis objects should be kept and only reset.
            this.InnerPlotSurface3D.XAxis = null;
            this.InnerPlotSurface3D.YAxis = null;
            this.InnerPlotSurface3D.ZAxis = null;
        }

        public void ClearData()
        {
            this.Drawables.Clear();
            // Each axis is checked because a preceding Clear may have set it to null.
            if (this.InnerPlotSurface3D.XAxis != null)
            {
                this.InnerPlotSurface3D.XAxis.Reset();
            }
            if (this.InnerPlotSurface3D.YAxis != null)
            {
                this.InnerPlotSurface3D.YAxis.Reset();
            }
            if (this.InnerPlotSurface3D.ZAxis != null)
            {
                this.InnerPlotSurface3D.ZAxis.Reset();
            }
        }

        public override void Draw(System.Drawing.Graphics g, Rectangle bounds, PaintEventArgs pe)
        {
            // Delegates to the four-argument overload with fix set to false.
            this.Draw(g, bounds, pe, false);
        }

        public override void Draw(System.Drawing.Graphics g, Rectangle bounds, PaintEventArgs pe, bool fix)
        {
            // A zero-width or zero-height area skips both the background fill and the plot
            // drawing.
            if (bounds.Height == 0 || bounds.Width == 0)
              return;

           // The background is filled first so that the inner surface paints over it.
           g.FillRectangle(new SolidBrush(this.BackColor), bounds);
           this.InnerPlotSurface3D.Draw(g, bounds,fix);  
         }

        public override Axis[] InnerAxes
        {
          get 
          {
              // Entries are always in X, Y, Z order, and any of them can be null after Clear.
              return new Axis[] {this.InnerPlotSurface3D.XAxis, this.InnerPlotSurface3D.YAxis,this.InnerPlotSurface3D.ZAxis};
          }
        }

        protected override void CreateLegend()
        {
            if (this.ShowLegend)
            {

                // Each call with ShowLegend set builds a fresh Legend3D that replaces the current
                // Legend object.
                Legend3D legend = new Legend3D();
                legend.BorderStyle = this.LegendBorderStyle;
                legend.Font = this.LegendFont;
                legend.TextColor = this.LegendTextColor;
                legend.ContextMenuStrip = this._contextMenuLegend;

                // Any LegendPosition not listed here leaves CornerPosition at whatever Legend3D
                // sets by default.
                switch (this.LegendPosition)
                {
                    case PositionLegend.TopLeftIn:
                        legend.CornerPosition = Legend3D.Position.TopLeft;
                        break;
                    case PositionLegend.TopRightIn:
                        legend.CornerPosition = Legend3D.Position.TopRight;
                        break;
                    case PositionLegend.BottomLeftIn:
                        legend.CornerPosition = Legend3D.Position.BottomLeft;
                        break;
                    case PositionLegend.BottomRightIn:
                        legend.CornerPosition = Legend3D.Position.BottomRight;
                        break;
                }

                legend.XOffset = 10;
                legend.YOffset = 10;
                this.Legend = legend;
            }
            else
            {
                // When the legend is hidden, a Legend3D is still created if none exists, so Legend
                // is non-null but invisible.
                if (this.Legend == null)
                    this.Legend = new Legend3D();
                this.Legend.Visible = false;
            }
        }

        //NPlot interactions

        protected override ExtendedInteraction GetStepThroughDataInteraction()
        {
            // The three factories return the 3D-specific interaction classes for stepping through
            // data, dataset selection and point selection.
            return new StepThroughData3D();
        }

        protected override ExtendedInteraction GetDatasetSelectionInteraction()
        {
            return new DatasetSelection3D();
        }

        protected override ExtendedInteraction GetPointSelectionInteraction()
        {
            return new PointSelection3D();
        }
        
        public override void CopyDataToClipboard()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Title: ");
            sb.Append(this.Title);
            sb.Append("\r\n");

            // Only drawables that implement IPlot3D are written, and all others are silently
            // skipped.
            for (int i = 0; i < this.Drawables.Count; ++i)
            {
                IPlot3D plot = this.Drawables[i] as IPlot3D;
                if (plot != null)
                {
                    Axis x = this.InnerPlotSurface3D.XAxis;
                    Axis y = this.InnerPlotSurface3D.YAxis;
                    Axis z = this.InnerPlotSurface3D.ZAxis;
                    // The box spans each axis's world range. For example, an X axis from 2 to 10
                    // gives an origin of 2 and a width of 8.
                    RectangleD3D bounds = new RectangleD3D(x.WorldMin, y.WorldMin, z.WorldMin, x.WorldMax - x.WorldMin, y.WorldMax - y.WorldMin, z.WorldMax - z.WorldMin);
                    plot.WriteData(sb, bounds, false);
                }
            }
            // Passing true asks the clipboard to keep the text after the application exits.
            System.Windows.Forms.Clipboard.SetDataObject(sb.ToString(), true);
        }
       
        /// <summary>
        /// Both projection properties pass straight through to the inner surface, so they take
        /// effect on the next Draw.
        /// </summary>
        public bool ProjectionOnAxes
        {
            get { return this.InnerPlotSurface3D.ProjectionOnAxes; }
            set { this.InnerPlotSurface3D.ProjectionOnAxes = value; }
        }

        public int ProjectionAlphaValue
        {
            get { return this.InnerPlotSurface3D.ProjectionAlphaValue; }
            set { this.InnerPlotSurface3D.ProjectionAlphaValue = value; }
        }
        #endregion method public

        #region Component Designer generated code
        private readonly System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Contained components are released only on an explicit dispose, not from a finalizer,
            // before the base class cleans up.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "PlotSurface3D";

        }
        #endregion

        public override void SetGridType(GridType value)
        {
            // The requested type is recorded even for values the switch does not handle, and those
            // leave Grid unchanged.
            this._gridType = value;
            switch (this._gridType)
            {
                case GridType.None:
                    // None removes the grid by setting it to null rather than hiding it.
                    this.Grid = null;
                    break;
                case GridType.Coarse:
                    this.Grid = new Grid3D(GridBase.GridType.Coarse);
                    break;
                case GridType.Fine:
                    this.Grid = new Grid3D(GridBase.GridType.Fine);
                    break;
            }
        }
    }
}
