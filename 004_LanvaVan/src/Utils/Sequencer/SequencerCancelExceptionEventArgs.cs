using System;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Raised by the run engine before a command starts (Cancel skips it) and after it has
	/// finished (Exception is what it threw, if anything; Cancel set by a handler makes the engine
	/// go on instead of ending the run).
	/// </summary>
	public class SequencerCancelExceptionEventArgs : CancelExceptionEventArgs
	{
		private readonly IExecCommand _execCommand;

		public SequencerCancelExceptionEventArgs(IExecCommand execCommand)
		{
			_execCommand = execCommand;
		}

		public SequencerCancelExceptionEventArgs(IExecCommand execCommand, Exception exception)
			: this(execCommand)
		{
			Exception = exception;
		}

		public IExecCommand ExecCommand
		{
			get { return _execCommand; }
		}
	}
}
