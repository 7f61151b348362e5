/*
 * Turns the raw result of a potentiometric stripping run into a potential curve and a δt/δE curve.
 * The constructor registers configuration parameters and output arrays in CommandParameters13,
 * with the filter time defaulting to one mains period. Before a run, CreateSubComponents and
 * SyncHostToEmbedded hand the potential calculation properties, the cell switch and the on/off
 * flags to the embedded object. After the run, SyncEmbeddedToHost copies back the loop time, the
 * lowest raw potential, the direction and whether extended range was used. PostStart then combines
 * these with the count buffer: each element counts the ADC conversions seen at one raw potential
 * step.
 */
using System.Diagnostics;
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Renteria.Apk;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System.ComponentModel;
using LanvaVan.Maths.Fit;


namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
	/// Implementation of the function handler PotentiometricStrippingAnalysis.
	/// </summary>
    [Serializable]
    public class FHPotentiometricStrippingAnalysis : FunctionHandler, IPrePostExecute, ISimulatable
	{
        /// <summary>
        /// Looked up by name on every access. It holds one conversion count per raw potential step,
        /// up to the 65536 elements allocated in the constructor; only the first ElementsAvailable
        /// entries are valid.
        /// </summary>
        HLongBufferParameter _buffer { get { return ((CommandHParameter)CommandParameters13[ParameterNames.RawBuffer]).HParameter as HLongBufferParameter; } }
		#region Member variables.

        /// <summary>
        /// The calculation properties are not serialized. CreateSubComponents looks them up again,
        /// so a deserialized handler has them again before it is synchronized.
        /// </summary>
        [field: NonSerializedAttribute()]
		HCalcProperty _calcPotential;
        [field: NonSerializedAttribute()]
		HCalcProperty _calcPotentialDivX;

        /// <summary>
        /// Raw ADC word of the first buffer element, copied from the embedded object.
        /// BuildRawPotentialSignal counts upward from it.
        /// </summary>
        [field: NonSerializedAttribute()]
		int _lowestPotential = 0;

		/// <summary>
		/// Time of one ADC conversion in seconds, copied from the embedded DeltaT. It is 0 until
		/// SyncEmbeddedToHost has run.
		/// </summary>
		double _dt;

		/// <summary>
		/// Set by CalculateDataSignal to the number of valid buffer elements it processed.
		/// </summary>
		int _elementsAvailable ;

        /// <summary>
        /// Filled lazily by _getSetValueCellSwitch. Because it is not serialized, it is resolved
        /// again after deserialization.
        /// </summary>
        [field: NonSerializedAttribute()]
        GetSetValue _cellSwitch;

        /// <summary>
        /// True once the filter time has been changed by something other than the line-period
        /// default.
        /// </summary>
        bool _filterTimeOverride;
		#endregion

        /// <summary>
        /// Cell switch of the main electrochemical interface, resolved on first use.
        /// </summary>
        GetSetValue _getSetValueCellSwitch
        {
            get
            {
                // The first access looks up the "Cell" value on the main electrochemical
                // interface. That includes the access in ReleaseSubComponents, so releasing can
                // trigger the lookup.
                if (_cellSwitch == null)
                {
                    HEI mainEI = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
                    _cellSwitch = mainEI.GetGetSetValueDescriptor().GetSetValues()["Cell"];
                }
                return _cellSwitch;
            }
        }

		#region Public declarations

		#endregion

		#region Private declarations
        
		#region Parameter indices
		#endregion
		
        #region Parameter names
        /// <summary>
        /// Collecting parameter names as constants.
        /// </summary>
		public class ParameterNames
		{
			// Parameters:
            /// <summary>
            /// Name of parameter FltrTime
            /// </summary>
			public const string FltrTime = "Filter time";
            /// <summary>
            /// Name of parameter PotentialLimit
            /// </summary>
			public const string PotentialLimit = "Potential limit";
            /// <summary>
            /// Name of parameter MaxTime
            /// </summary>
			public const string MaxTime = "Maximum time";
            /// <summary>
            /// Name of parameter RawBuffer
            /// </summary>
			public const string RawBuffer = "AdcSampleCount" ;
			// Outputs:
            /// <summary>
            /// Name of parameter RawIx
            /// </summary>
			public const string RawIx = "RawAdc";
            /// <summary>
            /// Name of parameter Potential
            /// </summary>
			public const string Potential = "Potential";
            /// <summary>
            /// Name of parameter Value
            /// </summary>
			public const string Value = "Raw δt/δE";
		}
		#endregion


		#endregion

		#region Construction/destruction.
        /// <summary>
		/// Constructor using the default command name.
		/// </summary>
        public FHPotentiometricStrippingAnalysis(Instrument instrument)
            : this("PotentiostaticStrippingAnalysis", instrument)
		{}
        #region parameter indices
        /// <summary>
        /// Wrapping parameter indices as enum.
        /// </summary>
        public enum ParameterIndices : int
        {
            /// <summary>
            /// These values are positions in CommandParameters13 and must follow the order of the
            /// Add calls in the constructor: FltrTime 0, PotentialLimit 1, MaxTime 2, RawBuffer 3.
            /// The derived constant-current handler adds its parameters after the seven added here,
            /// which is why its indices start at 7.
            /// </summary>
            FltrTime,
            PotentialLimit,
            MaxTime,
            RawBuffer,
        }
        #endregion parameter indices

        /// <summary>
		/// Constructor.
		/// </summary>
		public FHPotentiometricStrippingAnalysis( string name , Instrument instrument)
            : base( name , SignalType.Async ) 
        {

            // Configuration parameters:
            CommandParameters13.Add(new CommandHParameter(ParameterNames.FltrTime,
                "FilterTime",
                new HDoubleParameter(0),
                IParameterDirection.In));

            // Default 0.001 V, with "V" as unit.
            CommandParameters13.Add(new CommandHParameter(ParameterNames.PotentialLimit,
                "PotentialLimit",
                new HDoubleParameter(0.001),
                IParameterDirection.In, "V"));

            // Default 10 s. GetEstimatedDuration reports this value as the run length.
            CommandParameters13.Add(new CommandHParameter(ParameterNames.MaxTime,
                "MaxTime",
                new HDoubleParameter(10),
                IParameterDirection.In,
                "s"));
            // Return data:
            CommandParameters13.Add(new CommandHParameter(ParameterNames.RawBuffer, "",
                new HLongBufferParameter(65536, false), IParameterDirection.Out, true));

            // RawIx receives the list of raw ADC samples, one per buffer element, that PostStart
            // builds.
            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.RawIx,
                new ParameterObject(),
                IParameterDirection.Out, ParameterType.None));           

            // Potential receives the potentials calculated from those raw samples. Its display
            // text is taken from the calculation property later in the constructor.
            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.Potential,
                new ParameterObject(),
                IParameterDirection.Out,  "V" , ParameterType.Signal));

            // Value receives the δt/δE curve in s/V, one point per buffer element.
            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.Value,
                new ParameterObject(),
                IParameterDirection.Out, "s/V", ParameterType.None));

            // SetParent must come after every Add so that all parameters, including the output
            // arrays, get this handler as parent.
            CommandParameters13.SetParent(this);

            // Initialize the filter time to calculated value
            LineFrequency lineFrequency = TheRenteria.DefaultInstance.LineFrequency;
            // Converts the line period from microseconds to seconds. For example, a period of
            // 20000 µs gives 0.02 s.
            CommandParameters13[(int)ParameterIndices.FltrTime].Value = Convert.ToDouble(TheRenteria.LinePeriodTimeInMicroseconds(lineFrequency)) * 0.000001;
            // Both writes happen before the ValueChanged subscription below, so the default is
            // never recorded as a user override.
            FilterTimeOverride = false;
            ((CommandParameters13[(int)ParameterIndices.FltrTime]) as CommandHParameter).HParameter.ValueChanged += new ValueChangeEventHandler(HParameter_ValueChanged);

			FilterOnOff = OnOff.On;
            // The roles are searched on the instrument passed in. CreateSubComponents searches
            // again on the main electrochemical interface's instrument.
            _calcPotential = instrument.Signals.CalcProperties.FindPropertyByRole("EI_0.CalcPotential");
            _calcPotentialDivX = instrument.Signals.CalcProperties.FindPropertyByRole("EI_0.CalcPotentialDivX");
            // Uses _calcPotential directly, so the constructor depends on the "EI_0.CalcPotential"
            // role being found.
            CommandParameters13[ParameterNames.Potential].Text = _calcPotential.GetDisplayName();
			// The base handler starts with auto current range off; the constant-current subclass
			// switches it on after this constructor runs.
			AutoCurrentRangeOnOff = OnOff.Off;
		}
        /// <summary>
        /// Handle valuechanged to determine filtertimeoverride
        /// </summary>
        private void HParameter_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            // Any change of the filter time parameter marks it as overridden, which stops
            // OnDeserialized from replacing it with the line period.
            FilterTimeOverride = true;
        }
        /// <summary>
        /// Default constructor for the Paired functions. Do not use it for optimization reasons.
        /// It is only needed for deserialization of the pairing function.
        /// </summary>
        public FHPotentiometricStrippingAnalysis()
            : this(TheRenteria.DefaultInstance.GetInstrument())
        {
        }
		#endregion Construction/destruction.

        #region Properties

        /// <summary>
        /// Time constant for the filter.
        /// </summary>
        [Description("Time constant for the filter.")]
        [Category("Configuration")]
        public double FilterTime
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.FltrTime].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.FltrTime].Value = value;
            }
        }

        /// <summary>
        /// Indicates if the default filter time has been changed. Resetting it restores the line period.
        /// </summary>
        [Description("Indicate if the default filtertime has been changed")]
        [Category("Configuration")]
        public bool FilterTimeOverride
        {
            get
            {
                return _filterTimeOverride;
            }
            set
            {
                // Clearing the flag restores the line-period default. That write fires
                // HParameter_ValueChanged, which sets the flag to true. The assignment at the end
                // comes after the write and restores false.
                if (!value)
                {
                    LineFrequency lineFrequency = TheRenteria.DefaultInstance.LineFrequency;
                    FilterTime = Convert.ToDouble(TheRenteria.LinePeriodTimeInMicroseconds(lineFrequency)) * 0.000001;
                }
                _filterTimeOverride = value;
            }
        }

        /// <summary>
        /// Switch the filter on or off.
        /// </summary>
        [Description("Switch the filter on or off")]
        [Category("Configuration")]
        public OnOff FilterOnOff { get; set; }

        /// <summary>
        /// Switch the auto current range on or off.
        /// </summary>
        [Description("Switch the auto current range on or off")]
        [Category("Configuration")]
        public OnOff AutoCurrentRangeOnOff { get; set; }

        /// <summary>
        /// Maximum time for this command.
        /// </summary>
        [Description("Maximum time for this command")]
        [Category("Configuration")]
        public double MaxTime
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.MaxTime].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.MaxTime].Value = value;
            }
        }

        /// <summary>
        /// Potential limit, stop if the limit is reached.
        /// </summary>
        [Description("Potential limit, stop if the limit is reached")]
        [Category("Configuration")]
        public double PotentialLimit
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.PotentialLimit].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.PotentialLimit].Value = value;
            }
        }

        /// <summary>
        /// True if raw potential increases.
        /// </summary>
        [Description("True if raw potential increases")]
        [Category("Data/values")]
        public bool DataUp { get; private set; }

        /// <summary>
        /// Measurement frequency in Hz.
        /// </summary>
        [TypeConverter(typeof(FormattedStringTypeConverter<double>))]
        [FormattedString("{0:g4}")]
        [Description("Measurement frequentie in Hz")]
        [Category("Data/values")]
        public double MeasurementFrequentie
        {
            get
            {
                // The reciprocal of the loop time. While _dt is still 0, double division yields
                // positive infinity rather than throwing.
                return 1.0 / _dt;
            }
        }

        /// <summary>
        /// Loop time in s.
        /// </summary>
        [TypeConverter(typeof(FormattedStringTypeConverter<double>))]
        [FormattedString("{0:g4}")]
        [Description("Loop time in s")]
        [Category("Data/values")]
        public double LoopTime
        {
            get
            {
                return _dt;
            }
        }

        /// <summary>
        /// Value of one count in the counter array in s/V.
        /// </summary>
        [TypeConverter(typeof(FormattedStringTypeConverter<double>))]
        [FormattedString("{0:g4}")]
        [Description("Value of one count in the counterarray in s/V")]
        [Category("Data/values")]
        public double CountValue { get; private set; }

        /// <summary>
        /// Number of adc conversions.
        /// </summary>
        [Description("Number of adc conversions")]
        [Category("Data/values")]
        public int TotalAdcConversions { get; private set; }

        /// <summary>
        /// Extended range potential is available and used.
        /// </summary>
        [Description("Extended range potential is available and used")]
        [Category("Data/values")]
        public bool DivXUsed { get; private set; }

        /// <summary>
        /// The embedded object of this function handler.
        /// </summary>
        [Category("Embedded")]
        public EPotentiometricStrippingAnalysis EPotentiometricStrippingAnalysis
        {
            get
            {
                return this.EFunctionHandler as EPotentiometricStrippingAnalysis;
            }
        }

        #endregion Properties

		#region miscellaneous functions.

        /// <summary>
        /// The time to complete description for this command.
        /// </summary>
        /// <returns>The estimated duration in seconds to complete this command.</returns>
        public override double GetEstimatedDuration()
        {
            // MaxTime is used as the estimate because the run may end earlier on the potential
            // limit.
            return this.MaxTime;			
        }

        /// <summary>
        /// Proper handling of data streaming signals
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            base.ReleaseSubComponents();
            // Each calculation property is released only if it was found, matching the null checks
            // in CreateSubComponents.
            if (_calcPotential != null)
            {
                _calcPotential.ReleaseConnection();
            }
            if (_calcPotentialDivX != null)
            {
                _calcPotentialDivX.ReleaseConnection();
            }
            
            // Releases the cell switch connection taken with CreateOrAddRefEmbObject in
            // CreateSubComponents.
            this._getSetValueCellSwitch.ReleaseConnection();
        }
		#endregion miscellaneous functions.

		#region EObject management functions

        /// <summary>
        /// See derived function for details.
        /// </summary>
        public override void SyncEmbeddedToHost()
        {
            base.SyncEmbeddedToHost();
            // DivXUsed decides in PostStart which calculation property converts raw words to
            // volts.
            this.DivXUsed = EPotentiometricStrippingAnalysis.DivXUsed;
            _dt = EPotentiometricStrippingAnalysis.DeltaT;
            // PostStart turns this into the starting ADC word of the raw potential list.
            _lowestPotential = EPotentiometricStrippingAnalysis.RawLowestPotential;
            FilterOnOff = (OnOff)(EPotentiometricStrippingAnalysis.FilterOnOff ? 1 : 0);
            // DataUp selects the end of the buffer where filtering starts and the sign of
            // CountValue.
            DataUp = this.EPotentiometricStrippingAnalysis.DataUp;
        }

        /// <summary>
        /// See derived function for details.
        /// </summary>
        public override void SyncHostToEmbedded()
        {
            base.SyncHostToEmbedded();

            _calcPotential.SyncHostToEmbedded();
            if (_calcPotential != null)
            {
                // The embedded object gets both the normal and the extended-range calculation
                // property; which one applies is reported back through DivXUsed.
                EPotentiometricStrippingAnalysis.Potential = _calcPotential.ECalcProperty;
            }
            if (_calcPotentialDivX != null)
            {
                EPotentiometricStrippingAnalysis.PotentialDivX = _calcPotentialDivX.ECalcProperty;
            }

            EPotentiometricStrippingAnalysis.getSetValueCellSwitch = this._getSetValueCellSwitch.EObjectBase;
            // The host keeps OnOff values while the embedded object uses booleans; only On maps to
            // true.
            EPotentiometricStrippingAnalysis.FilterOnOff = FilterOnOff == OnOff.On;
            EPotentiometricStrippingAnalysis.AutoCurrentRangeOnOff = AutoCurrentRangeOnOff == OnOff.On;
            
        }

        /// <summary>
		/// Creates the embedded object for this function handler.
		/// </summary>
		protected override EObjectBase CreateEmbeddedObject( FunctionCallLayer fcl )
		{
            // The embedded object is what SyncHostToEmbedded and SyncEmbeddedToHost exchange
            // values with, through EPotentiometricStrippingAnalysis.
            return new EPotentiometricStrippingAnalysis(fcl);
		}
		/// <summary>
		/// Creates the embedded objects of the used signals.
		/// </summary>
		protected override void CreateSubComponents( FunctionCallLayer fcl )
		{
            // The roles are re-resolved here because the fields are not serialized and may be null
            // after deserialization.
            Instrument instrument = TheRenteria.GetInstrument(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface());
             _calcPotential = instrument.Signals.CalcProperties.FindPropertyByRole("EI_0.CalcPotential");
            _calcPotentialDivX = instrument.Signals.CalcProperties.FindPropertyByRole("EI_0.CalcPotentialDivX");
            if (_calcPotential != null)
            {
                this._calcPotential.CreateOrAddRefEmbObject(fcl);
            }
            if (_calcPotentialDivX != null)
            {
                this._calcPotentialDivX.CreateOrAddRefEmbObject(fcl);
            }
			this._getSetValueCellSwitch.CreateOrAddRefEmbObject(fcl);
			// Sub-objects are created or reference-counted before the base creates its own, so
			// they exist when the base runs.
			base.CreateSubComponents( fcl );
		}

		#endregion 

		#region Implementation of ICommand.

        /// <summary>
        /// Prepares the Pair. Change command state to restart when ok, return false when pair cannot be restarted.
        /// </summary>
        public virtual bool PreStart()
        {
            // The base handler has nothing to prepare; subclasses override this, for example to
            // pick a current range.
            return true;
        }

        /// <summary>
        /// Calling Execute always throws NotSupportedException; the results of this handler are
        /// produced in PostStart.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }

        /// <summary>
		/// Method to execute after starting the FunctionHandler.
		/// </summary>
		public void PostStart()
		{
            // The previous state is kept so the finally block restores it even if post-processing
            // throws.
            CommandState oldState = CommandState;
			try
			{
                CommandState = CommandState.PostProcessing;
                HCalcProperty calcProp = _calcPotential;
                if (this.DivXUsed)
                {
                    calcProp = this._calcPotentialDivX;
                }
                // One raw sample per buffer element, starting at the lowest raw potential. The
                // calculation property turns these into volts.
                List<Adc164RawSample> rawPotential = BuildRawPotentialSignal();
                List<double> potential = calcProp.GetValues2(new List<IList<double>> { calcProp.HRawProperty.CalculateValues(rawPotential) });

				// The count value must be known before CalculateDataSignal scales the counts with
				// it.
				CountValue = CalculateDtDe(calcProp);
				
				List<double> rawStripIx = CalculateDataSignal(CountValue);
                // If the first two potentials fall, all three outputs are reversed so potential
                // rises with the index. The buffer is first cut to ElementsAvailable, so that only
                // valid counts are reversed and stored back. With two or fewer elements in the
                // falling case, or one element, no reversal happens.
                if (potential.Count > 1 && potential[1] < potential[0])
                {
                    potential.Reverse();
                    rawStripIx.Reverse();
                    rawPotential.Reverse();
                    List<int> rawStripIxBuffer = new List<int>(this._buffer.ValueAsIntArray);
                    rawStripIxBuffer.RemoveRange(_buffer.ElementsAvailable, rawStripIxBuffer.Count - _buffer.ElementsAvailable);

                    rawStripIxBuffer.Reverse();
                    _buffer.ValueAsIntArray = rawStripIxBuffer.ToArray();
                }

                CommandParameters13[ParameterNames.Potential].Value = potential;
				CommandParameters13[ParameterNames.Value].Value = rawStripIx;
                CommandParameters13[ParameterNames.RawIx].Value = rawPotential;
            }
        finally
            {
                CommandState = oldState;
            }
		}

        /// <summary>
        /// Scales each count to s/V and sums the counts into TotalAdcConversions. With the filter
        /// on, it then halves the counts that fall inside the first FilterTime of the run. The walk
        /// starts at index 0 when DataUp and at the last element otherwise.
        /// </summary>
        private List<double> CalculateDataSignal(double dt_dE)
        {
            _elementsAvailable = _buffer.ElementsAvailable;

            double[] rawStr = new double[_elementsAvailable];

            TotalAdcConversions = 0;
            for (int i = 0; i < _elementsAvailable; i++)
            {
                TotalAdcConversions += _buffer.ValueAsIntArray[i];
                rawStr[i] = Convert.ToDouble(_buffer.ValueAsIntArray[i]) * dt_dE;
            }
            if (FilterOnOff == OnOff.On)
            {
                // The number of conversions that fit in the filter time. For example, 0.02 s /
                // 0.001 s gives 20.
                double filterLimit = FilterTime / LoopTime;
                int startIndex;
                if (DataUp)
                {
                    startIndex = 0;
                }
                else
                {
                    startIndex = _elementsAvailable - 1;

                }
                // The loop ends when the limit is used up or the walk leaves the array. Traced
                // example with a limit of 20, DataUp and counts 8, 15, 30: element 0 becomes 4;
                // element 1 keeps 3 above the remaining 12 plus half of 12, giving 9; the limit is
                // then 0 and element 2 stays 30.
                for (int i = startIndex; i >= 0 && i < _elementsAvailable && filterLimit > 0; )
                {
                    // Dividing by dt_dE recovers the original count of this element.
                    double m1 = rawStr[i] / dt_dE;
                    double m2 = m1;
                    double m2m1plus = 0;
                    if (m1 > filterLimit)
                    {
                        m2m1plus = m2 - filterLimit;
                        m2 = filterLimit;
                    }
    
                    filterLimit -= m2;
        
                    // The part of the count inside the limit is weighted by one half; any excess
                    // above it keeps full weight.
                    rawStr[i] = (m2m1plus + m2 / 2) * dt_dE;
                    if (DataUp)
                    {
                        i++;
                    }
                    else
                    {
                        i--;
                    }
                }
            }
            return new List<double> (rawStr);           
        }

        /// <summary>
        /// Converts the potential step of one ADC count into seconds per volt. It calculates the
        /// potentials of raw words 0 and 1 and divides the loop time by their absolute difference.
        /// For example, 0.001 s over 0.0005 V gives 2 s/V.
        /// </summary>
        private double CalculateDtDe(HCalcProperty cp)
        {
            Adc164RawSample sample = new Adc164RawSample();
            sample.Gain = ADCGain.Gain_10;
            List<double> potential = new List<double>();
            List<Adc164RawSample> rawPotential = new List<Adc164RawSample>();
            for (ushort i = 0; i < 2; i++)
            {
                sample.AdWord = i;
                rawPotential.Add(sample);
            }
            potential = cp.GetValues2(new List<IList<double>> { cp.HRawProperty.CalculateValues(rawPotential) });

            // The result is negated when DataUp and this direction agree, that is both rising or
            // both falling, and stays positive when they differ.
            bool valuesOscillateDown = potential[1] < potential[0];
            double countValue = this._dt / Math.Abs(potential[1] - potential[0]);
            if ((this.DataUp & valuesOscillateDown))
            {
                countValue = -countValue;
            }
            if (!DataUp && !valuesOscillateDown)
            {
                countValue = -countValue;
            }
            return countValue;
        }

        private List<Adc164RawSample> BuildRawPotentialSignal()
        {
            List<Adc164RawSample> rawPotential = new List<Adc164RawSample>();
            Adc164RawSample sample = new Adc164RawSample();

            // Gain 10 is the same gain CalculateDtDe uses, so the count value and the potential
            // list are on the same scale.
            sample.Gain = ADCGain.Gain_10;
            for (int i = 0; i < this._buffer.ElementsAvailable; i++)
            {
                // Element i of the buffer corresponds to raw potential word _lowestPotential + i.
                sample.AdWord = (ushort)(i + this._lowestPotential);
                rawPotential.Add(sample);
            }
            return rawPotential;
        }





		/// <summary>
		/// Gets the correct simulator for the current, time and potential dependant types
		/// </summary>
		/// <returns>The simulator</returns>
		public virtual SimulatorBase GetSimulator ()
		{
            // Subclasses override this to return their own simulator, as the constant-current
            // handler does.
            return new SimFHPotentiometricStrippingAnalysis(this);
		}


        /// <summary>
        /// Runs after deserialization to restore the line-period default and the change handler
        /// that marks overrides.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
             // Initialize the filter time to time of one mains-sinus if filtertimeoverride is false
            if (CommandParameters13 != null && CommandParameters13.Count >= 0)
            {
                // The parameter is taken by index, so it depends on FltrTime staying at position
                // 0.
                CommandHParameter filterTimeParam = (CommandParameters13[(int)ParameterIndices.FltrTime] as CommandHParameter);
                if (filterTimeParam != null && filterTimeParam.HParameter != null && filterTimeParam.HParameter is HDoubleParameter)
                {
                    // An overridden filter time is kept as stored; otherwise the line period is
                    // applied again, which follows the line frequency now in effect.
                    if (!this.FilterTimeOverride)
                    {
                        LineFrequency lineFrequency = TheRenteria.DefaultInstance.LineFrequency;
                        filterTimeParam.Value = Convert.ToDouble(TheRenteria.LinePeriodTimeInMicroseconds(lineFrequency)) * 0.000001;
                        FilterTimeOverride = false;
                    }
                    // The subscription is made after the reset, so restoring the default is not
                    // counted as an override.
                    filterTimeParam.HParameter.ValueChanged += new ValueChangeEventHandler(HParameter_ValueChanged);
                }
            }
        }
        #endregion


    }
}
