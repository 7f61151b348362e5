namespace LanvaVan.Renteria
{
	using System;
	using System.Timers;
	using LanvaVan.Utils;
	using LanvaVan.Renteria;

	/// <summary>
	/// The SequenceMonitor runs a timer that queries the state of the
	/// sequence it must monitor. If the state changed, the monitor
	/// invokes a SequenceMonitorEvent.
	/// </summary>
	public class SequenceMonitor : IDisposable
	{
		  /// <summary>
		  /// The timer is one-shot (AutoReset is false) and is restarted only at the end of each
		  /// elapsed handler. Polls therefore never overlap, and the interval runs from the end of
		  /// one check to the start of the next.
		  /// </summary>
		  private readonly System.Timers.Timer _stateTimer;
		  private bool bEnabled;
		  private readonly SequenceMonitorEventArgs _eventArgs = new SequenceMonitorEventArgs();
		  private SequenceState prevSequenceState = SequenceState.Unknown;
		  private int prevActiveHandle;
		  private int prevBackgroundHandle;
		  private int prevProcedure;
		  private bool _disposed;

		  public event SequenceMonitorEventHandler SequencePolled;
		  public event SequenceMonitorEventHandler FunctionHandlerChanged;
		  public event SequenceMonitorEventHandler EmbeddedProcedureChanged;
		  public event SequenceMonitorEventHandler SequenceStateChanged;

		  /// <summary>
		  /// intervalTime is in milliseconds, as System.Timers.Timer expects. Polling does not
		  /// begin until Enabled is set to true.
		  /// </summary>
		  public SequenceMonitor(HSequencer sequence, double intervalTime)
		  {
				//  Create a timer with given interval
				_stateTimer = new System.Timers.Timer(intervalTime);
				//  Disable timer
				_stateTimer.Enabled = false;
				//  Timer fires only one time
				//  (on each elapse is a new thread initialized!)
				_stateTimer.AutoReset = false;
				//  Register sequence object
				Sequence = sequence;
				IntervalTime = intervalTime;
				_stateTimer.Elapsed += StateTimer_Elapsed;
		  }

		  public SequenceMonitor(HSequencer sequence) : this(sequence, 500)
		  {
		  }

		  public bool Enabled
		  {
				get { return bEnabled; }
				set
				{
					  // Setting false only clears the flag. A tick that is already pending still
					  // fires, but the elapsed handler then neither polls nor restarts the timer.
					  bEnabled = value;
					  if (bEnabled)
							_stateTimer.Start();
				}
		  }
		  public double IntervalTime
		  {
				get { return _stateTimer.Interval; }
				set { _stateTimer.Interval = value; }
		  }
		  public HSequencer Sequence { get; set; }

		  private void StateTimer_Elapsed(object sender, ElapsedEventArgs e)
		  {
				//  Check for sequence state if enabled
				if (bEnabled)
					 CheckSequence();
				// The flag is checked again after the poll because an event subscriber may have
				// disabled the monitor while it ran. Restarting only here keeps at most one
				// pending tick.
				if (bEnabled)
					 _stateTimer.Start();
		  }

		  ///  <summary>
		  ///  Prepare eventArgs before starting the sequence
		  ///  </summary>
		  public void InitializeBeforeStart()
		  {
				// With the previous values reset to Unknown and 0, the first poll after a start
				// reports the current state and any non-zero handles as changes.
				prevSequenceState = SequenceState.Unknown;
				prevActiveHandle = 0;
				prevBackgroundHandle = 0;
				prevProcedure = 0;
		  }
		  private SequenceState GetSequenceState()
		  {
				// While the state reads Unknown, it is read up to 3 more times, 1 ms apart. If it
				// is still Unknown after that, Unknown is returned.
				int tryCounter = 3;
				SequenceState sequenceState = Sequence.SequenceState;
				while (sequenceState == SequenceState.Unknown)
				{
					 if (tryCounter-- == 0)
						  break;
					 System.Threading.Thread.Sleep(1);
					 sequenceState = Sequence.SequenceState;
				}
				return sequenceState;
		  }

		  ///  <summary>
		  ///  Check for changes in sequence state, and fire notification event if changed
		  ///  </summary>
		  private void CheckSequence()
		  {
				// The flags are collected first, so events fire only after all of _eventArgs is
				// updated. They fire in a fixed order: polled, handler, state, procedure.
				bool bsequencestate = false;
				bool bActiveHandlerChanged = false;
				bool backgroundHandlerChanged = false;
				bool bExecuteHandlers = false;
				bool procedureChanged = false;
				try
				{
					 //  Keep previous active handler
					 SequenceState objSequenceState = Sequence.SequenceState;
					 int sequenceActiveHandle = Sequence.ActiveFunctionHandlerHandle;
					 int sequenceBackgroundHandle = Sequence.ActiveBackgroundFunctionHandlerHandle;

					 //  Collect the running repeat-handlers of the sequence
					 System.Collections.Generic.List<LanvaVan.Renteria.FunctionHandlers.FunctionHandler> repeats = new System.Collections.Generic.List<LanvaVan.Renteria.FunctionHandlers.FunctionHandler>();
					 // Only repeat handlers that are executing right now are collected.
					 foreach (LanvaVan.Renteria.FunctionHandlers.FunctionHandler fh in Sequence.GetAllFunctionhandlers)
					 {
						  //  Check for repeat-handlers
						  if (fh is LanvaVan.Renteria.FunctionHandlers.FHRepeat && fh.IsExecuting)
								repeats.Add(fh);
					 }

					 //  Raise event if sequence state changed
					 if (objSequenceState != prevSequenceState)
					 {
						  // One args object is reused for every poll. Subscribers always get the
						  // same instance, and fields that did not change keep their last values.
						  prevSequenceState = _eventArgs.SequenceState = objSequenceState;
						  bsequencestate = true;
					 }

					 //  Raise event if function handler has changed
					 if (sequenceActiveHandle != prevActiveHandle)
					 {
						  //  Function Handler changed
						  _eventArgs.PreviousActiveFunctionHandler = _eventArgs.CurrentActiveFunctionHandler;

						  // Change detection compares handles, not handler objects. The previous
						  // handler object is saved before the new one is looked up.
						  prevActiveHandle = _eventArgs.ActiveFunctionHandlerHandle = sequenceActiveHandle;
						  //  Inform about new function handler object
						  
						  _eventArgs.CurrentActiveFunctionHandler = 
								Sequence.FindwithFunctionHandlerHandle(sequenceActiveHandle);

						  bActiveHandlerChanged = true;

						  // AND procedure changed
						  int procedure = Sequence.FindProcedurewithFunctionHandlerHandle(sequenceActiveHandle);
						  // The procedure is looked up only when the active handle changes. A
						  // procedure change without a handle change is not seen.
						  if (procedure != prevProcedure)
						  {
								_eventArgs.CurrentProcedure = procedure;
								_eventArgs.PreviousProcedure = prevProcedure;
								prevProcedure = procedure;

								procedureChanged = true;
						  }
					 }

					 //  Raise event if background function handler has changed
					 if (sequenceBackgroundHandle != prevBackgroundHandle)
					 {
						  //  Background Function Handler changed
						  _eventArgs.PreviousBackgroundFunctionHandler = _eventArgs.CurrentBackgroundFunctionHandler;

						  prevBackgroundHandle = _eventArgs.BackgroundFunctionHandlerHandle = sequenceBackgroundHandle;
						  //  Inform about new function handler object
						  
						  _eventArgs.CurrentBackgroundFunctionHandler =
								 Sequence.FindwithFunctionHandlerHandle(sequenceBackgroundHandle);

						  backgroundHandlerChanged = true;
					 }

					 //  Raise event if repeat handlers is running
					 if (repeats.Count > 0)
					 {
						  // While any repeat handler executes, FunctionHandlerChanged fires on
						  // every poll, even if no handle changed.
						  bExecuteHandlers = true;
						  // This list is replaced only when it is non-empty. Otherwise it keeps
						  // the list from an earlier poll.
						  _eventArgs.RunningRepeatHandlers = repeats;
					 }

					 //  Raise SequencePolled event
					 OnSequencePolled(_eventArgs);

					 //  Raise FunctionHandlerChanged event
					 // Also raised when background function handler has changed
					 if (bActiveHandlerChanged || backgroundHandlerChanged || bExecuteHandlers)
						  OnActiveFunctionhandlerChanged(_eventArgs);

					 //  Raise SequenceStateChanged event
					 if (bsequencestate)
						  OnSequenceStateChanged(_eventArgs);

					 //  Raise ProcedureChanged event
					 if (procedureChanged)
						  OnActiveProcedureChanged(_eventArgs);
				}
				catch (USBTimeoutException)
				{
					 //  A USB timeout is ignored here.
				}
				catch (AccessViolationException)
				{
					 //  If required, present the state to an external client
					 //  (e.g. the user interface)
					 _eventArgs.SequenceState = SequenceState.TotalAborted;
					 // prevSequenceState is left unchanged here. The next successful poll
					 // therefore reports the real state as a change if it differs from the last
					 // recorded one.
					 OnSequenceStateChanged(_eventArgs);
				}
				catch (Exception e)
				{
					 // Exceptions rethrown by the On... methods also end up in these catch blocks.
					 // A failing subscriber skips the remaining events of that poll but does not
					 // stop polling.
					 System.Console.WriteLine(e);
				}
		  }

		  /// <summary>
		  /// A subscriber's exception is traced and then rethrown to CheckSequence, which catches
		  /// it.
		  /// </summary>
		  protected void OnSequencePolled(SequenceMonitorEventArgs e)
		  {
				try
				{
					 if (SequencePolled != null)
						  SequencePolled(this, e);
				}
				catch (Exception ex)
				{
					 EcoTrace.TraceError("SequenceMonitor.SequencePolled: " + ex.Message, null, "OnSequencePolled");
					 throw ex;
				}
		  }

		  protected void OnActiveFunctionhandlerChanged(SequenceMonitorEventArgs e)
		  {
				try
				{
					 if (FunctionHandlerChanged != null)
						  FunctionHandlerChanged(this, e);
				}
				catch (Exception ex)
				{
					 EcoTrace.TraceError("SequenceMonitor." + "FunctionHandlerChanged" +
								": " + ex.StackTrace, null, "OnActiveFunctionhandlerChanged");
					 throw ex;
				}
		  }
		  protected void OnActiveProcedureChanged(SequenceMonitorEventArgs e)
		  {
				try
				{
					 if (EmbeddedProcedureChanged != null)
						  EmbeddedProcedureChanged(this, e);
				}
				catch (Exception ex)
				{
					 EcoTrace.TraceError("SequenceMonitor.ProcedureChanged: " + ex.StackTrace, null, "OnActiveProcedureChanged");
					 throw ex;
				}
		  }
		  protected void OnSequenceStateChanged(SequenceMonitorEventArgs e)
		  {
				try
				{
					 if (SequenceStateChanged != null)
						  SequenceStateChanged(this, e);
				}
				catch (Exception ex)
				{
					 EcoTrace.TraceError("SequenceMonitor.SequenceStateChanged: " + ex.Message, null, "OnSequenceStateChanged");
					 throw ex;
				}
		  }

		  #region IDisposable implementation

		  ~SequenceMonitor()
		  {
				Dispose(false);
		  }

		  public void Dispose()
		  {
				Dispose(true);
				GC.SuppressFinalize(this);
		  }

		  private void Dispose(bool disposing)
		  {
				if (!_disposed)
				{
					 if (disposing)
					 {
						  // unregister timer event and dispose timer
						  if (_stateTimer != null)
						  {
								_stateTimer.Elapsed -= StateTimer_Elapsed;
								_stateTimer.Dispose();
						  }
					 }
				}
				// The timer is unhooked and disposed only through Dispose(). The finalizer path
				// only sets the flag.
				_disposed = true;
		  }
		  #endregion
	}
}
