/*
 * Builds the right-click menu for one axis of a 3D plot and applies each choice to that axis or to
 * the plot. The constructor adds a disabled caption, then entries for axis type, format, scaling
 * mode, origin, location, label, edit and tick-text placement. Click handlers write the chosen
 * setting to _ecoAxis (the axis picked through AxisIndex) or to _nplot and then redraw. The nested
 * menu item classes set their check marks and enabled state whenever they open or paint, by
 * reading the parent's current axis. The minimum-size scaling entry opens an inline editor on the
 * plot; Return applies the typed range and Escape closes it, and _selectionInitiated stops a
 * second editor from opening while one is shown.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty;
using LanvaVan.Graphics.ThirdParty.Interactions;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;

namespace LanvaVan.Graphics.ContextMenus
{
    #region 3d contextmenu items

    /// <summary>
    /// Axis menu for NPlot3DPlot; it reuses the base menu's plot and axis fields and adds
    /// 3D-specific entries whose nested item classes read their state back through the parent.
    /// </summary>
    public class NPlot3DContextMenuStripAxis : NPlotContextMenuStripAxis
    {
        /// <summary>
        /// Disabled caption at the top of the menu, renamed to the axis name by the AxisIndex
        /// setter; it stays unassigned when the constructor returns early for a disabled axis.
        /// </summary>
        readonly ToolStripMenuItem _labelItem;

        public NPlot3DContextMenuStripAxis(NPlot3DPlot nplot, AxisIndex axisIndex)
            : base(nplot, axisIndex)
        {
            // The image list is fetched before the enabled check; only image 0 is used here, for
            // the format entry.
            ImageList icons = NPlotContextMenuStripAxis.AddIconImageList();

            // When the axis resolved by the base constructor is disabled, this constructor adds no
            // items of its own.
            if (!_ecoAxis.Enabled)
                return;

            _labelItem = new ToolStripMenuItem(Properties.Resource.Axis);
            _labelItem.Enabled = false;
            Items.Add(_labelItem);

            // Must run after _labelItem is created, because the setter writes the caption text; it
            // also re-resolves _ecoAxis from the plot's axes.
            AxisIndex = axisIndex;

            Items.Add(new ToolStripSeparator());

            var mnuAxisType = new PlotAxisTypeMenuItem(this, Properties.Resource.AxisScaleType, null);
            // PlotAxisTypeMenuItem checks its entries by position, so this submenu's order must
            // match the indices it uses.
            AddTypeSubMenu(mnuAxisType);

            Items.Add(mnuAxisType);

            var mnuFormat = new FormatMenuItem(this, Properties.Resource.Format, null);
            mnuFormat.Image = icons.Images[0];
            AddFormatSubMenu(mnuFormat);
            Items.Add(mnuFormat);

            var mnuScaleMode = new ScalingModeMenuItem(this, Properties.Resource.StringScalingMode, null);
            AddScalingModeSubMenu(mnuScaleMode);

            Items.Add(mnuScaleMode);

            // This entry's enabled state and check mark are recomputed on every paint by
            // PlotOriginMenuItem.
            Items.Add(new PlotOriginMenuItem(this, Properties.Resource.OriginAxes, menuOrigin_Click));

            // AxisLocationMenuItem disables this whole submenu while the plot shows its origin.
            var mnuAxisLocation = new AxisLocationMenuItem(this, Properties.Resource.Location, null);
            AddAxisLocationSubMenu(mnuAxisLocation);

            Items.Add(mnuAxisLocation);

            var mnuShowLabel = new PlotShowLabelMenuItem(this, Properties.Resource.StringShowLabel, menuShowLabel_Click);
            Items.Add(mnuShowLabel);

            // Only a click handler is attached; no submenu is built for this entry.
            var mnuEdit = new ToolStripMenuItem(Properties.Resource.EditAxis, null, menuEdit_Click);
            Items.Add(mnuEdit);

            Items.Add(new ToolStripMenuItem(Properties.Resource.ToggleTextLocation, null, menuEditTextLocation_Click));
        }

        /// <summary>
        /// Maps the enum to the integer index stored in _axisIndex and, on set, selects the
        /// matching entry of _nplot.Axes.
        /// </summary>
        public AxisIndex AxisIndex
        {
            get { return (AxisIndex) _axisIndex; }
            set
            {
                _axisIndex = (int) value;
                // The double cast through object turns the plot's axis entry into the NPlotAxis
                // type that the handlers use.
                _ecoAxis = (ThirdParty.NPlotChart.NPlotAxis) (object) _nplot.Axes[_axisIndex];

                string lbl;
                switch (value)
                {
                    case AxisIndex.X:
                        lbl = Properties.Resource.XAxis;
                        break;
                    case AxisIndex.Y:
                        lbl = Properties.Resource.YAxis;
                        break;
                    case AxisIndex.Z:
                        lbl = Properties.Resource.ZAxis;
                        break;
                    // Any index other than X, Y or Z gets the generic axis caption.
                    default:
                        lbl = Properties.Resource.Axis;
                        break;
                }
                _labelItem.Text = lbl;
            }
        }

        #region edit menu

        /// <summary>
        /// Builds six label, font and colour entries; it reads icons.Images[1] and [2], so the list
        /// must hold at least three images.
        /// </summary>
        void AddEditSubMenu(ToolStripMenuItem menuItem, ImageList icons)
        {
            var mnuItem1 = new ToolStripMenuItem(Properties.Resource.StringEditLabel,
                icons.Images[1], menuEditLabel_Click);

            menuItem.DropDownItems.Add(mnuItem1);

            mnuItem1 = new ToolStripMenuItem(Properties.Resource.StringEditLabelFont,
                icons.Images[2], menuEditLabelFont_Click);
            menuItem.DropDownItems.Add(mnuItem1);

            mnuItem1 = new ToolStripMenuItem(Properties.Resource.StringEditLabelFontColor, null,
                menuEditLabelFontColor_Click);
            menuItem.DropDownItems.Add(mnuItem1);

            mnuItem1 = new ToolStripMenuItem(Properties.Resource.StringEditTickTextFont,
                icons.Images[2], menuEditTicktextFont_Click);
            menuItem.DropDownItems.Add(mnuItem1);

            mnuItem1 = new ToolStripMenuItem(Properties.Resource.StringEditTickTextFontColor, null,
                menuEditTicktextFontColor_Click);
            menuItem.DropDownItems.Add(mnuItem1);

            mnuItem1 = new ToolStripMenuItem(Properties.Resource.StringEditAxisColor, null, menuEditAxisColor_Click);
            menuItem.DropDownItems.Add(mnuItem1);
        }

        #endregion

        #region submenu

        #region scaling mode submenu

        /// <summary>
        /// Adds Auto at index 0 and MinimumSize at index 1, the positions ScalingModeMenuItem
        /// checks.
        /// </summary>
        void AddScalingModeSubMenu(ToolStripMenuItem menuItem)
        {
            ToolStripMenuItem mnuScaleAutomatic = new ToolStripMenuItem(Properties.Resource.StringScalingModeAuto, null,
                menuScalingAutomatic_Click);
            menuItem.DropDownItems.Add(mnuScaleAutomatic);


            ToolStripMenuItem mnuScaleInitial = new ToolStripMenuItem(Properties.Resource.StringScalingModeMinSize, null,
                menuScalingInitial_Click);
            menuItem.DropDownItems.Add(mnuScaleInitial);
        }

        #endregion

        #region axis location submenu

        /// <summary>
        /// Adds Minimum, Maximum and MaximumAlternate at indices 0 to 2, the positions
        /// AxisLocationMenuItem checks.
        /// </summary>
        void AddAxisLocationSubMenu(ToolStripMenuItem menuItem)
        {
            var mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.Minimum, null, mnuLocationMinMin_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);

            mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.Maximum, null, mnuLocationMinMax_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);

            mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.MaximumAlternate, null,
                mnuLocationMaximumAlt_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);
        }

        #endregion

        #region axis type submenu

        /// <summary>
        /// Positions 0 to 4 are the axis types, 5 is a separator and 6 is the mirror toggle;
        /// PlotAxisTypeMenuItem reads DropDownItems[6] directly.
        /// </summary>
        void AddTypeSubMenu(ToolStripMenuItem menuItem)
        {
            var mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.TypeLinear, null, menuTypeLinear_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);


            mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.TypeLogAbs, null, menuTypeLogAbs_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);

            mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.TypeSquareRoot, null, menuTypeSqrtAbs_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);

            mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.TypePi, null, menuTypePi_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);

            mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.TypeTimeAxis, null, menuTypeTime_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);

            menuItem.DropDownItems.Add(new ToolStripSeparator());

            mnuAxTypeLinear = new ToolStripMenuItem(Properties.Resource.TypeMirrored, null, menuTypeReversed_Click);
            menuItem.DropDownItems.Add(mnuAxTypeLinear);
        }

        #endregion

        #region menuItem Clicks axis type

        /// <summary>
        /// Switching to linear resets every user interaction of the plot, but only when the type
        /// actually changes; the plot is redrawn in either case.
        /// </summary>
        void menuTypeLinear_Click(object sender, EventArgs e)
        {
            if (_ecoAxis.AxisType != AxisType.Linear)
            {
                _ecoAxis.AxisType = AxisType.Linear;
                // Each interaction is cast through object to ExtendedInteraction before Reset is
                // called.
                foreach (NPlotSurface.Interactions.Interaction interaction in ((NPlot3DPlot) (object) _nplot).UserInteractions)
                {
                    ((ExtendedInteraction) (object) interaction).Reset();
                }
            }
            RefreshAll();
        }

        void menuTypeReversed_Click(object sender, EventArgs e)
        {
            // Flips the mirror state independently of the axis type.
            _ecoAxis.Reversed = !_ecoAxis.Reversed;
            RefreshAll();
        }

        void menuTypeLogAbs_Click(object sender, EventArgs e)
        {
            // The origin is hidden for log and square-root axes; PlotOriginMenuItem also disables
            // the origin entry while any axis is logarithmic.
            _nplot.ShowOrigin = false;
            _ecoAxis.AxisType = AxisType.LogarithmicAbsolute;
            RefreshAll();
        }

        void menuTypeSqrtAbs_Click(object sender, EventArgs e)
        {
            _nplot.ShowOrigin = false;
            _ecoAxis.AxisType = AxisType.SquareRootAbsolute;
            RefreshAll();
        }

        void menuTypePi_Click(object sender, EventArgs e)
        {
            _ecoAxis.AxisType = AxisType.Pi;
            RefreshAll();
        }

        void menuTypeTime_Click(object sender, EventArgs e)
        {
            _ecoAxis.AxisType = AxisType.Time;
            // A time axis is always left unmirrored after this choice.
            if (_ecoAxis.Reversed)
            {
                _ecoAxis.Reversed = false;
            }
            RefreshAll();
        }

        #endregion

        #region menuItem Clicks scaling mode

        void menuScalingAutomatic_Click(object sender, EventArgs e)
        {
            _ecoAxis.ScaleMode = ScaleMode.Auto;
            // Auto mode needs no user values, so it only redraws.
            _nplot.Refresh(false);
        }

        void menuScalingFixed_Click(object sender, EventArgs e)
        {
            // Opens the range editor and sets the mode at once, before any values are confirmed;
            // the new range arrives later through control2_KeyUp.
            EditMinMaxValue();
            _ecoAxis.ScaleMode = ScaleMode.Fixed;
        }

        void menuScalingInitial_Click(object sender, EventArgs e)
        {
            EditMinMaxValue();
            _ecoAxis.ScaleMode = ScaleMode.MinimumSize;
        }

        /// <summary>
        /// Empty handler; no menu entry built here refers to it.
        /// </summary>
        void menuScalingInitialExpand_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens one inline range editor on the plot, pre-filled with the current limits, and marks
        /// it open so that later calls return at once until Control2Reset clears the flag.
        /// </summary>
        void EditMinMaxValue()
        {
            if (_selectionInitiated)
                return;

            var control = new EditControl2();
            // The vertical offset is derived from the editor's own width; with a padding of 4, x
            // is 8 and y is the width minus 8.
            control.Location = new System.Drawing.Point(2*_controlPadding, control.Width - 2*_controlPadding);
            control.KeyUp += control2_KeyUp;
            control.LabelText = Properties.Resource.StringScalingModeChangeLowHighValues + ":";
            // A NaN limit means no fixed range has been set yet, so both fields show the inner
            // axis's current world range instead.
            if (double.IsNaN(_ecoAxis.ScaleMinValue) || double.IsNaN(_ecoAxis.ScaleMaxValue))
            {
                control.Text1 = InnerAxis.WorldMin.ToString();
                control.Text2 = InnerAxis.WorldMax.ToString();
            }
            else
            {
                control.Text1 = _ecoAxis.ScaleMinValue.ToString();
                control.Text2 = _ecoAxis.ScaleMaxValue.ToString();
            }
            _nplot.Controls.Add(control);
            // The editor is kept in _control so that the key handler and Control2Reset can reach
            // it.
            _control = control;

            _selectionInitiated = true;

            _control.Focus();
        }

        /// <summary>
        /// Removes the editor from the plot, unhooks its key handler and clears the open flag; it
        /// does nothing when _nplot is null.
        /// </summary>
        public void Control2Reset()
        {
            if (_nplot != null)
            {
                _nplot.Controls.Remove(_control);

                // The EditControl2 cast makes the unhook go through that type's KeyUp rather than
                // the base Control event.
                if (_control is EditControl2)
                {
                    ((EditControl2) _control).KeyUp -= control2_KeyUp;
                }
                else if (_control != null)
                {
                    _control.KeyUp -= control2_KeyUp;
                }

                _control = null;

                _selectionInitiated = false;
            }
        }

        /// <summary>
        /// Acts only when the sender is a TextBox; Return applies the range and Escape discards it.
        /// </summary>
        private void control2_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                if (e.KeyCode == Keys.Return)
                {
                    try
                    {
                        double dMin = Convert.ToDouble(((EditControl2) _control).Text1);
                        double dMax = Convert.ToDouble(((EditControl2) _control).Text2);
                        // Reversed input is swapped, so "10" and "2" give a minimum of 2 and a
                        // maximum of 10; equal values are stored as they stand.
                        if (dMin < dMax)
                        {
                            _ecoAxis.ScaleMinValue = dMin;
                            _ecoAxis.ScaleMaxValue = dMax;
                        }
                        else
                        {
                            _ecoAxis.ScaleMinValue = dMax;
                            _ecoAxis.ScaleMaxValue = dMin;
                        }
                        _nplot.Refresh(true);
                    }
                    catch
                    {
                        ((EditControl2) _control).Text1 = _ecoAxis.ScaleMinValue.ToString();
                        ((EditControl2) _control).Text2 = _ecoAxis.ScaleMaxValue.ToString();
                        // On bad input the fields are restored to the stored limits and the editor
                        // stays open for another try.
                        return;
                    }

                    // Reached only after a successful apply, so the editor closes.
                    Control2Reset();
                }
                if (e.KeyCode == Keys.Escape)
                {
                    Control2Reset();
                }
            }
        }

        /// <summary>
        /// Toggles whether the plot shows its origin; the location submenu reacts to this on its
        /// next paint.
        /// </summary>
        void menuOrigin_Click(object sender, EventArgs e)
        {
            _nplot.ShowOrigin = !_nplot.ShowOrigin;
            _nplot.Refresh(false);
        }

        #endregion

        #region menuItem Clicks locations

        void mnuLocationMinMin_Click(object sender, EventArgs e)
        {
            _ecoAxis.Position = AxisPosition.Minimum;
            _nplot.Refresh(false);
        }

        void mnuLocationMinMax_Click(object sender, EventArgs e)
        {
            _ecoAxis.Position = AxisPosition.Maximum;
            _nplot.Refresh(false);
        }

        void mnuLocationMaximumAlt_Click(object sender, EventArgs e)
        {
            _ecoAxis.Position = AxisPosition.MaximumAlternate;
            _nplot.Refresh(false);
        }

        /// <summary>
        /// Flips where the tick text sits for the inner axis at the same index, reached by casting
        /// the plot through object to NPlotSurface.
        /// </summary>
        void menuEditTextLocation_Click(object sender, EventArgs e)
        {
            var nPlotSurface3D = (NPlotSurface) (object) _nplot;
            nPlotSurface3D.InnerAxes[_axisIndex].TickTextNextToAxis = !nPlotSurface3D.InnerAxes[_axisIndex].TickTextNextToAxis;
            _nplot.Refresh(false);
        }

        #endregion

        #endregion 

        #region axis type submenu item

        /// <summary>
        /// Nested item that, each time its drop-down opens, clears every check mark and checks the
        /// entry for the axis's current type.
        /// </summary>
        public class PlotAxisTypeMenuItem : ToolStripMenuItem
        {
            private readonly NPlotContextMenuStripAxis _parent;

            public PlotAxisTypeMenuItem(NPlotContextMenuStripAxis parent, string text, EventHandler callback)
                : base(text, null, callback)
            {
                _parent = parent;
            }

            protected override void OnDropDownOpened(EventArgs e)
            {
                foreach (ToolStripItem subMenuItem in DropDownItems)
                {
                    // The type check skips the separator at index 5, which cannot be checked.
                    if (subMenuItem is ToolStripMenuItem)
                        ((ToolStripMenuItem) subMenuItem).Checked = false;
                }
                switch (_parent.Axis.AxisType)
                {
                    case AxisType.LogarithmicAbsolute:
                        ((ToolStripMenuItem) DropDownItems[1]).Checked = true;
                        break;
                    case AxisType.SquareRootAbsolute:
                        ((ToolStripMenuItem) DropDownItems[2]).Checked = true;
                        break;
                    case AxisType.Pi:
                        ((ToolStripMenuItem) DropDownItems[3]).Checked = true;
                        break;

                    case AxisType.Time:
                        ((ToolStripMenuItem) DropDownItems[4]).Checked = true;
                        break;

                    // Linear, and any type without its own entry, checks index 0.
                    default:
                        ((ToolStripMenuItem) DropDownItems[0]).Checked = true;
                        break;
                }
                ((ToolStripMenuItem) DropDownItems[6]).Checked = _parent.Axis.Reversed;
            }
        }

        #endregion

        #region ShowOrigin Location menu item

        /// <summary>
        /// Nested item that, on each paint, is enabled only while the plot hides its origin, and on
        /// opening checks the current position.
        /// </summary>
        public class AxisLocationMenuItem : ToolStripMenuItem
        {
            private readonly NPlot3DContextMenuStripAxis _parent;

            public AxisLocationMenuItem(NPlot3DContextMenuStripAxis parent, string text, EventHandler callback)
                : base(text, null, callback)
            {
                _parent = parent;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Enabled = !_parent.IPeldaDor.ShowOrigin;
                base.OnPaint(e);
            }

            protected override void OnDropDownOpened(EventArgs e)
            {
                // Casting every drop-down item to ToolStripMenuItem works because the location
                // submenu holds no separator.
                foreach (ToolStripMenuItem subMenuItem in DropDownItems)
                {
                    subMenuItem.Checked = false;
                }
                // A position other than the three listed leaves all entries unchecked.
                switch (_parent.Axis.Position)
                {
                    case AxisPosition.Minimum:
                        ((ToolStripMenuItem) DropDownItems[0]).Checked = true;
                        break;
                    case AxisPosition.Maximum:
                        ((ToolStripMenuItem) DropDownItems[1]).Checked = true;
                        break;
                    case AxisPosition.MaximumAlternate:
                        ((ToolStripMenuItem) DropDownItems[2]).Checked = true;
                        break;
                }
            }
        }

        #endregion

        #region ShowOrigin menu item

        /// <summary>
        /// Nested item whose enabled state and check mark are recomputed on every paint from all
        /// the plot's axes.
        /// </summary>
        public class PlotOriginMenuItem : ToolStripMenuItem
        {
            private readonly NPlot3DContextMenuStripAxis _parent;

            public PlotOriginMenuItem(NPlot3DContextMenuStripAxis parent, string text, EventHandler callback)
                : base(text, null, callback)
            {
                _parent = parent;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                IPeldaDor iPeldaDor = _parent.IPeldaDor;
                // The third axis is tested only when Axes holds more than two entries; a
                // logarithmic type on any tested axis disables the origin entry.
                if (iPeldaDor.Axes[0].AxisType == AxisType.LogarithmicAbsolute ||
                    iPeldaDor.Axes[1].AxisType == AxisType.LogarithmicAbsolute ||
                    (iPeldaDor.Axes.Length > 2 && iPeldaDor.Axes[2].AxisType == AxisType.LogarithmicAbsolute))
                {
                    Enabled = false;
                }
                else
                {
                    Enabled = true;
                }
                Checked = iPeldaDor.ShowOrigin;
                base.OnPaint(e);
            }
        }

        #endregion

        #region scaling mode menu item

        /// <summary>
        /// Nested item that, on opening, checks the submenu entry that matches the axis's current
        /// scale mode.
        /// </summary>
        public class ScalingModeMenuItem : ToolStripMenuItem
        {
            private readonly NPlot3DContextMenuStripAxis _parent;

            public ScalingModeMenuItem(NPlot3DContextMenuStripAxis parent, string text, EventHandler callback)
                : base(text, null, callback)
            {
                _parent = parent;
            }

            protected override void OnDropDownOpened(EventArgs e)
            {
                foreach (ToolStripMenuItem subMenuItem in DropDownItems)
                {
                    subMenuItem.Checked = false;
                }
                // Fixed mode has no entry in this submenu, so it leaves nothing checked.
                switch (_parent.Axis.ScaleMode)
                {
                    case ScaleMode.Auto:
                        ((ToolStripMenuItem) DropDownItems[0]).Checked = true;
                        break;
                    case ScaleMode.MinimumSize:
                        ((ToolStripMenuItem) DropDownItems[1]).Checked = true;
                        break;
                }
            }
        }

        #endregion
    }

    #endregion
}
