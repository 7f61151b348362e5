/*
 * Defines sweep handlers for three control modes: constant resistance and constant power, each as
 * a linear sweep and a cyclic voltammetry, plus galvanostatic versions of both. Each reports its
 * Mode and creates a multi-segment sampler when built through its default constructor. Each turns
 * set values into discrete values through a SetpointCalculator for a chosen current range. The
 * resistance and power handlers use a range set with SetActualCurrentRange, or else one chosen by
 * thresholds on MaxAppliedValue. The galvanostatic handlers keep CurrentRangeToUse, which is
 * recomputed whenever CalculatedNrOfPoints is read, and fall back to the module's highest range on
 * NotSupportedException.
 */
using System;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.EI.EIProperties;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.EI;
using LanvaVan.Utils;


namespace LanvaVan.Renteria.FunctionHandlers
{
    #region LinearSweep

    /// <summary>
    /// Constant-resistance linear sweep. It never assigns NrofStopCrossings, because the
    /// FHLinearSweep setter throws.
    /// </summary>
    [Serializable]
    public class FHLinearSweepConstantResistance : FHLinearSweep
    {
        public FHLinearSweepConstantResistance() : base("FHLinearSweepConstantResistance")
        {
            // With these defaults, MaxAppliedValue, the larger absolute value of StartValue and
            // StopValue, is 0.060. That is not above 0.2, so the computed range is CR03_50A.
            StartValue = 0.040;
            StopValue = 0.060;
            Step = 0.0000488;
            ScanRate = 0.002;
            // The sampler is built for the default instance's instrument, after the sweep values
            // have been assigned.
            var s = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, true, true);
            SetSampler(s);
        }
        public override Mode Mode
        {
            get { return Mode.Constant_Resistance; }
        }
        internal override double GetDiscreteValue(double value)
        {
            // An explicitly set range takes precedence over the computed one. _actualCurrentRange
            // is not serialized, so a deserialized handler uses the computed range until
            // SetActualCurrentRange is called again.
            var cr = (_actualCurrentRange ?? DetermineOptimalCurrentRange());
            // The discrete value is the Setpoint that the calculator returns after the value is
            // assigned for constant resistance on the secondary EI with range cr.
            return new SetpointCalculator(ElectroChemicalInterface, Mode.Constant_Resistance, cr, false, ActiveEI.SecondaryEI)
            {
                Setpoint = value,
            }
            .Setpoint;            
        }
        public override SimulatorBase GetSimulator()
        {
            return new SimFHLinearSweepConstantResistance(this);
        }

        /// <summary>
        /// Once a range is set it stays in use, because the class offers no way to clear it back to
        /// null.
        /// </summary>
        public void SetActualCurrentRange(CurrentRange cr)
        {
            _actualCurrentRange = cr;
        }

        public CurrentRange DetermineOptimalCurrentRange()
        {
            // Larger set points map to the lower current ranges, and the bounds are exclusive. For
            // example, 0.06 gives CR03_50A, 0.5 gives CR06A_5A, exactly 2.0 gives CR06A_5A, and
            // 3.0 gives CR07A_500mA.
            var val = MaxAppliedValue();
            if (val > 2.0) return CurrentRange.CR07A_500mA;
            if (val > 0.2) return CurrentRange.CR06A_5A;
            return CurrentRange.CR03_50A;
        }

        [NonSerialized]
        private CurrentRange? _actualCurrentRange;
    }

    [Serializable]
    public class FHCyclicVoltammetryConstantResistance : FHCyclicVoltammetry2
    {
        /// <summary>
        /// Sets only the name and ViewDataID. The sweep values and the sampler come from the longer
        /// constructor.
        /// </summary>
        public FHCyclicVoltammetryConstantResistance(Instrument instrument)
            : base("FHCyclicVoltammetryConstantResistance", instrument)
        {
            ViewDataID = "FHCyclicVoltammetryConstantResistance";
        }

        public FHCyclicVoltammetryConstantResistance(Instrument instrument, double startStop, double lowerVertex, double upperVertex, double step, double scanrate)
            : this(instrument)
        {
            // Set properties
            StartValue = StopValue = startStop;
            LowerVertex = lowerVertex;
            UpperVertex = upperVertex;
            Step = step;
            ScanRate = scanrate;
            NrofStopCrossings = 2;

            var s = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            SetSampler(s);
        }

        /// <summary>
        /// Defaults: start and stop at 0.040, vertices at 0.020 and 0.060, and the same step and
        /// scan rate as the constant-resistance linear sweep.
        /// </summary>
        public FHCyclicVoltammetryConstantResistance()
            : this(TheRenteria.DefaultInstance.GetInstrument(), 0.040, 0.020, 0.060, 0.0000488, 0.002)
        {
        }

        public override Mode Mode
        {
            get { return Mode.Constant_Resistance; }
        }

        internal override double GetDiscreteValue(double value)
        {
            // Resolved in the same way as in the linear-sweep variant; here MaxAppliedValue is the
            // one inherited from FHCyclicVoltammetry2.
            var cr = (_actualCurrentRange ?? DetermineOptimalCurrentRange());
            return new SetpointCalculator(ElectroChemicalInterface, Mode.Constant_Resistance, cr, false, ActiveEI.SecondaryEI)
            {
                Setpoint = value,
            }
            .Setpoint;
        }

        public override SimulatorBase GetSimulator()
        {
            return new SimFHCVConstantResistance(this);
        }

        public void SetActualCurrentRange(CurrentRange cr)
        {
            _actualCurrentRange = cr;
        }

        public CurrentRange DetermineOptimalCurrentRange()
        {
            // Uses the same exclusive thresholds as FHLinearSweepConstantResistance: above 2.0
            // gives CR07A_500mA, above 0.2 gives CR06A_5A, and anything else gives CR03_50A.
            var val = MaxAppliedValue();
            if (val > 2.0) return CurrentRange.CR07A_500mA;
            if (val > 0.2) return CurrentRange.CR06A_5A;
            return CurrentRange.CR03_50A;
        }

        [NonSerialized]
        private CurrentRange? _actualCurrentRange;
    }

    /// <summary>
    /// Constant-power cyclic voltammetry. Unlike the resistance handlers, larger set points select
    /// the higher current ranges.
    /// </summary>
    [Serializable]
    public class FHCyclicVoltammetryConstantPower : FHCyclicVoltammetry2
    {
        // To determine the maximum applied value: formules for constant power:
        //  pot = current * SP
        //  current = sqrt(SP/resistance)
        // In SP = power:
        //   pot = current * SP
        //   current = sqrt(SP / resistance)
        // where resistance is the resistance of the electrolyte
        // for CR03 (50 A) SP = max 50 W & resistance = 0.01 Ohm
        // for CR06 (5 A) SP = max 5 W & resistance = 1 Ohm
        // for CR07 (500 mA) SP = max 0.5 W & resistance = 100 Ohm 

        public FHCyclicVoltammetryConstantPower(Instrument instrument)
            : base("FHCyclicVoltammetryConstantPower", instrument)
        {
            ViewDataID = "FHCyclicVoltammetryConstantPower";            
        }

        /// <summary>
        /// Vertices, step, scan rate and two stop crossings are assigned before the sampler is
        /// created.
        /// </summary>
        public FHCyclicVoltammetryConstantPower(Instrument instrument, double lowerVertex, double upperVertex, double step, double scanrate)
            : this(instrument)
        {
            // Set properties
            LowerVertex = lowerVertex;
            UpperVertex = upperVertex;
            Step = step;
            ScanRate = scanrate;
            NrofStopCrossings = 2;

            // Not used, but will be set to avoid unexpected results
            StartValue = StopValue = 0.0;

            var s = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            SetSampler(s);            
        }

        /// <summary>
        /// Defaults: vertices from -50.0 to 50.0, a step of 0.122, and a scan rate of 5.0.
        /// </summary>
        public FHCyclicVoltammetryConstantPower()
            : this(TheRenteria.DefaultInstance.GetInstrument(), -50.0, 50.0, 0.122, 5.0)
        {
        }

        public override Mode Mode
        {
            get { return Mode.Constant_Power; }
        }

        internal override double GetDiscreteValue(double value)
        {
            var cr = (_actualCurrentRange ?? DetermineOptimalCurrentRange());
            // Same resolution as the resistance handlers, but computed for constant power on the
            // secondary EI.
            return new SetpointCalculator(ElectroChemicalInterface, Mode.Constant_Power, cr, false, ActiveEI.SecondaryEI) 
            {
                Setpoint = value,
            }
            .Setpoint;
        }

        public override SimulatorBase GetSimulator()
        {
            return new SimFHCVConstantPower(this);
        }

        public void SetActualCurrentRange(CurrentRange cr)
        {
            _actualCurrentRange = cr;
        }

        public CurrentRange DetermineOptimalCurrentRange()
        {
            // The thresholds match the maximum power per range listed above, with exclusive
            // bounds. Above 50 gives CR03_50A, above 5 gives CR06A_5A, and anything else gives
            // CR07A_500mA; exactly 50 therefore gives CR06A_5A.
            var val = MaxAppliedValue();
            if (val > 50.0) return CurrentRange.CR03_50A;
            if (val > 5.0) return CurrentRange.CR06A_5A;
            return CurrentRange.CR07A_500mA;            
        }

        [NonSerialized]
        private CurrentRange? _actualCurrentRange;
    }

    /// <summary>
    /// Constant-power linear sweep. Its range logic is the same as
    /// FHCyclicVoltammetryConstantPower, but MaxAppliedValue comes from FHLinearSweep.
    /// </summary>
    [Serializable]
    public class FHLinearSweepConstantPower : FHLinearSweep
    {
        // To determine the maximum applied value: formules for constant power:
        //  pot = current * SP
        //  current = sqrt(SP/resistance)
        // In SP = power:
        //   pot = current * SP
        //   current = sqrt(SP / resistance)
        // where resistance is the resistance of the electrolyte
        // for CR03 (50 A) SP = max 50 W & resistance = 0.01 Ohm
        // for CR06 (5 A) SP = max 5 W & resistance = 1 Ohm
        // for CR07 (500 mA) SP = max 0.5 W & resistance = 100 Ohm 

        public FHLinearSweepConstantPower()
            : base("FHLinearSweepConstantPower")
        {
            // MaxAbs(0.0, 50.0) is 50.0, which is not above 50 but is above 5, so the computed
            // default range is CR06A_5A.
            StartValue = 0.0;
            StopValue = 50.0;
            Step = 0.122;
            ScanRate = 5.0;
            // After setting these properties a sampler can be set and updated with EvaluateSampler()
            var s = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, true, true);
            SetSampler(s);
        }

        public override Mode Mode
        {
            get { return Mode.Constant_Power; }
        }

        internal override double GetDiscreteValue(double value)
        {
            var cr = (_actualCurrentRange ?? DetermineOptimalCurrentRange());
            return new SetpointCalculator(ElectroChemicalInterface, Mode.Constant_Power, cr, false, ActiveEI.SecondaryEI)
            {
                Setpoint = value,
            }
            .Setpoint;
        }

        public override SimulatorBase GetSimulator()
        {
            return new SimFHLinearSweepConstantPower(this);
        }

        /// <summary>
        /// The range set here is not serialized and cannot be cleared back to the computed one.
        /// </summary>
        public void SetActualCurrentRange(CurrentRange cr)
        {
            _actualCurrentRange = cr;
        }

        public CurrentRange DetermineOptimalCurrentRange()
        {
            var val = MaxAppliedValue();
            if (val > 50.0) return CurrentRange.CR03_50A;
            if (val > 5.0) return CurrentRange.CR06A_5A;
            return CurrentRange.CR07A_500mA;            
        }

        [NonSerialized]
        private CurrentRange? _actualCurrentRange;
    }

    [Serializable]
    public class FHLinearSweepGalvanostatic : FHLinearSweep
    {
        public FHLinearSweepGalvanostatic() : base("FHLinearSweepGalvanostatic")
        {
            // Start and stop are assigned before the range is determined, because
            // DetermineOptimalCurrentrange reads MaxAppliedValue. Here that is MaxAbs(0, 0.001) =
            // 0.001.
            StartValue = 0;
            StopValue = .001;
            try
            {
                CurrentRangeToUse = DetermineOptimalCurrentrange();
            }
            catch (NotSupportedException)
            {
                // Used when no best range can be found; the highest current range of the signal
                // module is taken instead.
                CurrentRangeToUse = ElectroChemicalInterface.GetSignalModuleProperties().Currentrange_Highest.CurrentRange;
            }
            // Step and interval are assigned only after the range is known.
            Step = 0.00000244;
            IntervalTime = 0.0244;

            // After setting these properties a sampler can be set and updated with EvaluateSampler()
            var s = HEISampler.CreateMultiSegmentSamplerGalvanostatic(TheRenteria.DefaultInstance.GetInstrument(), true, true,true);
            SetSampler(s);
        }

        // Added for backward compatibility
        protected FHLinearSweepGalvanostatic(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        internal CurrentRange CurrentRangeToUse { get { return _currentRange; } set { _currentRange = value; } }

        internal override double GetDiscreteValue(double value)
        {
            // Object initializers assign in the order written, so MainSetpoint is set from
            // SetpointInput before Setpoint. This handler uses the primary EI and the stored
            // CurrentRangeToUse, which is not refreshed at this point.
            var s = new SetpointCalculator(ElectroChemicalInterface, Mode.Galvanostatic, CurrentRangeToUse, false, ActiveEI.PrimaryEI)
                {
                    MainSetpoint = new Setpoint(SetpointInput, false),
                    Setpoint = value,
                }
                .Setpoint;
            return s;
        }

        public override Mode Mode
        {
            get { return Mode.Galvanostatic; }
        }

        /// <summary>
        /// Reading this property has a side effect: it first recomputes CurrentRangeToUse from the
        /// current start and stop values. The base count's GetDiscreteValue calls for start, stop
        /// and step then use that range.
        /// </summary>
        public override int  CalculatedNrOfPoints
        {
	        get 
	        { 
                try
                {
                    CurrentRangeToUse = DetermineOptimalCurrentrange();
                }
                catch (NotSupportedException)
                {
                    CurrentRangeToUse = ElectroChemicalInterface.GetSignalModuleProperties().Currentrange_Highest.CurrentRange;
                }
                return base.CalculatedNrOfPoints; 
	        }
        }

        internal CurrentRange DetermineOptimalCurrentrange()
        {
        //7.7    Behaviour of FHLinearSweepGalvanostatic, FHLinearSweepConstantResistance,
        //       FHCyclicVoltammetryConstantResistance
        //     During the starting of this FH, CurrentRangeToUse is determined based on the absolute maximum value of
        //     StartValue, and StopValue, so the banks the instrument requires to be present can be presented to the
        //     sequencer during runtime.
            var val = MaxAppliedValue();
            // Selects from the current range properties that the signal module reports. Both
            // callers catch NotSupportedException from here and fall back to the highest range.
            return CurrentRangeProperties.FindBestCurrentRange(ElectroChemicalInterface.FindSignalModuleCurrentRangeProperties(), val);
        }

        public override SimulatorBase GetSimulator()
        {
            return new SimFHLinearSweepGalvanostatic(this);
        }
        // Added range1 to possible remove OCP error 
        private CurrentRange _currentRange = CurrentRange.CR13_1uA;
    }
    #endregion

    /// <summary>
    /// Galvanostatic cyclic voltammetry. Its instrument constructor creates the galvanostatic
    /// sampler first, then the longer constructor fills in the sweep values.
    /// </summary>
    [Serializable]
    public class FHCyclicVoltammetryGalvanostatic : FHCyclicVoltammetry2
    {
        /// <summary>
        /// Defaults: vertices at -0.001 and 0.001, a step of 0.00000244, and a scan rate of 0.0001.
        /// </summary>
        public FHCyclicVoltammetryGalvanostatic() 
            : this(TheRenteria.DefaultInstance.GetInstrument(), -0.001, 0.001, 0.00000244, 0.0001)
        {
        }
        public FHCyclicVoltammetryGalvanostatic(Instrument instrument, double lowerVertex, double upperVertex, double step, double scanrate)
            : this(instrument)
        {
            // Set properties
            LowerVertex = lowerVertex;
            UpperVertex = upperVertex;

            // The range is fixed after the vertices are assigned but before step, scan rate,
            // crossings, start and stop.
            try
            {
                CurrentRangeToUse = DetermineOptimalCurrentrange();
            }
            catch (NotSupportedException)
            {
                CurrentRangeToUse = ElectroChemicalInterface.GetSignalModuleProperties().Currentrange_Highest.CurrentRange;
            }
            Step = step;
            ScanRate = scanrate;
            NrofStopCrossings = 2;
            // Start and stop are both set to 0, after the range has already been determined.
            StartValue = StopValue = 0;
        }

        public FHCyclicVoltammetryGalvanostatic(Instrument instrument) : base("FHCyclicVoltammetryGalvanostatic", instrument)
        {
            ViewDataID = "FHCyclicVoltammetry2Galvanostatic";
            var s = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true);
            SetSampler(s);
        }

        // Added for backward compatibility
        protected FHCyclicVoltammetryGalvanostatic(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        internal CurrentRange CurrentRangeToUse { get { return _currentRange; } set { _currentRange = value; } }

        internal override double GetDiscreteValue(double value)
        {
            // Same as the galvanostatic linear sweep: MainSetpoint is assigned before Setpoint,
            // using the primary EI and the stored range.
            var s = new SetpointCalculator(ElectroChemicalInterface, Mode.Galvanostatic, CurrentRangeToUse, false, ActiveEI.PrimaryEI)
            {
                MainSetpoint = new Setpoint(SetpointInput, false),
                Setpoint = value,
            }
            .Setpoint;
            return s;
        }

        public override Mode Mode
        {
            get { return Mode.Galvanostatic; }
        }

        public override int CalculatedNrOfPoints
        {
            get
            {
                // The range is recomputed on each read, before the base point count is calculated.
                try
                {
                    CurrentRangeToUse = DetermineOptimalCurrentrange();
                }
                catch (NotSupportedException)
                {
                    CurrentRangeToUse = ElectroChemicalInterface.GetSignalModuleProperties().Currentrange_Highest.CurrentRange;
                }
                return base.CalculatedNrOfPoints;
            }
        }

        internal CurrentRange DetermineOptimalCurrentrange()
        {
            //7.7    Behaviour of FHLinearSweepGalvanostatic, FHLinearSweepConstantResistance,
            //       FHCyclicVoltammetryConstantResistance
            //     During the starting of this FH, CurrentRangeToUse is determined based on the absolute maximum value of
            //     StartValue, and StopValue, so the banks the instrument requires to be present can be presented to the
            //     sequencer during runtime.
            var val = MaxAppliedValue();
            // NotSupportedException from this lookup is caught by both callers, which fall back to
            // the highest module range.
            return CurrentRangeProperties.FindBestCurrentRange(ElectroChemicalInterface.FindSignalModuleCurrentRangeProperties(), val);
        }

        public override SimulatorBase GetSimulator()
        {
            return new SimFHCVGalvanostatic(this);
        }

        // Added range1 to possible remove OCP error 
        private CurrentRange _currentRange = CurrentRange.CR13_1uA;
    }


}    // namespace LanvaVan.Autolab.FunctionHandlers
