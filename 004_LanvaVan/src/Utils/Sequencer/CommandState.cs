namespace LanvaVan.Utils.Sequencer
{
	///<summary>
	/// Describes the command state
	/// </summary>
	/// <related type="class">Command</related>
	public enum CommandState
	{
		/// <summary>
		/// The command state is initial 'Created'.
		/// </summary>
		Created,
		/// <summary>
		/// The command is running
		/// </summary>
		Running,
		/// <summary>
		/// The command is temporarily paused
		/// </summary>
		Paused,
		/// <summary>
		/// Set to 4 explicitly, so the value 3 is skipped; the states after it count on from here
		/// (Aborted is 5 through Done is 9).
		/// </summary>
		EmbeddedDone = 4,
		/// <summary>
		/// The command aborted
		/// </summary>
		Aborted,
		/// <summary>
		/// The command is stopped
		/// </summary>
		Stopped,
		/// <summary>
		/// The command is aborted (total) together with parent sequence (FinishMethod)
		/// </summary>
		TotalAborted,
		///<summary>
		/// The command is post processing after completed (after FinishMethod)
		/// </summary>
		PostProcessing,
		/// <summary>
		/// This command is done
		/// </summary>
		Done,

		/// <summary>
		/// The remaining values are fixed numbers with gaps, so their order here is not their
		/// numeric order.
		/// </summary>
		Emergency = 12,

		/// <summary>
		/// Timer states are grouped at 20 and 21, apart from the other states.
		/// </summary>
		TimerOverRun = 20,

		TimerError = 21,

		/// <summary>The command is starting (before Running)</summary>
		Starting = 22,

		/// <summary>The command is not ready yet (e.g. a record container before its sampler is set)</summary>
		NotReady = 23,

		/// <summary>The command is invalid; the simulator skips its post-validation</summary>
		Invalid = 24,
	}
}
