/*
 * Builds the right-click menu for one axis of a 2D plot and carries out its commands. The
 * constructor fills the strip with sub-menus for scale type, format, scaling mode, axes coupling
 * (X and Y only), label toggle and edit. The nested menu item classes re-tick the current choice
 * each time their drop-down opens, reading the parent's axis or plot. Click handlers write to the
 * axis in _ecoAxis or to the plot, then redraw; several also restore original dimensions and reset
 * every user interaction. Range and tick angle entry use an inline edit control tracked by
 * _control and _selectionInitiated, so only one editor is open at a time, and Enter or Escape
 * closes it through Control2Reset or AngleReset.
 */
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;
using System;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.Graphics.ThirdParty.Interactions;
using static LanvaVan.Graphics.NPlotSurface.Interactions;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ContextMenus
{
	public class NPlot2DContextMenuStripAxis : NPlotContextMenuStripAxis
	{
		/// <summary>
		/// Disabled header item at the top of the menu; its text is the axis name and is written by
		/// the AxisIndex setter.
		/// </summary>
		private readonly ToolStripMenuItem _labelItem;

		public NPlot2DContextMenuStripAxis(IPeldaDor nplot, AxisIndex axisIndex) : base(nplot, axisIndex)
		{
			// The whole menu is built only when the axis is enabled; otherwise the strip keeps
			// whatever the base constructor added.
			if (_ecoAxis.Enabled)
			{
				_labelItem = new ToolStripMenuItem(Properties.Resource.Axis);
				_labelItem.Enabled = false;
				var iconList = AddIconImageList();

				Items.Add(_labelItem);
				// Must run after _labelItem is created, because the setter writes its Text; it
				// also re-reads _ecoAxis from the plot's axis list.
				AxisIndex = axisIndex;

				Items.Add(new ToolStripSeparator());

				// axis type
				ToolStripMenuItem menuItem = new PlotAxisTypeMenuItem(this, Properties.Resource.AxisScaleType, null);
				// The order of items added here is relied on by PlotAxisTypeMenuItem, which ticks
				// entries by position.
				AddTypeSubMenu(menuItem);
				Items.Add(menuItem);

				// format
				menuItem = new FormatMenuItem(this, Properties.Resource.Format, null);
				// Uses the first image of the list returned by AddIconImageList, so that list must
				// hold at least one image.
				menuItem.Image = iconList.Images[0];
				AddFormatSubMenu(menuItem);
				Items.Add(menuItem);

				// scaling mode
				menuItem = new ScalingModeMenuItem(this, Properties.Resource.StringScalingMode, null);
				AddScalingModeSubMenu(menuItem);
				Items.Add(menuItem);

				// axes coupling
				if (axisIndex != AxisIndex.Z)
				{
					menuItem = new AxesCouplingMenuItem(this, Properties.Resource.AxesCoupling, null);
					AddAxesCouplingSubMenu(menuItem);
					Items.Add(menuItem);
				}

				// label
				menuItem = new PlotShowLabelMenuItem(this, Properties.Resource.StringShowLabel, menuShowLabel_Click);
				Items.Add(menuItem);

				// edit
				menuItem = new ToolStripMenuItem(Properties.Resource.EditAxis, null, menuEdit_Click);
				Items.Add(menuItem);
			}
		}

		/// <summary>
		/// Hides the base property; the index is stored as an int, so X maps to
		/// _nplot.Axes[(int)AxisIndex.X], and the axis and header text are refreshed on every set.
		/// </summary>
		public new AxisIndex AxisIndex
		{
			get { return (AxisIndex)_axisIndex; }
			set
			{
				_axisIndex = (int)value;
				_ecoAxis = (NPlotAxis)(_nplot.Axes[_axisIndex]);
				string text;

				switch (value)
				{
					case AxisIndex.X:
						text = Properties.Resource.XAxis;
						break;

					case AxisIndex.Y:
						text = Properties.Resource.YAxis;
						break;

					case AxisIndex.Z:
						text = Properties.Resource.YAxis;
						break;

					default:
						text = Properties.Resource.Axis;
						break;
				}
				_labelItem.Text = text;
			}
		}

		/// <summary>
		/// Order Auto, Fixed, MinimumSize must match the positions 0 to 2 that ScalingModeMenuItem
		/// ticks.
		/// </summary>
		private void AddScalingModeSubMenu(ToolStripMenuItem menuItem)
		{
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.StringScalingModeAuto, null, menuScalingAutomatic_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.StringScalingModeFixed, null, menuScalingFixed_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.StringScalingModeMinSize, null, menuScalingInitial_Click));
        }

		/// <summary>
		/// Order Independent, IsoMetric, IsoTropic must match the positions 0 to 2 used by
		/// AxesCouplingMenuItem.
		/// </summary>
		private void AddAxesCouplingSubMenu(ToolStripMenuItem menuItem)
		{
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.AxesCouplingIndependent, null, menuCouplingIndependent_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.AxesCouplingIsoMetric, null, menuCouplingIsoMetric_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.AxesCouplingIsoTropic, null, menuCouplingIsoTropic_Click));
        }

		/// <summary>
		/// Reads images at positions 1, 2 and 3, so the icon list needs at least four images.
		/// </summary>
		private void AddEditSubMenu(ToolStripMenuItem menuItem, ImageList icons)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resource.StringEditLabel, icons.Images[1], menuEditLabel_Click);
            menuItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Properties.Resource.StringEditLabelFont, icons.Images[2], menuEditLabelFont_Click);
            menuItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Properties.Resource.StringEditLabelFontColor, null, menuEditLabelFontColor_Click);
            menuItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Properties.Resource.StringEditTickTextFont, icons.Images[2], menuEditTicktextFont_Click);
            menuItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Properties.Resource.StringEditTickTextFontColor, null, menuEditTicktextFontColor_Click);
            menuItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Properties.Resource.StringEditTickTextAngle, icons.Images[3], menuEditTicktextAngle_Click);
            menuItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Properties.Resource.StringEditAxisColor, null, menuEditAxisColor_Click);
            menuItem.DropDownItems.Add(item);
		}

		/// <summary>
		/// Positions are 0 Linear, 1 LogAbs, 2 SquareRoot, 3 Pi, 4 Time, 5 separator, 6 Reversed;
		/// inserting an item shifts the indexes PlotAxisTypeMenuItem checks.
		/// </summary>
		private void AddTypeSubMenu(ToolStripMenuItem menuItem)
		{
			menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.TypeLinear, null, menuTypeLinear_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.TypeLogAbs, null, menuTypeLogAbs_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.TypeSquareRoot, null, menuTypeSqrtAbs_Click));
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.TypePi, null, menuTypePi_Click));
			menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.TypeTimeAxis, null, menuTypeTime_Click));
			menuItem.DropDownItems.Add(new ToolStripSeparator());
            menuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.TypeReversed, null, menuTypeReversed_Click));
        }

		private void menuTypeLinear_Click(object sender, System.EventArgs e)
		{
			// Dimensions and interactions are reset only when the type really changes; the redraw
			// happens either way.
			if (_ecoAxis.AxisType != AxisType.Linear)
			{
				_ecoAxis.AxisType = AxisType.Linear;
				((NPlot2DPlot)_nplot).OriginalDimensions();

				foreach (Interaction interaction in ((NPlot2DPlot)_nplot).UserInteractions)
				{
					((ExtendedInteraction)interaction).Reset();
				}
			}
			
			RefreshAll();
		}

		private void menuTypeReversed_Click(object sender, System.EventArgs e)
		{
			_ecoAxis.Reversed = !_ecoAxis.Reversed;
			RefreshAll();
		}

		private void menuTypeLogAbs_Click(object sender, System.EventArgs e)
		{
			// Logarithmic and square-root types both switch the plot's origin display off before
			// the type is set.
			_nplot.ShowOrigin = false;
			_ecoAxis.AxisType = AxisType.LogarithmicAbsolute;
			RefreshAll();
		}

		private void menuTypeSqrtAbs_Click(object sender, System.EventArgs e)
		{
			_nplot.ShowOrigin = false;
			_ecoAxis.AxisType = AxisType.SquareRootAbsolute;
			RefreshAll();
		}

		private void menuTypePi_Click(object sender, System.EventArgs e)
		{
			_ecoAxis.AxisType = AxisType.Pi;
			RefreshAll();
		}

		private void menuTypeTime_Click(object sender, System.EventArgs e)
		{
			_ecoAxis.AxisType = AxisType.Time;
			// Choosing the time type also clears Reversed, so this handler never leaves a time
			// axis reversed.
			if(_ecoAxis.Reversed)
				_ecoAxis.Reversed = false;
			RefreshAll();
		}

		private void menuScalingAutomatic_Click(object sender, System.EventArgs e)
		{
			// Auto mode restores the plot's original dimensions and resets each interaction before
			// redrawing with Refresh(false).
			_ecoAxis.ScaleMode = ScaleMode.Auto;
			((NPlot2DPlot)_nplot).OriginalDimensions();
			
			foreach (Interaction interaction in ((NPlot2DPlot)_nplot).UserInteractions)
			{
				((ExtendedInteraction)interaction).Reset();
			}
			this._nplot.Refresh(false);
		}

		private void menuScalingFixed_Click(object sender, System.EventArgs e)
		{
			// The mode is set at once, but the limits are only written later, when Enter is
			// pressed in the editor; if an editor is already open, only the mode changes.
			EditMinMaxValue();
			_ecoAxis.ScaleMode = ScaleMode.Fixed;
		}

		private void menuScalingInitial_Click(object sender, System.EventArgs e)
		{
			EditMinMaxValue();
			_ecoAxis.ScaleMode = ScaleMode.MinimumSize;
		}

        private void menuScalingInitialExpand_Click(object sender, System.EventArgs e)
        {
          
        }

		private void EditMinMaxValue()
		{
			// Another editor is already open; a second one is not created.
			if (_selectionInitiated)
				return;

			EditControl2 editCtrl = new EditControl2();
			PlotSurface ps = _nplot.InnerPlotSurface;

			// Places the editor at the cached plot area's top-left corner plus padding, for
			// example area at (50, 20) with padding 5 gives (55, 25).
			editCtrl.Location = new Point(ps.PlotAreaBoundingBoxCache.Left + _controlPadding, ps.PlotAreaBoundingBoxCache.Top + _controlPadding);
			editCtrl.KeyUp += new KeyEventHandler(control2_KeyUp);
			editCtrl.LabelText = Properties.Resource.StringScalingModeChangeLowHighValues + ":";

			// A NaN limit means no fixed range is stored yet, so the fields are filled from the
			// axis's current world range instead.
			if(double.IsNaN(_ecoAxis.ScaleMinValue) || double.IsNaN(_ecoAxis.ScaleMaxValue))
			{
				editCtrl.Text1 = this.InnerAxis.WorldMin.ToString();
				editCtrl.Text2 = this.InnerAxis.WorldMax.ToString();
            }
            else
			{
				editCtrl.Text1 = _ecoAxis.ScaleMinValue.ToString();
				editCtrl.Text2 = _ecoAxis.ScaleMaxValue.ToString();
			}

			// The editor lives in the plot's Controls until Control2Reset removes it and clears
			// the shared fields.
			_nplot.Controls.Add(editCtrl);
			_control = editCtrl;
			_selectionInitiated = true;
			_control.Focus();		
		}

		/// <summary>
		/// Removes the range editor and unhooks its key handler; a new delegate for the same method
		/// and target removes the existing subscription. Does nothing when _nplot is null.
		/// </summary>
		public void Control2Reset()
		{
			if(_nplot != null)
			{
				_nplot.Controls.Remove(_control);
				if(_control is EditControl2)
				{
					((EditControl2)_control).KeyUp -= new KeyEventHandler(control2_KeyUp);
				}
				else
				{
					if(_control != null) 
						_control.KeyUp -= new KeyEventHandler(control2_KeyUp);
				}
				_control = null;
				_selectionInitiated = false;
			}
		}
		
		private void control2_KeyUp(object sender, KeyEventArgs e)
		{
			// Keys are acted on only when the sender is a TextBox; other senders are ignored.
			if(sender is TextBox)
			{
				if(e.KeyCode == Keys.Enter)
				{
					double min;
					double max;

					try
					{
						// Conversion uses the current culture; text that does not parse throws and
						// lands in the catch below.
						min = Convert.ToDouble(((EditControl2)_control).Text1);
						max = Convert.ToDouble(((EditControl2)_control).Text2);
						// Reversed input is swapped, so entering 10 and 2 stores min 2 and max 10;
						// equal values, such as 5 and 5, set both limits to 5.
						if (min < max)
						{
							_ecoAxis.ScaleMinValue = min;
							_ecoAxis.ScaleMaxValue = max;
						}
						else
						{
							_ecoAxis.ScaleMinValue = max;
							_ecoAxis.ScaleMaxValue = min;
						}
					}
					catch (System.Exception)
					{
                        ((EditControl2)_control).Text1 = _ecoAxis.ScaleMinValue.ToString();
						((EditControl2)_control).Text2 = _ecoAxis.ScaleMaxValue.ToString();

						return;
					}
					
                    ((NPlot2DPlot)_nplot).OriginalDimensions();
                    
					foreach (Interaction interaction in ((NPlot2DPlot)_nplot).UserInteractions)
					{
						((ExtendedInteraction)interaction).Reset();
					}
					// Only a successful entry closes the editor, after dimensions and interactions
					// are reset.
					Control2Reset();
				}

				// Escape closes the editor without applying anything.
				if(e.KeyCode == Keys.Escape)
					Control2Reset();
			}
		}

		private void menuCouplingIndependent_Click(object sender, System.EventArgs e)
		{
			// Each coupling handler sets the mode on the plot, then restores original dimensions
			// so the new coupling takes effect.
			_nplot.AxesCoupled = AxesCoupling.Independent;
            ((NPlot2DPlot)_nplot).OriginalDimensions();
		}

		private void menuCouplingIsoMetric_Click(object sender, System.EventArgs e)
		{
			_nplot.AxesCoupled = AxesCoupling.IsoMetric;
            ((NPlot2DPlot)_nplot).OriginalDimensions();
		}

		private void menuCouplingIsoTropic_Click(object sender, System.EventArgs e)
		{
			_nplot.AxesCoupled = AxesCoupling.IsoTropic;
            ((NPlot2DPlot)_nplot).OriginalDimensions();
		}

		private void menuEditTicktextAngle_Click(object sender, System.EventArgs e)
		{
			if (_selectionInitiated)
				return;

			EditControl editCtrl = new EditControl();
			PlotSurface ps = _nplot.InnerPlotSurface;

			editCtrl.Location = new Point(ps.PlotAreaBoundingBoxCache.Left + _controlPadding, ps.PlotAreaBoundingBoxCache.Top + _controlPadding);
			editCtrl.KeyUp += new KeyEventHandler(control_AngleKeyUp);
			editCtrl.LabelText = Properties.Resource.StringChangeTickTextAngle + ":";
			// The field starts empty when the axis has no label; otherwise it shows the current
			// tick text angle.
			if (string.IsNullOrEmpty(this.InnerAxis.Label))
				editCtrl.Text = "";
            else
				editCtrl.Text = _ecoAxis.TickTextAngle.ToString();

			_nplot.Controls.Add(editCtrl);
			_control = editCtrl;
			_selectionInitiated = true;
			_control.Focus();
		}

		private void control_AngleKeyUp(object sender, KeyEventArgs e)
		{
			if(sender is TextBox)
			{
				if(e.KeyCode == Keys.Enter)
				{
					float angle;
	
					try
					{
						angle = Convert.ToSingle(_control.Text);
						// Accepted angles are 0 to 90; an out-of-range value is replaced by the
						// nearest bound and the editor stays open, so entering 120 shows 90 and a
						// second Enter applies 90.
						if (angle < 0)
						{
							_control.Text = "0";
							return;
						}
						if (angle > 90)
						{
							_control.Text = "90";
							return;
						}
					}
					catch (System.Exception)
					{
						_control.Text = _ecoAxis.TickTextAngle.ToString();
						return;
					}

					// A valid angle is stored, the plot is redrawn and the editor removed.
					_ecoAxis.TickTextAngle = angle;
					_nplot.Refresh(false);
					AngleReset();
				}

				if(e.KeyCode == Keys.Escape)
					AngleReset();
			}
		}

		/// <summary>
		/// Same teardown as Control2Reset, but for the angle editor and its handler; does nothing
		/// when _nplot is null.
		/// </summary>
		public void AngleReset()
		{
			if(_nplot != null)
			{
				_nplot.Controls.Remove(_control);
				if(_control is EditControl)
				{
					((EditControl)_control).KeyUp -= new KeyEventHandler(control_AngleKeyUp);
				}
				else
				{
					_control.KeyUp -= new KeyEventHandler(control_AngleKeyUp);
				}
				_control = null;
				_selectionInitiated = false;
			}
		}
		

		#region Menu item classes *************************************************

		/// <summary>
		/// Ticks the current axis type and the Reversed flag each time the type sub-menu opens,
		/// using the positions fixed by AddTypeSubMenu.
		/// </summary>
		public class PlotAxisTypeMenuItem : ToolStripMenuItem
		{
			private readonly NPlotContextMenuStripAxis _parent;
	        
			public PlotAxisTypeMenuItem(NPlotContextMenuStripAxis parent, string text, System.EventHandler callback) : base(text, null, callback)
			{
				_parent = parent;
			}

			protected override void OnDropDownOpened(System.EventArgs e)
			{
				// All checks are cleared first; the separator is skipped because it is not a
				// ToolStripMenuItem.
				foreach (var item in DropDownItems)
                {
					if(item is ToolStripMenuItem)
						((ToolStripMenuItem)item).Checked = false;
				}

				// Linear and any type without its own case fall to the default and tick position
				// 0.
				switch(_parent.Axis.AxisType)
				{
					case AxisType.LogarithmicAbsolute:
						((ToolStripMenuItem)DropDownItems[1]).Checked = true;
						break;

					case AxisType.SquareRootAbsolute:
						((ToolStripMenuItem)DropDownItems[2]).Checked = true;
						break;

					case AxisType.Pi:
                        ((ToolStripMenuItem)DropDownItems[3]).Checked = true;
						break;

                    case AxisType.Time:
                        ((ToolStripMenuItem)DropDownItems[4]).Checked = true;
                        break;

                    default:
                        ((ToolStripMenuItem)DropDownItems[0]).Checked = true;
						break;
				}

				((ToolStripMenuItem)DropDownItems[6]).Checked = _parent.Axis.Reversed;
			}
		}

		public class ScalingModeMenuItem : ToolStripMenuItem
		{
			private readonly NPlotContextMenuStripAxis _parent;
	        
			public ScalingModeMenuItem(NPlotContextMenuStripAxis parent, string text, System.EventHandler callback) : base(text, null, callback)
			{
				_parent = parent;
			}

			protected override void OnDropDownOpened(System.EventArgs e)
			{
				// Exactly one of the three entries ends up ticked for the three known modes; any
				// other mode leaves all three unticked.
				ScaleMode scalingMode = _parent.Axis.ScaleMode;
				((ToolStripMenuItem)DropDownItems[0]).Checked = scalingMode == ScaleMode.Auto;
				((ToolStripMenuItem)DropDownItems[1]).Checked = scalingMode == ScaleMode.Fixed;
				((ToolStripMenuItem)DropDownItems[2]).Checked = scalingMode == ScaleMode.MinimumSize;
			}
		}

		public class AxesCouplingMenuItem : ToolStripMenuItem
		{
			private readonly NPlotContextMenuStripAxis _parent;
	        
			public AxesCouplingMenuItem(NPlotContextMenuStripAxis parent, string text, System.EventHandler callback) : base(text, null, callback)
			{
				_parent = parent;
			}

			protected override void OnDropDownOpened(System.EventArgs e)
			{
				// Looks only at the plot's axes 0 and 1.
				IPeldaDor nplot = _parent.IPeldaDor;

				// && binds tighter than ||, so coupling is locked when either axis is neither
				// Linear, Pi nor Time; for example a logarithmic X with a linear Y disables all
				// three entries and shows Independent ticked.
				if (nplot.Axes[0].AxisType != AxisType.Linear &&
                    nplot.Axes[0].AxisType != AxisType.Pi &&
                    nplot.Axes[0].AxisType != AxisType.Time ||
					nplot.Axes[1].AxisType != AxisType.Linear &&
                    nplot.Axes[1].AxisType != AxisType.Pi &&
                    nplot.Axes[1].AxisType != AxisType.Time)
				{
					((ToolStripMenuItem)DropDownItems[0]).Enabled = false;
					((ToolStripMenuItem)DropDownItems[1]).Enabled = false;
					((ToolStripMenuItem)DropDownItems[2]).Enabled = false;
					((ToolStripMenuItem)DropDownItems[0]).Checked = true;
					((ToolStripMenuItem)DropDownItems[1]).Checked = false;
					((ToolStripMenuItem)DropDownItems[2]).Checked = false;
				}
				else
				{
					((ToolStripMenuItem)DropDownItems[0]).Enabled = true;
					((ToolStripMenuItem)DropDownItems[1]).Enabled = true;
					((ToolStripMenuItem)DropDownItems[2]).Enabled = true;
					switch(nplot.AxesCoupled)
					{
						case AxesCoupling.IsoMetric:
							((ToolStripMenuItem)DropDownItems[0]).Checked = false;
							((ToolStripMenuItem)DropDownItems[1]).Checked = true;
							((ToolStripMenuItem)DropDownItems[2]).Checked = false;
							break;

						case AxesCoupling.IsoTropic:
							((ToolStripMenuItem)DropDownItems[0]).Checked = false;
							((ToolStripMenuItem)DropDownItems[1]).Checked = false;
							((ToolStripMenuItem)DropDownItems[2]).Checked = true;
							break;

						case AxesCoupling.Independent:
							((ToolStripMenuItem)DropDownItems[0]).Checked = true;
							((ToolStripMenuItem)DropDownItems[1]).Checked = false;
							((ToolStripMenuItem)DropDownItems[2]).Checked = false;
							break;

						// An unlisted coupling value leaves the ticks as they were.
						default:
							break;
					}
				}
			}
		}
		#endregion
	}
}
