/*
 * Configures a square-wave pulse measurement built from two staircase pulses and their difference.
 * The constructor adds the Pulse value, Frequency and End value parameters; an upstairs pulse
 * (also the stop pulse), a downstairs pulse and a difference pulse; and a calculated setpoint
 * buffer that averages the two pulses' setpoints. It then hooks the change handlers and sets
 * defaults. Those handlers keep the pulses consistent: start values sit at StartValue plus and
 * minus PulseValue, both pulses share Step, the downstairs pulse gets half the interval, and
 * Frequency sets IntervalTime to its reciprocal. Deserialization upgrades an older End value
 * parameter, hooks the handlers again, and rebuilds End value from StopValue when the two
 * disagree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Maths.Functions;
using static LanvaVan.Renteria.FunctionHandlers.CommandParameterDependancy;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.PulseMeasurement
{
    [Serializable]
    public class SquareWave : PulseMeasurement, ISimulatable, IRealtimeParameterUpdates
    {

        /// <summary>
        /// These strings are also the lookup keys into CommandParameters13, so changing one changes
        /// every lookup that uses it.
        /// </summary>
        public class ParameterNames
        {
		    public const string PulseValue = "Pulse value";
		    public const string Frequency = "Frequency";
		    public const string EndValue = "End value";
        }

        /// <summary>
        /// Only Value(params double[]) does work: it returns the mean of the first two inputs, e.g.
        /// -1.18 and -1.22 give -1.2; every other member throws.
        /// </summary>
        [Serializable]
        private class AverageCalculator : IFunction<double, double>
        {
            #region IFunction<double,double> Members

            public double Value(double x)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public List<double> Values(System.Collections.Generic.IList<double> xList)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public List<double> Values(params double[] xParams)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public List<double> Coefficients
            {
                get
                {
                    throw new Exception("The method or operation is not implemented.");
                }
                set
                {
                    throw new Exception("The method or operation is not implemented.");
                }
            }

            #endregion


            #region IFunction Members

            public double Value(params double[] x)
            {
                // Reads only x[0] and x[1]; further inputs are ignored, and fewer than two inputs
                // throw an index exception.
                return (x[1] + x[0]) / 2;
            }

            public double Value(System.Collections.Generic.IList<double> x)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public string ToString(string format)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            #endregion



            #region IFunction<double,double> Members


            public double Reverse(double x)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            #endregion
        }

		private HPropertyBufferContainer _propertyBufferContainer;

        public SquareWave() : this(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface())
        {
        }

        public SquareWave(HEI ei)
            : base(ei)
        {
            this.PropertyBufferContainer = new HPropertyBufferContainer(this);

            // Both start at 0 and are overwritten by the defaults set at the end of the
            // constructor.
            CommandParameters13.Add(new CommandParameter(ParameterNames.PulseValue, "PulseValue", new ParameterObject(0d), "V")); // default

            CommandParameters13.Add(new CommandParameter(ParameterNames.Frequency, "Frequency", new ParameterObject(0d), "Hz")); // default

            // End value wraps an HSetpointParameter, so besides its number it carries a RelativeTo
            // reference, exposed as EndValueReference.
            CommandParameters13.Add(new CommandHParameter(ParameterNames.EndValue, "EndValue", new HSetpointParameter(0), "V"));

            CommandParameters13.SetParent(this);

            //The stop value is required for backwards compatibility. The pulse does not control the measurement bounds in a Square Wave measurement.
            HVAPulseBase upstairsPulse = StopPulse = AddPulse("sqwpulse0.{0}");
            // The handlers treat BasePulse as the upstairs pulse and Pulses[1] (the Pulse
            // property) as this downstairs pulse.
            HVAPulseBase downstairsPulse = AddPulse("sqwpulse1.{0}");
            DiffPulse diffPulse = AddDiffPulse("sqwdiffpulse0.{0}", upstairsPulse, downstairsPulse);
            // Must come after both pulses exist and after PropertyBufferContainer is set, because
            // it reads both pulses' setpoint buffers and adds to that container.
            AddDiffCalculatedSetpointBuffer();
            // For analyses in chroma suite, show diff as main signal and hide contributing pulses
            CommandParameters13["Calcsqwpulse0.SetpointApplied"].ParameterType = ParameterType.None;
            CommandParameters13["Calcsqwpulse1.SetpointApplied"].ParameterType = ParameterType.None;
            CommandParameters13["CalcSetpointApplied"].ParameterType = ParameterType.Signal;
            upstairsPulse.DefaultParameterType = ParameterType.Signal;
            downstairsPulse.DefaultParameterType = ParameterType.None;
            // The downstairs and diff pulses hide their parameters by default but still expose
            // current as a signal.
            downstairsPulse.ParameterTypes.Add(SystemSignal.Current.ToString(), ParameterType.Signal);
            diffPulse.DefaultParameterType = ParameterType.None;
            diffPulse.ParameterTypes.Add(SystemSignal.Current.ToString(), ParameterType.Signal);

			if (InitialDirectionDependancy != null)
			{
				// Step, Start value and End value each recompute the initial direction through the
				// same CalculateInitialDirection, one function per argument.
				List<ICommandParameter> args = new List<ICommandParameter> { CommandParameters13["Step"], CommandParameters13["Start value"], CommandParameters13["End value"] };
				List<CalculateParameter> calcFuncs = Enumerable.Repeat<CalculateParameter>(CalculateInitialDirection, 3).ToList();
				
				InitialDirectionDependancy.SetDependancies(args, calcFuncs);
			}

            // Hooked before the defaults are set, so each default assignment propagates to the
            // pulses.
            SubscribeToParameterChangeEvents();

            #region Default values
            // With these defaults, start -1.2 gives pulse starts of -1.18 and -1.22, End value
            // 0.05 gives StopValue 0.07, and 25 Hz gives IntervalTime 0.04, split as 0.04 and
            // 0.02.
            PulseValue = 0.02;
            Frequency = 25;
            StartValue = -1.2;
            EndValue = 0.05;
            StepValue = 0.005;
            #endregion

            OnValuesChanged();

        }

		HVAPulseBase Pulse
        {
			// The downstairs pulse, found by position in Pulses.
			get { return (HVAPulseBase)Pulses[1]; }
        }

        [Category("aPulse measurement")]
        public double PulseValue
        {
            get
            {
                return CommandParameters13[ParameterNames.PulseValue].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PulseValue].Value = value;
            }
        }

        [Category("aPulse measurement")]
        public double Frequency
        {
            get
            {
                return CommandParameters13[ParameterNames.Frequency].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.Frequency].Value = value;
            }
        }

        [Category("aPulse measurement")]
        public double EndValue
        {
            get
            {
                return CommandParameters13[ParameterNames.EndValue].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.EndValue].Value = value;
            }
        }

        [Category("aPulse measurement")]
        internal SetpointReference EndValueReference
        {
			// Reaches through the End value parameter to its HSetpointParameter; both casts throw
			// unless End value is a CommandHParameter wrapping one.
			get { return ((HSetpointParameter)((CommandHParameter)CommandParameters13[ParameterNames.EndValue]).HParameter).RelativeTo; }
			set { ((HSetpointParameter)((CommandHParameter)CommandParameters13[ParameterNames.EndValue]).HParameter).RelativeTo = value; }
        }

        private void PulseValueChanged(Object sender, LanvaVan.Utils.ValueChangeEventArgs e)
        {
            OnPulseValueChanged(Convert.ToDouble(e.Value));
        }

        /// <summary>
        /// Example: start -1.2 and pulse 0.02 give an upstairs start of -1.18, a downstairs start
        /// of -1.22, and, with end 0.05, a StopValue of 0.07.
        /// </summary>
        private void OnPulseValueChanged(double value)
        {
            // Update the start values of the pulse with the new pulse values.
            BasePulse.StartValue = StartValue + value;
            Pulse.StartValue = StartValue - value;
            StopValue = EndValue + value;
        }

        private void Frequency_ValueChanged(Object sender, LanvaVan.Utils.ValueChangeEventArgs e)
        {
            double val = Convert.ToDouble(e.Value);
            OnFrequencyChanged(val);
        }

        /// <summary>
        /// 25 Hz gives 0.04 s, and the IntervalTime handler then splits that between the pulses; a
        /// frequency of 0 gives positive infinity rather than an exception.
        /// </summary>
        private void OnFrequencyChanged(double value)
        {
            // Frequency has changed and we need to update the two interval times
            IntervalTime = 1 / value;
        }

        private void EndValue_ValueChanged(Object sender, LanvaVan.Utils.ValueChangeEventArgs e)
        {
            OnEndValueChanged(Convert.ToDouble(e.Value));
        }

        private void OnEndValueChanged(double value)
        {
            // Stop value sits one PulseValue above End value and takes End value's reference.
            StopValue = value + PulseValue;
			StopValueReference = EndValueReference;
        }

        private void StepValue_ValueChanged(Object sender, LanvaVan.Utils.ValueChangeEventArgs e)
        {
            OnStepValueChanged(Convert.ToDouble(e.Value));
        }

        private void OnStepValueChanged(double value)
        {
            // Both pulses step by the same amount, so they stay symmetric around the staircase.
            BasePulse.Step = value;
            Pulse.Step = value;
        }
        private void IntervalTime_ValueChanged(Object sender, LanvaVan.Utils.ValueChangeEventArgs e)
        {
            // While the measurement is running, the sampler times are updated before the pulse
            // intervals change.
            if (CommandState == CommandState.Running)
            {
                ReflectToNewSamplerTimes();
            }
            // take in account the order in which you change intervaltimes: 
            // especially important in IRS back2back
            if (Convert.ToDouble(e.OldValue) > Convert.ToDouble(e.Value))
            {
                // When the interval shrinks, the downstairs pulse is set first; when it grows or
                // stays equal, the base pulse is set first. Either way the downstairs interval
                // never exceeds half the base interval at any point, e.g. going from 0.08 to 0.04
                // passes through 0.02 and 0.08.
                Pulse.IntervalTime = IntervalTime / 2d;
				BasePulse.IntervalTime = IntervalTime;
            }
            else
            {
				BasePulse.IntervalTime = IntervalTime;
                Pulse.IntervalTime = IntervalTime / 2d;
            }
        }

        private void StartValue_ValueChanged(Object sender, LanvaVan.Utils.ValueChangeEventArgs e)
        {
            OnStartValueChanged(Convert.ToDouble(e.Value));
        }

        private void OnStartValueChanged(double value)
        {
            // Update the start values of the pulse with the new start value.
            BasePulse.StartValue = value + PulseValue;
            // Both pulses take Start value's reference along with their offset values.
            BasePulse.StartValueReference = StartValueReference;
            Pulse.StartValue = value - PulseValue;
            Pulse.StartValueReference = StartValueReference;
        }

        private void SubscribeToParameterChangeEvents()
        {
            // Every key must already exist: the constructor adds the three own parameters before
            // this runs, and the others come from the base.
            CommandParameters13[ParameterNames.PulseValue].ValueChanged += PulseValueChanged;
            CommandParameters13[ParameterNames.Frequency].ValueChanged += Frequency_ValueChanged;
            CommandParameters13[ParameterNames.EndValue].ValueChanged += EndValue_ValueChanged;
            CommandParameters13["Step"].ValueChanged += StepValue_ValueChanged;
            CommandParameters13["Interval time"].ValueChanged += IntervalTime_ValueChanged;
            CommandParameters13["Start value"].ValueChanged += StartValue_ValueChanged;
        }

        public override void OnDeserialization(Object sender)
        {
            base.OnDeserialization(sender);
            List<ICommandParameter> args = null;

            // pre diffend
            if (!(CommandParameters13[ParameterNames.EndValue] is CommandHParameter))
            {
                //1. add new parameter to parameters
                //2. remove old endvalue parameter from parameters
                //3. make sure the old bindings are maintained
                ICommandParameter oldEndValueParameter = CommandParameters13[ParameterNames.EndValue];
                // The old parameter is removed before the new one is added, so only one parameter
                // answers to the End value name; the new one gets its parent before LinkTo runs.
                CommandParameters13.Remove(oldEndValueParameter);
                CommandParameters13.Add(new CommandHParameter(ParameterNames.EndValue, "EndValue", new HDoubleParameter(0d), "V"));
                CommandParameters13[ParameterNames.EndValue].Parent = this;
                CommandParameters13[ParameterNames.EndValue].LinkTo(oldEndValueParameter);
            }

            // Runs after the upgrade above, so End value is always a CommandHParameter by this
            // point.
            HSetpointParameter.ReplaceDoubleParameter(CommandParameters13[ParameterNames.EndValue]);

			// args stays null when there is no dependancy, which later skips the direction
			// recalculation.
			if (InitialDirectionDependancy != null)
			{
				args = new List<ICommandParameter> { CommandParameters13["Step"], CommandParameters13["Start value"], CommandParameters13[ParameterNames.EndValue] };
				List<CalculateParameter> calcFuncs = Enumerable.Repeat<CalculateParameter>(CalculateInitialDirection, 3).ToList();

				//remove deserialized command dependancy, because then we don't need to create new functions in the deserialization classe (is more complex)
				InitialDirectionDependancy.SetDependancies(args, calcFuncs);
			}

            // Handlers are attached before the consistency check below, so the assignments it
            // makes propagate like normal edits.
            SubscribeToParameterChangeEvents();

            // WITH USB2, pre 6.3, the end value property was changed to 6 decimals to reflect the new resolution
            // data saved with 6.2 (e.g. correlated rhe) would not load properly
            if (StopValue != EndValue + PulseValue)
            {
                // This runs only when the stored values disagree: End value takes StopValue and
                // its reference, then OnEndValueChanged adds PulseValue again, e.g. stop 0.07 with
                // pulse 0.02 gives End value 0.07 and StopValue 0.09.
                EndValue = StopValue;
				EndValueReference = StopValueReference;
                OnEndValueChanged(EndValue);
                if (args != null)
                {
                    // With a dependancy, the initial direction and both pulses' step are
                    // recomputed to match the new End value.
                    CalculateInitialDirection(args);
                    OnStepValueChanged(StepValue);
                }
            }
        }

        public override IList<HPropertyBufferContainer> PropertyBufferContainers
        {
            get
            {
                // This measurement's own container, holding the averaged setpoint buffer, is added
                // to the list the base getter returns.
                IList<HPropertyBufferContainer> boBuffers = base.PropertyBufferContainers;
                boBuffers.Add(this.PropertyBufferContainer);

                return boBuffers;
            }
        }

        public HPropertyBufferContainer PropertyBufferContainer
        {
            get { return _propertyBufferContainer; }
            set { _propertyBufferContainer = value; }
        }

        private void AddDiffCalculatedSetpointBuffer()
        {
			//prop  old prop*0.5 + new prop*0.5
            //buf   up            down

            CalculatedHostBuffer upstairsSetpointBuffer = BasePulse.CalculatedSetpointBuffer;
            CalculatedHostBuffer downstairsSetpointBuffer = Pulse.CalculatedSetpointBuffer;
            CalculatedHostBuffer averagedCalculatedSetpointBuffer = new CalculatedHostBuffer(CreateAveragedProp());

            averagedCalculatedSetpointBuffer.InputBuffers.Add(upstairsSetpointBuffer);
            averagedCalculatedSetpointBuffer.InputBuffers.Add(downstairsSetpointBuffer);
            PropertyBufferContainer.AddCalculatedHostbuffer(averagedCalculatedSetpointBuffer);
        }

        private HCalcProperty CreateAveragedProp()
        {
            // This requires deserialize from lookup table = false, because if you change unit in, e.g. instrument vs notebook, this file can be deserialized
            //   before the routes of the communication bulder are loaded -> communicationbuilder.getproperty returns a null roleobject
            return new HCalcSafeProperty(SystemSignal.SetpointApplied.ToString(), "V") { DeserializeFromLookupTable = false, Functions = { new AverageCalculator() } };
        }

        /// <summary>
        /// Counts points from the range-converted values, e.g. start -1.2, end 0.05 and step 0.005
        /// give 1.25 / 0.005 = 250. Convert.ToInt32 rounds to the nearest integer and throws
        /// OverflowException if the quotient exceeds the int range.
        /// </summary>
        protected override int CalculateRequiredNrOfPoints()
        {
            // calcs required number of points
            // A zero step gives int.MaxValue points.
            if (StepValue == 0)
                return int.MaxValue;

            // convert to real value according to range !!!
            double realStepValue = this.GetRealValue(StepValue);
            double realEndValue = this.GetRealValue(EndValue);
            double realStartValue = this.GetRealValue(StartValue);
            return Convert.ToInt32((Math.Abs(realEndValue - realStartValue) / Math.Abs(realStepValue)));
        }

        public SimulatorBase GetSimulator()
        {
            return new SimSquareWave(this);
        }

        #region IRealtimeParameterUpdates Members
        public IEnumerable<ICommandParameter> GetRealtimeParameters()
        {
            // These four can be updated while the measurement runs.
            yield return CommandParameters13["End value"];
            yield return CommandParameters13["Step"];
            yield return CommandParameters13["Pulse value"];
            yield return CommandParameters13["Frequency"];
        }

        public bool RequiresHold(ICommandParameter parameter)
        {
            // Only a Frequency change needs a hold, since through IntervalTime it changes both
            // pulses' intervals.
            return parameter.Name == "Frequency";
        }
        #endregion
    }
}
