namespace LanvaVan.Maths.Commands.Fit
{
    using LanvaVan.Maths.Fit.MovingAverage;
    using LanvaVan.Properties;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Collections;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Controllers;
    using LanvaVan.Utils.Sequencer.Editing;
    using LanvaVan.Utils.Sequencer.Simulation;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// This class performs fit of a signal with a moving average algorithm
    /// </summary>
    [Serializable]
    public class MovingAverageFitCommand : ExecCommandBase, IRerunableExecCommand, IRealtimeBehaviorSupport, ISimulatable, IEditable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MovingAverageFitCommand"/> class.
        /// </summary>
        public MovingAverageFitCommand() : base()
        {
            this.ViewDataID = this.LocalizedText = "MovingAverageFitCommand";
            this.Name = this.ViewDataID;

            this.CommandParameters13.Add(new CommandParameter(
                ParameterNames.InputX, ParameterNames.InputX,
                new ParameterObject(new List<double>()),
                IParameterDirection.In, ParameterType.Signal));

            this.CommandParameters13.Add(new CommandParameter(
                ParameterNames.InputY, ParameterNames.InputY,
                new ParameterObject(new List<double>()),
                IParameterDirection.In, ParameterType.Signal));

            this.CommandParameters13.Add(new CommandParameter(
                ParameterNames.WindowSize, ParameterNames.WindowSize,
                new ParameterObject<int>(2), IParameterDirection.In, ParameterType.None));

            this.CommandParameters13.Add(new CommandParameter(
                ParameterNames.PlotFit, ParameterNames.PlotFit,
                new ParameterObject(null), 
                IParameterDirection.Out, ParameterType.Drawable));

            this.CommandParameters13.Add(new CommandParameter(
                ParameterNames.ResultX, ParameterNames.ResultX,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, string.Empty, ParameterType.Signal));

            this.CommandParameters13.Add(new CommandParameter(
                ParameterNames.FittedY, ParameterNames.FittedY,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, string.Empty, ParameterType.Signal));

            this.CommandParameters13.Add(new CommandParameter(
                ParameterNames.CorrectedY, ParameterNames.CorrectedY,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, string.Empty, ParameterType.Signal));

            // Initialize the AutoLink required properties to in the input parameters.
            this.CommandParameters13[ParameterNames.InputX].CopyUnitWhenLinking = true;
            this.CommandParameters13[ParameterNames.InputX].AutoLinkNeeded = true;
            this.CommandParameters13[ParameterNames.InputX].AutoLink.Add("X");

            this.CommandParameters13[ParameterNames.InputY].CopyUnitWhenLinking = true;
            this.CommandParameters13[ParameterNames.InputY].AutoLinkNeeded = true;
            this.CommandParameters13[ParameterNames.InputY].AutoLink.Add("Y");

            this.CommandParameters13.SetParent(this);
        }

        #region Parameter Properties

        /// <summary>
        /// Gets or sets horizontal data.
        /// </summary>
        /// <value>The horizontal input data.</value>
        public List<double> InputX
        {
            get { return (List<double>)this.CommandParameters13[ParameterNames.InputX].Value; }
            set { this.CommandParameters13[ParameterNames.InputX].Value = value; }
        }

        /// <summary>
        /// Gets or sets vertical data.
        /// </summary>
        /// <value>The vertical input data.</value>
        public List<double> InputY
        {
            get { return (List<double>)this.CommandParameters13[ParameterNames.InputY].Value;}
            set { this.CommandParameters13[ParameterNames.InputY].Value = value; }
        }

        /// <summary>
        /// Gets or sets the window size.
        /// </summary>
        /// <value>
        /// The size of the window.
        /// </value>
        public int WindowSize
        {
            get { return this.CommandParameters13[ParameterNames.WindowSize].ValueAsInt; }
            set { this.CommandParameters13[ParameterNames.WindowSize].Value = value; }
        }

        /// <summary>
        /// Gets the drawable of the fitted curve.
        /// </summary>
        /// <value>
        /// The fitted curve plot.
        /// </value>
        public ResultFreeDraw PlotFit
        {
            get { return (ResultFreeDraw)this.CommandParameters13[ParameterNames.PlotFit].Value; }
            private set { this.CommandParameters13[ParameterNames.PlotFit].Value = value; }
        }

        /// <summary>
        /// Gets the horizontal data that is used for fitting.
        /// </summary>
        /// <value>
        /// The result X.
        /// </value>
        public List<double> ResultX
        {
            get { return (List<double>)this.CommandParameters13[ParameterNames.ResultX].Value; }
            private set { this.CommandParameters13[ParameterNames.ResultX].Value = value; }
        }

        /// <summary>
        /// Gets the fitted vertical data.
        /// </summary>
        /// <value>The fitted vertical data.</value>
        public List<double> FittedY
        {
            get { return (List<double>)this.CommandParameters13[ParameterNames.FittedY].Value; }
            private set { this.CommandParameters13[ParameterNames.FittedY].Value = value; }
        }

        /// <summary>
        /// Gets the corrected vertical data.
        /// </summary>
        /// <value>The corrected vertical data.</value>
        public List<double> CorrectedY
        {
            get { return (List<double>)this.CommandParameters13[ParameterNames.CorrectedY].Value; }
            private set { this.CommandParameters13[ParameterNames.CorrectedY].Value = value; }
        }

        #endregion
        
        /// <summary>
        /// Gets the type of command.
        /// </summary>
        /// <value>
        /// The type of the command.
        /// </value>
        public override EnumCommandType Type
        {
            get { return EnumCommandType.Math; }
        }

        #region ExecCommand overrides
        /// <summary>
        /// Raises the <see cref="E:Start" /> event.
        /// </summary>
        /// <param name="args">The executionparameters</param>
        protected override void OnStart(object[] args)
        {
            base.OnStart(args);
            // Without input the outputs keep their previous values, and the destination renaming
            // is skipped.
            if ((this.InputX == null) || (this.InputX.Count == 0) || (this.InputY == null) || (this.InputY.Count == 0))
            {
                return;
            }

            // A copy so later changes to the input list do not alter the published X values.
            this.ResultX = new List<double>(this.InputX);
            this.FittedY = this.MovingAverageGpesStyle();
            // Zip stops at the shorter list, so CorrectedY has no more points than InputY even if
            // the X and Y lengths differ.
            this.CorrectedY = this.InputY.Zip(this.FittedY, (input, fitted) => input - fitted).ToList();

            // The fitted Y is passed twice to the drawable.
            this.PlotFit = new ResultFreeDraw(this.ResultX, this.FittedY, this.FittedY);

            // Only the first data provider of InputY is used for naming.
            var sourceParameterY = CommandModel.FindAllDataProviderCommandParameters(this, this.CommandParameters13[ParameterNames.InputY]).FirstOrDefault();
            this.RenameParameters(sourceParameterY);
        }

        /// <summary>
        /// Raises the <see cref="E:Reset" /> event.
        /// </summary>
        protected override void OnReset()
        {
            // The dynamic parameter attached to the source command is detached before the base
            // reset runs.
            this.RemoveDestination();
            base.OnReset();
        }

        /// <summary>
        /// Renames the parameters.
        /// </summary>
        /// <param name="sourceParameterY">The source parameter Y.</param>
        private void RenameParameters(ICommandParameter sourceParameterY)
        {
            IExecCommand sourceCommandY = (sourceParameterY != null) ? sourceParameterY.Parent : null;
            // Renaming happens only when the Y data comes from another command; a self-link is
            // treated as no source.
            if ((sourceCommandY != null) && (sourceCommandY != this))
            {
                this.CommandParameters13[ParameterNames.InputY].Text = "Input " + sourceParameterY.Text;
                this.CommandParameters13[ParameterNames.FittedY].Text = "Fitted " + sourceParameterY.Text;
                this.CommandParameters13[ParameterNames.CorrectedY].Text = "Corrected " + sourceParameterY.Text;
                // CorrectedY is a difference of Y values, so it takes the unit of the source Y.
                this.CommandParameters13[ParameterNames.CorrectedY].Unit = sourceParameterY.Unit;

                var sourceParameterX = CommandModel.FindAllDataProviderCommandParameters(this, this.CommandParameters13[ParameterNames.InputX]).FirstOrDefault();
                this.CommandParameters13[ParameterNames.InputX].Text = (sourceParameterX != null) ? ("Input " + sourceParameterX.Text) : Resource.InputX;
                this.CommandParameters13[ParameterNames.ResultX].Text = (sourceParameterX != null) ? sourceParameterX.Text : Resource.ResultX;
                this.CommandParameters13[ParameterNames.ResultX].Unit = (sourceParameterX != null) ? sourceParameterX.Unit : string.Empty;
            }
        }

        /// <summary>
        /// Removes the destination.
        /// </summary>
        public void RemoveDestination()
        {
            if (this.DestinationCommand != null)
            {
                // Removes every dynamic parameter this command added to the destination.
                this.DestinationCommand.CommandParameters13.RemoveDynamic(this);
            }

            this.DestinationCommand = null;

            // Labels and units revert to the resource defaults so no name from a former source
            // remains.
            this.CommandParameters13[ParameterNames.ResultX].Text = Resource.ResultX;
            this.CommandParameters13[ParameterNames.ResultX].Unit = string.Empty;
            this.CommandParameters13[ParameterNames.InputX].Text = Resource.InputX;
            this.CommandParameters13[ParameterNames.InputY].Text = Resource.InputY;
            this.CommandParameters13[ParameterNames.FittedY].Text = Resource.FittedY;
            this.CommandParameters13[ParameterNames.CorrectedY].Text = Resource.BaselineFitCommand_CorrectedY;
            this.CommandParameters13[ParameterNames.CorrectedY].Unit = string.Empty;
        }

        /// <summary>
        /// method to add the destination analysis.
        /// </summary>
        public void AddDestination()
        {
            ICommandParameter sourceParameterY = CommandModel.FindAllDataProviderCommandParameters(this, this.CommandParameters13[ParameterNames.InputY]).FirstOrDefault();
            IExecCommand sourceCommandY = (sourceParameterY != null) ? sourceParameterY.Parent : null;

            // Without an external source there is nothing to attach CorrectedY to, so any old
            // attachment is cleared.
            if ((sourceCommandY == null) || (sourceCommandY == this))
            {
                // No input source currently connected
                this.RemoveDestination();
                return;
            }

            // Some source is connected to input parameter of this
            // command; Do renaming...
            this.RenameParameters(sourceParameterY);

            // Update the link to command we created output parameters for...
            ICommand sourceParentCommand = CommandModel.FindDataParent(sourceCommandY, sourceParameterY);
            // This assignment is overwritten on the next line; the destination ends up as the
            // command providing InputY.
            this.DestinationCommand = (IExecCommand)sourceParentCommand;
            this.DestinationCommand = sourceCommandY;

            // Check, which parameters we would like to add to target command...
            ICommandParameter newParameter = this.CommandParameters13[ParameterNames.CorrectedY];
            // RemoveDynamic returns the parameters this command had added, which are re-added
            // below together with CorrectedY, so repeated calls do not duplicate it.
            CommandParameters13 newParameters = this.DestinationCommand.CommandParameters13.RemoveDynamic(this);

            if (!newParameters.Contains(newParameter))
            {
                newParameters.Add(newParameter);
            }

            // Now add the parameter to target command to access the output data...
            this.DestinationCommand.CommandParameters13.AddDynamic(this, newParameters);
        }

        /// <summary>
        /// Gets or sets the parent of the command.
        /// </summary>
        /// <value>The Parent.</value>
        public override IExecCommand Parent
        {
            get
            {
                return base.Parent;
            }
            
            set 
            {
                // Detach from the old destination before the parent changes and attach again
                // afterwards, because finding the data source depends on the command's position in
                // the model.
                if (this.Parent != value)
                {
                    this.RemoveDestination();
                    base.Parent = value;
                    this.AddDestination();
                }
            }
        }
        #endregion

        #region Destination command

        /// <summary>
        /// Gets the destination command: the command which uses our output parameters...
        /// </summary>
        /// <value>
        /// The destination command.
        /// </value>
        public IExecCommand DestinationCommand
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// required for ExecCommandBase inheritance
        /// </summary>
        /// <returns>the analysis editor</returns>
        public IAnalysisEditor GetAnalysisEditor()
        {
            return new MovingAverageControl(this);
        }

        #region Code from GPES

        /// <summary>
        /// Calculates fitted Y value. This peace of code is extracted from GPES,
        /// so that the result of this command is the same as in GPES.
        /// </summary>
        /// <returns>Fitted Y value.</returns>
        private List<double> MovingAverageGpesStyle()
        {
            var averages = new List<double>();
            // The input is split into consecutive blocks of WindowSize points, one average per
            // block; the last block may be shorter. For 10 points and WindowSize 4 this gives 3
            // averages from 4, 4 and 2 points. WindowSize 0 never advances i, and a negative value
            // makes Take return nothing so Average throws.
            for (int i = 0; i < this.InputY.Count; i += this.WindowSize)
            {
                averages.Add(this.InputY.Skip(i).Take(this.WindowSize).Average());
            }

            // The sign of the first X step picks the direction of the smoothing below: 1 for
            // rising X, -1 for falling X, 0 when the first two X values are equal, which disables
            // the smoothing entirely.
            var index = 1;
            if (this.InputX.Count >= 2)
            {
                index = Math.Sign(this.InputX[1] - this.InputX[0]);
            }

            // Use a maximum number of iterations, just in case something goes wrong...
            var count = 1000;
            var done = false;
            while (count-- > 0 && !done)
            {
                done = true;
                // Updates are made in place, so a changed average already affects its right
                // neighbour within the same pass; the result therefore depends on the
                // left-to-right order.
                for (var i = 1; i < averages.Count - 1; i++)
                {
                    double val = (averages[i - 1] + averages[i + 1]) / 2.0;
                    if (index * averages[i] > index * val)
                    {
                        averages[i] = val;
                        done = false;
                    }
                }
            }

            // The fitted curve starts at the first block average and then follows straight
            // segments between consecutive averages, so it has exactly InputY.Count points.
            var fittedY = new List<double>();
            fittedY.Add(averages[0]);
            for (var i = 1; i < this.InputY.Count; i++)
            {
                // Point i uses the segment ending at average k; k is capped so points past the
                // last average keep the final slope. With one average only, k is 0 and the curve
                // stays flat.
                var k = Math.Min((i - 1) / this.WindowSize + 1, averages.Count - 1);
                // The slope is per point, assuming WindowSize points per segment; for averages 10
                // and 14 with WindowSize 4 each step adds 1.
                var slope = (k > 0) ? (averages[k] - averages[k - 1]) / this.WindowSize : 0.0;
                fittedY.Add(fittedY[i - 1] + slope);
            }

            return fittedY;
        }
        #endregion

        /// <summary>
        /// Contains names of command parameters.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Parameter that contains horizontal values used for fitting.
            /// </summary>
            public const string InputX = "InputX";

            /// <summary>
            /// Parameter that contains vertical values used for fitting.
            /// </summary>
            public const string InputY = "InputY";

            /// <summary>
            /// Parameter that contains the size of the window.
            /// </summary>
            public const string WindowSize = "WindowSize";

            /// <summary>
            /// Parameter that contains calculated fit.
            /// </summary>
            public const string PlotFit = "PlotFit";

            /// <summary>
            /// Parameter that contains horizontal fitted values.
            /// </summary>
            public const string ResultX = "ResultX";

            /// <summary>
            /// Parameter that contains vertical fitted values.
            /// </summary>
            public const string FittedY = "FittedY";

            /// <summary>
            /// Parameter that contains drift corrected vertical values.
            /// </summary>
            public const string CorrectedY = "CorrectedY";
        }
    }
}
