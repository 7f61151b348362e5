using System;
using LanvaVan.Maths.Generators;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Maths.Commands
{
    /// <summary>
    /// Repeats its children once for each value of the Values list; before each pass the value of
    /// that pass is put into ParameterToSet, which the children link to. NrOfRepeats follows the
    /// number of values.
    /// </summary>
    [Serializable]
    public class ExecCommandForeach : ExecCommandRepeat2
    {
        public new class ParameterNames
        {
            public const string NrOfRepeats = "NrOfRepeats";
            public const string ParameterToSet = "ParameterToSet";
            public const string Values = "Values";
        }

        public ExecCommandForeach()
        {
            LocalizedText = Name = ViewDataID = "ExecCommandForeach";
            CommandParameters13.Add(new CommandParameter(ParameterNames.Values, ParameterNames.Values, new ParameterObject(new Range(new ObjectCollectionWithEvents())), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfRepeats, ParameterNames.NrOfRepeats, new ParameterObject(0), IParameterDirection.Out));
            CommandParameters13.Add(new CommandParameter(ParameterNames.ParameterToSet, ParameterNames.ParameterToSet, new ParameterObject(0.0), IParameterDirection.Out));
            CommandParameters13.SetParent(this);
        }

        public Range Values
        {
            get { return (Range)CommandParameters13[ParameterNames.Values].Value; }
            set { CommandParameters13[ParameterNames.Values].Value = value; }
        }

        /// <summary>
        /// One pass for each value; an empty or missing list gives none.
        /// </summary>
        public override int NrOfRepeats
        {
            get
            {
                Range values = Values;
                int count = (values == null || values.RangeCollection == null) ? 0 : values.Count;
                CommandParameters13[ParameterNames.NrOfRepeats].Value = count;
                return count;
            }
        }

        /// <summary>
        /// Repeat counts down, so the first pass takes the first value: with 3 values and Repeat
        /// at 2 the index is 3 - 2 - 1 = 0.
        /// </summary>
        protected override void StartingIteration(ExecCommandSequence sequence)
        {
            base.StartingIteration(sequence);
            int index = NrOfRepeats - Repeat - 1;
            CommandParameters13[ParameterNames.ParameterToSet].Value = Values.RangeCollection[index];
        }
    }
}
