/*
 * Lets the user change the plot title and subtitle, an enabled axis label, or a user-added text
 * item by double-clicking it. DoDoubleClick hit-tests the click, stores the target in _item (and
 * _axisIndex for axes), and opens a one-line EditControl or a two-line EditControl2Lines inside
 * the plot area. In that editor, Return writes the text back through the matching key handler and
 * refreshes the plot, while Escape only closes it. ControlReset removes the editor, clears the
 * stored target and drops _selectionInitiated, which blocks a second editor while one is open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Resource = LanvaVan.Properties.Resource;
using LanvaVan.NPlot;
using System.Drawing;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	/// <summary>
	/// Allows editing of titles, axis labels and text items by double-clicking them.
	/// </summary>
	public class DoubleClickEdits : ExtendedInteraction
	{
		private IPeldaDor _nplot;
		/// <summary>
		/// The object being edited; its type picks the branch that writes the text back.
		/// </summary>
		private object _item;
		/// <summary>
		/// Pixel offset of the editor from the top-left corner of the plot area.
		/// </summary>
		private readonly int _controlPadding = 30;
		private Control _control;
		/// <summary>
		/// Index into _nplot.Axes of the axis being edited, or -1 when the target is not an axis.
		/// </summary>
		private int _axisIndex = -1;
		private Dataset _dataset;

		/// <summary>
		/// Shows an edit control for the double-clicked item.
		/// </summary>
		/// <param name="e">EventArgument that describes the mouse event.</param>
		/// <param name="ctr">Plot with which interaction is associated.</param>
		public override void DoDoubleClick(MouseEventArgs e, Control ctr)
		{
			_nplot = ctr as IPeldaDor;
			if (!_nplot.RightMouseMenuEnable)
				return;
			// Hits are handled in list order, so whatever the list holds before a legend or plot
			// surface can still be overridden by that abort.
			List<object> innerObjects = _nplot.InnerPlotSurface.HitTest(new System.Drawing.Point(e.X, e.Y));
			int lineCount = 1;
			string text = string.Empty;
			string subTitle = string.Empty;
			foreach (object item in innerObjects)
			{
				// A legend or plot-surface hit ends the double-click with no editor, even if an
				// axis or title was found earlier in the list.
				if(item is LegendBase)
				{
					// Keine Aktion nach letzter Manipulation.
					return;
				}
				if (item is PlotSurface)
				{
					// Aktuell wird das Double-Click main MouseController ausgelöst.
					return;
				}
				if (item is Axis)
				{
					Axis axis = (Axis)item;
					text = axis.Label;
					_item = item;
					_axisIndex = -1;
					// Maps the hit axis onto an index into _nplot.Axes. InnerAxes[2] is the Z axis
					// on a 3D plot (index 2); on a 2D plot it maps to index 2 when there are more
					// than two Axes, otherwise to 1.
					if (axis == ((NPlotSurface)_nplot).InnerAxes[0])
					{
						_axisIndex = 0;
					}
					else if (axis == ((NPlotSurface)_nplot).InnerAxes[1])
					{
						_axisIndex = 1;
					}
					else if (axis == ((NPlotSurface)_nplot).InnerAxes[2])
					{
						// 3D-Plot: Z-Axis
						if (_nplot is NPlot3DPlot)
						{
							_axisIndex = 2;
						}
						// 2D-Plot: 2nd X-Axis
						else
						{
							_axisIndex = 1;
							if (_nplot.Axes.Length > 2)
							{
								_axisIndex = 2;
							}
						}
					}
					// An enabled axis keeps scanning, so a later title or text item can still
					// replace _item. An axis that is disabled or not found aborts.
					if (_axisIndex != -1 && _nplot.Axes[_axisIndex].Enabled)
					{
						continue;
					}
					return;
				}
				if (item is TitleBase)
				{
					_item = item;
					text = _nplot.Title;
					subTitle = _nplot.SubTitle;
					// A title hit edits the plot's Title and SubTitle together in the two-line
					// editor.
					lineCount = 2;
				}
				else if (item is TextItem || item is ArrowTextItem)
				{
					// Arrows that show a label border are never editable.
					if(item is ArrowTextItem && ((ArrowTextItem)item).ShowLabelBorder)
					{
						// Arrows with LabelBorder (histogram labels)
						return;
					}
					_item = item;
					text = ((Drawable)item).Text;
					// A text item is the final target, so scanning stops.
					break;
				}
			}
			if (_item != null)
			{
				// Only drawables registered under the name "UserItem" may be edited. The plot's
				// own collections are searched first, then each dataset's collections, and the
				// first match decides. A drawable found in none of them still gets an editor.
				if (_item is Drawable)
				{
					IPlotDrawable drawable;
					if ((drawable = _nplot.DrawableItems.Find((Drawable)_item)) != null)
					{
						if(drawable.Name != "UserItem") { return; }
					}
					else if ((drawable = _nplot.DrawableItemsAdditional.Find((Drawable)_item)) != null)
					{
						if(drawable.Name != "UserItem") { return; }
					}
					else {
						foreach (Dataset dataset in _nplot.Datasets)
						{
							if((drawable = dataset.DrawableItems.Find((Drawable)_item)) != null){
								if(drawable.Name == "UserItem") { break; }
								return;
							}
							else if((drawable = dataset.DrawableItemsAdditional.Find((Drawable)_item)) != null){
								if(drawable.Name == "UserItem") { break; }
								return;
							}
						}		
					}
				}
				if(lineCount == 2)
				{
					ShowControl2Lines(text, subTitle);
				}
				else
				{
					ShowControl(text);
				}
			}
		}
        /// <summary>
        /// Shows the control for text editing for one line.
        /// </summary>
        /// <param name="text">Text to be displayed and edited.</param>
		protected void ShowControl(string text)
		{
			// While an editor is open, a second one is not created.
			if(_selectionInitiated)
			{
				return;
			}
			LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions.EditControl control = new LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions.EditControl();
			LanvaVan.NPlot.PlotSurface ps = _nplot.InnerPlotSurface;
			// For example, a plot area whose left edge is 60 and top edge is 40 places the editor
			// at (90, 70).
			control.Location = new Point(ps.PlotAreaBoundingBoxCache.Left + _controlPadding, ps.PlotAreaBoundingBoxCache.Top + _controlPadding);
			control.KeyUp += new KeyEventHandler(control_EditTextKeyUp);
			control.LabelText = Resource.StringEditText + ":";
			control.Text = text;
			_nplot.Controls.Add( control );
			_control = control;
			_selectionInitiated = true;
			_control.Focus();
		}

		private void control_EditTextKeyUp(object sender, KeyEventArgs e)
		{
			if (_control == null) return;
			// Only key events whose sender is a TextBox are handled; others are ignored.
			if (sender is TextBox)
			{
				if (e.KeyCode == Keys.Return)
				{
					if (_item is String)
					{
						_nplot.Title = _control.Text;
					}
					else if (_item is Axis)
					{
						if (_axisIndex != -1)
						{
							_nplot.Axes[_axisIndex].Label = _control.Text;
						}
					}
					else if (_item is ArrowTextItem || _item is TextItem)
					{
						IPlotDrawable drawable;
						// Remove returns the registered wrapper. The text is changed while the
						// item is out of its collection, and the item is then added back to the
						// same collection, searched in the same order DoDoubleClick used.
						if ((drawable = _nplot.DrawableItems.Remove((Drawable)_item)) != null)
						{
							((Drawable)_item).Text = _control.Text;
							_nplot.DrawableItems.Add(drawable, true);
						}
						else if ((drawable = _nplot.DrawableItemsAdditional.Remove((Drawable)_item)) != null)
						{
							((Drawable)_item).Text = _control.Text;
							_nplot.DrawableItemsAdditional.Add(drawable, true);
						}
						else
						{
							foreach (Dataset dataset in _nplot.Datasets)
							{
								if ((drawable = dataset.DrawableItems.Remove((Drawable)_item)) != null)
								{
									((Drawable)_item).Text = _control.Text;
									dataset.DrawableItems.Add(drawable, true);
								}
								else if ((drawable = dataset.DrawableItemsAdditional.Remove((Drawable)_item)) != null)
								{
									((Drawable)_item).Text = _control.Text;
									dataset.DrawableItemsAdditional.Add(drawable, true);
								}
							}
						}
					}
					// Set the legend text of the dataset.
					else if (_item is PlotSurface && _dataset != null)
					{
						_dataset.LegendText = _control.Text;
					}
					// The plot is redrawn with the new text before the editor is closed.
					_nplot.Refresh(false);
					ControlReset();
				}
				// else if input key is escape, remove the control and draw the unchanged plot again
				if (e.KeyCode == Keys.Escape)
				{
					ControlReset();
				}
			}
		}

		protected void ShowControl2Lines(string title, string subTitle)
		{
			if(_selectionInitiated)
			{
				return;
			}
			LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions.EditControl2Lines control = new LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions.EditControl2Lines();
			LanvaVan.NPlot.PlotSurface ps = _nplot.InnerPlotSurface;
			control.Location = new Point(ps.PlotAreaBoundingBoxCache.Left + _controlPadding, ps.PlotAreaBoundingBoxCache.Top + _controlPadding);
			control.KeyUp += new KeyEventHandler(control_EditText2KeyUp);
			control.LabelText = Resource.StringEditTitle + ":";
			control.Text1 = title;
			control.Text2 = subTitle;
			_nplot.Controls.Add( control );
			_control = control;
			_selectionInitiated = true;
			_control.Focus();
		}

		private void control_EditText2KeyUp(object sender, KeyEventArgs e)
		{
			if (_control == null) return;
			if (sender is TextBox)
			{
				if (e.KeyCode == Keys.Return)
				{
					// Only a title target is written back, and both lines are replaced together.
					if (_item is TitleBase)
					{
						_nplot.Title = ((EditControl2Lines)_control).Text1;
						_nplot.SubTitle = ((EditControl2Lines)_control).Text2;
					}
					_nplot.Refresh(false);
					ControlReset();
				}
				// else if input key is escape, remove the control and draw the unchanged plot again
				if (e.KeyCode == Keys.Escape)
				{
					ControlReset();
				}
			}
		}

		/// <summary>
		/// Returns the interaction to idle so a later double-click can open a new editor. It does
		/// nothing if no plot was ever attached.
		/// </summary>
		public virtual void ControlReset()
		{
			if (_nplot != null)
			{
				_item = null;
				_axisIndex = -1;
				_dataset = null;
				_nplot.Controls.Remove(_control);
				_control.KeyUp -= new KeyEventHandler(control_EditTextKeyUp);
                _control = null;
				_selectionInitiated = false;
				// Focus goes back to the plot after the editor is removed from it.
				_nplot.Focus();
			}
		}
       }
}
