/*
 * Lets the user edit a running command's realtime parameters, with one label and text box per
 * parameter, and applies only the edited ones. Edits are parsed into a serialized clone of the
 * command first, so bad input never reaches the live command. A background task validates the
 * clone by simulation when it supports that. It then copies the changed values to the live command
 * by name, holding the root sequence if a parameter requires it. A continuation on the UI thread
 * reports errors or reloads the boxes from the live values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.RealtimeParameterUpdates
{
    /// <summary>
    /// Interaction logic for RealtimeParameterUpdateChildControl.xaml
    /// </summary>
    public partial class RealtimeParameterUpdateChildControl : UserControl
    {
        /// <summary>
        /// The three lists are parallel by position with the order of GetRealtimeParameters:
        /// _labels and _rows hold one entry per parameter, and _changes holds the row indices
        /// edited since the last reload.
        /// </summary>
        private readonly List<Label> _labels = new List<Label>();
        private readonly List<TextBox> _rows = new List<TextBox>();
        private readonly List<int> _changes = new List<int>();

        private readonly IRealtimeParameterUpdates _realtime;
	    private readonly IExecCommand _command;

        /// <summary>
        /// Throws ArgumentException when the command does not also implement IExecCommand, because
        /// the title, parameter assignment and root lookup all need it.
        /// </summary>
        public RealtimeParameterUpdateChildControl(IRealtimeParameterUpdates command)
        {
            InitializeComponent();

            _realtime = command;
            _command = command as IExecCommand;
            if (_command == null)
                throw new System.ArgumentException("Given command doesn't implement IExecCommand.");

            titleLabel.Content = _command.Text;

            foreach (ICommandParameter item in command.GetRealtimeParameters())
            {
                // A new row is appended per parameter after any rows already defined, so with two
                // existing rows the first parameter lands in row 2.
                var row = grid.RowDefinitions.Count;

                grid.RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});

                Label label = new Label { Content = item.Text };
                _labels.Add(label);
                grid.Children.Add(label);
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);

                TextBox textBox = new TextBox { Margin = new Thickness(3) };
                textBox.TextChanged += textBox_TextChanged;
                _rows.Add(textBox);
                grid.Children.Add(textBox);
                Grid.SetColumn(textBox, 1);
                Grid.SetRow(textBox, row);
            }

            UpdateTextboxes();
        }

        /// <summary>
        /// Each edited row is recorded once; boxes not in _rows give index -1 and are ignored.
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = (TextBox)sender;
            var index = _rows.IndexOf(textbox);
            if (index >= 0 && !_changes.Contains(index))
                _changes.Add(index);
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is applied or reloaded when no box has been edited.
            if (_changes.Count == 0)
                return;

			// Create clone of the RealtimeParameterUpdates object
	        var clone = LanvaVan.Utils.SerializeHelper.Clone<IRealtimeParameterUpdates>(_realtime, default(System.Runtime.Serialization.StreamingContextStates), null);
            // All rows are parsed, edited or not, so invalid text in an untouched row still blocks
            // the apply. The code relies on the clone returning parameters in the same order as
            // _rows.
            var index = 0;
            try
            {
                foreach (var p in clone.GetRealtimeParameters())
                {
                    // The converter is chosen from the runtime type of the parameter's current
                    // value, so the text must parse as that type.
                    var converter = System.ComponentModel.TypeDescriptor.GetConverter(p.Value);
                    p.Value = converter.ConvertFromString(_rows[index].Text);
                    index++;
                }
            }
            catch
            {
                // index is only incremented after a successful assignment, so it still points at
                // the row whose text failed. For example, a failure on the third parameter reports
                // row 2.
                var message = string.Format(Properties.Resources.InvalidValue, _rows[index].Text, _labels[index].Content);
                popupTextBlock.Text = message;
                popup.PlacementTarget = _rows[index];
                popup.IsOpen = true;
                return;
            }

            // The button and boxes stay disabled until the continuation re-enables them.
            applyButton.IsEnabled = false;
            foreach (var box in grid.Children.OfType<TextBox>())
                box.IsEnabled = false;
            Cursor = System.Windows.Input.Cursors.Wait;
            ForceCursor = true;

            System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
					var results = new List<ResultInfo>();
					
					// validate clone of the commands
					var simulatable = clone as LanvaVan.Utils.Sequencer.Simulation.ISimulatable;
		            // Only clones that implement ISimulatable are validated. They are checked
		            // against a simulator of the default instrument, and the results are collected
		            // into one list.
		            if (simulatable != null)
		            {
			            var sim = new LanvaVan.Renteria.Simulation.InstrumentSimulator(LanvaVan.Renteria.TheRenteria.DefaultInstance.GetInstrument(), true);
			            var data = new LanvaVan.Utils.Sequencer.Simulation.SimulatedData();
			            data.Add("Instrument", sim);
			            data.Add("FHRefDetermination", sim.Instrument.ElectrochemicalInterface.OpenCircuitPotential);
			            simulatable.GetSimulator().Validate(data, true);
			            results.AddRange(data.ResultInfoList);
		            }

                    // The first Error-level result cancels the update and is returned for display;
                    // warnings do not block it.
                    foreach (var item in results)
                    {
                        if (item.Level == ResultInfo.ResultLevel.Error)
                            return item;
                    }

                    // select parameters that were updated
                    var parameters = clone.GetRealtimeParameters().ToList();
                    // Maps recorded row indices to the clone's parameters. For example, edits to
                    // rows 2 then 0 give parameters [2, 0].
                    List<ICommandParameter> toUpdate = _changes.Select(change => parameters[change]).ToList();

                    // check if any of the parameters that need to be applied,
                    // need the command to be on hold when set
                    bool willHold = toUpdate.Any(parameter => _realtime.RequiresHold(parameter));

                    // get the root command to put on hold while the parameters are set.
                    var rootSequence = CommandModel.FindRootOfCommandModel(_command) as ExtendedSequence;

                    // The sequence is held only when some changed parameter needs it and the root
                    // is an ExtendedSequence.
                    if (willHold && rootSequence != null)
                        rootSequence.Hold();

                    try
                    {
                        // Values move from the clone to the live command by parameter name; the
                        // live command's parameters are untouched until this point.
                        foreach (var item in toUpdate)
                            _command.CommandParameters13[item.Name].Value = item.Value;
                    }
                    finally
                    {
                        // A value that fails to assign still releases the hold.
                        if (willHold && rootSequence != null)
                            rootSequence.Continue();
                    }

                    // A null result tells the continuation that the update succeeded.
                    return null;
                }).ContinueWith(t =>
                    {
                        // Exceptions thrown in the task are traced per inner exception, and the
                        // cursor is switched to the No cursor.
                        if (t.Exception != null)
                        {
                            foreach (var ex in t.Exception.InnerExceptions)
                                LanvaVan.Utils.EcoTrace.TraceError(
                                    String.Join(Environment.NewLine, ex.Message, ex.StackTrace),
                                    null, "applyButton_Click");
                            Cursor = System.Windows.Input.Cursors.No;
                            return;
                        }
                        else if (t.Result == null)
                        {
                            // On success the boxes are reloaded from the live command, which also
                            // clears the recorded edits.
                            UpdateTextboxes();
                        }
                        else
                        {
                            // A validation error is shown in the popup, anchored at the apply
                            // button.
                            popupTextBlock.Text = t.Result.Message;
                            popup.PlacementTarget = applyButton;
                            popup.IsOpen = true;
                        }
                    
                        ForceCursor = false;
                        Cursor = null;
                        applyButton.IsEnabled = true;
                        foreach (var box in grid.Children.OfType<TextBox>())
                            box.IsEnabled = true;
                    },
                    System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Fills the boxes from the live command's parameters by position. A parameter's format
        /// string from the command's view data is used when one is present; otherwise its
        /// ValueAsString is shown.
        /// </summary>
        private void UpdateTextboxes()
        {
            var viewData = ViewData.ViewDataElementHelper.FindViewDataElement(_command.ViewDataID);
            var index = 0;
            foreach (var p in _realtime.GetRealtimeParameters())
            {
                var value = p.ValueAsString;
                if (viewData != null)
                {
                    var subelement = viewData.FindParameterSubElement(p.Name);
                    if (subelement != null && !string.IsNullOrEmpty(subelement.FormatString))
                        value = string.Format(subelement.FormatString, p.Value);
                }
                _rows[index++].Text = value;
            }

            // Setting Text above fires TextChanged, which records every row as edited, so the list
            // must be cleared after the loop.
            _changes.Clear();
        }
    }
}
