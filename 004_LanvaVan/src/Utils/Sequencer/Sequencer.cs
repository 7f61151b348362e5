using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// The run engine of a sequence. It runs the flat command list that
	/// ExecCommandSequence.BuildSequence makes, in order, each through Prepare, Start and Complete;
	/// function handlers that BuildTimedSequence put into one instrument batch (HSequencer) run as
	/// that batch, once, when the first of them comes up. Start blocks until the run has ended;
	/// ExecCommandSequence gives it a thread of its own when the sequence starts asynchronously.
	/// Hold, Continue, Stop and Abort come from other threads: Paused makes the engine wait before
	/// the next command, Aborted, TotalAborted and Emergency end the run.
	/// </summary>
	public class Sequencer
	{
		private readonly List<IExecCommand> _commands;
		private readonly List<HSequencer> _sequencers;
		private volatile CommandState _state = CommandState.Created;
		private volatile HSequencer _currentHSequencer;
		private object[] _args = new object[0];

		public Sequencer(List<IExecCommand> commands, List<HSequencer> sequencers)
		{
			_commands = commands ?? new List<IExecCommand>();
			_sequencers = sequencers ?? new List<HSequencer>();
		}

		#region Properties

		/// <summary>
		/// The commands to run, in order.
		/// </summary>
		public List<IExecCommand> Commands
		{
			get { return _commands; }
		}

		/// <summary>
		/// The instrument batches some of the commands belong to.
		/// </summary>
		public List<HSequencer> Sequencers
		{
			get { return _sequencers; }
		}

		/// <summary>
		/// The batch running now, or null while a single command runs or nothing does.
		/// </summary>
		public HSequencer CurrentHSequencer
		{
			get { return _currentHSequencer; }
		}

		public CommandState CommandState
		{
			get { return _state; }
			set { _state = value; }
		}

		/// <summary>
		/// The arguments the parameterless Start passes to the commands.
		/// </summary>
		public object[] Args
		{
			get { return _args; }
			set { _args = value; }
		}

		#endregion

		#region Run

		/// <summary>
		/// Runs with Args; this is the form a thread can start.
		/// </summary>
		public void Start()
		{
			Start(Args);
		}

		public void Start(object[] args)
		{
			Args = args;
			// An abort that came before the start leaves the run empty; a hold keeps it waiting.
			if (!IsEnded && CommandState != CommandState.Paused)
				CommandState = CommandState.Running;

			try
			{
				List<HSequencer> done = new List<HSequencer>();
				foreach (IExecCommand command in _commands.ToList())
				{
					WaitWhilePaused();
					if (IsEnded)
						break;

					HSequencer batch = FindBatch(command);
					if (batch != null)
					{
						// The other handlers of a batch ran with it.
						if (done.Contains(batch))
							continue;
						done.Add(batch);
						RunBatch(batch, command);
					}
					else
					{
						RunCommand(command, args);
					}
				}
			}
			finally
			{
				_currentHSequencer = null;
				if (CommandState == CommandState.Running || CommandState == CommandState.Paused)
					CommandState = CommandState.Done;
				OnFinished(EventArgs.Empty);
			}
		}

		private bool IsEnded
		{
			get { return CommandStateHelper.IsStoppedOrAborted(CommandState); }
		}

		private void WaitWhilePaused()
		{
			while (CommandState == CommandState.Paused)
			{
				Thread.Sleep(50);
			}
		}

		private HSequencer FindBatch(IExecCommand command)
		{
			FunctionHandler functionHandler = command as FunctionHandler;
			if (functionHandler == null)
				return null;
			return _sequencers.Find(h => h.FunctionHandlers.Contains(functionHandler));
		}

		private void RunCommand(IExecCommand command, object[] args)
		{
			SequencerCancelExceptionEventArgs before = new SequencerCancelExceptionEventArgs(command);
			OnCommandBeforeStart(before);
			if (before.Cancel)
				return;

			OnActiveCommandChanged(new SequencerEventArgs(command));

			Exception error = null;
			try
			{
				command.Prepare(args);
				command.Start(args);
				// A command that starts asynchronously ends later; the engine waits for it.
				while (command.AsyncStart && !command.CommandState.IsFinished() && !IsEnded)
				{
					Thread.Sleep(50);
				}
				command.Complete(args);
			}
			catch (Exception ex)
			{
				error = ex;
			}
			AfterFinished(command, error);
			AdoptEndState(command.CommandState);
		}

		private void RunBatch(HSequencer batch, IExecCommand first)
		{
			SequencerCancelExceptionEventArgs before = new SequencerCancelExceptionEventArgs(first);
			OnCommandBeforeStart(before);
			if (before.Cancel)
				return;

			// The batch works through the instrument connection its handlers were given.
			FunctionCallLayer fcl = batch.FunctionHandlers.Select(fh => fh.Fcl).FirstOrDefault(f => f != null);
			if (fcl != null)
				batch.SetFcl(fcl);

			_currentHSequencer = batch;
			batch.ActiveCommandChanged += Batch_ActiveCommandChanged;
			OnActiveCommandChanged(new SequencerEventArgs(first));

			Exception error = null;
			try
			{
				batch.Play();
			}
			catch (Exception ex)
			{
				error = ex;
			}
			finally
			{
				batch.ActiveCommandChanged -= Batch_ActiveCommandChanged;
				_currentHSequencer = null;
			}
			AfterFinished(first, error);

			switch (batch.SequenceState)
			{
				case SequenceState.TotalAborted:
					AdoptEndState(CommandState.TotalAborted);
					break;
				case SequenceState.Emergency:
					AdoptEndState(CommandState.Emergency);
					break;
			}
		}

		/// <summary>
		/// Raises CommandAfterFinished; an exception no handler cancelled is reported through
		/// ExceptionOccured and ends the run as aborted.
		/// </summary>
		private void AfterFinished(IExecCommand command, Exception error)
		{
			SequencerCancelExceptionEventArgs after = new SequencerCancelExceptionEventArgs(command, error);
			OnCommandAfterFinished(after);
			if (error != null && !after.Cancel)
			{
				OnExceptionOccured(new SequencerExceptionEventArgs(error, command));
				if (!IsEnded)
					CommandState = CommandState.Aborted;
			}
		}

		/// <summary>
		/// A command that ended the whole sequence (total abort, emergency) ends the run too.
		/// </summary>
		private void AdoptEndState(CommandState commandState)
		{
			if (commandState == CommandState.TotalAborted || commandState == CommandState.Emergency)
				CommandState = commandState;
		}

		private void Batch_ActiveCommandChanged(object sender, SequencerEventArgs e)
		{
			OnActiveCommandChanged(e);
		}

		#endregion

		#region Events

		public event EventHandler Finished;
		public event SequencerEventHandler ActiveCommandChanged;
		public event SequencerExceptionEventHandler ExceptionOccured;
		public event SequencerCancelEventHandler CommandBeforeStart;
		public event SequencerCancelEventHandler CommandAfterFinished;

		protected void OnFinished(EventArgs e)
		{
			EventHandler handler = Finished;
			if (handler != null)
				handler(this, e);
		}

		protected void OnActiveCommandChanged(SequencerEventArgs e)
		{
			SequencerEventHandler handler = ActiveCommandChanged;
			if (handler != null)
				handler(this, e);
		}

		protected void OnExceptionOccured(SequencerExceptionEventArgs e)
		{
			SequencerExceptionEventHandler handler = ExceptionOccured;
			if (handler != null)
				handler(this, e);
		}

		protected void OnCommandBeforeStart(SequencerCancelExceptionEventArgs e)
		{
			SequencerCancelEventHandler handler = CommandBeforeStart;
			if (handler != null)
				handler(this, e);
		}

		protected void OnCommandAfterFinished(SequencerCancelExceptionEventArgs e)
		{
			SequencerCancelEventHandler handler = CommandAfterFinished;
			if (handler != null)
				handler(this, e);
		}

		#endregion
	}
}
