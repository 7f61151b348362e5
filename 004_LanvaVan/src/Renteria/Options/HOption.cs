/*
 * Models an option as a serializable tree node: each option has command parameters and two child
 * lists, OnAction and OnNoAction, and mirrors itself onto an embedded object reached through
 * EObjectBase. While connected, the create, sync and release methods walk the parameters first,
 * then both child lists recursively, and the action counters read and write through to the
 * embedded object. Changes to the child lists while connected are forwarded by collection event
 * handlers, so embedded children appear as soon as they are inserted. The SetOption family
 * installs a deep clone of an option on a command, re-links "Limit" parameters of matching cutoff
 * options by LinkableAs, then binds the whole tree to that command.
 */
namespace LanvaVan.Renteria.Options {
	using LanvaVan.Utils.Sequencer;
	using System.ComponentModel;
	using System.Drawing.Design;
	using LanvaVan.Utils;
	using LanvaVan.Renteria.FunctionHandlers;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Media;
	using System.IO;
	using System.Collections;
	using System.Xml.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using Apk;
	using Utils;
	using Utils.Datastore;
	using LanvaVan.Utils.Sequencer.Controllers;
	using Renteria;
	using LanvaVan.Utils.Sequencer.Simulation;

	[Serializable]
	[Editor( typeof( OptionsTypeEditorHelper ), typeof( UITypeEditor ) )]
	[TypeConverter( typeof( HOptionTypeConverter ) )]
	public class HOption : HObjectBase, IPostCreatable, IExecCommand, ICommand, IUriSupport, IRealtimeBehaviorSupport, ISimulatable {
		/// <summary>
		/// Backs Name only; the constructor argument goes to _localizedText instead, so a new
		/// option has a null Name until it is set.
		/// </summary>
		string _optionName;


		/// <summary>
		/// Created once in the constructor; the CommandParameters13 setter throws, so this instance
		/// lives as long as the option, and clones get their own copy from serialization.
		/// </summary>
		protected CommandParameters13 _commandParameters13;

		/// <summary>
		/// Realtime behavior descriptors of this option.
		/// </summary>
		public IList<RealtimeBehaviorDescriptor> RealtimeBehaviorDescriptors
		{
			get
			{
				return _realtimeBehaviorDescriptor;
			}
		}
		/// <summary>
		/// Field initializers don't run on binary deserialization, so OnDeserialize recreates this
		/// list if it comes back null.
		/// </summary>
		private List<RealtimeBehaviorDescriptor> _realtimeBehaviorDescriptor = new List<RealtimeBehaviorDescriptor>();


		/// <summary>
		/// Initializes a new instance of the <see cref="HOption"/> class.
		/// </summary>
		/// <param name="optionName">Name of the option.</param>
		public HOption( string optionName ) {
			// The name becomes the fallback display text: Text returns it while _text is null or
			// empty.
			this._localizedText = optionName;

			// Both child lists get handlers for clear, insert, remove and set; each handler
			// returns early unless connected, so edits made while disconnected only change the
			// host-side tree.
			m_OnActionList = new HOptionCollection( this );
			m_OnActionList.Clearing += new Utils.Collections.CollectionChangeEventhandler( OnActionList_Clearing );
			m_OnActionList.InsertComplete += new Utils.Collections.CollectionChangeEventhandler( OnActionList_InsertComplete );
			m_OnActionList.RemoveComplete += new Utils.Collections.CollectionChangeEventhandler( OnActionList_RemoveComplete );
			m_OnActionList.Set += new Utils.Collections.CollectionChangeEventhandler( OnActionList_Set );

			m_OnNoActionList = new HOptionCollection( this );
			m_OnNoActionList.Clearing += new Utils.Collections.CollectionChangeEventhandler( OnNoActionList_Clearing );
			m_OnNoActionList.InsertComplete += new Utils.Collections.CollectionChangeEventhandler( OnNoActionList_InsertComplete );
			m_OnNoActionList.RemoveComplete += new Utils.Collections.CollectionChangeEventhandler( OnNoActionList_RemoveComplete );
			m_OnNoActionList.Set += new Utils.Collections.CollectionChangeEventhandler( OnNoActionList_Set );

            _commandParameters13 = new CommandParameters13();
		}


		/// <summary>
		/// Gets properties, which should be hidden in a PropertyGrid, when the option is displayed in
		/// a PropertyGrid.
		/// </summary>
		/// <param name="propertiesToHide">The list of properties to hide.</param>
		protected override void GetPropertiesToHide( List<string> propertiesToHide ) {
			// Base names are added first; every name here is appended, so a name the base already
			// added appears twice in the list.
			base.GetPropertiesToHide( propertiesToHide );

			propertiesToHide.Add( "optionID" );
			propertiesToHide.Add( "OnNoAction" );
			propertiesToHide.Add( "AsyncStart" );
			propertiesToHide.Add( "Enabled" );
			propertiesToHide.Add( "ViewDataID" );
			propertiesToHide.Add( "GeneralSettingsTable" );
			propertiesToHide.Add( "CommandState" );
			propertiesToHide.Add( "Type" );
			propertiesToHide.Add( "ManualCommands" );
			propertiesToHide.Add( "TimeStamp" );
			propertiesToHide.Add( "FullyQualifiedName" );
			propertiesToHide.Add( "CommandParameters13" );
			propertiesToHide.Add( "Name" );
			propertiesToHide.Add( "Parent" );
			propertiesToHide.Add( "Text" );
			propertiesToHide.Add( "LocalizedText" );
			propertiesToHide.Add( "CommandType" );
			propertiesToHide.Add( "Uri" );
		}


		#region IExecCommand implementation
		/// <summary>
		/// Executes the option.
		/// </summary>
		public virtual void Execute() {
			// EmbeddedOptionBase is an as-cast of EObjectBase, so if that object is missing or of
			// another type this call throws NullReferenceException.
			EmbeddedOptionBase.Execute();
		}


		/// <summary>
		/// Gets the list of on action options.
		/// </summary>
		/// <value>The list of options.</value>
        [Description( "List of option OnAction." )]
		public virtual HOptionCollection OnAction {
			get {
				return m_OnActionList;
			}
		}
		private readonly HOptionCollection m_OnActionList;


		/// <summary>
		/// Gets the list of on no action options.
		/// </summary>
		/// <value>The list of options.</value>
        [Description( "List of option OnNoAction." )]
		public HOptionCollection OnNoAction {
			get {
				return m_OnNoActionList;
			}
		}
		private readonly HOptionCollection m_OnNoActionList;


		/// <summary>
		/// Clones this instances.
		/// </summary>

		public virtual HOption Clone() {
			// Makes a deep copy by a binary serialization round trip. Fields marked NonSerialized,
			// such as the event handlers, come back null, so the clone has no subscribers. _parent
			// is serialized, which is why SetOption sets Parent to null before cloning.
			MemoryStream ms = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();

			formatter.Serialize( ms, this );

			// Rewinds the stream so Deserialize reads from the start of what Serialize just wrote.
			ms.Position = 0;

			return (HOption)formatter.Deserialize( ms );
		}


		/// <summary>
		/// Pushes host state downward in a fixed order: parameters, then the two counters, then
		/// every child in both lists recursively, and base last.
		/// </summary>
		public override void SyncHostToEmbedded() {
			foreach (CommandHParameter parFHandler in CommandParameters13.CommandParameters<CommandHParameter>()) {
				parFHandler.HParameter.SyncHostToEmbedded();
			}

            SyncHostToEmbeddedActionCounters();

			foreach (HOption option in m_OnActionList) {
				option.SyncHostToEmbedded();
			}

			foreach (HOption option in m_OnNoActionList) {
				option.SyncHostToEmbedded();
			}

			base.SyncHostToEmbedded();
		}


		/// <summary>
		/// Pulls state back in the same order as SyncHostToEmbedded: parameters, counters, then
		/// every child of both lists recursively.
		/// </summary>
		public override void SyncEmbeddedToHost() {
			foreach (CommandHParameter parFHandler in CommandParameters13.CommandParameters<CommandHParameter>()) {
				parFHandler.SyncEmbeddedToHost();
			}

            SyncEmbeddedToHostActionCounters();

			foreach (HOption option in m_OnActionList) {
				option.SyncEmbeddedToHost();
			}

			foreach (HOption option in m_OnNoActionList) {
				option.SyncEmbeddedToHost();
			}
		}


		/// <summary>
		/// Releases parameter connections and the connections of all children before
		/// base.ReleaseSubComponents runs.
		/// </summary>
		protected override void ReleaseSubComponents() {
			foreach (CommandHParameter parFHandler in CommandParameters13.CommandParameters<CommandHParameter>()) {
				parFHandler.HParameter.ReleaseConnection();
			}

			foreach (HOption option in m_OnActionList) {
				option.ReleaseConnection();
			}

			foreach (HOption option in m_OnNoActionList) {
				option.ReleaseConnection();
			}

			base.ReleaseSubComponents();
		}


		/// <summary>
		/// Builds the embedded side: parameters first, then each child is created, synced and
		/// registered with this option's embedded object, and base.CreateSubComponents runs last.
		/// </summary>
		protected override void CreateSubComponents( LanvaVan.Renteria.Apk.FunctionCallLayer fcl ) {
			CreateOrAddRefParameters( this.EmbeddedOptionBase, fcl );

			foreach (HOption option in m_OnActionList) {
				CreateOrAddRefOnActionOption( option );
			}

			foreach (HOption option in m_OnNoActionList) {
				CreateOrAddRefOnNoActionOption( option );
			}

			base.CreateSubComponents( fcl );
		}


		protected virtual void CreateOrAddRefParameters( EmbeddedOptionBase fh, FunctionCallLayer fcl ) {
			// The index is the parameter's position in enumeration order; with three
			// CommandHParameter entries they are created with indices 0, 1 and 2.
			int indexOfParameter = 0;

			foreach (CommandHParameter parFHandler in CommandParameters13.CommandParameters<CommandHParameter>()) {
				parFHandler.HParameter.CreateOrAddRefEmbObject( fh, indexOfParameter++, fcl );
			}
		}


		protected virtual void CreateOrAddRefOnActionOption( HOption option ) {
			// The child uses this option's FunctionCallLayer and is synced before it is
			// registered, so the embedded child already holds the host's state when it is advised.
			option.CreateOrAddRefEmbObject( this.EmbeddedOptionBase.FunctionCallLayer );
			option.SyncHostToEmbedded();

			// Registers the child's embedded object as an OnAction branch of this option's
			// embedded object.
			this.EmbeddedOptionBase.AdviceOnAction( option.EmbeddedOptionBase );
		}


		protected virtual void CreateOrAddRefOnNoActionOption( HOption option ) {
			// Same sequence as for OnAction children, but the child is registered as an OnNoAction
			// branch.
			option.CreateOrAddRefEmbObject( this.EmbeddedOptionBase.FunctionCallLayer );
			option.SyncHostToEmbedded();

			this.EmbeddedOptionBase.AdviceOnNoAction( option.EmbeddedOptionBase );
		}


		private void ReleaseOnActionOption( HOption option ) {
			throw new ApkException( "Cannot release OnActionOption while connected. n.i.y" );
		}


		private void ReleaseOnNoActionOption( HOption option ) {
			throw new ApkException( "Cannot release OnNoActionOption while connected. n.i.y" );
		}


		protected EmbeddedOptionBase EmbeddedOptionBase {
			get {
				// Yields null if EObjectBase is null or not an EmbeddedOptionBase; every member
				// that dereferences it relies on a connected option.
				return EObjectBase as EmbeddedOptionBase;
			}
		}
		#endregion


		#region IUriSupport Members

		public string Uri {
			get { return "Option"; }
		}

		#endregion


		#region OptionCollection event handlers
		private void OnActionList_Clearing( object sender, Utils.Collections.CollectionEventArgs e ) {
			// While disconnected nothing is mirrored; CreateSubComponents later creates the
			// embedded children from the lists as they stand.
			if (IsConnected == false) {
				return;
			}


			foreach (HOption option in m_OnActionList) {
				ReleaseOnActionOption( option );
			}
		}


		private void OnNoActionList_Clearing( object sender, Utils.Collections.CollectionEventArgs e ) {
			if (IsConnected == false) {
				return;
			}


			foreach (HOption option in m_OnNoActionList) {
				ReleaseOnNoActionOption( option );
			}
		}


		private void OnActionList_InsertComplete( object sender, Utils.Collections.CollectionEventArgs e ) {
			if (IsConnected == false) {
				return;
			}


			// e.Value must be an HOption; any other value gives null here, and
			// CreateOrAddRefOnActionOption then throws NullReferenceException.
			HOption option = e.Value as HOption;
			CreateOrAddRefOnActionOption( option );
		}


		private void OnNoActionList_InsertComplete( object sender, Utils.Collections.CollectionEventArgs e ) {
			if (IsConnected == false) {
				return;
			}


			HOption option = e.Value as HOption;
			CreateOrAddRefOnNoActionOption( option );
		}


		private void OnActionList_RemoveComplete( object sender, Utils.Collections.CollectionEventArgs e ) {
			if (IsConnected == false) {
				return;
			}


			HOption option = e.Value as HOption;
			ReleaseOnActionOption( option );
		}


		private void OnNoActionList_RemoveComplete( object sender, Utils.Collections.CollectionEventArgs e ) {
			if (IsConnected == false) {
				return;
			}


			HOption option = e.Value as HOption;
			ReleaseOnNoActionOption( option );
		}


		private void OnActionList_Set( object sender, Utils.Collections.CollectionEventArgs e ) {
			if (IsConnected == false) {
				return;
			}


			HOption option = e.Value as HOption;
			CreateOrAddRefOnActionOption( option );

			option = e.OldValue as HOption;
			ReleaseOnActionOption( option );
		}


		private void OnNoActionList_Set( object sender, Utils.Collections.CollectionEventArgs e ) {
			if (IsConnected == false) {
				return;
			}

			HOption option = e.Value as HOption;
			CreateOrAddRefOnNoActionOption( option );

			option = e.OldValue as HOption;
			ReleaseOnNoActionOption( option );
		}
		#endregion


        #region IPostCreatable Members
        /// <summary>
        /// Re-entrancy guard: if the walk reaches this option again through its children or
        /// parameters, the nested call returns at once instead of recursing forever.
        /// </summary>
        bool _postCreating;

        /// <summary>
        /// Forwards post-creation to each parameter's HParameter that supports it, then to every
        /// child of both lists; the guard is cleared when the walk ends.
        /// </summary>
        public void PostCreation13() {
            if (_postCreating) return;
            _postCreating = true;

            foreach (CommandHParameter parFHandler in CommandParameters13.CommandParameters<CommandHParameter>()) {
                IPostCreatable iPostCreatable = parFHandler.HParameter as IPostCreatable;
                if (iPostCreatable != null) {
                    iPostCreatable.PostCreation13();
                }
            }

            foreach (HOption option in m_OnActionList) {
                IPostCreatable iPostCreatable = option as IPostCreatable;
                if (iPostCreatable != null) {
                    iPostCreatable.PostCreation13();
                }
            }

            foreach (HOption option in m_OnNoActionList) {
                IPostCreatable iPostCreatable = option as IPostCreatable;
                if (iPostCreatable != null) {
                    iPostCreatable.PostCreation13();
                }
            }

            _postCreating = false;
        }
        #endregion

        
        #region IExecCommand Members
        /// <summary>
        /// Options take no time by default; subclasses may override this estimate.
        /// </summary>
        public virtual double GetEstimatedDuration() {
            return 0.0;
        }

        /// <summary>
        /// Commands is always null on HOption, so the total equals GetEstimatedDuration(); an
        /// override returning 2.5 gives a total of 2.5.
        /// </summary>
        public double GetTotalEstimatedDuration() {
            if (Commands == null) {
                return GetEstimatedDuration();
            }
            return GetEstimatedDuration() + Commands.OfType<IExecCommand>().Sum( child => child.GetTotalEstimatedDuration() );
        }

		public bool Enabled {
			// Options are always enabled; assigning true is ignored, and assigning false throws
			// NotSupportedException.
			get {
                return true;
			}
			set {
                if( value == false )
				    throw new NotSupportedException( "Cannot set Enabled to false for options" );
			}
		}


        /// <summary>
        /// Contains the ID of the Datastore's view data that is associated to this command / option.
        /// </summary>
        public string ViewDataID {
            get {
                return _viewDataID;
            }
            set {
                _viewDataID = value;
            }
        }
        private string _viewDataID;


        #region CommandStateChanged event
        /// <summary>
        /// Occurs when the command state has changed.
        /// </summary>
        public event CommandStateChangeEventHandler CommandStateChanged {
            add {
                _commandStateChanged += value;
            }

            remove {
                _commandStateChanged -= value;
            }
        }

        /// <summary>
        /// NonSerialized so subscribers are neither serialized nor carried into a Clone; after
        /// deserialization this is null until someone subscribes.
        /// </summary>
        [NonSerialized]
        private CommandStateChangeEventHandler _commandStateChanged;
        #endregion


        #region RealtimeUpdate event
        /// <summary>
        /// Occurs when a realtime update occurs.
        /// </summary>
        public event ValueChangeEventHandler<int> RealtimeUpdate {
            add {
                realtimeUpdate += value;
            }

            remove {
                realtimeUpdate -= value;
            }
        }

        /// <summary>
        /// Null check keeps raising safe when no one has subscribed, which is the case right after
        /// a clone or deserialization.
        /// </summary>
        protected void OnRealtimeUpdate( ValueChangeEventArgs<int> e ) {
            if (realtimeUpdate != null)
                realtimeUpdate( this, e );
        }

        [NonSerialized]
        private ValueChangeEventHandler<int> realtimeUpdate;
        #endregion


        /// <summary>
        /// Holds handler to module's settings.
        /// </summary>
        public GeneralSettingsTable GeneralSettingsTable {
            get {
                return _settingsTable;
            }
            set {
                _settingsTable = value;
            }
        }
        private GeneralSettingsTable _settingsTable;

        public void Stop() {
            
        }
            
        public void Abort() {
            

        }

        public void AbortTotal() {
            
        }

		public void Hold() {


		}

		public void Continue() {


		}

        public void Start() { }
        void IExecCommand.Start(object[] args) { }

        public void Prepare( object[] args ) { }
        public void Complete( object[] args ) { }
        #endregion


        #region ICommand Members
        private CommandState _state;
        /// <summary>
        /// The state of this command / option. 
        /// This property will raise a CommandStateChanged event in case the state changes.
        /// </summary>
        public CommandState CommandState {
            get {
                return _state;
            }
            set {
                // Assigning the current state does nothing. The event args are built before _state
                // is overwritten, so they carry both the old and the new state.
                if (_state.Equals( value ) == false) {
                    CommandStateEventArgs csArgs = new CommandStateEventArgs( _state, value );
                    _state = value;
                    OnCommandStateChange( csArgs );
                }
            }
        }


        protected void OnCommandStateChange( CommandStateEventArgs e ) {
            if (_commandStateChanged != null)
                _commandStateChanged( this, e );
        }



        public bool AsyncStart {
            get {
                // Options never start asynchronously; the setter throws for any value, including
                // false.
                return false; 
            }
            set {
                throw new ApkException( "Cannot set AsyncStart for options" );
            }
        }


        public EnumCommandType Type {
            get {
                return EnumCommandType.Option;
            }
        }


        public DateTime TimeStamp {
            get {
                // The getter always throws; the name is in the GetPropertiesToHide list, as are
                // the other throwing members ManualCommands and CommandParameters13.
                throw new NotSupportedException( "Option.Timestamp not supported" );
            }
        }


        public ManualCommandCollection GetOrCreateManualCommands() {
            throw new NotSupportedException( "HOption.GetOrCreateManualCommands" );
        }


        public ManualCommandCollection ManualCommands {
            get {
                throw new NotSupportedException( "HOption.ManualCommands" );
            }
        }


        public virtual void OnInternalDataChanged( object arg ) {
        }
        #endregion


        /// <summary>
        /// Enabled is always true, so this walks up the Parent chain recursively and yields true at
        /// the root, e.g. an option whose parent reports false returns false.
        /// </summary>
        public bool WillBeExecuted() {
            if (Enabled && Parent != null) {
                return Parent.WillBeExecuted();
            }
            return Enabled;
        }


        #region ICommand Members


        public string FullyQualifiedName {
            get {
                // Uses the runtime type, so a subclass reports its own assembly-qualified name.
                return GetType().AssemblyQualifiedName;
            }
            set {
                throw new ApkException( "HOption: cannot set FullyQualifiedName." );
            }
        }


        public CommandParameters13 CommandParameters13 {
            get {
                return _commandParameters13;
            }
            set {
                throw new NotSupportedException( "HOption.set_CommandParameters" );
            }
        }


        /// <summary>
        /// Name of the option.
        /// </summary>
        [Description( "Name of the option." )]
        public string Name {
            get {
                return _optionName;
            }
            set {
                _optionName = value;
            }
        }


        [Browsable( false )]
        public CommandCollection Commands {
            get {
                return null;
            }
            set {
                throw new NotSupportedException( "HOption:set_Commands. Cannot set commands collection." );
            }
        }


        public IExecCommand Parent {
            get {
                return _parent;
            }
            set {
                _parent = value;
            }
        }
        private IExecCommand _parent;


        public string Text {
            get {
                // A null or empty _text falls back to the localized text: with _text "" and
                // _localizedText "Limit", Text returns "Limit".
                if (_text == null)
                    return _localizedText;

                if (_text == "")
                    return _localizedText;

                return _text;
            }

            set {
                // Assigning the same value raises no TextChanged; assigning "" raises it with "",
                // while the getter then returns the localized text.
                if (_text == value)
                    return;

                _text = value;
                OnTextChanged( new ValueChangeEventArgs( _text ) );
            }
        }
        private string _text;


        public string LocalizedText {
            get {
                return _localizedText;
            }
            set {
                _localizedText = value;
            }
        }
        private string _localizedText;

        [NonSerialized]
        protected ValueChangeEventHandler _textChangedEventHandler;


        public event ValueChangeEventHandler TextChanged {

            add {
                _textChangedEventHandler += value;
            }

            remove {
                _textChangedEventHandler -= value;
            }
        }


        protected void OnTextChanged( ValueChangeEventArgs e ) {
            if (_textChangedEventHandler != null) {
                _textChangedEventHandler( this, e );
            }
        }


        public EnumCommandType CommandType {
            get {
                return EnumCommandType.Option;
            }
            set {
                throw new NotSupportedException( "HOption.set_CommandType" );
            }
        }
        #endregion


        #region [inparameter linking]
        public void UnLinkAndResetParameter( int index ) {
            // Resetting means linking the parameter at index to a fresh HObjectParameter wrapping
            // null.
            UnLinkAndLinkWithHObjectParameter( index, new HObjectParameter( null ) );
        }


        public void UnLinkAndLinkWithCommandHParameter( int index, CommandHParameter newCommandHObjectParameter ) {
            CommandParameters13[index].LinkTo( newCommandHObjectParameter );
        }


        public void UnLinkAndLinkWithHObjectParameter( int index, HObjectParameter newHObjectParameter ) {
            FunctionHandler.UnLinkAndLinkWithHObjectParameter( CommandParameters13[index], newHObjectParameter );
        }
        #endregion


        #region Find
        public List<T> Find<T>() where T : HOption {
            return Find<T>( this );
        }


        /// <summary>
        /// Collects matches depth-first: this option if it is a T, then the whole OnAction subtree,
        /// then the OnNoAction subtree. A null option gives an empty list. For a T root with one T
        /// child in OnAction, the result is [root, child].
        /// </summary>
        public static List<T> Find<T>( HOption option ) where T : HOption {
            List<T> ret = new List<T>();

            if (option == null) {
                return ret;
            }


            if (option is T) {
                ret.Add( (T)option );
            }


            foreach (HOption subOption in option.OnAction) {
                ret.AddRange( subOption.Find<T>() );
            }

            foreach (HOption subOption in option.OnNoAction) {
                ret.AddRange( subOption.Find<T>() );
            }

            return ret;
        }
        #endregion


        #region SetOption/"Reconnect options"
        /// <summary>
        /// Installs a clone of this option on execCommand. Parent is cleared before Clone so the
        /// serialized copy does not drag in the parent command, and it is restored once the clone
        /// has been installed.
        /// </summary>
        protected void SetOption( IOptionSupport execCommand ) {

            IExecCommand oldParent = this.Parent;
            this.Parent = null;

            HOption newOption = Clone();

            if (execCommand.Options != null) {
                // Only cutoffs with a non-empty LinkableAs from the command's current option tree
                // can be matched.
                IEnumerable<HOptionCutoffOnCalculatedProperty> oldCutoffs = execCommand.Options.Find<HOptionCutoffOnCalculatedProperty>()
                    .Where( oldCutoff => string.IsNullOrEmpty( oldCutoff.LinkableAs ) == false );
                IEnumerable<HOptionCutoffOnCalculatedProperty> newCutoffs = newOption.Find<HOptionCutoffOnCalculatedProperty>();

                // Pairs old and new cutoffs with equal LinkableAs; if several cutoffs share a
                // name, every combination of them becomes a pair.
                var oldNewJoined = oldCutoffs.Join( newCutoffs, oldCutoff => oldCutoff.LinkableAs, newCutoff => newCutoff.LinkableAs,
                    ( oldCutoff, newCutoff ) => new {
                        OldCutoff = oldCutoff,
                        NewCutoff = newCutoff
                    } );

                foreach (var old in oldNewJoined) {
                    const string parameterName = "Limit";
                    // The clone's Limit value is read before LinkTo and written back after it, so
                    // the new cutoff stays linked to the old cutoff's parameter yet keeps its own
                    // value.
                    var value = old.NewCutoff.CommandParameters13[parameterName].Value;
                    old.NewCutoff.CommandParameters13[parameterName].LinkTo( old.OldCutoff.CommandParameters13[parameterName] );
                    old.NewCutoff.CommandParameters13[parameterName].Value = value;
                }
            }

            // The command receives the clone, never this instance; the clone's Parent becomes the
            // command, the option stops being global, and the clone's tree is then bound.
            execCommand.Options = newOption;
            execCommand.Options.Parent = execCommand as IExecCommand;
            execCommand.IsGlobalOption = false;

            execCommand.Options.BindOption( execCommand );

            this.Parent = oldParent;
        }


        protected void SetPreScanOption( IOptionSupport execCommand ) {
            IExecCommand oldParent = this.Parent;
            this.Parent = null;

            // Same clone, parent, flag and bind sequence as SetOption, but without re-linking
            // cutoffs.
            execCommand.PreScanOptions = Clone();
            execCommand.PreScanOptions.Parent = execCommand as IExecCommand;
            execCommand.IsGlobalOption = false;

            execCommand.PreScanOptions.BindOption( execCommand );

            this.Parent = oldParent;
        }


        protected void SetPostScanOption( IOptionSupport execCommand ) {
            IExecCommand oldParent = this.Parent;
            this.Parent = null;

            // Same sequence as SetPreScanOption, applied to the post-scan slot.
            execCommand.PostScanOptions = Clone();
            execCommand.PostScanOptions.Parent = execCommand as IExecCommand;
            execCommand.IsGlobalOption = false;

            execCommand.PostScanOptions.BindOption( execCommand );

            this.Parent = oldParent;
        }


        /// <summary>
        /// Base binding only recurses into both child lists; subclasses override it to attach
        /// themselves to the command.
        /// </summary>
        internal virtual void BindOption( IOptionSupport execCommand ) {
            foreach (HOption subOption in OnAction) {
                subOption.BindOption( execCommand );
            }

            foreach (HOption subOption in OnNoAction) {
                subOption.BindOption( execCommand );
            }
        }


        /// <summary>
        /// A null option clears the slot, first detaching the old option's Parent so it no longer
        /// points at the command; otherwise the option's clone is installed.
        /// </summary>
        internal static void SetOption( HOption option, IOptionSupport execCommand ) {
            if (option == null) {
                if (execCommand.Options != null)
                    execCommand.Options.Parent = null;

                execCommand.Options = null;
                return;
            }

            option.SetOption( execCommand );
        }


        internal static void SetPreScanOption( HOption option, IOptionSupport execCommand ) {
            // Same null handling as SetOption, applied to PreScanOptions.
            if (option == null) {
                if (execCommand.PreScanOptions != null)
                    execCommand.PreScanOptions.Parent = null;

                execCommand.PreScanOptions = null;
                return;
            }

            option.SetPreScanOption( execCommand );
        }


        internal static void SetPostScanOption( HOption option, IOptionSupport execCommand ) {
            // Same null handling as SetOption, applied to PostScanOptions.
            if (option == null) {
                if (execCommand.PostScanOptions != null)
                    execCommand.PostScanOptions.Parent = null;

                execCommand.PostScanOptions = null;
                return;
            }

            option.SetPostScanOption( execCommand );
        }
        #endregion


        #region GetSummary
        /// <summary>
        /// By default the summary is the display text, including its fallback to the localized
        /// text.
        /// </summary>
        public virtual string GetSummary() {
            return Text;
        }
        #endregion


        #region OnActionCounter and OnNoActionCounter
        /// <summary>
        /// Counter for count how often the OnAction was executed.
        /// </summary>
        public int OnActionCounter {
            // While connected the embedded value is read and cached; while disconnected the last
            // cached or assigned value is returned.
            get {
                if (IsConnected) {
                    _onActionCounter = EmbeddedOptionBase.OnActionCounter;
                }
                return _onActionCounter;
            }
            set {
                // The local field is always updated, and it is pushed to the embedded object only
                // while connected; SyncHostToEmbedded pushes it later otherwise.
                _onActionCounter = value;
                if (IsConnected) {
                    EmbeddedOptionBase.OnActionCounter = _onActionCounter;
                }
            }
        }
        private int _onActionCounter = 0;


        /// <summary>
        /// Counter for count how often the OnNoAction was executed.
        /// </summary>
        public int OnNoActionCounter {
            get {
                if (IsConnected) {
                    _onNoActionCounter = EmbeddedOptionBase.OnNoActionCounter;
                }
                return _onNoActionCounter;
            }
            set {
                _onNoActionCounter = value;
                if (IsConnected) {
                    EmbeddedOptionBase.OnNoActionCounter = _onNoActionCounter;
                }
            }
        }
        private int _onNoActionCounter = 0;


        /// <summary>
        /// Reset counters.
        /// </summary>
        public virtual void Reset() {
            // Goes through the setters, so a connected option also resets its embedded counters;
            // the reset then recurses through both child lists.
            OnActionCounter = 0;
            OnNoActionCounter = 0;

            foreach (HOption subOption in OnAction) {
                subOption.Reset();
            }

            foreach (HOption subOption in OnNoAction) {
                subOption.Reset();
            }
        }
        #endregion


        #region EmbeddedOptionBase sync helper
        /// <summary>
        /// No IsConnected check: the caller must ensure EmbeddedOptionBase is non-null, as
        /// SyncHostToEmbedded does when it runs on a connected option.
        /// </summary>
        private void SyncHostToEmbeddedActionCounters() {
            EmbeddedOptionBase.OnActionCounter = this._onActionCounter;
            EmbeddedOptionBase.OnNoActionCounter = this._onNoActionCounter;
        }


        private void SyncEmbeddedToHostActionCounters() {
            this._onActionCounter = EmbeddedOptionBase.OnActionCounter;
            this._onNoActionCounter = EmbeddedOptionBase.OnNoActionCounter;
        }
        #endregion


        #region Deserialization
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialize( System.Runtime.Serialization.StreamingContext context ) {
            // If the serialized data left this field unset it is null here; recreating it keeps
            // RealtimeBehaviorDescriptors non-null.
            if (_realtimeBehaviorDescriptor == null) {
                _realtimeBehaviorDescriptor = new List<RealtimeBehaviorDescriptor>();
            }
        }
        #endregion


        #region ISimulatable Members
        public virtual SimulatorBase GetSimulator() {
            // Returns a new simulator for this option on every call.
            return new SimulatorBase( this );
        }


        /// <summary>
        /// Gets or sets the Renteria module this option is associated with.
        /// </summary>
        /// <value>
        /// The renteria module.
        /// </value>
        public virtual HRenteriaModuleBase RenteriaModule {
            get {
                // Options have no module by default; subclasses may override this, and the base
                // setter always throws.
                return null;
            }

            set {
                throw new NotSupportedException( "HOption.set_RenteriaModule" );
            }
        }
        #endregion
    }
}
