/*
 * Abstract base for sequencer commands, holding the run state, enable flag, parent link, timestamp
 * and settings table. A run goes Prepare, then Start, then Complete, and each of these skips its
 * virtual hook when the command is disabled. The hooks move CommandState, whose setter raises
 * CommandStateChanged only when the state actually changes. Stop, Abort, AbortTotal, Hold,
 * Continue and Reset call their hooks whether or not the command is disabled. Event handler fields
 * are left out of serialization, and the descriptor list is recreated after deserialization when
 * it is missing. Static helpers rebuild commands from a stored type name and pick signal
 * parameters by name.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Drawing.Design;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Datastore;
using LanvaVan.Overall;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Base implementation for an ExecCommand
	/// </summary>
	[Serializable]
	public abstract class ExecCommandBase : CommandBase, IExecCommand, IRealtimeBehaviorSupport, ISimulatable
	{
		#region IExecCommand Member variables

		/// <summary>
		/// Subscribers are left out of serialization, so a deserialized command starts with no
		/// CommandStateChanged handlers.
		/// </summary>
		[NonSerialized]
		private CommandStateChangeEventHandler commandStateChanged = null;

		private CommandState _state = CommandState.Created;
		private bool _asyncStart = false;
		private DateTime _timeStamp;
		private GeneralSettingsTable _genericSettingsTable = null;
		private bool _disabled = false;
		private IExecCommand _parent = null;

		// Make sure this is initialized, upon deserialization.
		private List<LanvaVan.Utils.Sequencer.Controllers.RealtimeBehaviorDescriptor> _realtimeBehaviorDescriptor = new List<LanvaVan.Utils.Sequencer.Controllers.RealtimeBehaviorDescriptor>();

		#endregion

		#region IRealtimeBehaviorSupport Member variables

		[NonSerialized]
		private ValueChangeEventHandler<int>  realtimeUpdate = null;
		#endregion

		#region Constructors

		public ExecCommandBase()
		{
			// The runtime type's assembly-qualified name is stored so that CreateCommand can later
			// create an instance of the same concrete type.
			FullyQualifiedName = this.GetType().AssemblyQualifiedName;
		}

		#endregion

		/// <summary>
		/// Call this function when you need to know the IExecCommand Type.
		/// </summary>
		public abstract EnumCommandType Type { get;	}

		#region Enable or Disable ExecCommand

		[TypeConverter(typeof(BooleanTypeConverter))]
		public bool Enabled
		{
			get { return !_disabled; }
			set { _disabled = !value; }
		}

		public bool WillBeExecuted()
		{
			// When enabled, the result comes from the parent's WillBeExecuted, so across ancestors
			// built on this class it is true only if all of them are enabled; for example, an
			// enabled command under a disabled parent returns false.
			if (Enabled && this.Parent != null)
				return this.Parent.WillBeExecuted();
			return Enabled;
		}

		#endregion

		#region Prepare ExecCommand

		/// <summary>
		/// Prepare the execCommand
		/// </summary>
		public void Prepare(object[] args)
		{
			if (_disabled == false)
			{
				OnPrepare(args);
			}
			// The state returns to Created even for a disabled command, raising
			// CommandStateChanged if it held another state.
			CommandState = CommandState.Created;
		}

		protected virtual void OnPrepare(object[] args) { }

		#endregion

		#region Start ExecCommand

		public void Start()
		{
			// Runs the whole Prepare, Start and Complete cycle with empty arguments, and does
			// nothing at all when the command is disabled.
			if (_disabled == false)
			{
				object[] dummyargs = new object[0];
				Prepare(dummyargs);
				Start(dummyargs);
				Complete(dummyargs);
			}
		}

		protected virtual void OnStart()
		{
			// Runs only the Start phase with empty arguments, without Prepare or Complete.
			Start(new object[0]);
		}

		public void Start(object[] args)
		{
			if (_disabled == false)
			{
				//Start Timing
				_timeStamp = DateTime.Now;
				// The timestamp is taken before the hook runs, so overrides and Dump see the start
				// time of this run.
				OnStart(args);
			}
		}

		protected virtual void OnStart(object[] args)
		{
			// Hold acts only on a Running command, so an override that skips this base call leaves
			// Hold without effect unless it sets Running itself.
			CommandState = CommandState.Running;
		}

		#endregion

		#region Finish ExecCommand

		public void Complete(object[] args)
		{
			if (_disabled == false)
			{
				OnComplete(args);
			}
		}

		protected virtual void OnComplete(object[] args)
		{
			//Only set the state to done if the command is not stop or aborted.
			if (!CommandStateHelper.IsStoppedOrAborted(CommandState))
			{
				CommandState = CommandState.Done;
			}
		}

		#endregion

		#region StopAbort ExecCommand

		public void Stop()
		{
			OnStop();
		}

		public void Abort()
		{
			OnAbort();
		}

		public void AbortTotal()
		{
			OnAbortTotal();
		}

		public void Hold()
		{
			OnHold();
		}

		public void Continue()
		{
			OnContinue();
		}

		public void Reset()
		{
			OnReset();
		}

		protected virtual void OnStop()
		{
			CommandState = CommandState.Stopped;
		}

		protected virtual void OnAbort()
		{
			CommandState = CommandState.Aborted;
		}

		protected virtual void OnAbortTotal()
		{
			CommandState = CommandState.TotalAborted;
		}

		protected virtual void OnHold()
		{
			//Only pause when running
			if (CommandState == CommandState.Running)
			{
				CommandState = CommandState.Paused;
			}
		}

		protected virtual void OnContinue()
		{
			//Only resume when paused
			if (CommandState == CommandState.Paused)
			{
				CommandState = CommandState.Running;
			}
		}

		protected virtual void OnReset()
		{
			CommandState = CommandState.Created;
		}

		#endregion

		#region ExecuteCommand Properties

		[FormattedString("{0:dd/MM/yy hh:mm:ss}")]
		[TypeConverter(typeof(FormattedStringTypeConverter<DateTime>))]
		public DateTime TimeStamp
		{
			get { return _timeStamp; }
		}

		public void SetTimeStamp(DateTime timeStamp)
		{
			_timeStamp = timeStamp;
		}

		public CommandState CommandState
		{
			get { return _state; }
			set
			{
				// Setting the same state again raises nothing. The field is updated before the
				// event, so handlers that read CommandState see the new value, while the event
				// args carry both the old and the new state.
				if (!_state.Equals(value))
				{
					CommandStateEventArgs e = new CommandStateEventArgs(_state, value);
					_state = value;
					OnCommandStateChange(e);
				}
			}
		}

		protected void OnCommandStateChange(CommandStateEventArgs e)
		{
			if (commandStateChanged != null)
			{
				commandStateChanged(this, e);
			}
		}

		[TypeConverter(typeof(BooleanTypeConverter))]
		public bool AsyncStart
		{
			get { return _asyncStart; }
			set { _asyncStart = value; }
		}

		[Category("Sequence")]
		[Editor(typeof(ExecCommandCollectionEditor), typeof(UITypeEditor))]
		public override CommandCollection Commands
		{
			get
			{
				return base.Commands;
			}
			set
			{
				base.Commands = value;
			}
		}

		public virtual GeneralSettingsTable GeneralSettingsTable
		{
			get { return _genericSettingsTable; }
			set { _genericSettingsTable = value; }
		}

        /// <summary>
        /// The parent of the command. If the parent is null the command is NOT part of a sequence or macro.
        /// </summary>
        public virtual IExecCommand Parent
        {
            get { return _parent; }
            set 
            {
                _parent = value;
            }
        }

		/// <summary>
		/// Obsolete marked as an error, so any compiled use fails, and the getter throws as well.
		/// </summary>
		[Browsable(false)]
		[Obsolete("", true)]
		public ManualCommandCollection ManualCommands
		{
			get
			{
				throw new NotSupportedException("ExecCommandBase.GetOrCreateManualCommands");
			}
		}

		#endregion

		public virtual double GetEstimatedDuration()
		{
			return 0.0;
		}

		/// <summary>
		/// Gets the Total estimated duration. This includes also
		/// the estimated duration of all sub commands.
		/// </summary>
		/// <returns></returns>
		public virtual double GetTotalEstimatedDuration()
		{
			double Duration = GetEstimatedDuration();

			// Only children that are IExecCommand count; for example, an own estimate of 2.0 with
			// child totals of 1.5 and 0.5 gives 4.0.
			foreach (var ExecCommand in Commands.OfType<LanvaVan.Utils.Sequencer.IExecCommand>())
			{
				Duration = Duration + ExecCommand.GetTotalEstimatedDuration();
			}

			return Duration;
		}

		public virtual void ClearEvents()
		{
			// Drops every subscriber of both events at once.
			commandStateChanged = null;
			realtimeUpdate = null;
		}

		#region IExecCommand Events

		public event CommandStateChangeEventHandler CommandStateChanged
		{
			add
			{
				commandStateChanged += value;
			}
			remove
			{
				commandStateChanged -= value;
			}
		}

        #endregion

        #region IRealtimeBehaviorSupport Events
		
		public event ValueChangeEventHandler<int> RealtimeUpdate
		{
			add
			{
				realtimeUpdate+=value;
			}
			remove
			{
				realtimeUpdate-=value;
			}
		}

		protected void OnRealtimeUpdate(ValueChangeEventArgs<int> e)
		{
			if(realtimeUpdate!=null)
				realtimeUpdate(this,e);
		}
		#endregion

		#region IRealtimeBehaviorSupport Member functions

		public virtual void OnInternalDataChanged(object arg)
		{
		}

		#endregion

		#region Helper Functions

		public static IExecCommand CreateCommand(ICommand command)
		{
			// Rebuilds a command from another command's stored type name, copies the name,
			// rebuilds each child recursively and copies parameter values by name. The new
			// instance must already have a parameter for each source name.
			IExecCommand result = Activator.CreateInstance(GetTypeFromFullyQualifiedName(command.FullyQualifiedName)) as IExecCommand;
			result.Name = command.Name;

			foreach (ICommand c in command.Commands)
				result.Commands.Add(CreateCommand(c));

			foreach (ICommandParameter cp in command.CommandParameters13)
				result.CommandParameters13[cp.Name].Value = cp.Value;

			return result;
		}

		public static Type GetTypeFromFullyQualifiedName(string fullyQualifiedName)
		{
			// Keeps the text before the first comma, which is the type's full name without the
			// assembly details; for example, Ns.MyCommand, MyAssembly gives Ns.MyCommand.
			string name = fullyQualifiedName.Split(',')[0];
			return General.TypeFinder.Find(name);
		}

		public static IExecCommand Clone(IExecCommand procedure)
		{
			return SerializeHelper.Clone(procedure);
		}

		#endregion

		[Obsolete("", true)]
		public ManualCommandCollection GetOrCreateManualCommands()
		{
			throw new NotSupportedException("ExecCommandBase.GetOrCreateManualCommands");
		}

		#region Static Functions

		public static ICommandParameter FindAnySignalExcluding(IExecCommand execCommand, params ICommandParameter[] excludeParameters)
		{
			// Each overload reduces to the name-list form, and null parameters in the exclusion
			// list are ignored.
			List<string> cpnames = new List<string>();
			foreach (ICommandParameter cp in excludeParameters)
			{
				if (cp != null)
					cpnames.Add(cp.Name);
			}
			return FindAnySignalExcluding(execCommand, cpnames);
		}

		public static ICommandParameter FindAnySignalExcluding(IExecCommand execCommand, string[] names, params ICommandParameter[] excludeParameters)
		{
			List<string> cpnames = new List<string>(names);
			foreach (ICommandParameter cp in excludeParameters)
			{
				if (cp != null)
					cpnames.Add(cp.Name);
			}
			return FindAnySignalExcluding(execCommand, cpnames);
		}

		public static ICommandParameter FindAnySignalExcluding(IExecCommand execCommand, params string[] excludeSignalNames)
		{
			return FindAnySignalExcluding(execCommand, new List<string>(excludeSignalNames));
		}

		public static ICommandParameter FindAnySignalExcluding(IExecCommand execCommand, List<string> excludeSignalNames)
		{
			// Returns the first signal parameter whose name is not excluded, or null; with signals
			// X and Y and X excluded, Y is returned.
			foreach (ICommandParameter cp in execCommand.CommandParameters13.SignalCommandParameters)
			{
				if (!excludeSignalNames.Contains(cp.Name))
				{
					return cp;
				}
			}
			return null;
		}

		#endregion


		#region IRealtimeBehaviorSupport Member

		public IList<RealtimeBehaviorDescriptor> RealtimeBehaviorDescriptors
		{
			get { return _realtimeBehaviorDescriptor; }
		}

		[OnDeserialized]
		private void OnDeserialize(StreamingContext context)
		{
			// Field initializers do not run when a formatter deserializes the object, so the list
			// is recreated here if the stream left it null.
			if (_realtimeBehaviorDescriptor == null)
			{
				_realtimeBehaviorDescriptor = new List<LanvaVan.Utils.Sequencer.Controllers.RealtimeBehaviorDescriptor>();
			}
		}

		#endregion

		#region ISimulatable Member

		/// <summary>
		/// Creates a simulator for this IExecCommand
		/// </summary>
		/// <returns>A simulator for this command</returns>
		public virtual LanvaVan.Utils.Sequencer.Simulation.SimulatorBase GetSimulator()
		{
			// The default simulator wraps this command; the method is virtual, so subclasses can
			// supply their own.
			return new LanvaVan.Utils.Sequencer.Simulation.SimulatorBase(this);
		}

		#endregion
	}
}
