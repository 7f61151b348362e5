/*
 * Validates a multi-instrument configuration, then prepares and starts one procedure per selected
 * idle instrument so that all of them begin measuring together. An Error in any validation result
 * shows the results form and stops before anything runs. Each prepared procedure gets its own copy
 * of the command tree, with handlers that merge plot settings, wait on a shared Barrier until
 * every participating sequence is starting, track the instrument's state and save its data when it
 * finishes. A ValidationEvent handler merges the engine's own results into the same dictionary and
 * cancels the start unless the user accepts the shown form. Dispose releases the barrier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Shared.Database;
using System.Threading;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Synchronization;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;
using LanvaVan.Utils.Sequencer.Simulation;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using LanvaVan.Shared.ViewControllers;
using System.Windows.Forms;
using LanvaVan.Shared.Validation;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.MultiAutolabConfiguration
{
    /// <summary>
    /// Engine
    /// </summary>
    public sealed class MAMeasurementEngine : MeasurementEngine2, IDisposable
    {
        /// <summary>
        /// Set by the host; RealtimeViewsRequest copies its entries into each request's table.
        /// </summary>
        public static ViewElementTable ViewTable { private get; set; }
        /// <summary>
        /// Control handed to each realtime views request as its Invoker.
        /// </summary>
        public static Control Invoker { private get; set; }

        /// <summary>
        /// Passed to ProcedureDescription.Load when an instrument's procedure is read from its
        /// file.
        /// </summary>
        public static ProcedureDescription.ConvertMethodDelegate ConvertMethod { internal get; set; }

        static MAMeasurementEngine()
        {
            // Default -1: the validation form stays visible until the user closes it.
            ValidationFormTimeOut = -1;
        }


        /// <summary>
        /// Determines how long the validation form remains visible: &lt;0 = forever, 0 = don't display form at all, &gt;0 = milliseconds
        /// </summary>
        public static int ValidationFormTimeOut { get; set; }


        /// <summary>
        /// Called before the run only when no Renteria instance reports IsMeasuring, so plots of a
        /// measurement still running elsewhere are kept.
        /// </summary>
        public static Action ClearMeasurementPlots { get; set; }

        readonly ProcedureDescription _activeProcedure;

        public MAMeasurementEngine(ProcedureDescription activeProcedure)
        {
            // Rejects both a null description and one whose root command is not an
            // ExtendedSequence, even though the message mentions null only.
            if (activeProcedure == null || !(activeProcedure.ExecCommand is ExtendedSequence))
                throw new System.ArgumentException("Parameter cannot be null");

            this._activeProcedure = activeProcedure;
        }

        /// <summary>
        /// One participant per instrument taking part; Start removes a participant for each
        /// instrument whose procedure has no ExtendedSequence root.
        /// </summary>
        private System.Threading.Barrier _barrier;
        /// <summary>
        /// Fixed list of instruments for this run; every sequence handler finds its instrument by
        /// matching RunProcedure.ExecCommand against the sender.
        /// </summary>
        private List<MAInstrument> _selectedInstruments;

        public void Start(MAConfiguration configuration)
        {
            var validationResults = new Dictionary<string, SimulatedData>();
            // The "Configuration" entry also collects the memory footprint summed over all
            // instruments in the ValidationEvent handler.
            validationResults.Add("Configuration", configuration.Validate());

            foreach (var instrument in configuration.Instruments)
            {
                if (instrument.Selected)
                {
                    // Create untranslated instrument name
                    var instrumentDescription = string.IsNullOrEmpty(instrument.SelectedInstrument)
                        ? instrument.Name
                        : string.Format("{0} - {1}", instrument.Name, instrument.SelectedInstrument);

                    // Dictionary.Add throws if two selected instruments produce the same
                    // description.
                    validationResults.Add(instrumentDescription, instrument.Validate());
                }
            }
            // Only Error-level results stop the run here; warnings are shown later through the
            // ValidationEvent handler.
            bool nonrecoverableError = validationResults.SelectMany(pair => pair.Value.ResultInfoList)
                                                        .Any(result => result.Level == ResultInfo.ResultLevel.Error);
            if (nonrecoverableError)
            {
                ShowValidationResults(validationResults);
                return;
            }

            if (ClearMeasurementPlots != null)
            {
                bool isMeasuring = false;
                foreach (var autolab in TheRenteria.GetInstances())
                {
                    if (autolab.IsMeasuring)
                    {
                        isMeasuring = true;
                        break;
                    }
                }
                if (!isMeasuring)
                    ClearMeasurementPlots();
            }


            _selectedInstruments = new List<MAInstrument>();

            // Avoid crashes due to changind selection
            foreach (var instrument in configuration.Instruments)
            {
                // Selected instruments that are not Idle are left out, so an instrument already
                // measuring or paused is not started a second time.
                if (instrument.Selected && instrument.State == MAMeasuringState.Idle)
                {
                    _selectedInstruments.Add(instrument);
                }
            }

            // Sized to the full list first; the loop below shrinks it for instruments that cannot
            // take part.
            _barrier = new System.Threading.Barrier(_selectedInstruments.Count);

            // Keep a local variable since the TheRenteria.DefaultInstance gets touched
            var originalAutolab = TheRenteria.DefaultInstance;
            try
            {
                foreach (var instrument in _selectedInstruments)
                {
                    // Loading and building the instrument reads TheRenteria.DefaultInstance, so it
                    // is pointed at each instrument in turn and restored in the finally block.
                    TheRenteria.DefaultInstance = TheRenteria.GetInstance(instrument.SelectedInstrument);

                    // Cleared before loading, so a failed load cannot leave the procedure from an
                    // earlier run in place.
                    instrument.RunProcedure = null;

                    // Load procedure
                    if (instrument.UseActiveProcedure)
                    {
                        // A clone gives each instrument its own command tree, so event handlers
                        // and resets never touch the active procedure or another instrument's
                        // commands.
                        instrument.RunProcedure = new ProcedureDescription(ExecCommandBase.Clone(_activeProcedure.ExecCommand));
                    }
                    else
                    {
                        instrument.RunProcedure = ProcedureDescription.Load(instrument.Procedure, true, MAMeasurementEngine.ConvertMethod, null);
                    }

                    // Only realtime updates on Extended Sequences
                    var root = instrument.RunProcedure.ExecCommand as ExtendedSequence;
                    if (root != null)
                    {
                        // Read back by MARealtimeBehavior.Attach to find the instance and to title
                        // its display.
                        root.Instrument = instrument.SelectedInstrument;
                        root.InstrumentDescription = instrument.Description;
                        root.RealtimeBehaviorDescriptors.Add(MARealtimeBehavior.Descriptor);

                        // Runs once per sequence as it starts: plot settings are merged in, then
                        // SignalAndWait blocks until every participant has arrived, and only then
                        // is the time stamper reset, so all instruments share a common time zero.
                        root.Starting += (s, e) =>
                        {
                            MAInstrument inst = _selectedInstruments.Find(m => m.RunProcedure.ExecCommand.Equals(s));
                            ExtendedSequence sequence = (ExtendedSequence)s;
                            if (sequence.GeneralSettingsTable == null)
                                sequence.GeneralSettingsTable = inst.PlotSettings;
                            else
                                sequence.GeneralSettingsTable.MergeWithTable(inst.PlotSettings);

                            _barrier.SignalAndWait();

                            TheRenteria.GetInstance(inst.SelectedInstrument).Connection.Ast.GetTimeStamper().StartAndReset();
                        };

                        // Maps the sequence's state onto the instrument: any finished state gives
                        // Idle, Paused gives Paused, and every other state gives Measuring.
                        root.CommandStateChanged += (s, e) =>
                        {
                            MAInstrument inst = _selectedInstruments.Find(m => m.RunProcedure.ExecCommand.Equals(s));
                            if (CommandStateHelper.IsFinished(e.CommandState))
                                inst.State = MAMeasuringState.Idle;
                            else if (e.CommandState == CommandState.Paused)
                                inst.State = MAMeasuringState.Paused;
                            else
                                inst.State = MAMeasuringState.Measuring;
                        };

                        // The lock makes instruments that finish at the same time create their
                        // unique file name and save one after another instead of interleaved.
                        root.Finished += (s, e) =>
                        {
                            MAInstrument inst = _selectedInstruments.Find(m => m.RunProcedure.ExecCommand.Equals(s));

                            try
                            {
                                lock (this)
                                {
                                    if (inst.StoreInDatabase)
                                    {
                                        // Clear FileName: garanteur for new files to be saved instead of overhwritten
                                        inst.RunProcedure.FileName = null;
                                        // The name is created after FileName is set to null, so
                                        // the database does not reuse the previous run's file.
                                        inst.RunProcedure.FileName = DataDatabase.Instance.CreateUniqueFileName(inst.RunProcedure);
                                        ProcedureDescriptionDatabase.SaveProcedureDescription(inst.RunProcedure, inst.RunProcedure.FileName);
                                    }
                                    else
                                    {
                                        // In the file branch the data is synced before the unique
                                        // name is made from the instrument's Output path and the
                                        // file is written.
                                        inst.RunProcedure.Sync();
                                        inst.RunProcedure.FileName = FilePath.CreateUniqueFileName(inst.Output);
                                        ProcedureDescription.UnsafeLoader.Save(inst.RunProcedure, inst.RunProcedure.FileName);
                                    }
                                }
                            }
                            catch (UnauthorizedAccessException)
                            {
                                // Only access-denied errors are handled, with a message naming the
                                // output path; other exceptions leave the handler.
                                TopMostMessageBox.Show(string.Format(Resources.MAMeasurementEngine_ErrorWritingResults, inst.Output),
                                    Resources.Error,
                                    null);
                            }
                        };

                        // Syncs the procedure, then resets every command so no state from an
                        // earlier run carries into this one.
                        instrument.RunProcedure.Sync();

                        foreach (var command in CommandModel.CollectCommands<IExecCommand>(instrument.RunProcedure.ExecCommand))
                        {
                            command.Reset();
                        }

                        // Reset Barrier States for Syncs. Otherwise, they will be blocking for all measurements is done 
                        foreach (var command in CommandModel.CollectCommands<FHSoftSync>(instrument.RunProcedure.ExecCommand))
                        {
                            LanvaVan.Utils.Threading.Barrier.ResetBarrier(command.GroupName);
                        }

                        var measurementEngineInstrument = new MeasurementEngineInstrument();
                        measurementEngineInstrument.ProcedureDescriptions.Add(instrument.RunProcedure);
                        // DefaultInstance points at this instrument's instance here, so the engine
                        // entry gets the matching instrument.
                        measurementEngineInstrument.Instrument = TheRenteria.DefaultInstance.GetInstrument();

                        // Host view elements are copied only for keys the request does not already
                        // hold, so the request's own entries take precedence.
                        measurementEngineInstrument.RealtimeViewsRequest += (s, e) =>
                        {
                            // Filled by Main
                            e.Invoker = Invoker;
                            e.Connect = true;
                            foreach (var viewKey in ViewTable.Keys)
                            {
                                if (!e.ViewTable.ContainsKey(viewKey))
                                {
                                    e.ViewTable[viewKey] = ViewTable[viewKey];
                                }
                            }
                        };

                        Instruments.Add(measurementEngineInstrument);
                    }
                    else
                    {
                        // Such an instrument is not registered with the engine, and dropping its
                        // participant keeps the other sequences' SignalAndWait from waiting on it.
                        _barrier.RemoveParticipant();
                    }
                }
            }
            finally
            {
                // Restores the default instance even if loading or building a procedure throws.
                TheRenteria.DefaultInstance = originalAutolab;
            }

            // For each engine instrument, the serial shown in the UI picks the first validation
            // key containing it, for example "AUT1" matches "Cell1 - AUT1"; with no match the
            // serial becomes a new key.
            ValidationEvent += (s, e) =>
            {
                foreach (var engineInstrument in e.Results.Keys)
                {
                    string useForKey = TheRenteria.FindInstance(engineInstrument.Instrument).GetSerial().SerialUsedInUI;

                    var keys = from k in validationResults.Keys
                               where k.Contains(useForKey)
                               select k;

                    string key = (keys != null && keys.Count() > 0) ? keys.First() : useForKey;
                    if (validationResults.ContainsKey(key))
                    {
                        validationResults[key].ResultInfoList.AddRange(e.Results[engineInstrument].ResultInfoList);
                        // The engine's footprint replaces the instrument's entry, while the next
                        // lines add it to the configuration total.
                        validationResults[key].MemoryFootPrint = e.Results[engineInstrument].MemoryFootPrint;
                    }
                    else
                        validationResults.Add(key, e.Results[engineInstrument]);

                    if (validationResults.ContainsKey("Configuration"))
                        validationResults["Configuration"].MemoryFootPrint += e.Results[engineInstrument].MemoryFootPrint;
                }
                // Show is blocking
                e.Cancel = ShowValidationResults(validationResults);
            };

            this.Start(true);
        }

        /// <summary>
        /// Runs the form on the UI thread via Invoke and returns true to cancel. With no errors and
        /// no warnings it returns false without showing anything; otherwise it returns true unless
        /// the dialog ends with OK.
        /// </summary>
        private bool ShowValidationResults(Dictionary<string, SimulatedData> data)
        {
            Form main = EcoEnvironment.MainForm;

            return (bool)main.Invoke(
                   (Func<bool>)(() =>
                   {
                       var validationForm = new ValidationForm(ValidationFormTimeOut);
                       validationForm.Owner = main;

                       foreach (string key in data.Keys)
                       {
                           validationForm.AddValidationResults(key, data[key].ResultInfoList, data[key].MemoryFootPrint);
                       }

                       return validationForm.NrOfErrors + validationForm.NrOfWarnings > 0 &&
                              !(validationForm.ShowDialog() == System.Windows.Forms.DialogResult.OK);
                   }));
        }

        /// <summary>
        /// Setting the field to null makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_barrier != null)
            {
                _barrier.Dispose();
                _barrier = null;
            }
        }
    }
}
