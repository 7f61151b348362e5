/*
 * Connects a peak-search command to its editor controls and to the plot's value provider.
 * Initialize copies the command's settings into the controls while events are suspended, rebuilds
 * the results grid and, in manual mode, asks the plot for the kind of line input the base type
 * needs. value_Changed writes the controls back into the command, and ValueChanged takes points
 * picked on the plot. Moving a base point runs across several handlers: a context-menu click
 * records the peak, subscribes to NewPositionOnPlot and starts EditValue. Each new position then
 * rewrites that peak's selection until a NaN position or ResetMove clears the shared edit fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.Graphics.ContextMenus;
using LanvaVan.Maths.Commands.PeakSearch;
using LanvaVan.Utils;
using LanvaVan.Maths;
using LanvaVan.NPlot;
using LanvaVan.Graphics;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Overall
{
	public partial class PeakSearchEditorControl : AnalysisEditorUserControl
	{
		/// <summary>
		/// Lets only the first Initialize call raise a value-changed event; later refreshes stay
		/// silent.
		/// </summary>
		private bool _once = true;
		/// <summary>
		/// The peak being moved. It is re-read from PeakCollection after each position, because the
		/// collection is rebuilt on every change.
		/// </summary>
		private Peak _peakToChange = null;
		/// <summary>
		/// Zero-based index of the peak being moved, shared by PeakCollection and SelectionData;
		/// ResetMove sets it back to -1.
		/// </summary>
		private int _peakIndex = -1;
		private bool _leftBasePoint;
		/// <summary>
		/// Clone of the peak's selection, taken when a move starts.
		/// </summary>
		SelectionInformation _originalSelectionData;
		/// <summary>
		/// True while a base-point move is active. Initialize then skips new line requests so the
		/// running edit is not replaced.
		/// </summary>
		private bool _editPoint = false;
		private bool _snapToDataPoints = true;

		#region Contructor
		public PeakSearchEditorControl(IExecCommand command)
			:
			base(command)
		{
			InitializeComponent();
			InitializeComponentCustom();
		}
		#endregion

		#region private property

		/// <summary>
		/// Cast with `as`: if Command is another type, this is null and every member access below
		/// throws.
		/// </summary>
		private PeakSearchCommand PeakSearchCommand
		{
			get
			{
				return Command as PeakSearchCommand;
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// An XYPosition[] replaces SelectedPoints in array order and is passed on. Any other
		/// value, null included, only refreshes the controls from the command.
		/// </summary>
		public override void ValueChanged(ValueChangeEventArgs args)
		{
			if (args.Value != null && args.Value is XYPosition[])
			{
				this.PeakSearchCommand.SelectedPoints.Clear();
				foreach (XYPosition pos in args.Value as XYPosition[])
				{
					this.PeakSearchCommand.SelectedPoints.Add(pos);
				}
				OnValueChangedEvent(new ValueChangeEventArgs(this.PeakSearchCommand.SelectedPoints), true);
				return;
			}
			// reset all
			Initialize();
		}

		#endregion

		#region private methods
		/// <summary>
		/// Eigene Initialisierungen
		/// </summary>
		private void InitializeComponentCustom()
		{
			// Item order matters: index 3 is LinearCurveCursor, the fallback in value_Changed.
			comboBoxBaselineMode.SuspendLayout();
			comboBoxBaselineMode.Items.Clear();
			// POSSIBLE BASELINE - Exponential decay calculated from the integrated and baseline subtracted peak
			comboBoxBaselineMode.Items.Add(Peak.BaseType.Exponential);
			// POSSIBLE BASELINE - zero base
			comboBoxBaselineMode.Items.Add(Peak.BaseType.ZeroBase);
			// POSSIBLE BASELINE - Polynomial
			comboBoxBaselineMode.Items.Add(Peak.BaseType.Polynomial);
			comboBoxBaselineMode.Items.Add(Peak.BaseType.LinearCurveCursor);
			comboBoxBaselineMode.Items.Add(Peak.BaseType.LinearFreeCursor);
			comboBoxBaselineMode.Items.Add(Peak.BaseType.LinearFront);
			comboBoxBaselineMode.Items.Add(Peak.BaseType.LinearRear);
			comboBoxBaselineMode.Items.Add(Peak.BaseType.LinearFrontTangent);
			comboBoxBaselineMode.Items.Add(Peak.BaseType.LinearRearTangent);
			comboBoxBaselineMode.ResumeLayout();

			// Every control funnels into value_Changed. Text boxes react on Leave rather than on
			// each keystroke, so half-typed numbers are not parsed.
			this.radioManual.CheckedChanged += new EventHandler(value_Changed);
			this.radioAutomatic.CheckedChanged += new EventHandler(value_Changed);
			this.comboBoxBaselineMode.SelectedIndexChanged += new EventHandler(value_Changed);
			this.radioReverse.CheckedChanged += new EventHandler(value_Changed);
			this.radioForward.CheckedChanged += new EventHandler(value_Changed);
			this.textBoxSigDigits.Leave += new EventHandler(value_Changed);
			this.textBoxMinPeakHeigt.Leave += new EventHandler(value_Changed);
			this.textBoxMinPeakWidth.Leave += new EventHandler(value_Changed);
			this.numericSearchWindow.ValueChanged += new EventHandler(value_Changed);
			this.dataResults.UserDeletingRow += new DataGridViewRowCancelEventHandler(dataResults_UserDeletingRow);
			this.dataResults.UserDeletedRow += new DataGridViewRowEventHandler(dataResults_UserDeletedRow);
			this.dataResults.ReadOnly = true;
			this.PeakSearchCommand.EditPosition = XYPosition.NaN;
		}

		/// <summary>
		/// Grid row index is used as the SelectionData index. In automatic mode e.Cancel is not
		/// set, so the row still goes but SelectionData is left as it was.
		/// </summary>
		private void dataResults_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			if (this.radioAutomatic.Checked)
			{
				// automatic --> do not allow to change any thing
				return;
			}
			// remove the peak and the selected point in the other 
			// properties
			int index = e.Row.Index;
			if (index < this.PeakSearchCommand.SelectionData.Count && index >= 0)
			{
				this.PeakSearchCommand.SelectionData.RemoveAt(index);
			}
		}

		/// <summary>
		/// Raised after the row is gone, so the listener works on the shortened SelectionData.
		/// </summary>
		void dataResults_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
		{
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);
		}

		public override void Initialize()
		{
			// Suspended so that setting Checked, SelectedIndex and Value below does not re-enter
			// value_Changed and write half-set values back.
			SuspendEvents = true;
			this.radioAutomatic.Checked = this.PeakSearchCommand.SearchMode == PeakSearchCommand.Mode.Automatic;
			this.radioManual.Checked = this.PeakSearchCommand.SearchMode == PeakSearchCommand.Mode.Manual;

			if (this.radioAutomatic.Checked)
			{
				//automatic: only zero base
				this.comboBoxBaselineMode.Enabled = false;
				this.comboBoxBaselineMode.SelectedIndex = -1;
			}
			else
			{
				// manual only possible modes
				this.comboBoxBaselineMode.Enabled = true;
				// IndexOf returns -1 for a base type not in the list, such as Unknown or
				// LinearTangent, which leaves the combo empty.
				this.comboBoxBaselineMode.SelectedIndex = this.comboBoxBaselineMode.Items.IndexOf(this.PeakSearchCommand.BaseType);
			}


			this.textBoxMinPeakHeigt.Text = this.PeakSearchCommand.MinimumHeight.ToString();
			this.textBoxMinPeakWidth.Text = this.PeakSearchCommand.MinimumWidth.ToString();
			this.textBoxSigDigits.Text = PeakSearchCommand.NrOfSignificants.ToString();
			this.radioForward.Checked = this.PeakSearchCommand.PeakType == PeakSearchCommand.AutoPeakType.Forward;
			this.radioReverse.Checked = this.PeakSearchCommand.PeakType == PeakSearchCommand.AutoPeakType.Reverse;

			if (this.radioAutomatic.Checked)
			{
				this.numericSearchWindow.Enabled = true;
				// The designer sets Minimum to 2; NumericUpDown.Value throws
				// ArgumentOutOfRangeException if WindowNrOfPoints is below that.
				this.numericSearchWindow.Value = this.PeakSearchCommand.WindowNrOfPoints;
				this.numericSearchWindow.Text = this.numericSearchWindow.Value.ToString();
			}
			else
			{
				this.numericSearchWindow.Enabled = false;
				this.numericSearchWindow.Text = string.Empty;
			}
			this.dataResults.DataSource = PeakCollection.PeakCollectionToDataTable(PeakSearchCommand.PeakCollection, this.PeakSearchCommand.NrOfSignificants);

			// plot context menu
			if (ValueProvider != null)
			{
				if (PeakSearchCommand.SearchMode == PeakSearchCommand.Mode.Automatic)
				{
					if (!_editPoint) ValueProvider.ResetRequests();
					ValueProvider.SetContextMenu(GetContextMenu(false));
				}
				else if (PeakSearchCommand.SearchMode == PeakSearchCommand.Mode.Manual)
				{
					// Picks the plot input: Polynomial asks for a multi-line; Exponential and the
					// curve, front and rear linear types ask for a data line; the rest, such as
					// ZeroBase and the free-cursor and tangent types, ask for a free line.
					switch (PeakSearchCommand.BaseType)
					{
						case Peak.BaseType.Polynomial:
							if (!_editPoint) ValueProvider.RequestMultiLine();
							break;
						case Peak.BaseType.Exponential:
						case Peak.BaseType.LinearCurveCursor:
						case Peak.BaseType.LinearFront:
						case Peak.BaseType.LinearRear:
							if (!_editPoint) ValueProvider.RequestDataLine();
							break;
						default:
							if (!_editPoint) ValueProvider.RequestFreeLine();
							break;
					}
					ValueProvider.SetContextMenu(GetContextMenu(true));
				}
			}

			SuspendEvents = false;
			if (_once)
			{
				_once = false;
				OnValueChangedEvent(new ValueChangeEventArgs(null), true);
			}
		}

		/// <summary>
		/// Writes every control back into the command, whichever control raised the event.
		/// </summary>
		private void value_Changed(object sender, EventArgs e)
		{
			if (SuspendEvents) return;
			if (this.radioAutomatic.Checked)
			{
				//automatic: only zero base
				this.comboBoxBaselineMode.Enabled = false;						
			}
			else
			{
				// manual enable user selection
				if (this.comboBoxBaselineMode.SelectedIndex == -1)
				{
					// If the combo is empty, the command's current base type is tried first. If
					// that is not in the list either, index 3 (LinearCurveCursor) is used.
					this.comboBoxBaselineMode.SelectedIndex = this.comboBoxBaselineMode.Items.IndexOf(this.PeakSearchCommand.BaseType);
				}
				if (this.comboBoxBaselineMode.SelectedIndex == -1)
				{
					this.comboBoxBaselineMode.SelectedIndex = 3;
				}
				this.comboBoxBaselineMode.Enabled = true;
				PeakSearchCommand.BaseType = (Peak.BaseType)this.comboBoxBaselineMode.Items[this.comboBoxBaselineMode.SelectedIndex];
			}
			this.PeakSearchCommand.SearchMode = this.radioAutomatic.Checked ? PeakSearchCommand.Mode.Automatic : PeakSearchCommand.Mode.Manual;
			this.PeakSearchCommand.PeakType = this.radioForward.Checked ? PeakSearchCommand.AutoPeakType.Forward : PeakSearchCommand.AutoPeakType.Reverse;
			// Conversion stops at the first bad field. For example, with width text "abc",
			// MinimumHeight is already updated, but width, digits and window keep their old
			// values. The event below is still raised.
			try
			{
				this.PeakSearchCommand.MinimumHeight = Convert.ToDouble(this.textBoxMinPeakHeigt.Text);
				this.PeakSearchCommand.MinimumWidth = Convert.ToDouble(this.textBoxMinPeakWidth.Text);
				this.PeakSearchCommand.NrOfSignificants = Convert.ToInt32(this.textBoxSigDigits.Text);
				this.PeakSearchCommand.WindowNrOfPoints = Convert.ToInt32(this.numericSearchWindow.Value);
			}
			catch(Exception ex)
			{
				ErrorBox.Show("Illegal value.", ex);				
			}
			OnValueChangedEvent(new ValueChangeEventArgs(this.PeakSearchCommand.SearchMode), true);

			// in case of edit a point, reset all moves
			if (_editPoint) ResetMove();
		}

		/// <summary>
		/// Clears peaks, selections, picked points and the edit marker together, so no list refers
		/// to entries in another.
		/// </summary>
		private void btnReset_Click(object sender, EventArgs e)
		{
			this.PeakSearchCommand.PeakCollection.Clear();
			this.PeakSearchCommand.SelectionData.Clear();
			this.PeakSearchCommand.SelectedPoints.Clear();
			this.PeakSearchCommand.EditPosition = XYPosition.NaN;
			// reset x-axis to full
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);
		}

		#region Context Menus
		/// <summary>
		/// The first item is a disabled title. Only manual mode adds move and remove entries,
		/// because only there does SelectionData define the peaks.
		/// </summary>
		private ContextMenuStrip GetContextMenu(bool manual)
		{
			var cmenu = new NPlotContextMenuStripObject();
			ImageList imageList = LanvaVan.Utils.Sequencer.Editing.AnalysisEditorUserControl.AddIconImageList();


			var item = new ToolStripMenuItem(LanvaVan.Properties.Resource.Peak);
			item.Enabled = false;
			cmenu.Items.Add(item);

			// only manual setting
			if (manual)
			{
				cmenu.Items.Add(new ToolStripSeparator());
				cmenu.Items.Add(new ToolStripMenuItem(Properties.Resource.MoveLeftBasepoint, null, new EventHandler(PeldaDor_OnMenuItemMoveLeftClick)));
				cmenu.Items.Add(new ToolStripMenuItem(Properties.Resource.MoveRightBasepoint, null, new EventHandler(PeldaDor_OnMenuItemMoveRightClick)));
				cmenu.Items.Add(new ToolStripMenuItem(Properties.Resource.Remove, imageList.Images[0], new EventHandler(PeldaDor_PointRemoveClick)));
			}

			return cmenu;
		}

		/// <summary>
		/// The arrow label is a 1-based peak number: "3" removes SelectionData[2]. A label that
		/// does not parse makes the click do nothing.
		/// </summary>
		private void PeldaDor_PointRemoveClick(object sender, EventArgs e)
		{
			if (_editPoint) ResetMove();
			NPlotContextMenuStripObject contextStrip = (NPlotContextMenuStripObject)((ToolStripMenuItem)sender).Owner;
			ArrowTextItem arrow = (ArrowTextItem)contextStrip.Drawable;
			int index;
			try
			{
				index = Convert.ToInt32(arrow.Text) - 1;
			}
			catch
			{
				return;
			}
			if (index < PeakSearchCommand.SelectionData.Count && index >= 0)
			{
				PeakSearchCommand.SelectionData.RemoveAt(index);
			}
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);
		}

		void PeldaDor_OnMenuItemMoveLeftClick(object sender, EventArgs e)
		{
			MoveLeftOrRightClick(sender, e, true);
		}

		void PeldaDor_OnMenuItemMoveRightClick(object sender, EventArgs e)
		{
			MoveLeftOrRightClick(sender, e, false);
		}

		/// <summary>
		/// Any running move is cancelled first, so only one NewPositionOnPlot subscription is live
		/// at a time.
		/// </summary>
		private void MoveLeftOrRightClick(object sender, EventArgs e, bool left)
		{
			if (_editPoint) ResetMove();
			_editPoint = true;
			NPlotContextMenuStripObject contextStrip = (NPlotContextMenuStripObject)((ToolStripMenuItem)sender).Owner;
			ArrowTextItem arrow = (ArrowTextItem)contextStrip.Drawable;
			
			try
			{
				_peakIndex = Convert.ToInt32(arrow.Text) - 1;
			}
			catch
			{
				return;
			}
			
			this._peakToChange = PeakSearchCommand.PeakCollection[_peakIndex];
			// Peak and selection are taken from the same index before anything is changed.
			this._originalSelectionData = PeakSearchCommand.SelectionData[_peakIndex].Clone();
			_leftBasePoint = left;

			// Unknown returns before EditPosition is set, so no edit starts. The free-cursor, zero
			// and tangent types move freely; the others snap to data points.
			switch (_peakToChange.BaseLineType)
			{
				case Peak.BaseType.Unknown:
					return;

				case Peak.BaseType.ZeroBase:
				case Peak.BaseType.LinearFreeCursor:
				case Peak.BaseType.LinearFrontTangent:
				case Peak.BaseType.LinearRearTangent:
					_snapToDataPoints = false;
					break;

				case Peak.BaseType.LinearTangent:
					_snapToDataPoints = true;
					((BaseLineLinearTangent)_peakToChange.BaseLine).IsTangentBaseLine = false;
					break;

				case Peak.BaseType.Exponential:
				case Peak.BaseType.Polynomial:
				case Peak.BaseType.LinearCurveCursor:
				case Peak.BaseType.LinearFront:
				case Peak.BaseType.LinearRear:
					_snapToDataPoints = true;
					break;
			}

			XYPosition mouseEvalPoint;
			double leftBoundary = double.NaN;
			double rightBoundary = double.NaN;
			// Only the opposite base point's X is passed as a limit, the other limit stays NaN.
			// Moving the left point, for example, passes the right point's X as rightBoundary.
			if (left)
			{
				mouseEvalPoint = new XYPosition(_peakToChange.BaseLine.Left);
				rightBoundary = _peakToChange.BaseLine.Right.X;
			}
			else
			{
				mouseEvalPoint = new XYPosition(_peakToChange.BaseLine.Right);
				leftBoundary = _peakToChange.BaseLine.Left.X;
			}

			PeakSearchCommand.EditPosition = mouseEvalPoint;
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);

			// start editing
			ValueProvider.NewPositionOnPlot += new ValueChangeEventHandler<XYPosition>(ValueProvider_NewPositionOnPlot);
			// inform baselines if the baseline is in reversed scan mode
			Direction direction = _peakToChange.ReversedScan ? Direction.Reverse : Direction.Forward;
			// The handler is subscribed above before the edit starts, so the positions this edit
			// reports reach it.
			ValueProvider.EditValue(mouseEvalPoint, _snapToDataPoints, 0, leftBoundary, rightBoundary, direction);
		}

		/// <summary>
		/// A NaN position ends the move. _editPoint is cleared first so that ResetMove does not
		/// call CancelEditValue on an edit that has already ended.
		/// </summary>
		private void ValueProvider_NewPositionOnPlot(object sender, ValueChangeEventArgs<XYPosition> e)
		{
			XYPosition newPosition = e.Value;
			if (XYPosition.IsNaN(newPosition)) 
			{
				_editPoint = false;
				ResetMove();
				return;
			}
			// valid new position
			PeakSearchCommand.EditPosition = newPosition;
			// replace the new peak point
			int index = (_leftBasePoint^_peakToChange.ReversedScan) ? 0 : 1;			
			PeakSearchCommand.SelectionData[_peakIndex].SelectedPoints[index] = newPosition;			
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);
			// get new peak from list (otherwise edit event will have wrong data
			try
			{
				if (PeakSearchCommand.PeakCollection.Count <= _peakIndex)
				{
					// should never happen because we inform the whole plot about changes so no way around
					// for user
					PeakSearchCommand.EditPosition = e.OldValue;
					return;
				}
				this._peakToChange = PeakSearchCommand.PeakCollection[_peakIndex];
			}
			catch
			{
				// do nothing - no list anymore - command not executed
			}
		}
		#endregion

		#region Reset
		/// <summary>
		/// Unsubscribing with a new delegate works because delegates with the same target and
		/// method compare equal. The event at the end redraws without the edit marker.
		/// </summary>
		private void ResetMove()
		{
			if (_editPoint)
			{
				ValueProvider.CancelEditValue();
			}
			ValueProvider.NewPositionOnPlot -= new ValueChangeEventHandler<XYPosition>(ValueProvider_NewPositionOnPlot);
			PeakSearchCommand.EditPosition = XYPosition.NaN;
			_peakIndex = -1;
			_peakToChange = null;
			_editPoint = false;
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);
		}
		#endregion
		#endregion
	}
}
