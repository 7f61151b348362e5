/*
 * Flattens a tree of commands into an ordered run list of enabled executable commands, groups
 * consecutive function handlers into HSequencer batches bounded by instrument memory and ADC
 * limits, and hands both lists to a Sequencer that runs them on the caller's thread or on a thread
 * of its own. Hold, continue, stop and abort requests go to the sequencer's current HSequencer
 * when there is one, otherwise to the command it last reported as active. The sequencer's events
 * are subscribed in OnStart, re-raised as this command's own events, and unsubscribed in
 * Sequencer_Finished, which also releases queued HSequencer connections and clears the sequencer.
 * Started HSequencers are queued to keep their connections, and older ones are released when a new
 * batch would exceed the memory budget. Setup and Shutdown pass through to contained
 * ISetupShutdown commands and rethrow the innermost failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Windows.Threading;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// Command to handle sequenced cycles.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(ExpandableNullObjectConverter))]
  public class ExecCommandSequence : ExecCommandBase, IExecSequence, ISetupShutdown
  {
    #region Constants

    /// <summary>
    /// Fallback budget used by OnHSequencerPreparing when a batch reports a
    /// MaximumNumberOfDataPoints of 0.
    /// </summary>
    const int MaximumDatapoints = 300000; 

    #endregion Constants

    #region Member

    /// <summary>
    /// Event backing fields are NonSerialized so subscribers are not serialized with the command;
    /// ClearEvents sets them back to null.
    /// </summary>
    [NonSerialized]
    SequencerEventHandler activeCommandChanged;
    [NonSerialized]
    SequencerExceptionEventHandler exceptionOccured;
    [NonSerialized]
    SequencerCancelEventHandler commandBeforeStart;
    [NonSerialized]
    SequencerCancelEventHandler commandAfterFinished;

    /// <summary>
    /// Queue for high speed measurements 
    /// </summary>
    [NonSerialized]
    private Queue<HSequencer> _hSequencerQueue;

    ///<summary>
    ///Event HSequencerPreparing
    ///</summary>
    [NonSerialized()]
    private EventHandler _hSequencerPreparing;

    ///<summary>
    ///Event HSequencerStarting
    ///</summary>
    [NonSerialized()]
    private EventHandler _hSequencerStarting;

    #endregion Member

    #region Properties

    /// <summary>
    /// Built in OnStart unless SetMultiprocessSequencer assigned one beforehand; Sequencer_Finished
    /// resets it to null, so each run builds a new one.
    /// </summary>
    [NonSerialized]
    private Sequencer _sequencer = null;
    private Sequencer Sequencer
    {
      get
      {
        return _sequencer;
      }
      set
      {
        _sequencer = value;
      }
    }

    /// <summary>
    /// Set from ActiveCommandChanged; it is the target of hold, continue, stop and abort when no
    /// HSequencer is active.
    /// </summary>
    IExecCommand _currentCommand = null;
    public IExecCommand CurrentCommand
    {
      get
      {
        return _currentCommand;
      }
      set
      {
        _currentCommand = value;
      }
    }

    /// <summary>
    /// BuildSequence leaves out commands of type None but still recurses into them, so a nested
    /// sequence contributes only its enabled children to the run list.
    /// </summary>
    public override EnumCommandType Type
    {
      get
      {
        return EnumCommandType.None;
      }
    }

    #endregion Properties

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="ExecCommandSequence"/> class.
    /// </summary>
    public ExecCommandSequence()
      : this("")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecCommandSequence"/> class.
    /// </summary>
    /// <param name="text">Text to show in output.</param>
    public ExecCommandSequence(string text)
    {
      // The chained assignment gives all three properties the same fixed string.
      LocalizedText = Name = ViewDataID = "ExecCommandSequence";
      Text = text; 
    }

    /// <summary>
    /// Text stays empty from the chained constructor; the given collection replaces Commands
    /// afterwards.
    /// </summary>
    public ExecCommandSequence(CommandCollection commandCollection) : this()
    {
      this.Commands = commandCollection;
    }

    #endregion

    #region ExecCommandBase
    protected override void OnPrepare(object[] args)
    {
      // Preparing subscribers run before the base preparation.
      OnPreparing(EventArgs.Empty);

      base.OnPrepare(args);
    }

    protected override void OnStart(object[] args)
    {
      List<IExecCommand> sequenceToRun = new List<IExecCommand>();
      // The processor is looked up only when this is an ExtendedSequence; a null anywhere in the
      // chain falls back to USB_IF030. It sets the per-command memory figures used for batching.
      var processor = TheRenteria.FindInstance((this as ExtendedSequence)?.Instrument)?.Connection?.Ast.ProcessorType ?? ProcessorType.USB_IF030;
      // A copy is passed so the recursion never touches Commands itself.
      BuildSequence(new List<ICommand>(Commands), sequenceToRun);

      // Batches are computed from the flattened list; the overload swaps them for
      // Sequencer.Sequencers when a sequencer was preassigned.
      OnStart(args, sequenceToRun, BuildTimedSequence(sequenceToRun, processor: processor));
    }

    protected static bool IsEnabled(ICommand command)
    {
      // Anything that is not an IExecCommand counts as disabled, so BuildSequence also skips its
      // children.
      return (command is IExecCommand) ? (command as IExecCommand).WillBeExecuted() : false;
    }

    /// <summary>
    /// Depth-first, pre-order walk: an enabled parent of a type other than None is added before its
    /// children, a disabled command prunes its whole subtree, and commands carrying the Control
    /// flag are added without their children being flattened.
    /// </summary>
    public static void BuildSequence(List<ICommand> commands, List<IExecCommand> sequence)
    {
      // looking for all sequence commands and pick the function handlers which are going to execute.
      commands.ForEach((command) =>
      {
        if (ExecCommandSequence.IsEnabled(command))
        {
          if (command.Type != EnumCommandType.None && command is IExecCommand)
          {
            sequence.Add(command as IExecCommand);
          }

          // Bitwise test, so any type containing the Control bit stops the recursion.
          if ((command.Type & EnumCommandType.Control) == 0)
          {
            ExecCommandSequence.BuildSequence(
              new List<ICommand>(command.Commands),
              sequence);
          }
        }
      });
    }

    /// <summary>
    /// Creates a list of <see cref="HSequencer"/> objects with the given <paramref name="sequence"/> list.
    /// </summary>
    /// <param name="sequence">The item list to build the list.</param>
    /// <param name="breakBefore">The action executed before break.</param>
    /// <param name="bg">if set to <c>true</c> background measurement will be performed.</param>
    /// <param name="processor">The processor type.</param>
    public static List<HSequencer> BuildTimedSequence(
      List<IExecCommand> sequence, 
      Action<IExecCommand> breakBefore = null,
      bool bg = false,
      ProcessorType processor = ProcessorType.USB_IF030)
    {
      // Walks the run list in order, collecting consecutive FunctionHandlers into the current
      // batch; any other command closes it. A batch also closes before a handler whose memory
      // would push the total over that handler's limit, whose ADC points would exceed the ADC
      // memory, or that would be the 16th ADC measurement. Example with a limit of 1000 and usages
      // 400, 500, 300: the third makes 1200, so batch one keeps the first two with
      // TotalMemoryUsage 900 and batch two starts at 300.
      List<HSequencer> sequences = new List<HSequencer>();
      // Only this first batch receives bg; batches created after a split use the parameterless
      // constructor.
      HSequencer timed = new HSequencer(bg);
      int totalMemoryUsage = 0;
      int totalAdcMemoryUsage = 0;
      // Counts ADC measurements in the current batch, so each one gets a number starting at 1.
      byte softreg = 0;      

      sequence.ForEach((command) =>
        {
          if (command is FunctionHandler)
          {
            int commandMemoryUsage = 0;
            var sim = command as ISimulatable;
            if (sim != null)
            {
              var fhSim = sim.GetSimulator() as SimFHSimulatorBase;
              if (fhSim != null)
              {
                // Usage and limit both depend on the processor type.
                commandMemoryUsage = fhSim.GetInstrumentMemoryUsage(processor);
                totalMemoryUsage += commandMemoryUsage;

                int maxPoints = fhSim.GetMaxDatapoints(processor);

                // The total already includes this handler, so it is the one that moves to the next
                // batch.
                if (totalMemoryUsage > maxPoints)
                {
                  EcoTrace.TraceVerbose(string.Format("Add total: {0} number of data points: {1}", totalMemoryUsage, maxPoints));

                  // The callback receives the command that will open the new batch, before the
                  // split happens.
                  if (breakBefore != null)
                    breakBefore(command);

                  // This handler's share is subtracted because it belongs to the next batch.
                  timed.TotalMemoryUsage = totalMemoryUsage - commandMemoryUsage;

                  TrimHSequencer(timed);
                  // A batch can be empty here, for example when the very first handler alone
                  // exceeds its limit or trimming removed only holds; empty batches are dropped.
                  if (timed.FunctionHandlers.Count > 0)
                  {                    
                    sequences.Add(timed);
                  }

                  timed = new HSequencer();
                  // The new batch's running total starts with the handler that caused the split.
                  totalMemoryUsage = commandMemoryUsage;
                  totalAdcMemoryUsage = 0;
                  softreg = 0;
                }

                // Keeps the smallest limit among the batch's handlers; after a split this applies
                // to the new batch.
                if (maxPoints < timed.MaximumNumberOfDataPoints)
                {
                  timed.MaximumNumberOfDataPoints = maxPoints;
                  EcoTrace.TraceVerbose(string.Format("Maximum number of data points: {0}", maxPoints));
                }
              }

              // instruments of ADC can have 2 ADCs which means different softreg
              // rule currently is that different softregs cause splitting instead of taking seperate softreg to list for execution as HSequencer list
              var hs = command as IHighSpeedMeasurement;
              if (hs != null)
              {
                if (hs.HighSpeedAdc != null)
                {
                  // ADC points accumulate separately from instrument memory.
                  totalAdcMemoryUsage += hs.CalculatedNrOfPoints;
                  softreg++;
                  // With softreg capped at 15, a batch holds at most 15 ADC measurements; the 16th
                  // starts a new batch. A memory split above has already reset softreg to 0, so
                  // this check then sees 1.
                  if (totalAdcMemoryUsage > hs.HighSpeedAdc.MaxPointsMemory
                    || softreg > 15)
                  {
                    if (breakBefore != null)
                      breakBefore(command);

                    // commandMemoryUsage is 0 when the command had no FH simulator, so nothing is
                    // subtracted in that case.
                    timed.TotalMemoryUsage = totalMemoryUsage - commandMemoryUsage;

                    TrimHSequencer(timed);
                    if (timed.FunctionHandlers.Count > 0)
                    {
                      sequences.Add(timed);
                    }

                    timed = new HSequencer();
                    totalMemoryUsage = commandMemoryUsage;
                    // The new batch starts with this measurement's points and softreg 1.
                    totalAdcMemoryUsage = hs.CalculatedNrOfPoints;
                    softreg = 1;
                  }
                  // Each ADC measurement gets its position, 1 to 15, within its batch.
                  hs.SoftReg = softreg;
                }
              }
            }

            // Every FunctionHandler is added, whether or not it has a simulator.
            timed.FunctionHandlers.Add(command as FunctionHandler);
          }
          else
          {
            // A non-handler command closes a non-empty batch; consecutive non-handlers do nothing
            // further.
            if (timed.FunctionHandlers.Count > 0)
            {
              timed.TotalMemoryUsage = totalMemoryUsage;
              TrimHSequencer(timed);

              if (timed.FunctionHandlers.Count > 0)
              {
                EcoTrace.TraceVerbose(string.Format("Add sequence {0}", timed.MaximumNumberOfDataPoints));
                sequences.Add(timed);
              }

              timed = new HSequencer();
              totalMemoryUsage = 0;
              totalAdcMemoryUsage = 0;
              softreg = 0;
            }
          }
        });

      // Flushes the last batch, which is still open when the list ends with a handler.
      timed.TotalMemoryUsage = totalMemoryUsage;
      TrimHSequencer(timed);

      if (timed.FunctionHandlers.Count > 0)
      {
        EcoTrace.TraceVerbose(string.Format("Add sequence {0}", timed.MaximumNumberOfDataPoints));
        sequences.Add(timed);
      }

      return sequences;
    }

    /// <summary>
    /// Removes unneeded FHHold instances from the specified sequanecer.
    /// </summary>
    /// <param name="sequencer">The sequencer.</param>
    private static void TrimHSequencer(HSequencer sequencer)
    {
      // Removes leading and trailing FHHold handlers that have no pre or post get/set values and
      // keeps holds in between. Example: [Hold, Meas, Hold, Meas, Hold] becomes [Meas, Hold,
      // Meas]. If every entry is such a hold, both scans cover them all and the batch ends up
      // empty, which callers check. The Contains test stops a hold seen by both scans from being
      // listed twice.
      List<FunctionHandler> holdList = new List<FunctionHandler>();

      for (int i = 0; 
        i < sequencer.FunctionHandlers.Count
        && sequencer.FunctionHandlers[i] is FHHold
        && (sequencer.FunctionHandlers[i].PreGetSetValues == null || sequencer.FunctionHandlers[i].PreGetSetValues.Count == 0)
        && (sequencer.FunctionHandlers[i].PostGetSetValues == null || sequencer.FunctionHandlers[i].PostGetSetValues.Count == 0); i++)
      {
        if ( !holdList.Contains(sequencer.FunctionHandlers[i]) )
          holdList.Add(sequencer.FunctionHandlers[i]); 
      }
      
      // The same scan run backwards from the end, stopping at the first handler that is not a
      // plain hold.
      for (int i = sequencer.FunctionHandlers.Count - 1; i >= 0  // trim end of sequence
        && sequencer.FunctionHandlers[i] is FHHold
        && (sequencer.FunctionHandlers[i].PreGetSetValues == null || sequencer.FunctionHandlers[i].PreGetSetValues.Count == 0)
        && (sequencer.FunctionHandlers[i].PostGetSetValues == null || sequencer.FunctionHandlers[i].PostGetSetValues.Count == 0); i--)
      {
        if (!holdList.Contains(sequencer.FunctionHandlers[i]))
          holdList.Add(sequencer.FunctionHandlers[i]);
      }

      // Removed holds are marked as not running in a sequence.
      holdList.ForEach((fh) => 
        {
          (fh as FHHold).RunsInSequence = false;
          sequencer.FunctionHandlers.Remove(fh);
        });

      // mark FH Holds which are running within a sequence for simulation only
      sequencer.FunctionHandlers.ForEach( fh => 
        {
          if (fh is FHHold)
            (fh as FHHold).RunsInSequence = true;
        });
    }

    /// <summary>
    /// Runs the prepared lists: waits out a pause, subscribes to batch and sequencer events, then
    /// starts the sequencer synchronously or on a new thread.
    /// </summary>
    protected void OnStart(object[] args, List<IExecCommand> sequenceToRun, List<HSequencer> hSequencers)
    {
      OnStarting(EventArgs.Empty);

      // A preassigned sequencer brings its own batches, so event handlers are attached to the ones
      // it will actually run.
      if (this.Sequencer != null)
      {
        hSequencers = this.Sequencer.Sequencers;
      }

      // Blocks the caller, polling every 50 ms, while this command is paused.
      while (this.CommandState == CommandState.Paused)
      {
        Thread.Sleep(50);
      }

      // A command that was finished, for example aborted, during the wait returns without
      // subscribing or starting anything.
      if (CommandStateHelper.IsFinished(this.CommandState))
      {
        return;
      }

      // Nested sequences report their batch events to this instance, which either handles them or
      // forwards them upward; see OnHSequencerPreparing.
      foreach (var c in sequenceToRun.OfType<ExecCommandSequence>())
      {
        c.HSequencerPreparing += new EventHandler(OnHSequencerPreparing);
        c.HSequencerStarting += new EventHandler(OnHSequencerStarting);
      }

      foreach (var h in hSequencers)
      {
        h.Preparing += new EventHandler(OnHSequencerPreparing);
        h.Starting += new EventHandler(OnHSequencerStarting);
      }

      // Only built here when no sequencer was preassigned.
      if (this.Sequencer == null)
      {
        this.Sequencer = new Sequencer(sequenceToRun, hSequencers);
      }

      // Sequencer_Finished removes these with newly created delegates, which compare equal because
      // target and method match.
      this.Sequencer.Finished += new EventHandler(Sequencer_Finished);
      this.Sequencer.ActiveCommandChanged += new SequencerEventHandler(Sequencer_ActiveCommandChanged);
      this.Sequencer.ExceptionOccured += new SequencerExceptionEventHandler(Sequencer_ExceptionOccured);

      this.Sequencer.CommandBeforeStart += new SequencerCancelEventHandler(Sequencer_CommandBeforeStart);
      this.Sequencer.CommandAfterFinished += new SequencerCancelEventHandler(Sequencer_CommandAfterFinished);

      base.OnStart(args);

      // With AsyncStart the call returns at once and the sequencer runs on its own thread.
      if (AsyncStart == true)
      {
        StartAsThread(args);
        return;
      }
      this.Sequencer.Start(args);
    }

    /// <summary>
    /// Assigns a Sequencer to this command. Used in parallel MultiprocessSequencer.
    /// </summary>
    /// <param name="seq"></param>
    public void SetMultiprocessSequencer(Sequencer seq)
    {
      // Has effect only when called before OnStart, which then uses this sequencer and its
      // batches.
      this.Sequencer = seq;
    }

    private void StartAsThread(object[] args)
    {
      // Args are stored on the sequencer before the thread starts.
      this.Sequencer.Args = args;
      var thread = new Thread(this.Sequencer.Start);
      // The thread name carries this command's Name, so it can be told apart when several
      // sequences run.
      thread.Name = String.Format("ExecCommSequencer[{0}]", Name);
      thread.Start();
    }

    /// <summary>
    /// Runs the full Prepare, Start, Complete cycle with empty args; with AsyncStart, Complete
    /// follows immediately after the thread is launched.
    /// </summary>
    protected override void OnStart()
    {
      object[] args = new object[] { };
      Prepare(args);
      Start(args);
      Complete(args);
    }

    protected override void OnComplete(object[] args)
    {
      // Completing subscribers run before the base completion and Completed subscribers after it.
      OnCompleting(EventArgs.Empty);

      base.OnComplete(args);

      OnCompleted(EventArgs.Empty);
    }

    /// <summary>
    /// Returns the batch of the current sequencer that contains the given function handler, or null
    /// for other commands or when no sequencer or batch list exists.
    /// </summary>
    protected HSequencer Find(IExecCommand command)
    {
      return (command != null
        && command is FunctionHandler
        && Sequencer != null
        && Sequencer.Sequencers != null) ?
        Sequencer.Sequencers.Find(h => h.FunctionHandlers.Contains(command as FunctionHandler)) : null;
    }

    protected override void OnHold()
    {
      if (Sequencer != null)
      {
        // Pausing the sequencer comes first, then the hold goes to the active batch or, failing
        // that, the current command.
        Sequencer.CommandState = CommandState.Paused;
        if (Sequencer.CurrentHSequencer != null)
        {
          Sequencer.CurrentHSequencer.Hold();
        }
        else if (CurrentCommand != null)
        {
          CurrentCommand.Hold();
        }
      }
      base.OnHold();
    }

    protected override void OnContinue()
    {
      // Acts only when the sequencer is actually paused; otherwise only the base runs.
      if (Sequencer?.CommandState == CommandState.Paused)
      {
        Sequencer.CommandState = CommandState.Running;
        if (Sequencer.CurrentHSequencer != null)
        {
          Sequencer.CurrentHSequencer.Continue();
        }
        else if (CurrentCommand != null)
        {
          CurrentCommand.Continue();
        }
      }
      base.OnContinue();
    }

    protected override void OnStop()
    {
      // Stop only goes on to the active batch or the current command; the sequencer's state is
      // left unchanged.
      if (Sequencer != null)
      {
        if (Sequencer.CurrentHSequencer != null)
        {
          Sequencer.CurrentHSequencer.Stop();
        }
        else if (CurrentCommand != null)
        {
          CurrentCommand.Stop();
        }
      }
    }

    protected override void OnAbort()
    {
      if (Sequencer != null)
      {
        // The state is set first so Sequencer_Finished sees Aborted and copies it to this command.
        Sequencer.CommandState = CommandState.Aborted;
        if (Sequencer.CurrentHSequencer != null)
        {
          Sequencer.CurrentHSequencer.Abort();
        }
        else if (CurrentCommand != null)
        {
          CurrentCommand.Abort();
        }
      }
      base.OnAbort();
    }

    protected override void OnAbortTotal()
    {
      if (Sequencer != null)
      {
        // TotalAborted also makes Sequencer_ActiveCommandChanged abort any command that becomes
        // active afterwards.
        Sequencer.CommandState = CommandState.TotalAborted;
        if (Sequencer.CurrentHSequencer != null)
        {
          Sequencer.CurrentHSequencer.AbortTotal();
        }
        else if (CurrentCommand != null)
        {
          CurrentCommand.AbortTotal();
        }
      }
      base.OnAbortTotal();
    }

    public override void ClearEvents()
    {
      // After the base clears its own subscribers, the lifecycle and sequencer-forwarding events
      // declared here lose theirs.
      base.ClearEvents();
      finished = null;
      starting = null;
      preparing = null;
      completing = null;
      completed = null;
      exceptionOccured = null;
      activeCommandChanged = null;
      commandBeforeStart = null;
      commandAfterFinished = null;
    }
    #endregion ExecCommandBase

    #region EventHandling

    [NonSerialized]
    private EventHandler finished;
    /// <summary>
    /// Explicit accessors over a NonSerialized field keep subscribers out of serialization; the
    /// same pattern repeats for every event below.
    /// </summary>
    public event EventHandler Finished
    {
      add
      {
        finished += value;
      }
      remove
      {
        finished -= value;
      }
    }

    /// <summary>
    /// Raised through OnSequencerFinished when the sequencer finishes.
    /// </summary>
    protected void OnFinished(EventArgs e)
    {
      if (finished != null)
      {
        finished(this, e);
      }
    }


    [NonSerialized]
    private EventHandler starting;
    public event EventHandler Starting
    {
      add
      {
        starting += value;
      }
      remove
      {
        starting -= value;
      }
    }

    protected void OnStarting(EventArgs e)
    {
      if (starting != null)
      {
        starting(this, e);
      }
    }


    [NonSerialized]
    private EventHandler preparing;
    public event EventHandler Preparing
    {
      add
      {
        preparing += value;
      }
      remove
      {
        preparing -= value;
      }
    }

    protected void OnPreparing(EventArgs e)
    {
      if (preparing != null)
      {
        preparing(this, e);
      }
    }


    [NonSerialized]
    private EventHandler completing;
    public event EventHandler Completing
    {
      add
      {
        completing += value;
      }
      remove
      {
        completing -= value;
      }
    }

    protected void OnCompleting(EventArgs e)
    {
      if (completing != null)
      {
        completing(this, e);
      }
    }


    [NonSerialized]
    private EventHandler completed;
    public event EventHandler Completed
    {
      add
      {
        completed += value;
      }
      remove
      {
        completed -= value;
      }
    }

    protected void OnCompleted(EventArgs e)
    {
      if (completed != null)
      {
        completed(this, e);
      }
    }

    public event SequencerEventHandler ActiveCommandChanged
    {
      add
      {
        activeCommandChanged += value;
      }
      remove
      {
        activeCommandChanged -= value;
      }
    }

    protected void OnActiveCommandChanged(SequencerEventArgs e)
    {
      if (activeCommandChanged != null)
      {
        activeCommandChanged(this, e);
      }
    }

    public event SequencerExceptionEventHandler ExceptionOccured
    {
      add
      {
        exceptionOccured += value;
      }
      remove
      {
        exceptionOccured -= value;
      }
    }

    protected void OnExceptionOccured(SequencerExceptionEventArgs e)
    {
      if (exceptionOccured != null)
      {
        exceptionOccured(this, e);
      }
    }

    public event SequencerCancelEventHandler CommandBeforeStart
    {
      add
      {
        commandBeforeStart += value;
      }
      remove
      {
        commandBeforeStart -= value;
      }
    }

    protected void OnCommandBeforeStart(SequencerCancelExceptionEventArgs e)
    {
      if (commandBeforeStart != null)
      {
        commandBeforeStart(this, e);
      }
    }

    public event SequencerCancelEventHandler CommandAfterFinished
    {
      add
      {
        commandAfterFinished += value;
      }
      remove
      {
        commandAfterFinished -= value;
      }
    }

    protected void OnCommandAfterFinished(SequencerCancelExceptionEventArgs e)
    {
      if (commandAfterFinished != null)
      {
        commandAfterFinished(this, e);
      }
    }

    #endregion EventHandling

    #region Sequencer Events

    /// <summary>
    /// Virtual hook called while Sequencer is still set, so overrides can read it before it is
    /// cleared.
    /// </summary>
    protected virtual void OnSequencerFinished(EventArgs e)
    {
      OnFinished(e);
    }

    protected void Sequencer_Finished(object sender, EventArgs e)
    {
      // Unsubscribes first so no further sequencer events reach this instance during cleanup.
      this.Sequencer.Finished -= new EventHandler(Sequencer_Finished);
      this.Sequencer.ActiveCommandChanged -= new SequencerEventHandler(Sequencer_ActiveCommandChanged);
      this.Sequencer.ExceptionOccured -= new SequencerExceptionEventHandler(Sequencer_ExceptionOccured);
      this.Sequencer.CommandBeforeStart -= new SequencerCancelEventHandler(Sequencer_CommandBeforeStart);
      this.Sequencer.CommandAfterFinished -= new SequencerCancelEventHandler(Sequencer_CommandAfterFinished);

      // Only abort and emergency states carry over; a normal finish leaves this command's state to
      // the base.
      switch (this.Sequencer.CommandState)
      {
        case CommandState.Aborted:
        case CommandState.TotalAborted:
        case CommandState.Emergency:
          this.CommandState = this.Sequencer.CommandState;
          break;
      }

      // Mirrors the subscriptions made in OnStart, using the sequencer's command list and batch
      // list.
      foreach (var c in this.Sequencer.Commands.OfType<ExecCommandSequence>())
      {
        c.HSequencerPreparing -= new EventHandler(OnHSequencerPreparing);
        c.HSequencerStarting -= new EventHandler(OnHSequencerStarting);
      }

      foreach (var h in this.Sequencer.Sequencers)
      {
        h.Preparing -= new EventHandler(OnHSequencerPreparing);
        h.Starting -= new EventHandler(OnHSequencerStarting);
      }

      if (_hSequencerQueue != null)
      {
        // ToList takes a copy before every queued batch releases its connection; the queue is then
        // discarded.
        _hSequencerQueue.ToList().ForEach(hs => hs.ReleaseConnection());
        _hSequencerQueue = null;
      }

      OnSequencerFinished(e);

      // Cleared after Finished is raised, so subscribers still see the last command; the next
      // start builds a new sequencer.
      CurrentCommand = null;
      this.Sequencer = null;
    }

    private void Sequencer_ActiveCommandChanged(object sender, SequencerEventArgs e)
    {
      // After a total abort, a command that becomes active is aborted at once: its whole batch if
      // it belongs to one, otherwise the command itself.
      if (CurrentCommand == null && CommandState == CommandState.TotalAborted)
      {
        // Command wurde von einem Parallel/ConditionSequencer gesetzt der nicht der CurrentSequencer ist
        var h = Find(e.ExecCommand);
        if (h != null)
        {
          h.AbortTotal();
        }
        else if (e.ExecCommand != null)
        {
          e.ExecCommand.AbortTotal();
        }
      }

      // The command is recorded after any abort handling and then re-raised to subscribers.
      CurrentCommand = e.ExecCommand;
      OnActiveCommandChanged(e);
    }

    private void Sequencer_ExceptionOccured(object sender, SequencerExceptionEventArgs e)
    {
      OnExceptionOccured(e);
    }

    private void Sequencer_CommandBeforeStart(Object sender, SequencerCancelExceptionEventArgs e)
    {
      OnCommandBeforeStart(e);
    }

    private void Sequencer_CommandAfterFinished(object sender, SequencerCancelExceptionEventArgs e)
    {
      OnCommandAfterFinished(e);
    }

    #region HSequencer
    /// <summary>
    ///Occurs when the preparation of an HSequencer command is done.
    /// </summary>
    public event EventHandler HSequencerPreparing
    {
      add
      {
        this._hSequencerPreparing += value;
      }
      remove
      {
        this._hSequencerPreparing -= value;
      }
    }

    /// <summary>
    ///Raises the 'HSequencerPreparing' event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnHSequencerPreparing(object sender, EventArgs e)
    {
      // Without a subscriber this instance is the outermost sequence and manages the queue itself;
      // otherwise the event goes to the parent that subscribed in its OnStart. Oldest batches are
      // released until the queue and the new batch fit: with a budget of 1000, queue [400, 500]
      // and a new 300, 1200 is too much, 400 is released, and 800 fits.
      if (this._hSequencerPreparing == null)
      {
        var h = (HSequencer)sender;

        if (_hSequencerQueue != null && !_hSequencerQueue.Contains(h))
        {
          // A limit of 0 means none was set, so the constant applies.
          int maxDatapoints = (h.MaximumNumberOfDataPoints == 0) ? MaximumDatapoints : h.MaximumNumberOfDataPoints;

          EcoTrace.TraceVerbose(string.Format("Max number of points: {0}", maxDatapoints));
          while (_hSequencerQueue.Count > 0 && _hSequencerQueue.Sum(hs => hs.TotalMemoryUsage) + h.TotalMemoryUsage > maxDatapoints)
          {
            _hSequencerQueue.Dequeue().ReleaseConnection();
          }
        }
      }
      else
      {
        this._hSequencerPreparing(sender, e);
      }
    }

    /// <summary>
    ///Occurs when the start of an HSequencer command is done.
    /// </summary>
    public event EventHandler HSequencerStarting
    {
      add
      {
        this._hSequencerStarting += value;
      }
      remove
      {
        this._hSequencerStarting -= value;
      }
    }

    /// <summary>
    ///Raises the 'HSequencerStarting' event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnHSequencerStarting(object sender, EventArgs e)
    {
      // As with preparing, only the outermost sequence queues batches; nested ones forward to
      // their subscriber.
      if (this._hSequencerStarting == null)
      {
        var h = (HSequencer)sender;

        if (_hSequencerQueue == null)
        {
          // Created on the first batch start and discarded again in Sequencer_Finished.
          _hSequencerQueue = new Queue<HSequencer>();
        }

        // A batch already in the queue is neither referenced again nor queued twice.
        if (!_hSequencerQueue.Contains(h))
        {
          // Creates or references the batch's embedded object on the function call layer; the
          // reference is given up when the batch is dequeued or the sequence finishes.
          h.CreateOrAddRefEmbObject(h.ESequencer.FunctionCallLayer);
          _hSequencerQueue.Enqueue(h);
        }
      }
      else
      {
        this._hSequencerStarting(sender, e);
      }
    }

    #endregion HSequencer

    #endregion Sequencer Events

    #region Setup
    /// <summary>
    /// Commands that will not execute are skipped; items that are not IExecCommand are always set
    /// up. The first failure stops the loop, so later items are not set up.
    /// </summary>
    void ISetupShutdown.Setup()
    {
      foreach (ISetupShutdown setupItem in Commands.GetCommands<ISetupShutdown>())
      {
        try
        {
          if (setupItem is IExecCommand && (setupItem as IExecCommand).WillBeExecuted() == false)
            continue;

          setupItem.Setup();
        }
        catch (Exception ex)
        {
          // The innermost exception is reported and wrapped, so the original cause is not hidden
          // under wrapper layers.
          while (ex.InnerException != null)
            ex = ex.InnerException;

          OnExceptionOccured(new SequencerExceptionEventArgs(ex, setupItem as IExecCommand));

          throw new ApplicationException("Error occurred in setup of " + Text, ex);
        }
      }
    }

    /// <summary>
    /// Unlike Setup, every item is shut down whether or not it will execute; the first failure
    /// stops the loop.
    /// </summary>
    public virtual void Shutdown()
    {
      foreach (ISetupShutdown setupItem in Commands.GetCommands<ISetupShutdown>())
      {
        try
        {
          setupItem.Shutdown();
        }
        catch (Exception ex)
        {
          while (ex.InnerException != null)
            ex = ex.InnerException;

          OnExceptionOccured(new SequencerExceptionEventArgs(ex, setupItem as IExecCommand));

          throw new ApplicationException("Error occurred in shutdown of " + Text, ex);
        }
      }
    }
    #endregion
  }
}
