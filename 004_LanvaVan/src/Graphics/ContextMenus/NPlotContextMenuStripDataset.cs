/*
 * Builds a right-click menu for plot datasets and runs the two interactions it starts: editing the
 * look of the selected or highlighted datasets, and placing a user text item on one dataset. Style
 * handlers write point style, plot style, axis choice or sizes straight onto the datasets. Size
 * and marker-rate editing opens one input control on the plot, prefilled when the highlighted
 * datasets agree, and its key handler parses, clamps, applies and removes it. Adding text switches
 * the plot to point interaction, waits for one click, drops a TextBox at that spot, and on Enter
 * stores the text and restores the saved interaction mode.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections.Images;
using Resource = LanvaVan.Properties.Resource;

namespace LanvaVan.Graphics.ContextMenus
{
    /// <summary>
    /// The constructor fills the strip with a disabled header, a separator and the add-item
    /// entries; the handlers below act on the plot passed in.
    /// </summary>
    public class NPlotContextMenuStripDataset : ContextMenuStrip
    {
        #region enums

        #region ImageName enum

        /// <summary>
        /// Each value is a position in the list returned by AddIconImageList, so the order of
        /// images there has to match this numbering; the menu builders cast a value to int to pick
        /// an icon.
        /// </summary>
        public enum ImageName
        {
            GraphLine = 0,
            GraphLineChecked = 1,
            GraphPoint = 2,
            GraphPointChecked = 3,
            GraphLinePoint = 4,
            GraphLinePointChecked = 5,
            GraphStepped = 6,
            GraphSteppedChecked = 7,
            GraphHistogram = 8,
            GraphHistogramChecked = 9,
            GraphDot = 10,
            GraphDotChecked = 11,
            GraphCross = 12,
            GraphCrossChecked = 13,
            GraphPlus = 14,
            GraphPlusChecked = 15,
            GraphStar = 16,
            GraphStarChecked = 17,
            GraphPyramid = 18,
            GraphPyramidChecked = 19,
            GraphPyramidUpsideDown = 20,
            GraphPyramidUpsideDownChecked = 21,
            GraphArrowUp = 22,
            GraphArrowUpChecked = 23,
            GraphArrowDown = 24,
            GraphArrowDownChecked = 25,
            GraphTriangleUp = 26,
            GraphTriangleUpChecked = 27,
            GraphTriangleDown = 28,
            GraphTriangleDownChecked = 29,
            AddText = 30,
            AddArrowText = 31,
            Delete = 32,
        }

        #endregion

        #region DrawingMode enum

        /// <summary>
        /// Set by the add-item handlers before the plot click arrives; PointToDrawEvent and
        /// addtext_KeyUp branch on it, and StopAddingItem puts it back to None.
        /// </summary>
        public enum DrawingMode
        {
            None,
            FixedText,
            Text,
            ArrowText,
            LineText
        }

        #endregion

        #endregion

        #region Private props

        /// <summary>
        /// Starts as None, the enum default, until an add-item handler runs.
        /// </summary>
        private DrawingMode _drawingMode;

        /// <summary>
        /// Read-only view for callers; only the handlers in this class change the mode.
        /// </summary>
        public DrawingMode DrawMode
        {
            get { return _drawingMode; }
        }

        /// <summary>
        /// Plot this menu acts on, fixed at construction; the handlers use its SelectedDatasets,
        /// Datasets, Controls and point event.
        /// </summary>
        private readonly IPeldaDor _nplot;
        /// <summary>
        /// Editor currently shown for point size, line size or marker rate; the three editors share
        /// it, so only one can be open, and the matching reset method clears it.
        /// </summary>
        private Control _control;
        /// <summary>
        /// Pixel offset from the top-left of the plot area at which an editor is placed; with Left
        /// 50 and Top 10 the editor lands at (70, 30).
        /// </summary>
        private readonly int _controlPadding = 20;
        /// <summary>
        /// True while an editor is open; the edit handlers do nothing while it is set, and the
        /// reset methods clear it.
        /// </summary>
        private bool _selectionInitiated;
        /// <summary>
        /// Dataset captured when an add-item action starts; its axis choice picks the coordinate in
        /// PointToDrawEvent and it receives the new item in addtext_KeyUp.
        /// </summary>
        private Dataset _selectedDataset;
        /// <summary>
        /// Interaction mode in force before an add-item action, put back by addtext_KeyUp once no
        /// TextBox is pending.
        /// </summary>
        private InteractionMode _storedInteractionMode;

        /// <summary>
        /// True only around the switch to Point interaction in the add handlers; while set,
        /// StopAddingItem returns without clearing the add state.
        /// </summary>
        private bool _ignoreMouseModeChange;

        /// <summary>
        /// True from the moment PointToDrawEvent shows a TextBox until Enter or Escape is handled,
        /// so a further point event cannot open a second box and the interaction mode is not
        /// restored early.
        /// </summary>
        private bool _adding;

        #endregion

        #region .ctr

        public NPlotContextMenuStripDataset(IPeldaDor nplot)
        {
            _nplot = nplot;

            // The image list is built before any item, since items take their icons from it by
            // ImageName index.
            ImageList icons = AddIconImageList();

            // Disabled so it shows as a title line rather than a command.
            var headerMenu = new ToolStripMenuItem(Resource.Dataset)
            {
                Enabled = false
            };
            Items.Add(headerMenu);

            Items.Add(new ToolStripSeparator());

            // Only the add-item entries are placed in this strip here; which of them appear
            // depends on the plot type.
            AddAddItemSubMenu(Items, icons);
        }

        #endregion

        #region PlotStyle sub-menu

        /// <summary>
        /// Builds each plot style as two items with the same text, one with the plain icon and one
        /// checked with the checked icon, and appends them to this strip's own Items. The point and
        /// combined entries carry no click handler; they get a point-style dropdown instead, and
        /// their Tag string decides in AddPointStyleSubMenu whether a marker-rate entry is added.
        /// </summary>
        private void AddPlotStyleSubMenu(ToolStripMenuItem menuItem, ImageList icons)
        {
            ToolStripMenuItem tmi = new ToolStripMenuItem(Resource.StringPlotStyleLine, icons.Images[(int)ImageName.GraphLine], new EventHandler(menuStyleLine_Click));
            Items.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPlotStyleLine, icons.Images[(int)ImageName.GraphLineChecked], new EventHandler(menuStyleLine_Click));
            tmi.Checked = true;
            Items.Add(tmi);

            // Tag is read back by AddPointStyleSubMenu; "POINTPLOT" gets no marker-rate entry.
            tmi = new ToolStripMenuItem(Resource.StringPlotStylePoint, icons.Images[(int)ImageName.GraphPoint], (EventHandler)null);
            tmi.Tag = "POINTPLOT";
            AddPointStyleSubMenu(tmi, icons);
            Items.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPlotStylePoint, icons.Images[(int)ImageName.GraphPointChecked], (EventHandler)null);
            tmi.Tag = "POINTPLOT";
            tmi.Checked = true;
            AddPointStyleSubMenu(tmi, icons);
            Items.Add(tmi);

            // "COMBIPLOT" makes AddPointStyleSubMenu append the marker-rate editor after a
            // separator.
            tmi = new ToolStripMenuItem(Resource.StringPlotStyleLinePoint, icons.Images[(int)ImageName.GraphLinePoint], (EventHandler)null);
            tmi.Tag = "COMBIPLOT";
            AddPointStyleSubMenu(tmi, icons);
            Items.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPlotStyleLinePoint, icons.Images[(int)ImageName.GraphLinePointChecked], (EventHandler)null);
            tmi.Tag = "COMBIPLOT";
            tmi.Checked = true;
            AddPointStyleSubMenu(tmi, icons);
            Items.Add(tmi);

            // Stepped and histogram styles are offered only when the plot is an NPlot2DPlot.
            if (_nplot is NPlot2DPlot)
            {
                tmi = new ToolStripMenuItem(Resource.StringPlotStyleSteppedLine,
                    icons.Images[(int) ImageName.GraphStepped], new EventHandler(menuStyleStep_Click));
                Items.Add(tmi);

                tmi = new ToolStripMenuItem(Resource.StringPlotStyleSteppedLine,
                    icons.Images[(int) ImageName.GraphSteppedChecked], new EventHandler(menuStyleStep_Click));
                tmi.Checked = true;
                Items.Add(tmi);

                tmi = new ToolStripMenuItem(Resource.StringPlotStyleHistogram,
                    icons.Images[(int) ImageName.GraphHistogram], new EventHandler(menuStyleHistogram_Click));
                Items.Add(tmi);

                tmi = new ToolStripMenuItem(Resource.StringPlotStyleHistogram,
                    icons.Images[(int) ImageName.GraphHistogramChecked], new EventHandler(menuStyleHistogram_Click));
                tmi.Checked = true;
                Items.Add(tmi);
                            
            }

            Items.Add(new ToolStripSeparator());

            // These open an inline editor rather than setting a value; see menuEditPointSize_Click
            // and menuEditLineSize_Click.
            tmi = new ToolStripMenuItem(Resource.StringPlotStyleEditPointSize, null, new EventHandler(menuEditPointSize_Click));
            Items.Add(tmi);
            
            tmi = new ToolStripMenuItem(Resource.StringPlotStyleEditLineSize, null, new EventHandler(menuEditLineSize_Click));
            Items.Add(tmi);
        }

        /// <summary>
        /// Changes only the marker shape of the selected datasets; unlike SetPlotStyle it neither
        /// clears the selection nor redraws. Used for the dot style, which keeps any size.
        /// </summary>
        private void SetPointStyle(PointStyle style)
        {
            foreach (Dataset dataset in _nplot.SelectedDatasets)
            {
                dataset.PointStyle = style;
            }
        }

        /// <summary>
        /// Sets the shape and raises markers that are too small: with minPointSize 2 and size 6, a
        /// dataset with PointSize 1 becomes 6 and one with PointSize 4 keeps 4. Every shape other
        /// than dot uses the pair (2, 6).
        /// </summary>
        private void SetPointStyle(PointStyle style, int minPointSize, int size)
        {
            foreach (Dataset dataset in _nplot.SelectedDatasets)
            {
                dataset.PointStyle = style;
                if (dataset.PointSize < minPointSize)
                {
                    dataset.PointSize = size;
                }
            }
        }

        /// <summary>
        /// Applies the style to each selected dataset, then clears the selection and redraws, so
        /// the next style action needs a fresh selection.
        /// </summary>
        private void SetPlotStyle(PlotStyle style)
        {
            foreach (Dataset dataset in _nplot.SelectedDatasets)
            {
                dataset.PlotStyle = style;
            }
            // Cleared after the loop; clearing first would leave nothing to iterate.
            _nplot.SelectedDatasets = null;
            _nplot.Refresh(false);
        }

        /// <summary>
        /// Fills the given item's dropdown with each marker shape as a plain and a checked pair, in
        /// the same order as the ImageName entries; only a dropdown tagged "COMBIPLOT" also gets
        /// the marker-rate entry.
        /// </summary>
        private void AddPointStyleSubMenu(ToolStripMenuItem menuItem, ImageList icons)
        {
            ToolStripMenuItem tmi = new ToolStripMenuItem(Resource.StringPointStylePoint, icons.Images[(int)ImageName.GraphDot], new EventHandler(menuPointStylePoint_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStylePoint, icons.Images[(int)ImageName.GraphDotChecked], new EventHandler(menuPointStylePoint_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStyleCross, icons.Images[(int)ImageName.GraphCross], new EventHandler(menuPointStyleCross_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStyleCross, icons.Images[(int)ImageName.GraphCrossChecked], new EventHandler(menuPointStyleCross_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStylePlus, icons.Images[(int)ImageName.GraphPlus], new EventHandler(menuPointStylePlus_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStylePlus, icons.Images[(int)ImageName.GraphPlusChecked], new EventHandler(menuPointStylePlus_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStyleStar, icons.Images[(int)ImageName.GraphStar], new EventHandler(menuPointStyleStar_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStyleStar, icons.Images[(int)ImageName.GraphStarChecked], new EventHandler(menuPointStyleStar_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStylePyramid, icons.Images[(int)ImageName.GraphPyramid], new EventHandler(menuPointStylePyramid_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStylePyramid, icons.Images[(int)ImageName.GraphPyramidChecked], new EventHandler(menuPointStylePyramid_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStylePyramidUpSideDown, icons.Images[(int)ImageName.GraphPyramidUpsideDown], new EventHandler(menuPointStylePyramidUpsideDown_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStylePyramidUpSideDown, icons.Images[(int)ImageName.GraphPyramidUpsideDownChecked], new EventHandler(menuPointStylePyramidUpsideDown_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStyleArrowUp, icons.Images[(int)ImageName.GraphArrowUp], new EventHandler(menuPointStyleArrowUp_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStyleArrowUp, icons.Images[(int)ImageName.GraphArrowUpChecked], new EventHandler(menuPointStyleArrowUp_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStyleArrowDown, icons.Images[(int)ImageName.GraphArrowDown], new EventHandler(menuPointStyleArrowDown_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStyleArrowDown, icons.Images[(int)ImageName.GraphArrowDownChecked], new EventHandler(menuPointStyleArrowDown_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStyleTriangleUp, icons.Images[(int)ImageName.GraphTriangleUp], new EventHandler(menuPointStyleTriangleUp_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStyleTriangleUp, icons.Images[(int)ImageName.GraphTriangleUpChecked], new EventHandler(menuPointStyleTriangleUp_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            tmi = new ToolStripMenuItem(Resource.StringPointStyleTriangleDown, icons.Images[(int)ImageName.GraphTriangleDown], new EventHandler(menuPointStyleTriangleDown_Click));
            menuItem.DropDownItems.Add(tmi);
            tmi = new ToolStripMenuItem(Resource.StringPointStyleTriangleDown, icons.Images[(int)ImageName.GraphTriangleDownChecked], new EventHandler(menuPointStyleTriangleDown_Click));
            tmi.Checked = true;
            menuItem.DropDownItems.Add(tmi);

            // The Tag is cast to string, so it must be null or a string; a null tag simply fails
            // the comparison.
            if ((string)menuItem.Tag == "COMBIPLOT")
            {
                menuItem.DropDownItems.Add(new ToolStripSeparator());
                tmi = new ToolStripMenuItem(Resource.StringCombiMarkerRate, null, new EventHandler(menuMarkerRate_Click));
                menuItem.DropDownItems.Add(tmi);
            }
        }

        /// <summary>
        /// Dot keeps the current size, so no minimum is applied.
        /// </summary>
        private void menuPointStylePoint_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.Dot);
        }

        /// <summary>
        /// Markers smaller than 2 are set to 6; the shape handlers below use the same pair.
        /// </summary>
        private void menuPointStyleCross_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.Cross, 2, 6);
        }

        private void menuPointStylePlus_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.Plus, 2, 6);
        }

        private void menuPointStyleStar_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.Star, 2, 6);
        }

        private void menuPointStylePyramid_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.Pyramid, 2, 6);
        }

        private void menuPointStylePyramidUpsideDown_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.UpsidedownPyramid, 2, 6);
        }

        private void menuPointStyleArrowUp_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.ArrowUp, 2, 6);
        }

        private void menuPointStyleArrowDown_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.ArrowDown, 2, 6);
        }

        private void menuPointStyleTriangleUp_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.TriangleUp, 2, 6);
        }

        private void menuPointStyleTriangleDown_Click(object sender, EventArgs e)
        {
            SetPointStyle(PointStyle.TriangleDown, 2, 6);
        }

        /// <summary>
        /// Opens the marker-rate editor over the plot area. The box is prefilled only when all
        /// highlighted datasets share one rate: rates 3 and 3 show 3, rates 3 and 5 reset the scan
        /// to -1 and stop it, and with no highlighted dataset the box stays empty. Does nothing
        /// while another editor is open.
        /// </summary>
        private void menuMarkerRate_Click(object sender, EventArgs e)
        {
            if (!_selectionInitiated)
            {
                var control = new EditControl();
                var surface = _nplot.InnerPlotSurface;
                control.Location = new System.Drawing.Point(surface.PlotAreaBoundingBoxCache.Left + _controlPadding, surface.PlotAreaBoundingBoxCache.Top + _controlPadding);
                control.KeyUp += control_KeyUpMarkerRate;
                control.LabelText = Resource.StringPlotStyleChangeMarkerRate;
                // -1 means no common value has been found yet.
                int currVal = -1;
                foreach (Dataset dataset in _nplot.Datasets)
                {
                    if (dataset.HighLight)
                    {
                        if (currVal == -1)
                        {
                            currVal = dataset.DatapointVsMarkerRate;
                        }
                        else if (currVal != dataset.DatapointVsMarkerRate)
                        {
                            currVal = -1;
                            break;
                        }
                    }
                }
                if (currVal != -1)
                {
                    control.Text = currVal.ToString();
                }
                // Added to the plot's Controls and focused so keystrokes reach it and its KeyUp
                // handler.
                _nplot.Controls.Add(control);
                _control = control;
                _selectionInitiated = true;

                _control.Focus();
            }
        }

        /// <summary>
        /// Acts only when the sender is a TextBox. On Enter the text is parsed; a value below 1 or
        /// unparsable text is replaced by "1" and the handler returns without applying, so the user
        /// sees the corrected value and presses Enter again. An accepted rate is written to each
        /// highlighted dataset, their highlight is cleared, the plot is redrawn and the editor
        /// removed; Escape removes it without changes.
        /// </summary>
        private void control_KeyUpMarkerRate(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                System.Windows.Forms.TextBox control = sender as System.Windows.Forms.TextBox;
                if (e.KeyCode == Keys.Enter)
                {
                    int value = -1;
                    try
                    {
                        // Convert.ToInt32 throws on empty or non-numeric text and on values
                        // outside the int range; both cases land in the catch below.
                        int parsed = Convert.ToInt32(control.Text);
                        if (parsed < 1)
                        {
                            control.Text = "1";
                            return;
                        }
                        if (parsed > int.MaxValue)
                        {
                            control.Text = int.MaxValue.ToString();
                            return;
                        }
                        value = parsed;
                    }
                    catch
                    {
                        control.Text = "1";
                        return;
                    }
                    
                    // Targets highlighted datasets, not the selection used by the style handlers.
                    foreach (Dataset dataset in _nplot.Datasets)
                    {
                        if (dataset.HighLight)
                        {
                            dataset.DatapointVsMarkerRate = value;
                            dataset.HighLight = false;
                        }
                    }
                    _nplot.Refresh(false);
                    ControlResetMarkerRate();
                }
                if (e.KeyCode == Keys.Escape)
                {
                    ControlResetMarkerRate();
                }
            }
        }

        /// <summary>
        /// Removes the marker-rate editor from the plot, detaches its key handler and lets another
        /// editor open. Call only while a marker-rate editor is open, since _control is used
        /// directly.
        /// </summary>
        public void ControlResetMarkerRate()
        {
            if (_nplot != null)
            {
                _nplot.Controls.Remove(_control);
                _control.KeyUp -= control_KeyUpMarkerRate;
                _control = null;
                _selectionInitiated = false;
            }
        }



        /// <summary>
        /// Flips each selected dataset between the default and the other Y axis, so a mixed
        /// selection swaps both ways; the selection is kept.
        /// </summary>
        private void menuToggleYAxisToUse_Click(object sender, EventArgs e)
        {
            foreach (Dataset dataset in _nplot.SelectedDatasets)
            {
                dataset.UseDefaultYAxis = !dataset.UseDefaultYAxis;
            }
            _nplot.Refresh(true);
        }

        /// <summary>
        /// The plot-style handlers all go through SetPlotStyle, which also clears the selection.
        /// </summary>
        private void menuStyleLine_Click(object sender, EventArgs e)
        {
            SetPlotStyle(PlotStyle.LinePlot);
        }

        private void menuStylePoint_Click(object sender, EventArgs e)
        {
            SetPlotStyle(PlotStyle.PointPlot);
        }

        private void menuStyleCombi_Click(object sender, EventArgs e)
        {
            SetPlotStyle(PlotStyle.CombiPlot);
        }

        private void menuStyleStep_Click(object sender, EventArgs e)
        {
            SetPlotStyle(PlotStyle.StepPlot);
        }

        private void menuStyleHistogram_Click(object sender, EventArgs e)
        {
            SetPlotStyle(PlotStyle.HistogramPlot);
        }

        /// <summary>
        /// Same flow as the marker-rate editor, for PointSize: prefilled only when all highlighted
        /// datasets share one size, so sizes 4 and 4 show 4, and its key handler is
        /// control_KeyUpPointSize.
        /// </summary>
        private void menuEditPointSize_Click(object sender, EventArgs e)
        {
            if (!_selectionInitiated)
            {
                var control = new EditControl();
                var surface = _nplot.InnerPlotSurface;
                control.Location = new System.Drawing.Point(surface.PlotAreaBoundingBoxCache.Left + _controlPadding, surface.PlotAreaBoundingBoxCache.Top + _controlPadding);
                control.KeyUp += control_KeyUpPointSize;
                control.LabelText = Resource.StringPlotStyleChangePointSize;
                int currVal = -1;
                foreach (Dataset dataset in _nplot.Datasets)
                {
                    if (dataset.HighLight)
                    {
                        if (currVal == -1)
                        {
                            currVal = dataset.PointSize;
                        }
                        else if (currVal != dataset.PointSize)
                        {
                            currVal = -1;
                            break;
                        }
                    }
                }
                if (currVal != -1)
                {
                    control.Text = currVal.ToString();
                }
                _nplot.Controls.Add(control);
                _control = control;
                _selectionInitiated = true;

                _control.Focus();
            }
        }

        /// <summary>
        /// Same flow for LineSize, with control_KeyUpLineSize as the key handler.
        /// </summary>
        private void menuEditLineSize_Click(object sender, EventArgs e)
        {
            if (!_selectionInitiated)
            {
                var control = new EditControl();
                var surface = _nplot.InnerPlotSurface;
                control.Location = new System.Drawing.Point(surface.PlotAreaBoundingBoxCache.Left + _controlPadding, surface.PlotAreaBoundingBoxCache.Top + _controlPadding);
                control.KeyUp += control_KeyUpLineSize;
                control.LabelText = Resource.StringPlotStyleChangeLineSize;
                int currVal = -1;
                foreach (Dataset dataset in _nplot.Datasets)
                {
                    if (dataset.HighLight)
                    {
                        if (currVal == -1)
                        {
                            currVal = dataset.LineSize;
                        }
                        else if (currVal != dataset.LineSize)
                        {
                            currVal = -1;
                            break;
                        }
                    }
                }
                if (currVal != -1)
                {
                    control.Text = currVal.ToString();
                }
                _nplot.Controls.Add(control);
                _control = control;
                _selectionInitiated = true;
                _control.Focus();
            }
        }

        /// <summary>
        /// Valid sizes are 0 to 16. Out-of-range input is replaced by the nearest bound, so 20
        /// becomes "16" and -3 becomes "0", and nothing is applied until Enter is pressed again. An
        /// accepted size goes to each highlighted dataset, which is then unhighlighted, before the
        /// redraw and the removal of the editor.
        /// </summary>
        private void control_KeyUpPointSize(object sender, KeyEventArgs e)
        {
            if (sender is System.Windows.Forms.TextBox)
            {
                var control = sender as System.Windows.Forms.TextBox;
                if (e.KeyCode == Keys.Enter)
                {
                    int value = -1;
                    try
                    {
                        int parsed = Convert.ToInt32(control.Text);
                        if (parsed < 0)
                        {
                            control.Text = "0";
                            return;
                        }
                        if (parsed > 16)
                        {
                            control.Text = "16";
                            return;
                        }
                        value = parsed;
                    }
                    catch
                    {
                        // The plot's default size replaces unparsable text; like a clamped value,
                        // it is only applied on the next Enter.
                        control.Text = _nplot.DefaultPointSize.ToString();
                        return;
                    }

                    // Clearing the highlight here means later editors no longer include these
                    // datasets in their prefill or apply steps.
                    foreach (Dataset dataset in _nplot.Datasets)
                    {
                        if (dataset.HighLight)
                        {
                            dataset.PointSize = value;
                            dataset.HighLight = false;
                        }
                    }
                    _nplot.Refresh(false);
                    ControlResetPointSize();
                }
                if (e.KeyCode == Keys.Escape)
                {
                    ControlResetPointSize();
                }
            }
        }

        /// <summary>
        /// Same as control_KeyUpPointSize with the range 0 to 10: "12" becomes "10", and unparsable
        /// text becomes the plot's DefaultLineSize.
        /// </summary>
        private void control_KeyUpLineSize(object sender, KeyEventArgs e)
        {
            if (sender is System.Windows.Forms.TextBox)
            {
                System.Windows.Forms.TextBox control = sender as System.Windows.Forms.TextBox;
                if (e.KeyCode == Keys.Enter)
                {
                    int value = -1;
                    try
                    {
                        int parsed = Convert.ToInt32(control.Text);
                        if (parsed < 0)
                        {
                            control.Text = "0";
                            return;
                        }
                        if (parsed > 10)
                        {
                            control.Text = "10";
                            return;
                        }
                        value = parsed;
                    }
                    catch
                    {
                        control.Text = _nplot.DefaultLineSize.ToString();
                        return;
                    }

                    foreach (Dataset dataset in _nplot.Datasets)
                    {
                        if (dataset.HighLight)
                        {
                            dataset.LineSize = value;
                            dataset.HighLight = false;
                        }
                    }
                    _nplot.Refresh(false);
                    ControlResetLineSize();
                }
                if (e.KeyCode == Keys.Escape)
                {
                    ControlResetLineSize();
                }
            }
        }

        /// <summary>
        /// Point-size counterpart of ControlResetMarkerRate; it detaches control_KeyUpPointSize,
        /// the handler that editor was given, and needs _control to be set.
        /// </summary>
        public void ControlResetPointSize()
        {
            if (_nplot != null)
            {
                _nplot.Controls.Remove(_control);
                _control.KeyUp -= control_KeyUpPointSize;
                _control = null;
                _selectionInitiated = false;
            }
        }

        /// <summary>
        /// Line-size counterpart; it detaches control_KeyUpLineSize and needs _control to be set.
        /// </summary>
        public void ControlResetLineSize()
        {
            if (_nplot != null)
            {
                _nplot.Controls.Remove(_control);
                _control.KeyUp -= control_KeyUpLineSize;
                _control = null;
                _selectionInitiated = false;
            }
        }

        #endregion

        #region AddItem sub-menu

        /// <summary>
        /// Fixed text is offered on any plot; free text, arrow text and line text only on an
        /// NPlot2DPlot, and the line-text entry has no icon.
        /// </summary>
        private void AddAddItemSubMenu(ToolStripItemCollection menuItems, ImageList icons)
        {
            ToolStripMenuItem tmi = new ToolStripMenuItem(Resource.AddFixedTextItem, icons.Images[(int)ImageName.AddText], new EventHandler(menuAddFixedTextItem_Click));
            menuItems.Add(tmi);
            if (_nplot is NPlot2DPlot)
            {
                tmi = new ToolStripMenuItem(Resource.AddTextItem, icons.Images[(int)ImageName.AddText], new EventHandler(menuAddTextItem_Click));
                menuItems.Add(tmi);

                tmi = new ToolStripMenuItem(Resource.AddArrowTextItem, icons.Images[(int)ImageName.AddArrowText], new EventHandler(menuAddArrowTextItem_Click));
                menuItems.Add(tmi);

                tmi = new ToolStripMenuItem(Resource.AddLineTextItem, null, new EventHandler(menuAddLineTextItem_Click));
                menuItems.Add(tmi);
            }
        }

        /// <summary>
        /// Starts placing a fixed text item and requires exactly one selected dataset, otherwise it
        /// does nothing. The current interaction mode is saved for later, the plot is switched to
        /// Point with _ignoreMouseModeChange raised around the assignment, and PointToDrawEvent is
        /// subscribed to catch the next point event. The other three add handlers differ only in
        /// the drawing mode they set.
        /// </summary>
        private void menuAddFixedTextItem_Click(object sender, EventArgs e)
        {
            if (_nplot.SelectedDatasets.Count != 1)
                return;
            // as yields null if the selected item is not a Dataset; addtext_KeyUp checks for that
            // before adding.
            _selectedDataset = _nplot.SelectedDatasets[0] as Dataset;
            _storedInteractionMode = _nplot.InteractionMode;
            // Raised only for the duration of the mode change; StopAddingItem returns early while
            // it is set.
            _ignoreMouseModeChange = true;
            _nplot.InteractionMode = InteractionMode.Point;
            _ignoreMouseModeChange = false;
            _drawingMode = DrawingMode.FixedText;
            // PointToDrawEvent removes this subscription on its first call, so each menu click
            // handles one point event.
            _nplot.SinglePointEvent += PointToDrawEvent;
            // The cross cursor marks the pending placement; PointToDrawEvent sets it back to an
            // arrow once a TextBox is shown.
            _nplot.Cursor = Cursors.Cross;
        }

        private void menuAddTextItem_Click(object sender, EventArgs e)
        {
            if (_nplot.SelectedDatasets.Count != 1)
                return;
            _selectedDataset = _nplot.SelectedDatasets[0] as Dataset;
            _storedInteractionMode = _nplot.InteractionMode;
            _ignoreMouseModeChange = true;
            _nplot.InteractionMode = InteractionMode.Point;
            _ignoreMouseModeChange = false;
            _drawingMode = DrawingMode.Text;
            _nplot.SinglePointEvent += PointToDrawEvent;
            _nplot.Cursor = Cursors.Cross;
        }

        private void menuAddArrowTextItem_Click(object sender, EventArgs e)
        {
            if (_nplot.SelectedDatasets.Count != 1)
                return;
            _selectedDataset = _nplot.SelectedDatasets[0] as Dataset;
            _storedInteractionMode = _nplot.InteractionMode;
            _ignoreMouseModeChange = true;
            _nplot.InteractionMode = InteractionMode.Point;
            _ignoreMouseModeChange = false;
            _drawingMode = DrawingMode.ArrowText;
            _nplot.SinglePointEvent += PointToDrawEvent;
            _nplot.Cursor = Cursors.Cross;
        }

        private void menuAddLineTextItem_Click(object sender, EventArgs e)
        {
            if (_nplot.SelectedDatasets.Count != 1)
                return;
            _selectedDataset = _nplot.SelectedDatasets[0] as Dataset;
            _storedInteractionMode = _nplot.InteractionMode;
            _ignoreMouseModeChange = true;
            _nplot.InteractionMode = InteractionMode.Point;
            _ignoreMouseModeChange = false;
            _drawingMode = DrawingMode.LineText;
            _nplot.SinglePointEvent += PointToDrawEvent;
            _nplot.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Unsubscribes first, so later clicks are ignored until a menu entry subscribes again. An
        /// event with no left-axis point ends here. With exactly one point and no TextBox pending,
        /// a TextBox is placed at the clicked pixel, tagged with the position the item will be
        /// stored at, and focused; the plot is then told an interaction occurred.
        /// </summary>
        private void PointToDrawEvent(object sender, SelectPointsEventArgs e)
        {
            _nplot.SinglePointEvent -= PointToDrawEvent;
            // Returns before OnInteractionOccured, so an empty hit reports no interaction.
            if ((e.ListLeftYAxis == null) || (e.ListLeftYAxis.Length == 0))
            {
                return;
            }
            // Several points at once, or a TextBox already open, skip creating a box but still
            // report the interaction below.
            if ((e.ListLeftYAxis.Length == 1) && !_adding)
            {
                var control = new TextBox();
                switch (_drawingMode)
                {
                    case DrawingMode.FixedText:
                        // Fixed text keeps the relative position; the other modes store a data
                        // coordinate.
                        control.Tag = e.ListRelative[0];
                        break;
                    case DrawingMode.Text:
                    case DrawingMode.ArrowText:
                    case DrawingMode.LineText:
                        // The coordinate comes from the axis the selected dataset is drawn
                        // against, so the item is placed in that dataset's value scale.
                        if (_selectedDataset.UseDefaultYAxis)
                        {
                            control.Tag = e.ListLeftYAxis[0];
                        }
                        else
                        {
                            control.Tag = e.ListRightYAxis[0];
                        }
                        break;
                    default:
                        // Reached for DrawingMode.None or any value without a case.
                        throw new Exception("Unknown drawing mode");
                }

                // Physical coordinates are rounded to the nearest integer pixel for the control's
                // location.
                control.Location = new System.Drawing.Point(Convert.ToInt32(e.ListPhysical[0].X), Convert.ToInt32(e.ListPhysical[0].Y));
                control.KeyUp += addtext_KeyUp;
                _nplot.Controls.Add(control);
                // Marks the TextBox as pending; addtext_KeyUp clears this on Enter or Escape.
                _adding = true;
                _nplot.Cursor = Cursors.Arrow;
                control.Focus();
            }
            _nplot.OnInteractionOccured(this);
        }

        /// <summary>
        /// Resets the add state and removes every control from the plot, including an open size
        /// editor; skipped while _ignoreMouseModeChange is set.
        /// </summary>
        private void StopAddingItem()
        {
            if (_ignoreMouseModeChange) return;
            _drawingMode = DrawingMode.None;
            _adding = false;
            _nplot.Controls.Clear();
        }

        /// <summary>
        /// Completes or cancels a pending text item. On Enter the TextBox is removed and its Tag,
        /// which must be the XYPosition set in PointToDrawEvent, becomes the item's position; the
        /// text is added in black under the name "UserItem" to the selected dataset, with the
        /// drawable type matching the drawing mode. Escape just drops the box, and other keys leave
        /// it open.
        /// </summary>
        private void addtext_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                var control = sender as TextBox;
                if (e.KeyCode == Keys.Enter)
                {
                    _nplot.Controls.Remove(control);
                    // The cast throws if the tag is not an XYPosition.
                    var tagpoint = (XYPosition)control.Tag;
                    switch (_drawingMode)
                    {
                        case DrawingMode.FixedText:
                            if (_selectedDataset != null)
                            {
                                _selectedDataset.DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.FixedText, tagpoint, "UserItem", control.Text, System.Drawing.Color.Black);
                            }
                            break;
                        case DrawingMode.Text:
                            if (_selectedDataset != null)
                            {
                                _selectedDataset.DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.Text, tagpoint, "UserItem", control.Text, System.Drawing.Color.Black);
                            }
                            break;
                        case DrawingMode.ArrowText:
                            if (_selectedDataset != null)
                            {
                                _selectedDataset.DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.ArrowText, tagpoint, "UserItem", control.Text, System.Drawing.Color.Black);
                            }
                            break;
                        case DrawingMode.LineText:
                            if (_selectedDataset != null)
                            {
                                _selectedDataset.DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.LineText, tagpoint, "UserItem", control.Text, System.Drawing.Color.Black);
                            }
                            break;
                    }
                    if (_nplot.HideUserAdditions)
                    {
                        _nplot.HideUserAdditions = false;
                    }
                    _nplot.Refresh();
                    _adding = false;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    _nplot.Controls.Remove(control);
                    _adding = false;
                }
            }
            // Restores the mode saved when the add started; it runs on any key release that leaves
            // _adding false, writing the same saved value each time.
            if (!_adding)
            {
                _nplot.InteractionMode = _storedInteractionMode;
            }
        }

        #endregion

        /// <summary>
        /// Builds a fresh ImageList whose positions line up with ImageName, so each call returns a
        /// new list. The source indexes into the shared 16x16 set are not ascending in every group,
        /// so a new entry must be placed by its ImageName position, not by its source index.
        /// </summary>
        public static ImageList AddIconImageList()
        {
            var images = new EcoImagelist();
            var theList = new ImageList
            {
                Images =
                {
                    images.Images16x16[89], // GraphLine
                    images.Images16x16[90], // GraphLineChecked
                    images.Images16x16[91], // GraphPoint
                    images.Images16x16[92], // GraphPointChecked
                    images.Images16x16[93], // GraphLinePoint
                    images.Images16x16[94], // GraphLinePointChecked
                    images.Images16x16[95], // GraphStepped
                    images.Images16x16[96], // GraphSteppedChecked
                    images.Images16x16[97], // GraphHistogram
                    images.Images16x16[98], // GraphHistogramChecked
                    
                    images.Images16x16[99], // GraphDot
                    images.Images16x16[100], // GraphDotChecked
                    images.Images16x16[103], // GraphCross
                    images.Images16x16[104], // GraphCrossChecked
                    images.Images16x16[101], // GraphPlus
                    images.Images16x16[102], // GraphPlusChecked
                    images.Images16x16[105], // GraphStar
                    images.Images16x16[106], // GraphStarChecked
                    images.Images16x16[107], // GraphPyramid
                    images.Images16x16[108], // GraphPyramidChecked
                    images.Images16x16[109], // GraphPyramidUpsideDown
                    images.Images16x16[110], // GraphPyramidUpsideDownChecked
                    images.Images16x16[115], // GraphArrowUp
                    images.Images16x16[116], // GraphArrowUpChecked
                    images.Images16x16[117], // GraphArrowDown
                    images.Images16x16[118], // GraphArrowDownChecked
                    images.Images16x16[111], // GraphTriangleUp
                    images.Images16x16[112], // GraphTriangleUpChecked
                    images.Images16x16[113], // GraphTriangleDown
                    images.Images16x16[114], // GraphTriangleDownChecked
                    
                    images.Images16x16[28],  // AddText
                    images.Images16x16[29],  // AddArrowText

                    images.Images16x16[45]   // Delete
                },
            };
            return theList;
        }
    }
}
