using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;

using LanvaVan.Shared.DataPresentation.Expressions;
using LanvaVan.Shared.DataPresentation;
using LanvaVan.Shared.Analysis;
using LanvaVan.Shared.Analysis.FitAndSimulation;
using LanvaVan.Shared.Windower;


namespace LanvaVan.Shared.DataPresentation {
	/// <summary>
	/// A control, which shows the data of a CommandData object in various representations. (e.g. 2D-, 3D-plot, datagrid,...)
	/// </summary>
	public class DataDisplayControl : UserControl {
		#region Variables
		/// <summary>
		/// Flag signaling which of the three modes (2D plot, 3D plot, datagrid) is activated.
		/// </summary>
		private enumSelectedViewMode _selectedViewMode = enumSelectedViewMode.Plot2d;

		/// <summary>
		/// The selected command data (wich is the one having the focus).
		/// </summary>
		private CommandData _selectedAnalysisCommandData;

		/// <summary>
		/// The current slot which is sected and thus will be edited if changes to the programmable tables accure.
		/// </summary>
		private IAnalysisEditor _editor;

		/// <summary>
		/// The _commanddata which was last selected.
		/// </summary>
		private CommandData _selectedCommandData;

		/// <summary>
		/// Occurs if the active data (e.g. theoretical data) is going to be changed.
		/// </summary>
		[NonSerialized]
		protected ValueChangeEventHandler<CommandData> _commandDataChanged;
		/// <summary>
		/// Occurs if the active data (e.g. theoretical data) is going to be changed.
		/// </summary>
		[NonSerialized]
		protected ValueChangeEventHandler<List<CommandData>> _visibleCommandDataChanged;

		/// <summary>
		/// This maps each visible data object to the controller that draws it. Its events keep the
		/// plots in step with its content.
		/// </summary>
		private readonly GenericDictionaryWithEvents<CommandData, DataDisplayViewController> _visibleCommandDataDictionary =
			new GenericDictionaryWithEvents<CommandData, DataDisplayViewController>();

		#endregion Variables
		#region Construktors

		/// <summary>
		/// Initializes a new instance of the <see cref="DataDisplayControl"/> class.
		/// </summary>
		public DataDisplayControl() {
			InitializeComponent();
			// The designer places the three panels side by side at small sizes. Filling makes them
			// overlap, so the SelectedViewMode visibility alone decides which one is seen.
			panel2DGraph.Dock = DockStyle.Fill;
			panel3DGraph.Dock = DockStyle.Fill;
			panelDataGrid.Dock = DockStyle.Fill;
			SelectedViewMode = _selectedViewMode;

			// These handlers link the dictionary to the plots. An insert draws the controller, and
			// a remove or clear takes its drawing off the plots before the entry goes.
			VisibleCommandDataDictionary.BeforeInsert += VisibleCommandDataDictionary_BeforeInsert;
			VisibleCommandDataDictionary.InsertComplete += VisibleCommandDataDictionary_InsertComplete;

			VisibleCommandDataDictionary.BeforeRemove += VisibleCommandDataDictionary_BeforeRemove;
			VisibleCommandDataDictionary.RemoveComplete += VisibleCommandDataDictionary_RemoveComplete;

			VisibleCommandDataDictionary.BeforeSet += VisibleCommandDataDictionary_BeforeSet;
			VisibleCommandDataDictionary.SetComplete += VisibleCommandDataDictionary_SetComplete;

			VisibleCommandDataDictionary.BeforeClear += VisibleCommandDataDictionary_BeforeClear;
			VisibleCommandDataDictionary.ClearComplete += VisibleCommandDataDictionary_ClearComplete;
		}

		#endregion Construktors
		#region Properties

		/// <summary>
		/// Gets split container containing the plots
		/// </summary>
		public SplitContainer PlotContainer {
			get { return splitContainer; }
		}

		/// <summary>
		/// Gets analysis container containing the editors
		/// </summary>
		public SplitContainer AnalysisContainer {
			get { return splitAnalysis; }
		}

		/// <summary>
		/// Gets or sets the view mode which is activated e.g. 2D plot ...
		/// </summary>
		/// <value>The selected view mode.</value>
		public enumSelectedViewMode SelectedViewMode {
			get { return _selectedViewMode; }
			set {
				_selectedViewMode = value;
				// Exactly one of the three overlapping panels is visible at a time.
				panel2DGraph.Visible = (value == enumSelectedViewMode.Plot2d);
				panel3DGraph.Visible = (value == enumSelectedViewMode.Plot3d);
				panelDataGrid.Visible = (value == enumSelectedViewMode.DataGrid);
			}
		}

		/// <summary>
		/// Gets the 2D plot used by this control
		/// </summary>
		public NPlot2DPlot Plot2D {
			get { return nPlot2DPlot; }
		}

		/// <summary>
		/// Gets the 3D plot used by this control
		/// </summary>
		public NPlot3DPlot Plot3D {
			get { return nPlot3DPlot; }
		}

		/// <summary>
		/// Gets the dictionary of the visible commanddata and their corresponding data display controller
		/// </summary>
		/// <value>The visible command data dictionary.</value>
		private GenericDictionaryWithEvents<CommandData, DataDisplayViewController> VisibleCommandDataDictionary {
			get { return _visibleCommandDataDictionary; }
		}

		/// <summary>
		/// Gets a list of all visible commanddata objects
		/// </summary>
		/// <value>Tje visible commanddata.</value>
		public List<CommandData> VisibleCommandData {
			get {
				// This returns a new list on each call, so receivers of VisibleCommandDataChanged
				// cannot alter the dictionary through it.
				List<CommandData> result = new List<CommandData>();
				foreach (CommandData commandData in VisibleCommandDataDictionary.Keys) {
					result.Add(commandData);
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the selected analysis command data.
		/// </summary>
		/// <value>The selected analysis command data.</value>
		private CommandData SelectedAnalysisCommandData {
			get { return _selectedAnalysisCommandData; }
			set {
				//make Changes routines know for which analysis data they are valid
				_selectedAnalysisCommandData = value;
				expressionDataGrid.CommandData = value;
				expressionColumnEditor.CommandData = value;

				// The panel is always emptied first. It stays empty, and Editor becomes null, when
				// the value is null or its command is not IEditable.
				analysisEditorPanel.Controls.Clear();
				IAnalysisEditor editor = null;
				if (value != null && value.Command != null && value.Command is IEditable) {
					editor = ((IEditable) value.Command).GetAnalysisEditor();
					Control c = editor.GetControl(VisibleCommandDataDictionary[value]);
					analysisEditorPanel.Controls.Add(c);
					c.Dock = DockStyle.Fill;
				}
				Editor = editor;
			}
		}

		/// <summary>
		/// Gets the current slot which is sected and thus will be edited if changes to the programmable tables accure.
		/// </summary>
		/// <value>The editor.</value>
		private IAnalysisEditor Editor {
			get { return _editor; }
			set {
				// The old editor is deinitialized and unsubscribed before the new one is attached,
				// so only one editor feeds editor_ValueChangedEvent.
				UnsubscribeEditor(Editor);
				_editor = value;
				SubscribeEditor(Editor);
			}
		}

		/// <summary>
		/// Remembers the selection based on the parameter of SetSelectedCommandData() which can be a non SignalSharingCommand.
		/// </summary>
		/// <value>The selected command data.</value>
		private CommandData SelectedCommandData {
			get { return _selectedCommandData; }
		}
		#endregion Properties
		#region Methods

		/// <summary>
		/// Gather all ISignalPresenterCommand with active signal
		/// </summary>
		/// <param name="commandData">The command data.</param>
		/// <param name="show">Show or hide.</param>
		/// <param name="changed">if set to <c>true</c> [changed].</param>
		private void ShowSignals(CommandData commandData, bool show, ref bool changed) {
			if (commandData != null) {
				SignalSetCommand command = commandData.Command as SignalSetCommand;
				// Only SignalSetCommand items that will be executed get a controller. Children are
				// always visited, whether or not their parent matched.
				if (command != null && command.WillBeExecuted()) {
					if (show && !VisibleCommandDataDictionary.Contains(commandData)) {
						DataDisplayViewController data = new DataDisplayViewController();

						data.SettingsChangedEvent += controller_SettingsChangedEvent;
						data.SignalChangedEvent += controller_SignalChangedEvent;
						data.ValueChangedEvent += controller_ValueChangedEvent;

						VisibleCommandDataDictionary.Add(commandData, data);
						changed = true;
					}
					if (!show && VisibleCommandDataDictionary.Contains(commandData)) {
						VisibleCommandDataDictionary.Remove(commandData);
						changed = true;
					}
				}
				// The changed flag is shared through ref across the recursion, so the caller
				// raises one VisibleCommandDataChanged event for the whole tree.
				foreach (CommandData subCommandData in commandData.CommandDataCollection) {
					ShowSignals(subCommandData, show, ref changed);
				}
			}
		}

		/// <summary>
		/// Shows the or hides all the signals in a command data based on whether the command is an ISignalPresenterCommand
		/// </summary>
		/// <param name="commandData">The command data.</param>
		/// <param name="show">Show or hide.</param>
		public void ShowAllSignals(CommandData commandData, bool show) {
			bool changed = false;
			// The plot events of the selected controller are detached around the change and
			// reattached below only if it is still visible.
			if (SelectedCommandData != null && VisibleCommandDataDictionary.Contains(SelectedCommandData)) {
				VisibleCommandDataDictionary[SelectedCommandData].UnsubscribePlotEvents();
			}
			ShowSignals(commandData, show, ref changed);
			if (changed) {
				OnVisibleCommandDataChanged(new ValueChangeEventArgs<List<CommandData>>(VisibleCommandData));
			}

			// The plots are refreshed even when nothing changed.
			RefreshPlotsSettings();
			RefreshPlots(true);
			if (SelectedCommandData != null && VisibleCommandDataDictionary.Contains(SelectedCommandData)) {
				VisibleCommandDataDictionary[SelectedCommandData].SubscribePlotEvents();
			}
		}

		/// <summary>
		/// Sets the selected command data.
		/// </summary>
		/// <param name="commandData">Command data.</param>
		/// <param name="toggle">Toggle.</param>
		public void SetSelectedCommandData(CommandData commandData, bool toggle) {
			bool changed = false;
			// The selected controller stops receiving plot events while the visible set changes
			// and the plots redraw. It is resubscribed at the end, but only if it is still
			// visible.
			if (SelectedCommandData != null && VisibleCommandDataDictionary.Contains(SelectedCommandData)) {
				VisibleCommandDataDictionary[SelectedCommandData].UnsubscribePlotEvents();
			}

			// Only data whose command has both an X signal and a Y signal (under any of the listed
			// names) is added to or removed from the plots. Other data still updates the selection
			// and the analysis editors below.
			if (commandData != null && commandData.Command != null &&
				commandData.Command.CommandParameters13.FindSignal("X", "InputX", "ResultX") != null &&
				commandData.Command.CommandParameters13.FindSignal("Y", "InputY", "ResultY") != null) {

				// Remove previously displayed commanddata since this features
				// only one plot
				if (!toggle &&
					VisibleCommandDataDictionary.Count > 0 &&
					!VisibleCommandDataDictionary.Contains(commandData))
				{
					VisibleCommandDataDictionary.Clear();
					changed = true;
				}

				// With toggle, a visible entry is removed and a hidden one is added. Without
				// toggle, an already visible entry stays, and any other visible entries were
				// cleared just above.
				if (toggle && VisibleCommandDataDictionary.Contains(commandData)) {
					VisibleCommandDataDictionary.Remove(commandData);
					changed = true;
				} else if (commandData != null && !VisibleCommandDataDictionary.Contains(commandData)) {
					DataDisplayViewController data = new DataDisplayViewController();

					data.SettingsChangedEvent += controller_SettingsChangedEvent;
					data.SignalChangedEvent += controller_SignalChangedEvent;
					data.ValueChangedEvent += controller_ValueChangedEvent;

					VisibleCommandDataDictionary.Add(commandData, data);
					changed = true;
				}
			}
			//find root command data of a signal setting command data (for expression usage)
			CommandData root = commandData;
			// Walk up past nested SignalSetCommand levels. For example, a signal set inside a
			// signal set inside a measurement gives the measurement as root. If the chain ends,
			// root becomes null.
			while (root != null && root.Command is SignalSetCommand) {
				root = root.Parent;
			}

			//update command data for analysis
			if (root == null || !root.Equals(SelectedAnalysisCommandData) ||
				SelectedCommandData == null || !SelectedCommandData.Equals(commandData)) {
				SelectedAnalysisCommandData = root;
			}

			// This is assigned only after the check above, because that check compares against the
			// previous selection.
			_selectedCommandData = commandData;
			if (changed) {
				OnVisibleCommandDataChanged(new ValueChangeEventArgs<List<CommandData>>(VisibleCommandData));

				RefreshPlotsSettings();
				RefreshPlots(true);
			}
			if (SelectedCommandData != null && VisibleCommandDataDictionary.Contains(SelectedCommandData)) {
				VisibleCommandDataDictionary[SelectedCommandData].SubscribePlotEvents();
			}
		}

		/// <summary>
		/// Event occrurs after executing Clear-method.
		/// </summary>
		/// <param name="sender">Who triggered the event.</param>
		/// <param name="e">A dictionarys key, data pair.</param>
		private void VisibleCommandDataDictionary_ClearComplete(object sender, EventArgs e) {
		}

		/// <summary>
		/// Event occrurs during execution of Clear-method.
		/// </summary>
		/// <param name="sender">Who triggered the event.</param>
		/// <param name="e">A dictionarys key, data pair.</param>
		private void VisibleCommandDataDictionary_BeforeClear(object sender, EventArgs e) {
			GenericDictionaryWithEvents<CommandData, DataDisplayViewController> vc =
				sender as GenericDictionaryWithEvents<CommandData, DataDisplayViewController>;

			if (vc != null) {
				// Every controller's drawing is taken off the plots before the dictionary is
				// emptied.
				foreach (DataDisplayViewController value in vc.Values) {
					value.Remove();
				}
			}
		}

		/// <summary>
		/// Event occrurs after setting an element with Set-method.
		/// </summary>
		/// <param name="sender">Who triggered the event.</param>
		/// <param name="e">A dictionarys key, data pair.</param>
		private void VisibleCommandDataDictionary_SetComplete(object sender,
			GenericDictionaryEventArgs<CommandData, DataDisplayViewController> e) {
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Event occrurs during execution of Set-method.
		/// </summary>
		/// <param name="sender">Who triggered the event.</param>
		/// <param name="e">A dictionarys key, data pair.</param>
		private void VisibleCommandDataDictionary_BeforeSet(object sender,
			GenericDictionaryEventArgs<CommandData, DataDisplayViewController> e) {
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Event occrurs after executing Remove-method.
		/// </summary>
		/// <param name="sender">Who triggered the event.</param>
		/// <param name="e">A dictionarys key, data pair.</param>
		private void VisibleCommandDataDictionary_RemoveComplete(object sender,
			GenericDictionaryEventArgs<CommandData, DataDisplayViewController> e) {
		}

		/// <summary>
		/// Event occrurs during execution of Remove-method.
		/// </summary>
		/// <param name="sender">Who triggered the event.</param>
		/// <param name="e">A dictionarys key, data pair.</param>
		private void VisibleCommandDataDictionary_BeforeRemove(object sender,
			GenericDictionaryEventArgs<CommandData, DataDisplayViewController> e) {
			// The drawing is taken off while the entry is still in the dictionary.
			e.Value.Remove();
		}

		/// <summary>
		/// Event occrurs after executing Add-method.
		/// </summary>
		/// <param name="sender">Who triggered the event.</param>
		/// <param name="e">A dictionarys key, data pair.</param>
		private void VisibleCommandDataDictionary_InsertComplete(object sender,
			GenericDictionaryEventArgs<CommandData, DataDisplayViewController> e) {
			e.Value.Draw(e.Key, Plot2D, Plot3D);
		}

		/// <summary>
		/// Event occrurs during execution of the Add-method.
		/// </summary>
		/// <param name="sender">Who triggered the event.</param>
		/// <param name="e">A dictionarys key, data pair.</param>
		private void VisibleCommandDataDictionary_BeforeInsert(object sender,
			GenericDictionaryEventArgs<CommandData, DataDisplayViewController> e) {
		}

		/// <summary>
		/// Raises the <see cref="E:CommandDataChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="ValueChangeEventArgs&lt;CommandData&gt;"/> instance containing the event data.</param>
		protected void OnCommandDataChanged(ValueChangeEventArgs<CommandData> e) {
			if (_commandDataChanged != null) {
				_commandDataChanged(this, e);
			}
		}

		/// <summary>
		/// Occurs if the commanddata which is used for the display control is going to be changed.
		/// </summary>
		public event ValueChangeEventHandler<CommandData> CommandDataChanged {
			add { _commandDataChanged += value; }
			remove { _commandDataChanged -= value; }
		}

		/// <summary>
		/// Raises the <see cref="E:VisibleCommandDataChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="ValueChangeEventArgs&lt;List&lt;CommandData&gt;&gt;"/> instance containing the event data.</param>
		protected void OnVisibleCommandDataChanged(ValueChangeEventArgs<List<CommandData>> e) {
			if (_visibleCommandDataChanged != null) {
				_visibleCommandDataChanged(this, e);
			}
		}

		/// <summary>
		/// Occurs if the commanddata which is visible to the user is going to be changed.
		/// </summary>
		public event ValueChangeEventHandler<List<CommandData>> VisibleCommandDataChanged {
			add { _visibleCommandDataChanged += value; }
			remove { _visibleCommandDataChanged -= value; }
		}

		/// <summary>
		/// Expression columns editor use. Will cause re-rundata of SelectedData.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void expressionColumnEditor_ExpressionsChanged(object sender, EventArgs e) {
			if (SelectedAnalysisCommandData != null) {
				Cursor oldCursor = Cursor;
				try {
					Cursor = Cursors.WaitCursor;
					// The data is rerun first, then redrawn, then listeners are notified. The wait
					// cursor is restored in finally even if the rerun throws.
					CommandModel.ReRun(SelectedAnalysisCommandData.Command as IExecCommand, false);
					DrawAll();
					OnCommandDataChanged(new ValueChangeEventArgs<CommandData>(SelectedAnalysisCommandData));
				}
				finally {
					Cursor = oldCursor;
				}
			}
		}

		/// <summary>
		/// Controller_s the signal changed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		private void controller_SignalChangedEvent(object sender, EventArgs e) {
			RefreshPlotsSettings();
			// A signal change reinitializes the plot data.
			RefreshPlots(true);
			OnCommandDataChanged(new ValueChangeEventArgs<CommandData>(SelectedAnalysisCommandData));
		}

		/// <summary>
		/// The points picked on the plot go to the analysis editor shown.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The picked positions.</param>
		private void controller_ValueChangedEvent(object sender, ValueChangeEventArgs e) {
			if (Editor != null) {
				Editor.ValueChanged(e);
			}
		}

		/// <summary>
		/// Controller_s the plot settings changed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		private void controller_SettingsChangedEvent(object sender, EventArgs e) {
			RefreshPlotsSettings();
			// A settings change keeps the current plot data and scale.
			RefreshPlots(false);
			OnCommandDataChanged(new ValueChangeEventArgs<CommandData>(SelectedAnalysisCommandData));
		}

		/// <summary>
		/// Draws date on plot and data grid.
		/// </summary>
		public void DrawAll() {
			DrawAll(false);
		}

		/// <summary>
		/// Draws date on plot and data grid.
		/// </summary>
		/// <param name="newData">Whether plot should reinitialize its data</param>
		public void DrawAll(bool newData) {
			foreach (DictionaryEntry entry in VisibleCommandDataDictionary) {
				CommandData key = entry.Key as CommandData;
				DataDisplayViewController value = entry.Value as DataDisplayViewController;
				// The old drawing is removed before drawing again, so a signal never appears
				// twice.
				value.Remove();
				value.Draw(key, Plot2D, Plot3D);
			}
			RefreshPlotsSettings();
			RefreshPlots(newData);
		}

		private bool PrivateRemoveCommandData(CommandData commandData) {
			bool result = false;
			if (commandData == null) {
				return result;
			}
			// The plot events are detached before the selection is dropped, because later
			// refreshes only resubscribe a selection that is set.
			if (SelectedCommandData != null && SelectedCommandData.Equals(commandData)) {
				if (VisibleCommandDataDictionary.Contains(commandData)) {
					VisibleCommandDataDictionary[commandData].UnsubscribePlotEvents();
				}

				_selectedCommandData = null;
				result = true;
			}
			if (VisibleCommandDataDictionary.Contains(commandData)) {
				VisibleCommandDataDictionary.Remove(commandData);
				result = true;
			}
			// Clearing the analysis data also empties the editor panel and detaches its editor.
			if (SelectedAnalysisCommandData != null && SelectedAnalysisCommandData.Equals(commandData)) {
				SelectedAnalysisCommandData = null;
			}

			// Using |= rather than || means every child is visited even after one returned true.
			// The result is true if the selection was cleared or any entry was removed anywhere in
			// the tree.
			result |= PrivateRemoveCommandData(commandData.CommandDataCollection);
			return result;
		}

		private bool PrivateRemoveCommandData(CommandDataCollection collection) {
			bool result = false;
			if (collection == null) {
				return result;
			}
			foreach (CommandData commandData in collection) {
				result |= PrivateRemoveCommandData(commandData);
			}
			return result;
		}

		/// <summary>
		/// Remove the specified command from visible command dictionary and commanddata list.
		/// </summary>
		/// <param name="commandData">The command data which contains the command to remove.</param>
		public void RemoveCommandData(CommandData commandData) {
			if (PrivateRemoveCommandData(commandData)) {
				OnVisibleCommandDataChanged(new ValueChangeEventArgs<List<CommandData>>(VisibleCommandData));
			}

			RefreshPlotsSettings();
			RefreshPlots(true);
		}

		/// <summary>
		/// Sets the stored presentation settings of the data to the current temp settings used by the presenters.
		/// </summary>
		/// <remarks>
		/// By temporaly changing the settings the current presentation can be customized
		/// but could be resored to the original settings of the data.
		/// </remarks>
		private void RefreshPlotsSettings() {
			// Plot events are suppressed while labels and settings are rewritten.
			using (new PlotIgnoreEvents(Plot2D, Plot3D)) {
				if (Plot2D != null) {
					Plot2D.Enabled = VisibleCommandDataDictionary.Count > 0;

					// Updates the units of the plot axes
					foreach (IEcoAxis axis in Plot2D.Axes) {
						// All labels are reset first, so labels of signals that are no longer
						// visible do not remain.
						axis.Label = string.Empty;
					}
				}
				if (Plot3D != null) {
					Plot3D.Enabled = VisibleCommandDataDictionary.Count > 0;
					foreach (IEcoAxis axis in Plot3D.Axes) {
						axis.Label = string.Empty;
					}
				}

				CommandData commandData = null;
				DataDisplayViewController data = null;

				List<string> yAxis1Texts = new List<string>();
				List<NPlotSettingsTable> settings1 = new List<NPlotSettingsTable>();
				List<string> yAxis2Texts = new List<string>();
				List<NPlotSettingsTable> settings2 = new List<NPlotSettingsTable>();

				// Y labels are grouped by the axis they use: the default y axis is Axes[1] and the
				// second y axis is Axes[2]. Entries without a label are left out of both groups.
				foreach (DictionaryEntry entry in VisibleCommandDataDictionary) {
					commandData = entry.Key as CommandData;
					data = entry.Value as DataDisplayViewController;

					if (commandData != null && data != null &&
						data.DataSettingsTable2D != null && data.PlotSettingsTable2D != null) {
						string yParameterText = GetLabel(commandData.Command as IExecCommand, data.SignalY);
						if (!string.IsNullOrEmpty(yParameterText)) {
							if (data.DataSettingsTable2D.UseDefaultYAxis) {
								yAxis1Texts.Add(yParameterText);
								settings1.Add(data.PlotSettingsTable2D);
							} else {
								yAxis2Texts.Add(yParameterText);
								settings2.Add(data.PlotSettingsTable2D);
							}
						}
					}
				}

				if (Plot2D != null && yAxis1Texts.Count > 0) {
					// An axis keeps a label only if all of its signals share the same text. For
					// example, "Current (A)" twice keeps "Current (A)", while "Current (A)"
					// together with "Potential (V)" leaves the label empty.
					string yAxisText = yAxis1Texts[0];
					foreach (string text in yAxis1Texts) {
						if (yAxisText != text) {
							yAxisText = string.Empty;
							break;
						}
					}
					Plot2D.Axes[1].Label = yAxisText;
					// Plot settings are applied to an axis only when exactly one signal uses it.
					if (settings1.Count == 1) {
						settings1[0].ApplyTo(Plot2D, true);
					}
				}
				if (Plot2D != null && yAxis2Texts.Count > 0) {
					string yAxisText = yAxis2Texts[0];
					foreach (string text in yAxis2Texts) {
						if (yAxisText != text) {
							yAxisText = string.Empty;
							break;
						}
					}
					Plot2D.Axes[2].Label = yAxisText;
					if (settings2.Count == 1) {
						settings2[0].ApplyTo(Plot2D, false);
					}
				}

				// If the selection is not visible, commandData and data still hold the last entry
				// of the loop above, and that entry's labels are used.
				if (SelectedCommandData != null && VisibleCommandDataDictionary.Contains(SelectedCommandData)) {
					commandData = SelectedCommandData;
					data = VisibleCommandDataDictionary[commandData];
				}
				EnableApplicableNPlotAxes(SelectedCommandData, Plot2D, Plot3D);

				if (commandData != null && data != null) {
					string xParameterText = GetLabel(commandData.Command as IExecCommand, data.SignalX);
					string yParameterText = GetLabel(commandData.Command as IExecCommand, data.SignalY);
					string zParameterText = GetLabel(commandData.Command as IExecCommand, data.SignalZ);

					if (Plot2D != null) {
						if (!string.IsNullOrEmpty(xParameterText)) {
							Plot2D.Axes[0].Label = xParameterText;
						}
						// The selected signal's y label overrides the shared label on the axis it
						// uses.
						if (!string.IsNullOrEmpty(yParameterText) && data.DataSettingsTable2D != null &&
							!data.DataSettingsTable2D.UseDefaultYAxis) {
							Plot2D.Axes[2].Label = yParameterText;
						} else if (!string.IsNullOrEmpty(yParameterText)) {
							Plot2D.Axes[1].Label = yParameterText;
						}
						if (data.PlotSettingsTable2D != null) {
							// The second argument is true when the default y axis is used, which
							// is also the case when there is no data settings table.
							data.PlotSettingsTable2D.ApplyTo(Plot2D,
								(data.DataSettingsTable2D == null || data.DataSettingsTable2D.UseDefaultYAxis));
						}
					}

					if (Plot3D != null) {
						if (!string.IsNullOrEmpty(xParameterText)) {
							Plot3D.Axes[0].Label = xParameterText;
						}
						if (!string.IsNullOrEmpty(yParameterText)) {
							Plot3D.Axes[1].Label = yParameterText;
						}
						if (!string.IsNullOrEmpty(zParameterText)) {
							Plot3D.Axes[2].Label = zParameterText;
						}
						if (data.PlotSettingsTable3D != null) {
							data.PlotSettingsTable3D.ApplyTo(Plot3D);
						}
					}
				}
			}
		}

		/// <summary>
		/// Enables all N plot axes.
		/// </summary>
		/// <param name="commandData">Command data.</param>
		/// <param name="plot2D">Plot2 d.</param>
		/// <param name="plot3D">Plot3 d.</param>
		public void EnableApplicableNPlotAxes(CommandData commandData, NPlot2DPlot plot2D, NPlot3DPlot plot3D) {
			// Everything is disabled first. The x axis is enabled when anything is visible, and
			// each 2D y axis is enabled only if at least one visible entry uses it. The 3D axes
			// are enabled all together or not at all.
			for (int i = 0; i < 3; ++i) {
				plot2D.Axes[i].Enabled = false;
				plot3D.Axes[i].Enabled = false;
			}
			plot2D.Axes[0].Enabled = VisibleCommandDataDictionary.Count > 0;
			foreach (CommandData data in VisibleCommandDataDictionary.Keys) {
				if (VisibleCommandDataDictionary[data].DataSettingsTable2D == null ||
					VisibleCommandDataDictionary[data].DataSettingsTable2D.UseDefaultYAxis) {
					plot2D.Axes[1].Enabled = true;
				} else {
					plot2D.Axes[2].Enabled = true;
				}
			}

			for (int i = 0; i < 3; ++i) {
				plot3D.Axes[i].Enabled = VisibleCommandDataDictionary.Count > 0;
			}
		}

		/// <summary>
		/// Gets the axis lable from text and unit of a parameter.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="parameter">The parameter.</param>
		private string GetLabel(IExecCommand command, ICommandParameter parameter) {
			string result = null;
			if (parameter != null) {
				// The first data provider parameter found takes the place of the given parameter
				// for the label text.
				List<ICommandParameter> pl = LanvaVan.Utils.Sequencer.CommandModel.FindAllDataProviderCommandParameters(command, parameter);
				if (pl != null && pl.Count > 0) {
					parameter = pl[0];
				}
				// The label is the text followed by the unit in parentheses when a unit is set.
				// For example, text "Potential" with unit "V" gives "Potential (V)". A null
				// parameter gives null, and callers then skip that label.
				result = parameter.Text;
				if (!string.IsNullOrEmpty(parameter.Unit)) {
					result += string.Format(" ({0})", parameter.Unit);
				}
			}
			return result;
		}

		/// <summary>
		/// Redraws plots and datagrid.
		/// </summary>
		/// <param name="newData">Whether plot should reinitialize its data (sets AutoscaleOnRefresh true).</param>
		private void RefreshPlots(bool newData) {
			using (new PlotIgnoreEvents(Plot2D, Plot3D)) {
				if (Plot2D != null) {
					Plot2D.Refresh(newData);
				}
				if (Plot3D != null) {
					Plot3D.Refresh(newData);
				}
				if (expressionDataGrid != null) {
					expressionDataGrid.RefreshDataGrid();
				}
				if (Editor != null) {
					// The current editor is told that the displayed data was refreshed.
					Editor.ValueChanged(new ValueChangeEventArgs(null));
				}
			}
		}

		/// <summary>
		/// Unsubscribe the specified editor.
		/// </summary>
		/// <param name="editor">Editor.</param>
		private void UnsubscribeEditor(IAnalysisEditor editor) {
			if (editor != null) {
				editor.DeInitialize();
				editor.ValueChangedEvent -= editor_ValueChangedEvent;
				EcoTrace.TraceVerbose(string.Format("Unsubscribe: {0}", editor.GetHashCode()));
			}
		}

		/// <summary>
		/// Subscribe to the specified editor.
		/// </summary>
		/// <param name="editor">Editor.</param>
		private void SubscribeEditor(IAnalysisEditor editor) {
			if (editor != null) {
				// The handler is attached before Initialize, so value changes raised during
				// initialization are already handled.
				editor.ValueChangedEvent += editor_ValueChangedEvent;
				editor.Initialize();
				EcoTrace.TraceVerbose(string.Format("Subscribe: {0}", editor.GetHashCode()));
			}
		}

		/// <summary>
		/// Handles the ValueChanged event of the editor control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ValueChangeEventArgs"/> instance containing the event data.</param>
		private void editor_ValueChangedEvent(object sender, ValueChangeEventArgs e) {
			//perform nplot refresh if value has changed
			if (sender is WindowerEditorControl || sender is FitAndSimulationEditorControl) {
				// Windower and fit/simulation editors reinitialize the plot data. Other editors
				// keep the current plot data.
				DrawAll(true);
			} else {
				DrawAll(false);
			}
			OnCommandDataChanged(new ValueChangeEventArgs<CommandData>(SelectedAnalysisCommandData));
		}
		#endregion Methods

		#region Overrides

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Overrides

		/// <summary>
		/// Modes which of the three (2D plot, 3D plot, datagrid) is selected.
		/// </summary>
		public enum enumSelectedViewMode {
			/// <summary>
			/// 2D plot activated
			/// </summary>
			Plot2d,

			/// <summary>
			/// 3D plot activated
			/// </summary>
			Plot3d,

			/// <summary>
			/// Datagrid activated
			/// </summary>
			DataGrid
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			splitContainer = new SplitContainer();
			panelDataGrid = new Panel();
			panel3DGraph = new Panel();
			nPlot3DPlot = new NPlot3DPlot();
			panel2DGraph = new Panel();
			nPlot2DPlot = new NPlot2DPlot();
			splitAnalysis = new SplitContainer();

			expressionDataGrid = new ExpressionDataGrid();
			expressionColumnEditor = new ExpressionColumnEditor();
			analysisEditorPanel = new Panel();
			splitContainer.Panel1.SuspendLayout();
			splitContainer.Panel2.SuspendLayout();
			splitContainer.SuspendLayout();
			panelDataGrid.SuspendLayout();
			panel3DGraph.SuspendLayout();
			panel2DGraph.SuspendLayout();
			splitAnalysis.Panel1.SuspendLayout();
			splitAnalysis.Panel2.SuspendLayout();
			splitAnalysis.SuspendLayout();
			SuspendLayout();
			// 
			// splitContainer
			// 
			splitContainer.Dock = DockStyle.Fill;
			splitContainer.Location = new Point(0, 0);
			splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			splitContainer.Panel1.Controls.Add(panelDataGrid);
			splitContainer.Panel1.Controls.Add(panel3DGraph);
			splitContainer.Panel1.Controls.Add(panel2DGraph);
			// 
			// splitContainer.Panel2
			// 
			splitContainer.Panel2.Controls.Add(splitAnalysis);
			splitContainer.Size = new Size(630, 476);
			splitContainer.MinimumSize = new Size(32, 24);
			splitContainer.SplitterDistance = 284;
			splitContainer.TabIndex = 0;
			// 
			// panelDataGrid
			// 
			panelDataGrid.Controls.Add(expressionDataGrid);
			panelDataGrid.Location = new Point(115, 17);
			panelDataGrid.Name = "panelDataGrid";
			panelDataGrid.Size = new Size(53, 148);
			panelDataGrid.TabIndex = 7;
			// 
			// panel3DGraph
			// 
			panel3DGraph.BackColor = SystemColors.ControlDark;
			panel3DGraph.Controls.Add(nPlot3DPlot);
			panel3DGraph.Location = new Point(66, 17);
			panel3DGraph.Name = "panel3DGraph";
			panel3DGraph.Padding = new Padding(1);
			panel3DGraph.Size = new Size(43, 148);
			panel3DGraph.TabIndex = 6;
			// 
			// nPlot3DPlot
			// 
			nPlot3DPlot.AntiAliasing = true;
			nPlot3DPlot.AutoScaleAutoGeneratedAxes = false;
			nPlot3DPlot.AutoScaleTitle = false;
			nPlot3DPlot.AxesCoupled = NPlot.AxesCoupling.Independent;
			nPlot3DPlot.BackColor = SystemColors.Control;
			nPlot3DPlot.Cursor = Cursors.Default;
			nPlot3DPlot.CustomColors = null;
			nPlot3DPlot.DefaultLineSize = 0;
			nPlot3DPlot.DefaultPlotStyle = PlotStyle.LinePlot;
			nPlot3DPlot.DefaultPointSize = 0;
			nPlot3DPlot.DefaultPointStyle = PointStyle.Circle;
			nPlot3DPlot.Dock = DockStyle.Fill;
			nPlot3DPlot.ForeColor = SystemColors.ActiveCaption;
			nPlot3DPlot.GridType = GridType.Fine;
			nPlot3DPlot.HideUserAdditions = false;
			nPlot3DPlot.id = "";
			nPlot3DPlot.IgnoreEvents = false;
			nPlot3DPlot.InteractionMode = InteractionMode.ZoomOrRotate;
			nPlot3DPlot.LegendBorderStyle = NPlot.LegendBase.BorderType.Line;
			nPlot3DPlot.LegendFont = new Font("Arial", 10f, FontStyle.Regular, GraphicsUnit.Pixel);
			nPlot3DPlot.LegendPosition = PositionLegend.BottomRightIn;
			nPlot3DPlot.LegendTextColor = Color.Black;
			nPlot3DPlot.LegendZOrder = -1;
			nPlot3DPlot.Location = new Point(1, 1);
			nPlot3DPlot.MultiDatasetSelect = false;
			nPlot3DPlot.Name = "nPlot3DPlot";
			nPlot3DPlot.PaddingInt = 10;
			nPlot3DPlot.PlotBackBrushStyle = LanvaVan.Graphics.ThirdParty.NPlotChart.BrushType.Solid;
			nPlot3DPlot.PlotBackImage = null;
			nPlot3DPlot.ProjectionAlphaValue = 64;
			nPlot3DPlot.ProjectionOnAxes = false;
			nPlot3DPlot.ProjectionType = NPlot.P3D.ProjectionType.Perspective;
			nPlot3DPlot.RealTimeMarkerType = RealTimeMarkerType.None;
			nPlot3DPlot.RightMouseMenuEnable = true;
			nPlot3DPlot.ShowCoordinates = false;
			nPlot3DPlot.ShowLegend = false;
			nPlot3DPlot.ShowOrigin = false;
			nPlot3DPlot.ShowTitle = false;
			nPlot3DPlot.ShowZ = true;
			nPlot3DPlot.ShrinkEnable = false;
			nPlot3DPlot.ShrinkSize = 10000;
			nPlot3DPlot.Size = new Size(41, 146);
			nPlot3DPlot.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			nPlot3DPlot.SubTitle = "";
			nPlot3DPlot.SuspendRefresh = false;
			nPlot3DPlot.TabIndex = 0;
			nPlot3DPlot.Title = "";
			nPlot3DPlot.TitleColor = Color.Black;
			nPlot3DPlot.TitleFont = new Font("Arial", 14f, FontStyle.Regular, GraphicsUnit.Pixel);
			nPlot3DPlot.TitlePosition = NPlot.PositionTitle.TopCenter;
			// 
			// panel2DGraph
			// 
			panel2DGraph.BackColor = SystemColors.ControlDark;
			panel2DGraph.Controls.Add(nPlot2DPlot);
			panel2DGraph.Location = new Point(14, 17);
			panel2DGraph.Name = "panel2DGraph";
			panel2DGraph.Padding = new Padding(1);
			panel2DGraph.Size = new Size(46, 148);
			panel2DGraph.TabIndex = 5;
			// 
			// nPlot2DPlot
			// 
			nPlot2DPlot.AntiAliasing = true;
			nPlot2DPlot.AutoScaleAutoGeneratedAxes = false;
			nPlot2DPlot.AutoScaleTitle = false;
			nPlot2DPlot.AxesCoupled = NPlot.AxesCoupling.Independent;
			nPlot2DPlot.BackColor = SystemColors.Control;
			nPlot2DPlot.Cursor = Cursors.Default;
			nPlot2DPlot.CustomColors = null;
			nPlot2DPlot.DefaultLineSize = 0;
			nPlot2DPlot.DefaultPlotStyle = PlotStyle.LinePlot;
			nPlot2DPlot.DefaultPointSize = 0;
			nPlot2DPlot.DefaultPointStyle = PointStyle.Circle;
			nPlot2DPlot.Dock = DockStyle.Fill;
			nPlot2DPlot.EnableDataLine = false;
			nPlot2DPlot.EnableLine = false;
			nPlot2DPlot.EnableMultiPointLine = false;
			nPlot2DPlot.EnableRange = false;
			nPlot2DPlot.ForeColor = SystemColors.ActiveCaption;
			nPlot2DPlot.GridType = GridType.Fine;
			nPlot2DPlot.HideUserAdditions = false;
			nPlot2DPlot.id = "";
			nPlot2DPlot.IgnoreEvents = false;
			nPlot2DPlot.InteractionMode = InteractionMode.ZoomOrRotate;
			nPlot2DPlot.IsOriginalDimensions = true;
			nPlot2DPlot.LegendBorderStyle = NPlot.LegendBase.BorderType.Line;
			nPlot2DPlot.LegendFont = new Font("Arial", 10f, FontStyle.Regular, GraphicsUnit.Pixel);
			nPlot2DPlot.LegendPosition = PositionLegend.TopLeftIn;
			nPlot2DPlot.LegendTextColor = Color.Black;
			nPlot2DPlot.LegendZOrder = -1;
			nPlot2DPlot.Location = new Point(1, 1);
			nPlot2DPlot.MinMaxAutoAdjust = true;
			nPlot2DPlot.MultiDatasetSelect = false;
			nPlot2DPlot.Name = "nPlot2DPlot";
			nPlot2DPlot.PaddingInt = 10;
			nPlot2DPlot.PlotBackBrushStyle = LanvaVan.Graphics.ThirdParty.NPlotChart.BrushType.Solid;
			nPlot2DPlot.PlotBackImage = null;
			nPlot2DPlot.ProjectionType = NPlot.P3D.ProjectionType.Orthogonal;
			nPlot2DPlot.RealTimeMarkerType = RealTimeMarkerType.None;
			nPlot2DPlot.RightMouseMenuEnable = true;
			nPlot2DPlot.ShowCoordinates = false;
			nPlot2DPlot.ShowLegend = false;
			nPlot2DPlot.ShowMinMax = false;
			nPlot2DPlot.ShowOrigin = false;
			nPlot2DPlot.ShowPositioningLines = false;
			nPlot2DPlot.ShowTitle = false;
			nPlot2DPlot.ShowZ = false;
			nPlot2DPlot.ShrinkEnable = false;
			nPlot2DPlot.ShrinkSize = 10000;
			nPlot2DPlot.Size = new Size(44, 146);
			nPlot2DPlot.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			nPlot2DPlot.SubTitle = "";
			nPlot2DPlot.SuspendRefresh = false;
			nPlot2DPlot.TabIndex = 0;
			nPlot2DPlot.Title = "";
			nPlot2DPlot.TitleColor = Color.Black;
			nPlot2DPlot.TitleFont = new Font("Arial", 14f, FontStyle.Regular, GraphicsUnit.Pixel);
			nPlot2DPlot.TitlePosition = NPlot.PositionTitle.TopCenter;
			// 
			// splitAnalysis
			// 
			splitAnalysis.Dock = DockStyle.Fill;
			splitAnalysis.Location = new Point(0, 0);
			splitAnalysis.Name = "splitAnalysis";
			splitAnalysis.Orientation = Orientation.Horizontal;
			// 
			// splitAnalysis.Panel1
			// 
			splitAnalysis.Panel1.Controls.Add(expressionColumnEditor);
			// 
			// splitAnalysis.Panel2
			// 
			splitAnalysis.Panel2.BackColor = SystemColors.ControlDark;
			splitAnalysis.Panel2.Controls.Add(analysisEditorPanel);
			splitAnalysis.Panel2.Padding = new Padding(1);
			splitAnalysis.Size = new Size(342, 476);
			splitAnalysis.MinimumSize = new Size(32, 24);
			splitAnalysis.SplitterDistance = 229;
			splitAnalysis.TabIndex = 0;
			// 
			// expressionDataGrid
			// 
			expressionDataGrid.CommandData = null;

			expressionDataGrid.Cursor = Cursors.Default;
			expressionDataGrid.Dock = DockStyle.Fill;
			expressionDataGrid.Location = new Point(0, 0);
			expressionDataGrid.Name = "expressionDataGrid";
			expressionDataGrid.Size = new Size(53, 148);
			expressionDataGrid.TabIndex = 0;
			// 
			// expressionColumnEditor
			// 
			expressionColumnEditor.CommandData = null;
			expressionColumnEditor.Dock = DockStyle.Fill;
			expressionColumnEditor.Location = new Point(0, 0);
			expressionColumnEditor.Name = "expressionColumnEditor";
			expressionColumnEditor.Size = new Size(342, 229);
			expressionColumnEditor.TabIndex = 0;
			expressionColumnEditor.ExpressionsChanged += expressionColumnEditor_ExpressionsChanged;
			// 
			// analysisEditorPanel
			// 
			analysisEditorPanel.BackColor = SystemColors.Control;
			analysisEditorPanel.Dock = DockStyle.Fill;
			analysisEditorPanel.Location = new Point(1, 1);
			analysisEditorPanel.Name = "analysisEditorPanel";
			analysisEditorPanel.Size = new Size(340, 241);
			analysisEditorPanel.TabIndex = 0;
			// 
			// DataDisplayControl
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(splitContainer);
			Name = "DataDisplayControl";
			Size = new Size(630, 476);
			MinimumSize = new Size(32, 24);
			splitContainer.Panel1.ResumeLayout(false);
			splitContainer.Panel2.ResumeLayout(false);
			splitContainer.ResumeLayout(false);
			panelDataGrid.ResumeLayout(false);
			panel3DGraph.ResumeLayout(false);
			panel2DGraph.ResumeLayout(false);
			splitAnalysis.Panel1.ResumeLayout(false);
			splitAnalysis.Panel2.ResumeLayout(false);
			splitAnalysis.ResumeLayout(false);
			ResumeLayout(false);
		}

		private SplitContainer splitContainer;
		private SplitContainer splitAnalysis;
		private Panel panel2DGraph;
		private Panel panel3DGraph;
		private Panel panelDataGrid;
		private ExpressionDataGrid expressionDataGrid;
		private ExpressionColumnEditor expressionColumnEditor;
		private NPlot3DPlot nPlot3DPlot;
		private NPlot2DPlot nPlot2DPlot;
		private Panel analysisEditorPanel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion
	}
}
