/*
 * Combines several setpoint contributions, each held as a voltage, into one instrument setpoint
 * whose unit depends on Mode. SetpointToVoltage and VoltageToSetpoint convert between the two
 * using the current-range factor. CanApply, CanFix, Fix and CanReach answer whether a requested
 * value fits the setpoints' limits and what the closest reachable value is. These checks share
 * mutable state: the Setpoints list, MainSetpoint, Mode, the current-range factors, and
 * ReferencePotential or OpenCircuitPotential, which are added in potentiostatic mode. Several
 * checks change setpoint values while they compute, so results depend on call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class SetpointCalculator
    {
        readonly HEI _ei;
        List<Setpoint> _setpoints;
        Setpoint _mainSetpoint;
        /// <summary>
        /// Used only for the galvanostatic current limit. The other factor is used in every unit
        /// conversion.
        /// </summary>
        double _currentRangeConversionFactorApplied;
        double _currentRangeConversionFactor;
        CurrentRange _currentRange;
        Mode _mode;
        /// <summary>
        /// Half-width of the allowed galvanostatic range. It is 0 when no range properties are
        /// found, and then only a setpoint of exactly 0 passes the galvanostatic checks.
        /// </summary>
        double _minmaxCurrentGalvanostatic;

        public SetpointCalculator(HEI ei, bool syncWithEmbedded, ActiveEI activeEI = ActiveEI.PrimaryEI)
            : this(ei, activeEI, ei.Mode, ei.CurrentRange, syncWithEmbedded)
        {
        }

        public SetpointCalculator(HEI ei, Mode mode, CurrentRange cr, bool syncWithEmbedded, ActiveEI activeEI = ActiveEI.PrimaryEI)
            : this(ei, activeEI, mode, cr, syncWithEmbedded)
        {
        }

        SetpointCalculator(HEI ei, ActiveEI activeEI, Mode mode, CurrentRange cr, bool syncWithEmbedded)
            : this(ei, new List<Setpoint>(), mode, cr)
        {
            // A non-primary EI with an empty setpoint collection falls back to the primary
            // collection.
            if ((activeEI != ActiveEI.PrimaryEI) && (ei.HEISetpointControl.GetSetpointCollection(activeEI).Count == 0))
                activeEI = ActiveEI.PrimaryEI;
            foreach (HEISetpoint sp in ei.HEISetpointControl.GetSetpointCollection(activeEI))
            {
                var setpoint = new Setpoint(sp, syncWithEmbedded);
                Setpoints.Add(setpoint);
                // Each setpoint is already in the list, so the MainSetpoint setter adds no
                // duplicate. If two names match, the earlier one is removed from Setpoints when
                // the later one replaces it.
                if (sp.Name == SystemSignal.FastSetpoint.ToString())
                    MainSetpoint = setpoint;
            }
        }

        protected SetpointCalculator(HEI ei, List<Setpoint> setpoints)
            : this(ei, new List<Setpoint>(), ei.Mode, ei.CurrentRange)
        {
        }

        SetpointCalculator(HEI ei, List<Setpoint> setpoints, Mode mode, CurrentRange cr)
        {
            // _ei must be assigned before CurrentRange, because the CurrentRange setter queries
            // _ei for range properties.
            _ei = ei;
            Setpoints = setpoints;
            Mode = mode;
            CurrentRange = cr;
        }

        public Setpoint FindHEISetpoint(HEISetpoint sp)
        {
            // The exact match by Equals is tried over the whole list before any prefix match.
            foreach (Setpoint setpt in Setpoints)
            {
                if (sp.Equals(setpt.CorrespondingSetpoint))
                    return setpt;
            }
            
            // Didn't find it yet, so it's time to start iterating with a less exact match
            foreach (var setpt in Setpoints)
            {
                // The fallback compares RoleUri up to the first '#'. For example, "x#1" and "x#2"
                // both give "x" and match. When neither pass finds anything, the result is null,
                // and the overloads taking an HEISetpoint pass that null on.
                if (setpt.CorrespondingSetpoint != null &&
                    sp.RoleUri.Split('#')[0] == setpt.CorrespondingSetpoint.RoleUri.Split('#')[0])
                    return setpt;
            }

            return null;
        }

        public double ReferencePotential { get; set; }
        public double OpenCircuitPotential { get; set; }

        public List<Setpoint> Setpoints
        {
            get => _setpoints;

            set => _setpoints = value;
        }

        public double Setpoint
        {
            get
            {
                // Contributions are summed as voltages and converted once, so the getter always
                // reflects the current state of every setpoint in the list.
                double voltage = Setpoints.Sum(sp => sp.SetpointContribution);
                return VoltageToSetpoint(voltage);
            }
            set => SetSetpoint(_mainSetpoint, value);
        }

        public void SetSetpoint(Setpoint sp, double setpoint)
        {
            // Writes only this setpoint's contribution. The other setpoints' contributions are
            // rewritten inside the calculation by ApplyOffsets.
            sp.SetpointContribution = CalculateRequiredSetpointContribution(sp, setpoint);
        }

        public double CalculateRequiredSetpointContribution(Setpoint sp, double setpoint)
        {
            // This side effect also happens when CanApply calls this method, so even a check
            // rewrites the offset setpoints' contributions.
            ApplyOffsets(sp);

            //First we need to calculate what the voltage difference is between setting this setpoint as the only setpoint and the actual setpoint.
            //To make sure we can always reach the setpoint however, we must exclude the contribution of this setpoint.
            double initialSetpointContribution = sp.Value;
            // With Value zeroed, Setpoint sums only the other setpoints. For example, in
            // potentiostatic mode, if the others give 0.2 V and the target is 0.5, diff is 0.3 and
            // 0.3 V is returned. The original Value is restored before returning.
            sp.Value = 0;
            double diff = setpoint - Setpoint; //Setpoint takes the setpoint contribution of the different setpoints into account!
            sp.Value = initialSetpointContribution;

            return SetpointToVoltage(diff);
        }

        void ApplyOffsets(Setpoint dynamicSetpoint)
        {
            foreach (Setpoint offsetSetpoint in OffsetSetpoints(dynamicSetpoint))
            {
                // FutureSetpointContribution is treated here as a setpoint-unit value and
                // converted to a voltage before being stored as the current contribution.
                double setpoint = offsetSetpoint.FutureSetpointContribution;
                offsetSetpoint.SetpointContribution = SetpointToVoltage(setpoint);
            }
        }

        public double FutureSetpointOffset() => FutureSetpointOffset(MainSetpoint);

        public double FutureSetpointOffset(HEISetpoint dynamicSetpoint) => FutureSetpointOffset(FindHEISetpoint(dynamicSetpoint));

        public double FutureSetpointOffset(Setpoint dynamicSetpoint)
        {
            double offsetVoltage = 0;
            // Sums the raw future contributions of every offset setpoint without any unit
            // conversion.
            foreach (Setpoint offsetSetpoint in OffsetSetpoints(dynamicSetpoint))
                offsetVoltage += offsetSetpoint.FutureSetpointContribution;
            return offsetVoltage;
        }

        public Setpoint MainSetpoint
        {
            get => _mainSetpoint;

            set
            {
                // The previous main setpoint leaves the list. Assigning null therefore removes the
                // main setpoint without adding anything.
                if (_mainSetpoint != null)
                    Setpoints.Remove(_mainSetpoint);

                _mainSetpoint = value;

                if ((_mainSetpoint != null) && !Setpoints.Contains(_mainSetpoint))
                    Setpoints.Add(_mainSetpoint);
            }
        }

        public CurrentRange CurrentRange
        {
            get => _currentRange;

            set
            {
                _currentRange = value;
                _currentRangeConversionFactorApplied = CurrentRangeConverter.ConvertToMultiplierApplied(value);
                _currentRangeConversionFactor = CurrentRangeConverter.ConvertToMultiplier(value);
                // Setting a range recomputes both factors and the galvanostatic limit. The limit
                // is the linearity value multiplied by the applied factor, or 0 when the range has
                // no properties.
                LanvaVan.Renteria.AutolabHardware.CurrentRangeProperties currentRangeInfo = _ei.FindSignalModuleCurrentRangeProperties(_currentRange);
                if (currentRangeInfo != null)
                    _minmaxCurrentGalvanostatic = currentRangeInfo.Linearity.DblValue * _currentRangeConversionFactorApplied;
                else
                    _minmaxCurrentGalvanostatic = 0.0;
            }
        }

        public Mode Mode
        {
            get => _mode;

            set => _mode = value;
        }

        public double GetSmallestStep(Setpoint sp)
        {
            //First we need to calculate what the voltage step is between setting the sp with the smallest step AND the other currently active setpoints as the only setpoints and the actual setpoint.
            //To make sure we can always reach the setpoint however, we must exclude the contribution of this setpoint.
            double initialSetpointContribution = sp.Value;
            // Compares the combined setpoint at Value 0 with the value at SmallestStep, all other
            // setpoints unchanged. The absolute difference is one step in setpoint units, and
            // Value is restored afterwards.
            sp.Value = 0;
            double setpointZeroContribution = Setpoint; //Setpoint takes the setpoint contribution of the different setpoints into account!
            sp.Value = sp.SmallestStep;
            double diff = setpointZeroContribution - Setpoint;
            sp.Value = initialSetpointContribution;

            return Math.Abs(diff);
        }

        protected double MinimumCurrentGalvanostatic => -_minmaxCurrentGalvanostatic;

        protected double MaximumCurrentGalvanostatic => _minmaxCurrentGalvanostatic;

        double CalculatedClosestSetpoint(Setpoint sp, double reqdSetpoint)
        {
            // GetRelativeSetpoint removes the reference potential, and CanApply adds it back, so
            // the check runs on the absolute value. If it passes, the request is returned
            // unchanged.
            if (CanApply(sp, GetRelativeSetpoint(reqdSetpoint, SetpointReference.ReferencePotential), SetpointReference.ReferencePotential))
                return reqdSetpoint;
            else
            {
                //Store the initial value of the setpoint
                double initialValue = sp.Value;

                //Determine what the closest setpoint can be
                SetSetpoint(sp, reqdSetpoint);

                if (sp.Value < sp.MinValue)
                    sp.Value = sp.MinValue;
                else if (sp.Value > sp.MaxValue)
                    sp.Value = sp.MaxValue;

                double obtainedSetpoint = Setpoint;

                if (Mode == Mode.Galvanostatic)
                {
                    if(obtainedSetpoint < MinimumCurrentGalvanostatic)
                        obtainedSetpoint = MinimumCurrentGalvanostatic;
                    else if(obtainedSetpoint > MaximumCurrentGalvanostatic)
                        obtainedSetpoint = MaximumCurrentGalvanostatic;
                }
                // In constant-resistance mode the result is raised to the setpoint at 0.01 V. For
                // example, if 10 × factor is 1, a setpoint of 0.005 becomes 0.01.
                if (Mode == Mode.Constant_Resistance)
                {
                    double voltage = SetpointToVoltage(obtainedSetpoint);
                    if (voltage < 0.01)
                        voltage = 0.01;
                    obtainedSetpoint = VoltageToSetpoint(voltage);
                }

                //Restore the initial value of the setpoint
                sp.Value = initialValue;

                return obtainedSetpoint;
            }
        }

        double CalculateClosestSetpointDifference(Setpoint sp, double reqdSetpoint)
        {
            double obtainedSetpoint = CalculatedClosestSetpoint(sp, reqdSetpoint);

            return Math.Abs(reqdSetpoint - obtainedSetpoint);
        }

        double CalculateClosestSetpointDifferencePercentage(Setpoint sp, double reqdSetpoint)
        {
            double obtainedSetpointDifference = CalculatedClosestSetpoint(sp, reqdSetpoint) - reqdSetpoint;

            if (obtainedSetpointDifference == 0.0)
                return 0.0;
            
            // A nonzero miss on a zero request counts as infinitely large, so CanFix then passes
            // only on the absolute test. For example, a request of 2 that yields 1.9 gives 5.
            if (reqdSetpoint == 0.0)
                return double.PositiveInfinity;

            return Math.Abs(100 * obtainedSetpointDifference / reqdSetpoint);
        }

        IEnumerable<Setpoint> OffsetSetpoints(Setpoint dynamicSetpoint)
        {
            // A lazy iterator that re-reads Setpoints on each enumeration. Setpoints with a null
            // CorrespondingSetpoint are never offsets, and a null dynamicSetpoint leaves every
            // other linked setpoint as an offset.
            foreach (Setpoint sp in Setpoints)
            {
                if ((sp.CorrespondingSetpoint != null) && !sp.Equals(dynamicSetpoint))
                {
                    yield return sp;
                }
            }
        }

        public bool CanApply(double setpoint) => CanApply(MainSetpoint, setpoint, SetpointReference.ReferencePotential);

        public bool CanApply(HEISetpoint dynamicSetpoint, double setpoint) => CanApply(FindHEISetpoint(dynamicSetpoint), setpoint);

        /// <summary>
        /// Checks run in this order: offsets, reference shift, this setpoint's own contribution
        /// limit, galvanostatic range (in setpoint units), and the constant-resistance 0.01 V
        /// minimum. The first failure returns false.
        /// </summary>
        public virtual bool CanApply(Setpoint sp, double setpoint, SetpointReference relativeTo = SetpointReference.ReferencePotential)
        {
            //First, check offsets
            if (!CanApplyOffsets(sp))
                return false;

            if (Mode == Mode.Potentiostatic)
                setpoint += (relativeTo == SetpointReference.ReferencePotential) ? ReferencePotential : OpenCircuitPotential;

            // Computing this applies the offset setpoints' future contributions as a side effect.
            double reqdSetpointContribution = CalculateRequiredSetpointContribution(sp, setpoint);
            if (!sp.CanSetSetpointContribution(reqdSetpointContribution))
                return false;
            
            if (Mode == Mode.Galvanostatic)
            {
                if(setpoint < MinimumCurrentGalvanostatic)
                    return false;
                else if(setpoint > MaximumCurrentGalvanostatic)
                    return false;
            }
            if (Mode == Mode.Constant_Resistance && (SetpointToVoltage(setpoint) < 0.01))
                return false;

            return true;
        }

        public bool CanApply(Setpoint sp, HSetpointParameter parameter) =>
            CanApply(sp, parameter.ValueAsDouble, parameter.RelativeTo);

        bool CanApplyOffsets(Setpoint dynamicSetpoint)
        {
            foreach (Setpoint sp in OffsetSetpoints(dynamicSetpoint))
            {
                if (!sp.CanSetSetpointContribution(sp.FutureSetpointContribution))
                    return false;
            }

            return true;
        }

        // allowedDifference 0.00229 is approx one percent of one digit of a fast setpoint in Galvanostatic mode
        public bool CanFix(double reqdSetpoint, double allowedDifference = 0.00229, double allowedPercentageDifference = 3) =>
            CanFix(MainSetpoint, reqdSetpoint, SetpointReference.ReferencePotential, allowedDifference, allowedPercentageDifference);

        /// <summary>
        /// Passes when either test holds. For example, in potentiostatic mode a request of 1.0 that
        /// yields 0.98 misses by 0.02 V, which exceeds 0.00229, but 2% is within 3%, so the result
        /// is true.
        /// </summary>
        internal virtual bool CanFix(Setpoint sp, double reqdSetpoint, SetpointReference relativeTo = SetpointReference.ReferencePotential,
            double allowedDifference = 0.00229, double allowedPercentageDifference = 3)
        {
            bool result = false;

            //First, check offsets
            if (CanFixOffsets(sp))
            {
                //Correct for the potentiostatic reference (reference potential or OCP)
                if (Mode == Mode.Potentiostatic)
                    reqdSetpoint += (relativeTo == SetpointReference.ReferencePotential) ? ReferencePotential : OpenCircuitPotential;

                // The absolute miss is converted to volts before it is compared with
                // allowedDifference.
                double diff = SetpointToVoltage(CalculateClosestSetpointDifference(sp, reqdSetpoint));
                double diffPercentage = CalculateClosestSetpointDifferencePercentage(sp, reqdSetpoint);
                // no need to check diffPercentage if absolute difference is OK
                if ((diff <= allowedDifference) || (diffPercentage <= allowedPercentageDifference))
                    result = true;
            }
            return result;
        }

        // allowedDifference 0.00229 is approx one percent of one digit of a fast setpoint in Galvanostatic mode
        public bool CanFix(Setpoint sp, HSetpointParameter parameter, double allowedDifference = 0.00229, double allowedPercentageDifference = 3) =>
            CanFix(sp, parameter.ValueAsDouble, parameter.RelativeTo, allowedDifference, allowedPercentageDifference);

        public double Fix(double reqdSetpoint) => Fix(MainSetpoint, reqdSetpoint);

        internal double Fix(HEISetpoint dynamicSetpoint, double reqdSetpoint) => Fix(FindHEISetpoint(dynamicSetpoint), reqdSetpoint);

        /// <summary>
        /// Unlike CanFix, this commits changes: each offset's future contribution is replaced by
        /// its closest achievable value.
        /// </summary>
        internal virtual double Fix(Setpoint dynamicSetpoint, double reqdSetpoint, SetpointReference relativeTo = SetpointReference.ReferencePotential)
        {
            //First, correct offsets
            FixOffsets(dynamicSetpoint);

            //Correct for the potentiostatic reference (reference potential or OCP)
            if (Mode == Mode.Potentiostatic)
                reqdSetpoint += (relativeTo == SetpointReference.ReferencePotential) ? ReferencePotential : OpenCircuitPotential;

            double obtainedSetpoint = CalculatedClosestSetpoint(dynamicSetpoint, reqdSetpoint);

            // Subtracting the reference again returns the result in the caller's frame. For
            // example, with a reference of 0.1, a request of 0.5 becomes 0.6; if 0.58 is
            // achievable, 0.48 is returned.
            if (Mode == Mode.Potentiostatic)
                obtainedSetpoint -= (relativeTo == SetpointReference.ReferencePotential) ? ReferencePotential : OpenCircuitPotential;
            
            return obtainedSetpoint;
        }

        public double Fix(Setpoint sp, HSetpointParameter parameter) =>
            Fix(sp, parameter.ValueAsDouble, parameter.RelativeTo);

        void FixOffsets(Setpoint dynamicSetpoint)
        {
            foreach (Setpoint sp in OffsetSetpoints(dynamicSetpoint))
                sp.FutureSetpointContribution = sp.CalculatedClosestSetpointContribution(sp.FutureSetpointContribution);
        }

        bool CanFixOffsets(Setpoint dynamicSetpoint)
        {
            foreach (Setpoint sp in OffsetSetpoints(dynamicSetpoint))
            {
                // Every offset must pass its own CanFix for its future contribution. The first one
                // that fails stops the check.
                if (!sp.CanFix(sp.FutureSetpointContribution, 3))
                    return false;
            }

            return true;
        }

        public virtual bool CanReach(double setpoint, SetpointReference relativeTo = SetpointReference.ReferencePotential)
        {
            // range test
            if (Mode == Mode.Galvanostatic)
            {
                if ((setpoint < MinimumCurrentGalvanostatic) ||
                    (setpoint > MaximumCurrentGalvanostatic))
                {
                    return false;
                }
            }

            // In potentiostatic mode the conversion is the identity, so adding the reference to
            // the voltage here is the same as adding it to the setpoint.
            double requiredVoltage = SetpointToVoltage(setpoint);

            // For potentiostat, add the reference potential or OCP
            if (Mode == Mode.Potentiostatic)
                requiredVoltage += (relativeTo == SetpointReference.ReferencePotential) ? ReferencePotential : OpenCircuitPotential;

            // never set R < 0.01 ohm
            if (Mode == Mode.Constant_Resistance && (requiredVoltage < 0.01))
                return false;

            // The bounds are the sums of every linked setpoint's minimum and maximum contribution,
            // including the main setpoint's. For example, ranges of [-10, 10] and [-1, 1] allow
            // voltages from -11 to 11 inclusive.
            IEnumerable<Setpoint> sps = Setpoints.Where(sp => sp.CorrespondingSetpoint != null);
            double minimumMaxVoltage = sps.Sum(sp => sp.CorrespondingSetpoint.Min_SetpointContribution);
            double maximumMaxVoltage = sps.Sum(sp => sp.CorrespondingSetpoint.Max_SetpointContribution);

            // Also reachable when equal
            return (minimumMaxVoltage <= requiredVoltage) && (requiredVoltage <= maximumMaxVoltage);
        }

        public bool CanReach(HSetpointParameter parameter) =>
            CanReach(parameter.ValueAsDouble, parameter.RelativeTo);

        public virtual double GetMinimumSetpoint(SetpointReference relativeTo = SetpointReference.ReferencePotential)
        {
            if (Mode == Mode.Galvanostatic)
                return MinimumCurrentGalvanostatic;

            // The constant-resistance minimum is the setpoint at 0.01 V, matching the limit that
            // CanApply and CanReach enforce.
            if (Mode == Mode.Constant_Resistance)
                return VoltageToSetpoint(0.01);

            double didac_total = Setpoints.Where(sp => sp.CorrespondingSetpoint != null).Sum(sp => sp.CorrespondingSetpoint.Min_SetpointContribution);
            if (Mode == Mode.Potentiostatic)
                didac_total -= (relativeTo == SetpointReference.ReferencePotential) ? ReferencePotential : OpenCircuitPotential;
            
            return VoltageToSetpoint(didac_total);
        }

        public virtual double GetMaximumSetpoint(SetpointReference relativeTo = SetpointReference.ReferencePotential)
        {
            if (Mode == Mode.Galvanostatic)
                return MaximumCurrentGalvanostatic;

            // There is no constant-resistance branch here, so that mode's maximum comes from the
            // summed maximum contributions.
            double didac_total = Setpoints.Where(sp => sp.CorrespondingSetpoint != null).Sum(sp => sp.CorrespondingSetpoint.Max_SetpointContribution);
            
            if (Mode == Mode.Potentiostatic)
                didac_total -= (relativeTo == SetpointReference.ReferencePotential) ? ReferencePotential : OpenCircuitPotential;

            return VoltageToSetpoint(didac_total);
        }

        public double SetpointToVoltage(double setpoint)
        {
            // Each mode's conversion is the exact inverse of the one in VoltageToSetpoint. For
            // example, in galvanostatic mode a setpoint s is s / factor volts, and those volts
            // multiplied by factor give s again.
            switch (Mode)
            {
                case Mode.Galvanostatic: return setpoint / _currentRangeConversionFactor;
                case Mode.Constant_Power: return setpoint / (10 * _currentRangeConversionFactor);
                case Mode.Constant_Resistance: return setpoint * (10 * _currentRangeConversionFactor);
                default: // Potentiostatic & Open_Circuit
                    return setpoint;
            }
        }

        public double VoltageToSetpoint(double voltage)
        {
            // Every mode without its own case, including Potentiostatic and Open_Circuit, passes
            // the value through unchanged.
            switch (Mode)
            {
                case Mode.Galvanostatic: return voltage * _currentRangeConversionFactor;
                case Mode.Constant_Power: return voltage * (10 * _currentRangeConversionFactor);
                case Mode.Constant_Resistance: return voltage / (10 * _currentRangeConversionFactor);
                default: // Potentiostatic & Open_Circuit
                    return voltage;
            }
        }

        public double GetAbsoluteSetpoint(HSetpointParameter parameter)
        {
            // This is the inverse of GetRelativeSetpoint: only potentiostatic mode shifts by the
            // chosen reference, and every other mode returns the value unchanged.
            if (Mode != Mode.Potentiostatic)
                return parameter.ValueAsDouble;

            return parameter.ValueAsDouble + ((parameter.RelativeTo == SetpointReference.ReferencePotential)
                                              ? ReferencePotential
                                              : OpenCircuitPotential);
        }

        public double GetRelativeSetpoint(double setpoint, SetpointReference relativeTo)
        {
            if (Mode != Mode.Potentiostatic)
                return setpoint;
            
            return setpoint - ((relativeTo == SetpointReference.ReferencePotential)
                               ? ReferencePotential
                               : OpenCircuitPotential);
        }
    }
}
