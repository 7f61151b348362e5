namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Groups of command states, as questions the run engine and the commands ask.
	/// </summary>
	public static class CommandStateHelper
	{
		/// <summary>
		/// True once a command has ended, whether it completed (Done) or was stopped, aborted or
		/// ended by an emergency.
		/// </summary>
		public static bool IsFinished(this CommandState state)
		{
			return state == CommandState.Done || state.IsStoppedOrAborted();
		}

		/// <summary>
		/// True when the command was ended by the user or an abort, not by completing.
		/// </summary>
		public static bool IsStoppedOrAborted(this CommandState state)
		{
			switch (state)
			{
				case CommandState.Stopped:
				case CommandState.Aborted:
				case CommandState.TotalAborted:
				case CommandState.Emergency:
					return true;
				default:
					return false;
			}
		}
	}
}
