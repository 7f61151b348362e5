// Stand-in for the automatic current ranging option of the embedded application: among the
// options of a function handler (an option list whose options follow one another by the option
// each advises on action), it keeps the EI's current range, between its highest and lowest range,
// on the range that holds the dummy cell's current, before each sample.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // Options (EmbeddedOptionBase): created by group 19, the list by 1, the automatic current
        // ranging by 11; the option advised on action (value 2); the ranging's parameters: its
        // highest and lowest current range.
        private const short OptionListCreate = 1, OptionAutomaticCurrentRangingCreate = 11;
        private const int OptionAdviceOnAction = 2;
        private const int AcrHighest = 0, AcrLowest = 1;

        /// <summary>The automatic current ranging among the options a handler's value names, or null.</summary>
        private EmbeddedObject FindAutomaticCurrentRanging(EmbeddedObject fh, int optionValue)
        {
            EmbeddedObject option = Find(fh.IntValue(optionValue));
            for (int i = 0; option != null && option.Group == 19 && i < 64; i++)
            {
                if (option.CreateFunction == OptionAutomaticCurrentRangingCreate)
                    return option;
                option = Find(option.IntValue(OptionAdviceOnAction));
            }
            return null;
        }

        /// <summary>Sets the EI's current range to the lowest of the ranging's ranges (decades, 1 A
        /// the highest this instrument has) whose full scale holds the cell's current now.</summary>
        private void RangeCurrent(EmbeddedObject acr)
        {
            if (acr == null)
                return;
            double potential, current;
            CellState(out potential, out current);
            long highest = Math.Min(0, (long)Math.Round(Number(acr, AcrHighest))), range = (long)Math.Round(Number(acr, AcrLowest));
            while (range < highest && Math.Abs(current) > Math.Pow(10, range))
                range++;
            SetEi(EiCurrentRange, range);
        }
    }
}
