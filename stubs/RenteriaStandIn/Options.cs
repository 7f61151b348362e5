// Stand-in for the options of the embedded application: a function handler's option (an option
// list) acts before each sample with the options advised on its action, each in turn: an automatic
// current ranging keeps the EI's current range, between its highest and lowest range, on the
// range that holds the dummy cell's current; a get/set values option sets its list of get/set
// values (the sampled DC's new drop). An option the host executes acts at once (the spectrometer's
// shutter control).
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // Options (EmbeddedOptionBase): created by group 19, the list by 1, the automatic current
        // ranging by 11, the get/set values by 9; an option advised on action (value 2, each
        // added); the ranging's parameters: its highest and lowest current range; the get/set
        // values' list (value 20).
        private const short OptionListCreate = 1, OptionAutomaticCurrentRangingCreate = 11, OptionGetSetValuesCreate = 9;
        private const int OptionAdviceOnAction = 2, OptionExecute = 4, OptionGetSetValueList = 20;
        private const int AcrHighest = 0, AcrLowest = 1;

        /// <summary>An option advised on another's action is added to the options it acts with.</summary>
        private bool SetOptionValue(EmbeddedObject o, int index, byte[] value)
        {
            if (o.Group == 19 && index == OptionExecute)
                ActOption(o);
            if (o.Group != 19 || index != OptionAdviceOnAction)
                return false;
            o.Items.Add(BitConverter.ToInt32(value, 0));
            return true;
        }

        /// <summary>An option acts, then the options advised on its action (an option list only
        /// has those).</summary>
        private void ActOption(EmbeddedObject option, int depth = 0)
        {
            if (option == null || option.Group != 19 || depth > 64)
                return;
            if (option.CreateFunction == OptionAutomaticCurrentRangingCreate)
                RangeCurrent(option);
            else if (option.CreateFunction == OptionGetSetValuesCreate)
                ExecuteList(Find(option.IntValue(OptionGetSetValueList)));
            foreach (int handle in option.Items.ToArray())
                ActOption(Find(handle), depth + 1);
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
