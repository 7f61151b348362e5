/*
 * Repeats its child steps a set number of times. The total is kept in an NrOfRepeats parameter,
 * and the passes still to run are kept in a Count parameter that backs the base class's Repeat.
 * The total can be changed while the step runs: one handler shifts the remaining count by the same
 * difference, and another keeps RepeatNumber equal to total minus remaining. OnStart attaches both
 * handlers and OnComplete removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Utils.Sequencer
{
    [Serializable]
    [MainParameter("NrOfRepeats", "NrOfRepeats", false)]
    public class ExecCommandRepeatCount : ExecCommandRepeat2, IRealtimeParameterUpdates
    {

        public class ParameterNames
        {
            public const string ParamRepeatCount = "Count";
            public const string ParamNrOfRepeats = "NrOfRepeats";
            public const string RepeatNumber = "RepeatNumber";
        }

        /// <summary>
        /// Defaults to 10 passes.
        /// </summary>
        public ExecCommandRepeatCount()
            : this(10)
        { }

        /// <summary>
        /// Replaces the parameter list built by the base constructor: Count and NrOfRepeats both
        /// start at repeatCount, and RepeatNumber is an output that starts at 0.
        /// </summary>
        public ExecCommandRepeatCount(int repeatCount)
        {
            LocalizedText = Name = "ExecCommandRepeatCount";
            ViewDataID = "ExecCommandRepeatCount";
            this.CommandParameters13.Clear();
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.ParamRepeatCount, ExecCommandRepeat2.ParameterNames.param_Repeat, new ParameterObject(repeatCount)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.ParamNrOfRepeats, ParameterNames.ParamNrOfRepeats, new ParameterObject(repeatCount)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.RepeatNumber, ParameterNames.RepeatNumber, new ParameterObject(0), IParameterDirection.Out));
            this.CommandParameters13.SetParent(this);
        }

        public override int Repeat
        {
            get { return this.CommandParameters13[ParameterNames.ParamRepeatCount].ValueAsInt; }
            set { this.CommandParameters13[ParameterNames.ParamRepeatCount].Value = value; }
        }

        /// <summary>
        /// If NrOfRepeats is missing, as in a loaded step without it, it is inserted at position 1
        /// and seeded with the current Count. A value that cannot be read as an int counts as 0, so
        /// OnStart runs no passes and the simulator warns.
        /// </summary>
        public override int NrOfRepeats
        {
            get
            {
                if (this.CommandParameters13[ParameterNames.ParamNrOfRepeats] == null)
                    this.CommandParameters13.Insert(1, new CommandParameter(ParameterNames.ParamNrOfRepeats, ParameterNames.ParamNrOfRepeats, new ParameterObject(Repeat)));

                try
                {
                    return this.CommandParameters13[ParameterNames.ParamNrOfRepeats].ValueAsInt;
                  
                }
                catch (InvalidCastException)
                {

                    return 0;
                }
                catch (FormatException)
                {

                    return 0;
                }
            }
            set { this.CommandParameters13[ParameterNames.ParamNrOfRepeats].Value = value; }
        }

        /// <summary>
        /// Only the total may be changed while the step runs; RequiresHold returns false for it and
        /// for any other parameter.
        /// </summary>
        public IEnumerable<ICommandParameter> GetRealtimeParameters()
        {
            yield return this.CommandParameters13[ParameterNames.ParamNrOfRepeats];
        }

        public bool RequiresHold(ICommandParameter parameter)
        {
            return false;
        }

        protected override void OnStart(object[] args)
        {
            // Reading the total first gives a step from an older saved file its parameter.
            _ = this.NrOfRepeats;
            this.CommandParameters13[ParameterNames.ParamNrOfRepeats].ValueChanged += NrOfRepeats_ValueChanged;
            this.CommandParameters13[ParameterNames.ParamRepeatCount].ValueChanged += Repeat_ValueChanged;
            base.OnStart(args);
        }

        protected override void OnComplete(object[] args)
        {
            this.CommandParameters13[ParameterNames.ParamNrOfRepeats].ValueChanged -= NrOfRepeats_ValueChanged;
            this.CommandParameters13[ParameterNames.ParamRepeatCount].ValueChanged -= Repeat_ValueChanged;
            base.OnComplete(args);
        }

        /// <summary>
        /// A live change of the total moves the remaining count by the same amount, so the current
        /// pass number holds: with total 5 and Count 3 during pass 2, raising the total to 8 makes
        /// Count 6, still pass 2 of 8.
        /// </summary>
        void NrOfRepeats_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            int diff = Convert.ToInt32(e.Value) - Convert.ToInt32(e.OldValue);
            // Lowering the total from 5 to 1 in that same state gives Count -1, and the loop in
            // OnStart stops after the current pass.
            this.Repeat += diff;
        }

        void Repeat_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            // Skips a negative count, so RepeatNumber stays at the last pass number.
            if (this.Repeat >= 0)
            {
                RepeatNumber = NrOfRepeats - Repeat;
            }
        }

        /// <summary>
        /// estimates the total duration of the repeatcommand, including all its childs
        /// </summary>        
        public override double GetTotalEstimatedDuration()
        {

            // Example: an own estimate of 1, children totalling 2 and 3, and NrOfRepeats 4 give 1
            // + 4 × 5 = 21; children that are not IExecCommand are left out.
            return GetEstimatedDuration() + (NrOfRepeats * Commands.OfType<IExecCommand>().Sum(child => (child as IExecCommand).GetTotalEstimatedDuration()));
        }
    }
}
