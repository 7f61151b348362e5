// Stand-in for the embedded potentiometric stripping analysis (group 12, 10): at open circuit (the
// cell switched off through the cell get/set value it was given) or, in constant current mode,
// with the EI driving its constant current, it samples the dummy cell's potential every loop time
// until the potential reaches the potential limit or the maximum time has passed, and counts the
// loop times the potential spends at each ADC word (gain 10) from the lowest word reached into its
// raw buffer: the time per potential step.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short StrippingCreate = 10;
        // Values (EPotentiometricStrippingAnalysis): data direction up, filter, mode get/set value,
        // constant current mode, loop time, lowest raw potential, cell switch get/set value, extended
        // range used, release.
        private const int StrippingDataUp = 2, StrippingCcMode = 5, StrippingDeltaT = 6, StrippingLowestPotential = 7,
            StrippingCellSwitch = 10, StrippingDivXUsed = 11;
        // Parameters: potential limit, maximum time, raw buffer; in constant current mode the
        // current and the setpoint input.
        private const int StrippingPotentialLimit = 1, StrippingMaxTime = 2, StrippingRawBuffer = 3, StrippingCurrent = 4, StrippingSetpointInput = 6;
        /// <summary>The loop time of the stripping's sampling, s.</summary>
        private const double StrippingLoopTime = 0.001;

        private static bool IsStripping(EmbeddedObject o)
        {
            return o.Group == 12 && o.CreateFunction == StrippingCreate;
        }

        private void RunStripping(EmbeddedObject fh)
        {
            if (fh.IntValue(StrippingCcMode) != 0)
            {
                // Constant current: galvanostatic, the setpoint at the current, the cell on.
                SetEi(EiMode, 1);
                EmbeddedObject input = Parameter(fh, StrippingSetpointInput);
                if (input != null)
                    SetSetpoint((long)input.DoubleValue(0), Number(fh, StrippingCurrent));
                SetEi(EiCellOnOff, 1);
            }
            else
            {
                // Open circuit: the cell switched off through the cell get/set value.
                EmbeddedObject cellSwitch = Find(fh.IntValue(StrippingCellSwitch));
                EmbeddedObject target = cellSwitch == null ? null : Find(cellSwitch.IntValue(GetSetTarget));
                if (target != null)
                    SetValue(target, (int)cellSwitch.IntValue(GetSetValueId), new byte[8]);
            }
            double start = ResultingSetpoint(), limit = Number(fh, StrippingPotentialLimit);
            bool up = limit >= start;
            int points = (int)Math.Floor(Number(fh, StrippingMaxTime) / StrippingLoopTime + 1e-9);
            var counts = new System.Collections.Generic.SortedDictionary<int, int>();
            for (int i = 0; i < points; i++)
            {
                double potential, current;
                CellState(out potential, out current);
                int word = (int)Math.Round(32768 + potential / 2.0 * 65536);
                counts[word] = (counts.TryGetValue(word, out int n) ? n : 0) + 1;
                if (up ? potential >= limit : potential <= limit)
                    break;
            }
            int lowest = 0, highest = -1;
            foreach (int word in counts.Keys)
            {
                if (highest < 0)
                    lowest = word;
                highest = word;
            }
            EmbeddedObject buffer = Parameter(fh, StrippingRawBuffer);
            if (buffer != null)
            {
                for (int word = lowest; word <= highest && 4 * (word - lowest) + 4 <= buffer.Buffer.Length; word++)
                {
                    BitConverter.GetBytes(counts.TryGetValue(word, out int n) ? n : 0).CopyTo(buffer.Buffer, 4 * (word - lowest));
                    buffer.MarkWritten(4 * (word - lowest) + 4);
                }
            }
            fh.Values[StrippingDataUp] = Pad(BitConverter.GetBytes(up ? 1 : 0));
            fh.Values[StrippingDeltaT] = BitConverter.GetBytes(StrippingLoopTime);
            fh.Values[StrippingLowestPotential] = Pad(BitConverter.GetBytes(lowest));
            fh.Values[StrippingDivXUsed] = new byte[8];
        }
    }
}
