using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	#region HParameter - class

	/// <summary>
	/// Base class of host parameters that wrap an inner <see cref="IParameter"/>
	/// and keep it in sync with an embedded parameter.
	/// </summary>
	/// @ingroup byhand
	[Serializable]
    public abstract class HParameter : HObjectBase, IParameter, ICloneable, IDeserializationCallback
	{
        /// <summary>
        /// Scoped to derived classes so HParameter could be accessed
        /// by derived classes intrinsicly.
        /// </summary>
        protected IParameter _innerIParameter;

        /// <summary>
        /// Handlers are not serialized; subscribers must re-attach after deserialization.
        /// </summary>
        [NonSerialized]
        private ValueChangeEventHandler _valueChangedEventHandler;
        /// <summary>
        /// Not serialized, so a deserialized parameter always starts unsynced and the next
        /// SyncHostToEmbedded pushes its value.
        /// </summary>
        [NonSerialized]
		private bool _isSyncdHostToEmbedded = false;

		/// <summary>
        /// Used to decide which value has to be applied to the embedded
        /// parameter.
        /// </summary>
        protected bool _useEmbeddedValue = false;

		/// <summary>Load the content of HParameter values to the embedded object.</summary>
		protected abstract void OnSyncHostToEmbedded();

		/// <summary>
		/// Creates a copy of this parameter: a deep copy through serialization, so a copy starts
		/// disconnected.
		/// </summary>
		/// <returns>The copy.</returns>
		public virtual object Clone()
		{
			return SerializeHelper.Clone<HParameter>(this);
		}

		/// <summary>
		/// Gets or sets the value of this parameter.
		/// </summary>
		public abstract object Value { get; set; }

		#region Constructors

		/// <summary>
		/// Default constructor, should only be used by subclasses.
        /// SetNewIParameter must be called by subclasses.
		/// </summary>
		internal HParameter() {
            // The base constructor installs a fresh ParameterObject, so _innerIParameter is
            // non-null and already subscribed before any subclass code runs; this first call
            // raises ValueChanged with a null old value.
            SetNewIParameter(new ParameterObject());
        }

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public HParameter(SerializationInfo info, StreamingContext context) {
        }

		#region IParameter

        /// <summary>
        /// Gets or sets the 'InnerIParameter'.
        /// </summary>
        public virtual IParameter InnerParameterObject {
			get {
                return _innerIParameter;
			}
			set {
                // The inner parameter can only be replaced through LinkTo, so the ValueChanged
                // subscription moves with it.
                throw new NotSupportedException("HParameter_setInnerParameterObject");
			}
		}

        /// <summary>
        /// Diverse contollers (like IntConstantController) need to
        /// be able replace the existing object.
        /// </summary>
        /// <param name="sourceParameter"></param>
        public virtual void LinkTo(IParameter sourceParameter) {
            // Replacing the inner parameter fires ValueChanged when the object differs, even if
            // both hold the same value.
            SetNewIParameter(sourceParameter);
        }	

		/// <summary>
		/// New 'innerIParameter' must be assigned with SetNewIParameter or LinkTo.
        /// Attaches and detaches to the ValueChanged event.
		/// </summary>
		/// <param name="newParameter">The new 'innerIParameter'</param>
		private void SetNewIParameter(IParameter newParameter) {
            // A change counts only when the inner object itself differs by Equals; relinking to
            // the same object raises no event and leaves the subscription as it is.
            bool isValueChanged = false;
            IParameter oldIParameter = _innerIParameter;

            // Assigned before the comparison, so old and new are both at hand for the event
            // arguments.
            _innerIParameter = newParameter;
            if (oldIParameter!=null) {
                if (!oldIParameter.Equals(_innerIParameter)) {
                    isValueChanged = true;
                }
            }
            else if (_innerIParameter!=null) {
                isValueChanged = true;
            }

            if (isValueChanged) {
                object oldValue = null;
                object newValue = null;

                if (oldIParameter!=null) {
                    oldValue = oldIParameter.Value;
                    // Detaching before attaching the new one keeps this instance subscribed to
                    // exactly one inner parameter.
                    DetachToEvents(oldIParameter);
                }

                if (_innerIParameter != null) {
                    newValue = _innerIParameter.Value;
                    AttachToEvents(_innerIParameter);
                }
                // Raised after the swap, so handlers that read Value already see the new inner
                // parameter.
                OnValueChange(new ValueChangeEventArgs(oldValue, newValue));
            }
        }

		#endregion IParameter

		/// <summary>
		/// Synchronise host parameter with embedded parameter.
		/// </summary>
		public bool IsSyncdHostToEmbedded {
            get { return _isSyncdHostToEmbedded; }
            set { _isSyncdHostToEmbedded = value; }
        }

        /// <summary>
        /// Synchronise host parameter with embedded parameter.
        /// </summary>
        public sealed override void SyncHostToEmbedded() {
			// Guard makes repeated calls cheap; anything that changes the value must clear the
			// flag first or the device keeps the old value.
			if (IsSyncdHostToEmbedded)
				return;

			OnSyncHostToEmbedded();

			// Set only after OnSyncHostToEmbedded returns, so if it throws the next call tries
			// again.
			IsSyncdHostToEmbedded = true;
		}

		/// <summary>
		/// Synchronise embedded parameter with host parameter.
        /// Not implemented for HParameter.
		/// </summary>
		public override void SyncEmbeddedToHost() {
			throw new System.NotImplementedException(this+".SyncEmbeddedToHost");
		}

		/// <summary>
		/// Release embedded parameter and <see cref="HRenteriaModule"/>.
		/// </summary>
		/// <remarks>
		/// IsSyncHostToEmbedded must be set false.
		/// </remarks>
		protected override void ReleaseSubComponents() {
			// Cleared before release so a later reconnect pushes the host value again.
			IsSyncdHostToEmbedded = false;

			base.ReleaseSubComponents();
		}

        /// <summary>
        /// Synchronises the the host parameter with the embedded parameter.
        /// </summary>
        /// <param name="efh">A <see cref="IGetSetParameter"/> object and is normally an
        /// EmbeddedFunction or EmbeddedDevice.</param>
        /// <param name="index">Index of the embedded parameter.</param>
        /// <param name="fcl"><see cref="FunctionCallLayer"/> for RDB set and get requests.</param>
        public virtual int CreateOrAddRefEmbObject(IGetSetParameter efh, int index, FunctionCallLayer fcl) {
            // Already connected: the existing embedded parameter is registered at this index and
            // the connection count is increased.
            if (IsConnected) {
                efh.SetParameter(index, EParameter);
                return AddRefConnection();
            }

            // A new or rebound embedded object may hold a different value, so the next sync must
            // push the host value.
            IsSyncdHostToEmbedded = false;

            if (efh.HasParameter(index)) {
                EParameter eParameter = efh.GetParameter(index);
                ConnectWithEmbObject(eParameter);
                // GetParameter hands back a reference of its own; ConnectWithEmbObject keeps the
                // connection, so that reference is released here.
                eParameter.Release();
                return 1;
            }
            else {
                // Both new branches return 1, the count of a fresh connection.
                CreateOrAddRefEmbObject(fcl);
                efh.SetParameter(index, EParameter);
                return 1;
            }
        }

        /// <summary>
        /// Connects embedded object with current host instance.
        /// </summary>
        /// <param name="anEParameter">Embedded parameter object.</param>
        /// <returns>Updated reference count > 0 if successful.</returns>
        [Category("Embedded"), Description("Connects current instance to the Embedded parameter.")]
        public virtual int ConnectWithEmbObject(EParameter anEParameter) {
            // Binding to another embedded object invalidates the last sync.
            IsSyncdHostToEmbedded = false;
            return base.ConnectWithEmbObject(anEParameter);
        }

        /// <summary>
        /// Gets the Embedded parameter.
        /// </summary>
        [Category("Embedded"), Description("Returns the Embedded parameter.")]
        public virtual EParameter EParameter {
            get { return (EParameter) EObjectBase; }
        }

        #endregion Constructors

		/// <summary>
		/// A status string for debugging.
		/// </summary>
         public override string ToString() {
            if (_innerIParameter != null) {
                return string.Format("HP[{0}]", _innerIParameter);
            }
            else {
                return "HP[null]";
            }
        }

		#region IParameter event handling

        /// <summary>
        /// Called when the inner parameter has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Parameter_ValueChanged(object sender, ValueChangeEventArgs e) {
            // Any change of the inner value marks the embedded side stale, then forwards the event
            // with this instance as sender.
            IsSyncdHostToEmbedded = false;
            OnValueChange(e);
        }

        /// <summary>
		/// Passes on an event the the inner parameter.
		/// </summary>
		public event ValueChangeEventHandler ValueChanged {
			add { _valueChangedEventHandler += value;}
			remove { _valueChangedEventHandler -= value;}
		}

        /// <summary>
        /// Raises the ValueChanged event.
        /// </summary>
        /// <param name="e">An ValueChangeEventArgs</param>
        protected void OnValueChange(ValueChangeEventArgs e) {
            if (_valueChangedEventHandler!=null) {
	            _valueChangedEventHandler(this, e);
            }
        }

		#endregion IParameter event handling

		#region Should be accessed via properties

		/// <summary>
		/// Retrieves the int value of the inner parameter.
		/// </summary>
        public virtual int ValueAsInt {
			get { return Convert.ToInt32(Value); }
			set { Value = value; }
		}

		/// <summary>
		/// Retrieves the double value of the inner parameter.
		/// </summary>
		public virtual double ValueAsDouble {
			get {
				double d = 0;
				// Goes through the string form so any value type parses; a value that does not
				// parse reads as 0 instead of throwing. Under a culture with a comma decimal
				// separator, "1.5" will not parse and reads as 0.
				if (double.TryParse(this.Value.ToString(), out d) == false) {
					return 0d;
				}

				return d;
			}
			set { Value = value; }
		}

		/// <summary>
		/// Retrieves the string value of the inner parameter.
		/// </summary>
		public virtual string ValueAsString {
			get { return Convert.ToString(Value); }
			set { Value = value; }
		}

		/// <summary>
		/// Retrieves the boolean value of the inner parameter.
		/// </summary>
		public virtual bool ValueAsBoolean {
			get { return Convert.ToBoolean(Value); }
			set { Value = value; }
		}

		/// <summary>
		/// Retrieves the HObjectBase value of the inner parameter.
		/// </summary>
		public virtual HObjectBase ValueAsHObject {
			// Reads the inner parameter directly and bypasses the abstract Value; a
			// non-HObjectBase value gives null.
			get { return _innerIParameter.Value as HObjectBase; }
			set { _innerIParameter.Value = value; }
		}

		/// <summary>
		/// Gets the host value of this object.
		/// </summary>
		/// <value>The host value.</value>
        protected object HostValue {
			get { return _innerIParameter.Value; }
			set { _innerIParameter.Value = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [use embedded value].
		/// </summary>
		/// <value><c>true</c> if [use embedded value]; otherwise, <c>false</c>.</value>
		public bool UseEmbeddedValue {
			get { return _useEmbeddedValue; }
			set { _useEmbeddedValue = value; }
		}

		#endregion Should be accessed via properties

		/// <summary>
        /// Find referenced <see cref="ICommandParameterObject"/>
        /// instances in sequence <see cref="ICommandParameterObject"/> instances.
        /// </summary>
        /// <param name="command">A command</param>
        /// <returns>A list of the ICommandParameterObject.</returns>
		public List<ICommandParameter> FindReferencedCommandParameters(IExecCommand command) {
           return InnerParameterObject.FindReferencedCommandParameters(command);
        }

		/// <summary>
		/// Called on deserialization.
		/// </summary>
		/// <param name="sender"></param>
		public virtual void OnDeserialization(object sender) {
            // Attach deserialized parameter object system
            if (_innerIParameter != null)
                AttachToEvents(_innerIParameter);

            // A deserialized parameter always starts with the host value selected again.
            _useEmbeddedValue = false;
		}

        private void AttachToEvents(IParameter iParameter) {
            // A new delegate per call; removal still works because delegates compare by target and
            // method.
            iParameter.ValueChanged += new ValueChangeEventHandler(Parameter_ValueChanged);
        }

        private void DetachToEvents(IParameter iParameter) {
            iParameter.ValueChanged -= new ValueChangeEventHandler(Parameter_ValueChanged);
        }

    }

	#endregion HParameter - class

    /// <summary>
    /// <see cref="CollectionBase"/> with type <see cref="HParameter"/>.
    /// </summary>
    /// @ingroup byhand
    public class HParameterCollection : CollectionBase
    {
        #region Methods (2)

        /// <summary>
        /// Adds a parameter to the collection.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public int Add(HParameter p) {
            return this.List.Add(p);
        }

        #endregion Methods (2)

        #region Indexers (1)

        /// <summary>
        /// Strongly type etc.
        /// </summary>
        public HParameter this[int index] {
            get { return this.List[index] as HParameter; }
            set { this.List[index] = value; }
        }

        #endregion Indexers (1)

        #region Methods (1)

        /// <summary>
        /// same as IList (but strongly type)
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public int IndexOf(HParameter p) {
            return this.List.IndexOf(p);
        }
    }

    #endregion Methods (1)

    /// <summary>
    /// <see cref="LanvaVan.Renteria.ECalcProperty"/> based parameter.
    /// </summary>
	/// @ingroup byhand
    [Serializable]
    public class HPropertyParameter : HDoubleParameter
    {
        private HCalcProperty  _cp;
 
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cp">A HCalcProperty object.</param>
        public HPropertyParameter(HCalcProperty cp) : base(Convert.ToDouble(cp.Value)) {
            _cp = cp;
        }

        /// <summary>
        /// Gets or sets the calculated property this parameter is based on.
        /// </summary>
        public HCalcProperty HCalcProperty {
            get { return _cp; }
            set { _cp = value; }
        }

        /// <summary>
        /// Synchronises the the host parameter with the embedded parameter.
        /// </summary>
        /// <param name="efh">A <see cref="IGetSetParameter"/> object and is normally an
        /// EmbeddedFunction or EmbeddedDevice.</param>
        /// <param name="index">Index of the embedded parameter.</param>
        /// <param name="fcl"><see cref="FunctionCallLayer"/> for RDB set and get requests.</param>
        public override int CreateOrAddRefEmbObject(IGetSetParameter efh, int index, FunctionCallLayer fcl) {
            if (IsConnected) {
                int count = AddRefConnection();
                efh.SetParameter(index, EParameter);
                return count;
            }
            else {
                CreateTheEmbObject(fcl);
                efh.SetParameter(index, EParameter);
                return 1;
            }
        }

        /// <summary>
        /// Creates this HObject's associated EmbeddedObject.
        /// </summary>
        public override int CreateTheEmbObject(FunctionCallLayer fcl) {
            // The calc property gets its own embedded object first, because the embedded parameter
            // is built from it.
            _cp.CreateOrAddRefEmbObject(fcl);
            EParameter eParameter = EObjectFactory.CreateCalcPropertyParameter(_cp.ECalcProperty, fcl);
            EObjectBase = eParameter;
            return 1;
        }

        /// <summary>
        /// Releases embedded components.
        /// </summary>
        protected override void ReleaseSubComponents() {
            // Balances the reference taken on the calc property in CreateTheEmbObject.
            _cp.ReleaseConnection();
            base.ReleaseSubComponents();
        }

        /// <summary>
        /// Load the content of HProperty value to the embedded object.
        /// </summary>
        protected override void OnSyncHostToEmbedded() {
        }

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
		/// </returns>
		public override string ToString() {
			return string.Format("HPropertyParam({0})", HCalcProperty);
		}
    }
}
