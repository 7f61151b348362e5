/*
 * Host-side abstract command that pairs itself with an embedded function object. It creates that
 * object through a FunctionCallLayer, pushes host settings down before a run and reads results
 * back afterwards. Start() drives a fixed sequence: Prepare creates or add-refs the embedded
 * object with the layer stored by SetFcl, SyncHostToEmbedded pushes settings, the post-creation
 * and PreStart hooks run, the embedded Start runs, SyncEmbeddedToHost reads results, and PostStart
 * and Complete run in a finally block, where Complete also releases the connection. Pre and post
 * GetSetValue lists become embedded linked lists whose handles are handed to the embedded object.
 * Command state is cached in _state, refreshed from the device on reads, and each real change
 * raises CommandStateChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers
{
	/// <summary>
	/// FunctionHandler combines embedded and software functionality
	/// </summary>
	[Serializable]
	public abstract class FunctionHandler: 
        HObjectBase, IPostCreatable, IExecCommand, IUriSupport, IRealtimeBehaviorSupport, ISimulatable, IPrePostConditions, IPrepareWithFcl
	{
        /// <summary>
        /// Delegates with an empty name and function ID 0, so the child commands, parameter set and
        /// Events list are set up the same way as on the named path.
        /// </summary>
        protected FunctionHandler()	
            : this(string.Empty, 0)
        {
            
		}

        /// <summary>
        /// Host copy of the enabled flag, defaulting to true. Prepare, Start and Complete test this
        /// field directly rather than the Enabled property, so those gates never query the device.
        /// </summary>
        private bool _bEnabled = true;        
		/// <summary>
		/// Last embedded timestamp read from the device. It is serialized, so UseTimeStampRefpoint
		/// can still convert it after the connection is gone.
		/// </summary>
		private long _timeStampEmbedded2;

        /// <summary>
        /// Target processor. It is marked NonSerialized, so its value is not written out with the
        /// rest of the object.
        /// </summary>
        [NonSerialized]
        private ProcessorType _processor = ProcessorType.USB_IF030;   //Processor target
   
        /// <summary>
        /// Name seeds both Name and LocalizedText, so Text shows the name until a separate text is
        /// assigned. The child collection is created with this handler as its owner.
        /// </summary>
        protected FunctionHandler(string name, int functionID)
        {
            _childCommands = new CommandCollection(this);
            _commandParameters13 = new CommandParameters13();            
            _name = name;
            _localizedText = name;
            _FunctionID = functionID;
            Events = new List<LogEvent>();
        }

        /// <summary>
        /// Adds this class's property names to the shared hide list first, then lets the base add
        /// its own entries.
        /// </summary>
        protected override void GetPropertiesToHide(List<string> propertiesToHide)
        {
            propertiesToHide.Add("EFunctionHandler");
            propertiesToHide.Add("FunctionID");
            propertiesToHide.Add("Name");
            propertiesToHide.Add("Uri");
            propertiesToHide.Add("Text");
            propertiesToHide.Add("Enabled");
            propertiesToHide.Add("LocalizedText");
            propertiesToHide.Add("ManualCommands");
            propertiesToHide.Add("AsyncStart");
            propertiesToHide.Add("GeneralSettingsTable");
            propertiesToHide.Add("Type");
            propertiesToHide.Add("Parent");
            propertiesToHide.Add("CommandResult");
            propertiesToHide.Add("CommandState");
            propertiesToHide.Add("FullyQualifiedName");
            propertiesToHide.Add("CommandParameters");
            propertiesToHide.Add("CommandParameters13");
            propertiesToHide.Add("TimeStamp");
            propertiesToHide.Add("TimeStampEmbedded");
            propertiesToHide.Add("ViewDataID");
            propertiesToHide.Add("IsGlobalSampler");
            propertiesToHide.Add("CommandUpdater");
            base.GetPropertiesToHide(propertiesToHide);
        }

        /// <summary>
		/// implementing constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
        protected FunctionHandler(SerializationInfo info, StreamingContext context)
        {
            // Walks every serializable field of the runtime type and reads it by name. A field
            // absent from the stream raises SerializationException, which is logged to the console
            // and leaves that field at its default, so streams that lack newer fields still load.
            foreach (FieldInfo field in System.Runtime.Serialization.FormatterServices.GetSerializableMembers(this.GetType(), context))
            {
                try
                {
                    field.SetValue(this, info.GetValue(field.Name, field.FieldType));
                }
                catch (SerializationException e)
                {
                    Console.WriteLine("Deserialize.cctor: Field {0} not found, {1}", field.Name, e.Message);
                }
            }
        }

        /// <summary>
        /// Returns unthreadsafe proxy device.
        /// </summary>
        [Category("Embedded")]        
        [Description("The Efunctionhandler.")]
        public EFunctionHandler EFunctionHandler
        {
            get
            {
                // The as-cast yields null when there is no embedded object or when it has another
                // type. Callers such as SyncEmbeddedToHost rely on that null to skip their work.
                return EObjectBase as EFunctionHandler;
            }
        }

        public ProcessorType Processor
        {
            get
            {
                return _processor;
            }
            set { _processor = value; }
        }

        /// <summary>
        /// Checks if FunctionHandler object hold given handle.
        /// </summary>
        /// <param name="handle">Handle to check.</param>
        /// <returns></returns>
        public bool IsWithFunctionHandlerHandle(int handle)
		{
			// Throws instead of returning false when not connected, because Handle is only
			// meaningful while an embedded object exists.
			if (!IsConnected)
			{
				throw new ApkExceptionEObjectNotConnected(this.ToString() + " IsWithFunctionHandlerHandle");
			}
			return Handle == handle;
		}

    	#region Properties
        [Category("Properties misc."),
        Description("ID from which the Emb.FH will be created.")]
        public int FunctionID
		{
			get
			{
				return _FunctionID;
			}
			set
			{
				_FunctionID = value;
			}
		}


		[Category("Properties misc."),
        Description("Name of the function.")]
        public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

        /// <summary>
		/// Bool to tell if protocoll should be executed or not. It's no Apk-parameter, so it's done here.
		/// </summary>
		[Description("Enabled/disable function in sequence.")]
        public bool Enabled
		{
			get
			{
                // Only when connected and UseEmbeddedValues is set does the device value overwrite
                // the host field. A later read after disconnecting therefore returns the last
                // value seen on the device.
                if (IsConnected && UseEmbeddedValues)
                {
                    _bEnabled = ((EFunctionHandler)EObjectBase).Enabled;
                }
                return _bEnabled;
			}
			set
			{
				_bEnabled = value;
                // The host field is always updated, and the device is updated as well only while
                // connected. An offline change is pushed later by SyncHostToEmbedded.
                if (IsConnected)
                {
                    ((EFunctionHandler)EObjectBase).Enabled = _bEnabled;
                }
			}
		}

        /// <summary>
        /// True only if this handler and every ancestor up the Parent chain are enabled, because
        /// the check recurses upward. For example, this handler enabled under a disabled parent
        /// gives false.
        /// </summary>
        public bool WillBeExecuted()
        {
            if (Enabled && Parent != null)
            {
                return Parent.WillBeExecuted();
            }
            return Enabled;
        }

        /// <summary>
        /// Holds entries appended by AddEvent. OnDeserialize recreates it as an empty list when the
        /// stream had none.
        /// </summary>
        public List<LanvaVan.Utils.General.LogEvent> Events { get; private set; }       
        #endregion

        #region ReleaseConnection and CreateOrAddRef... related
        /// <summary>
        /// Releases each host parameter's embedded connection, then each supported pre and post
        /// GetSetValue, then clears, releases and drops the embedded linked lists. The base release
        /// runs last, after all of these sub-components are gone.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            foreach (CommandHParameter hparam in CommandParameters13.CommandParameters<CommandHParameter>())
            {
                hparam.HParameter.ReleaseConnection();
            }

            if (PreGetSetValues != null)
            {                
                foreach (GetSetValue gs in GetSetValue.GetSetValuesSupportedByTarget(PreGetSetValues))
                {
                    gs.ReleaseConnection();
                }
                if (_preLinkedList != null)
                {
                    _preLinkedList.Clear();
                    _preLinkedList.Release();
                }
                // Nulling the list makes SyncHostToEmbedded send handle 0 until
                // CreateSubComponents builds a new list.
                _preLinkedList = null;
            }


            if (PostGetSetValues != null)
            {
                foreach (GetSetValue gs in GetSetValue.GetSetValuesSupportedByTarget(PostGetSetValues))
                {
                    gs.ReleaseConnection();
                }
                if (_postLinkedList != null)
                {
                    _postLinkedList.Clear();
                    _postLinkedList.Release();
                }
                _postLinkedList = null;
            }
            base.ReleaseSubComponents();
        }

        /// <summary>
        /// FunctionID selects which embedded function the new embedded object is created for.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new EFunctionHandler(FunctionID, fcl);
		}

        /// <summary>
        /// Parameters are created first, through the overridable hook. Then each non-empty pre or
        /// post list becomes an embedded linked list, filled with handles in the order of the
        /// filtered host list, so the embedded execution order follows that list.
        /// </summary>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            OnCreateSubcomponents(EFunctionHandler, fcl);
            
            if(PreGetSetValues != null && PreGetSetValues.Count > 0)
            {
                _preLinkedList = new LinkedListEmb(fcl);       
                foreach (GetSetValue gs in GetSetValue.GetSetValuesSupportedByTarget(PreGetSetValues))
                {
                    gs.CreateOrAddRefEmbObject(fcl);
                    // The GetSetValue must exist on the embedded side before its handle can be
                    // read and appended.
                    _preLinkedList.Add(gs.Handle);
                }
            }

            if (PostGetSetValues != null && PostGetSetValues.Count > 0)
            {
                _postLinkedList = new LinkedListEmb(fcl);
                foreach (GetSetValue gs in GetSetValue.GetSetValuesSupportedByTarget(PostGetSetValues))
                {
                    gs.CreateOrAddRefEmbObject(fcl);
                    _postLinkedList.Add(gs.Handle);
                }                    
            }
            base.CreateSubComponents(fcl);            
        }
		
		/// <summary>
		/// The default hook creates the parameter objects. An override that does not call the base
		/// skips parameter creation entirely.
		/// </summary>
		protected virtual void OnCreateSubcomponents(EFunctionHandler fh, FunctionCallLayer fcl)
		{
            CreateOrAddRefParameters(fh, fcl);
        }

        private void CreateOrAddRefParameters(EFunctionHandler fh, FunctionCallLayer fcl)
        {
            // The slot number passed on is the position within the enumerated CommandHParameter
            // sequence, starting at 0. For three such parameters, the slots are 0, 1 and 2.
            int i = 0;
            foreach (CommandHParameter hparam in CommandParameters13.CommandParameters<CommandHParameter>())
            {
                hparam.HParameter.CreateOrAddRefEmbObject(fh, i++, fcl);
            }
        }

        #endregion

        #region Host/embedded sync related
        /// <summary>
        /// Does nothing when no embedded object exists. Otherwise it pushes, in order, the enabled
        /// flag, every parameter whose direction is not Out, property buffers and options where
        /// those interfaces are implemented, and finally the pre and post values with their list
        /// handles.
        /// </summary>
        public override void SyncHostToEmbedded()
         {
             EFunctionHandler efh = EObjectBase as EFunctionHandler;
             if (efh == null)
             {
                 return;
             }
             efh.Enabled = _bEnabled;
            
             foreach (CommandHParameter hparam in CommandParameters13.CommandParameters<CommandHParameter>())
             {
                 // Out parameters are produced by the device, so sending them down would only
                 // overwrite results.
                 if (hparam.Direction != IParameterDirection.Out)
                 {
                     hparam.HParameter.SyncHostToEmbedded();
                 }                 
             }
             IPropertyBufferSupport pbs = this as IPropertyBufferSupport;
             if (pbs != null)
             {
                 foreach (HPropertyBufferContainer pbc in pbs.PropertyBufferContainers)
                 {
                     pbc.SyncHostToEmbedded();
                 }
             }

             IOptionSupport optionSupport = this as IOptionSupport;
             if (optionSupport != null)
             {
                 if (optionSupport.Options != null)
                 {
                     optionSupport.Options.SyncHostToEmbedded();
                 }
             }
             
             //Pre/post action(=GetSetValue...)
             int nHandle = 0;
             // A handle of 0 is sent when no list exists, which clears any handle the embedded
             // object held from an earlier run.
             if (_preLinkedList != null)
             {
                 foreach (GetSetValue gs in GetSetValue.GetSetValuesSupportedByTarget(PreGetSetValues))
                 {
                    gs.SyncHostToEmbedded();
                 }
                 nHandle = _preLinkedList.Handle;
             }
             efh.PreGetSetValuesHandle = nHandle;
             nHandle = 0;
             if (_postLinkedList != null)
             {
                 foreach (GetSetValue gs in GetSetValue.GetSetValuesSupportedByTarget(PostGetSetValues))
                 {
                     gs.SyncHostToEmbedded();
                 }
                 nHandle = _postLinkedList.Handle;
             }
             efh.PostGetSetValuesHandle = nHandle;
        }        
        
        public override void SyncEmbeddedToHost()
        {
            if (EFunctionHandler == null)
            {
                return;
            }

            // Unlike the Enabled getter, this copy does not depend on UseEmbeddedValues.
            _bEnabled = EFunctionHandler.Enabled;
            
            //Reading these values brings a deserialised FunctionHandler back to the right embedded state.
            long timeStamp = this.TimeStampEmbedded;
            LanvaVan.Utils.Sequencer.CommandState commandState = this.CommandState;

            foreach (CommandHParameter hparam in CommandParameters13.CommandParameters<CommandHParameter>())
            {
                // Only parameters that ask for it are read back, which leaves host-only values
                // untouched.
                if (hparam.RequireSyncFromEmbeddedToHost)
                {
                    hparam.SyncEmbeddedToHost(); 
                }                               
            }

            if (PreGetSetValues != null)
            {
                foreach (GetSetValue gs in GetSetValue.GetSetValuesSupportedByTarget(PreGetSetValues))
                {
                    gs.SyncEmbeddedToHost();
                }
            }
            if (PostGetSetValues != null)
            {
                foreach (GetSetValue gs in GetSetValue.GetSetValuesSupportedByTarget(PostGetSetValues))
                {
                    gs.SyncEmbeddedToHost();
                }
            }
        }
        #endregion

        /// <summary>
        /// Default implementation returns no updater. Because the getter caches only non-null
        /// results, a null return means this factory is called again on every read.
        /// </summary>
        protected virtual CommandUpdater CreateCommandUpdater()
        {
            return null;
        }

        public CommandUpdater CommandUpdater
        {
            get
            {
                if (_commandUpdater == null)
                {
                    _commandUpdater = CreateCommandUpdater();
                }
                return _commandUpdater;
            }
            // The current updater is disposed before it is replaced, so any instance taken out of
            // this property must no longer be in use afterwards.
            set
            {
                if (_commandUpdater != null)
                {
                    _commandUpdater.Dispose();
                }
                _commandUpdater = value;
            }
        }
        #region Control
        /// <summary>
        /// A disabled handler creates no embedded object. OnPrepare uses the layer stored by SetFcl
        /// and does not read args.
        /// </summary>
        public void Prepare(object[] args)
        {
            if (_bEnabled)
            {
                OnPrepare(args);
            }
        }

        public virtual void OnPrepare(object[] args)
        {
            CreateOrAddRefEmbObject(_fcl);            
        }

        /// <summary>
        /// Each control call here forwards to a virtual hook whose default sends one state to the
        /// device: Hold sends Paused, Continue sends Running, Abort sends Aborted, AbortTotal sends
        /// TotalAborted and Stop sends Stopped.
        /// </summary>
        public void Hold()
        {
            OnHold();
        }

        public virtual void OnHold()
        {                        
            Interrupt(CommandState.Paused);            
        }

        public void Continue()
        {
            OnContinue();
        }

        public virtual void OnContinue()
        {                        
            Interrupt(CommandState.Running);            
        }


		public void Abort()
		{	
			OnAbort();
		}

        public virtual void OnAbort()
        {
            Interrupt(CommandState.Aborted);            
        }

        public void AbortTotal()
        {
            OnAbortTotal();
        }

        public virtual void OnAbortTotal()
        {
            Interrupt(CommandState.TotalAborted);
        }

        public void Stop()
        {
            OnStop();
        }

        public virtual void OnStop()
        {
            Interrupt(CommandState.Stopped);
        }

        public void Interrupt(CommandState state)
        {
            // Retries the interrupt, a second apart, for as long as USB timeouts occur, with no limit.
            // Any other exception leaves the loop and propagates to the caller. When no embedded
            // object exists, nothing is sent.
            bool retry = true;
            while(retry)
            {
                try
                {
                    if (EFunctionHandler != null)
                    {
                        EFunctionHandler.Interrupt(state);
                    }
                }
                catch (USBTimeoutException)
                {   
                    System.Threading.Thread.Sleep(1000);
                    continue;  
                }                                    
                retry = false;
            }      
        }

        [Category("Properties misc."),
        Description("Whether the function is currently executed."),
        Browsable(false)]
        public bool IsExecuting
        {
            get
            {
                VerifyIfConnected("FunctionHandler.IsExecuting");
                return EFunctionHandler.IsExecuting;
            }
        }
        #endregion

        #region IUriSupport
        [Category("Serialization")]
        public string Uri
        {
            get
            {
                // Builds a dotted path from the root down. For example, a parent Uri of "Main" and
                // a Name of "CV" give "Main.FunctionHandler.CV".
                string uri = string.Format("FunctionHandler.{0}", Name);
                if (_parent != null)
                    return _parent.Uri + "." + uri;
                else
                    return uri;
            }
        }
        #endregion

        public void PostCreation13()
        {
            // This guard prevents a parameter's PostCreation13 that calls back into this handler
            // from recursing. The flag is NonSerialized, so it starts false after deserialization.
            if (_postCreating)
            {
                return;
            }
            _postCreating = true;
            foreach (CommandHParameter hparam in CommandParameters13.CommandParameters<CommandHParameter>())
            {
                IPostCreatable pc = hparam.HParameter as IPostCreatable;
                if (pc != null)
                {
                    pc.PostCreation13();
                }
            }
            _postCreating = false;
        }


        public string FullyQualifiedName
        {
            get
            {
                // Reports the runtime type, so each derived class returns its own
                // assembly-qualified name. The setter always throws.
                return this.GetType().AssemblyQualifiedName;
            }
            set
            {
                throw new ApkException("Cannot set FullyQualifiedName");
            }
        }

        public virtual EnumCommandType Type
        {
            get
            {
                return EnumCommandType.Embedded;
            }
        }

        public virtual CommandCollection Commands
        {
            get
            {
                // Recreated on demand if the field is null. Because the setter always throws, the
                // collection is only ever changed in place.
                if (_childCommands == null)
                {
                    _childCommands = new CommandCollection(this);
                }
                return _childCommands;
            }
            set
            {
                throw new ApkException(string.Format("Cannot set CommandCollection for {0}", this));
            }
        }

        public IExecCommand Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        public string Text
        {
            get
            {
                // An empty or null _text falls back to LocalizedText. For example, after Text is
                // set to "", the getter returns the localized text.
                if (string.IsNullOrEmpty(_text))
                {
                    return _localizedText;
                }
                else
                {
                    return _text;
                }
            }
            set
            {
                // Assigning an equal value returns early, so TextChanged fires only on a real
                // change.
                if (_text == value)
                {
                    return;
                }
                _text = value;
                OnTextChanged(new ValueChangeEventArgs(_text));
            }
        }

        public string LocalizedText
        {
            get
            {
                return _localizedText;
            }
            set
            {
                _localizedText = value;
            }
        }

        /// <summary>
        /// NonSerialized, so subscribers are not written out and must subscribe again after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        protected ValueChangeEventHandler _textChangedEventHandler;

        protected void OnTextChanged(ValueChangeEventArgs e)
        {
            if (_textChangedEventHandler != null)
            {
                _textChangedEventHandler(this, e);
            }
        }
              
        public event ValueChangeEventHandler TextChanged
        {
            add
            {
                _textChangedEventHandler += value;
            }
            remove
            {
                _textChangedEventHandler -= value;
            }
        }


        public string ViewDataID
        {
            get
            {
                return this._viewDataID;
            }
            set
            {
                _viewDataID = value;
            }
        }     
        
        /// <summary>
        /// Manual commands are not supported here. This method and the ManualCommands getter both
        /// throw.
        /// </summary>
        public ManualCommandCollection GetOrCreateManualCommands()
        {
            throw new NotSupportedException("FunctionHandler.GetOrCreateManualCommands");          
        }

        public ManualCommandCollection ManualCommands
        {
            get
            {
                throw new NotSupportedException("FunctionHandler.ManualCommands");
            }
        }



        public event CommandStateChangeEventHandler CommandStateChanged
        {
            add
            {
                _commandStateChanged += value;
            }
            remove
            {
                _commandStateChanged -= value;
            }
        }

		/// <summary>
		/// Raises the layer's timeout only when the requested value is larger, and restores it in
		/// finally even if Start throws. With a current value of 5000, a request of 20000 runs at
		/// 20000 and then restores 5000, while a request of 1000 leaves 5000 untouched.
		/// </summary>
		public void Start(int functionTimeOut)
		{
            if (_fcl == null)
            {
                throw new InvalidOperationException("Call SetFcl before Start");
            }
            int timeOutBackup = _fcl.FunctionTimeOut;
            bool resetTimeOut = false;
            if (timeOutBackup < functionTimeOut)
            {
                _fcl.FunctionTimeOut = functionTimeOut;
                resetTimeOut = true;
            }
            try
            {
                Start();
            }
            finally
            {
                if (resetTimeOut)
                {
                    _fcl.FunctionTimeOut = timeOutBackup;
                }
            }
		}

		/// <summary>
		/// Gated on the host enabled field, so a disabled handler runs none of the OnStart
		/// sequence.
		/// </summary>
		public void Start()
		{
            if (_bEnabled)
            {
                OnStart();
            }
		}

		public virtual void OnStart()
		{
            Exception exception = null;
            try
            {
                // Creates or add-refs the embedded object through the stored layer, which the
                // following sync calls need in place.
                Prepare(null);
                SyncHostToEmbedded();
                // The class itself implements IPostCreatable, so this test passes for every
                // instance.
                if (this is IPostCreatable)
                {
                    ((IPostCreatable)this).PostCreation13();
                }
                if (this is IPrePostExecute)
                {
                    ((IPrePostExecute)this).PreStart();
                }
                // Calls the object[] overload, which sets the state to Running and starts the
                // embedded function.
                Start(null);
                SyncEmbeddedToHost();
            }
            catch (Exception ex)
            {                                
                // The first failure is kept so that the finally block can rethrow it in place of a
                // later error from PostStart or Complete.
                exception = ex;
                throw ex;
            }
            finally
            {
                // PostStart and Complete always run, so the connection is released even after a
                // failure. If Start fails with error A and Complete then fails with error B, error
                // A is what propagates.
                try
                {
                    if (this is IPrePostExecute)
                    {
                        ((IPrePostExecute)this).PostStart();
                    }
                    Complete(null);  
                }
                catch (Exception ex)
                {
                    if (exception != null)
                    {
                        throw exception;
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Polls CommandState with no delay until it reads Running or Paused. It sleeps one second
        /// after each USB timeout and keeps polling through every other state.
        /// </summary>
        private void WaitForCommandToFinish()
        {
            bool bWaiting = true;
            while (bWaiting)
            {
                try
                {
                    CommandState state = CommandState;
                    if (state == CommandState.Running)
                    {
                        bWaiting = false;
                    }
                    if (state == CommandState.Paused)
                    {
                        bWaiting = false;
                    }
                }
                catch (USBTimeoutException)
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
            }
        }

		public virtual void Reset()
		{
			// Goes through the setter, so listeners see the change. While the state is Created,
			// GetSetpointSimulator does not cache its result.
			CommandState = CommandState.Created;
		}

        public virtual CommandState CommandState
        {
            get
            {
                // While in PostProcessing or Done, or when disconnected, the cached value is
                // returned unchanged.
                if (_state != CommandState.PostProcessing
                    && _state != CommandState.Done
                    && IsConnected)
                {
                    // updated from device whenever not in post-processing (OnComplete)
                    // or when it's independent from disconnection (Done)
                    CommandState readState = (CommandState)EFunctionHandler.CommandState;
                    // The event fires with the old and new state only when the device value
                    // differs from the cache, so repeated reads of an unchanged state raise
                    // nothing.
                    if (!_state.Equals(readState))
                    {
                        CommandStateEventArgs args = new CommandStateEventArgs(_state, readState);
                        _state = readState;
                        OnCommandStateChange(args);
                    }
                }
                return _state;
            }
            set
            {
                // Assigning the current state again is ignored and raises no event.
                if (!_state.Equals(value))
                {
                    CommandStateEventArgs args = new CommandStateEventArgs(_state, value);
                    _state = value;
                    OnCommandStateChange(args);
                }
            }
        }

        protected virtual void OnCommandStateChange(CommandStateEventArgs e)
        {
            if (_commandStateChanged != null)
            {
                _commandStateChanged(this, e);
            }
        }

        public void Start(object[] args)
        {
            if (_bEnabled)
            {
                OnStart(args);
            }
        }

        public virtual void OnStart(object[] args)
        {            
            // The state is set before the device call, so listeners see Running even when the
            // start times out. A USB timeout is swallowed and leaves the state at Running, while
            // other exceptions propagate.
            CommandState = CommandState.Running;

            try
            {
                EFunctionHandler.Start();
            }
            catch (USBTimeoutException)
            { } 
        }

        public void Complete(object[] args)
        {
            if (_bEnabled)
            {
                // The hook runs while still connected, and the release follows it. The state check
                // below then reads the cache, because the getter queries the device only while
                // connected.
                OnComplete(args);
                ReleaseConnection();

                // don't overwrite any command state that might have been assigned
                // during OnComplete
                if (CommandState == CommandState.EmbeddedDone)
                {
                    CommandState = CommandState.Done;
                }
            }
        }

        protected virtual void OnComplete(object[] args)
        {

        }

        public bool AsyncStart
        {
            get
            {
                return _asyncStart;
            }
            set
            {
                _asyncStart = value;
            }
        }

        public GeneralSettingsTable GeneralSettingsTable
        {
            get
            {
                return _settingsTable;
            }
            set
            {
                _settingsTable = value;
            }
        }

        /// <summary>
        /// Similar to RealTimeData's Process method.
        /// Allows commands to exchange methods post protocol execution.
        /// </summary>
        /// <param name="arg"></param>
        public virtual void OnInternalDataChanged(object arg)
        {

        }

        /// <summary>
        /// The base estimate is 0, and derived classes supply their own duration.
        /// </summary>
        public virtual double GetEstimatedDuration()
        {
            return 0;
        }

        public virtual double GetTotalEstimatedDuration()
        {
            // Adds this handler's own estimate to the recursive totals of its children that
            // implement IExecCommand, and ignores all other children. For example, 0 plus child
            // totals of 2.5 and 1.0 gives 3.5.
            return GetEstimatedDuration() + Commands.OfType<IExecCommand>().Sum(child => child.GetTotalEstimatedDuration());
        }

        public override string ToString()
        {
            // Produces "Text(name)", for example "Cyclic(CV)". Exception messages in this class
            // use this form.
            return string.Format("{0}({1})", Text, _name);
        }

        public long TimeStampEmbedded
        {
            get
            {
                // Refreshes the cache while connected, and otherwise returns the last value read.
                if (IsConnected)
                {
                    _timeStampEmbedded2 = EFunctionHandler.TimeStampEmbedded2;
                }
                return _timeStampEmbedded2;
            }
        }

        /// <summary>
        /// Set only by UseTimeStampRefpoint, and holds the DateTime default until that method has
        /// been called.
        /// </summary>
        private DateTime _timeStamp;
        [FormattedString("{0:dd/MM/yy hh:mm:ss}")]
        [TypeConverter(typeof(FormattedStringTypeConverter<DateTime>))]
        public DateTime TimeStamp
        {
            get
            {
                return _timeStamp;
            }
        }

        internal void UseTimeStampRefpoint(EmbeddedTimeStamp embeddedTimeStamp)
        {
            if (embeddedTimeStamp == null)
            {
                throw new ArgumentNullException("FunctionHandler.UseTimeStampRefpoint embeddedTimeStamp == null.");
            }
            // Converts the cached embedded value without reading the device, so TimeStampEmbedded
            // should have been read while connected for the result to be current.
            _timeStamp = embeddedTimeStamp.TimeToWindows(_timeStampEmbedded2);
        }

        #region CommandParameter handling
        public void UnLinkAndLinkWithHObject(int index, HObjectBase newHObject)
        {
            UnLinkAndLinkWithHObject(CommandParameters13[index], newHObject);
        }

        public void UnLinkAndResetParameter(int index)
        {
            UnLinkAndLinkWithHObject(index, null);
        }

        /// <summary>
        /// Wraps the object in a new HObjectParameter. Passing null is how UnLinkAndResetParameter
        /// unlinks a slot.
        /// </summary>
        public static void UnLinkAndLinkWithHObject(ICommandParameter commandParameter, HObjectBase newHObject)
        {
            UnLinkAndLinkWithHObjectParameter(commandParameter, new HObjectParameter(newHObject));            
        }

        public void UnLinkAndLinkWithHObjectParameter(int index, HObjectParameter newHObjectParameter)
        {
            UnLinkAndLinkWithHObjectParameter(CommandParameters13[index], newHObjectParameter);
        }

        public static void UnLinkAndLinkWithHObjectParameter(ICommandParameter commandParameter, HObjectParameter newHObjectParameter)
        {
            // Links the existing command parameter to a freshly built CommandHParameter that wraps
            // the given value.
            commandParameter.LinkTo(new CommandHParameter("", "null", newHObjectParameter));
        }

        public void UnLinkAndLinkWithCommandHParameter(int index, CommandHParameter newCommandHObjectParameter)
        {
            CommandParameters13[index].LinkTo(newCommandHObjectParameter);
        }

        /// <summary>
        /// Returns null only when the parameter set itself is missing. The entry at the index must
        /// be a CommandHParameter.
        /// </summary>
        protected IParameter GetHostInnerParameter(int index)
        {
            if (this.CommandParameters13 != null)
            {
                return ((this.CommandParameters13[index] as CommandHParameter).HParameter).InnerParameterObject;   
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The named entry must exist and must be a CommandHParameter.
        /// </summary>
        protected object GetHostInnerParameter(String name)
        {
            return ((this.CommandParameters13[name] as CommandHParameter).HParameter).InnerParameterObject;
        }


        public bool UseEmbeddedValues
        {
            get
            {
                return _useEmbeddedValues;
            }
            set
            {
                // The flag is copied to every host parameter and to the parameters of every
                // HOption in the options, so the Enabled getter and the parameters all agree on
                // whether device values win.
                _useEmbeddedValues = value;
                foreach (CommandHParameter hparam in CommandParameters13.CommandParameters<CommandHParameter>())
                {
                    hparam.HParameter.UseEmbeddedValue = value;
                }

                //Option handling
                IOptionSupport ios = this as IOptionSupport;
                if (ios != null)
                {
                    if (ios.Options != null)
                    {
                        foreach (HOption ho in ios.Options.Find<HOption>())
                        {
                            foreach (CommandHParameter hparam in ho.CommandParameters13.CommandParameters<CommandHParameter>())
                            {
                                hparam.HParameter.UseEmbeddedValue = value;
                            }
                        }
                    }
                }
            }
        }

        public CommandParameters13 CommandParameters13
        {
            get
            {
                return _commandParameters13;
            }
            // The setter is protected, so a derived class may replace the whole parameter set.
            protected set
            {
                _commandParameters13 = value;
            }
        }
        #endregion

        #region ## ISimulatable ##

        SimulatorBase ISimulatable.GetSimulator()
        {
            // Each call returns a new simulator wrapping this handler.
            return new SimFHSimulatorBase(this);
        }
        #endregion

        #region Pre/post actions
        /// <summary>
        /// Either list may be null, and every user checks for that. On connect, each supported
        /// entry becomes one element of an embedded linked list.
        /// </summary>
        [Editor(typeof(GetSetValueCollectionEditorEx), typeof(UITypeEditor))]
        [DisplayName("Pre Autolab control")]
        public virtual List<GetSetValue> PreGetSetValues
        {
            get { return _preListGetSetValues; }
            set { _preListGetSetValues = value; }
        }

        [Editor(typeof(GetSetValueCollectionEditorEx), typeof(UITypeEditor))]
        [DisplayName("Post Autolab control")]
        public virtual List<GetSetValue> PostGetSetValues
        {
            get { return _postListGetSetValues; }
            set { _postListGetSetValues = value; }
        }

        /// <summary>
        /// Creates the list if needed, then adds read-mode values for the EI's CurrentRange and
        /// Mode and for each setpoint's FutureSetpointContribution. Entries already present by name
        /// and target are skipped, so repeated calls add nothing new. CreateSetpointCalculator(HEI)
        /// reads exactly these entries back.
        /// </summary>
        protected void AddPreSampleGetSetValues(HEI ei)
        {
            if (PreGetSetValues == null)
            {
                PreGetSetValues = new List<GetSetValue>();
            }

            AddPreSampleGetSetValues(ei, "CurrentRange");
            AddPreSampleGetSetValues(ei, "Mode");
            foreach (HEISetpoint setpoint in ei.HEISetpointControl.HEISetpointCollection)
            {
                AddPreSampleGetSetValues(setpoint, "FutureSetpointContribution");
            }
        }

        /// <summary>
        /// Mirrors the add method, and returns quietly when the EI or the list is null.
        /// </summary>
        protected void RemovePreSampleGetSetValues(HEI ei)
        {
            if(ei == null)
            {
                return;
            }
            if (PreGetSetValues == null)
            {
                return;
            }
            RemovePreSampleGetSetValues(ei, "CurrentRange");
            RemovePreSampleGetSetValues(ei, "Mode");
            foreach (HEISetpoint setpoint in ei.HEISetpointControl.HEISetpointCollection)
            {
                RemovePreSampleGetSetValues(setpoint, "FutureSetpointContribution");
            }
        }



        protected void AddPreSampleGetSetValues(IGetSetValueDescriptor target, string name)
        {
            // Adds an entry only if none with this name and target exists and the descriptor
            // actually produced one. A null result from the descriptor is ignored.
            if (GetTheGetSetValue(target, name) == null)
            {
                GetSetValue gs = CreateTheGetSetValue(target, name);
                if (gs != null)
                {
                    PreGetSetValues.Add(gs);
                }
            }
        }

        protected void RemovePreSampleGetSetValues(IGetSetValueDescriptor target, string name)
        {
            GetSetValue gs = GetTheGetSetValue(target, name);
            if (gs == null)
            {
                return;
            }
            PreGetSetValues.Remove(gs);
        }

        private GetSetValue CreateTheGetSetValue(IGetSetValueDescriptor target, string name)
        {
            GetSetValue gs = (target.GetGetSetValueDescriptor().CreateGetSetValue(name));
            if (gs != null)
            {
                // Entries created here are marked as read-mode values.
                gs.ReadWriteMode = GetSetValue.EnumReadWriteMode.Read;
            }
            return gs;
        }

        protected GetSetValue GetTheGetSetValue(IGetSetValueDescriptor target, string name)
        {
            // Returns the first entry whose name and target both match. PreGetSetValues must not
            // be null when this is called.
            return PreGetSetValues.Find(
                delegate(GetSetValue gs)
                {
                    if (gs.Name.Equals(name) && gs.Target.Equals(target))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            );
        }

        protected GetSetValue<T> GetTheGetSetValue<T>(IGetSetValueDescriptor target, string name)
        {
            GetSetValue gs = GetTheGetSetValue(target, name);
            // Returns null when no entry matches or when the entry's type argument differs from T.
            return gs as GetSetValue<T>;
        }
        #endregion

        #region Setpoint simulator

        /// <summary>
        /// After the first calculator is cached, it is returned on every later call. While the
        /// state is Created, a fresh calculator is built on each call and is not cached, so one
        /// built before a run is never reused during it.
        /// </summary>
        public SetpointCalculator GetSetpointSimulator()
        {
            if (_setpointCalculator != null)
            {
                return _setpointCalculator;
            }

            SetpointCalculator setpointCalculator = CreateSetpointCalculator();
            if (CommandState != CommandState.Created)
            {
                return _setpointCalculator = setpointCalculator;
            }
            else
            {
                return setpointCalculator;
            }
        }

        protected virtual SetpointCalculator CreateSetpointCalculator()
        {
            // The base has no calculator, so a derived class must override this before
            // GetSetpointSimulator is used.
            throw new NotImplementedException(string.Format("No CreateSetpointSimulator for {0}", this));
        }

        protected virtual SetpointCalculator CreateSetpointCalculator(HEI ei)
        {
            // Mode and CurrentRange come from the pre-sample values, which
            // AddPreSampleGetSetValues must have added for this EI.
            Mode mode = GetTheGetSetValue<Mode>(ei, "Mode").ValueT;
            CurrentRange currentRange = GetTheGetSetValue<CurrentRange>(ei, "CurrentRange").ValueT;

            ActiveEI activeEI = MainModuleSelect.DetermineActiveEI(mode, currentRange);

            SetpointCalculator setpointCalculator = new SetpointCalculator(ei, mode, currentRange, false, activeEI);

            // For each setpoint of the active EI, a stored future contribution is converted
            // through SetpointToVoltage and written to the matching setpoint in the calculator.
            // Setpoints without a stored value keep their defaults.
            foreach (HEISetpoint setpoint in ei.HEISetpointControl.GetSetpointCollection(activeEI))
            {
                GetSetValue<double> gsFutureSetpointContribution = GetTheGetSetValue<double>(setpoint, "FutureSetpointContribution");
                if (gsFutureSetpointContribution != null)
                {
                    double potential = setpointCalculator.SetpointToVoltage(gsFutureSetpointContribution.ValueT);
                    setpointCalculator.FindHEISetpoint(setpoint).SetpointContribution = potential;
                }
            }

            return setpointCalculator;
        }
        #endregion

        #region IPrepareWithFcl Members
        /// <summary>
        /// The stored layer is used by OnPrepare and by Start(int). It is NonSerialized, so SetFcl
        /// must be called again after deserialization.
        /// </summary>
        public void SetFcl(FunctionCallLayer fcl)
        {
            _fcl = fcl;
        }

        public FunctionCallLayer Fcl
        {
            get
            {
                return _fcl;
            }
        }
        #endregion

        #region IRealtimeBehaviorSupport Members
        [Browsable(false)]
        public IList<RealtimeBehaviorDescriptor> RealtimeBehaviorDescriptors
        {
            get { return _realtimeBehaviorDescriptor; }
        }
        #endregion

        /// <summary>
        /// Fills the lists that older streams lack. NonSerialized fields such as the embedded lists
        /// and the layer remain null.
        /// </summary>
        [OnDeserialized]	
        void OnDeserialize(StreamingContext context)
        {
            //for old protocols
            if (_realtimeBehaviorDescriptor == null)
            {
                _realtimeBehaviorDescriptor = new List<RealtimeBehaviorDescriptor>();
            }
            if (Events == null)
            {
                Events = new List<LogEvent>();
            }
        }

        protected void RemoveHiddenMathParserIndexers(string parameterNameIndex)
        {
            IParameter paramIndices = null;
            // The existing parameter object is captured before the child commands are removed, so
            // it can be reused below.
            if (CommandParameters13.Contains(parameterNameIndex))
            {
                paramIndices = CommandParameters13[parameterNameIndex].Parameter;
            }
            // ToList snapshots the matching commands so that Commands can be modified while the
            // loop runs.
            foreach (ICommand command in Commands.Where(c => c.ViewDataID == "HiddenMathParser" && c.FullyQualifiedName.Contains("IndexerCommand")).ToList())
            {
                Commands.Remove(command);                
            }
            // The check is repeated after the removals. paramIndices is non-null here only if the
            // named parameter existed before them.
            if (!CommandParameters13.Contains(parameterNameIndex))
            {
                //use the same parameter with the new command and add it, this way
                //the handle won't change. But other (protocols) that link to those
                //commands would loose their link. But this should be okay, because 
                //this move mainly intermidiate software results into the new command.
                if (paramIndices == null)
                {
                    paramIndices = new ParameterObject(new List<int>());
                }
                // The added parameter is an Out signal array, so SyncHostToEmbedded will not push
                // it to the device.
                ICommandParameter cpIndices = new CommandParameterDataArray(parameterNameIndex,
                    paramIndices,
                    IParameterDirection.Out, "", ParameterType.Signal);
                cpIndices.Parent = this;
                CommandParameters13.Add(cpIndices);                
            }
        }

        /// <summary>
        /// Does nothing unless a "CalcTime" parameter exists and holds a list. Its last element,
        /// which must be a boxed double, becomes the event time. For example, the list [0, 1.2,
        /// 3.4] logs the event at 3.4.
        /// </summary>
        public void AddEvent(string description)
        {
            if (!CommandParameters13.Contains("CalcTime"))
            {
                return;
            }
            IList calcTime = (IList)CommandParameters13["CalcTime"].Value;
            if (calcTime == null)
            {
                return;
            }
            if (calcTime.Count > 1) // first is always 0
            {
                Events.Add(new LogEvent()
                {
                    TimeStamp = (double)calcTime[calcTime.Count - 1],
                    Description = description
                });
            }
        }

        #region private fields

            /// <summary>
            /// NonSerialized, so state-change subscribers must subscribe again after
            /// deserialization.
            /// </summary>
            [NonSerialized]
            private CommandStateChangeEventHandler _commandStateChanged;
            						
            private string _name;            
            private string _text;
            private string _localizedText;
            private string _viewDataID;
                                    
            private int _FunctionID;

            private CommandParameters13 _commandParameters13;
            private CommandCollection _childCommands;
            private IExecCommand _parent;
            
            /// <summary>
            /// Protected, so a derived class can write it directly, which bypasses
            /// CommandStateChanged.
            /// </summary>
            protected CommandState _state;

            [NonSerialized]
            private CommandUpdater _commandUpdater;

            [NonSerialized]
            private bool _postCreating;

            private bool _asyncStart;

            private GeneralSettingsTable _settingsTable;

            /// <summary>
            /// NonSerialized, so it reads false after deserialization until it is set again.
            /// </summary>
            [NonSerialized]
            private bool _useEmbeddedValues;

            //Pre/Post-values
            private List<GetSetValue> _preListGetSetValues;
            private List<GetSetValue> _postListGetSetValues;

            /// <summary>
            /// Exists only between CreateSubComponents and ReleaseSubComponents, and holds the
            /// embedded list built from PreGetSetValues.
            /// </summary>
            [NonSerialized]
            private LinkedListEmb _preLinkedList;
            [NonSerialized]
            private LinkedListEmb _postLinkedList;

            /// <summary>
            /// Cache filled by GetSetpointSimulator once the state has left Created.
            /// </summary>
            [NonSerialized]
            private SetpointCalculator _setpointCalculator;

            [NonSerialized]
            private FunctionCallLayer _fcl;
            
            /// <summary>
            /// Initialized here, and restored by OnDeserialize when a stream left it null.
            /// </summary>
            List<RealtimeBehaviorDescriptor> _realtimeBehaviorDescriptor = new List<RealtimeBehaviorDescriptor>();
        #endregion
    }
}
