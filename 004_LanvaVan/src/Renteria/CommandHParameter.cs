/*
 * Wraps an HParameter as a command parameter, re-raises its ValueChanged events through
 * OnValueChange, and records which sync directions are required. Constructors install the
 * parameter through SetNewHParameter without the pointer checks, and overloads that take a
 * direction then reset the sync flags with DefaultSyncFlags. Linking either makes this object
 * share the source's HParameter or links the held parameter to the source's Parameter. Unlinking
 * replaces the held parameter with a serialized clone. Whenever the held parameter changes, the
 * ValueChanged handler moves to the new one; Dispose(true) removes it and OnDeserialization adds
 * it back.
 */
using System;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// CustomCommand parameter for input/output and logging of hardware parameters
	/// </summary>
	[Serializable]
	public class CommandHParameter :  CommandParameter,IDisposable
	{
	
		#region data
		private readonly bool            m_bOptional;
		private			 HParameter      _hParameter;
		/// <summary>
		/// Together with the next field, the defaults match the In direction; constructors without
		/// a direction keep them.
		/// </summary>
		private bool     m_bRequireSyncFromEmbeddedToHost = false;
		private bool     m_bRequireSyncFromHostToEmbedded = true;
		private bool     _disposed;
		#endregion

		#region construction
		public CommandHParameter(string name, string propertyName, HParameter aHParameter)
			: base(name, propertyName)
		{
			// checkArg is false, so construction is the one path here that may install an
			// HLongPointerParameter; the setter and linking refuse to replace one afterwards.
			SetNewHParameter(aHParameter, false);

		}

		public CommandHParameter(string name, string propertyName, HParameter aHParameter, string unit)
			: base(name, propertyName, unit)
		{
			SetNewHParameter(aHParameter, false);
		}


		public CommandHParameter(string name, string propertyName, HParameter aHParameter, bool optional)
			: this(name, propertyName,aHParameter)
		{
			// The chained constructor runs first, so this readonly field is assigned after the
			// parameter is already installed.
			m_bOptional = optional;
		}

		public CommandHParameter(string name, string propertyName, HParameter aHParameter, bool optional, string unit)
		:this(name,propertyName,aHParameter,unit)
		{
			m_bOptional = optional;
		}

		public CommandHParameter(string name, string propertyName, HParameter aHParameter, IParameterDirection direction)
			:this(name,propertyName,aHParameter)
		{
			Direction = direction;
			// Runs after Direction is set, so the flags follow the direction and not the field
			// defaults.
			DefaultSyncFlags(direction);
		}

		public CommandHParameter(string name, string propertyName, HParameter aHParameter, IParameterDirection direction,string unit)
		:this(name,propertyName,aHParameter,unit)
		{
			Direction = direction;
			DefaultSyncFlags(direction);
		}

		public CommandHParameter(string name, string propertyName, HParameter aHParameter, IParameterDirection direction, bool optional)
			: this(name, propertyName, aHParameter)
		{
			Direction = direction;
			m_bOptional = optional;
			DefaultSyncFlags(direction);
		}

		public CommandHParameter(string name, string propertyName, HParameter aHParameter, IParameterDirection direction, bool optional, string unit)
		:this(name, propertyName, aHParameter, unit)
		{
            Direction = direction;
			m_bOptional = optional;
			DefaultSyncFlags(direction);
		}

		/// <summary>
		/// Any direction other than In, Out or InOut leaves both flags as they were.
		/// </summary>
		void DefaultSyncFlags(IParameterDirection direction)
		{
			switch (direction)
			{
				case IParameterDirection.In:
					m_bRequireSyncFromHostToEmbedded = true;
					m_bRequireSyncFromEmbeddedToHost = false;
					break;
				case IParameterDirection.Out:
					m_bRequireSyncFromHostToEmbedded = false;
					m_bRequireSyncFromEmbeddedToHost = true;
					break;
				case IParameterDirection.InOut:
					m_bRequireSyncFromHostToEmbedded = true;
					m_bRequireSyncFromEmbeddedToHost = true;
					break;
			}          
		}
		#endregion

		#region IParameter
		/// <summary>
		/// Unlike SetNewHParameter, the setter only swaps the field; it neither moves the
		/// ValueChanged handler nor raises OnValueChange.
		/// </summary>
		public HParameter HParameter
		{
			get { return _hParameter; }
			set
			{
				if (_hParameter is HLongPointerParameter)
				{
					throw new ApkException("Cannot change pointer parameter.");
				}
				else if (value is HLongPointerParameter)
				{
					throw new ApkException("Cannot set parameter to pointer parameter.");
				}
				_hParameter = value;
			}
		}

		/// <summary>
		/// Any CommandHParameter source is accepted whatever this object's direction is; other
		/// sources are accepted only when this is In or InOut, so an Out parameter rejects them.
		/// </summary>
		public override bool CanLink(ICommandParameter sourceParameter)
		{
			if (sourceParameter is CommandHParameter)
			{
				return true;
			}
			else if ((Direction == IParameterDirection.In) || (Direction == IParameterDirection.InOut))
			{
				return true;
			}
			else
				return false;
		}

		public override void LinkTo(ICommandParameter sourceParameter)
		{          
			if (!CanLink(sourceParameter))
				return;

			var sourceHParameter = sourceParameter as CommandHParameter;
			if (sourceHParameter != null)
			{
				// When this holds a setpoint and the source does not, the link is reversed so the
				// source adopts this setpoint. With CanLink as written in this class the check
				// passes, because this is a CommandHParameter.
				if ((HParameter is LanvaVan.Renteria.Parameters.HSetpointParameter) && !(sourceHParameter.HParameter is LanvaVan.Renteria.Parameters.HSetpointParameter))
					if (sourceHParameter.CanLink(this))
					{
						sourceHParameter.LinkTo(this);
						return;
                    }

				// After this call both command parameters hold the same HParameter instance.
				// checkArg is true, so a pointer parameter on either side throws.
				SetNewHParameter(sourceHParameter.HParameter,true);
			}
			else 
			{
				// A source that is not a CommandHParameter keeps this object's HParameter and only
				// links it to the source's Parameter.
				this.HParameter.LinkTo(sourceParameter.Parameter);
			}
		}

		public override void UnLink()
		{
			// The serialization clone detaches this object from a shared instance. It is then
			// installed with the pointer checks, so unlinking a pointer parameter throws.
			HParameter p = SerializeHelper.Clone<HParameter>(HParameter);
			SetNewParameter(p);
		}

		public override void UnLink(object newValue)
		{
			HParameter p = SerializeHelper.Clone<HParameter>(HParameter);
			// The value is set on the clone before it is installed, so the OnValueChange raised by
			// the swap can carry newValue.
			p.Value=newValue;
			SetNewParameter(p);
		}

		/// <summary>
		/// An HParameter replaces the held one. Any other IParameter is linked into the current
		/// HParameter, which stays in place.
		/// </summary>
		void SetNewParameter(IParameter newParameter)
		{
			if(newParameter is HParameter)
				SetNewHParameter((HParameter)newParameter,true);
			else
				this.HParameter.LinkTo(newParameter);
		}

		void SetNewHParameter(HParameter newHParameter,bool checkArg)
		{
			if(checkArg)
			{
				if (_hParameter is HLongPointerParameter)
				{
					throw new ApkException("Cannot change pointer parameter.");
				}
				if (newHParameter is HLongPointerParameter)
				{
					throw new ApkException("Cannot set parameter to pointer parameter.");
				}
			}

			// A change is detected with HParameter.Equals. An equal replacement neither moves the
			// handler nor raises an event, even though the field still switches to the new
			// instance.
			bool valueChanged = false;

			HParameter oldHParameter = _hParameter;
			
			//Setze neuen Parameter
			_hParameter = newHParameter;

			//Prüfen, on Value geändert wurde - ggf. Wert auslesen
			//HBufferParameter niemals auslesen, da zu zeitaufwendig!

			// first determine if a difference exists
			if (oldHParameter != null)
			{
				if (!oldHParameter.Equals(_hParameter))
				{
					valueChanged = true;
				}
			}
			else
				if (_hParameter != null)
				{
					valueChanged = true;
				}

			// if yes, do the value change stuff
			if (valueChanged)
			{
				object newValue = null;
				if (oldHParameter != null)
				{
					// The handler is removed from the old parameter first, so it stops forwarding
					// events once replaced.
					oldHParameter.ValueChanged -= Parameter_ValueChanged;
				}
				if (_hParameter != null)
				{
					if (!(_hParameter is HBufferParameterBase))
					{
						newValue = _hParameter.Value; 
					}
					_hParameter.ValueChanged += Parameter_ValueChanged;
				}
				
				// The event is raised even when the new parameter is null or a buffer parameter;
				// in those cases it carries a null value.
				OnValueChange(new ValueChangeEventArgs(newValue));
			}
		}

		public override IParameter Parameter
		{
			// HParameter is dereferenced without a check, so this throws a NullReferenceException
			// while no parameter is held.
			get { return HParameter.InnerParameterObject; }
			set 
			{ 
				SetNewParameter(value); 
			}
		}

		/// <summary>
		/// Attached to the held parameter's ValueChanged, so its changes reach this object's
		/// subscribers with the same event arguments.
		/// </summary>
		public void Parameter_ValueChanged(object sender, ValueChangeEventArgs e)
		{
			OnValueChange(e);
		}

		

		public HObjectParameter HObjectParameter
		{
			get { return _hParameter  as HObjectParameter; }
		}

		public HDoubleParameter AsHDoubleParameter
		{
			get
			{
				return _hParameter as HDoubleParameter;
			}
		}

		public HLongParameter AsHLongParameter
		{
			get
			{
				return _hParameter as HLongParameter;
			}
		}
	

		public bool Optional
		{
			get { return m_bOptional; }
		}

		public bool RequireSyncFromEmbeddedToHost
		{
			get { return m_bRequireSyncFromEmbeddedToHost; }
			set { m_bRequireSyncFromEmbeddedToHost = value; }
		}

		public bool RequireSyncFromHostToEmbedded
		{
			get { return m_bRequireSyncFromHostToEmbedded; }
			set { m_bRequireSyncFromHostToEmbedded=value; }
		}

		/// <summary>
		/// Unlike SyncEmbeddedToHost, this ignores its require flag and always pushes.
		/// </summary>
		public void SyncHostToEmbedded()
		{
			HParameter.SyncHostToEmbedded();
		}

		public void SyncEmbeddedToHost()
		{
			if(m_bRequireSyncFromEmbeddedToHost)
				HParameter.SyncEmbeddedToHost();
		}

		/// <summary>
		/// Returns the HParameter itself, whereas Parameter returns its InnerParameterObject.
		/// </summary>
		protected override IParameter DatasourceParameter
		{
			get { return _hParameter; }
		}

		internal HObjectBase ValueAsHObject
		{
			get
			{
				return _hParameter.ValueAsHObject;
			}
			set
			{
				_hParameter.ValueAsHObject = value;
			}
		}

        /// <summary>
        /// Pulls from the embedded side only when _valueChangedEventHandler is non-null and the
        /// held parameter reports IsConnected; RequireSyncFromEmbeddedToHost is not consulted.
        /// </summary>
        internal void UpdateIfSubscribed()
        {
            if (_valueChangedEventHandler != null && _hParameter.IsConnected)
            {
                _hParameter.SyncEmbeddedToHost();
            }
        }


		#endregion

		#region IDisposable Members
		/// <summary>
		/// Dispose(false) only marks the object disposed; the handler is detached only through
		/// Dispose(true).
		/// </summary>
		~CommandHParameter()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			// Take yourself off the Finalization queue 
			// to prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		// Dispose(bool disposing) executes in two distinct scenarios.
		// If disposing equals true, the method has been called directly
		// or indirectly by a user's code. Managed and unmanaged resources
		// can be disposed.
		// If disposing equals false, the method has been called by the 
		// runtime from inside the finalizer and you should not reference 
		// other objects. Only unmanaged resources can be disposed.
		protected virtual void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!_disposed)
			{
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if(disposing)
				{
					// Dispose managed resources.
					if (_hParameter != null)
					{
						// Detaching matters when the HParameter is shared after LinkTo, because
						// otherwise it would keep calling this object.
						_hParameter.ValueChanged -= Parameter_ValueChanged;
					}
				}

				// Note disposing has been done.
				_disposed = true;
			}
		}
		#endregion

		/// <summary>
		/// Re-attaches the forwarding handler to the deserialized parameter before the base class
		/// finishes deserialization.
		/// </summary>
		public override void OnDeserialization(object sender)
		{
            if (_hParameter != null)
            {
                _hParameter.ValueChanged += Parameter_ValueChanged;
            }
            base.OnDeserialization(sender);
		}
	}

}
