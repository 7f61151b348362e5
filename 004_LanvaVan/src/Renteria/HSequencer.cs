/*
 * Host-side timed sequence that keeps function handlers in lists, one list per procedure, and
 * drives an embedded sequencer through ESequencer. A run goes through Prepare, PreStart, Start,
 * PostStart and Complete, in the order Play shows. Prepare connects the embedded object, command
 * updaters and handlers, and creates the monitor and the finished event. PreStart pushes host
 * values to the embedded side, and Start blocks until the monitor reports a finished state.
 * PostStart pulls results back and Complete releases everything. Properties backed by embedded
 * values cache the last value read, so they still answer while disconnected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;


namespace LanvaVan.Renteria
{
    public class HSequencer : HObjectBase, IPrePostExecute, IPrepareWithFcl
    {
        /// <summary>
        /// The list index is the procedure number. The constructor always creates lists 0 and 1,
        /// and CreateProcEntryAndFill can append more.
        /// </summary>
        private List<List<FunctionHandler>> _allProcedures;
        private uint _timeStampEmbedded;
        private EmbeddedTimeStamp _timeStampReference;
        private bool _useEmbeddedValues = false;
        private SequenceState _state = SequenceState.Unknown;
        public int MaximumNumberOfDataPoints { get; set; } = 300000; // default

        public HSequencer()
            : this(false)
        {
        }

        public HSequencer(bool bg)
        {
            _allProcedures = new List<List<FunctionHandler>>();
            _allProcedures.Add(new List<FunctionHandler>());
            _allProcedures.Add(new List<FunctionHandler>());
            // A background sequencer selects list 0, any other selects list 1. FunctionHandlers
            // and the empty check in Start both follow this number.
            this.ProcedureNumber = bg == true ? 0 : 1;
        }

        private SequenceMonitor SequenceMonitor { get; set; }
        private ManualResetEvent SequenceFinishedEvent { get; set; }

        public List<FunctionHandler> FunctionHandlers
        {
            get
            {
                // Returns only the selected procedure's list; GetAllFunctionhandlers covers every
                // list.
                return _allProcedures[this.ProcedureNumber];
            }
        }

        /// <summary>
        /// Flattens all procedure lists in procedure order, list 0 first; most lifecycle loops walk
        /// this sequence.
        /// </summary>
        public IEnumerable<FunctionHandler> GetAllFunctionhandlers => from procedureList in _allProcedures from functionHandler in procedureList select functionHandler;

        public int ProcedureNumber { get; set; }

        public SequenceState SequenceState
        {
            get
            {
                // While connected, the embedded state is read and cached. Otherwise the last
                // cached value is returned, which starts as Unknown.
                if (this.IsConnected)
                {
                    _state = this.ESequencer.SequencerState;
                }
                return _state;
            }
        }

        public Int32 ActiveFunctionHandlerHandle
        {
            get
            {
                int handle = 0;
                // Returns 0 while disconnected; ActiveBackgroundFunctionHandlerHandle follows the
                // same rule.
                if (this.IsConnected)
                {
                    handle = this.ESequencer.ActiveEmbeddedFunctionHandlerHandle();
                }
                return handle;
            }
        }

        public Int32 ActiveBackgroundFunctionHandlerHandle
        {
            get
            {
                int handle = 0;
                if (this.IsConnected)
                {
                    handle = this.ESequencer.ActiveEmbeddedBackgroundFunctionHandlerHandle();
                }
                return handle;
            }
        }

        public Int32 TotalMemoryUsage { get; set; }

        public uint TimeStampEmbedded
        {
            get
            {
                // Same caching as SequenceState: the last value read while connected survives a
                // disconnect.
                if (this.IsConnected)
                {
                    _timeStampEmbedded = this.ESequencer.TimeStampEmbedded;
                }
                return _timeStampEmbedded;
            }
        }

        public EmbeddedTimeStamp TimeStampReference
        {
            get
            {
                if (this.IsConnected)
                {
                    // ESequencer.Start sets the reference. Before that it is null and TimeStamp
                    // returns default(DateTime).
                    _timeStampReference = this.ESequencer.TimeStampRefpoint;
                }
                return _timeStampReference;
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                if (this.TimeStampReference == null)
                    return default(DateTime);
                // The embedded time stamp is converted relative to the reference recorded when the
                // sequencer was started.
                return this.TimeStampReference.TimeToWindowsEx(this.TimeStampEmbedded);
            }
        }

        public bool IsFinished()
        {
            return IsFinished(this.SequenceState);
        }

        public static bool IsFinished(SequenceState state)
        {
            // Idle counts as finished together with the stop, abort and emergency states; Busy and
            // Unknown do not.
            if (state == SequenceState.Idle || state == SequenceState.Stopped || state == SequenceState.Aborted ||
                state == SequenceState.Emergency || state == SequenceState.TotalAborted)
            {
                return true;
            }
            return false;
        }

        public Int32 FindProcedurewithFunctionHandlerHandle(Int32 Handle)
        {
            Int32 i = 0;
            foreach (var l in _allProcedures)
            {
                // Returns the index of the first procedure that holds the handle. A handle found
                // in no list also yields 0, the same value as procedure 0.
                if (l.Any(fh => fh.IsWithFunctionHandlerHandle(Handle)))
                {
                    return i;
                }
                i++;
            }
            return 0;
        }

        public FunctionHandler FindwithFunctionHandlerHandle(Int32 Handle)
        {
            foreach (var functionHandler in this.GetAllFunctionhandlers)
            {
                try
                {
                    // Handlers that are not connected throw here and are skipped, so the search
                    // goes on. The method returns null when nothing matches.
                    if (functionHandler.IsWithFunctionHandlerHandle(Handle) == true)
                    {
                        return functionHandler;
                    }
                }
                catch (ApkExceptionEObjectNotConnected) { }
            }
            return null;
        }

        public void CreateProcEntryAndFill(List<FunctionHandler> functionHandlers)
        {
            // An empty last list is reused. On a new sequencer with lists 0 and 1 both empty, the
            // first call fills list 1; a second call appends list 2 and fills that.
            if (_allProcedures.Last().Count > 0)
            {
                _allProcedures.Add(new List<FunctionHandler>());
            }
            _allProcedures.Last().AddRange(functionHandlers);
            // Always reselects procedure 1, whatever list was just filled.
            this.ProcedureNumber = 1;
        }

        public void SetFcl(FunctionCallLayer fcl)
        {
            // Prepare uses this layer only while the sequencer is not connected; a connected
            // sequencer uses its own layer.
            this.Fcl = fcl;
        }

        private FunctionCallLayer Fcl { get; set; }


        /// <summary>
        /// Maps each executed handler's Handle to the handler. It is built in CreateSubComponents
        /// and cleared in ReleaseSubComponents.
        /// </summary>
        private Dictionary<Int32, FunctionHandler> FunctionHandlerTable { get; set; }

        [Browsable(false)]
        public ESequencer ESequencer
        {
            get
            {
                return (ESequencer)this.EObjectBase;
            }
        }

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            // The embedded sequencer is given the highest procedure index; with lists 0 to 2 it
            // receives 2.
            return new ESequencer(fcl, _allProcedures.Count - 1);
        }

        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            base.CreateSubComponents(fcl);
            FunctionHandlerTable = new Dictionary<Int32, FunctionHandler>();
            // Handlers are registered list by list so each one carries its procedure number.
            // Handlers that will not be executed are neither connected nor registered.
            for (int procedureNumber = 0; procedureNumber < _allProcedures.Count; procedureNumber++)
            {
                _allProcedures[procedureNumber].ForEach(fh =>
                {
                    if (fh.WillBeExecuted())
                    {
                        if (fh.CreateOrAddRefEmbObject(fcl) == 1) // ist dieser das erste mal angemeldet, dann rufe post creation auf.
                        {
                            fh.PostCreation13();
                        }

                        this.ESequencer.AddFunctionHandler(fh.EFunctionHandler, procedureNumber);
                        // Dictionary.Add throws ArgumentException if two executed handlers share a
                        // Handle value.
                        FunctionHandlerTable.Add(fh.Handle, fh);
                    }
                });
            }
        }

        protected override void ReleaseSubComponents()
        {
            // The table is still null if CreateSubComponents never ran.
            if (FunctionHandlerTable != null)
            {
                FunctionHandlerTable.Clear();
            }
            // Only executed handlers were connected, so only they are released, and this happens
            // before the base releases the sequencer itself.
            foreach (var functionHandler in this.GetAllFunctionhandlers)
            {
                if (functionHandler.WillBeExecuted())
                {
                    functionHandler.ReleaseConnection();
                }
            }
            base.ReleaseSubComponents();
        }

        public override void SyncEmbeddedToHost()
        {
            // Embedded to host runs the base first, then the handlers; SyncHostToEmbedded runs
            // them in the reverse order.
            base.SyncEmbeddedToHost();
            foreach (var functionHandler in this.GetAllFunctionhandlers)
            {
                if (functionHandler.WillBeExecuted())
                {
                    functionHandler.SyncEmbeddedToHost();
                }
            }
        }

        public override void SyncHostToEmbedded()
        {
            // cause the variables to be read
            uint ts = this.TimeStampEmbedded;
            // Reading these properties refreshes the cached time stamp fields while connected; the
            // local values themselves are not used.
            EmbeddedTimeStamp tsr = this.TimeStampReference;

            foreach (var functionHandler in this.GetAllFunctionhandlers)
            {
                if (functionHandler.WillBeExecuted())
                {
                    functionHandler.SyncHostToEmbedded();
                }
            }
            base.SyncHostToEmbedded();
        }

        private bool UseEmbeddedValues
        {
            get { return _useEmbeddedValues; }
            // The setter pushes the flag to every handler, whether it will be executed or not.
            set
            {
                _useEmbeddedValues = value;
                SetUseEmbeddedValues(_useEmbeddedValues);
            }
        }

        private void SetUseEmbeddedValues(bool useEmbeddedValues)
        {
            foreach (var functionHandler in this.GetAllFunctionhandlers)
            {
                functionHandler.UseEmbeddedValues = useEmbeddedValues;
            }
        }

        #region IPrePostExecute Members

        public bool PreStart()
        {
            FunctionCallLayer fcl = null;
            if (this.IsConnected)
            {
                fcl = this.ESequencer.FunctionCallLayer;
            }
            TheRenteria srt = TheRenteria.FindInstance(fcl);
            // Falls back to USB_IF030 when no instance matches, for example while disconnected with a
            // null layer.
            ProcessorType procType = srt == null ? ProcessorType.USB_IF030 : srt.Connection.Ast.ProcessorType;
            foreach (FunctionHandler functionHandler in this.GetAllFunctionhandlers)
            {
                // Every handler receives the processor type, even one that will not be executed.
                // Only executed handlers get PreStart.
                functionHandler.Processor = procType;
                if (functionHandler.WillBeExecuted() == true && functionHandler is IPrePostExecute)
                {
                    ((functionHandler as IPrePostExecute)).PreStart();
                }
            }

            if (this.IsConnected)
            {
                // Poll time is pushed to 0 for the sync and the flag switch, then popped. Push and
                // pop use the same IsConnected guard, so they stay paired.
                this.ESequencer.FunctionCallLayer.PushPollTime(0);
            }
            this.SyncHostToEmbedded();

            UseEmbeddedValues = true;

            if (this.IsConnected)
            {
                this.ESequencer.FunctionCallLayer.PopPollTime();
            }
            // Prepare created the monitor with 100, and it is changed to 50 here. SequenceMonitor
            // and SequenceFinishedEvent are null unless Prepare ran first.
            this.SequenceMonitor.IntervalTime = 50d;
            // Resetting the event makes the WaitOne in Start block until a finished state is
            // reported.
            SequenceFinishedEvent.Reset();
            return true;
        }

        public void Execute()
        {
            // Blocks the caller until the sequence reaches a finished state.
            this.Start();
        }

        public void PostStart()
        {
            if (this.IsConnected)
            {
                this.ESequencer.FunctionCallLayer.PushPollTime(0);
            }

            // Results are pulled back while UseEmbeddedValues is still true; only after that is
            // the flag cleared.
            this.SyncEmbeddedToHost();

            UseEmbeddedValues = false;

            if (this.IsConnected)
            {
                this.ESequencer.FunctionCallLayer.PopPollTime();
            }

            // Every handler receives the sequencer's reference time stamp before any handler's
            // PostStart runs.
            foreach (FunctionHandler functionHandler in this.GetAllFunctionhandlers)
            {
                functionHandler.UseTimeStampRefpoint(this.TimeStampReference);
            }
            foreach (FunctionHandler functionHandler in this.GetAllFunctionhandlers)
            {
                // Unlike PreStart, this reaches handlers whether or not they will be executed.
                if (functionHandler is IPrePostExecute)
                    (functionHandler as IPrePostExecute).PostStart();
            }
        }
        #endregion IPrePostExecute Members

        #region Events
        [NonSerialized()]
        private SequencerEventHandler _activeProcedureChanged;

        // Raised when the active procedure changes
        public event SequencerEventHandler ActiveProcedureChanged
        {
            add
            {
                _activeProcedureChanged += value;
            }
            remove
            {
                _activeProcedureChanged -= value;
            }
        }

        // OnActiveProcedureChanged raises the ActiveProcedureChanged event
        protected void OnActiveProcedureChanged(SequencerEventArgs e)
        {
            // SequenceMonitor_EmbeddedProcedureChanged raises this with the monitor's current
            // procedure.
            if (_activeProcedureChanged != null)
            {
                _activeProcedureChanged(this, e);
            }
        }

        [NonSerialized()]
        private SequencerEventHandler _activeCommandChanged;

        // Raised when the active command changes
        public event SequencerEventHandler ActiveCommandChanged
        {
            add
            {
                _activeCommandChanged += value;
            }
            remove
            {
                _activeCommandChanged -= value;
            }
        }

        // OnActiveCommandChanged raises the ActiveCommandChanged event
        protected void OnActiveCommandChanged(SequencerEventArgs e)
        {
            // SequenceMonitor_FunctionHandlerChanged raises this with the current active handler,
            // which may be null.
            if (_activeCommandChanged != null)
            {
                _activeCommandChanged(this, e);
            }
        }

        [NonSerialized()]
        private EventHandler _finished;

        // Raised when sequence finished
        /// <summary>
        /// Called when the sequence has finishd. Status = Idle, Aborted, TotalAborted, Stopped
        /// </summary>
        public event EventHandler Finished
        {
            add
            {
                _finished += value;
            }
            remove
            {
                _finished -= value;
            }
        }

        // OnFinished raises the Finished event
        protected void OnFinsihed()
        {
            // Play raises this only after Complete has released the connection.
            if (_finished != null)
            {
                _finished(this, EventArgs.Empty);
            }
        }

        [NonSerialized()]
        private EventHandler _starting;

        // Raised when sequence starting
        public event EventHandler Starting
        {
            add
            {
                _starting += value;
            }
            remove
            {
                _starting -= value;
            }
        }

        // OnStarting raises the Starting event
        protected void OnStarting()
        {
            if (_starting != null)
            {
                // Raised at the top of Start, before the monitor handlers are attached.
                _starting(this, EventArgs.Empty);
            }
        }

        [NonSerialized()]
        private EventHandler _started;
        // Raised when sequence starts
        public event EventHandler Started
        {
            add
            {
                _started += value;
            }
            remove
            {
                _started -= value;
            }
        }

        // OnStarted raises the Started event
        protected void OnStarted()
        {
            if (_started != null)
            {
                // Raised after the start command is sent and before Start begins waiting.
                _started(this, EventArgs.Empty);
            }
        }

        [NonSerialized()]
        private EventHandler _preparing;
        // Raised when sequence is being prepared
        public event EventHandler Preparing
        {
            add
            {
                _preparing += value;
            }
            remove
            {
                _preparing -= value;
            }
        }

        // OnPreparing raises the Preparing event
        protected void OnPreparing()
        {
            if (_preparing != null)
            {
                // Raised inside Prepare's try block, before the embedded object is created.
                _preparing(this, EventArgs.Empty);
            }
        }
        [NonSerialized()]
        private EventHandler _completing;
        // Raised when sequence is completing
        public event EventHandler Completing
        {
            add
            {
                _completing += value;
            }
            remove
            {
                _completing -= value;
            }
        }

        // OnCompleting raises the Completing event
        protected void OnCompleting()
        {
            if (_completing != null)
            {
                // Raised before the monitor is disposed and the handlers are completed.
                _completing(this, EventArgs.Empty);
            }
        }
        [NonSerialized()]
        private EventHandler _completed;
        // Raised when sequence completed
        public event EventHandler Completed
        {
            add
            {
                _completed += value;
            }
            remove
            {
                _completed -= value;
            }
        }

        // OnCompleted raises the Completed event
        protected void OnCompleted()
        {
            if (_completed != null)
            {
                // Raised last in Complete, after the connection has been released.
                _completed(this, EventArgs.Empty);
            }
        }
        #endregion Events



        public void Play()
        {
            // Each step relies on the previous one. PreStart needs the monitor and the event from
            // Prepare, and Start returns only once the sequence has finished.
            this.Prepare();

            this.PreStart();
            this.Start();
            this.PostStart(); // Synchronisiert die host seitigen daten, mit denen vom eingebetteten system
            this.Complete();
            this.OnFinsihed();
        }

        public void Prepare()
        {
            FunctionCallLayer fcl = this.Fcl;

            if (this.IsConnected)
            {
                fcl = this.ESequencer.FunctionCallLayer;
            }
            if (fcl == null)
            {
                // With no layer from SetFcl and no connection, there is nothing to create the
                // embedded object with.
                throw new ArgumentException("HSequencer.Prepare; fcl == null");
            }
            try
            {
                OnPreparing();

                // Creation runs with poll time 1, and the previous poll time is restored right
                // after.
                fcl.PushPollTime(1);
                this.CreateOrAddRefEmbObject(fcl);
                fcl.PopPollTime();

                // Updaters are collected and reset before the handlers are prepared.
                CreateCommandUpdaters();
                foreach (FunctionHandler functionHandler in this.GetAllFunctionhandlers)
                {
                    if (functionHandler.WillBeExecuted())
                    {
                        functionHandler.Prepare(new Object[0]);
                    }
                }
                // Both objects are replaced on every Prepare. The monitor starts with 100, which
                // PreStart changes to 50.
                this.SequenceMonitor = new SequenceMonitor(this, 100);
                SequenceFinishedEvent = new ManualResetEvent(false);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only COM errors are wrapped into ApkException; other exceptions pass through
                // unchanged.
                throw ApkException.CreateException("Timed sequence.Prepare", ex);
            }
        }



        private void Start()
        {
            OnStarting();

            this.SequenceMonitor.SequenceStateChanged += new SequenceMonitorEventHandler(SequenceMonitor_SequenceStateChanged);
            this.SequenceMonitor.FunctionHandlerChanged += new SequenceMonitorEventHandler(SequenceMonitor_FunctionHandlerChanged);
            this.SequenceMonitor.EmbeddedProcedureChanged += new SequenceMonitorEventHandler(SequenceMonitor_EmbeddedProcedureChanged);
            this.SequenceMonitor.InitializeBeforeStart();  // Hier muss der SequenceMonitor initialisiert werden. Dieser übernimmt die Sequenzüberwachung damit kein implizites Command mehr gestarter werden kann.
            this.SequenceMonitor.Enabled = true;

            try
            {
                // State is set to Busy first, even when there are no handlers to start.
                this.ESequencer.SetSequencerState(SequenceState.Busy);
                // Only the selected procedure's list is checked. When it is empty no start command
                // is sent, yet Start still waits for a finished state.
                if (this.FunctionHandlers.Count > 0)
                {
                    try
                    {
                        this.ESequencer.Start();
                    }
                    catch (USBTimeoutException) { }
                }
                OnStarted();
                // Blocks until SequenceMonitor_SequenceStateChanged sets the event.
                SequenceFinishedEvent.WaitOne();
            }
            finally
            {
                this.SequenceMonitor.Enabled = false;
                // Removing with a new delegate instance works because delegates for the same
                // method and target compare equal.
                this.SequenceMonitor.SequenceStateChanged -= new SequenceMonitorEventHandler(SequenceMonitor_SequenceStateChanged);
                this.SequenceMonitor.FunctionHandlerChanged -= new SequenceMonitorEventHandler(SequenceMonitor_FunctionHandlerChanged);
                this.SequenceMonitor.EmbeddedProcedureChanged -= new SequenceMonitorEventHandler(SequenceMonitor_EmbeddedProcedureChanged);
            }
        }



        private void SequenceMonitor_EmbeddedProcedureChanged(object sender, SequenceMonitorEventArgs e)
        {
            OnActiveProcedureChanged(new SequencerEventArgs(e.CurrentProcedure));
        }

        public void Complete()
        {
            OnCompleting();

            if (this.SequenceMonitor != null)
            {
                // The monitor is disposed and then set to null, so a second Complete skips this
                // block.
                this.SequenceMonitor.Dispose();
                this.SequenceMonitor = null;
            }
            foreach (FunctionHandler functionHandler in this.GetAllFunctionhandlers)
            {
                if (functionHandler.WillBeExecuted())
                {
                    functionHandler.Complete(new Object[0]);
                }
            }
            ReleaseCommandUpdaters();

            FunctionCallLayer fcl = null;
            // The layer is captured before ReleaseConnection, so the pop below works on the same
            // layer as this push even after the disconnect.
            if (this.IsConnected)
            {
                fcl = this.ESequencer.FunctionCallLayer;
                fcl.PushPollTime(0);
            }

            this.ReleaseConnection();
            Thread.Sleep(2);

            if (fcl != null)
            {
                fcl.PopPollTime();
            }

            OnCompleted();
        }

        public void Stop()
        {
            // Stop, Abort, AbortTotal, Hold and Continue forward straight to the embedded
            // sequencer.
            this.ESequencer.Stop();
        }

        public void Abort()
        {
            this.ESequencer.Abort();
        }

        public void AbortTotal()
        {
            this.ESequencer.AbortTotal();
        }

        public void Hold()
        {
            this.ESequencer.Hold();
        }

        public void Continue()
        {
            this.ESequencer.Continue();
        }

        private void SequenceMonitor_SequenceStateChanged(object sender, SequenceMonitorEventArgs e)
        {
            // Any finished state releases the wait in Start; other states are ignored.
            if (IsFinished(e.SequenceState))
            {
                SequenceFinishedEvent.Set();
            }
        }

        private void SequenceMonitor_FunctionHandlerChanged(object sender, SequenceMonitorEventArgs e)
        {
            // The CommandState values are discarded. Each getter is called only so that it runs
            // for the previous, current and running repeat handlers before ActiveCommandChanged is
            // raised.
            if (e.PreviousActiveFunctionHandler != null)
                _ = e.PreviousActiveFunctionHandler.CommandState;
            if (e.PreviousBackgroundFunctionHandler != null)
                _ = e.PreviousBackgroundFunctionHandler.CommandState;
            if (e.CurrentActiveFunctionHandler != null)
                _ = e.CurrentActiveFunctionHandler.CommandState;
            if (e.CurrentBackgroundFunctionHandler != null)
                _ = e.CurrentBackgroundFunctionHandler.CommandState;
            if (e.RunningRepeatHandlers != null && e.RunningRepeatHandlers.Count > 0)
            {
                foreach (FunctionHandler fun in e.RunningRepeatHandlers)
                {
                    _ = fun.CommandState;
                }
            }
            OnActiveCommandChanged(new SequencerEventArgs(e.CurrentActiveFunctionHandler));
        }


        [NonSerialized()]
        private List<CommandUpdater> _updaters;

        public List<CommandUpdater> CommandUpdaters
        {
            get { return _updaters; }
            set { _updaters = value; }
        }

        private void CreateCommandUpdaters()
        {
            // The list is rebuilt on every Prepare, and handlers without an updater are skipped.
            CommandUpdaters = new List<CommandUpdater>();
            foreach (var functionHandler in this.GetAllFunctionhandlers)
            {
                if (functionHandler.CommandUpdater != null)
                {
                    functionHandler.CommandUpdater.Reset();
                    CommandUpdaters.Add(functionHandler.CommandUpdater);
                }
            }
        }

        private void ReleaseCommandUpdaters()
        {
            // Updaters are only dropped from the list, not reset here; CreateCommandUpdaters
            // resets them on the next Prepare.
            CommandUpdaters = null;
        }
    }
}
