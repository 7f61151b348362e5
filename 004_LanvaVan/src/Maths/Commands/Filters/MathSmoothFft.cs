/*
 * Smooths a Y signal by filtering it in the frequency domain, on top of the FFT computed by the
 * MathFft base class. The filter is low-pass by default and uses one cutoff; band-pass and
 * band-stop use a second cutoff. After the base run, OnStart clamps the cutoffs against FftResultX
 * and zero-pads Y to a power of two. It then filters Y with Smoothing1D.FftFiltering, trims the
 * result back to the input length and publishes vertical-line markers at the cutoffs. As in the
 * differentiation command, outputs are relabelled from the linked Y source and the smoothed result
 * is registered on that source's data parent whenever Parent changes. A deserialization hook
 * renames or drops parameters stored under other keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Maths.Filters;
using LanvaVan.Overall;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Maths.Commands.Filters
{
    [Serializable]
    public class MathSmoothFft : MathFft, IEditable
    {
        /// <summary>
        /// The MathFft constructor runs first, so the FftResult parameters already exist when they
        /// are retyped below.
        /// </summary>
        public MathSmoothFft()
        {
            // A chained assignment: LocalizedText, ViewDataID and the local variable all receive
            // the same string.
            var name = LocalizedText = ViewDataID = "MathSmoothFft";

            Name = name;

            //Input
            CommandParameters13.Add(new CommandParameter(ParameterNames.Frequency1, ParameterNames.Frequency1,
                new ParameterObject(double.NaN), IParameterDirection.In, "Hz"));
            // Both cutoffs default to NaN, which OnStart treats as unset and skips filtering.
            CommandParameters13.Add(new CommandParameter(ParameterNames.Frequency2, ParameterNames.Frequency2,
                new ParameterObject(double.NaN), IParameterDirection.In, "Hz"));

            // Result
            CommandParameters13.Add(new CommandParameter(ParameterNames.ResultX, "ResultX",
                new ParameterObject(new List<double>()), IParameterDirection.Out,
                ParameterType.Signal));

            CommandParameters13.Add(new CommandParameter(ParameterNames.ResultY, "ResultY",
                new ParameterObject(new List<double>()), IParameterDirection.Out,
                ParameterType.Signal));

            //Result Drawable
            CommandParameters13.Add(new CommandParameter(ParameterNames.Line1, "", new ParameterObject(null), ParameterType.Drawable));
            // The marker slots start empty and are filled only after a successful filter run.
            CommandParameters13.Add(new CommandParameter(ParameterNames.Line2, "", new ParameterObject(null), ParameterType.Drawable));

            //Filter Type
            CommandParameters13.Add(new CommandParameter(ParameterNames.FilterType, ParameterNames.FilterType,
                new ParameterObject(FilterType.LowPass), IParameterDirection.In));

            // The inherited FFT outputs are typed None, leaving ResultXFft and ResultYFft as this
            // command's signal outputs.
            CommandParameters13["FftResultX"].ParameterType = ParameterType.None;
            CommandParameters13["FftResultYReal"].ParameterType = ParameterType.None;
            CommandParameters13["FftResultYImaginary"].ParameterType = ParameterType.None;

            CommandParameters13.SetParent(this);

            // Decides whether OnStart takes the lowest frequency from index 0 or index 1 of
            // FftResultX.
            ShowDC = false;
        }

        #region Parameter handling

        /// <summary>
        /// ResultX and ResultY map to the keys "ResultXFft" and "ResultYFft", the same keys the
        /// deserialization hook renames parameters to.
        /// </summary>
        public class ParameterNames
        {
            #region Parameters
            public const string Frequency1 = "Frequency1";
            public const string Frequency2 = "Frequency2";
            public const string ResultX = "ResultXFft";
            public const string ResultY = "ResultYFft";
            public const string Line1 = "Line1";
            public const string Line2 = "Line2";
            public const string FilterType = "FilterType";

            #endregion Parameters
        }

        public double Frequency1
        {
            get { return CommandParameters13["Frequency1"].ValueAsDouble; }
            set { CommandParameters13["Frequency1"].Value = value; }
        }

        public double Frequency2
        {
            get { return CommandParameters13["Frequency2"].ValueAsDouble; }
            set { CommandParameters13["Frequency2"].Value = value; }
        }

        /// <summary>
        /// The setter is private because only OnStart produces this output; reads yield null for
        /// values that are not IList&lt;double&gt;.
        /// </summary>
        public IList<double> ResultX
        {
            get { return CommandParameters13["ResultXFft"].Value as IList<double>; }
            private set { CommandParameters13["ResultXFft"].Value = value; }
        }

        public IList<double> ResultY
        {
            get { return CommandParameters13["ResultYFft"].Value as IList<double>; }
            private set { CommandParameters13["ResultYFft"].Value = value; }
        }

        public FilterType FilterType
        {
            // Hard cast of the stored value to FilterType.
            get { return (FilterType)CommandParameters13["FilterType"].Value; }
            set { CommandParameters13["FilterType"].Value = value; }
        }

        #endregion

        #region Execution handling

        protected override void OnStart(object[] args)
        {
            // The base FFT must run first, because the clamping below reads its FftResultX.
            base.OnStart(args);

            // Empty or missing inputs return before anything is cleared, so previous outputs and
            // markers remain.
            if (InputX == null || InputX.Count == 0 || InputY == null || InputY.Count == 0)
            {
                return;
            }

            // Point count minus one over the X span: 101 points from 0 to 10 give 100 / 10 = 10.
            double samplefreq = (InputX.Count - 1) / (InputX.Max() - InputX.Min());
                        
            // The clamped cutoffs are written back to the parameters. With minfreq 0.5, Frequency1
            // 0.2 and Frequency2 0.6, they become 0.5 and 1.0. A NaN cutoff stays NaN because
            // Math.Max returns NaN when either argument is NaN.
            double minfreq = ShowDC ? FftResultX[1] : FftResultX[0];            
            Frequency1 = Math.Max(Frequency1, minfreq);            
            Frequency2 = Math.Max(Frequency2, Frequency1 + minfreq);

            // Outputs and markers are cleared first, so they stay null whenever the condition
            // below skips filtering.
            ResultX = null;
            ResultY = null;
            CommandParameters13["Line1"].Value = null;
            CommandParameters13["Line2"].Value = null;

            bool bandFilter = FilterType == FilterType.BandPass ||
                              FilterType == FilterType.BandStop;

            // Frequency1 is always required; Frequency2 is required only for the two band filters.
            if (!double.IsNaN(Frequency1) && (!bandFilter || !double.IsNaN(Frequency2)))
            {
                // Finds the smallest power of two, at least 2, that holds every sample: 5 samples
                // give 8, 8 give 8 and 1 gives 2.
                int n = 2;
                while (n < InputY.Count)
                {
                    n *= 2;
                }

                // Y is copied, then padded with zeros up to n.
                var zeros = new List<double>();
                for (int i = 0; i < n; i++)
                {
                    if (i < InputY.Count)
                        zeros.Add(InputY[i]);
                    else
                        zeros.Add(0.0);
                }

                ResultX = InputX;
                // Take(ResultX.Count) drops the filtered padding, so the output is as long as the
                // X series.
                ResultY =
                    Smoothing1D.FftFiltering(FilterType, zeros, samplefreq, Frequency1, Frequency2).Cast<double>().Take(
                        ResultX.Count).ToList();

                // The second marker is set only for band filters, so a low-pass run leaves Line2
                // null.
                CommandParameters13["Line1"].Value = new ResultVerticalLine(Frequency1);
                if (bandFilter)
                    CommandParameters13["Line2"].Value = new ResultVerticalLine(Frequency2);

                // Relabelling happens only after a successful filter run.
                var sourceParameterY = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputY"]).FirstOrDefault();
                RenameParameters(sourceParameterY);
            }
        }

        protected override void OnReset()
        {
            // Detaching first restores the default labels and removes the dynamic parameter before
            // the base reset.
            RemoveDestination();
            base.OnReset();
        }

        /// <summary>
        /// Acts only when InputY is fed by another command. The smoothed Y keeps the source's unit
        /// unchanged, and X labels fall back to resource defaults when InputX has no provider.
        /// </summary>
        private void RenameParameters(ICommandParameter sourceParameterY)
        {
            var sourceCommandY = sourceParameterY == null ? null : sourceParameterY.Parent;
            if (sourceCommandY != null && sourceCommandY != this)
            {
                CommandParameters13["InputY"].Text = "Input " + sourceParameterY.Text;
                CommandParameters13["ResultYFft"].Text = "FFT smoothed " + sourceParameterY.Text;
                CommandParameters13["ResultYFft"].Unit = sourceParameterY.Unit;

                var sourceParameterX = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputX"]).FirstOrDefault();
                CommandParameters13["InputX"].Text = sourceParameterX != null
                                                         ? "Input " + sourceParameterX.Text
                                                         : Properties.Resource.InputX;
                CommandParameters13["ResultXFft"].Text = sourceParameterX != null
                                                             ? sourceParameterX.Text
                                                             : Properties.Resource.ResultX;
                CommandParameters13["ResultXFft"].Unit = sourceParameterX != null
                                                             ? sourceParameterX.Unit
                                                             : string.Empty;
            }
        }

        /// <summary>
        /// Restores the default labels and clears both result units; with no destination set, it
        /// does only that.
        /// </summary>
        public void RemoveDestination()
        {
            if (DestinationCommand != null)
                DestinationCommand.CommandParameters13.RemoveDynamic(this);
            DestinationCommand = null;
            CommandParameters13["ResultXFft"].Text = Properties.Resource.ResultX;
            CommandParameters13["ResultXFft"].Unit = string.Empty;
            CommandParameters13["InputX"].Text = Properties.Resource.InputX;
            CommandParameters13["InputY"].Text = Properties.Resource.InputY;
            CommandParameters13["ResultYFft"].Text = Properties.Resource.MathSmoothSavitzkyGolay_SmoothResultY;
            CommandParameters13["ResultYFft"].Unit = string.Empty;
        }

        public void AddDestination()
        {
            // Falls back to RemoveDestination when InputY has no provider or is fed by this
            // command itself.
            var sourceParameterY = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputY"]).FirstOrDefault();
            var sourceCommandY = sourceParameterY == null ? null : sourceParameterY.Parent;
            if (sourceCommandY == null || sourceCommandY == this)
            {
                RemoveDestination();
                return;
            }
            RenameParameters(sourceParameterY);

            var destinationCommand = CommandModel.FindDataParent(sourceCommandY, sourceParameterY);
            DestinationCommand = (IExecCommand)destinationCommand;

            var fittedY = CommandParameters13["ResultYFft"];
            // The smoothed result is appended only if it is absent from this command's dynamic
            // list, so repeated calls do not duplicate it.
            var parameters = DestinationCommand.CommandParameters13.RemoveDynamic(this);
            if (!parameters.Contains(fittedY))
                parameters.Add(fittedY);
            DestinationCommand.CommandParameters13.AddDynamic(this, parameters);
        }

        public override IExecCommand Parent
        {
            get { return base.Parent; }
            set
            {
                // Only a real change of Parent triggers work; the old destination is removed
                // before the base parent changes, and the new one is resolved afterwards.
                if (Parent != value)
                {
                    RemoveDestination();
                    base.Parent = value;
                    AddDestination();
                }
            }
        }

        public IExecCommand DestinationCommand { get; private set; }

        #endregion

        #region IEditable Members

        public IAnalysisEditor GetAnalysisEditor()
        {
            // Returns a new editor bound to this command on every call.
            return new MathSmoothFftEditorControl(this);
        }

        #endregion IEditable Members

        #region serialization

        /// <summary>
        /// Runs after deserialization: it drops parameters keyed "X" and "Y" and renames "ResultY"
        /// and "ResultX" to the Fft keys when those keys are absent.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void RemoveXandY(System.Runtime.Serialization.StreamingContext context)
        {
            if (CommandParameters13.Contains("X"))
                CommandParameters13.Remove(CommandParameters13["X"]);
            if (CommandParameters13.Contains("Y"))
                CommandParameters13.Remove(CommandParameters13["Y"]);
            if (!CommandParameters13.Contains("ResultYFft"))
                CommandParameters13["ResultY"].Name = "ResultYFft";
            if (!CommandParameters13.Contains("ResultXFft"))
                CommandParameters13["ResultX"].Name = "ResultXFft";
        }

        #endregion
    }

    /// <summary>
    /// Serializable holder for the X position of a vertical marker; OnStart stores one at each
    /// cutoff frequency.
    /// </summary>
    [Serializable]
    public class ResultVerticalLine
    {
        public ResultVerticalLine(double x)
        {
            X = x;
        }
        public double X { get; set; }
    }
}
