/*
 * Reduces a pair of X/Y signals to a chosen number of samples as a sequencer math command. The
 * constructor registers six parameters, and every property reads or writes one of them, so the
 * command's state lives in CommandParameters13 rather than in fields. OnStart uses ShrinkType to
 * pick one of three routines of the Shrink class, stores both outputs and then hands on to the
 * base start. MathShrinkSimulator checks beforehand that both inputs are linked and that NewSize
 * meets the minimum for the chosen method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Filters
{
    /// <summary>
    /// Shrink signal as lower sample frequency.
    /// </summary>
    [Serializable]
    public class MathShrink : ExecCommandBase, IRerunableExecCommand
    {
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MathShrink"/> class.
        /// </summary>
        public MathShrink()
        {
            this.Name = "MathShrink";
            this.ViewDataID = Name;

            // The order of these Add calls fixes each parameter's position. NewSize, InputX and
            // InputY are read back by position 0, 1 and 2 through ParameterIndices, and the other
            // parameters are read by name.
            base.CommandParameters13.Add(new CommandParameter("NewSize", "NewSize", new ParameterObject(100)));
            base.CommandParameters13.Add(new CommandParameter("InputX", "InputX", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            base.CommandParameters13.Add(new CommandParameter("InputY", "InputY", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            base.CommandParameters13.Add(new CommandParameter("ShrinkResultX", "ShrinkResultX", new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
            base.CommandParameters13.Add(new CommandParameter("ShrinkResultY", "ShrinkResultY", new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
            // Differential is the default method, and the simulator requires a NewSize of at least
            // 3 for it. The default size of 100 meets that.
            base.CommandParameters13.Add(new CommandParameter("ShrinkType", "ShrinkType", new ParameterObject(ShrinkMethod.Differential)));

            base.CommandParameters13["InputX"].CopyUnitWhenLinking = true;
            base.CommandParameters13["InputY"].CopyUnitWhenLinking = true;

            // Runs after the last Add, so every parameter registered above is already in the
            // collection when the parent is set.
            base.CommandParameters13.SetParent(this);
        }
        #endregion

        #region methods
        /// <summary>
        /// Shrinks X and Y with the routine chosen by ShrinkType before the base start runs, so the
        /// outputs are in place by then. A ShrinkType outside the three cases leaves both results
        /// as they were.
        /// </summary>
        protected override void OnStart(object[] args)
        {
            switch (ShrinkType)
            {
                case ShrinkMethod.Standard:
                    ShrinkResultX = Shrink.ShrinkingStandard(InputX, NewSize);
                    ShrinkResultY = Shrink.ShrinkingStandard(InputY, NewSize);
                    break;
                // In this mode X goes through the standard routine and only Y goes through the
                // mean routine.
                case ShrinkMethod.Mean:
                    ShrinkResultX = Shrink.ShrinkingStandard(InputX, NewSize);
                    ShrinkResultY = Shrink.ShrinkingMean(InputY, NewSize);
                    break;
                case ShrinkMethod.Differential:
                    IList resultY;
                    // The differential routine takes Y before X. It returns the shrunk X and hands
                    // the shrunk Y back through the out argument.
                    ShrinkResultX = Shrink.ShrinkingDifferential(InputY, InputX, NewSize, out resultY);
                    ShrinkResultY = resultY;
                    break;
            }
            base.OnStart(args);
        }
        #endregion

        #region parameters
        [Description("Size for shrunk data.")]
        [Category("Configuration")]
        public int NewSize
        {
          // Reads by position rather than by name, so it depends on the Add order in the
          // constructor.
          get { return base.CommandParameters13[(int)ParameterIndices.NewSize].Parameter.ValueAsInt; }
          set { base.CommandParameters13[(int)ParameterIndices.NewSize].Parameter.ValueAsInt = value; }
        }

        [Description("InputX")]
        [Category("Data")]
        public IList InputX
        {
          // Because of the as cast, this returns null when the stored value is not an IList.
          get { return base.CommandParameters13[(int)ParameterIndices.InputX].Parameter.Value as IList; }
          set { base.CommandParameters13[(int)ParameterIndices.InputX].Parameter.Value = value; }
        }

        [Description("InputY")]
        [Category("Data")]
        public IList InputY
        {
          get { return base.CommandParameters13[(int)ParameterIndices.InputY].Parameter.Value as IList; }
          set { base.CommandParameters13[(int)ParameterIndices.InputY].Parameter.Value = value; }
        }

        [Description("ShrinkResultX")]
        [Category("Data")]
        public IList ShrinkResultX
        {
          // Looked up by name, unlike the inputs above, which use positions.
          get { return base.CommandParameters13[ParameterNames.ShrinkResultX].Parameter.Value as IList; }
          set { base.CommandParameters13[ParameterNames.ShrinkResultX].Parameter.Value = value; }
        }

        [Description("ShrinkResultY")]
        [Category("Data")]
        public IList ShrinkResultY
        {
          get { return base.CommandParameters13[ParameterNames.ShrinkResultY].Parameter.Value as IList; }
          set { base.CommandParameters13[ParameterNames.ShrinkResultY].Parameter.Value = value; }
        }

        public ShrinkMethod ShrinkType
        {
            // Direct cast, so the stored value must be a ShrinkMethod, as it is when the
            // constructor sets it.
            get { return (ShrinkMethod)base.CommandParameters13[ParameterNames.ShrinkType].Parameter.Value; }
            set { base.CommandParameters13[ParameterNames.ShrinkType].Parameter.Value = value; }
        }

        #endregion

        /// <summary>
        /// Names under which the constructor registers each parameter, for lookups by name.
        /// </summary>
        public class ParameterNames
        {
            public const string NewSize = "NewSize";
            public const string InputX = "InputX";
            public const string InputY = "InputY";
            public const string ShrinkType = "ShrinkType";
            public const string ShrinkResultX = "ShrinkResultX";
            public const string ShrinkResultY = "ShrinkResultY";
        }

        /// <summary>
        /// Positions used by the NewSize, InputX and InputY accessors.
        /// </summary>
        private enum ParameterIndices
        {
            NewSize = 0,
            InputX,
            InputY,
            ShrinkType,
            ResultX,
            ResultY
        }

        public enum ShrinkMethod
        {
            Standard,
            Mean,
            Differential
        }

        #region IExecCommand Members

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Math; }
        }

        #endregion


        /// <summary>
        /// Returns a new simulator tied to this instance, so validation reads the command's current
        /// settings.
        /// </summary>
        public override SimulatorBase GetSimulator()
        {
            return new MathShrinkSimulator(this);
        }
    }

    public class MathShrinkSimulator : SimulatorBase
    {
        public MathShrinkSimulator(MathShrink cmd)
            : base(cmd) { }

        /// <summary>
        /// Casts the base command back to MathShrink to reach its typed properties. The constructor
        /// only accepts a MathShrink.
        /// </summary>
        private MathShrink Shrink { get { return (MathShrink)ExecCommand; } }

        /// <summary>
        /// Adds a result entry for each input that is not linked, then a size error that depends on
        /// the method. For example, NewSize 2 passes with Standard or Mean but fails with
        /// Differential, which needs at least 3, and NewSize 1 fails with every method.
        /// </summary>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputX"], Resource.ValidationStringInputXNotLinked, fix));
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputY"], Resource.ValidationStringInputYNotLinked, fix));
            if (Shrink.NewSize < 2 && Shrink.ShrinkType != MathShrink.ShrinkMethod.Differential)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, "Minimum size is 2", ExecCommand));
            if (Shrink.NewSize < 3 && Shrink.ShrinkType == MathShrink.ShrinkMethod.Differential)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, "Minimum size is 3", ExecCommand));
            // Base validation runs after this command's own checks.
            base.Validate(simulatorData, fix);
        }
    }
}
