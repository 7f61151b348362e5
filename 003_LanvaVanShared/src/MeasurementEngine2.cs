/*
 * Runs measurements on several instruments at once. Each MeasurementEngineInstrument holds an
 * instrument and its procedures. The engine can first simulate all of them in Validate and let
 * ValidationEvent subscribers cancel. It then starts one thread per instrument running Run, or
 * RunMultipleProcs when a background procedure is set. Each run signals its instrument's
 * WaitHandleFinished when it ends, whatever happened, and the task returned by Start waits on all
 * of these before moving State to Finished. Exceptions from sequences and runs are not thrown to
 * the caller; they are passed up as ExceptionOccured events from sequence to instrument to engine.
 */
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Shared.Commands;
using LanvaVan.Shared.ExperimentMonitor;
using LanvaVan.Shared.Validation;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;

namespace LanvaVan.Shared
{
    public class MeasurementEngine2
    {
        /// <summary>
        /// Starts as Idle, the enum's first member and so the default value; Start moves it through
        /// Validating and Busy to Finished.
        /// </summary>
        private MeasurementEngineState _state;

        public MeasurementEngineState State
        {
            get => _state;
            private set
            {
                
                // StateChanged is raised only when the value actually changes, so setting Finished
                // twice raises one event.
                var oldvalue = _state;
                _state = value;
                if(_state != oldvalue)
                    OnStateChanged(oldvalue, _state);

            }
        }
        /// <summary>
        /// Filled by the caller before Start; Start, Validate and Abort each iterate the list as it
        /// stands when they are called.
        /// </summary>
        public List<MeasurementEngineInstrument> Instruments { get; } 

        public MeasurementEngine2()
        {
            Instruments = new List<MeasurementEngineInstrument>();
        }

        public event ValueChangeEventHandler<MeasurementEngineState> StateChanged;

        private void OnStateChanged(MeasurementEngineState oldstate, MeasurementEngineState newstate)
        {
            if (StateChanged != null)
                StateChanged(this, new ValueChangeEventArgs<MeasurementEngineState>(oldstate, newstate));
        }

        /// <summary>
        /// Raised synchronously by Start after validation; a handler cancels the run by setting
        /// Cancel on the args.
        /// </summary>
        public event EventHandler<MeasurementEngineValidationEventArgs> ValidationEvent;

        private void OnValidationEvent( MeasurementEngineValidationEventArgs args)
        {
            if (ValidationEvent != null)
                ValidationEvent(this,args);
        }

        /// <summary>
        /// Receives exceptions forwarded from the instruments while Start has its handler attached,
        /// so it can be raised on an instrument's worker thread.
        /// </summary>
        public event ValueEventHandler<Exception> ExceptionOccured;
        protected void OnExceptionOccured(Exception ex)
        {
            if (ExceptionOccured != null)
                ExceptionOccured(this, new ValueEventArgs<Exception>(ex));
        }

        void instrument_ExceptionOccured(object sender, ValueEventArgs<Exception> e)
        {
            OnExceptionOccured(e.Value);
        }

        /// <summary>
        /// Blocks until every instrument has set its WaitHandleFinished, which both run methods do
        /// in their finally blocks, so a failed run still counts as finished. Only then are the
        /// forwarding handlers detached and State set to Finished.
        /// </summary>
        private void WaitForFinish(List<WaitHandle> threads)
        {
            WaitHandle.WaitAll(threads.ToArray());

            Parallel.ForEach(Instruments, (instrument) => 
            {
                instrument.ExceptionOccured -= new ValueEventHandler<Exception>(instrument_ExceptionOccured);
            });

            State = MeasurementEngineState.Finished;
        }

        /// <summary>
        /// Simulates all instruments in parallel; the concurrent dictionary lets worker threads add
        /// results without a lock. If one instrument object appears twice in Instruments, TryAdd
        /// keeps only one of its results.
        /// </summary>
        public IDictionary<MeasurementEngineInstrument, SimulatedData> Validate()
        {
            var results = new ConcurrentDictionary<MeasurementEngineInstrument, SimulatedData>();

            Parallel.ForEach(Instruments, (instrument) =>
            {
                var result = instrument.Validate();
                results.TryAdd(instrument, result);    
            });

            return results;
        }

        /// <summary>
        /// With doValidate, Validate runs on the calling thread before anything starts. If a
        /// handler vetoes, an already completed task is returned and State goes straight from
        /// Validating to Finished.
        /// </summary>
        public Task Start(bool doValidate = true)
        {
            if (doValidate)
            {
                State = MeasurementEngineState.Validating;

                var arg = new MeasurementEngineValidationEventArgs()
                {
                    Results = Validate(),
                    Cancel = false,
                };

                OnValidationEvent(arg);

                if (arg.Cancel)
                {
                    State = MeasurementEngineState.Finished;
                    return Task.FromResult(false);
                }
            }

            State = MeasurementEngineState.Busy;

            // One handle per instrument, collected before any thread starts, so the wait below
            // covers every instrument.
            var threads = new List<WaitHandle>();

            Instruments.ForEach((instrument) =>
            {
                threads.Add(instrument.WaitHandleFinished);

                var thread = new Thread(instrument.Run);
                // The handler is attached before thread.Start, so exceptions raised early in Run
                // still reach ExceptionOccured; WaitForFinish detaches it again.
                instrument.ExceptionOccured += new ValueEventHandler<Exception>(instrument_ExceptionOccured);
                thread.Start();

            });

            // Only the waiting runs on the thread pool; the instrument work runs on the threads
            // already started above.
            return Task.Run(() => 
            { 
                WaitForFinish(threads);
            });
        }

        /// <summary>
        /// Aborts every instrument's run and returns when each abort has been made; the end of
        /// the runs is reported through the task returned by Start.
        /// </summary>
        public void Abort()
        {
            // AbortTotal on each instrument sets its abort flag, so Run stops before its next
            // procedure, and it also aborts the procedure now running.
            Parallel.ForEach(Instruments, (instrument) => 
            {
                instrument.AbortTotal();
            });
        }

        public enum MeasurementEngineState
        {
            Idle,
            Validating,
            Busy,
            Finished
        }

        public class MeasurementEngineValidationEventArgs : EventArgs
        {
            public IDictionary<MeasurementEngineInstrument, SimulatedData> Results { get; set; }
            public bool Cancel { get; set; }
        }

        /// <summary>
        /// Holds one instrument and the procedures to run on it in order. Start runs Run on a
        /// dedicated thread; other threads follow its progress through WaitHandleFinished and
        /// ActiveProcedure.
        /// </summary>
        public class MeasurementEngineInstrument
        {
            public MeasurementEngineInstrument()
            {
                ProcedureDescriptions = new List<ProcedureDescription>();
                // Created unsignalled and set when a run ends; as an AutoResetEvent it goes back
                // to unsignalled once it releases a single wait.
                WaitHandleFinished = new AutoResetEvent(false);
                AbortTotalRequest = false;
            }

            private ProcedureDescription _procedureDescription;

            public AutoResetEvent WaitHandleFinished { get; }

            public Instrument Instrument { get; set; }

            public IList<ProcedureDescription> ProcedureDescriptions { get; }

            public ProcedureDescription BackgroundProcedure { get; set; }

            /// <summary>
            /// Set by AbortTotal from another thread and read by Run between procedures; each run
            /// clears it when it starts.
            /// </summary>
            private bool AbortTotalRequest { get; set; }

            /// <summary>
            /// The procedure now executing, or null outside a run; Abort acts on it.
            /// ActiveProcedureChanged fires only on an actual change.
            /// </summary>
            public ProcedureDescription ActiveProcedure
            {
                get { return _procedureDescription; }
                set
                {
                    if (value != _procedureDescription)
                    {
                        var oldvalue = _procedureDescription;
                        _procedureDescription = value;
                        OnActiveProcedureChanged(oldvalue, _procedureDescription);
                    }

                }
            }

            public event ValueChangeEventHandler<ProcedureDescription> ActiveProcedureChanged;

            private void OnActiveProcedureChanged(ProcedureDescription oldValue, ProcedureDescription newValue)
            {
                if (ActiveProcedureChanged != null)
                    ActiveProcedureChanged(this, new ValueChangeEventArgs<ProcedureDescription>(oldValue, newValue));
            }

            /// <summary>
            /// Raised once per procedure in Run before it starts. A handler fills ViewTable,
            /// Invoker and Dispatcher and sets Connect to have live views built for that procedure.
            /// </summary>
            public event EventHandler<MeasurementEngineInstrumentRealtimeViewsRequestArgs> RealtimeViewsRequest;

            private void OnRealtimeViewsRequest(MeasurementEngineInstrumentRealtimeViewsRequestArgs args)
            {
                if (RealtimeViewsRequest != null)
                    RealtimeViewsRequest(this, args);
            }

            public event ValueEventHandler<Exception> ExceptionOccured;
            protected void OnExceptionOccured(Exception ex)
            {
                if (ExceptionOccured != null)
                    ExceptionOccured(this, new ValueEventArgs<Exception>(ex));
            }

            /// <summary>
            /// Simulates every procedure of this instrument in list order into one SimulatedData,
            /// so later procedures are simulated against what earlier ones left there. It also
            /// stores memory figures on extended sequences and appends the instrument type check
            /// result.
            /// </summary>
            public SimulatedData Validate()
            {            
                var instance = TheRenteria.FindInstance(Instrument);


                // The simulation works on the result of SerializeHelper.Clone of the instance's
                // simulator, not on instance.Simulator itself.
                var simulator = SerializeHelper.Clone(instance.Simulator, StreamingContextStates.Clone, instance);

                var data = new SimulatedData();
                data.Add("Instrument", simulator);

                foreach (var pd in ProcedureDescriptions)
                {
                    var proc = new ProcedureSimulator(pd.ExecCommand);
                    proc.ValidateAndSimulate(data, true);

                    var sequencer = pd.ExecCommand as ExtendedSequence;

                    if (sequencer != null)
                    {
                        ulong freeP = 0;
                        ulong total = 0;
                        ulong usedBy = 0;
                        // Stores the system memory at validation time as the "before" values; Run
                        // and RunMultipleProcs fill the matching "after" values once each
                        // procedure ends.
                        CommandHelper.GetSystemMemoryInformation(out freeP, out total, out usedBy);
                        
                        sequencer.MemoryBeforeFree = freeP;
                        sequencer.MemoryBeforeUsedBy = usedBy;

                        // Footprint divided by 1024, e.g. 3072 gives 3. It is read after this
                        // procedure's simulation, so it covers everything simulated into data up
                        // to this point.
                        sequencer.MemoryEstimated = (data.MemoryFootPrint / 1024);
                    }
                }

                // A non-null result of the instrument type check is added to the simulation's
                // result messages.
                var validationinstrumentTypeResult = instance.CheckInstrumentType();
                if(validationinstrumentTypeResult != null)
                    data.ResultInfoList.Add(validationinstrumentTypeResult);

                return data;
            }

            /// <summary>
            /// Runs the background procedure alongside the listed procedures through one
            /// MultiProcessSequencer. The background one is added first, then each procedure, and
            /// each sequence is linked to the shared sequencer; only the first procedure's
            /// ExecCommand is started here. ActiveProcedure is updated from the sequencer's events
            /// rather than by a loop.
            /// </summary>
            public void RunMultipleProcs()
            {
                FunctionCallLayer fcl = null;
                TheRenteria instance = null;
                WaitHandleFinished.Reset();
                AbortTotalRequest = false;
                try
                {
                    if (Instrument != null)
                    {
                        instance = TheRenteria.FindInstance(Instrument);
                    }

                    if (instance != null)
                    {
                        instance.IsMeasuring = true;

                        // Without a connected device fcl stays null, and SetFcl is still called
                        // with null on every command that needs a layer.
                        if (instance.Connection != null && instance.Connection.IsConnected)
                        {
                            fcl = instance.Connection.Ast.Communication.FunctionCallLayer;
                        }
                    }

                    var multiseq = new MultiProcessSequencer();

                    // Must be added first: the event handler below treats sequencer index 0 as the
                    // background procedure.
                    CreateSequence(BackgroundProcedure, multiseq, true);
                    multiseq.Sequencers[0].ActiveProcedureChanged += MeasurementEngineInstrument_ActiveProcedureChanged;
                    var fclsBg = CommandModel.CollectCommands<IPrepareWithFcl>(
                        BackgroundProcedure.ExecCommand,
                        null,
                        null);
                    foreach (var f in fclsBg)
                        f.SetFcl(fcl);

                    foreach (var pd in ProcedureDescriptions)
                    {
                        pd.Activate(null);
                        var seq = pd.ExecCommand;
                        seq.AsyncStart = false;
                        // A copy of the command is stored on the procedure description before it
                        // runs.
                        pd.OriginalExecCommand = ExecCommandBase.Clone(seq);

                        // Every procedure's ExecCommand has to be an ExecCommandSequence here, or
                        // the next line throws and the whole run goes to the catch.
                        var exceptionSequencer = seq as ExecCommandSequence;
                        exceptionSequencer.ExceptionOccured += OnSequenceExceptionOccured;

                        CreateSequence(pd, multiseq);

                        var fcls = CommandModel.CollectCommands<IPrepareWithFcl>(seq, null, null);
                        foreach (var f in fcls) { f.SetFcl(fcl); }

                    }

                    var first = ProcedureDescriptions.FirstOrDefault();
                    var firstSequencer = first?.ExecCommand;
                    // AsyncStart was cleared on each sequence above, and the after-run memory
                    // readings below are taken once Start returns.
                    if (firstSequencer != null)
                        firstSequencer.Start();

                    foreach (var pd in ProcedureDescriptions)
                    {
                        var exceptionSequencer = pd.ExecCommand as ExecCommandSequence;
                        exceptionSequencer.ExceptionOccured -= OnSequenceExceptionOccured;

                        var sequence = pd.ExecCommand as ExtendedSequence;
                        if (sequence != null)
                        {
                            ulong freeP = 0;
                            ulong total = 0;
                            ulong usedBy = 0;
                            CommandHelper.GetSystemMemoryInformation(out freeP, out total, out usedBy);
                            sequence.MemoryAfterFree = freeP;
                            sequence.MemoryAfterUsedBy = usedBy;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is reported through ExceptionOccured instead of leaving the
                    // thread, since an unhandled exception on a Thread ends the process.
                    OnExceptionOccured(ex);
                }
                finally
                {
                    // Always clears IsMeasuring and signals the handle, so Start's wait also ends
                    // after a failure.
                    if(instance != null)
                        instance.IsMeasuring = false;
                    WaitHandleFinished.Set();
                }
            }

            /// <summary>
            /// Flattens the procedure's commands, builds their timed sequence for the connected
            /// processor type and adds both to the shared sequencer; bg marks the background
            /// procedure. Connection.Ast is read directly, so the instance must have a connection.
            /// </summary>
            private void CreateSequence(ProcedureDescription pd, MultiProcessSequencer seq, bool bg = false)
            {
                var execCommand = pd.ExecCommand;
                var commands = new List<IExecCommand>();
                // BuildSequence gets a new list holding the same commands, not the procedure's own
                // Commands list.
                ExecCommandSequence.BuildSequence(new List<ICommand>(execCommand.Commands), commands);

                ProcessorType procType = TheRenteria.FindInstance(this.Instrument).Connection.Ast.ProcessorType;

                seq.Add(commands, ExecCommandSequence.BuildTimedSequence(commands, null, bg, procType));

                (pd.ExecCommand as ExecCommandSequence)?.SetMultiprocessSequencer(seq);
            }


            void MeasurementEngineInstrument_ActiveProcedureChanged(object sender, SequencerEventArgs e)
            {
                // Index 0 is the background procedure, so it maps to null; index n maps to
                // ProcedureDescriptions[n - 1], e.g. index 2 selects the second procedure.
                if (e.ProcedureIndex != 0)
                {
                    ActiveProcedure = ProcedureDescriptions[e.ProcedureIndex - 1];
                }
                else
                {
                    ActiveProcedure = null;
                }
            }

            /// <summary>
            /// Runs the procedures one after another on this thread, unless a background procedure
            /// is set. Each procedure is prepared (label, live views, function call layer, Setup),
            /// started, shut down, and followed by a memory reading. The first exception ends the
            /// loop and is reported; the finally block releases views, clears IsMeasuring and sets
            /// WaitHandleFinished.
            /// </summary>
            public void Run()
            {
                if (BackgroundProcedure != null)
                {
                    RunMultipleProcs();
                    return;
                }
                ExperimentViewController expController = null;
                FunctionCallLayer fcl = null;
                TheRenteria instance = null;

                WaitHandleFinished.Reset();
                AbortTotalRequest = false;

                try
                {
                    if (Instrument != null)
                    {
                        instance = TheRenteria.FindInstance(Instrument);
                    }

                    if (instance != null)
                    {
                        instance.IsMeasuring = true;

                        if (instance.Connection != null && instance.Connection.IsConnected)
                        {
                            fcl = instance.Connection.Ast.Communication.FunctionCallLayer;
                        }
                    }

                    foreach (var pd in ProcedureDescriptions)
                    {
                        // Checked only between procedures. AbortTotal sets the flag and aborts the
                        // active procedure, so the loop ends instead of starting the next one; a
                        // plain Abort leaves the flag false, so the next procedure still runs.
                        if (AbortTotalRequest)
                            break;

                        pd.Activate(null);
                        ActiveProcedure = pd;

                        var seq = pd.ExecCommand;
                        var exceptionSequencer = seq as ExecCommandSequence;
                        exceptionSequencer.ExceptionOccured += OnSequenceExceptionOccured;

                        var sequence = seq as ExtendedSequence;

                        if (sequence != null && instance != null)
                        {
                            // Labels the sequence with the serial shown in the UI, and appends the
                            // module's display name in brackets when the main module is an HCba.
                            sequence.Instrument = instance.GetSerial().SerialUsedInUI;


                            var ppDevice = instance.GetMainElectrochemicalInterface().MainModule;

                            if (ppDevice is HCba)
                            {

                                sequence.Instrument += " (" +
                                   ((HCba)ppDevice).GetRenteriaModuleProperties().GetDisplayName() + ")";
                            }
                        }


                        seq.AsyncStart = false;
                        pd.OriginalExecCommand = ExecCommandBase.Clone(seq);

                        // Connect starts false, so no live views are built unless a
                        // RealtimeViewsRequest handler turns it on.
                        var args = new MeasurementEngineInstrumentRealtimeViewsRequestArgs
                        {
                            ViewTable = new ViewElementTable(),
                            Connect = false
                        };

                        OnRealtimeViewsRequest(args);

                        if (args.Connect)
                        {
                            // The previous procedure's controllers are released before new ones
                            // are made for this sequence; the last set is released in the finally
                            // block.
                            if (expController != null)
                                expController.ReleaseControllers();
                            expController = new ExperimentViewController(args.Invoker, args.Dispatcher, args.ViewTable);
                            expController.CreateControllers(seq as ExtendedSequence);
                        }

                        var fcls = CommandModel.CollectCommands<IPrepareWithFcl>(seq, null, null);
                        foreach (var f in fcls)
                        {
                            f.SetFcl(fcl);
                        }

                        // If Setup throws, Shutdown is still attempted with its own errors
                        // swallowed. The handler is then detached and the original exception is
                        // rethrown to the outer catch, which ends the loop.
                        try
                        {
                            if (seq is ISetupShutdown)
                                (seq as ISetupShutdown).Setup();
                        }
                        catch
                        {
                            try
                            {
                                (seq as ISetupShutdown).Shutdown();
                            }
                            catch
                            {
                            }
                            exceptionSequencer.ExceptionOccured -= OnSequenceExceptionOccured;
                            throw;
                        }

                        try
                        {
                            seq.Start();
                        }
                        finally
                        {
                            // Shutdown and detaching the handler also run when Start throws. The
                            // exception then goes to the outer catch.
                            try
                            {
                                if (seq is ISetupShutdown)
                                    (seq as ISetupShutdown).Shutdown();
                            }
                            finally
                            {
                                exceptionSequencer.ExceptionOccured -= OnSequenceExceptionOccured;
                            }
                        }

                        // Taken after Shutdown, as the counterpart of the "before" values stored
                        // in Validate.
                        var extsequence = pd.ExecCommand as ExtendedSequence;
                        if (extsequence != null)
                        {
                            ulong freeP = 0;
                            ulong total = 0;
                            ulong usedBy = 0;
                            CommandHelper.GetSystemMemoryInformation(out freeP, out total, out usedBy);
                            extsequence.MemoryAfterFree = freeP;
                            extsequence.MemoryAfterUsedBy = usedBy;
                        }
                    }
                    // Cleared once the loop ends without an exception, whether it ran to the end
                    // or stopped on the abort flag.
                    ActiveProcedure = null;
                }
                catch (Exception ex)
                {
                    OnExceptionOccured(ex);
                }
                finally
                {
                    if (expController != null)
                        expController.ReleaseControllers();

                    if (instance != null)
                    {
                        instance.IsMeasuring = false;
                    }
                    WaitHandleFinished.Set();
                }
            }


            /// <summary>
            /// Passes on errors a sequence reports through its event, so they reach the engine just
            /// as thrown exceptions do.
            /// </summary>
            private void OnSequenceExceptionOccured(object sender, SequencerExceptionEventArgs e)
            {
                OnExceptionOccured(e.Exception);
            }

            public void AbortTotal()
            {
                AbortTotalRequest = true;
                Abort();
            }

            /// <summary>
            /// Continue is called first and AbortTotal runs in finally, so the abort is sent even
            /// if Continue throws; with no active procedure nothing happens.
            /// </summary>
            public void Abort()
            {
                if (ActiveProcedure != null)
                {
                    try
                    {
                        ActiveProcedure.ExecCommand.Continue();
                    }
                    finally
                    {
                        ActiveProcedure.ExecCommand.AbortTotal();
                    }

                }
            }

            /// <summary>
            /// Filled by a RealtimeViewsRequest handler; ViewTable, Invoker and Dispatcher go to a
            /// new ExperimentViewController only when Connect is true.
            /// </summary>
            public class MeasurementEngineInstrumentRealtimeViewsRequestArgs : EventArgs
            {
                public ViewElementTable ViewTable { get; set; }

                public Control Invoker { get; set; }

                public Dispatcher Dispatcher { get; set; }

                public bool Connect { get; set; }
            }
        }
    }
}
