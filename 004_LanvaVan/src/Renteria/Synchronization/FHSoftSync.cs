/*
 * Soft synchronization done entirely on the host: handlers meet at a Barrier obtained for
 * GroupName and NrOfParticipants, optionally with a time limit. OnPrepare must run first, because
 * it creates the barrier, the cancel event and the lock object that every later step uses.
 * ActOnCommandInHold2 then runs Synchronize, which marks the handler started under the lock, waits
 * at the barrier and finishes with Done or Abort. A stop or abort arriving in OnCommandStateChange
 * uses the same lock to decide how to cancel. If Synchronize has started, the handler sets the
 * cancel event to wake the wait. Otherwise it marks itself cancelled, so Synchronize returns at
 * once, and removes its participant from the barrier.
 */
using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Threading;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.Synchronization
{
  [Serializable]
  public class FHSoftSync : FHHold, ISimulatable
  {
    #region Constructor

    public FHSoftSync()
    {
      Name = ViewDataID = LocalizedText = "FHSoftSync";

      CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfParticipants, "NrOfParticipants",
                                                   new ParameterObject(1), IParameterDirection.In));
      CommandParameters13.Add(new CommandParameter(ParameterNames.GroupName, "GroupName",
                                                   new ParameterObject(""), IParameterDirection.In));
      // The time limit is in seconds (unit "s"); it only applies when UseTimeLimit is true, which
      // defaults to false.
      CommandParameters13.Add(new CommandParameter(ParameterNames.TimeLimit, "TimeLimit",
                                                   new ParameterObject(30), IParameterDirection.In, "s"));
      CommandParameters13.Add(new CommandParameter(ParameterNames.UseTimeLimit, "UseTimeLimit",
                                                   new ParameterObject(false), IParameterDirection.In));
      CommandParameters13.Add(new CommandParameter(ParameterNames.AbortAfterTimeOut, "AbortAfterTimeOut",
                                                   new ParameterObject(false), IParameterDirection.In));

      CommandParameters13.SetParent(this);
    }

    #endregion

    #region Parameter Names

    public class ParameterNames
    {
      public const string NrOfParticipants = "NrOfParticipants";
      public const string GroupName = "GroupName";
      public const string TimeLimit = "TimeLimit";
      public const string UseTimeLimit = "UseTimeLimit";
      public const string AbortAfterTimeOut = "AbortAfterTimeOut";
    }

    #endregion

    #region members

    /// <summary>
    /// All runtime sync state is excluded from serialization and rebuilt on every OnPrepare.
    /// </summary>
    [NonSerialized]
    private Barrier _barrier;
    [NonSerialized]
    private System.Threading.ManualResetEvent _cancelEvent;
    [NonSerialized]
    private bool _cancelled;
    [NonSerialized]
    private bool _started;
    [NonSerialized]
    private object _syncLock;

    #endregion

    #region Properties

    public int NrOfParticipants
    {
      get { return CommandParameters13[ParameterNames.NrOfParticipants].ValueAsInt; }
      set { CommandParameters13[ParameterNames.NrOfParticipants].Value = value; }
    }

    public string GroupName
    {
      get { return CommandParameters13[ParameterNames.GroupName].ValueAsString; }
      set { CommandParameters13[ParameterNames.GroupName].Value = value; }
    }

    public int TimeLimit
    {
      get { return CommandParameters13[ParameterNames.TimeLimit].ValueAsInt; }
      set { CommandParameters13[ParameterNames.TimeLimit].Value = value; }
    }

    [System.ComponentModel.TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
    public bool UseTimeLimit
    {
      get
      {
        return CommandParameters13[ParameterNames.UseTimeLimit].ValueAsBoolean;
      }
      set { CommandParameters13[ParameterNames.UseTimeLimit].Value = value; }
    }

    [System.ComponentModel.TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
    public bool AbortAfterTimeOut
    {
      get { return CommandParameters13[ParameterNames.AbortAfterTimeOut].ValueAsBoolean; }
      set { CommandParameters13[ParameterNames.AbortAfterTimeOut].Value = value; }
    }

    #endregion

    #region protected methods

    public override void OnPrepare(object[] args)
    {
      // Each prepare gets a fresh barrier, event and lock and resets both flags, so a second run
      // does not see the previous run's cancellation.
      _barrier = Barrier.GetBarrier(GroupName, NrOfParticipants);
      _cancelEvent = new System.Threading.ManualResetEvent(false);
      _syncLock = new object();
      _cancelled = false;
      _started = false;

      base.OnPrepare(args);
    }

    protected override void OnCommandStateChange(CommandStateEventArgs e)
    {
      if (CommandStateHelper.IsStoppedOrAborted(e.CommandState))
      {
        // The lock pairs with the one in Synchronize, so _started and _cancelled are decided
        // atomically against the start check.
        lock (_syncLock)
        {
          if (_started)
          {
            // The waiter may already be blocked in SignalAndWait; setting the event releases it,
            // and _cancelled stops it from calling Done or Abort afterward.
            _cancelled = true;
            if (_cancelEvent != null)
              _cancelEvent.Set();
          }
          else
          {
            // Synchronize has not passed its check yet, so it will return early. The participant
            // is removed here because this handler will never signal the barrier.
            _cancelled = true;
            _barrier.RemoveParticipant();
          }
        }
      }

      base.OnCommandStateChange(e);
    }

    public override void ActOnCommandInHold2()
    {
      if (RunsInSequence)
      {
        // Inside a sequence the wait runs on a new thread, so this call returns while the thread
        // blocks at the barrier; outside a sequence the caller blocks.
        System.Threading.Thread thread = new System.Threading.Thread(this.Synchronize);
        thread.Start();
      }
      else
        Synchronize();
    }

    public override bool AlwaysNeedsEmbeddedObject
    {
      get { return false; }
    }


    #endregion

    #region private methods

    private void Synchronize()
    {
      lock (_syncLock)
      {
        // A stop that arrives before this point wins: the handler returns without touching the
        // barrier.
        if (_cancelled)
          return;
        _started = true;
      }

      if (UseTimeLimit)
      {
        // For example, TimeLimit 30 passes 30000 ms. Abort happens only when the wait returns
        // false and AbortAfterTimeOut is set; a timeout with AbortAfterTimeOut off still ends in
        // Done.
        if (_barrier.SignalAndWait(TimeLimit * 1000, _cancelEvent)
            || !AbortAfterTimeOut)
        {
          if (!_cancelled)
            Done();
        }
        else
        {
          if (!_cancelled)
            Abort();
        }
      }
      else
      {
        // Without a limit, the handler waits until the barrier releases or the cancel event is
        // set; the result is ignored, and only _cancelled decides whether Done is called.
        _barrier.SignalAndWait(_cancelEvent);

        if (!_cancelled)
          Done();
      }
    }

    #endregion

    #region ISimulatable Members

    public SimulatorBase GetSimulator()
    {
      return new LanvaVan.Renteria.Simulation.SimFHSoftSync(this);
    }

    #endregion
  }
}
