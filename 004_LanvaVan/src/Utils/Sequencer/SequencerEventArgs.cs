using System;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Tells which command (or, for an instrument sequence, which procedure) has become active.
	/// </summary>
	public class SequencerEventArgs : EventArgs
	{
		private readonly IExecCommand _execCommand;
		private readonly int _procedureIndex;

		/// <summary>
		/// The command now running; null when none is.
		/// </summary>
		public SequencerEventArgs(IExecCommand execCommand)
		{
			_execCommand = execCommand;
		}

		/// <summary>
		/// The procedure of an instrument sequence now running.
		/// </summary>
		public SequencerEventArgs(int procedureIndex)
		{
			_procedureIndex = procedureIndex;
		}

		public IExecCommand ExecCommand
		{
			get { return _execCommand; }
		}

		public int ProcedureIndex
		{
			get { return _procedureIndex; }
		}
	}
}
