// Stand-in for the techniques the embedded function handlers run: each one computes, from the
// parameters the program sent, the setpoints it applies and the dummy cell's answer to them, and
// fills the output buffers the program gave it: the applied setpoints as DAC words (3276.8 per
// volt), and the signal buffers (a collection of property buffers, each filled with the raw
// samples of its property: time in microseconds, ADC164 samples of potential and current).
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        /// <summary>Cyclic voltammetry and linear sweep (a staircase that ends at its first stop crossing).</summary>
        public const int FunctionCyclicVoltammetry = 0x30106, FunctionLinearSweep = 0x30105;
        /// <summary>Sets a list of get/set values (also switching the cell).</summary>
        public const int FunctionGetSetValues = 0x10105;
        /// <summary>Sets a setpoint of the EI.</summary>
        public const int FunctionSetSetpoint = 0x20201;
        /// <summary>A level: measures a number of points at an interval (chrono methods, pre current ranging).</summary>
        public const int FunctionLevel = 0x30301;
        /// <summary>Samples the signals once.</summary>
        public const int FunctionSample = 0x30201;

        // Parameter indices of the set setpoint handler and of a level.
        private const int SetSetpointInput = 1, SetSetpointValue = 2;
        private const int LevelIntervalTime = 0, LevelTotalPoints = 1, LevelSignalBuffers = 4, LevelNrOfPoints = 5;

        // Parameter indices of the cyclic voltammetry handler.
        private const int CvStart = 0, CvUpperVertex = 1, CvLowerVertex = 2, CvStep = 3, CvIntervalTime = 4,
            CvStopCrossings = 5, CvSetpointInput = 7, CvSignalBuffers = 10, CvNrOfPoints = 11, CvSetpointBuffer = 12,
            CvStopValue = 13, CvStopCrossCounter = 14;

        // Property buffer values (EPropertyBuffer index_...).
        private const int BufferParameter = 0, BufferElementSize = 1, BufferProperty = 2, BufferCount = 4;

        private void RunTechnique(EmbeddedObject fh)
        {
            switch (fh.FunctionId)
            {
                case FunctionCyclicVoltammetry:
                case FunctionLinearSweep:
                    RunCyclicVoltammetry(fh);
                    break;
                case FunctionGetSetValues:
                    ExecuteList(Find(fh.IntValue(HandlerOwnList)));
                    break;
                case FunctionSetSetpoint:
                    EmbeddedObject input = Parameter(fh, SetSetpointInput);
                    if (input != null)
                        SetSetpoint((long)input.DoubleValue(0), Number(fh, SetSetpointValue));
                    break;
                case FunctionLevel:
                    RunLevel(fh);
                    break;
                case FunctionSample:
                    SampleNow();
                    break;
            }
        }

        private double Number(EmbeddedObject fh, int index)
        {
            EmbeddedObject p = Parameter(fh, index);
            return p == null ? 0 : p.DoubleValue(0);
        }

        private void SetNumber(EmbeddedObject fh, int index, double value)
        {
            EmbeddedObject p = Parameter(fh, index);
            if (p != null)
                p.Values[0] = BitConverter.GetBytes(value);
        }

        /// <summary>
        /// The staircase from the start value toward the upper vertex (the lower one when the start
        /// is at or above the upper), turning at each vertex (a step that would pass it ends on
        /// it), until it has reached the stop value the asked number of times.
        /// </summary>
        public static List<double> CyclicStaircase(double start, double upper, double lower, double step, double stop, int crossings, int maxPoints)
        {
            List<double> points = new List<double>();
            step = Math.Abs(step);
            if (step <= 0 || upper <= lower)
                return points;
            int direction = start < upper ? 1 : -1;
            double e = start;
            int crossed = 0;
            points.Add(e);
            while (crossed < crossings && points.Count < maxPoints)
            {
                // A step that would pass a vertex ends on it; the scan turns there.
                double next = Math.Round((e + direction * step) / step) * step;
                if (direction > 0 && e >= upper - step / 1000)
                {
                    direction = -1;
                    next = Math.Round((e - step) / step) * step;
                }
                else if (direction < 0 && e <= lower + step / 1000)
                {
                    direction = 1;
                    next = Math.Round((e + step) / step) * step;
                }
                next = Math.Max(lower, Math.Min(upper, next));
                // The stop value counts when the step reaches or passes it.
                if ((e - stop) * (next - stop) < 0 || Math.Abs(next - stop) < step / 1000)
                    crossed++;
                e = next;
                points.Add(e);
            }
            return points;
        }

        private void RunCyclicVoltammetry(EmbeddedObject fh)
        {
            EmbeddedObject setpointBuffer = Parameter(fh, CvSetpointBuffer);
            int capacity = setpointBuffer == null ? 0 : setpointBuffer.Buffer.Length / 2;
            double start = Number(fh, CvStart), stop = Number(fh, CvStopValue);
            // A linear sweep runs from its start straight to its stop value (its vertices stay the CV's).
            bool linear = fh.FunctionId == FunctionLinearSweep;
            List<double> staircase = CyclicStaircase(start, linear ? Math.Max(start, stop) : Number(fh, CvUpperVertex), linear ? Math.Min(start, stop) : Number(fh, CvLowerVertex),
                Number(fh, CvStep), stop, (int)Math.Round(Number(fh, CvStopCrossings)), capacity);
            double interval = Number(fh, CvIntervalTime);
            FillBuffers(fh, CvSetpointBuffer, CvSignalBuffers, staircase, interval);
            SetNumber(fh, CvNrOfPoints, staircase.Count);
            SetNumber(fh, CvStopCrossCounter, Math.Round(Number(fh, CvStopCrossings)));
            // The setpoint stays at the last value of the scan.
            EmbeddedObject input = Parameter(fh, CvSetpointInput);
            if (input != null && staircase.Count > 0)
                SetSetpoint((int)input.DoubleValue(0), staircase[staircase.Count - 1]);
        }

        /// <summary>A level keeps the EI as it is and measures its points.</summary>
        private void RunLevel(EmbeddedObject fh)
        {
            int points = (int)Math.Round(Number(fh, LevelTotalPoints));
            List<double> levels = new List<double>();
            for (int i = 0; i < Math.Min(points, BufferCapacity(fh, LevelSignalBuffers)); i++)
                levels.Add(ResultingSetpoint());
            FillBuffers(fh, -1, LevelSignalBuffers, levels, Number(fh, LevelIntervalTime));
            SetNumber(fh, LevelNrOfPoints, levels.Count);
        }

        /// <summary>The number of points the signal buffers of a handler hold.</summary>
        private int BufferCapacity(EmbeddedObject fh, int signalBuffersIndex)
        {
            EmbeddedObject collectionParameter = Parameter(fh, signalBuffersIndex);
            return BufferCapacity(collectionParameter == null ? null : Find((long)collectionParameter.DoubleValue(0)));
        }

        /// <summary>The number of points the property buffers of a collection hold.</summary>
        private int BufferCapacity(EmbeddedObject collection)
        {
            int capacity = 0;
            if (collection != null)
            {
                foreach (int handle in collection.Items)
                {
                    EmbeddedObject propertyBuffer = Find(handle);
                    EmbeddedObject buffer = propertyBuffer == null ? null : Find(propertyBuffer.IntValue(BufferParameter));
                    int size = propertyBuffer == null ? 0 : (int)propertyBuffer.IntValue(BufferElementSize);
                    if (buffer != null && size > 0)
                        capacity = capacity == 0 ? buffer.Buffer.Length / size : Math.Min(capacity, buffer.Buffer.Length / size);
                }
            }
            return capacity;
        }

        /// <summary>Writes the applied setpoints and, for each, the samples of the dummy cell.</summary>
        private void FillBuffers(EmbeddedObject fh, int setpointBufferIndex, int signalBuffersIndex, List<double> setpoints, double interval)
        {
            EmbeddedObject words = setpointBufferIndex < 0 ? null : Parameter(fh, setpointBufferIndex);
            if (words != null)
            {
                for (int i = 0; i < setpoints.Count && 2 * i + 1 < words.Buffer.Length; i++)
                {
                    BitConverter.GetBytes((short)Math.Round(setpoints[i] * 3276.8)).CopyTo(words.Buffer, 2 * i);
                    words.MarkWritten(2 * i + 2);
                }
            }
            IntegratePoints(fh, setpoints, interval);
            EmbeddedObject collectionParameter = Parameter(fh, signalBuffersIndex);
            EmbeddedObject collection = collectionParameter == null ? null : Find((long)collectionParameter.DoubleValue(0));
            if (collection == null)
                return;
            bool cellOn = Ei(EiCellOnOff) != 0;
            foreach (int handle in collection.Items)
            {
                EmbeddedObject propertyBuffer = Find(handle);
                if (propertyBuffer == null)
                    continue;
                EmbeddedObject buffer = Find(propertyBuffer.IntValue(BufferParameter));
                EmbeddedObject property = Find(propertyBuffer.IntValue(BufferProperty));
                int size = (int)propertyBuffer.IntValue(BufferElementSize);
                if (buffer == null || property == null || size <= 0)
                    continue;
                int count = Math.Min(setpoints.Count, buffer.Buffer.Length / size);
                for (int i = 0; i < count; i++)
                {
                    double potential = 0, current = 0;
                    if (cellOn)
                        Respond(setpoints[i], out potential, out current);
                    byte[] element = IntegratorElement(property, i) ?? ElementOf(property, potential, current, (long)Math.Round(i * interval * 1e6));
                    if (element != null)
                        Array.Copy(element, 0, buffer.Buffer, i * size, Math.Min(size, element.Length));
                }
                buffer.MarkWritten(count * size);
                propertyBuffer.Values[BufferCount] = Pad(BitConverter.GetBytes(count));
            }
        }

        /// <summary>The raw value a property buffer stores for a property: time in microseconds,
        /// or an ADC164 sample of its channel.</summary>
        private byte[] ElementOf(EmbeddedObject property, double potential, double current, long microseconds)
        {
            if (property.Group == 8 && property.CreateFunction == 1 && property.IntValue(CalcType) == CalcTypeTime)
                return BitConverter.GetBytes(microseconds);
            if (property.Group == 8 && property.CreateFunction == 0 && property.IntValue(RawSource) == SourceAdc164)
            {
                if (property.IntValue(RawChannel) == AdcCurrentChannel)
                    return CurrentSample(current);
                if (property.IntValue(RawChannel) == AdcPotentialChannel)
                    return AdcSample(potential, 0);
                return ModuleAdcSample(property.IntValue(RawChannel), potential, current);
            }
            return EqcmSample(property);
        }
    }
}
