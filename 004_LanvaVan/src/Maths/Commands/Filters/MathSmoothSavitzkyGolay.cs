/*
 * Smooths a Y signal with a Savitzky-Golay filter as a sequencer math command, optionally removing
 * spikes first. It publishes the smoothed X/Y lists and a drawable. All settings and results are
 * held in named entries of CommandParameters13, and choosing a level preset writes the left and
 * right window sizes. OnStart runs DoWork, which fills the outputs, records failures in ResultInfo
 * and relabels parameters after the command that supplies Y. Whenever Parent changes, the smoothed
 * Y output is unregistered from the previous destination command and registered as a dynamic
 * parameter on the data parent of the Y source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Maths.Generators;
using LanvaVan.Overall;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Filters
{
    /// <summary>
    /// Savitzky Golay smooth a signal.
    /// </summary>
    [Serializable]
    public class MathSmoothSavitzkyGolay : ExecCommandBase, IRerunableExecCommand, IEditable, IResultInfoSupport
    {
        /// <summary>
        /// Errors from the last run. DoWork replaces it with a new list at the start of each run,
        /// and it stays null until the first run.
        /// </summary>
        private List<ResultInfo> _resultInfo;

        #region construction / destruction
        /// <summary>
        /// Initializes a new instance of the <see cref="MathSmoothSavitzkyGolay"/> class.
        /// </summary>
        public MathSmoothSavitzkyGolay()
        {
            this.Name = "MathSmoothSavitzkyGolay";
            this.ViewDataID = Name;

            CommandParameters13.Add(new CommandParameter("InputX", "InputX", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter("InputY", "InputY", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter("DerivativeOrder", "DerivativeOrder", new ParameterObject(0)));
            CommandParameters13.Add(new CommandParameter("PolynomialOrder", "PolynomialOrder", new ParameterObject(2)));
            // These defaults of 11 are overwritten below, because SetNrPointsLeftAndRight for
            // Level2 sets both counts to 4.
            CommandParameters13.Add(new CommandParameter("NrPointsLeft", "NrPointsLeft", new ParameterObject(11)));
            CommandParameters13.Add(new CommandParameter("NrPointsRight", "NrPointsRight", new ParameterObject(11)));

            CommandParameters13["InputX"].CopyUnitWhenLinking = true;
            CommandParameters13["InputY"].CopyUnitWhenLinking = true;

            SavitzkyGolayLevel sgt = SavitzkyGolayLevel.Level2;
            CommandParameters13.Add(new CommandParameter("SGLevel", "SGLevel", new ParameterObject(sgt)));
            // Must come after the Add calls for NrPointsLeft and NrPointsRight, because it writes
            // them through their properties, which look them up by name.
            SetNrPointsLeftAndRight(sgt);
            CommandParameters13.Add(new CommandParameter("SpikeRejection", "SpikeRejection", new ParameterObject(true)));
            CommandParameters13.Add(new CommandParameter("SmoothResultX", "SmoothResultX", new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter("SmoothResultY", "SmoothResultY", new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
            // Starts empty and is filled by DoWork with the drawable of the smoothed curve.
            CommandParameters13.Add(new CommandParameter("PlotSmoothed", "PlotSmoothed", new ParameterObject(null), IParameterDirection.Out, ParameterType.Drawable));

            CommandParameters13.SetParent(this);
        }
        #endregion

        #region methods
        /// <summary>
        /// Results are computed before the base start runs.
        /// </summary>
        protected override void OnStart(object[] args)
        {
            DoWork();
            base.OnStart(args);
        }

        // Smoothing according to Savitzky Golay filter
        private void DoWork()
        {
            // A fresh list each run, so errors from earlier runs do not carry over.
            ResultInfo = new List<ResultInfo>();
            List<double> yValues;

            // if spike rejection is selected, filter the spikes before smoothing the data
            if (SpikeRejection)
            {
                yValues = Smoothing1D.SpikeRejectionFiltering(InputY);
            }
            else
            {
                yValues = SignalGenerator.ConvertToListDoubles(InputY);
            }

            try
            {
                // OfType keeps only elements that are boxed doubles. Any other element types in
                // InputX are dropped, so the result can be shorter than InputX.
                SmoothResultX = InputX.OfType<double>().ToList();

                // determine number of points and create new point lists
                if (SGLevel == SavitzkyGolayLevel.None || NrPointsLeft < 0 || NrPointsRight < 0 ||(NrPointsLeft == 0 && NrPointsRight == 0) || yValues.Count < (NrPointsLeft + NrPointsRight + 1))
                {
                    SmoothResultY = yValues;
                }
                else
                {
                    // The filtered X list is passed along with Y, together with the window sizes
                    // and the derivative and polynomial orders.
                    SmoothResultY = Smoothing1D.SavitzkyGolayFiltering(yValues, SmoothResultX, NrPointsLeft, NrPointsRight, DerivativeOrder, PolynomialOrder);
                }
            }
            catch (Exception ex)
            {
                // A failure is recorded as an error entry instead of propagating. Outputs not yet
                // assigned keep their previous values, and the drawable below is still built.
                ResultInfo ri = new ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, ex.Message, this);
                ResultInfo.Add(ri);
            }

            // The abscissa list is sized by InputX.Count, which is the element count before the
            // OfType filtering.
            PlotSmoothed = new ResultFreeDraw(SmoothResultX, SmoothResultY, SignalGenerator.GetAbscissaList(InputX.Count, 0.0d, 0.0d));

            // Only the first data provider of InputY is used for relabelling.
            ICommandParameter dataProviderParameter = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputY"]).FirstOrDefault();
            RenameParameters(dataProviderParameter);
        }

        /// <summary>
        /// Detaches from the destination command and restores the default labels before the base
        /// reset.
        /// </summary>
        protected override void OnReset()
        {
            RemoveDestination();
            base.OnReset();
        }

        /// <summary>
        /// Relabels inputs and outputs after their sources only when Y comes from another command.
        /// If the Y source is labelled Pressure, InputY becomes "Input Pressure" and SmoothResultY
        /// becomes "Smoothed Pressure" and takes the source's unit. If there is no X provider, the
        /// X labels revert to the resource texts and the X unit is emptied.
        /// </summary>
        private void RenameParameters(ICommandParameter sourceParameterY)
        {
            var source = sourceParameterY != null ? sourceParameterY.Parent : null;
            if (source != null && source != this)
            {
                CommandParameters13["InputY"].Text = "Input " + sourceParameterY.Text;

                CommandParameters13["SmoothResultY"].Text = "Smoothed " + sourceParameterY.Text;
                CommandParameters13["SmoothResultY"].Unit = sourceParameterY.Unit;
                
                ICommandParameter sourceParameterX = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputX"]).FirstOrDefault();
                
                CommandParameters13["InputX"].Text = sourceParameterX != null ? "Input " + sourceParameterX.Text : Resource.InputX;
                CommandParameters13["SmoothResultX"].Text = sourceParameterX != null ? sourceParameterX.Text : Resource.ResultX;
                CommandParameters13["SmoothResultX"].Unit = sourceParameterX != null ? sourceParameterX.Unit : string.Empty;
            }
        }
        
        /// <summary>
        /// Can be called repeatedly. With no destination it only resets the labels and units to
        /// their defaults.
        /// </summary>
        public void RemoveDestination()
        {
            // Removes only the parameters that this command added dynamically to the destination.
            if (DestinationCommand != null)
                DestinationCommand.CommandParameters13.RemoveDynamic(this);
            DestinationCommand = null;

            CommandParameters13["SmoothResultX"].Text = Resource.ResultX;
            CommandParameters13["SmoothResultX"].Unit = string.Empty;
            
            CommandParameters13["InputX"].Text = Resource.InputX;
            CommandParameters13["InputY"].Text = Resource.InputY;
            CommandParameters13["SmoothResultY"].Text = Resource.MathSmoothSavitzkyGolay_SmoothResultY;
            CommandParameters13["SmoothResultY"].Unit = string.Empty;
        }

        /// <summary>
        /// Registers SmoothResultY as a dynamic parameter on the data parent of the Y source. If Y
        /// has no source outside this command, it detaches instead.
        /// </summary>
        public void AddDestination()
        {
            var sourceParameterY = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputY"]).FirstOrDefault();
            var source = sourceParameterY != null ? sourceParameterY.Parent : null;
            if (source != null && source != this)
            {
                RenameParameters(sourceParameterY);

                IExecCommand destination = (IExecCommand)CommandModel.FindDataParent(source, sourceParameterY);
                DestinationCommand = destination;
                // add parameter of this to destination:
                var rangeParameter = CommandParameters13["SmoothResultY"];
                // deletes only dynamically added parameters of this command:
                var parameterList = DestinationCommand.CommandParameters13.RemoveDynamic(this);
                // The list returned by the removal is reused, and SmoothResultY is added only if
                // it is missing, so repeated calls register it once.
                if (!parameterList.Contains(rangeParameter))
                    parameterList.Add(rangeParameter);
                DestinationCommand.CommandParameters13.AddDynamic(this, parameterList);
            }
            else // no source command found from which data are read -> remove this
                RemoveDestination();
        }
        #endregion

        #region properties

        public override IExecCommand Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                // Only a real change triggers the detach and reattach. The old destination is
                // detached first, and AddDestination runs after the new parent is in place so its
                // lookups run with the new parent.
                if (Parent != value)
                {
                    RemoveDestination();
                    base.Parent = value;
                    AddDestination();
                }
            }
        }

        /// <summary>
        ///  Destinatin command that contains the dynamic parameter of this command.
        /// </summary>
        public IExecCommand DestinationCommand { get; private set; }

        [Description("InputX")]
        [Category("Data")]
        public IList InputX
        {
          // Parameters here are looked up by name, so the constructor's Add order does not matter
          // to these accessors.
          get { return CommandParameters13["InputX"].Parameter.Value as IList; }
          set { CommandParameters13["InputX"].Parameter.Value = value; }
        }

        [Description("InputY")]
        [Category("Data")]
        public IList InputY
        {
          get { return CommandParameters13["InputY"].Parameter.Value as IList; }
          set { CommandParameters13["InputY"].Parameter.Value = value; }
        }

        [Description("Order of differentation.")]
        [Category("Configuration")]
        public int DerivativeOrder
        {
            get { return CommandParameters13["DerivativeOrder"].Parameter.ValueAsInt; }
            set { CommandParameters13["DerivativeOrder"].Parameter.ValueAsInt = value; }
        }

        [Description("Polynomial order.")]
        [Category("Configuration")]
        public int PolynomialOrder
        {
            get { return CommandParameters13["PolynomialOrder"].Parameter.ValueAsInt; }
            set { CommandParameters13["PolynomialOrder"].Parameter.ValueAsInt = value; }
        }

        [Description("Number of points on the left to use for convolution.")]
        [Category("Configuration")]
        public int NrPointsLeft
        {
            // Changing a count directly does not update SGLevel, so the level may no longer
            // describe the window sizes.
            get { return CommandParameters13["NrPointsLeft"].Parameter.ValueAsInt; }
            set { CommandParameters13["NrPointsLeft"].Parameter.ValueAsInt = value; }
        }

        [Description("Number of points on the right to use for convolution.")]
        [Category("Configuration")]
        public int NrPointsRight
        {
            get { return CommandParameters13["NrPointsRight"].Parameter.ValueAsInt; }
            set { CommandParameters13["NrPointsRight"].Parameter.ValueAsInt = value; }
        }

        [Description("Perform spike rejection filtering first before SG-smoothing.")]
        [Category("Configuration")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool SpikeRejection
        {
          get { return CommandParameters13["SpikeRejection"].Parameter.ValueAsBoolean; }
          set { CommandParameters13["SpikeRejection"].Parameter.ValueAsBoolean = value; }
        }

        /// <summary>
        /// Adds the resource display labels for each level on top of the entries that the base
        /// dictionary returns.
        /// </summary>
        public class SGLevelTypeConverter : EnumTypeConverter<SavitzkyGolayLevel> 
        {
            protected override Dictionary<String, SavitzkyGolayLevel> GetDictionary()
            {
                var dict = base.GetDictionary();

                dict.Add(Resource.None , SavitzkyGolayLevel.None);
                dict.Add(Resource.Level1 , SavitzkyGolayLevel.Level1);
                dict.Add(Resource.Level2 , SavitzkyGolayLevel.Level2);
                dict.Add(Resource.Level3 , SavitzkyGolayLevel.Level3);
                dict.Add(Resource.Level4 , SavitzkyGolayLevel.Level4);
                dict.Add(Resource.UserDefined , SavitzkyGolayLevel.UserDefined);

                return dict;
            }
        }


        /// <summary>
        /// Savitzky Golay filtering level, which defines number of weighded moving average points.
        /// </summary>
        [Description("Savitzky Golay Filtering Level, which defines number of weighed moving average points.")]
        [Category("Configuration")]
        public SavitzkyGolayLevel SGLevel
        {
            // Stored as the enum's integer value, so the getter casts the number back.
            get { return (SavitzkyGolayLevel)CommandParameters13["SGLevel"].Parameter.ValueAsInt; }
            set 
            {  
                CommandParameters13["SGLevel"].Parameter.ValueAsInt = (int)value;
                // The preset is applied on every set, so choosing Level3 overwrites both counts
                // with 7, while UserDefined keeps the current counts.
                SetNrPointsLeftAndRight(value);
            }
        }

        /// <summary>
        /// Presets give symmetric windows of 0, 2, 4, 7 or 11 points per side for None through
        /// Level4. Apart from None, this makes 5, 9, 15 or 23 points in total.
        /// </summary>
        private void SetNrPointsLeftAndRight(SavitzkyGolayLevel level)
        {
            switch (level)
            {
                case SavitzkyGolayLevel.None:
                    NrPointsLeft = NrPointsRight = 0;
                    break;
                case SavitzkyGolayLevel.Level1:
                    NrPointsLeft = NrPointsRight = 2;
                    break;
                case SavitzkyGolayLevel.Level2:
                    NrPointsLeft = NrPointsRight = 4;
                    break;
                case SavitzkyGolayLevel.Level3:
                    NrPointsLeft = NrPointsRight = 7;
                    break;
                case SavitzkyGolayLevel.Level4:
                    NrPointsLeft = NrPointsRight = 11;
                    break;
                case SavitzkyGolayLevel.UserDefined:
                    break;
            }
        }

        [Description("ResultX")]
        [Category("Data")]
        public List<double> SmoothResultX
        {
          // The as cast yields null if the stored value is not a List<double>.
          get { return CommandParameters13["SmoothResultX"].Parameter.Value as List<double>; }
          set { CommandParameters13["SmoothResultX"].Parameter.Value = value; }
        }

        [Description("ResultY")]
        [Category("Data")]
        public List<double> SmoothResultY
        {
          get { return CommandParameters13["SmoothResultY"].Parameter.Value as List<double>; }
          set { CommandParameters13["SmoothResultY"].Parameter.Value = value; }
        }

        [Description("Smoothed drawable.")]
        [Category("Graphical result")]
        public ResultFreeDraw PlotSmoothed
        {
          get { return (ResultFreeDraw)CommandParameters13["PlotSmoothed"].Value; } 
          set { CommandParameters13["PlotSmoothed"].Value = value; }
        }
        #endregion

        #region IExecCommand Members

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Math; }
        }

        #endregion

        #region IResultInfo Members

        public List<ResultInfo> ResultInfo
        {
            get { return _resultInfo; }
            private set { _resultInfo = value; }
        }

        #endregion

        #region IEdit Members

        /// <summary>
        /// Returns a new editor bound to this command on each call.
        /// </summary>
        public IAnalysisEditor GetAnalysisEditor()
        {
            return new MathSmoothSGEditorControl(this);
        }

        #endregion

        /// <summary>
        /// The simulator validates input linking and the derivative and polynomial orders for this
        /// instance.
        /// </summary>
        public override SimulatorBase GetSimulator()
        {
            return new MathSmoothSGSimulator(this);
        }

        #region ParameterNames

        /// <summary>
        /// Name for all parameters of the command.
        /// </summary>
        public class ParameterNames
        {
            public const string InputX = "InputX";
            public const string InputY = "InputY";
            public const string DerivativeOrder = "DerivativeOrder";
            public const string PolynomialOrder = "PolynomialOrder";
            public const string NrPointsLeft = "NrPointsLeft";
            public const string NrPointsRight = "NrPointsRight";
            public const string SGLevel = "SGLevel";
            public const string SpikeRejection = "SpikeRejection";
            public const string SmoothResultX = "SmoothResultX";
            public const string SmoothResultY = "SmoothResultY";
            public const string InputHPropertyBufferCollection = "InputHPropertyBufferCollection"; 
            public const string PlotSmoothed = "PlotSmoothed";
        }

        #endregion

        #region smooth level definition
        /// <summary>
        /// standard number of points for Savitzky Golay filtering level.
        /// Lower number creates less smooth datapoints, 
        /// larger number creates smoother datapoints
        /// </summary>
        [TypeConverter(typeof(SGLevelTypeConverter))]
        public enum SavitzkyGolayLevel
        {
            /// <summary>
            /// SGLevel stores these numbers, so changing them changes which level a stored value
            /// refers to.
            /// </summary>
            None = 0,
            Level1 = 1,
            Level2 = 2,
            Level3 = 3,
            Level4 = 4,
            UserDefined = 5
        }

        #endregion
    }
}
