/*
 * Extends the 2D step-through interaction to 3D plots. A click picks the nearest point after
 * projecting each point to the screen through the surface's 3D transformation. The label shows X,
 * Y and Z formatted with the 3D surface's three axes. Insert copies the label as a plain arrow
 * text. Keyboard and wheel navigation are inherited unchanged from the 2D class.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;
using LanvaVan.NPlot.MathExtra;
using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot.P3D.Transform3D;
using LanvaVan.Utils;
using LanvaVan.Graphics.ThirdParty;
using LanvaVan.Graphics.ThirdParty.NPlot3DChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    /// <summary>
    /// Summary description for StepThroughData.
    /// </summary>
    public class StepThroughData3D : StepThroughData2D
    {
        public StepThroughData3D(): this(Keys.Right, Keys.Left)
        {
        }

        public StepThroughData3D(Keys forward, Keys backward) : base(forward, backward)
        {
        }

        /// <summary>
        /// ctr must be both an NPlotSurface3D and an IPeldaDor.
        /// </summary>
        public override void DoMouseDown(MouseEventArgs e, Control ctr)
        {
            NPlotSurface3D ips = (NPlotSurface3D)ctr;
            _plot = (IPeldaDor)ctr;

            if (e.Button == MouseButtonResponse)
            {
                Point _clickedPoint = new Point(e.X, e.Y);
                int ds;
                _index = FindClosestDatapoint(ips, _clickedPoint, out ds);
                // When no point is found, _index becomes -1 but the dataset index and the shown
                // label stay as they were, and no update is made.
                if (_index == -1)
                {
                    return;
                }
                _datasetIndex = ds;
                if (_selectionInitiated == false)
                {
                    _selectionInitiated = true;
                    _plot.Datasets.ChangeInDatasets += new EventHandler(Datasets_ChangeInDatasets);
                }
                
                UpdateArrowItem();
            }
        }

        /// <summary>
        /// Works like the 2D search: each point of visible, non-fixed datasets is projected to a
        /// screen point with no axis projection, and the smallest squared pixel distance wins,
        /// first found on ties. It returns -1 with ds -1 when there is no transformation or no
        /// point lies on the plot area.
        /// </summary>
        private int FindClosestDatapoint(NPlotSurface3D plot, Point findPoint, out int ds)
        {
            double minDistance = double.MaxValue;
            int dataPoint = -1;
            ds = -1;
            ITransform3D trans = plot.InnerPlotSurface3D.Transformation;

            if (trans == null)
            {
                return -1;
            }

            for (int k = 0; k < _plot.Datasets.Count; k++)
            {
                if (_plot.Datasets[k].PlotStyleIsFixed == false && _plot.Datasets[k].Visible)
                {
                    SequenceAdapter3D seq = new SequenceAdapter3D(_plot.Datasets[k].X.Values, _plot.Datasets[k].Y.Values,
                        _plot.Datasets[k].Z.Values);
                    for (int i = 0; i < seq.Count; i++)
                    {
                        Point pf = trans.WorldToPhysical2D(seq[i], AxisProjectionType.None);
                        if (IsOnVisiblePlotArea(plot.InnerPlotSurface.PlotAreaBoundingBoxCache, pf))
                        {
                            double x = findPoint.X - pf.X;
                            double y = findPoint.Y - pf.Y;

                            double dist = x * x + y * y;

                            if (dist < minDistance)
                            {
                                ds = k;
                                dataPoint = i;
                                minDistance = dist;
                            }
                        }
                    }
                }
            }

            return dataPoint;
        }

        /// <summary>
        /// Bounds here are inclusive with no margin: for X = 10 and Width = 100, x from 10 to 110
        /// is accepted.
        /// </summary>
        private bool IsOnVisiblePlotArea(Rectangle rect, Point dataPoint)
        {
            if (dataPoint.X < rect.X || dataPoint.Y < rect.Y)
            {
                return false;
            }
            if (dataPoint.X > rect.X + rect.Width || dataPoint.Y > rect.Y + rect.Height)
            {
                return false;
            }
            return true;
        }

        public override void CopyAndAddArrowItem()
        {
            // Copies only labels that wrap an IDrawable3D; the selected dataset must be an
            // NPlot3DDataset for the cast. The copy is tagged "UserItem", so it survives later
            // clearing of TagName items.
            NPlotDrawable<IDrawable3D> drawable = _drawable as NPlotDrawable<IDrawable3D>;
            if (drawable != null)
            {
                ArrowTextItem item = drawable.InternalDrawable as ArrowTextItem;
                XYZPosition pos = new XYZPosition(-1, item.To.X, item.To.Y, item.To.Z);
                (_plot.Datasets[this._datasetIndex] as NPlot3DDataset).DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.ArrowText, pos, "UserItem", 
                    item.Text, Color.Black);
            }

        }

        protected override void UpdateArrowItem()
        {
            int i = this._datasetIndex;
            // When nothing is selected, tagged items are cleared from the plot's own two
            // collections rather than from each dataset, before redrawing.
            if (i == -1 || _index == -1)
            {
                this._plot.DrawableItems.Clear(TagName);
                this._plot.DrawableItemsAdditional.Clear(TagName);
                _plot.Refresh(false);
                return;
            }

            SequenceAdapter3D seq = new SequenceAdapter3D(
                _plot.Datasets[i].X.Values, _plot.Datasets[i].Y.Values, 
                _plot.Datasets[i].Z.Values);
            double x = seq.X(_index);
            double y = seq.Y(_index);
            double z = seq.Z(_index);


            // A NaN in any of the three coordinates skips the update and leaves the old label.
            if (!double.IsNaN(x) && !double.IsNaN(y) && !double.IsNaN(z))
            {
                string xvalue = ((NPlot3DPlot)_plot).InnerPlotSurface3D.XAxis.FormatValue(x);
                string yvalue = ((NPlot3DPlot)_plot).InnerPlotSurface3D.YAxis.FormatValue(y);
                string zvalue = ((NPlot3DPlot)_plot).InnerPlotSurface3D.ZAxis.FormatValue(z);


                // For example, _index 9 gives "10: (x, y, z)".
                string output = string.Format("{0}: ({1}, {2}, {3})", _index + 1, xvalue, yvalue, zvalue);

                foreach (Dataset ds in _plot.Datasets)
                {
                    ds.DrawableItemsAdditional.Clear(TagName);
                }

                _drawable = _plot.Datasets[i].DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.ArrowTextVisibleText, 
                    new XYZPosition(-1, x, y, z), TagName,
                    output, Color.Black, SystemFonts.MessageBoxFont, 90.0, 20);

                _plot.Refresh(false);
            }
        }
    }
}
