// Stand-in for the integrator of the FI20 module (the I20: group 25, created by 21, its values get
// 16/set 17 as every object of that group, see Pulse.cs) and the embedded calculated properties read
// from it. The integrator integrates the current follower's output (the dummy cell's current over
// the current range, at most the ADC's +-10 V) with its integration time constant (10 s, 1 s, 100 ms, 10 ms, 20.48 ms; Hold:
// it holds its output); its output saturates at the ADC's +-10 V. A reset (IntegratorReset) empties
// it, and so does switching its discharge on (which is not held: the I20's initialization switches
// the discharge on and the standard chrono coulometry and current integration CV measure without
// switching it off). Time passes for it while the techniques run: a level's points (each sampled at
// its time from the level's start), a staircase's steps (each sampled at its end, after which the
// handler's post-scan options run, such as the integrator reset of the current integration CV), the
// levels of a levels container. Its charge (calc type 3) is the integral of the current since the
// reset, its output times the time constant and the current range; its integrated current (calc
// type 2) that charge over the time since the reset.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short Fi20Group = 25, Fi20Create = 21;
        // FI20 values (FI20.ValueId): release, integration time, reset, discharge.
        private const int Fi20Release = 1, Fi20IntegrationTime = 3, Fi20Reset = 4, Fi20Discharge = 6;
        // Calc types (CalcType) of the integrated current and the charge; where a calc property of
        // them keeps its integrator (the object factory's argument 6).
        private const int CalcTypeIntegratedCurrent = 2, CalcTypeCharge = 3, CalcIntegrator = -3;
        // The CV's post-scan options.
        private const int CvPostScanOptions = 16;
        /// <summary>The integrator's output saturates at the ADC's full scale.</summary>
        private const double IntegratorMaxOutput = 10;

        /// <summary>An integrator's charge since its reset (C) and the time since (s).</summary>
        private class IntegratorState
        {
            public double Charge, Time;
        }

        private readonly Dictionary<int, IntegratorState> _integrators = new Dictionary<int, IntegratorState>();
        // Each integrator's charge and time since its reset at each point of the technique filling
        // its buffers now.
        private readonly Dictionary<int, List<double[]>> _integratorPoints = new Dictionary<int, List<double[]>>();

        private void AddI20Functions()
        {
            AddCreate(Fi20Group, Fi20Create, 0);
            // A calc property of the integrator keeps its integrator.
            EmbeddedFunction createCalc = _functions[Key(8, 1)];
            Add(8, 1, a =>
            {
                int rv = createCalc(a);
                EmbeddedObject calc = Find(a.Int(0));
                if (calc != null && a.Count > 6 && (a.Int(4) == CalcTypeCharge || a.Int(4) == CalcTypeIntegratedCurrent))
                    calc.Values[CalcIntegrator] = Pad(BitConverter.GetBytes((int)a.Int(6)));
                return rv;
            });
        }

        private static bool IsIntegrator(EmbeddedObject o)
        {
            return o != null && o.Group == Fi20Group && o.CreateFunction == Fi20Create;
        }

        private IntegratorState Integrator(EmbeddedObject o)
        {
            IntegratorState state;
            if (!_integrators.TryGetValue(o.Handle, out state))
                _integrators[o.Handle] = state = new IntegratorState();
            return state;
        }

        /// <summary>Reading the release value releases the integrator.</summary>
        private bool GetI20Value(EmbeddedObject o, int index, ref byte[] value)
        {
            if (!IsIntegrator(o) || index != Fi20Release)
                return false;
            _integrators.Remove(o.Handle);
            Release(o.Handle);
            return true;
        }

        /// <summary>A reset, or the discharge switched on, empties the integrator.</summary>
        private bool SetI20Value(EmbeddedObject o, int index, byte[] value)
        {
            if (!IsIntegrator(o) || (index != Fi20Reset && !(index == Fi20Discharge && value[0] != 0)))
                return false;
            _integrators[o.Handle] = new IntegratorState();
            return true;
        }

        /// <summary>The integration time constant (s) of the integrator's setting; 0 for Hold.</summary>
        private static double IntegrationTime(EmbeddedObject o)
        {
            double[] times = { 0, 10, 1, 0.1, 0.01, 0.02048 };
            long code = o.IntValue(Fi20IntegrationTime) & 0xffff;
            return code < times.Length ? times[code] : 0;
        }

        /// <summary>Every integrator integrates a current for a time.</summary>
        private void Integrate(double current, double seconds)
        {
            foreach (EmbeddedObject o in _objects.Values)
            {
                if (!IsIntegrator(o) || seconds <= 0)
                    continue;
                IntegratorState state = Integrator(o);
                double time = IntegrationTime(o), range = CurrentRangeAmpere(), limit = IntegratorMaxOutput * time * range;
                // Its input, the current follower's output, goes no further than the ADC's full scale either.
                double input = Math.Max(-IntegratorMaxOutput, Math.Min(IntegratorMaxOutput, current / range));
                if (time > 0)
                    state.Charge = Math.Max(-limit, Math.Min(limit, state.Charge + input * range * seconds));
                state.Time += seconds;
            }
        }

        /// <summary>Every integrator integrates the dummy cell's current, as the EI drives it now, for a time.</summary>
        private void IntegrateCell(double seconds)
        {
            double potential, current;
            CellState(out potential, out current);
            Integrate(current, seconds);
        }

        /// <summary>
        /// The integrators over the points of a technique that fills its buffers at once: a level
        /// samples each point at its time from its start, a staircase each step at its end, then
        /// runs its post-scan options.
        /// </summary>
        private void IntegratePoints(EmbeddedObject fh, List<double> setpoints, double interval)
        {
            _integratorPoints.Clear();
            bool staircase = fh.FunctionId == FunctionCyclicVoltammetry || fh.FunctionId == FunctionLinearSweep;
            bool cellOn = Ei(EiCellOnOff) != 0;
            foreach (double setpoint in setpoints)
            {
                double potential = 0, current = 0;
                if (cellOn)
                    Respond(setpoint, out potential, out current);
                if (staircase)
                    Integrate(current, interval);
                foreach (EmbeddedObject o in _objects.Values)
                {
                    if (!IsIntegrator(o))
                        continue;
                    List<double[]> points;
                    if (!_integratorPoints.TryGetValue(o.Handle, out points))
                        _integratorPoints[o.Handle] = points = new List<double[]>();
                    points.Add(new[] { Integrator(o).Charge, Integrator(o).Time });
                }
                if (staircase)
                    RunOptions(Parameter(fh, CvPostScanOptions));
                else
                    Integrate(current, interval);
            }
        }

        /// <summary>The options a parameter names act (see Options.cs).</summary>
        private void RunOptions(EmbeddedObject optionParameter)
        {
            ActOption(optionParameter == null ? null : Find((long)optionParameter.DoubleValue(0)));
        }

        /// <summary>
        /// The value (a float) a property buffer stores for a calc property of an integrator at a
        /// point of the technique filling the buffers (or now, for a point below 0): its charge, or
        /// its integrated current; null for any other property.
        /// </summary>
        private byte[] IntegratorElement(EmbeddedObject property, int point)
        {
            if (property.Group != 8 || property.CreateFunction != 1 || !property.Values.ContainsKey(CalcIntegrator))
                return null;
            EmbeddedObject integrator = Find(property.IntValue(CalcIntegrator));
            if (!IsIntegrator(integrator))
                return null;
            double charge = Integrator(integrator).Charge, time = Integrator(integrator).Time;
            List<double[]> points;
            if (point >= 0 && _integratorPoints.TryGetValue(integrator.Handle, out points) && point < points.Count)
            {
                charge = points[point][0];
                time = points[point][1];
            }
            double value = property.IntValue(CalcType) == CalcTypeCharge ? charge : time > 0 ? charge / time : 0;
            return BitConverter.GetBytes((float)value);
        }
    }
}
