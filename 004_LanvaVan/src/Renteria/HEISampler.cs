namespace LanvaVan.Renteria
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;

    using LanvaVan.Renteria.Apk;
    using LanvaVan.Renteria.EI.EIProperties;
    using LanvaVan.Renteria.SamplerEditor;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Collections;
    using LanvaVan.Utils.ComponentModel;
    using LanvaVan.Utils.Sequencer;


	/// <summary>
	/// Represents a host object for the EEISampler2 component.
	/// </summary>
	/// <remarks>
	/// The HEISampler holds all parameter (host properties) to configure the 
	/// sampling process which is performed in TheRenteria software module EISampler2.
	/// 
	/// The host object is serialisable.
	/// </remarks>

	[TypeConverter(typeof(ExpandableNullObjectConverter)), Editor(typeof(SamplerEditorHelper), typeof(UITypeEditor))]
    [Serializable]
	public class HEISampler : HObjectBase
	{
		#region Member variables
				
		/// <summary>
		/// Optional command reference to calling object.
		/// </summary>
		private IExecCommand _parent;
		
		/// <summary>
		/// Contains a collection of SampleSegment objects, e.g. an array
		/// of SampleSegmentADC164 objects.
		/// </summary>
		/// <seealso cref="SampleSegmentCollection"/>
		/// <seealso cref="SampleSegmentBase"/>
		/// <seealso cref="SampleSegmentAdc164"/>
		private readonly SampleSegmentCollection _sampleSegments;

		/// <summary>	
		/// Host object for EIRawPropertyTime class
		/// </summary> 
		private HRawPropertyTime _hTimeProperty;

		/// <summary>
		/// Object all additional calculations to be computed to after sampling.
		/// </summary>
		[NonSerialized]
		private LinkedListEmb _derivatives;
		#endregion Member variables
		
		/// <summary>
		/// The collection events are wired once here, so segments added or removed later follow the
		/// sampler's connection state.
		/// </summary>
		public HEISampler()
		{
			_sampleSegments = new SampleSegmentCollection();
			_sampleSegments.InsertComplete += this.SampleSegments_InsertComplete;
			_sampleSegments.RemoveComplete += this.SampleSegments_RemoveComplete;
			_sampleSegments.Clearing += this.SampleSegments_Clearing;
		}
		
		#region UtilsInternalApkObject Members
		/// <summary>
		/// Only called from HObjectBase::CreateOrAddRefEmbObject
		/// </summary>
		/// <param name="fcl"></param>
		/// <returns></returns>
		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			// This embedded object is what EEISampler returns when connected.
			return new EEISampler2(fcl);
		}

		/// <summary>
		/// This method shall create all sub-components.
		/// </summary>
		/// <param name="fcl"></param>
		/// <remarks>
		/// This method is called in <see cref="HObjectBase.CreateOrAddRefEmbObject" /> 
		/// immediately after <see cref="InternalApkObject.EObjectBase" /> is set.
		/// </remarks>
		/// <exception cref="ApkException">If <em>fcl</em> couldn't be attached</exception>
		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			// The time property is attached first so its handle is set on the embedded sampler
			// before any segment is added.
			if(HTimeProperty != null)
			{
				HTimeProperty.CreateOrAddRefEmbObject(true, fcl);
				SetEmbeddedTimePropertyHandle(HTimeProperty);
			}

			foreach(ISampleSegment sampleSegment in SampleSegments)
			{
				ConnectSampleSegment(sampleSegment, fcl);
			}

			// The derivative list is only built when at least one derivative property exists.
			// Otherwise the embedded CalcDerivativesHandle is left untouched and _derivatives
			// stays null.
			var calcDerivativeProps = CollectProperties<HCalcDerivativeProperty>();
			if (System.Linq.Enumerable.Count(calcDerivativeProps) > 0)
			{
				_derivatives = new LinkedListEmb(fcl);

				foreach (HCalcDerivativeProperty prop in calcDerivativeProps)
				{
					prop.CreateOrAddRefEmbObject(fcl);
					_derivatives.Add(prop.EObjectBase);
				}

				// The handle is set only after every derivative has been added to the list.
				EEISampler.CalcDerivativesHandle = _derivatives.Handle;
			}

			base.CreateSubComponents(fcl);
		}


		/// <summary>
		/// Ends all established connections to low-level components.
		/// </summary>
		/// <seealso cref="HObjectBase.ReleaseConnection" />
		protected override void ReleaseSubComponents()
		{
			// Release runs in reverse of CreateSubComponents: time handle, then segments, then
			// derivatives. The embedded handles are zeroed before the list is released.
			if(HTimeProperty != null)
			{
				HTimeProperty.ReleaseConnection();
				SetEmbeddedTimePropertyHandle(null);
			}

			foreach(ISampleSegment sampleSegment in _sampleSegments)
			{
				// CalcOnly segments were never connected, so they are skipped here as well.
				if( !(sampleSegment is SampleSegmentCalcOnly) )
				{
					((HObjectBase)sampleSegment).ReleaseConnection();
				}
			}

			// A null _derivatives means none were created, so there is nothing to release or
			// reset.
			if (_derivatives != null)
			{
				foreach(HCalcDerivativeProperty prop in this.CollectProperties<HCalcDerivativeProperty>())
				{
					prop.ReleaseConnection();
				}

				// The handle is cleared before the list is released so the embedded sampler never
				// keeps a handle to a released list.
				EEISampler.CalcDerivativesHandle = 0;
				_derivatives.Release();
				_derivatives = null;
			}

			base.ReleaseSubComponents();
		}
		#endregion UtilsInternalApkObject Members
		
		#region Properties

		/// <summary>
		/// Contains a collection of SampleSegment objects, e.g. an array of
		/// SampleSegmentADC164 objects.
		/// </summary>
		/// <value>A SampleSegmentCollection object.</value>
		/// <seealso cref="SampleSegmentCollection"/>
		/// <seealso cref="SampleSegmentBase"/>
		/// <seealso cref="SampleSegmentAdc164"/>
		public SampleSegmentCollection SampleSegments
		{
			get{ return _sampleSegments;}
		}

		/// <summary>
		/// Attached EEISampler2 object.
		/// </summary>
		/// <value>EEISampler2 object or null if not attached.</value>
		public EEISampler2 EEISampler
		{
			get{return EObjectBase as EEISampler2;}
		}

		/// <summary>
		/// Performas the sampling process. Any segment data is converted
		/// to float arrays.
		/// </summary>
		public void PrepareAndSample()
		{
			// Sampling needs an attached embedded object. Use Sample(fcl) to connect, sample and
			// release in one call.
			if(IsConnected == false)
				throw new ApkExceptionEObjectNotConnected("HEISampler::Prepare and sample");

			EEISampler.PrepareAndSample();
		}

		/// <summary>
		/// Gets or sets an optional command reference to calling object.
		/// </summary>
		/// <value>
		/// A IExecCommand object or null.
		/// </value>
		/// <seealso cref="SampleSegments"/>
		/// <seealso cref="SampleSegmentBase"/>
		/// <seealso cref="SampleSegmentCollection"/>
		public LanvaVan.Utils.Sequencer.IExecCommand Parent 
		{ 
			get{return _parent;}
			set{_parent = value;}
		}
		
		/// <summary>
		/// Returns the sampler duration.
		/// </summary>
		/// <value>The sample duration time in microseconds.</value>
		/// <remarks>
		/// The value is not the same as the sampling time (e.g. SampleTimePerSample). The
		/// required sampler time includes sample time and software overhead.
		/// </remarks>
		public int Duration
		{
			// This is the sum of all segment durations in microseconds, including software
			// overhead. ConfigureAdmeanTimes uses it to place the first segment.
			get
			{
				int requiredTime = 0;
				foreach (ISampleSegment segment in SampleSegments)
				{
					requiredTime += segment.Duration;
				}

				return requiredTime;
			}
		}

		/// <summary>
		/// Returns the sampler software overhead time.
		/// </summary>
		/// <value>The software overhead in microseconds.</value>
		public int RequiredTimeToFunction
		{
			get
			{
				int requiredTime = 0;
				foreach(ISampleSegment segment in SampleSegments)
				{
					requiredTime += segment.SoftwareOverheadTime;
				}
				return requiredTime;
			}
		}

		#endregion Properties
		
		#region Public methods

		/// <summary>
		/// Performs the complete sampling process.
		/// </summary>
		/// <param name="fcl">Valid FunctionCallLayer references essential to create connection.</param>
		/// <exception cref="ApkException">If sampling fails.</exception>
		public void Sample(FunctionCallLayer fcl)
		{
			// The connection is released in finally, so the sampler is disconnected after every
			// call, whether sampling succeeds or fails.
			try
			{
				CreateOrAddRefEmbObject(fcl);
				PrepareAndSample();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				ReleaseConnection();
			}
		}
		#endregion Public methods

		#region Properties
		/// <summary>
		/// Gets or sets the time measurement property.
		/// </summary>
		/// <value>
		/// A HRawPropertyTime object or null.
		/// </value>
		/// <remarks>
		/// This property is only null if the user doesn't want to sample a time value.
		/// </remarks>
		public HRawPropertyTime HTimeProperty
		{
			get
			{
				return _hTimeProperty;
			}
			// While connected, the new time property is attached first, then the old one is
			// released, then the embedded handle is switched. When not connected, only the field
			// changes, and the property is attached later by CreateSubComponents.
			set
			{
				if(IsConnected)
				{
					if(value != null)
					{
						value.CreateOrAddRefEmbObject(EEISampler.FunctionCallLayer);
					}
					if(_hTimeProperty != null)
					{
						_hTimeProperty.ReleaseConnection();
					}

					SetEmbeddedTimePropertyHandle(value);
				}
				_hTimeProperty = value;
			}
		}

		private void SetEmbeddedTimePropertyHandle(HRawPropertyTime p)
		{
			if(p == null)
				EEISampler.TimePropertyHandle = 0;
			else
				EEISampler.TimePropertyHandle = p.Handle;
		}
		#endregion

		#region Object Members
		/// <summary>
		/// Returns a string that represents the object.
		/// </summary>
		/// <returns>
		/// A string that represents the object.
		/// </returns>
		public override string ToString()
		{
			StringBuilder txt = new StringBuilder("Sampler");
			if(HTimeProperty != null)
				txt.Append(" (t)");

			// Errors while formatting segments are swallowed, and the text built so far is
			// returned.
			try
			{
				foreach(ISampleSegment segment in SampleSegments)
				{
					txt.Append( string.Format("[{0}]", segment));
				}
			}
			catch
			{}
			
			return txt.ToString();
		}
		#endregion Object Members

		#region Private Methods

		/// <summary>
		/// Segments added or removed while the sampler is connected are linked or released right
		/// away. While unconnected, nothing happens, and CreateSubComponents or
		/// ReleaseSubComponents handles them.
		/// </summary>
		private void SampleSegments_InsertComplete(object sender, CollectionEventArgs e)
		{
			if(IsConnected == false)
				return;
			ConnectSampleSegment((ISampleSegment)e.Value, EEISampler.FunctionCallLayer);
		}

		private void SampleSegments_RemoveComplete(object sender, CollectionEventArgs e)
		{
			if(IsConnected == false)
				return;
			// CalcOnly segments were never connected, as in ReleaseSubComponents.
			if( !(e.Value is SampleSegmentCalcOnly) )
				((HObjectBase)e.Value).ReleaseConnection();
		}

		/// <summary>
		/// ADC164 segments are linked to the already existing embedded sampler rather than
		/// getting their own embedded object. CalcOnly segments get no embedded object at all.
		/// Every other segment is created and then added to the embedded sampler.
		/// </summary>
		private void ConnectSampleSegment(ISampleSegment sampleSegment, FunctionCallLayer fcl)
		{
			if(sampleSegment is SampleSegmentAdc164)
			{
				((SampleSegmentAdc164)sampleSegment).ConnectWithEmbObject(EEISampler);
			}
			else if( !(sampleSegment is SampleSegmentCalcOnly) )
			{
				((SampleSegmentBase)sampleSegment).CreateOrAddRefEmbObject(true, fcl);
				EEISampler.AddSampleSegment(((SampleSegmentBase)sampleSegment).EObjectBase as EmbObjectBase);
			}
		}
		
		/// <summary>
		/// Runs before the collection is emptied, so the segments can still be enumerated and
		/// released.
		/// </summary>
		private void SampleSegments_Clearing(object sender, CollectionEventArgs e)
		{
			if(IsConnected == false)
				return;

			foreach(Object obj in _sampleSegments)
			{
				((HObjectBase)(ISampleSegment)obj).ReleaseConnection();
			}
		}

		#endregion Private Methods
		
		/// <summary>
		/// Checks if a raw property is present as optimized used sample segment items.
		/// </summary>
		/// <param name="p">Raw property object reference.</param>
		/// <returns>True if the signal is an optimized present sample segmenbt item, e.g. in one 
		/// of the SampleSegmentADC164 objects in the SampleSegmentCollection list.</returns>
		public bool IsPropertySampledOptimzied(HProperty p)
		{
			// Only optimized ADC164 segments are searched. A property in a non-optimized segment
			// gives false.
			foreach(SampleSegmentAdc164 segment in SampleSegments.OptimizedSampleSegmentsAdc164)
			{
				foreach(ISampleSegmentItem item in segment.Items)
				{
					if(item.Property.Equals(p))
						return true;
   				}
			}
			return false;
		}

		/// <summary>
		/// Performs a deep copy of the HSampler.
		/// </summary>
		/// <returns>
		/// A clone of an HEISampler.
		/// </returns>
		/// <remarks>
		/// The local host properties in HSampler are serialized to cover
		/// complete clone-process.
		/// </remarks>
		public HEISampler Clone()
		{
			HEISampler sampler = new HEISampler();

			if(HTimeProperty != null)
				sampler.HTimeProperty = SerializeHelper.Clone<HRawPropertyTime>(HTimeProperty);

			foreach(ISampleSegment segment in SampleSegments)
			{
				sampler.SampleSegments.Add( segment.Clone() );
			}

			return sampler;
		}

		/// <summary>
		/// Performs a deep copy of the HSampler including deep clones of all properties.
		/// </summary>
		/// <returns>
		/// A clone of an HEISampler.
		/// </returns>
		/// <remarks>
		/// Suggested to be used with overridden <see cref="CollectProperties"/>.
		/// </remarks>
		public HEISampler CloneDeep()
		{
			// Each property's DeserializeFromLookupTable flag is switched off only while Clone
			// runs, so the serializer-based copy runs with it off. Every flag is then restored to
			// its saved value. Dictionary.Add throws ArgumentException if the graph collection
			// returns the same property twice.
			IList<HProperty> properties = CollectAllPropertiesInObjectGraph<HProperty>();

			Dictionary<HProperty, bool> lookupValues = new Dictionary<HProperty, bool>();

			foreach (HProperty prop in properties)
			{
				lookupValues.Add(prop, prop.DeserializeFromLookupTable);
				prop.DeserializeFromLookupTable = false;
			}

			// If Clone throws, the flags are not restored, because there is no finally block here.
			HEISampler sampler = Clone();

			foreach (HProperty prop in properties)
			{
				prop.DeserializeFromLookupTable = lookupValues[prop];
			}

			return sampler;
		}

		/// <summary>
		/// Checks if this sampler contains the given raw property.
		/// </summary>
		/// <param name="rp">Raw property object.</param>
		/// <returns>True if the signal is already present as sample segment item object, e.g. in one 
		/// of the SampleSegmentADC164 objects in the SampleSegmentCollection list.</returns>
		public bool Contains(HRawProperty rp)
		{
			foreach(ISampleSegment segment in SampleSegments)
			{
				foreach(ISampleSegmentItem item in segment.Items)
				{
					if(rp.Equals(item.Property))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if this sampler contains the given property or its corresponding raw self.
		/// </summary>
		/// <param name="rp">Raw property object.</param>
		/// <returns>True if the signal is already present as sample segment item object, e.g. in one 
		/// of the SampleSegmentADC164 objects in the SampleSegmentCollection list.</returns>
		public bool Contains(HProperty rp)
		{
			// Raw properties use the raw overload; other properties are matched directly or
			// through the CalcProperty of a raw item property.
			if (rp is HRawProperty)
				return Contains( (HRawProperty)rp );

			foreach(ISampleSegment segment in SampleSegments)
			{
				foreach(ISampleSegmentItem item in segment.Items)
				{
					if(rp.Equals(item.Property) || (item.Property is HRawProperty && rp.Equals(((HRawProperty)item.Property).CalcProperty)))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Called e.g. from dialog in order to configure the sampling mode.
		/// </summary>
		/// <param name="technique">The sample technique to be set on sample segments, e.g. fixed auto-gain.</param>
		public void SetSampleTechnique(SampleTechnique technique)
		{
			foreach (SampleSegmentAdc164 segment in SampleSegments.SampleSegmentsAdc164)
			{
				segment.SampleTechnique = technique;
			}
		}

		/// <summary>
		/// Checks if this sampler contains a raw property containing given signal name.
		/// </summary>
		/// <param name="signal">SystemSignal object.</param>
		/// <returns>True if the signal is already present as sample segment item object, e.g. in one 
		/// of the SampleSegmentADC164 objects in the SampleSegmentCollection list.</returns>
		public bool SamplesRawProperty(SystemSignal signal)
		{
			string systemSignal = signal.ToString();
			// Matches by property name against the signal's ToString text. Calc properties
			// collected here are also compared.
			foreach (HRawProperty rawProp in CollectProperties<HRawProperty>())
			{
				if (systemSignal.Equals(rawProp.Name))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Checks if this sampler contains the given raw property.
		/// </summary>
		/// <param name="p">Raw property object.</param>
		/// <remarks>
		/// Uses the CollectProperties() method to find the raw property.
		/// </remarks>
		/// <seealso cref="CollectProperties"/>
		public bool SamplesRawProperty(HRawProperty p)
		{
			// The time property counts as well, because CollectProperties includes it when it is
			// set.
			return CollectProperties().Contains(p);
		}

        /// <summary>
        /// Unlike CollectProperties, this walks the whole property graph of the time property and
        /// of every segment item property through Signals.CollectAllPropertiesInGraph.
        /// </summary>
        public IList<T> CollectAllPropertiesInObjectGraph<T>() where T : HProperty
        {
            List<T> properties = new List<T>();

            if (HTimeProperty != null)
            {
                Signals.CollectAllPropertiesInGraph<T>(properties, HTimeProperty);
            }

            foreach(ISampleSegment oSegment in SampleSegments)
            {
                foreach(ISampleSegmentItem oItem in oSegment.Items)
                {
                    Signals.CollectAllPropertiesInGraph<T>(properties, oItem.Property);
                }                   
            }
            return properties;
        }

        /// <summary>
        /// Collects all properties of this sampler.
        /// </summary>
        /// <returns>
        /// A list of HCalcProperty objects.
        /// </returns>
        public IList<HCalcProperty> CollectCalcProperties()
		{
			List<HCalcProperty> properties = new List<HCalcProperty>();
            
            foreach(ISampleSegment oSegment in SampleSegments)
			{
                foreach(ISampleSegmentItem oItem in oSegment.Items)
				{
					// Raw properties are reported through their CalcProperty. Any other item
					// property must be an HCalcProperty, or the cast throws.
					if (oItem.Property is HRawProperty)
					{
						properties.Add(((HRawProperty)oItem.Property).CalcProperty);
					}
					else
					{
						properties.Add((HCalcProperty)oItem.Property);
					}
	            }					
			}

			return properties;
		}

        /// <summary>
        /// Collects all calc properties used by the sampler object.
        /// </summary>
        /// <returns>
        /// A ModuleSignals object.
        /// </returns>
        /// <param name="instrument">The instrument.</param>
        public ModuleSignals CollectCalcProperties(Instrument instrument)
        {
            ModuleSignals signals = new ModuleSignals();

            // The instrument argument is not used. The result depends only on this sampler's own
            // properties.
            foreach (HCalcProperty prop in CollectProperties<HCalcProperty>())
            {
                signals.Add(prop);
            }

            return signals;
        }

        /// <summary>
        /// Collects all port properties in an unsorted list.
        /// </summary>
        /// <returns>
        /// A list of HProperty objects.
        /// </returns>
        public IList<HProperty> CollectProperties()
        {
            var properties = new List<HProperty>();
            if(HTimeProperty != null)
                properties.Add(HTimeProperty);

            foreach (ISampleSegment oSegment in SampleSegments)
            {
                foreach (ISampleSegmentItem oItem in oSegment.Items)
                {
                    // Integrator items add only the calculated property chosen by CalcIx. If that
                    // property is null, the item is skipped through continue, which moves on to
                    // the next item. An unknown CalcIx throws ApkException.
                    if (oItem.Property is HRawPropertyIntegrator)
                    {
                        HRawPropertyIntegrator integrator = oItem.Property as HRawPropertyIntegrator;
                        switch (oItem.CalcIx)
                        {
                            case HRawPropertyIntegrator.CalcTypes.Charge:
                                if (integrator.CalcProperty == null)
                                    continue;
                                properties.Add(integrator.CalcProperty);
                                break;
                            case HRawPropertyIntegrator.CalcTypes.IntegratedCurrent:
                                if (integrator.CalcICProperty == null)
                                    continue;
                                properties.Add(integrator.CalcICProperty);
                                break;
                            default:
                                throw new ApkException("Illegal integration calculated type");
                        }
                    }
                    else
                    {
                        properties.Add(oItem.Property);
                    }
                }
            }

            return properties;
        }

		/// <summary>
		/// Collects all properties of a certain type.
		/// </summary>
		/// <returns>
		/// A list of HProperty objects.
		/// </returns>
		/// <remarks>
		/// CAUTION: Experimental.
		/// </remarks>
		public IList<T> CollectProperties<T>() where T : HProperty
		{
			List<T> properties = new List<T>();
			// The time property and its CalcProperty are checked separately, so both can be added
			// for the same T.
			if(HTimeProperty is T)
				properties.Add(HTimeProperty as T);

		    if (HTimeProperty != null && HTimeProperty.CalcProperty is T)
			{
                properties.Add(HTimeProperty.CalcProperty as T);
			}

            foreach(ISampleSegment oSegment in SampleSegments)
            {
                foreach(ISampleSegmentItem oItem in oSegment.Items)
                {
                    if(oItem.Property is T)
                        properties.Add(oItem.Property as T);

                    // A raw item whose calc property also matches T adds two entries, the raw one
                    // and the calc one.
                    if (oItem.Property is HRawProperty && ((HRawProperty)oItem.Property).CalcProperty is T)
                    {
                        properties.Add(((HRawProperty)oItem.Property).CalcProperty as T);
                    }
                }
            }
			return properties;
		}

		/// <summary>
		/// Enabled the optimized usage of a sample segment if possible.
		/// </summary>
		/// <param name="requiredTimeToAverage_µs">Time to compute the raw value into a calculated value.</param>
		/// <param name="maxDurationSampler_µs"> The sampling time of the sample process on EI module.</param>
		/// <param name="intervalTime_µs">The interval time in the main sequence (duration + wait time).</param>
		/// <param name="alphaDelay_µs">The delay time from further process in interval time process.</param>
        public void ConfigureAdmeanTimes(int requiredTimeToAverage_µs, int maxDurationSampler_µs, int intervalTime_µs, int alphaDelay_µs = 0)
		{
			// At this time both samplers are out of time. Not need for high
			// admean time.
            if (requiredTimeToAverage_µs + RequiredTimeToFunction > maxDurationSampler_µs)
			{
                // The budget is capped so that averaging plus software overhead fits in the
                // sampler's maximum duration. This value can already be negative if the overhead
                // alone exceeds the maximum; that case is clamped to zero further down.
                requiredTimeToAverage_µs = maxDurationSampler_µs - RequiredTimeToFunction;
			}

            // Time taken by GetValues segments and by non-optimized ADC164 segments is fixed, so
            // it is taken off the budget before the rest is shared.
            foreach (SampleSegmentGetValues segment in SampleSegments.SampleSegmentGetValues)
			{
                requiredTimeToAverage_µs -= segment.Duration;
			}

			int optimizedCount = 0;
			// Calc required sum time for all other optimized sample segments.
			foreach (SampleSegmentAdc164 segment in SampleSegments.SampleSegmentsAdc164)
			{
				if (!segment.Optimized)
				{
                    requiredTimeToAverage_µs -= segment.Duration;
				}
				else
				{
					optimizedCount++;
				}
			}

			// The remaining budget is split evenly by integer division, so any remainder in
			// microseconds is dropped. With no optimized segment there is nothing to average, and
			// the value becomes zero.
			if (optimizedCount > 0)
			{
				// For each of the optimized segments the required duration time is calculated.
                requiredTimeToAverage_µs /= optimizedCount;
			}
			else
			{
				// Means there isn't any optimized segment. Disable admean time.
                requiredTimeToAverage_µs = 0;
			}

			// Get reference for TheRenteria
			TheRenteria theRenteria = null;
            // The first sampled property that maps to a TheRenteria instance decides the
            // line-period limit. If none does, the default instance is used. If there is still
            // none, the cap is skipped.
            foreach (ISampleSegment segment in SampleSegments)
			{
				foreach(ISampleSegmentItem segmentItem in segment.Items)
				{
					theRenteria = TheRenteria.FindInstance(segmentItem.Property);
					if(theRenteria != null)
						break;
				}
				if(theRenteria != null)
					break;
			}

			if (theRenteria == null)
			{
				theRenteria = TheRenteria.DefaultInstance;
			}

			// Ensure valid admean time values
			if (theRenteria != null && requiredTimeToAverage_µs > theRenteria.LinePeriodTimeInMicroseconds())
			{
                requiredTimeToAverage_µs = theRenteria.LinePeriodTimeInMicroseconds();
			}

            // A negative budget (overhead or fixed segments using more than the maximum) is turned
            // into zero averaging time, never a negative one.
            if (requiredTimeToAverage_µs <= 0)
			{
                requiredTimeToAverage_µs = 0;
			}

			// Set default sample technique and optimized sample values on ADC164
			// sample segmets at this point.
			foreach (SampleSegmentAdc164 segment in SampleSegments.SampleSegmentsAdc164)
			{
				if (segment.Optimized)
				{
                    segment.SetOptimized(true, requiredTimeToAverage_µs);
				}
                // Segments shorter than 150 µs always get FixedAutoGain, whatever their default
                // technique. Longer segments get their DefaultSampleTechnique back. This
                // overwrites any technique set earlier, for example by SetSampleTechnique or by
                // the factory methods.
                if (segment.TimeInMicroseconds < 150)
                {
					segment.SampleTechnique = SampleTechnique.FixedAutoGain;
				}
				else
				{
					segment.SampleTechnique = segment.DefaultSampleTechnique;
				}
			}

            // The segments are snapshot in collection order, and that order is the time order of
            // execution on the hardware.
            List<ISampleSegment> persistentSampleSegments = new List<ISampleSegment>(SampleSegments.Count);
            persistentSampleSegments.AddRange(SampleSegments.Cast<object>().Select(sampleSegment => sampleSegment as ISampleSegment));

            // Calculate starting time of sample segments
            int startTime = intervalTime_µs - alphaDelay_µs - Duration;

            // Calculate starting time for persitent sample segments
            foreach (ISampleSegment sampleSegment in persistentSampleSegments)
            {
                sampleSegment.StartTime = startTime;
                startTime += sampleSegment.Duration;
            }
        }

		/// <summary>
        /// Creates the multi signal sampler to sample RawPropertyAdc164 current and potential signal and RawPropertyTime.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
		/// <param name="current">Boolean to create current sample property.</param>
		/// <param name="potential">Boolean to create potential sample property.</param>
		/// <param name="time">Boolean to create time sample property.</param>
		/// <returns>HEISampler object.</returns>
		/// <remarks>
		/// Sample time is set to linePeriodTimeInMicroseconds().
        /// Make sure TheRenteria service is being started before.
		/// </remarks>
        public static HEISampler CreateMultiSegmentSamplerGalvanostatic(Instrument instrument, bool current, bool potential, bool time)
		{
			TheRenteria renteria = TheRenteria.FindInstance(instrument);
			if (renteria == null)
				throw new ArgumentException("Couldn't find TheRenteria object for given instrument");
            return CreateMultiSegmentSamplerGalvanostatic(instrument, current, potential, time, renteria.LinePeriodTimeInMicroseconds(), 0);
		}

		/// <summary>
        /// Creates the multi signal sampler to sample RawPropertyAdc164 current and potential signal and RawPropertyTime.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="current">Boolean to create current sample property.</param>
        /// <param name="potential">Boolean to create potential sample property.</param>
        /// <param name="time">Boolean to create time sample property.</param>
        /// <param name="mainSegmentSampleTime">mainSegmentSampleTime.</param>
        /// <param name="additionalSegmentSampleTime">additionalSegmentSampleTime.</param>
        /// <returns>HEISampler object.</returns>
        /// <remarks>
        /// Initially v10.0.0 because of the change in algorithm of sampler.
        /// </remarks>
        public static HEISampler CreateMultiSegmentSamplerGalvanostatic(Instrument instrument, bool current, bool potential, bool time, int mainSegmentSampleTime, int additionalSegmentSampleTime)
        {
            // A null instrument gives an empty sampler here, while
            // CreateSingleSegmentSamplerGalvanostatic throws instead.
            if(instrument == null)
                return new HEISampler();

            HEISampler localSampler = new HEISampler();

            SampleSegmentAdc164 segmentCurrPoten = null;
            SampleSegmentAdc164 segmentOverheadTime = null;

            ModuleSignals statusSignals = instrument.Signals.CollectModuleSignals(instrument.ElectrochemicalInterface);

            HRawPropertyAdc164 prop = null;

            if (potential)
            {
                prop = statusSignals.GetRawPropertyCollection()[SystemSignal.Potential] as HRawPropertyAdc164;

                if (prop == null)
                    throw new ApplicationException("CreateMultiSegmentSampler Potential not found");

                // The main segment uses the given sample time. Both Adc164SegmentItems.Add forms
                // are used: the raw property directly, or wrapped in HSampleSegmentItem.
                segmentCurrPoten = new SampleSegmentAdc164(mainSegmentSampleTime, true);

                segmentCurrPoten.Adc164SegmentItems.Add(prop);
            }
            if (current)
            {
                segmentOverheadTime = new SampleSegmentAdc164(additionalSegmentSampleTime, true);
                segmentOverheadTime.SampleTechnique = SampleTechnique.FixedAutoGain;

                prop = statusSignals.GetRawPropertyCollection()[SystemSignal.Current] as HRawPropertyAdc164;

                if (prop == null)
                    throw new ApplicationException("CreateMultiSegmentSampler Current not found");

                segmentOverheadTime.Adc164SegmentItems.Add(new HSampleSegmentItem(prop));
            }
            if (time)
            {
                // The time property is null if the instrument has no matching raw time property.
                localSampler.HTimeProperty = instrument.Signals.RawProperties.SearchProperty(SystemSignal.Time) as HRawPropertyTime;
            }

            if (segmentOverheadTime != null)
            {
                localSampler.SampleSegments.Add(segmentOverheadTime);
            }

            if (segmentCurrPoten != null)
            {
                localSampler.SampleSegments.Add(segmentCurrPoten);
            }

            return localSampler;
        }

        /// <summary>
		/// Creates the multi signal sampler to sample RawPropertyAdc164 current and potential signal and RawPropertyTime.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
		/// <param name="current">Boolean to create current sample property.</param>
		/// <param name="potential">Boolean to create potential sample property.</param>
		/// <param name="time">Boolean to create time sample property.</param>
		/// <returns>HEISampler object.</returns>
		/// <remarks>
		/// Sample time is set to linePeriodTimeInMicroseconds().
        /// Make sure TheRenteria service is being started before.
		/// </remarks>
        public static HEISampler CreateMultiSegmentSampler(Instrument instrument, bool current, bool potential, bool time)
		{
			TheRenteria renteria = TheRenteria.FindInstance(instrument);
			if (renteria == null)
				throw new ArgumentException("Couldn't find TheRenteria object for given instrument");
            return CreateMultiSegmentSampler(instrument, current, potential, time, renteria.LinePeriodTimeInMicroseconds(), 0);
		}

		/// <summary>
		/// Creates the multi signal sampler to sample RawPropertyAdc164 current and potential signal and RawPropertyTime.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
		/// <param name="current">Boolean to create current sample property.</param>
		/// <param name="potential">Boolean to create potential sample property.</param>
		/// <param name="time">Boolean to create time sample property.</param>
        /// <param name="mainSegmentSampleTime">mainSegmentSampleTime.</param>
        /// <param name="additionalSegmentSampleTime">additionalSegmentSampleTime.</param>
		/// <returns>HEISampler object.</returns>
		/// <remarks>
		/// Initially v10.0.0 because of the change in algorithm of sampler.
		/// </remarks>
        public static HEISampler CreateMultiSegmentSampler(Instrument instrument, bool current, bool potential, bool time, int mainSegmentSampleTime, int additionalSegmentSampleTime)
		{
			if(instrument == null)
				return new HEISampler();

			HEISampler localSampler = new HEISampler();

			SampleSegmentAdc164 segmentCurrent = null;
			SampleSegmentAdc164 segmentPotential = null;

            ModuleSignals statusSignals = instrument.Signals.CollectModuleSignals(instrument.ElectrochemicalInterface);

			HRawPropertyAdc164 prop = null;

			if (potential)
			{
				segmentPotential = new SampleSegmentAdc164(additionalSegmentSampleTime, true);
				segmentPotential.SampleTechnique = SampleTechnique.FixedAutoGain;

				prop = statusSignals.GetRawPropertyCollection()[SystemSignal.Potential] as HRawPropertyAdc164;

				if(prop == null)
					throw new ApplicationException("CreateMultiSegmentSampler Potential not found");

				segmentPotential.Adc164SegmentItems.Add(new HSampleSegmentItem(prop));
			}
			if (current)
			{
				prop = statusSignals.GetRawPropertyCollection()[SystemSignal.Current] as HRawPropertyAdc164;

				if(prop == null)
					throw new ApplicationException("CreateMultiSegmentSampler Current not found");

				segmentCurrent = new SampleSegmentAdc164(mainSegmentSampleTime, true);
				segmentCurrent.Adc164SegmentItems.Add(prop);
			}
			if (time)
			{
				localSampler.HTimeProperty = instrument.Signals.RawProperties.SearchProperty(SystemSignal.Time) as HRawPropertyTime;
			}

            if (segmentPotential != null)
			{
				localSampler.SampleSegments.Add(segmentPotential);
			}

			if (segmentCurrent != null)
			{
				localSampler.SampleSegments.Add(segmentCurrent);
			}

			return localSampler;
		}

		/// <summary>
		/// Creates the single current potential signal and depending on boolean value the RawPropertyTime signal.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
        /// <param name="current">Boolean to create current sample property.</param>
        /// <param name="potential">Boolean to create potential sample property.</param>
        /// <param name="time">Boolean to create time sample property.</param>
        /// <returns>HEISampler object.</returns>
		/// <remarks>
		/// Sample time is set to linePeriodTimeInMicroseconds.
		/// </remarks>
		public static HEISampler CreateSingleSegmentSampler(Instrument instrument, bool current, bool potential, bool time)
		{
			TheRenteria renteria = TheRenteria.FindInstance(instrument);
			if (renteria == null)
				throw new ArgumentException("Couldn't find TheRenteria object for given instrument");
			return CreateSingleSegmentSampler(instrument, current, potential, time, renteria.LinePeriodTimeInMicroseconds());
		}

		/// <summary>
		/// Creates the single current potential signal and depending on boolean value the RawPropertyTime signal.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
        /// <param name="current">Boolean to create current sample property.</param>
        /// <param name="potential">Boolean to create potential sample property.</param>
        /// <param name="time">Boolean to create time sample property.</param>
        /// <returns>HEISampler object.</returns>
		/// <remarks>
		/// Sample time is set to linePeriodTimeInMicroseconds.
        /// Make sure TheRenteria service is being started before.
		/// </remarks>
        public static HEISampler CreateSingleSegmentSamplerGalvanostatic(Instrument instrument, bool current, bool potential, bool time)
		{
			TheRenteria renteria = TheRenteria.FindInstance(instrument);
			if (renteria == null)
				throw new ArgumentException("Couldn't find TheRenteria object for given instrument");
			return CreateSingleSegmentSamplerGalvanostatic(instrument, current, potential, time, renteria.LinePeriodTimeInMicroseconds());
		}

		/// <summary>
		/// Creates the single current potential signal and depending on boolean value the RawPropertyTime signal.
		/// </summary>
		/// <param name="ei">The HEI instance.</param>
        /// <param name="current">Boolean to create current sample property.</param>
        /// <param name="potential">Boolean to create potential sample property.</param>
        /// <param name="time">Boolean to create time sample property.</param>
        /// <param name="sampleTime">The configured sample time for the sampler in microseconds.</param>
        /// <returns>HEISampler object.</returns>
		/// <remarks>
		/// Sample time will be set to given sampleTime value.
		/// </remarks>
		[Obsolete("ToBeRemoved xyz 123", true)]
        public static HEISampler CreateSingleSegmentSampler(HEI ei, bool current, bool potential, bool time, int sampleTime)
		{
			// Marked obsolete as an error, so it cannot be called from compiled code.
			if(ei == null)
				throw new NullReferenceException("No ei specified");

			HEISampler localSampler = new HEISampler();

			SampleSegmentAdc164 segment = new SampleSegmentAdc164(sampleTime, true);

			HRawPropertyAdc164 prop = null;

			if (current)
			{
				prop = TheRenteria.GetInstrument(ei).Signals.RawProperties[SystemSignal.Current] as HRawPropertyAdc164;

				if(prop == null)
					throw new ApplicationException("CreateSingleSegmentSampler Current not found");

				segment.Adc164SegmentItems.Add(prop);
			}
			if (potential)
			{
				prop = TheRenteria.GetInstrument(ei).Signals.RawProperties[SystemSignal.Potential] as HRawPropertyAdc164;

				if(prop == null)
					throw new ApplicationException("CreateSingleSegmentSampler Potential not found");

				segment.Adc164SegmentItems.Add(new HSampleSegmentItem(prop));
			}
			if (time)
			{
				localSampler.HTimeProperty = TheRenteria.GetInstrument(ei).Signals.RawProperties.SearchProperty(SystemSignal.Time) as HRawPropertyTime;
			}

			localSampler.SampleSegments.Add(segment);

			return localSampler;
		}

        public static HEISampler CreateSingleSegmentSampler(Instrument instrument, bool current, bool potential, bool time, int sampleTime)
        {
            // Same as the charge overload with charge set to false.
            return CreateSingleSegmentSampler(instrument, current, potential, time, false, sampleTime);
        }

		/// <summary>
		/// Creates the single current potential signal and depending on boolean value the RawPropertyTime signal.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
        /// <param name="current">Boolean to create current sample property.</param>
        /// <param name="potential">Boolean to create potential sample property.</param>
        /// <param name="time">Boolean to create time sample property.</param>
		/// <param name="charge">Boolean to create charge sample property.</param>
        /// <param name="sampleTime">The configured sample time for the sampler in microseconds.</param>
        /// <returns>HEISampler object.</returns>
		/// <remarks>
		/// Sample time will be set to given sampleTime value.
		/// </remarks>
        public static HEISampler CreateSingleSegmentSampler(Instrument instrument, bool current, bool potential, bool time, bool charge, int sampleTime)
		{
			HEISampler localSampler = new HEISampler();

			SampleSegmentAdc164 segment = new SampleSegmentAdc164(sampleTime, true);
			SampleSegmentAdc164 chargeSegment = null;

			HRawPropertyAdc164 prop = null;

			if (current)
			{
				prop = GetProperty(instrument, SystemSignal.Current);

				if (prop == null)
					throw new ApplicationException("CreateSingleSegmentSampler Current not found");

				segment.Adc164SegmentItems.Add(prop);
			}
			if (potential)
			{
				prop = GetProperty(instrument, SystemSignal.Potential);

				if (prop == null)
					throw new ApplicationException("CreateSingleSegmentSampler Potential not found");

				segment.Adc164SegmentItems.Add(new HSampleSegmentItem(prop));
			}
			if (time)
			{
				localSampler.HTimeProperty = instrument.Signals.RawProperties.SearchProperty(SystemSignal.Time) as HRawPropertyTime;
			}
		    if (charge)
		    {
                // The charge segment is created with zero sample time and FixedAutoGain. It is
                // added even when no integrator property is found, in which case it has no items.
                chargeSegment = new SampleSegmentAdc164(0, true);
                chargeSegment.SampleTechnique = SampleTechnique.FixedAutoGain;

                prop = instrument.Signals.RawProperties[SystemSignal.Integrator] as HRawPropertyAdc164;
                if(prop != null)
                    chargeSegment.Adc164SegmentItems.Add(new HSampleSegmentItem(prop));
		    }

			// The main segment always comes before the charge segment, and it is added even when
			// both current and potential are false.
			localSampler.SampleSegments.Add(segment);
		    if (chargeSegment != null)
		    {
                localSampler.SampleSegments.Add(chargeSegment);
		    }

			return localSampler;
		}
        
		/// <summary>
        /// Creates the single current potential signal and depending on boolean value the RawPropertyTime signal.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
        /// <param name="current">Boolean to create current sample property.</param>
        /// <param name="potential">Boolean to create potential sample property.</param>
        /// <param name="time">Boolean to create time sample property.</param>
        /// <param name="sampleTime">The configured sample time for the sampler in microseconds.</param>
        /// <returns>HEISampler object.</returns>
		/// <remarks>
		/// Sample time will be set to given sampleTime value.
		/// </remarks>
        public static HEISampler CreateSingleSegmentSamplerGalvanostatic(Instrument instrument, bool current, bool potential, bool time, int sampleTime)
        {
            if (instrument == null)
                throw new NullReferenceException("No ei specified");

            HEISampler sampler = new HEISampler();

            SampleSegmentAdc164 segment = new SampleSegmentAdc164(sampleTime, true);

            HRawPropertyAdc164 property = null;

            // In the galvanostatic variant, potential is added to the single segment before
            // current.
            if (potential)
            {
                property = GetProperty(instrument, SystemSignal.Potential);

                if (property == null)
                    throw new ApplicationException("CreateSingleSegmentSampler Potential not found");

                segment.Adc164SegmentItems.Add(property);
            }
            if (current)
            {
                property = GetProperty(instrument, SystemSignal.Current);

                if (property == null)
                    throw new ApplicationException("CreateSingleSegmentSampler Current not found");

                segment.Adc164SegmentItems.Add(new HSampleSegmentItem(property));
            }
            if (time)
            {
                sampler.HTimeProperty = instrument.Signals.RawProperties.SearchProperty(SystemSignal.Time) as HRawPropertyTime;
            }

            sampler.SampleSegments.Add(segment);

            return sampler;
        }

        /// <summary>
        /// The signal is looked up among the electrochemical interface's module signals, not among
        /// all of the instrument's raw properties. The result is null if it is missing or not an
        /// ADC164 property.
        /// </summary>
        private static HRawPropertyAdc164 GetProperty(Instrument instrument, SystemSignal signal)
        {
            ModuleSignals statusSignals = instrument.Signals.CollectModuleSignals(instrument.ElectrochemicalInterface);
            return statusSignals.GetRawPropertyCollection()[signal] as HRawPropertyAdc164;
        }

        /// <summary>
        /// After deserialization, sequences last modified at or before the version given here get
        /// GainSwitching as the default technique on every ADC164 segment. Without a Parent, or
        /// when the root is not an ExtendedSequence, nothing changes.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (Parent != null)
            {
                ExtendedSequence extendedSequence = CommandModel.FindRootOfCommandModel(Parent) as ExtendedSequence;
                if (extendedSequence != null && extendedSequence.VersionModified <= new Version(10, 0, 4177, 17016))
                {
                    SampleSegments.SampleSegmentsAdc164.ForEach(segment => segment.DefaultSampleTechnique = SampleTechnique.GainSwitching);
                }
            }
        }
	}
}
