/*
 * Supplies the right-click menu commands for one plot axis, chosen by index at construction.
 * Handlers set or flip a property on the cached axis wrapper, or open a standard font or color
 * dialog or a settings dialog. Others place an inline edit box on the plot; its KeyUp handler
 * applies the typed value on Enter and removes the box through ResetPrecision or ControlReset.
 * Applied changes end with a plot Refresh. The constructor adds no entries: the class provides
 * handlers, the format submenu, the icon list and two nested menu items that re-read the axis each
 * time they paint or open, so their check marks and enabled states follow its current settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Graphics.Settings;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;
using LanvaVan.NPlot;
using LanvaVan.Properties;
using LanvaVan.Utils.Collections.Images;
using Resource = LanvaVan.Properties.Resource;

namespace LanvaVan.Graphics.ContextMenus {
    public class NPlotContextMenuStripAxis : ContextMenuStrip {
        protected IPeldaDor _nplot;
        /// <summary>
        /// This is the axis wrapper cached at construction, and the handlers change it; by
        /// contrast, Axis reads the plot's axis list afresh on each access.
        /// </summary>
        protected NPlotAxis _ecoAxis;
        /// <summary>
        /// Index into the plot's axis lists, taken from the AxisIndex passed to the constructor.
        /// </summary>
        protected int _axisIndex = -1;
        /// <summary>
        /// Pixel offset of inline edit boxes from the plot area's top-left corner.
        /// </summary>
        protected int _controlPadding = 30;
        /// <summary>
        /// Set while an inline edit box is open, so a second edit request is ignored until the box
        /// is removed.
        /// </summary>
        protected bool _selectionInitiated;
        /// <summary>
        /// The open edit box, or null after a reset.
        /// </summary>
        protected Control _control;

        /// <summary>
        /// Values index the list built by AddIconImageList, so they must stay in the same order as
        /// the images added there.
        /// </summary>
        public enum ImageName {
            Formatter = 0,
            Font,
            FontDialog,
            Angle,
            TextColor
        }

        public IPeldaDor IPeldaDor => _nplot;

        public NPlotContextMenuStripAxis(IPeldaDor nplot, AxisIndex axisIndex) {
            _nplot = nplot;
            _axisIndex = (int)axisIndex;
            // The axis at this index must be an NPlotAxis, because the cast throws otherwise.
            _ecoAxis = (NPlotAxis)_nplot.Axes[_axisIndex];
        }

        /// <summary>
        /// Requires the plot to be an NPlotSurface; the same index is used for the inner axes and
        /// for the wrapper list.
        /// </summary>
        protected LanvaVan.NPlot.Axis InnerAxis => ((NPlotSurface)_nplot).InnerAxes[_axisIndex];

        public NPlotAxis Axis => (NPlotAxis)_nplot.Axes[_axisIndex];

        /// <summary>
        /// Builds a fresh five-image list on each call, in ImageName order, so
        /// images[(int)ImageName.Angle] is the fourth image.
        /// </summary>
        public static ImageList AddIconImageList() {
            EcoImagelist images = new EcoImagelist();

            return new ImageList {
                Images = {
                    images.Images16x16[(int)EcoImagelist.Image16x16Name.Formatter],
                    images.Images16x16[(int)EcoImagelist.Image16x16Name.Font],
                    images.Images16x16[(int)EcoImagelist.Image16x16Name.FontDialog],
                    images.Images16x16[(int)EcoImagelist.Image16x16Name.Angle],
                    images.Images16x16[(int)EcoImagelist.Image16x16Name.TextColor]
                }
            };
        }

        /// <summary>
        /// Adds six format entries, a separator and the precision entry. FormatMenuItem addresses
        /// the first six by positions 0 to 5, so this order must not change.
        /// </summary>
        protected void AddFormatSubMenu(ToolStripMenuItem menuItem) {
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Resource.FormatGeneral, null, mnuFormatGeneral_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Resource.FormatEngineering, null, mnuFormatEngineering_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Resource.StringFormatScientific, null, mnuFormatScientific_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Resource.FormatDecimal, null, mnuFormatDecimal_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Resource.FormatExponential, null, mnuFormatExponential_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Resource.StringFormatSquared, null, mnuFormatSquared_Click));

            menuItem.DropDownItems.Add(new ToolStripSeparator());

            menuItem.DropDownItems.Add(new ToolStripMenuItem(Resource.Precision, null, mnuEditPrecision_Click));
        }

        /// <summary>
        /// Each format handler sets one style on the cached axis and redraws. None of them set
        /// check marks; FormatMenuItem sets those when the submenu opens.
        /// </summary>
        private void mnuFormatGeneral_Click(object sender, EventArgs e) {
            _ecoAxis.FormatStyle = NumberFormatter.Style.General;
            RefreshAll();
        }

        private void mnuFormatEngineering_Click(object sender, EventArgs e) {
            _ecoAxis.FormatStyle = NumberFormatter.Style.Engineering;
            RefreshAll();
        }

        private void mnuFormatScientific_Click(object sender, EventArgs e) {
            _ecoAxis.FormatStyle = NumberFormatter.Style.Scientific;
            RefreshAll();
        }

        private void mnuFormatExponential_Click(object sender, EventArgs e) {
            _ecoAxis.FormatStyle = NumberFormatter.Style.Exponential;
            RefreshAll();
        }

        private void mnuFormatSquared_Click(object sender, EventArgs e) {
            _ecoAxis.FormatStyle = NumberFormatter.Style.Squared;
            RefreshAll();
        }

        private void mnuFormatDecimal_Click(object sender, EventArgs e) {
            _ecoAxis.FormatStyle = NumberFormatter.Style.Decimal;
            RefreshAll();
        }

        protected void RefreshAll() {
            _nplot.Refresh(false);
        }

        /// <summary>
        /// Opens an inline box showing the current significant-digit count, with a label stating
        /// the formatter's allowed minimum and maximum.
        /// </summary>
        private void mnuEditPrecision_Click(object sender, EventArgs e) {
            if (_selectionInitiated) {
                return;
            }

            //Create a control.
            EditControl control = new EditControl();
            PlotSurface surface = _nplot.InnerPlotSurface;
            control.Location = new Point(surface.PlotAreaBoundingBoxCache.Left + _controlPadding,
                surface.PlotAreaBoundingBoxCache.Top + _controlPadding);
            control.KeyUp += controlPrecision_KeyUp;
            control.LabelText = string.Format(Resource.StringFormatPrecisionSignificantNumbers, _ecoAxis.NumberFormatter.MinSignificantDigits,
                _ecoAxis.NumberFormatter.MaxSignificantDigits);
            control.Text = _ecoAxis.NumberSignificantDigits.ToString();
            _nplot.Controls.Add(control);

            _control = control;
            _selectionInitiated = true;
            _control.Focus();
        }

        /// <summary>
        /// Only TextBox senders are handled, and the sender itself is read rather than _control.
        /// </summary>
        private void controlPrecision_KeyUp(object sender, KeyEventArgs e) {
            if (sender is TextBox) {
                TextBox tb = sender as TextBox;

                // Enter applies the value only when it parses and lies within the formatter's
                // bounds.
                if (e.KeyCode == Keys.Return) {
                    int precision;

                    // Non-integer text, including an empty box, resets the box to the current
                    // count.
                    try {
                        precision = Convert.ToInt32(tb.Text);
                    } catch {
                        tb.Text = _ecoAxis.NumberSignificantDigits.ToString();
                        return;
                    }

                    // An out-of-range entry is clamped in the box but not applied, so a second
                    // Enter accepts the bound. A value below the minimum becomes the minimum, and
                    // one above the maximum becomes the maximum.
                    if (precision < _ecoAxis.NumberFormatter.MinSignificantDigits) {
                        tb.Text = _ecoAxis.NumberFormatter.MinSignificantDigits.ToString();
                        return;
                    }

                    if (precision > _ecoAxis.NumberFormatter.MaxSignificantDigits) {
                        tb.Text = _ecoAxis.NumberFormatter.MaxSignificantDigits.ToString();
                        return;
                    }

                    _ecoAxis.NumberSignificantDigits = precision;
                    RefreshAll();
                    ResetPrecision();
                }

                if (e.KeyCode == Keys.Escape) {
                    ResetPrecision();
                }
            }
        }

        /// <summary>
        /// Removes the precision box and detaches controlPrecision_KeyUp. If _nplot is null,
        /// nothing is cleared and _selectionInitiated stays set.
        /// </summary>
        public void ResetPrecision() {
            if (_nplot != null) {
                _nplot.Controls.Remove(_control);

                // The handler is detached through the EditControl type when possible, the same
                // static type it was attached through.
                if (_control is EditControl) {
                    ((EditControl)_control).KeyUp -= controlPrecision_KeyUp;
                } else {
                    _control.KeyUp -= controlPrecision_KeyUp;
                }

                _control = null;
                _selectionInitiated = false;
            }
        }

        /// <summary>
        /// Seeds the dialog with the plot's custom colors and writes them back on accept, so the
        /// palette carries across color dialogs. Any result other than Cancel counts as accept.
        /// </summary>
        protected void menuEditAxisColor_Click(object sender, EventArgs e) {
            //Use the standard Windows form dialog, (no touch friendly).
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = _ecoAxis.AxisColor;
            colorDialog.CustomColors = _nplot.CustomColors;

            if (colorDialog.ShowDialog() != DialogResult.Cancel) {
                _ecoAxis.AxisColor = colorDialog.Color;
                _nplot.CustomColors = colorDialog.CustomColors;
                _nplot.Refresh(false);
            }
        }

        /// <summary>
        /// Toggles label visibility; PlotShowLabelMenuItem shows the new state the next time it
        /// paints.
        /// </summary>
        protected void menuShowLabel_Click(object sender, EventArgs e) {
            _ecoAxis.ShowLabel = !_ecoAxis.ShowLabel;
            _nplot.Refresh(false);
        }

        /// <summary>
        /// Copies seven axis settings into the dialog and back again. Only OK applies them; any
        /// other result leaves the axis unchanged.
        /// </summary>
        protected void menuEdit_Click(object sender, EventArgs e) {
            //Create a dialog.
            NPlotAxisSettingsDialog settings = new NPlotAxisSettingsDialog();
            //The tick label angle can only be edited on 2D plots.
            settings.TickAngleEnabled = _nplot is NPlot2DPlot;

            ////Make the dialog represent the existing data.
            settings.LabelText = _ecoAxis.Label;
            settings.LabelFont = _ecoAxis.LabelFont;
            settings.LabelColor = _ecoAxis.LabelColor;
            settings.TickFont = _ecoAxis.TickTextFont;
            settings.TickColor = _ecoAxis.TickTextColor;
            settings.TickAngle = _ecoAxis.TickTextAngle;
            settings.AxisColor = _ecoAxis.AxisColor;

            if (settings.ShowDialog() == DialogResult.OK) {
                _ecoAxis.Label = settings.LabelText;
                _ecoAxis.LabelFont = settings.LabelFont;
                _ecoAxis.LabelColor = settings.LabelColor;
                _ecoAxis.TickTextFont = settings.TickFont;
                _ecoAxis.TickTextColor = settings.TickColor;
                _ecoAxis.TickTextAngle = settings.TickAngle;
                _ecoAxis.AxisColor = settings.AxisColor;

                _nplot.Refresh(false);
            }
        }

        /// <summary>
        /// Opens an inline box prefilled with the inner axis label, where a null label shows as
        /// empty text. control_KeyUp then writes the text to the wrapper's Label rather than the
        /// inner axis.
        /// </summary>
        protected void menuEditLabel_Click(object sender, EventArgs e) {
            if (_selectionInitiated) {
                return;
            }

            //Create a control.
            EditControl control = new EditControl();
            PlotSurface surface = _nplot.InnerPlotSurface;
            control.Location = new Point(surface.PlotAreaBoundingBoxCache.Left + _controlPadding,
                surface.PlotAreaBoundingBoxCache.Top + _controlPadding);
            control.KeyUp += control_KeyUp;
            control.LabelText = Resource.StringChangeAxisLabel + ":";

            if (string.IsNullOrEmpty(InnerAxis.Label)) {
                control.Text = string.Empty;
            } else {
                control.Text = InnerAxis.Label;
            }

            _nplot.Controls.Add(control);

            _control = control;
            _selectionInitiated = true;
            _control.Focus();
        }

        /// <summary>
        /// Only TextBox senders are handled.
        /// </summary>
        protected void control_KeyUp(object sender, KeyEventArgs e) {
            if (sender is TextBox) {
                TextBox tb = sender as TextBox;

                if (e.KeyCode == Keys.Return) {
                    // Whatever text is in the box is accepted, including empty text.
                    _ecoAxis.Label = tb.Text;
                    _nplot.Refresh(false);
                    ControlReset();
                }

                if (e.KeyCode == Keys.Escape) {
                    ControlReset();
                }
            }
        }

        /// <summary>
        /// Counterpart of ResetPrecision for the label box. It detaches control_KeyUp only, so each
        /// box must be closed by the reset that matches its handler.
        /// </summary>
        public void ControlReset() {
            if (_nplot != null) {
                _nplot.Controls.Remove(_control);

                if (_control is EditControl) {
                    ((EditControl)_control).KeyUp -= control_KeyUp;
                } else {
                    _control.KeyUp -= control_KeyUp;
                }

                _control = null;
                _selectionInitiated = false;
            }
        }

        /// <summary>
        /// Color selection is turned off here, since label color has its own command.
        /// </summary>
        protected void menuEditLabelFont_Click(object sender, EventArgs e) {
            //Use the standard Windows form dialog, (no touch friendly).
            FontDialog fontDialog = new FontDialog();
            fontDialog.Font = _ecoAxis.LabelFont;
            fontDialog.ShowColor = false;

            // Any result but Cancel applies the chosen font.
            if (fontDialog.ShowDialog() != DialogResult.Cancel) {
                _ecoAxis.LabelFont = fontDialog.Font;
                _nplot.Refresh(false);
            }
        }

        protected void menuEditLabelFontColor_Click(object sender, EventArgs e) {
            //Use the standard Windows form dialog, (no touch friendly).
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = _ecoAxis.LabelColor;
            colorDialog.CustomColors = _nplot.CustomColors;

            if (colorDialog.ShowDialog() != DialogResult.Cancel) {
                _ecoAxis.LabelColor = colorDialog.Color;
                _nplot.CustomColors = colorDialog.CustomColors;
                _nplot.Refresh(false);
            }
        }

        /// <summary>
        /// Same pattern as the label font, applied to the tick text font instead.
        /// </summary>
        protected void menuEditTicktextFont_Click(object sender, EventArgs e) {
            //Use the standard Windows form dialog, (no touch friendly).
            FontDialog fontDialog = new FontDialog();
            fontDialog.Font = _ecoAxis.TickTextFont;
            fontDialog.ShowColor = false;

            if (fontDialog.ShowDialog() != DialogResult.Cancel) {
                _ecoAxis.TickTextFont = fontDialog.Font;
                _nplot.Refresh(false);
            }
        }

        protected void menuEditTicktextFontColor_Click(object sender, EventArgs e) {
            //Use the standard Windows form dialog, (no touch friendly).
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = _ecoAxis.TickTextColor;
            colorDialog.CustomColors = _nplot.CustomColors;

            if (colorDialog.ShowDialog() != DialogResult.Cancel) {
                _ecoAxis.TickTextColor = colorDialog.Color;
                _nplot.CustomColors = colorDialog.CustomColors;
                _nplot.Refresh(false);
            }
        }

        /// <summary>
        /// Menu item whose check mark mirrors the axis ShowLabel flag. It is refreshed on each
        /// paint, so it stays correct even when the flag changes elsewhere.
        /// </summary>
        public class PlotShowLabelMenuItem : ToolStripMenuItem {
            private readonly NPlotContextMenuStripAxis _parent;

            public PlotShowLabelMenuItem(NPlotContextMenuStripAxis parent, string text, EventHandler callback)
                : base(text, null, callback) {
                _parent = parent;
            }

            protected override void OnPaint(PaintEventArgs e) {
                Checked = _parent.Axis.ShowLabel;
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// Menu item for the submenu built by AddFormatSubMenu; it rebuilds the checked and enabled
        /// states every time the submenu opens.
        /// </summary>
        public class FormatMenuItem : ToolStripMenuItem {
            private readonly NPlotContextMenuStripAxis _parent;

            public FormatMenuItem(NPlotContextMenuStripAxis parent, string text, EventHandler callback)
                : base(text, null, callback) {
                _parent = parent;
            }

            protected override void OnDropDownOpened(EventArgs e) {
                NumberFormatter.Style formatStyle = _parent.Axis.FormatStyle;

                // Every menu entry is unchecked and re-enabled first, including the precision
                // entry; the separator is skipped because it is not a ToolStripMenuItem.
                foreach (ToolStripItem msi in DropDownItems) {
                    if (msi is ToolStripMenuItem) {
                        ((ToolStripMenuItem)msi).Checked = false;
                        ((ToolStripMenuItem)msi).Enabled = true;
                    }
                }

                //are the tick labels angled? this can happen on x axes: ie we have alot of tick labels to draw, and we have rotated all 90 degrees.
                //it might happen on y axes if the yaxis doesnt have room to vertically draw the tick lables.
                bool tickLabelsAngled = _parent.Axis.TickTextAngle != 0;

                //pi axis has many format options disabled.
                if (_parent.Axis.AxisType == AxisType.Pi) {
                    ((ToolStripMenuItem)DropDownItems[1]).Enabled = false; //E
                    ((ToolStripMenuItem)DropDownItems[2]).Enabled = false; //E+1
                    ((ToolStripMenuItem)DropDownItems[3]).Enabled = false; //E-0
                    ((ToolStripMenuItem)DropDownItems[4]).Enabled = false; //e+01
                    ((ToolStripMenuItem)DropDownItems[5]).Enabled = false; //10^1
                } else if (tickLabelsAngled) {
                    //angled tick labels have no room for the exponential format, so it is disabled.
                    ((ToolStripMenuItem)DropDownItems[4]).Enabled = false; //e+01
                }

                // A Pi axis always shows General as checked, whatever style is stored.
                if (_parent.Axis.AxisType == AxisType.Pi) {
                    ((ToolStripMenuItem)DropDownItems[0]).Checked = true; //none.
                    return;
                }

                // At most one entry is checked, matching the stored style.
                switch (formatStyle) {
                    case NumberFormatter.Style.General:
                        ((ToolStripMenuItem)DropDownItems[0]).Checked = true;
                        break;
                    case NumberFormatter.Style.Engineering:
                        ((ToolStripMenuItem)DropDownItems[1]).Checked = true;
                        break;
                    case NumberFormatter.Style.Scientific:
                        ((ToolStripMenuItem)DropDownItems[2]).Checked = true;
                        break;
                    case NumberFormatter.Style.Decimal:
                        ((ToolStripMenuItem)DropDownItems[3]).Checked = true;
                        break;
                    case NumberFormatter.Style.Exponential:
                        // With angled labels the exponential entry is disabled, so the Decimal
                        // entry at position 3 is checked in its place.
                        if (tickLabelsAngled) {
                            ((ToolStripMenuItem)DropDownItems[3]).Checked = true;
                        } else {
                            ((ToolStripMenuItem)DropDownItems[4]).Checked = true;
                        }

                        break;
                    case NumberFormatter.Style.Squared:
                        ((ToolStripMenuItem)DropDownItems[5]).Checked = true;
                        break;
                }
            }
        }
    }
}
