using System;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// An exception a command threw while it was set up, run or shut down.
	/// </summary>
	public class SequencerExceptionEventArgs : EventArgs
	{
		private readonly Exception _exception;
		private readonly IExecCommand _execCommand;

		public SequencerExceptionEventArgs(Exception exception, IExecCommand execCommand)
		{
			_exception = exception;
			_execCommand = execCommand;
		}

		public Exception Exception
		{
			get { return _exception; }
		}

		/// <summary>
		/// The command that threw; null when it is not known.
		/// </summary>
		public IExecCommand ExecCommand
		{
			get { return _execCommand; }
		}
	}
}
