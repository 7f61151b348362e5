using System;
using System.ComponentModel;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer.Controllers;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// IExecCommands are commands which actually execute something.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public interface IExecCommand : ICommand, IRealtimeBehaviorSupport, ISimulatable
	{
		///<summary>Reserved for version 8.</summary>
		[Obsolete("To be removed", false)]
		ManualCommandCollection ManualCommands {get;}

		///<summary>Reserved for version 8.</summary>
		[Obsolete("To be removed", false)]
		ManualCommandCollection GetOrCreateManualCommands();

    /// <summary>Prepares this command to run. This method is called first by te ToSequenceOfExecCommands service </summary>
    void Prepare(object[] args);

    /// <summary>Starts the command</summary>
    void Start(object[] args);

		/// <summary>Starts the command</summary>
		void Start();

    /// <summary>
    /// Finishes the command after it has run; a sequence calls this on its subcommands in reverse
    /// order, after the Completing event.
    /// </summary>
    void Complete(object[] args);

	///<summary>Resets the execcommand to its iniital state ie. CommandState.Created</summary>
	void Reset();

    /// <summary>Gets the CommandState of this command</summary>
    CommandState CommandState{ get;}

    /// <summary>
    /// When true, Start may return before the command has finished, and the end is then seen
    /// through CommandStateChanged.
    /// </summary>
    bool AsyncStart{get;set;}

    /// <summary>
    /// Raised each time CommandState moves to a new state.
    /// </summary>
    event CommandStateChangeEventHandler CommandStateChanged;

    /// <summary>
    /// Stop ends the command in the Stopped state, while Abort ends it in the Aborted state.
    /// </summary>
    void Stop();
    void Abort();
    /// <summary>
    /// Aborts this command together with its parent sequence; the state is then TotalAborted.
    /// </summary>
    void AbortTotal();
    /// <summary>
    /// Hold pauses the command and Continue resumes it; a held command is in the Paused state.
    /// </summary>
    void Hold();
    void Continue();
    /// <summary>Gets the time stamp of this Command.</summary>
		DateTime TimeStamp{get;}
    /// <summary>Gets or sets the GeneralSettingsTable of this command. This table is obsolete
    /// and shall not be used anymore.</summary>
    GeneralSettingsTable GeneralSettingsTable{ get;set;}

    /// <summary>Gets or sets the parent sequence</summary>
    IExecCommand Parent{ get; set;}

    /// <summary>
    /// Gets or sets whether this exec command will be executed. 
    /// If set to false, this command will not be executed, just as if it didn't exist in the procedure.
    /// 
    /// </summary>
    bool Enabled{ get; set;}

  	/// <summary>
  	/// Tells whether this command will run; a command that is not Enabled is skipped as if it were
  	/// absent.
  	/// </summary>
  	bool WillBeExecuted();
  	void OnInternalDataChanged(object arg);
	/// <summary>
	/// The first gives an estimate of this command alone and the second an estimate of the whole
	/// run it heads.
	/// </summary>
	double GetEstimatedDuration();
	double GetTotalEstimatedDuration();
	}
}
