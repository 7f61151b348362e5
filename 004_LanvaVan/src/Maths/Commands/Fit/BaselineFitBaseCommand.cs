/*
 * Abstract base for a command that fits a function through user-chosen points on an X/Y signal and
 * subtracts the fit as a baseline. Points are read from numbered "X n"/"Y n" parameters. OnStart
 * can snap each point to the nearest dataset coordinate and hands the resulting positions to the
 * FunctionBase. On a successful fit it writes the coefficients into dynamic parameters and fills
 * FittedY, CorrectedY and ResultX. The command also publishes its CorrectedY parameter as a
 * dynamic parameter on a destination command, found from the InputY data provider, and relabels
 * its inputs and outputs after that provider; RemoveDestination undoes this on reset and whenever
 * Parent changes. Subclasses only supply the coefficient count that sizes the dynamic result
 * parameters.
 */
namespace LanvaVan.Maths.Commands.Fit
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using System.Drawing.Design;

    using LanvaVan.Maths.CurveFitting;
    using LanvaVan.Maths.Generators;
    using LanvaVan.Properties;
    using LanvaVan.Utils;
    using LanvaVan.Utils.General;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Simulation;

    /// <summary>
    /// Serializable, so the point lists and selections are stored with the command; MovingPoint is
    /// not stored, and Repair re-adds the numbered X/Y parameters after deserialization.
    /// </summary>
    [Serializable]
    public abstract class BaselineFitBaseCommand : ExecCommandBase, IRerunableExecCommand
    {
        /// <summary>
        /// Points manually selected in the monitor control or "SelectedPoints" command parameter 
        /// </summary>
        private List<XYPosition> _selectedPoints = new List<XYPosition>();
        
        /// <summary>
        /// Dictionary of point selection types
        /// </summary>
        private Dictionary<XYPosition, PointSelection> _pointSelections = new Dictionary<XYPosition, PointSelection>();
        
        /// <summary>
        /// Dictionary of result points
        /// key = Selected point
        /// value = result point on dataset
        /// </summary>
        private Dictionary<XYPosition, ResultPoint> _resultPoints = new Dictionary<XYPosition, ResultPoint>();
        
        /// <summary>
        /// The moving point
        /// </summary>
        [NonSerialized]
        private XYPosition _movingPoint = XYPosition.NaN;

        /// <summary>
        /// Every fixed parameter is registered before Fitting is assigned, because the Fitting
        /// setter stores into the Function parameter registered here. Defaults are 100 plot steps,
        /// SnapToDataset and 5 significant digits.
        /// </summary>
        public BaselineFitBaseCommand(FunctionBase fitting)
        {
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputX, "InputX", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputY, "InputY", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Function, "Fitting", new ParameterObject(null), IParameterDirection.Out));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.NumberOfSteps, "NumberOfSteps", new ParameterObject(100), IParameterDirection.Out));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.UserDefinedPoints, "SelectedPoints", new ParameterObject(new List<ResultPoint>()), IParameterDirection.In, ParameterType.Drawable));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PlotFunction, "PlotFunction", new ParameterObject(null), IParameterDirection.Out, ParameterType.Drawable));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.FunctionDescription, "FunctionDescription", new ParameterObject(string.Empty), IParameterDirection.Out, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PointSelectionStyle, "PointSelectionStyle", new ParameterObject(PointSelection.SnapToDataset), IParameterDirection.In));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfSignificants, "NrOfSignificants", new ParameterObject(5), IParameterDirection.In, ParameterType.None)); 
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.ResultX, "ResultX", new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.CorrectedY, "CorrectedY", new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.FittedY, "FittedY", new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));

            this.Fitting = fitting;

            this.CommandParameters13[ParameterNames.InputX].CopyUnitWhenLinking = true;
            this.CommandParameters13[ParameterNames.InputY].CopyUnitWhenLinking = true;

            this.CommandParameters13.SetParent(this);
        }

        public override EnumCommandType Type
        {
            get
            {
                return EnumCommandType.Math;
            }
        }

        /// <summary>
        /// Coefficient count the fitted function needs; UpdateDynamicCommandParameters grows or
        /// trims the dynamic result parameters to exactly this number.
        /// </summary>
        protected abstract int DetermineNumberOfCoefficients();

        #region Input parameters

        /// <summary>
        /// Gets or sets the fitting function.
        /// </summary>
        /// <value>
        /// The fitting.
        /// </value>
        public FunctionBase Fitting
        {
            get
            {
                return (FunctionBase)this.CommandParameters13[ParameterNames.Function].Value;
            }

            set
            {
                this.CommandParameters13[ParameterNames.Function].Value = value;
            }
        }

        /// <summary>
        /// Number of samples used for the plotted curve, copied into PlotFunction.InputCount by
        /// OnStart; it has no effect on FittedY, which is evaluated at every InputX value.
        /// </summary>
        public int NumberOfSteps
        {
            get
            {
                return (int)this.CommandParameters13[ParameterNames.NumberOfSteps].Value;
            }

            set
            {
                this.CommandParameters13[ParameterNames.NumberOfSteps].Value = value;
            }
        }

        /// <summary>
        /// OnStart rebuilds this live list from the numbered X/Y parameters on each run, so changes
        /// made only to this list are replaced on the next start.
        /// </summary>
        [Editor(typeof(XYPositionEditorEx), typeof(UITypeEditor))]
        public List<XYPosition> SelectedPoints
        {
            get
            {
                return this._selectedPoints;
            }
        }

        /// <summary>
        /// Maps each selected point to its placement: SnapToDataset moves it to the closest input
        /// coordinate, other values use it as given. OnStart clears and refills it with
        /// PointSelectionStyle for every point, and its count decides how many X/Y parameter pairs
        /// OnStart reads.
        /// </summary>
        public Dictionary<XYPosition, PointSelection> PointSelections
        {
            get
            {
                return this._pointSelections;
            }
            set
            {
                this._pointSelections = value;
            }
        }

        /// <summary>
        /// Maps a selection key, taken before snapping, to the ResultPoint drawn for it; FindPoint
        /// uses it to go from a drawn point back to that key. Only selections that produced a new
        /// drawn point get an entry.
        /// </summary>
        public Dictionary<XYPosition, ResultPoint> ResultPoints
        {
            get
            {
                return this._resultPoints;
            }
            set
            {
                this._resultPoints = value;
            }
        }

        /// <summary>
        /// Drawn points, one per distinct fitted position; their positions are exactly the data
        /// handed to the fitting function.
        /// </summary>
        [Category("Graphical result")]
        public List<ResultPoint> UserDefinedPoints
        {
            get
            {
                return (List<ResultPoint>)this.CommandParameters13[ParameterNames.UserDefinedPoints].Value;
            }

            private set
            {
                this.CommandParameters13[ParameterNames.UserDefinedPoints].Value = value;
            }
        }

        /// <summary>
        /// Curve sampled over the plot range with NumberOfSteps points; null after Clear, and it
        /// stays null when validation or fitting fails.
        /// </summary>
        [Category("Graphical result")]
        public ResultFunction<double> PlotFunction
        {
            get 
            { 
                return (ResultFunction<double>)this.CommandParameters13[ParameterNames.PlotFunction].Value; 
            }

            set 
            { 
                this.CommandParameters13[ParameterNames.PlotFunction].Value = value; 
            }
        }

        /// <summary>
        /// Text of the fitted function at NrOfSignificants digits; empty after Clear and after a
        /// failed fit.
        /// </summary>
        [Category("Result")]
        public string FunctionDescription
        {
            get 
            { 
                return this.CommandParameters13[ParameterNames.FunctionDescription].ValueAsString; 
            }
            
            set 
            { 
                this.CommandParameters13[ParameterNames.FunctionDescription].Value = value; 
            }
        }

        /// <summary>
        /// Replaced by the converted InputX list on a successful fit, while FittedY and CorrectedY
        /// are cleared and refilled in place.
        /// </summary>
        [Category("Result")]
        public List<double> ResultX
        {
            get
            {
                return this.CommandParameters13[ParameterNames.ResultX].Value as List<double>;
            }

            set
            {
                this.CommandParameters13[ParameterNames.ResultX].Value = value;
            }
        }

        [Category("Result")]
        public List<double> FittedY
        {
            get
            {
                return this.CommandParameters13[ParameterNames.FittedY].Value as List<double>;
            }

            set
            {
                this.CommandParameters13[ParameterNames.FittedY].Value = value;
            }
        }

        [Category("Result")]
        public List<double> CorrectedY
        {
            get
            {
                return this.CommandParameters13[ParameterNames.CorrectedY].Value as List<double>;
            }

            set
            {
                this.CommandParameters13[ParameterNames.CorrectedY].Value = value;
            }
        }

        /// <summary>
        /// Non-generic list so any linked signal can be bound; SignalGenerator.ConvertToListDoubles
        /// converts it before it is used in the fit.
        /// </summary>
        [Category("Data")]
        public System.Collections.IList InputX
        {
            get { return (System.Collections.IList)this.CommandParameters13[ParameterNames.InputX].Value; }
            set { this.CommandParameters13[ParameterNames.InputX].Value = value; }
        }

        [Category("Data")]
        public System.Collections.IList InputY
        {
            get
            {
                return (System.Collections.IList) this.CommandParameters13[ParameterNames.InputY].Value;
            }

            set
            {
                this.CommandParameters13[ParameterNames.InputY].Value = value;
            }
        }

        /// <summary>
        /// Applied to every point whenever OnStart or Repair rebuilds PointSelections; individual
        /// points cannot keep a different style across a run.
        /// </summary>
        [Category("Configuration"), DisplayName("Point selection style")]
        public PointSelection PointSelectionStyle
        {
            get
            {
                return (PointSelection)(this.CommandParameters13[ParameterNames.PointSelectionStyle].Value);
            }

            set
            {
                this.CommandParameters13[ParameterNames.PointSelectionStyle].Value = value;
            }
        }

        /// <summary>
        /// Significant digits used for the moving point's label and for FunctionDescription.
        /// </summary>
        [Category("Configuration")]
        public int NrOfSignificants
        {
            get 
            { 
                return this.CommandParameters13[ParameterNames.NrOfSignificants].ValueAsInt; 
            }
            
            set 
            { 
                this.CommandParameters13[ParameterNames.NrOfSignificants].Value = value;
            }
        }

        /// <summary>
        /// Point currently being moved; not serialized. When a selection key or its snapped
        /// position equals it, OnStart labels that drawn point with its rounded coordinates.
        /// </summary>
        [Browsable(false)]
        public XYPosition MovingPoint
        {
            get
            {
                return this._movingPoint;
            }

            set
            {
                this._movingPoint = value;
            }
        }
        #endregion

        #region Methods
        protected override void OnStart(object[] args)
        {
            base.OnStart(args);
            ICommandParameter par;

            // With no fitting function nothing is computed, but the parameter labels are still
            // renamed at the end.
            if (this.Fitting != null)
            {
                // Clearing first matters: ResultPoints.Add below would throw on a key left over
                // from the previous run.
                this.Clear(); // same like OnReset 
                // The count is taken before SelectedPoints is rebuilt, so only the first
                // PointSelections.Count X/Y pairs are read and any extra pairs are ignored.
                int size = this.PointSelections.Count;
                this.SelectedPoints.Clear();
                for (int i = 1; i <= size; i++)
                {
                    string nameX = "X " + i;
                    string nameY = "Y " + i;

                    // A pair whose lookup or conversion throws one of the caught exception types
                    // is skipped, and later pairs still load.
                    try
                    {
                        ICommandParameter paramX = this.CommandParameters13[nameX];
                        ICommandParameter paramY = this.CommandParameters13[nameY];
                        XYPosition point = new XYPosition(-1, paramX.ValueAsDouble, paramY.ValueAsDouble);
                        this.SelectedPoints.Add(point);
                    }
                    catch (ArgumentException) { }
                    catch (FormatException) { }
                    catch (InvalidCastException) { }
                    catch (OverflowException) { }
                }

                // Every point gets the current PointSelectionStyle; a point listed twice keeps a
                // single entry.
                this.PointSelections.Clear();
                foreach (XYPosition point in this.SelectedPoints)
                {
                    if (this.PointSelections.ContainsKey(point) == false)
                    {
                        this.PointSelections.Add(point, this.PointSelectionStyle);
                    }
                }

                List<XYPosition> userPositions = new List<XYPosition>();
                foreach (KeyValuePair<XYPosition, PointSelection> item in this.PointSelections)
                {
                    XYPosition position = item.Key;
                    
                    // Only the drawn position is snapped; the raw selection stays the key, so
                    // ResultPoints and FindPoint can map the drawn point back to what was entered.
                    if (item.Value == PointSelection.SnapToDataset)
                    {
                        position = Trigonometry.FindClosestCoordinates(this.InputX, this.InputY, item.Key);
                    }

                    // If a drawn point already sits at this position, for instance when two
                    // selections snap to the same data point, the key is marked and no second
                    // point is drawn, so each position enters the fit once.
                    foreach (ResultPoint point in this.UserDefinedPoints)
                    {
                        if (point.Point.XYPosition.Equals(position))
                        {
                            userPositions.Add(item.Key);
                        }
                    }

                    if (userPositions.Contains(item.Key) == false)
                    {
                        ResultPoint user = new ResultPoint(position);

                        // The label shows the drawn position, with both coordinates passed through
                        // Round.RoundSignificant at NrOfSignificants digits and joined by a comma.
                        if (item.Key.Equals(this.MovingPoint) || position.Equals(this.MovingPoint))
                        {
                            user.Label = string.Format("{0},{1}", Round.RoundSignificant(position.X, NrOfSignificants), Round.RoundSignificant(position.Y, NrOfSignificants));
                            user.Appearance = PointAppearance.ArrowTextVisibleText;
                        }

                        this.UserDefinedPoints.Add(user);
                        this.ResultPoints.Add(item.Key, user);
                    }

                    foreach (ResultPoint point in this.UserDefinedPoints)
                    {
                        if (point.Point.XYPosition.Equals(position))
                        {
                            if (point.Point.XYPosition.Equals(MovingPoint))
                            {
                                userPositions.Remove(item.Key);
                                break;
                            }
                        }
                    }
                }

                // The fit receives the drawn positions, not the raw selections, so snapping
                // affects the result.
                List<XYPosition> userPoses = new List<XYPosition>();
                foreach (var point in this.UserDefinedPoints)
                {
                    userPoses.Add(point.Point.XYPosition);
                }
                // When validation rejects the points or the fit fails, nothing further is written
                // and the outputs cleared above stay empty.
                if (this.Fitting.SetAndValidateFittingData(userPoses))
                {
                    this.Fitting.DetermineFunction();
                    if (this.Fitting.FittingSuccessful)
                    {
                        // Coefficients have to be exist
                        for (int i = 0; i < this.Fitting.Function.Coefficients.Count; i++)
                        {
                            // Coefficient i goes into the dynamic parameter named for column i; a
                            // coefficient with no matching parameter, which
                            // UpdateDynamicCommandParameters creates, is dropped.
                            string name = Excel.GetColumnName(i);
                            if (this.CommandParameters13.Contains(name))
                            {
                                this.CommandParameters13[name].Value = this.Fitting.Function.Coefficients[i];
                            }
                        }

                        double start, end;

                        // The plot spans the InputX minimum to maximum by default; a function
                        // whose domain is a DomainRange overrides this with that domain's start
                        // and end.
                        Statistics.GetMinMax(this.InputX, out start, out end);

                        PlotFunction = new ResultFunction<double>(Fitting.Function);
                        (PlotFunction as ResultFunction<double>).InputCount = NumberOfSteps;
                        (PlotFunction as ResultFunction<double>).InputStart = start;
                        (PlotFunction as ResultFunction<double>).InputEnd = end;

                        if (this.Fitting.Function is LanvaVan.Maths.Functions.IDomainSupport<double>)
                        {
                            LanvaVan.Maths.Functions.IDomain<double> domain = ((LanvaVan.Maths.Functions.IDomainSupport<double>)this.Fitting.Function).Domain;

                            if (domain is LanvaVan.Maths.Functions.DomainRange<double>)
                            {
                                //use Domain (Start, End) instead of Min, Max
                                LanvaVan.Maths.Functions.DomainRange<double> dr = domain as LanvaVan.Maths.Functions.DomainRange<double>;
                                (PlotFunction as ResultFunction<double>).InputStart = dr.Start;
                                (PlotFunction as ResultFunction<double>).InputEnd = dr.End;
                            }
                        }
                        FunctionDescription = PlotFunction.Function.ToString(NrOfSignificants);

                        //Xvalues
                        List<double> xs = SignalGenerator.ConvertToListDoubles(this.InputX);

                        List<double> ys = SignalGenerator.ConvertToListDoubles(this.InputY);

                        // FittedY holds the function evaluated at every InputX value, so its
                        // length equals the InputX count.
                        FittedY.AddRange(PlotFunction.Function.Values(xs));

                        // The loop runs over InputY, so InputX must be at least as long as InputY;
                        // each corrected value is input minus fit, e.g. y 10.0 with a fitted 7.5
                        // gives 2.5.
                        for (int i = 0; i < this.InputY.Count; i++)
                        {
                            double y = ys[i] - FittedY[i];
                            CorrectedY.Add(y);
                            
                        }

                        ResultX = xs;
                    }
                }

            }

            // Runs whether or not a fit happened, so the labels follow the current InputY
            // provider.
            par = CommandModel.FindAllDataProviderCommandParameters(this, this.CommandParameters13[ParameterNames.InputY]).FirstOrDefault();
            this.RenameParameters(par);
        }

        /// <summary>
        /// Published parameters are withdrawn and default labels restored before the base reset
        /// runs.
        /// </summary>
        protected override void OnReset()
        {
            this.RemoveDestination(); // All parameters which was added dynamically from destination command will be removed
            base.OnReset();
        }

        /// <summary>
        /// Relabels only when InputY is fed by another command; otherwise the labels are left as
        /// they are. For example, a source parameter titled Current gives Input Current, Baseline
        /// corrected Current and Fitted Current, and CorrectedY takes its unit. X labels follow the
        /// InputX provider, or fall back to the resource defaults when there is none.
        /// </summary>
        private void RenameParameters(ICommandParameter sourceParameterY)
        {
            IExecCommand source = sourceParameterY == null ? null : sourceParameterY.Parent;

            // when source command is not this command then destination exist
            if (source != null && source != this)
            {
                this.CommandParameters13[ParameterNames.InputY].Text = "Input " + sourceParameterY.Text;
                this.CommandParameters13[ParameterNames.CorrectedY].Text = "Baseline corrected " + sourceParameterY.Text;
                this.CommandParameters13[ParameterNames.FittedY].Text = "Fitted " + sourceParameterY.Text;
                this.CommandParameters13[ParameterNames.CorrectedY].Unit = sourceParameterY.Unit;

                ICommandParameter par = CommandModel.FindAllDataProviderCommandParameters(this, this.CommandParameters13[ParameterNames.InputX]).FirstOrDefault();
                this.CommandParameters13[ParameterNames.InputX].Text = par == null ? Resource.InputX : "Input " + par.Text;
                this.CommandParameters13[ParameterNames.ResultX].Text = par == null ? Resource.ResultX : par.Text;
                this.CommandParameters13[ParameterNames.ResultX].Unit = par == null ? string.Empty : par.Unit;
            }
        }

        /// <summary>
        /// Resets all parameters which was connected before
        /// </summary>
        public void RemoveDestination()
        {
            // for each parameter name in param list of base class remove parameter from destination param list
            if (this.DestinationCommand != null)
            {
                // Takes this command's dynamic parameters off the destination's parameter list.
                this.DestinationCommand.CommandParameters13.RemoveDynamic(this);
            }

            // Default labels and empty units are restored, so nothing named after the previous
            // source remains.
            this.DestinationCommand = null;
            this.CommandParameters13[ParameterNames.ResultX].Text = Resource.ResultX;
            this.CommandParameters13[ParameterNames.ResultX].Unit = string.Empty;
            this.CommandParameters13[ParameterNames.InputX].Text = Resource.InputX;

            this.CommandParameters13[ParameterNames.InputY].Text = Resource.InputY;
            this.CommandParameters13[ParameterNames.FittedY].Text = Resource.FittedY;
            this.CommandParameters13[ParameterNames.CorrectedY].Text = Resource.BaselineFitCommand_CorrectedY;
            this.CommandParameters13[ParameterNames.CorrectedY].Unit = string.Empty;
        }

        /// <summary>
        /// Adds named parameters to next node
        /// </summary>
        public void AddDestination()
        {
            // The destination is derived from the InputY data provider; without an external
            // provider the command publishes nothing and returns to its default labels.
            ICommandParameter par = CommandModel.FindAllDataProviderCommandParameters(this, this.CommandParameters13[ParameterNames.InputY]).FirstOrDefault();
            IExecCommand source = par == null ? null : par.Parent;

            if (source == null || source == this) // no source @ reset
            {
                this.RemoveDestination();
                return;
            }

            this.RenameParameters(par);

            ICommand dest = CommandModel.FindDataParent(source, par);
            this.DestinationCommand = (IExecCommand)dest;

            ICommandParameter corr = this.CommandParameters13[ParameterNames.CorrectedY];
            // This command's current dynamic set is taken off the destination, CorrectedY is added
            // once, and the set is registered again, so repeated calls do not duplicate it.
            CommandParameters13 d = this.DestinationCommand.CommandParameters13.RemoveDynamic(this);
            if (d.Contains(corr) == false)
            {
                d.Add(corr); // use override from Hashtable
            }
            this.DestinationCommand.CommandParameters13.AddDynamic(this, d);
        }

        #region Parent

        /// <summary>
        /// Gets or sets the command parent. Override for resetting
        /// old parameters and set new.
        /// </summary>
        public override IExecCommand Parent
        {
            get
            {
                return base.Parent;
            }

            set
            {
                // Setting the same parent does nothing. Otherwise parameters are withdrawn from
                // the old destination before the parent changes, and the destination is looked up
                // again once the new parent is set.
                if (this.Parent != value)
                {
                    this.RemoveDestination();
                    base.Parent = value;
                    this.AddDestination();
                }
            }
        }

        /// <summary>
        /// Gets the target.
        /// </summary>
        public IExecCommand DestinationCommand { get; private set; }

        #endregion

        /// <summary>
        /// Clears all fitting parameters which was previously determined.
        /// </summary>
        private void Clear()
        {
            this.ResultPoints.Clear();
            this.UserDefinedPoints.Clear();
            this.FittedY.Clear();
            this.CorrectedY.Clear();
            this.FunctionDescription = string.Empty;
            this.PlotFunction = null;

            // Coefficient values go back to 0.0; CorrectedY, which can sit in the same dynamic
            // set, is skipped so its list value is kept.
            foreach (ICommandParameter par in this.CommandParameters13.GetDynamic(this))
            {
                if (par != this.CommandParameters13[ParameterNames.CorrectedY])
                {
                    par.Value = 0.0;
                }
            }
        }

        /// <summary>
        /// Matches X and then Y with exact Equals and no tolerance, so callers must pass a drawn
        /// point's coordinates exactly. Returns the selection key, which for a snapped point
        /// differs from (x, y), or XYPosition.NaN when no drawn point matches or it has no
        /// ResultPoints entry.
        /// </summary>
        public XYPosition FindPoint(double x, double y)
        {
            foreach (ResultPoint p in UserDefinedPoints)
            {
                XYZPosition p1 = p.Point;
                XYPosition p2 = p1.XYPosition;

                if (p2.X.Equals(x))
                {
                    p1 = p.Point;
                    p2 = p1.XYPosition;
                    if (p2.Y.Equals(y))
                    {
                        foreach (KeyValuePair<XYPosition, ResultPoint> item in ResultPoints.ToList())
                        {
                            if (item.Value.Equals(p))
                            {
                                return item.Key;
                            }
                        }
                    }
                }
            }

            return XYPosition.NaN;
        }

        /// <summary>
        /// Existing X/Y pairs must be removed first, because AddXandYParameters never overwrites a
        /// name that already exists; the new points are renumbered from 1 in enumeration order.
        /// </summary>
        public void UpdateXandYCommandParameters(IEnumerable<XYPosition> points)
        {
            foreach (ICommandParameter item in this.CommandParameters13.Where(p => p.Name.StartsWith("X ") || p.Name.StartsWith("Y ")).ToList())
            {
                this.CommandParameters13.Remove(item);
            }

            this.AddXandYParameters(points);
        }

        public void UpdateDynamicCommandParameters()
        {
            // save
            ICommandParameter currentY = this.CommandParameters13[ParameterNames.CorrectedY];
            // Works on this command's dynamic set after taking it off, and registers it again at
            // the end.
            CommandParameters13 cpp = this.CommandParameters13.RemoveDynamic(this);

            // CorrectedY is set aside so it is neither counted as a coefficient nor trimmed, and
            // it is re-added last.
            bool containsY = cpp.Contains(currentY);
            if (containsY)
            {
                cpp.Remove(currentY);
            }

            int numberOfCoefficients = this.DetermineNumberOfCoefficients();

            // Surplus coefficients are dropped from the end, which keeps the lowest-indexed names.
            while (cpp.Count > numberOfCoefficients)
            {
                cpp.RemoveAt(cpp.Count - 1);
            }

            // New coefficients are named by their index, the names OnStart writes to; e.g. growing
            // from 2 to 4 adds the names for indices 2 and 3, each starting at 0.0.
            while (cpp.Count < numberOfCoefficients)
            {
                string colName = Excel.GetColumnName(cpp.Count);
                CommandParameter c = new CommandParameter(colName, string.Empty, new ParameterObject(0.0), IParameterDirection.Out, ParameterType.Result | ParameterType.Dynamic);

                cpp.Add(c);
            }

            // reset
            if (containsY)
            {
                cpp.Add(currentY);
            }

            this.CommandParameters13.AddDynamic(this, cpp);
        }

        [OnDeserialized]
        private void Repair(StreamingContext context)
        {
            // When no selections were stored, they are rebuilt from SelectedPoints with the
            // current style, with one entry per distinct point.
            if (this.PointSelections.Count == 0)
            {
                Dictionary<XYPosition, PointSelection> sel = new Dictionary<XYPosition, PointSelection>(this.SelectedPoints.Count);
                foreach (XYPosition point in this.SelectedPoints)
                {
                    if (sel.ContainsKey(point) == false)
                    {
                        sel.Add(point, this.PointSelectionStyle);
                    }
                }

                this.PointSelections = sel;
            }

            // The X/Y parameters are re-added from the selection keys; names that already exist
            // keep their values.
            this.AddXandYParameters(PointSelections.Keys);
        }

        /// <summary>
        /// Numbers the pairs from 1 in the enumeration order of points, e.g. three points give X
        /// 1/Y 1 through X 3/Y 3. A name that already exists is left with its old value, so this
        /// never updates an existing pair.
        /// </summary>
        public void AddXandYParameters(IEnumerable<XYPosition> points)
        {
            int count = 1;

            foreach (XYPosition position in points)
            {
                string nameX = "X " + count;
                if (!this.CommandParameters13.Contains(nameX))
                {
                    this.CommandParameters13.Add(new CommandParameter(this, nameX, nameX, new ParameterObject(position.X), IParameterDirection.In, string.Empty, ParameterType.Signal));
                }

                string nameY = "Y " + count;
                if (!this.CommandParameters13.Contains(nameY))
                {
                    this.CommandParameters13.Add(new CommandParameter(this, nameY, nameY, new ParameterObject(position.Y), IParameterDirection.In, string.Empty, ParameterType.Signal));
                }

                count++;
            }
        }
        #endregion

        #region ParameterNames

        /// <summary>
        /// The parameter names.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Keys under which parameters are registered and looked up in CommandParameters13.
            /// </summary>
            public const string InputX = "InputX";

            public const string InputY = "InputY";

            public const string InputZ = "InputZ";

            public const string Function = "Function";

            public const string NumberOfSteps = "NumberOfSteps";

            public const string PointSelectionStyle = "PointSelectionStyle";

            public const string PolynomialFixedOrder = "PolynomialFixedOrder";

            public const string PolynomialMaximumOrder = "PolynomialMaximumOrder";

            public const string NrOfSignificants = "NrOfSignificants";

            public const string UseOffset = "UseOffset";

            /// <summary>
            /// The per-point parameters are built from the literal prefix "X " or "Y " plus a
            /// 1-based index, e.g. "X 2", not from this constant.
            /// </summary>
            public const string SelectedPointX = "X";

            public const string SelectedPointY = "Y";

            public const string UserDefinedPoints = "UserDefinedPoints";

            public const string PlotFunction = "PlotFunction";

            public const string FunctionDescription = "FunctionDescription";

            public const string ElectroChemical_CPE = "CPE";

            public const string ElectroChemical_Rp = "Rp";

            public const string ElectroChemical_Rs = "Rs";

            public const string ElectroChemical_WMax = "WMax";

            public const string ElectroChemical_n = "n";

            public const string ResultX = "ResultX";

            public const string FittedY = "FittedY";

            public const string CorrectedY = "CorrectedY";

            public const string CentreX = "CentreX";

            public const string CentreY = "CentreY";

            public const string CentreAngle = "CentreAngle";
        }
        #endregion
    }
}
