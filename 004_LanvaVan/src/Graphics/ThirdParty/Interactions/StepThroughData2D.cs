/*
 * Lets the user pick a data point on a 2D plot and step through points, showing an arrow label
 * with the point's 1-based index and formatted coordinates. A click selects the on-screen point
 * nearest the cursor among visible, non-fixed datasets. Keys and the wheel move the index within
 * the dataset, jump to its ends or switch to another visible dataset. Every change goes through
 * UpdateArrowItem, which removes each TagName-tagged label from all datasets and adds one new
 * label. Once a selection starts, the class subscribes to the datasets' change event, and any
 * change resets the selection. Insert copies the current label as a separate, permanent item.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.Graphics;
using LanvaVan.Graphics.ThirdParty;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.NPlot;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    /// <summary>
    /// Summary description for StepThroughData.
    /// </summary>
    public class StepThroughData2D : ExtendedInteraction
    {
        /// <summary>
        /// Backward key; the forward key is kept in the inherited KeyCodeResponse.
        /// </summary>
        private Keys _keyCodeBack;
        /// <summary>
        /// Taken from the control on every mouse down and key down, and used afterwards by
        /// UpdateArrowItem and the event handler.
        /// </summary>
        protected IPeldaDor _plot;
        /// <summary>
        /// Index of the selected point within the current dataset's values, or -1 when none is
        /// selected.
        /// </summary>
        protected int _index = -1;
        /// <summary>
        /// Index of the current dataset, or -1; DoKeyDown then falls back to the first visible
        /// dataset.
        /// </summary>
        protected int _datasetIndex = -1;

        /// <summary>
        /// The label currently shown, kept so that CopyAndAddArrowItem can copy its target and
        /// text; null after a reset.
        /// </summary>
        protected IPlotDrawable _drawable = null;


        //general name of this item
        public const string TagName = "StepThroughMarker";

        /// <summary>
        /// By default Right steps forward and Left steps back.
        /// </summary>
        public StepThroughData2D(): this(Keys.Right, Keys.Left)
        {
        }

        public StepThroughData2D(Keys forward, Keys backward) 
        {
            KeyCodeResponse = forward;
            KeyCodeBackResponse = backward;
        }

        public Keys KeyCodeBackResponse
        {
            get
            {
                return _keyCodeBack;
            }
            set
            {
                _keyCodeBack = value;
            }
        }

        /// <summary>
        /// ctr must be both an NPlotSurface2D and an IPeldaDor. If no point lies on the plot area,
        /// both indices become -1, and UpdateArrowItem then clears every label.
        /// </summary>
        public override void DoMouseDown(MouseEventArgs e, Control ctr)
        {
            PlotSurface2D ips = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
            _plot = (IPeldaDor)ctr;

            if (e.Button == MouseButtonResponse)
            {
                Point clickedPoint = new Point(e.X, e.Y);
                int ds;
                _index = FindClosestDatapoint(ips, clickedPoint, out ds);
                _datasetIndex = ds;
                
                // The flag ensures the change handler is attached only once per selection.
                if(_selectionInitiated == false)
                {
                    _selectionInitiated = true;
                    _plot.Datasets.ChangeInDatasets += new EventHandler(Datasets_ChangeInDatasets);
                }

                UpdateArrowItem();
            }
        }

        /// <summary>
        /// Wheel up acts as the forward key and wheel down, or zero delta, as the backward key,
        /// with the same modifier handling. The base interaction is still called afterwards.
        /// </summary>
        public override void DoMouseWheel(MouseEventArgs e, UserControl ctr)
        {
            if (e.Delta > 0)
            {
                DoKeyDown(new KeyEventArgs(this.KeyCodeResponse), ctr);
            }
            else
            {
                DoKeyDown(new KeyEventArgs(this.KeyCodeBackResponse), ctr);
            }

            base.DoMouseWheel(e, ctr);
        }

        /// <summary>
        /// The handler detaches itself before resetting, so it runs once per subscription. Reset
        /// also drops the label, whose indices could refer to data that no longer exists.
        /// </summary>
        protected void Datasets_ChangeInDatasets(object sender, EventArgs e)
        {
            _plot.Datasets.ChangeInDatasets -= new EventHandler(Datasets_ChangeInDatasets);
            this.Reset();
        }

        /// <summary>
        /// Returns the nearest point's index, measured in screen pixels, and passes out its
        /// dataset; both are -1 when no candidate lies on the plot area. Comparing squared
        /// distances gives the same order as true distances. Because the comparison is strict, the
        /// first of equally near points wins.
        /// </summary>
        private int FindClosestDatapoint(PlotSurface2D ps, Point findPoint, out int datasetIndex)
        {
            double minDistance = double.MaxValue;
            int dataPoint = -1;
            datasetIndex = -1;

            for (int ds = 0; ds < _plot.Datasets.Count; ds++)
            {
                if ((_plot.Datasets[ds].Visible) && (!_plot.Datasets[ds].PlotStyleIsFixed))
                {
                    SequenceAdapter2D seq = new SequenceAdapter2D(_plot.Datasets[ds].X.Values, _plot.Datasets[ds].Y.Values);
                    for (int i = 0; i < _plot.Datasets[ds].Y.Values.Count; i++)
                    {
                        // Each point is projected through the cached physical axes. Datasets that
                        // do not use the default Y axis are projected through the second Y axis
                        // cache instead.
                        PointF tst = ps.PhysicalXAxisCache.WorldToPhysical(seq.X(i), true);

                        PointF tsty;
                        if (_plot.Datasets[ds].UseDefaultYAxis)
                        {
                            tsty = ps.PhysicalYAxisCache.WorldToPhysical(seq.Y(i), true);
                        }
                        else
                        {
                            tsty = ps.PhysicalYAxis2Cache.WorldToPhysical(seq.Y(i), true);
                        }

                        PointF pf = new PointF(tst.X, tsty.Y);

                        // Points projected outside the plot area, for example after zooming,
                        // cannot be picked.
                        if (IsOnVisiblePlotArea(ps.PlotAreaBoundingBoxCache, pf))
                        {
                            double x = findPoint.X - pf.X;
                            double y = findPoint.Y - pf.Y;

                            double dist = x * x + y * y;

                            if (dist < minDistance)
                            {
                                datasetIndex = ds;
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
        /// Accepts only points strictly inside the box with a 1-pixel margin: for X = 10 and Width
        /// = 100, x must be above 11 and below 109.
        /// </summary>
        private bool IsOnVisiblePlotArea(Rectangle rect, PointF dataPoint)
        {
            if (dataPoint.X <= (rect.X + 1) || dataPoint.Y <= (rect.Y + 1))
            {
                return false;
            }
            if (dataPoint.X >= (rect.X + rect.Width - 1) || dataPoint.Y >= rect.Y + rect.Height - 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the temporarly moving step through item to the definite one.
        /// </summary>
        public virtual void CopyAndAddArrowItem()
        {
            // The label may wrap either an IDrawable2D or a Drawable; both branches add a black
            // "UserItem" arrow text at the label's arrow target. That item is not tagged TagName,
            // so later clearing leaves it in place. If _drawable is null or of another type,
            // nothing is copied.
            if (_drawable is NPlotDrawable<IDrawable2D>)
            {
                NPlotDrawable<IDrawable2D> drawable = _drawable as NPlotDrawable<IDrawable2D>;
                if (drawable != null) {
                    ArrowTextItem item = drawable.InternalDrawable as ArrowTextItem;
                    XYZPosition pos = new XYZPosition(-1, item.To.X, item.To.Y, item.To.Z);
                    _plot.Datasets[this._datasetIndex].DrawableItemsAdditional.Add(new NPlotArrowText(
                        "UserItem", pos, item.Text, Color.Black), true);
                }
            }
            else if (_drawable is NPlotDrawable<Drawable>)
            {
                NPlotDrawable<Drawable> drawable = _drawable as NPlotDrawable<Drawable>;
                if (drawable != null)
                {
                    ArrowTextItem item = drawable.InternalDrawable as ArrowTextItem;
                    XYZPosition pos = new XYZPosition(-1, item.To.X, item.To.Y, item.To.Z);
                    _plot.Datasets[this._datasetIndex].DrawableItemsAdditional.Add(new NPlotArrowText(
                        "UserItem", pos, item.Text, Color.Black), true);
                }
            }
        }

        public override void DoKeyDown(KeyEventArgs ke, UserControl ctr)
        {
            _plot = (IPeldaDor)ctr;

            // Escape, or a plot with no datasets, clears the selection. Keys other than Escape,
            // Insert and the navigation keys below do nothing here.
            if (ke.KeyCode == Keys.Escape || _plot.Datasets == null || _plot.Datasets.Count == 0)
            {
                this.Reset();

            }
            else if (ke.KeyCode == Keys.Insert)
            {
                this.CopyAndAddArrowItem();
            }
            else
            {
                if (ke.KeyCode == this.KeyCodeResponse || ke.KeyCode == this.KeyCodeBackResponse ||
                    ke.KeyCode == Keys.Home || ke.KeyCode == Keys.End ||
                    ke.KeyCode == Keys.PageUp || ke.KeyCode == Keys.PageDown)
                {
                    // Get initial Dataset
                    int ds;
                    // With no dataset chosen yet, the first visible dataset is used; if none is
                    // visible, everything is reset.
                    if (this._datasetIndex == -1)
                    {
                        for (ds = 0; ds < _plot.Datasets.Count; ds++)
                        {
                            if (_plot.Datasets[ds].Visible)
                            {
                                _datasetIndex = ds;
                                break;
                            };
                        }
                        if (_datasetIndex == -1)
                        {
                            this.Reset();
                            return;
                        }
                    }


                    switch (ke.KeyCode)
                    {
                        case Keys.Home:
                            // Home goes to the first point and End to the last point of the
                            // current dataset.
                            _index = 0;
                            break;
                        case Keys.End:
                            _index = _plot.Datasets[_datasetIndex].Y.Values.Count - 1;
                            break;
                        case Keys.PageUp:
                            // PageUp moves to the next visible dataset, wrapping past the end.
                            // With 3 datasets, current 2 and dataset 0 hidden, the search goes to
                            // 3, wraps to 0, skips it and stops at 1. If no other dataset is
                            // visible, the loop stops back at the start.
                            if (_index < 0)
                            {
                                _index = 0;
                            }
                            if (_plot.Datasets.Count > 1)
                            {
                                int startDS = _datasetIndex;
                                while (++_datasetIndex != startDS)
                                {
                                    if (_datasetIndex >= _plot.Datasets.Count)
                                    {
                                        _datasetIndex = 0;
                                    }
                                    if (_plot.Datasets[_datasetIndex].Visible)
                                    {
                                        break;
                                    }
                                }
                                // The kept index is clamped to the new dataset: index 50 in a
                                // dataset of 20 values becomes 19.
                                if (_index >= _plot.Datasets[_datasetIndex].Y.Values.Count)
                                {
                                    _index = _plot.Datasets[_datasetIndex].Y.Values.Count - 1;
                                }
                            }
                            break;
                        case Keys.PageDown:
                            // PageDown mirrors PageUp, searching backward and wrapping from -1 to
                            // the last dataset.
                            if (_index < 0)
                            {
                                _index = 0;
                            }
                            if (_plot.Datasets.Count > 1)
                            {
                                int startDS = _datasetIndex;
                                while (--_datasetIndex != startDS)
                                {
                                    if (_datasetIndex < 0)
                                    {
                                        _datasetIndex = _plot.Datasets.Count - 1;
                                    }
                                    if (_plot.Datasets[_datasetIndex].Visible)
                                    {
                                        break;
                                    }
                                }

                                if (_index >= _plot.Datasets[_datasetIndex].Y.Values.Count)
                                {
                                    _index = _plot.Datasets[_datasetIndex].Y.Values.Count - 1;
                                }
                            }
                            break;
                        default:
                            // Forward moves by 1, by 10 with Ctrl, or by 100 with Ctrl+Shift;
                            // Shift alone still moves by 1.
                            if (ke.KeyCode == this.KeyCodeResponse)
                            {
                                if (_selectionInitiated == false)
                                {
                                    _selectionInitiated = true;
                                    _plot.Datasets.ChangeInDatasets += new EventHandler(Datasets_ChangeInDatasets);
                                }
                                if (_plot.IsShiftKeyDown && _plot.IsControlKeyDown)
                                {
                                    _index += 100;
                                }
                                else if (_plot.IsControlKeyDown)
                                {
                                    _index += 10;
                                }
                                else
                                {
                                    _index++;
                                }

                                // Running past the end restarts at 0 rather than wrapping by the
                                // remainder: index 95 of 100 plus 10 becomes 0, not 5.
                                if (_index >= _plot.Datasets[_datasetIndex].Y.Values.Count)
                                {
                                    _index = 0;
                                }
                            }
                            else if (ke.KeyCode == this.KeyCodeBackResponse)
                            {
                                // Only the forward and backward keys start the change
                                // subscription; Home, End and the page keys do not.
                                if (_selectionInitiated == false)
                                {
                                    _selectionInitiated = true;
                                    _plot.Datasets.ChangeInDatasets += new EventHandler(Datasets_ChangeInDatasets);
                                }
                                if (_plot.IsShiftKeyDown && _plot.IsControlKeyDown)
                                {
                                    _index -= 100;
                                }
                                else if (_plot.IsControlKeyDown)
                                {
                                    _index -= 10;
                                }
                                else
                                {
                                    _index--;
                                }

                                // Running below zero goes to the last point, for example 5 - 10 =
                                // -5 becomes count - 1. From no selection (-1), a backward step
                                // also lands on the last point.
                                if (_index < 0)
                                {
                                    _index = _plot.Datasets[_datasetIndex].Y.Values.Count - 1;
                                }
                            }
                            break;
                    }

                    UpdateArrowItem();
                }
            }
        }

        /// <summary>
        /// Updates an existing item or creates a new one
        /// </summary>
        protected virtual void UpdateArrowItem()
        {
            // _plot must be an NPlot2DPlot here, because of this cast.
            PlotSurface2D ps = ((NPlot2DPlot)_plot).InnerPlotSurface2D;

            int i = this._datasetIndex;
            // With no dataset selected, labels are removed from every dataset and the plot is
            // redrawn without a new label.
            if (i == -1)
            {
                _drawable = null;
                foreach (Dataset ds in _plot.Datasets)
                {
                    ds.DrawableItemsAdditional.Clear(TagName);
                }
                _plot.Refresh(false);
                return;
            }

            SequenceAdapter2D seq = new SequenceAdapter2D(
                _plot.Datasets[i].X.Values, _plot.Datasets[i].Y.Values);
            double x = seq.X(_index);
            double y = seq.Y(_index);
            
            bool hasZ = false;
            double z = 0;
            // Z is shown only when the dataset has Z values that reach _index. Z is formatted with
            // the same Y axis that formats the Y value.
            if ((_plot.Datasets[i].Z != null) && (_plot.Datasets[i].Z.Values != null)
                && (_plot.Datasets[i].Z.Values is System.Collections.IList)
                && (_plot.Datasets[i].Z.Values.Count > _index))
            {
                z = _plot.Datasets[i].Z.Values[_index];
                hasZ = true;
            }


            // If X or Y is NaN, nothing changes and any previous label stays on the plot.
            if (!double.IsNaN(x) && !double.IsNaN(y))
            {
                string xvalue = string.Empty;
                string yvalue = string.Empty;
                string zvalue = string.Empty;

                // A missing axis leaves its value as an empty string in the label.
                if (ps.XAxis != null)
                {
                    xvalue = ps.XAxis.FormatValue(x);
                }
                if (_plot.Datasets[i].UseDefaultYAxis)
                {
                    if (ps.YAxis != null)
                    {
                        yvalue = ps.YAxis.FormatValue(y);

                        if (hasZ)
                        {
                            zvalue = ps.YAxis.FormatValue(z);
                        }
                    }
                }
                else
                {
                    if (ps.YAxis2 != null)
                    {
                        yvalue = ps.YAxis2.FormatValue(y);

                        if (hasZ)
                        {
                            zvalue = ps.YAxis2.FormatValue(z);
                        }
                    }
                }


                // The shown index is 1-based: _index 4 gives "5: (x, y)", or "5: (x, y, z)" when Z
                // is present.
                string output = string.Format("{0}: ({1}, {2})", _index + 1, xvalue, yvalue);
                if (hasZ)
                {
                    output = string.Format("{0}: ({1}, {2}, {3})", _index + 1, xvalue, yvalue, zvalue);
                }

                // Labels are cleared from every dataset, so at most one step-through label exists
                // across the whole plot.
                foreach (Dataset ds in _plot.Datasets)
                {
                    ds.DrawableItemsAdditional.Clear(TagName);
                }

                // The new label is anchored at the selected point's world position; the returned
                // drawable is kept for copying.
                _drawable = _plot.Datasets[i].DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.ArrowTextVisibleText,
                    new XYPosition(-1, x, y) , TagName,
                    output, Color.Black, SystemFonts.MessageBoxFont, 90.0,20);

                _plot.Refresh(false);
            }
        }

        /// <summary>
        /// Clears the selection state and removes tagged labels from all datasets. The plot is
        /// redrawn only if at least one label was actually removed. The null checks let this run
        /// before any mouse or key event has set _plot.
        /// </summary>
        public override void Reset()
        {
            bool forceRefresh = false;
            _drawable = null;
            _index = -1;
            _datasetIndex = -1;
            if (_plot != null && _plot.Datasets != null)
            {
                foreach (Dataset ds in _plot.Datasets)
                {
                    if (ds.DrawableItemsAdditional.Clear(TagName))
                    {
                        forceRefresh = true;
                    }
                }
            }
            base.Reset();
            if (forceRefresh)
            {
                _plot.Refresh(false);
            }
        }
    }
}
