using System;
using System.ComponentModel;

namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// Summary description for ISequenceCommand.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public interface IExecSequence : IExecCommand, ISetupShutdown
  {
    /// <summary>This event occured if an activeCommand changes. (ie. a command is executed)</summary>
    event SequencerEventHandler ActiveCommandChanged;

    /// <summary>This event occured when the sequence is finished.</summary>
    event EventHandler Finished;

    /// <summary>
    /// Under normal circumstances this event is fired just before the sequence starts executing the subcommands 
    /// </summary>
    event EventHandler Starting;

    /// <summary>
    /// Under normal circumstances this event is fired just before the sequence is prepared (reverse order) 
    /// </summary>
    event EventHandler Preparing;
    /// <summary>The sequence is completing normally, this event shall be fired
    /// just before complete is called on the subcommands (reverser order)</summary>
    event EventHandler Completing;
    /// <summary>The sequence is completed normally, this event shall be fired 
    /// just after the events </summary>
    event EventHandler Completed;
    /// <summary>ExceptionOccured </summary>
    event SequencerExceptionEventHandler ExceptionOccured;
  }
}
