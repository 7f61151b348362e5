// Stand-in for the embedded pulse measurement of the pulse voltammetries (differential pulse,
// square wave, sampled DC, normal and differential normal pulse): a function handler with its EI
// setpoint, start and stop value and its pulses in order. Each cycle every pulse sets the setpoint
// to its start value plus the cycle's steps, waits its time and samples the dummy cell with its
// sampler into its property buffers, and writes the applied setpoint to its setpoint buffer; the
// cycles go on while the stop pulse has not passed the stop value. Its options act before each
// sample (Options.cs): with automatic current ranging among them each sample is taken on the range
// that holds the current.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // Creation: the pulse measurement (group 12, 7), a voltammetric pulse (group 25, 28).
        private const short PulseMeasurementCreate = 7, VaPulseCreate = 28;
        // Pulse measurement values (EPulseMeasurement, group 6 like a function handler): EI setpoint,
        // a pulse (handle and its index), the stop pulse; its parameters: stop value, number of
        // points, start value.
        private const int PulseMeasurementSetpoint = 51, PulseMeasurementOption = 52, PulseMeasurementPulse = 53, PulseMeasurementStopPulse = 54;
        private const int PulseStopValue = 0, PulseNrOfPoints = 1, PulseStartValue = 2;
        // Pulse values (EVAPulse, group 25: get 16/set 17): step, sampler, buffer collection, wait
        // time, setpoint buffer, start value parameter.
        private const int PulseStep = 3, PulseBuffer = 5, PulseWaitTime = 6, PulseSetpointBuffer = 7, PulseStartParameter = 8;

        private void AddPulseFunctions()
        {
            AddCreate(12, PulseMeasurementCreate, 0);
            AddCreate(12, StrippingCreate, 0);
            AddCreate(25, VaPulseCreate, 0);
            AddGetSet(25, 16, 17);
        }

        private static bool IsPulseMeasurement(EmbeddedObject o)
        {
            return o.Group == 12 && o.CreateFunction == PulseMeasurementCreate;
        }

        /// <summary>A pulse measurement's (or stripping analysis') command state: done once run.</summary>
        private bool GetPulseValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (!(IsPulseMeasurement(o) || IsStripping(o)) || (index != HandlerCommandState && index != HandlerIsExecuting))
                return false;
            value = Pad(BitConverter.GetBytes(index == HandlerCommandState && o.Values.ContainsKey(-HandlerCommandState) ? CommandStateEmbeddedDone : 0));
            return true;
        }

        /// <summary>A pulse of a pulse measurement comes with its index (handle low, index high).</summary>
        private bool SetPulseValue(EmbeddedObject o, int index, byte[] value)
        {
            if (!IsPulseMeasurement(o) || index != PulseMeasurementPulse)
                return false;
            int handle = BitConverter.ToInt32(value, 0), position = BitConverter.ToInt32(value, 4);
            while (o.Items.Count <= position)
                o.Items.Add(0);
            o.Items[position] = handle;
            return true;
        }

        private void RunPulseMeasurement(EmbeddedObject fh)
        {
            List<EmbeddedObject> pulses = new List<EmbeddedObject>();
            foreach (int handle in fh.Items)
            {
                EmbeddedObject pulse = Find(handle);
                if (pulse != null)
                    pulses.Add(pulse);
            }
            EmbeddedObject stopPulse = Find(fh.IntValue(PulseMeasurementStopPulse)) ?? (pulses.Count > 0 ? pulses[0] : null);
            EmbeddedObject setpoint = Find(fh.IntValue(PulseMeasurementSetpoint));
            double start = Number(fh, PulseStartValue), stop = Number(fh, PulseStopValue);
            EmbeddedObject options = Find(fh.IntValue(PulseMeasurementOption));
            int points = 0;
            if (stopPulse != null && setpoint != null)
            {
                // The pulses step toward the stop value; the number of cycles the stop pulse takes to
                // reach it, as far as every pulse's buffers hold.
                double direction = stop < start ? -1 : 1;
                double step = Math.Abs(stopPulse.DoubleValue(PulseStep));
                points = step > 0 ? (int)Math.Floor(Math.Abs(stop - start) / step + 1e-9) + 1 : 1;
                foreach (EmbeddedObject pulse in pulses)
                    if (!IsAcPulse(pulse))
                        points = Math.Min(points, BufferCapacity(Find(pulse.IntValue(PulseBuffer))));
                double time = 0;
                for (int k = 0; k < points; k++)
                    foreach (EmbeddedObject pulse in pulses)
                    {
                        if (IsAcPulse(pulse))
                        {
                            RunAcPulse(pulse, k);
                            continue;
                        }
                        EmbeddedObject startParameter = Find(pulse.IntValue(PulseStartParameter));
                        double value = (startParameter == null ? 0 : startParameter.DoubleValue(0)) + direction * k * Math.Abs(pulse.DoubleValue(PulseStep));
                        SetSetpoint(setpoint.Handle, value);
                        time += pulse.DoubleValue(PulseWaitTime);
                        ActOption(options);
                        AppendSample(Find(pulse.IntValue(PulseBuffer)), time);
                        EmbeddedObject words = Find(pulse.IntValue(PulseSetpointBuffer));
                        if (words != null && 2 * k + 1 < words.Buffer.Length)
                        {
                            BitConverter.GetBytes((short)Math.Round(value * 3276.8)).CopyTo(words.Buffer, 2 * k);
                            words.MarkWritten(2 * k + 2);
                        }
                    }
            }
            SetNumber(fh, PulseNrOfPoints, points);
            fh.Values[-HandlerCommandState] = new byte[8];
        }
    }
}
