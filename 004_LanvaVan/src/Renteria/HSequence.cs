/*
 * Models a sequencer command node whose lifecycle runs through Prepare, Start and Complete, plus
 * Stop, Abort, AbortTotal, Hold, Continue and Reset. Each public call hands off to a protected
 * virtual hook that subclasses override. Every state change goes through the CommandState setter,
 * which raises CommandStateChanged only when the value actually differs. Child commands live in
 * Commands, which feeds the total duration estimate, while the Uri is built by walking up the
 * Parent chain. Deserialization hooks make sure Commands is never left null and move a legacy
 * handler collection into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable]
    [Obsolete("After 1.9 remove, replace by ExecCommandBase (node) in converter",false)]
	public class HSequence : IExecSequence, IRealtimeBehaviorSupport, ISimulatable, ISetupShutdown
    {
		#region Members
		private string m_Name;
		private string _text, _localizedText;
		private string _viewDataID;
		private IExecCommand _parent;
        private bool _disabled;
        private CommandState _state;
        /// <summary>
        /// Not serialized, so after deserialization no TextChanged subscribers remain until they
        /// subscribe again.
        /// </summary>
        [NonSerialized]
        protected ValueChangeEventHandler _textChangedEventHandler;
        [NonSerialized]
        private CommandStateChangeEventHandler _commandStateChanged;
        private GeneralSettingsTable _settingsTable;
        private DateTime _timeStamp;
		[Obsolete("Remove after 1.9")]
		private FunctionHandlers.FunctionHandlerCollection m_FunctionHandlerCollection;
		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Text is left unset here, so the Text getter falls back to LocalizedText ("HSequence")
		/// until a caller assigns one.
		/// </summary>
		public HSequence()
		{
		    LocalizedText = Name = "HSequence";
			ViewDataID = "HSequence";

            Commands = new CommandCollection(this);
		}

        public HSequence(string text)
            : this()
        {
            Text = text;
        }
		#endregion

		public EnumCommandType Type
		{
			get { return EnumCommandType.None; }
		}

		#region Properties

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string Text
        {
            get
            {
                // Returns the explicit text when one is set, otherwise the localized default; an
                // empty string counts as unset.
                return string.IsNullOrEmpty(_text) ? _localizedText : _text;
            }
            set
            {
                // Compares the raw field rather than the getter, so the event's old value is the
                // stored text, not the fallback.
                if (_text == value)
                    return;
                var previousValue = _text;
			    _text = value;
                OnTextChanged(new ValueChangeEventArgs(previousValue, _text));
            }
        }

	    public string LocalizedText
	    {
            get { return  _localizedText;}
            set { _localizedText = value; }
	    }

		public string ViewDataID
		{
			get { return _viewDataID; }
			set { _viewDataID = value; }
		}

		public IExecCommand Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

        /// <summary>
        /// Stored inverted as _disabled, so the default false means enabled, both for new objects
        /// and for deserialized ones that lack the field.
        /// </summary>
        public bool Enabled
        {
            get { return !_disabled; }
            set { _disabled = !value; }
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
        }

        public virtual void OnInternalDataChanged(object arg)
        {
        }

        public CommandCollection Commands { get; set; }

        public virtual double GetEstimatedDuration()
        {
            return 0;
        }

        /// <summary>
        /// Sums this node's own estimate with each child's recursive total; entries in Commands
        /// that are not IExecCommand are skipped. Example: own 0 plus children of 2.5 and 4 gives
        /// 6.5.
        /// </summary>
        public double GetTotalEstimatedDuration()
        {
            double d = GetEstimatedDuration();
            d += (from child in Commands.OfType<IExecCommand>() select child.GetTotalEstimatedDuration()).Sum();
            return d; 
        }

        /// <summary>
        /// A disabled node returns false at once; otherwise the answer comes from the ancestors, so
        /// the result is true only when this node and every parent up to the root are enabled.
        /// </summary>
        public bool WillBeExecuted()
        {
            if (Enabled && Parent != null)
                return Parent.WillBeExecuted();
            return Enabled;
        }

        public GeneralSettingsTable GeneralSettingsTable
        {
            get { return _settingsTable; }
            set { _settingsTable = value; }
        }

        [Obsolete("",true)]
        public ManualCommandCollection GetOrCreateManualCommands()
        {
            throw new NotSupportedException("HSequence.GetOrCreateManualCommands");
        }

        [Obsolete("", true)]
        [Browsable(false)]
        public ManualCommandCollection ManualCommands
        {
            get { throw new NotSupportedException("HSequence.ManualCommands");}
        }

        private readonly CommandParameters13 _commandParameters13 = new CommandParameters13();

        public CommandParameters13 CommandParameters13
        {
            get { return _commandParameters13; }
        }

	    public string FullyQualifiedName
        {
            get { return GetType().AssemblyQualifiedName; }
            set { throw new NotSupportedException("HSequence.set_FullyQualifiedName"); }
        }

	    /// <summary>
	    /// With Name "A" and a parent whose Uri is "X", this yields "X.Sequence.A"; a root node
	    /// yields just "Sequence.A".
	    /// </summary>
	    public string Uri
	    {
            get
            {
                var curPath = string.Format("Sequence.{0}", m_Name);
                if (_parent != null)
                    return _parent.Uri + "." + curPath;
                return curPath;
            }
	    }
		#endregion

        public CommandState CommandState
        {
            get { return _state; }
            set
            {
                // The event args are built before the assignment so they capture both the old and
                // the new state.
                if (!_state.Equals(value))
                {
                    var cstateEv = new CommandStateEventArgs(_state, value);
                    _state = value;
                    OnCommandStateChange(cstateEv);
                }
            }
        }

        public override string ToString()
        {
            return "Sequence (" + this.Name + ")";
        }

        public event ValueChangeEventHandler TextChanged
        {
            add { _textChangedEventHandler += value;}
            remove { _textChangedEventHandler -= value; }
        }

        protected void OnTextChanged(ValueChangeEventArgs e)
        {
            if (_textChangedEventHandler != null)
                _textChangedEventHandler(this, e);   
        }

        public event CommandStateChangeEventHandler CommandStateChanged
        {
            add { _commandStateChanged += value; }
            remove { _commandStateChanged -= value; }
        }

        protected void OnCommandStateChange(CommandStateEventArgs e)
        {
            if (_commandStateChanged != null)
                _commandStateChanged(this,e);
        }

        /// <summary>
        /// A disabled node skips OnPrepare but still resets its state to Created.
        /// </summary>
        public void Prepare(object[] args)
        {
            if (!_disabled)
                OnPrepare(args);
            CommandState = CommandState.Created;
        }
        protected virtual void OnPrepare(object[] args)
        {
        }

        public bool AsyncStart
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Runs the whole lifecycle synchronously with empty args: Running is set by OnStart, then
        /// Done by OnComplete unless a stop or abort happened in between.
        /// </summary>
        public void Start()
        {
            if(_disabled)
                return;
            var args = new object[0];
            Prepare(args);
            Start(args);
            Complete(args);
        }

        protected virtual void OnStart()
        {
            Start(new object[] {});
		}

        /// <summary>
        /// Records the start time as local time before running the hook.
        /// </summary>
        public void Start(object[] args)
        {
            if (_disabled)
                return;
            _timeStamp = DateTime.Now;
            OnStart(args);
        }

        protected virtual void OnStart(object[] args)
        {
            CommandState = CommandState.Running;
        }

        public void Complete(object[] args)
        {
            if (_disabled)
                return;
            OnComplete(args);
        }

        /// <summary>
        /// A command that was stopped or aborted keeps that state instead of being overwritten with
        /// Done.
        /// </summary>
        protected virtual void OnComplete(object[] args)
        {
            if(!CommandStateHelper.IsStoppedOrAborted(CommandState))
                CommandState = CommandState.Done;
        }

        /// <summary>
        /// Unlike Start and Complete, these calls do not check _disabled.
        /// </summary>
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
            // Hold only applies while the command is Running; any other state is left unchanged.
            if (CommandState == CommandState.Running)
                CommandState = CommandState.Paused;
        }

        protected virtual void OnContinue()
        {
            // Continue only resumes from Paused, so calling it from any other state has no effect.
            if (CommandState == CommandState.Paused)
                CommandState = CommandState.Running;
        }

        protected virtual void OnReset()
        {
            CommandState = CommandState.Created;
        }

        public event SequencerEventHandler ActiveCommandChanged;
        public event EventHandler Finished;
        public event EventHandler Starting;
        public event EventHandler Preparing;
        public event EventHandler Completing;
        public event EventHandler Completed;
        public event SequencerExceptionEventHandler ExceptionOccured;

        public void Setup()
        {
        }

        public void Shutdown()
        {
        }

        public virtual SimulatorBase GetSimulator()
        {
            return new SimulatorBase(this);
        }

        private readonly List<RealtimeBehaviorDescriptor> _realtimeBehaviorDescriptor = new List<RealtimeBehaviorDescriptor>();
        public IList<RealtimeBehaviorDescriptor> RealtimeBehaviorDescriptors
        {
            get { return _realtimeBehaviorDescriptor; }
        }

        #region Serialization

        [Obsolete("Remove [Repair part] after 1.9", false)]
        [OnDeserialized]
        void OnDeserialize(StreamingContext context)
        {
            // Old
            if(m_FunctionHandlerCollection != null)
            {
                Commands = m_FunctionHandlerCollection;
                m_FunctionHandlerCollection = null;
            }
            else if (Commands == null)
                Commands = new CommandCollection(this);
           
            // repair text
            if (Text == "Timed procedure")
                Text = "Nested procedure";
        }

        [Obsolete("Remove [Repair part] after 1.9", false)]
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            if (Commands == null)
                Commands = new CommandCollection(this);
        }
        #endregion
    }
}
