/*
 * Runs an interactive reference-potential determination. The constructor builds the parameters, a
 * property buffer container and a sampler, and SetSampler turns that sampler into a configured
 * clone, adding time and potential signals when missing. ActOnCommandInHold2 shows a
 * ReferenceDialog on the UI thread. Its FormClosed handler stores the result, raises
 * ReferenceDetermined, recalculates buffers, keeps the measured lists and then finishes or aborts
 * the command from a task. PostStart closes any open dialog and copies the kept lists into the
 * calculated-signal parameters. A simulator validates the sampler and publishes ReferenceValue,
 * and a command updater polls the point count.
 */
using System;
using System.Collections;
using System.ComponentModel;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Graphics;
using LanvaVan.NPlot;
using LanvaVan.Graphics.Settings;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Window = System.Windows.Window;
using FontStyle = System.Drawing.FontStyle;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Function handler that determines reference potential
    /// </summary>
    [Serializable]
    public class FHRefDetermination : FHHold, IPropertyBufferSupport, ILocalSamplerSupport, IPrePostExecute, ISimulatable
    {
        /// <summary>
        /// Sample segment duration, in microseconds per the IntervalTime description; it defaults
        /// to 100000 and is written into every ADC segment whenever SetSampler runs.
        /// </summary>
        private int _intervalTime;
        private double _dEdtLimit;
        private HEISampler _sampler;
        private double _timeToAverage;
        private GeneralSettingsTable _dialogSettingsTable;
        private HEI _hei;
        /// <summary>
        /// SetSampler sets this false, because the stored sampler is then this command's own clone.
        /// </summary>
        private bool _isGlobalSampler;
        [NonSerialized]
        private ReferenceDialog _referenceDialog;
        /// <summary>
        /// The dialog and these result lists are not serialized; the lists hold the dialog's
        /// potential, current and time data from its close until PostStart copies them.
        /// </summary>
        [NonSerialized]
        private IList _dialogPotentialList;
        [NonSerialized]
        private IList _dialogCurrentList;
        [NonSerialized]
        private IList _dialogTimeList;
        private bool _useAverageOcp = true;
        [NonSerialized]
        private EventHandler _referenceDetermined;

        /// <summary>
        /// Some constants.
        /// </summary>
        public new class ParameterNames
        {
            /// <summary>
            /// Sampler parameter.
            /// </summary>
            public const string Sampler = "Signals sampler";
            /// <summary>
            /// Reference value parameter.
            /// </summary>
            public const string ReferenceValue = "ReferenceValue";
            /// <summary>
            /// Property buffer container parameter.
            /// </summary>
            public new const string PropertyBufferContainer = "PropertyBufferContainer";
            /// <summary>
            /// Nr of data poits parameter.
            /// </summary>
            public const string NrOfDataPoints = "Number of datapoints";
            /// <summary>
            /// Timeout parameter.
            /// </summary>
            public const string Timeout = "Timeout";
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FHRefDetermination()
            : base()
        {
            LocalizedText = Name = ViewDataID = "FHRefDetermination";

            // The parameters are added before any property that looks up CommandParameters13 by
            // name (ReferenceValue, Timeout, PropertyBufferContainer) is used, since those
            // accessors index the entry directly.
            CommandParameters13.Add(new CommandHParameter("ReferenceValue", "ReferenceValue", new HDoubleParameter(0), IParameterDirection.Out));
            CommandParameters13[ParameterNames.ReferenceValue].ParameterType = ParameterType.Result;
            CommandParameters13.Add(new CommandHParameter("Number of datapoints", "NrOfDataPoints", new HLongParameter(0), IParameterDirection.Out));
            CommandParameters13.Add(new CommandHParameter("PropertyBufferContainer", "PropertyBufferContainer", new HObjectParameter(null), IParameterDirection.InOut, true));
            CommandParameters13.Add(new CommandHParameter("Timeout", "Timeout", new HDoubleParameter(0), IParameterDirection.In));

            // The container must exist before SetSampler below, which buffers the sampler's
            // properties into it.
            PropertyBufferContainer = new HPropertyBufferContainer(this);
            PropertyBufferContainer.UseCircularBuffers = false;

            // The electrochemical interface defaults to that of the default instrument, and
            // CheckNeededSignals later takes the potential signal from it.
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            ElectroChemicalInterface = instrument.ElectrochemicalInterface;
            _intervalTime = 100000;
            Timeout = 120;
            TimeToAverage = 5;
            // The dEdtLimit setter calls SetInitialScaleLimitSettings, but DialogSettingsTable is
            // still null here, so the axis is scaled only later, in SetDefaultGraphicalSettings.
            dEdtLimit = 0.000001;

            // This first sampler is only a template: SetSampler below stores a configured clone of
            // it, and that clone's durations are set again there.
            Sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, true, true);
            foreach (SampleSegmentAdc164 ss in Sampler.SampleSegments.SampleSegmentsAdc164) ss.Duration = _intervalTime;

            Sampler.Parent = this;

            SetSampler(Sampler);

            // The parameter parents are set after all the Add calls above, so the parameters added
            // in this constructor point back to this command.
            CommandParameters13.SetParent(this);

            // Temp, this init is needed to make deserialization successfull.
            SetDefaultGraphicalSettings();
        }

        [OnDeserialized()]
        private void OnDeserialization(StreamingContext context)
        {
            // A deserialized parameter set without Timeout gets one with the 120 default and this
            // command as parent, so the Timeout property finds an entry.
            if (!CommandParameters13.Contains("Timeout"))
            {
                CommandParameters13.Add(new CommandHParameter("Timeout", "Timeout", new HDoubleParameter(120), IParameterDirection.In));
                CommandParameters13["Timeout"].Parent = this;
            }
        }

        private void SetDefaultGraphicalSettings()
        {
            // A fresh table replaces any existing one; the plot shows dE/dt in V/s against time in
            // s, with engineering-formatted Y ticks.
            DialogSettingsTable = new GeneralSettingsTable();
            // Scatter settings
            NPlotSettingsTable2D ss = new NPlotSettingsTable2D();
            ss.ShowLegend = false;
            ss.GridType = GridType.Fine;

            ss.Axis_X.ShowLabel = true;
            ss.Axis_X.Label = string.Format("{0} (s)", SystemSignal.Time);
            ss.Axis_X.TickTextFont = new Font("Arial", 12.0f, FontStyle.Regular, GraphicsUnit.Pixel);
            ss.Axis_X.LabelFont = new Font("Arial", 14.0f, FontStyle.Regular, GraphicsUnit.Pixel);

            ss.Axis_Y.ShowLabel = true;
            ss.Axis_Y.Label = string.Format("{0} (V/s)", Resource.dEdt);
            ss.Axis_Y.ScaleMode = ScaleMode.MinimumSize;
            ss.Axis_Y.NumberSignificantDigits = 3;
            ss.Axis_Y.FormatStyle = NumberFormatter.Style.Engineering;
            ss.Axis_Y.TickTextFont = new Font("Arial", 12.0f, FontStyle.Regular, GraphicsUnit.Pixel);
            ss.Axis_Y.LabelFont = new Font("Arial", 14.0f, FontStyle.Regular, GraphicsUnit.Pixel);

            DialogSettingsTable.NPlotSettingsTable2D = ss;

            // This call comes last, so the Y scale follows the current limit; with the
            // constructor's 1e-6 the scale minimum ends at 8.5e-7.
            SetInitialScaleLimitSettings(_dEdtLimit);
        }

        private void SetInitialScaleLimitSettings(double dEdtlimit)
        {
            // A zero limit is treated as 1e-6 for scaling only; the stored dEdtLimit stays zero.
            if (dEdtlimit == 0.0)
            {
                dEdtlimit = 0.000001;
            }

            // Skipped while no table exists, which is the case when the dEdtLimit setter runs
            // during construction.
            if (DialogSettingsTable != null)
            {
                NPlotSettingsTable2D ss = DialogSettingsTable.NPlotSettingsTable2D as NPlotSettingsTable2D;
                ss.Axis_Y.ScaleMinValue = dEdtlimit * 1.2;
                ss.Axis_Y.ScaleMinValue = dEdtlimit * 0.85;
            }
        }

        #region Parameters
        /// <summary>
        /// Interval time
        /// </summary>
        [Description(@"Interval time (µs).")]
        [Category("Parameters")]
        public int IntervalTime
        {
            get
            {
                return _intervalTime;
            }
            set
            {
                _intervalTime = value;
            }
        }

        /// <summary>
        /// dE/dt after which the OCP is considered determined.
        /// </summary>
        [Description("Below this dEdt (V/s) value the OCP determination is ready.")]
        [Category("Parameters")]
        public double dEdtLimit
        {
            get
            {
                return _dEdtLimit;
            }
            set
            {
                _dEdtLimit = value;
                // Each change of the limit rescales the dialog's Y axis.
                SetInitialScaleLimitSettings(_dEdtLimit);
            }
        }

        /// <summary>
        /// Sampler that is set by this function handler.
        /// </summary>
        [Description("User specified sampler.")]
        [Category("Parameters")]
        public HEISampler Sampler
        {
            get
            {
                return _sampler;
            }
            set
            {
                _sampler = value;
                // The setter makes this command the sampler's parent; null is stored without
                // further action.
                if (value != null)
                    value.Parent = this;
            }
        }

        /// <summary>
        /// The resulting OCP value.
        /// </summary>
        [Description("Resulting reference value.")]
        public double ReferenceValue
        {
            get
            {
                return (double)CommandParameters13[ParameterNames.ReferenceValue].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.ReferenceValue].Value = value;
            }
        }

        /// <summary>
        /// The number of points measured during the OCP determination.
        /// </summary>
        [Description("Measured number of points (r/o).")]
        [Category("Data/values")]
        public int NrOfDataPoints
        {
            get
            {
                // Read-only here; the value lives in the Out parameter that the command updater
                // watches.
                return CommandParameters13[ParameterNames.NrOfDataPoints].ValueAsInt;
            }
        }

        /// <summary>
        /// OCP determination stops after timeout has passed.
        /// </summary>
        [Category("Parameters")]
        public double Timeout
        {
            get
            {
                return CommandParameters13[ParameterNames.Timeout].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.Timeout].Value = value;
            }
        }  	

        [Category("Parameters")]
        public double TimeToAverage
        {
            get
            {
                return _timeToAverage;
            }
            set
            {
                _timeToAverage = value;
            }
        }

        /// <summary>
        /// Uses the average OCP parameter.
        /// </summary>
        /// <remarks>
        /// Parameter that tells the command to use either the average from the OcpDialog or the OCP as found during the search.
        /// </remarks>
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool UseAverageOcp
        {
            get
            {
                return _useAverageOcp;
            }
            set
            {
                _useAverageOcp = value;
            }
        }

        public GeneralSettingsTable DialogSettingsTable
        {
            get
            {
                return _dialogSettingsTable;
            }
            set
            {
                _dialogSettingsTable = value;
            }
        }

        /// <summary>
        /// HEI property
        /// </summary>
        [Description(@"Specifies the electrochemical interface.")]
        [Category("Configuration")]
        public HEI ElectroChemicalInterface
        {
            get
            {
                return _hei;
            }
            set
            {
                _hei = value;
            }
        }

        /// <summary>
        /// The property buffer container of this command.
        /// </summary>
        [Description(@"Property Buffer that stores the required properties.")]
        [Category("Parameters - optional")]
        public IList<HPropertyBufferContainer> PropertyBufferContainers
        {
            // A new single-item list is built on each read, so adding to it doesn't change the
            // command.
            get { return new List<HPropertyBufferContainer>() { this.PropertyBufferContainer }; }
        }

        /// <summary>
        /// Size of all property buffers
        /// </summary>
        [Description(@"Size of all the property buffers.")]
        [Category("Parameters - optional")]
        public int GlobalBufferSize { get; set; }

        /// <summary>
        /// Specifies whether the GlobalBufferSize overrides the property buffer size(s).
        /// </summary>
        [Description(@"Whether the GlobalBufferSize property overrides the size of all property buffers.")]
        [Category("Parameters - optional")]
        public bool GlobalBufferSizeOverride { get; set; }

        public HPropertyBufferContainer PropertyBufferContainer
        {
            get
            {
                // Gives null when the parameter holds anything other than a container.
                return CommandParameters13["PropertyBufferContainer"].Value as HPropertyBufferContainer;
            }
            set
            {
                CommandParameters13["PropertyBufferContainer"].Value = value;
            }
        }
        #endregion Parameters

        /// <summary>
        /// Sets an already existing sampler to this function handler.
        /// The specified sampler will be cloned, set to internal and 
        /// the needed signals will be added to this cloned sampler.
        /// </summary>
        /// <param name="sampler">The sampler (will be cloned)</param>
        public void SetSampler(HEISampler sampler)
        {
            // Null detaches the sampler and empties the buffer collection, so no stale properties
            // stay buffered.
            if (sampler == null)
            {
                Sampler = null;
                PropertyBufferContainer.HPropertyBufferCollection.Clear();
                return;
            }
            // The caller's sampler is left untouched; durations, needed signals and buffering are
            // applied to the clone, which then becomes Sampler.
            HEISampler clonedSampler = sampler.Clone();
            foreach (SampleSegmentAdc164 ss in clonedSampler.SampleSegments.SampleSegmentsAdc164) ss.Duration = _intervalTime;
            CheckNeededSignals(clonedSampler);
            PropertyBufferContainer.BufferProperties(clonedSampler, 100);
            Sampler = clonedSampler;
            IsGlobalSampler = false;
        }

        public bool IsGlobalSampler
        {
            get
            {
                return _isGlobalSampler;
            }
            set
            {
                _isGlobalSampler = value;
            }
        }

        private void CheckNeededSignals(HEISampler sampler)
        {
            bool timePresent = false;
            bool potentialPresent = false;

            if (sampler.HTimeProperty != null)
                timePresent = true;

            // A segment counts as sampling potential only when its first item is the Potential
            // signal.
            foreach (SampleSegmentAdc164 segment in sampler.SampleSegments.SampleSegmentsAdc164)
            {
                if (((HSampleSegmentItem)segment.Items[0]).Property.Name == SystemSignal.Potential.ToString())
                {
                    potentialPresent = true;
                }
            }

            // A missing time property is taken from the default instrument's raw properties.
            if (!timePresent)
            {
                sampler.HTimeProperty = TheRenteria.DefaultInstance.GetInstrument().Signals.RawProperties.SearchProperty(SystemSignal.Time) as HRawPropertyTime;
            }

            // Without potential, a new fixed-auto-gain segment of _intervalTime is appended, using
            // the potential signal of the instrument behind ElectroChemicalInterface; if that
            // instrument has no such ADC property, the ApplicationException also stops SetSampler.
            if (!potentialPresent)
            {
                SampleSegmentAdc164 sampleSegment = new SampleSegmentAdc164(_intervalTime, true);
                sampleSegment.SampleTechnique = SampleTechnique.FixedAutoGain;

                HRawPropertyAdc164 potentialEI = TheRenteria.GetInstrument(ElectroChemicalInterface).Signals.RawProperties[SystemSignal.Potential] as HRawPropertyAdc164;

                if (potentialEI == null)
                {
                    throw new ApplicationException("CreateMultiSegmentSampler Potential not found");
                }

                sampleSegment.Adc164SegmentItems.Add(new HSampleSegmentItem(potentialEI));
                sampler.SampleSegments.Add(sampleSegment);
            }

        }

        /// <summary>
        /// Creates the command updater.
        /// </summary>
        protected override CommandUpdater CreateCommandUpdater()
        {
            // The updater polls with period 200 and uses NrOfDataPoints both as a watched
            // parameter and as its indexer.
            RefCommandUpdater updater = new RefCommandUpdater(this, 200);
            updater.AddParameterToWatch(FHRefDetermination.ParameterNames.NrOfDataPoints);
            updater.Indexer = FHRefDetermination.ParameterNames.NrOfDataPoints;
            return updater;
        }

        public override void ActOnCommandInHold2()
        {
            // The dialog is created here, but all result handling happens in the handler attached
            // below, once the form closes.
            _referenceDialog = new ReferenceDialog(this, Sampler, Timeout, TimeToAverage, IntervalTime, dEdtLimit,
                                                    DialogSettingsTable, UseAverageOcp);
            _referenceDialog.FormClosed += (sender, e) =>
                {
                    // The result is read before the dialog is disposed below, and only an OK close
                    // writes the reference.
                    DialogResult result = _referenceDialog.DialogResult;
                    if (result == DialogResult.OK)
                    {
                        ReferenceValue = _referenceDialog.ResultingReference;
                        // The same value goes to ReferenceValue and to the interface's
                        // OpenCircuitPotential, and ReferenceDetermined fires after both are set.
                        this.ElectroChemicalInterface.OpenCircuitPotential = _referenceDialog.ResultingReference;
                        OnReferenceDetermined(EventArgs.Empty);
                    }
                    // Obligatory; after DialogResult the buffers aren't calculated yet.
                    foreach (HPropertyBufferContainer propBuf in this.PropertyBufferContainers)
                    {
                        propBuf.CalculateAllHostBuffers();
                    }
                    // The lists are taken before disposal, so PostStart can still copy them into
                    // the calculated parameters.
                    _dialogPotentialList = _referenceDialog.PotentialListResult;
                    _dialogCurrentList = _referenceDialog.CurrentListResult;
                    _dialogTimeList = _referenceDialog.TimeListResult;
                    // Create a null reference to the dialog, for the garbage collector.
                    _referenceDialog.Dispose();
                    _referenceDialog = null;
                    // if the command is not aborted in another way (Ecocontrol for example), the abortion is given from this dialog.
                    if (CommandState == CommandState.Running)
                    {
                        // Done or AbortTotal runs on a pool task, off the UI thread that raised
                        // FormClosed; any close other than OK aborts the command.
                        Task.Factory.StartNew(() =>
                        {
                            if (result == DialogResult.OK)
                            {
                                Done();
                            }
                            else
                            {
                              AbortTotal();
                            }
                        });
                    }
                };
            // With a WinForms main form, the dialog is shown non-modally and owned by that form,
            // on its thread via Invoke; otherwise the WPF dispatcher shows it.
            var mainForm = EcoEnvironment.MainForm;
            if (mainForm != null)
            {
                mainForm.Invoke(new MethodInvoker(delegate
                {
                    _referenceDialog.Icon = mainForm.Icon;
                    _referenceDialog.Show(mainForm);
                }));
			}
			else
			{
				// Just dispatch a task to the UI thread's dispatcher.
				System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(delegate
				{
					Window mainWindow = System.Windows.Application.Current.MainWindow;

					// The WPF main window's native handle is wrapped so it can act as the WinForms
					// owner of the dialog.
					_referenceDialog.Show(new WpfWindowWrapper(new WindowInteropHelper(mainWindow).Handle));
				}));
			}

            // In the case standalone, the command must stay put while the form is open.
            if (!this.RunsInSequence)
            {
                // Polls every 100 ms until the command leaves Running, for example through the
                // task started from FormClosed.
                while (CommandState == CommandState.Running)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public override bool AlwaysNeedsEmbeddedObject
        {
            get { return true; }
        }

        /// <summary>
        /// Override default behaviour to close dform (because it runs in another thread).
        /// </summary>
        protected override void OnCommandStateChange(CommandStateEventArgs e)
        {
            // When the command stops with the dialog open, the dialog is closed on its own thread
            // through Invoke; closing runs the FormClosed handler.
            if (e.CommandState == CommandState.Stopped && _referenceDialog != null)
            {
                _referenceDialog.Invoke(new MethodInvoker(delegate
                {
                    _referenceDialog.Close();
                }));
            }
            base.OnCommandStateChange(e);
        }

        #region Refdetermined event
        /// <summary>
        /// This function handler's referencedetermined event.
        /// Called after the reference has been closed in the dialog.
        /// </summary>
        public event EventHandler ReferenceDetermined
        {
            add
            {
                _referenceDetermined += value;
            }
            remove
            {
                _referenceDetermined -= value;
            }
        }

        /// <summary>
        /// Called after the reference has been closed in the dialog
        /// </summary>
        protected void OnReferenceDetermined(EventArgs e)
        {
            // Raised only from the FormClosed handler, after an OK close.
            if (_referenceDetermined != null)
            {
                _referenceDetermined(this, e);
            }
        }
        #endregion
        #region Dotnet SuperRun

        /// <summary>
        /// Prestart.
        /// </summary>
        public bool PreStart()
        {
          return true;
        }

        /// <summary>
        /// Execute.
        /// </summary>
        public void Execute()
        {
            // Direct execution is rejected; the work of this command happens in
            // ActOnCommandInHold2.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Post start.
        /// </summary>
        public void PostStart()
        {
            // The previous state is restored in finally, so PostProcessing lasts only while the
            // lists are copied.
            CommandState oldState = CommandState;
            try
            {
                CommandState = CommandState.PostProcessing;
                // Close runs synchronously through Invoke and triggers FormClosed, so the kept
                // lists are refreshed before they are copied below.
                if (_referenceDialog != null)
                {
                    _referenceDialog.Invoke(new MethodInvoker(delegate
                    { _referenceDialog.Close(); }));
                }
                // abort not supported at the moment.
                if (CommandParameters13.Contains("EI_0.CalcPotential"))
                {
                    IList potentialList = CommandParameters13["EI_0.CalcPotential"].Value as IList;
                    // Each target list that exists is cleared first and then refilled from the
                    // kept dialog data; with no kept data it stays empty.
                    potentialList.Clear();
                    if (_dialogPotentialList != null)
                    {
                        foreach (double pot in _dialogPotentialList)
                        {
                            potentialList.Add(pot);
                        }
                    }
                }
                if (CommandParameters13.Contains("EI_0.CalcCurrent"))
                {
                    IList currentList = CommandParameters13["EI_0.CalcCurrent"].Value as IList;
                    currentList.Clear();
                    if (_dialogCurrentList != null)
                    {
                        foreach (double current in _dialogCurrentList)
                        {
                            currentList.Add(current);
                        }
                    }
                }
                if (CommandParameters13.Contains("CalcTime"))
                {
                    IList timeList = CommandParameters13["CalcTime"].Value as IList;
                    timeList.Clear();
                    if (_dialogTimeList != null)
                    {
                        foreach (double t in _dialogTimeList)
                        {
                            timeList.Add(t);
                        }
                    }
                }
            }
            finally
            {
                CommandState = oldState;
            }
        }

        public SimulatorBase GetSimulator()
        {
            // Each call returns a new simulator bound to this command.
            return new FHRefDeterminationSimulator(this);
        }

        #endregion  
      
    }

    internal class FHRefDeterminationSimulator : SimFHSimulatorBase
    {
        public FHRefDeterminationSimulator(FHRefDetermination command)
            : base(command)
        {
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // The deprecation warning is added on every validation; the error appears only when no
            // sample segment item named Potential exists.
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.OcpDeprecatedCommand, ExecCommand));
            if (((FHRefDetermination)ExecCommand).Sampler.SampleSegments.FindSampleSegmentItem("Potential") == null)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringFHRef_PotentialNeeds2BSampled, ExecCommand));
            }
            base.Validate(simulatorData, fix);
        }

        protected override void OnSimulate(SimulatedData simulatorData)
        {
            FHRefDetermination command = (FHRefDetermination)ExecCommand;
            // The simulated interface's OpenCircuitPotential is set to the current ReferenceValue,
            // as an OK close would do, and the value is also stored under the "FHRefDetermination"
            // key.
            GetSetValue openCircuitPotential = command.ElectroChemicalInterface.GetGetSetValueDescriptor().CreateGetSetValue("OpenCircuitPotential");
            openCircuitPotential.Value = command.ReferenceValue;
            GetInstrumentSimulator(simulatorData).SimulateGetSetValue(openCircuitPotential);
            simulatorData["FHRefDetermination"] = command.ReferenceValue;
            base.OnSimulate(simulatorData);
        }
    }

    internal class RefCommandUpdater : CommandUpdater
    {

        public RefCommandUpdater(FunctionHandler functionHandler, double polltime)
            : base(functionHandler, polltime)
        {
        }

        public override void OnStart()
        {
            // Parameters that belong to the property buffers are removed from the subscription
            // before the base start, so the base updater's polling leaves them out.
            foreach (HPropertyBufferContainer propBuf in (_functionHandler as FHRefDetermination).PropertyBufferContainers)
            {
                foreach (ICommandParameter cp in propBuf.PropertyCommandParameterDictionary.Values)
                {
                    if (_subscribedParameters.Contains(cp))
                    {
                        _subscribedParameters.Remove(cp);
                    }
                }
            }
            base.OnStart();
        }
    }
}
