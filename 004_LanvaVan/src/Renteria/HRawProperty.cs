/*
 * Models a raw signal source: a hardware module plus a channel, mirrored to an embedded
 * ERawProperty once connected. Channel, module and value are cached in fields while unconnected.
 * They are read from or written through to the embedded object while it is connected. The two Sync
 * methods copy the cached state in each direction. Connecting first brings up the hardware
 * module's embedded object. Derived classes supply RawValue2 and CalculateValue, which turn raw
 * samples into doubles. A nested converter shows the name and, when connected, the current-range
 * sample in property grids.
 */
namespace LanvaVan.Renteria
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using LanvaVan.Renteria.Apk;


    /// <summary>
    /// A souce property is a logical signal source. 
    /// e.g. the adc164 is defined by the channel identifier. The driver identifier and some 
    /// other internals are defined by the intrument.
    /// Configuration refers to core connections
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(HRawPropertyConverter))]
    public abstract class HRawProperty : HProperty
    {
        /// <summary>
        /// Cached channel, used whenever no embedded object is connected.
        /// </summary>
        private int _channel = 0;
        // This is necessary for delayed connection (SyncToEmbedded)
        protected HRawProperty(int channel, string name, HEIObjectBase propertyProvider)
            : base(name, propertyProvider)
        {
            Channel = channel;
        }

        protected HRawProperty(int channel, string name)
            : this(channel, name, null)
        {
        }

        // for default construction
        protected HRawProperty() : base() { }

        // for de-serialization
        protected HRawProperty(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }


        #region HObjectBase overrides
        protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            return EObjectFactory.CreateERawProperty(fcl);
        }

        protected override void CreateSubComponents(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            // The module's embedded object is created or referenced before this property's own,
            // through base, and ReleaseSubComponents releases it again.
            if (HRenteriaModule != null) HRenteriaModule.CreateOrAddRefEmbObject(fcl);
            base.CreateSubComponents(fcl);
        }

        protected override void ReleaseSubComponents()
        {
			if(HRenteriaModule != null) HRenteriaModule.ReleaseConnection();
			base.ReleaseSubComponents();
        }
        #endregion HObjectBase overrides

		/// <summary>
		/// Set Channel and Module for
		/// </summary>
		public override void SyncHostToEmbedded()
		{
			// Goes through the setters so that the cached module and channel reach the embedded
			// object; module is set first, which also sets the source id.
			HRenteriaModule = _hardwareModule;
			Channel = _channel;
		}

		public override void SyncEmbeddedToHost()
		{
			// Reading through the getters while connected copies the embedded channel and value
			// into the caches.
			_channel = Channel;

			_embValue =  AsEmbValue ;
		}

        private HCalcProperty _calcProperty;
        /// <summary>
        /// referencess to the calcproperty using the rawProperty
        /// </summary>
        public virtual HCalcProperty CalcProperty
        {
            get 
            {
                return _calcProperty; 
            }
            internal set
            {
                // Can be assigned only once while a value is held; a second non-null assignment
                // throws, but a first assignment of null leaves it open.
                if(_calcProperty != null)
                {
                    throw new ApkException("HRawProperty.CalcProperty already Set");
                }
                _calcProperty = value;              
            }
        }

        #region data

		private HEIObjectBase _hardwareModule;
        /// <summary>
        /// Assigning a module sets the source id and, when connected, the module handle; while
        /// connected, a null or unsupported module makes SetSourceId throw.
        /// </summary>
        [Category("Configuration")]
        [Description("AutolabModule which is used to measure the property")]
		public HEIObjectBase HRenteriaModule
		{
			get{ return _hardwareModule;}
			protected set 
			{ 
				 _hardwareModule = value;
				SetSourceId(_hardwareModule);
				if( IsConnected )
				{
					ERawProperty.ModuleHandle = _hardwareModule.Handle;
				}
			}
		}

        [Category ("Embedded")]
        [Browsable (false)]
        [Description ("Connected e object")]
        public ERawProperty ERawProperty
        {
            // Null when no embedded object exists or it is not an ERawProperty.
            get { return EObjectBase as ERawProperty; }
        }

		private void SetSourceId (HObjectBase autolabModule)
		{
			// Does nothing while unconnected; SyncHostToEmbedded sets it later, once the embedded
			// object exists.
			if (IsConnected)
			{
				if (autolabModule is HAdc164)
				{
					ERawProperty.SourceModule = RenteriaModule.ADC164;
				}
				else if (autolabModule is HDac164)
				{
					ERawProperty.SourceModule = RenteriaModule.DAC164;
				}
				else if (autolabModule is HEqcm)
				{
					ERawProperty.SourceId = 100;
				}
				else
				{
					throw new ApkException (
						string.Format(
						"HRawProperty::SetSourceId: No source id for AutolabModule type {0}"
						, autolabModule));
				}
			}
		}

        [Category("Configuration")]
        [Description("Get/Set channel which is used to measure the property")]
        public virtual int Channel
		{
            get
            {
                // While connected, the embedded channel is authoritative; otherwise the cached
                // value is returned.
                if(IsConnected)
                    return ERawProperty.Channel;
                else
                    return _channel;
            }
		    set
		    {
			    // The cache is updated even when connected, so the value survives a later
			    // disconnect and sync.
			    _channel = value;
                if(IsConnected)
                    ERawProperty.Channel = _channel;
		    }
		}

		#endregion

        #region values
        /// <summary>
        /// The raw value of the df measurement
        /// 
        /// Remark: This value can be calculated from the raw->calc conversion
        /// </summary>
        public abstract object RawValue2{get; set;}
  
        /// <summary>
        /// The value as integer
        /// </summary>
		[Category ("Data/values")]
        [Description("Returns the value as integer")]
	    public int AsLong
		{
			get
			{
		    	// Goes through AsEmbValue, so when connected this reads the live embedded value.
		    	return AsEmbValue.intVal;
			}	
		}

		/// <summary>
		///	Get the raw value as EmbValue.Adc164RawCrSample which containes:
		/// Byte overflow;
		/// UInt32 rawValue;
		/// Byte validity;.
		/// </summary>
        [Category("Data/values")]
        [Description("Returns the value as currentrange sample")]
        public Adc164RawCrSample AsAdc164RawCrSample
        {
			get
			{
				return AsEmbValue.adc164RawCrSample;
			}	
		}

        [Category("Data/values")]
        [Description("Returns the value as adc164 sample")]
        public Adc164RawSample AsAdc164Sample
		{
			get
			{
				return AsEmbValue.adc164RawSample;
			}	
		}

        /// <summary>
        /// The <see cref="EmbValue"/> value.
        /// 
        /// At the point of declaration it is not certain which type this property will take on. This is resolved in classes which inherit from this one
        /// </summary>
		private EmbValue _embValue = new EmbValue (0);
        /// <summary>
        /// The getter refreshes the cache from the embedded object when one exists and otherwise
        /// returns the last cached value, which starts as EmbValue(0).
        /// </summary>
        [Category("Data/values")]
        [Description("Returns the embValue")]
        public EmbValue AsEmbValue
		{
			get
			{
				if(ERawProperty != null)
				{
					_embValue = ERawProperty.Value;
				}
				return _embValue;
			}
			set
			{
				_embValue = value;
				if(ERawProperty != null)
				{
					// The setter keeps the cache and the embedded value the same while connected.
					ERawProperty.Value = _embValue;
				}
			}
		}

		/// <summary>
		/// Calculates the values from the raw values
		/// </summary>
		public virtual List<double> CalculateValues(IList rawValues)
		{
            // Produces one result per input, in the same order; an empty list yields an empty
            // list.
            List<double> resultValues = new List<double>();
		    foreach(var rawValue in rawValues)
		    {
		        resultValues.Add(this.CalculateValue(rawValue));
		    }
		    return resultValues;
        }
  
         /// <summary>
         /// Converts a single raw sample to a double; CalculateValues and GetSourceValues2 both
         /// rely on it.
         /// </summary>
         public abstract double CalculateValue(object rawValue);
        #endregion values

        protected override IList<double> GetSourceValues2()
        {
            // Always a single-element list, computed from the current RawValue2.
            return new List<double>(){CalculateValue(RawValue2)};
        }

        #region protected methods

        protected override string GetRoleUri()
        {
            if (PropertyProvider != null)
            {
                // Example: a provider with RoleUri "Cell" and a property named "Current" give
                // "Cell.RawCurrent"; without a provider the result is "RawCurrent".
                return string.Format("{0}.Raw{1}", PropertyProvider.RoleUri, Name);
            }
            return string.Format("Raw{0}", Name);
        }
        #endregion protected methods
        
    }

    class HRawPropertyConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(
            ITypeDescriptorContext context, 
            Type destinationType)
        {
            // Reports HRawProperty as a valid target type, while ConvertTo itself only adds
            // handling for strings.
            if (destinationType == typeof(HRawProperty))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            if(destinationType == typeof(string) && value is HRawProperty)
            {
                var hp = (HRawProperty)value;
                if(hp.IsConnected)
                {
                    // Connected properties show their name with the current-range sample read from
                    // the embedded value.
                    return string.Format("{0}({1})", hp.Name, hp.AsAdc164RawCrSample);
                }
                else
                {
                    // Unconnected properties show "(nc)" instead of a value, because there is no
                    // embedded object to read.
                    return string.Format("{0} (nc)", hp.Name);
                }
                    
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
