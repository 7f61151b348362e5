/*
 * Samples an instrument's potential, and its current where available, until the potential settles,
 * then reports a reference value. OnLoad starts the sampler and the plot, then starts a
 * System.Timers.Timer. Each tick runs TimerUpdate on a pool thread, which reads the sampler and
 * feeds the windowed queues and the function handler's parameter lists. TimerUpdate then marshals
 * display work to TimerUpdateUI on the UI thread. The queues hold the last averageTime seconds, at
 * most AverageCount entries, of potential, elapsed time and dE/dt input. Sampling ends on timeout,
 * when the mean absolute dE/dt falls below the limit, or on Accept or Abort; Ready then sets
 * ResultingReference to either the window mean or its latest value.
 */
#region Using directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Graphics;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Maths;
using LanvaVan.NPlot;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
# endregion

namespace LanvaVan.Renteria
{
	#region Using directives

    using Timer = System.Timers.Timer;

	#endregion

    public class ReferenceDialog : Form
	{
		#region Declarations

		/// <summary>
		/// Keys shared by the per-signal dictionaries below; not every dictionary holds every key:
		/// _labels has no Current entry, and the average, minimum and maximum maps hold only
		/// Potential.
		/// </summary>
		private enum SupportedProps
		{
			Potential = 0,
			Time = 1,
			dEdt = 2,
			Current = 3,
		}

		/// <summary>
		/// Supplies the unit used when formatting each value; a null entry makes the Show methods
		/// print the plain number tagged (raw) instead.
		/// </summary>
		private readonly Dictionary<SupportedProps, HCalcProperty> _props;
		/// <summary>
		/// Latest value per signal, written by TimerUpdate on the timer thread and read by
		/// TimerUpdateUI; Time holds seconds left, not seconds elapsed.
		/// </summary>
		private readonly Dictionary<SupportedProps, double> _values;
		private readonly Dictionary<SupportedProps, Label> _labels;
		private readonly Dictionary<SupportedProps, Label> _texts;
        private readonly Dictionary<SupportedProps, Label> _labelsAverage;
        private readonly Dictionary<SupportedProps, Label> _labelsMinimum;
        private readonly Dictionary<SupportedProps, Label> _labelsMaximum;
		private readonly HEISampler _heiSampler;
		private readonly double _timeoutInSeconds;
		private double _intervalTime;
		private readonly double _dEdtLimit;
		private readonly double _averageTime;
		/// <summary>
		/// Sliding windows that LimitQueueSizeToRequestedSize trims; each tick enqueues into all
		/// three.
		/// </summary>
		private readonly Queue<double> _sampledPotentialList;
		private readonly Queue<double> _timeList;
		private readonly DerivativeQueue _dEdtList;
        /// <summary>
        /// Session-wide extremes, not windowed; the sentinel starting values are replaced by the
        /// first sample.
        /// </summary>
        private double _minimumPotential = double.MaxValue;
        private double _maximumPotential = double.MinValue;
		private IDataset _nplotDataset;
		
		private readonly FunctionHandler _fh;

		private readonly Font _boldFont;
		private readonly Font _regularFont;
		private readonly GeneralSettingsTable _dialogSettingsTable;

		/// <summary>
		/// Function handler parameter lists that are cleared and given only the newest value every
		/// tick; the full history goes to the ListResult properties instead.
		/// </summary>
		private readonly IList _fhPotentialList;
		private readonly IList _fhTimeList;
		private readonly IList _fhCurrentList;

		private DateTime _startTime;
		private DateTime _endTime;
		private DateTime _previousTime;
		/// <summary>
		/// Latches true the first time window trimming drops an entry and is never reset; it gates
		/// both the dE/dt display and the dE/dt accept rule.
		/// </summary>
		private bool _minimumTimeReached;
		/// <summary>
		/// NaN until SetResultingValue runs with a non-empty window.
		/// </summary>
		private double _resultingReference = Double.NaN;
		/// <summary>
		/// X index for the next plot point, incremented on each UI update.
		/// </summary>
		private int _index;

		#endregion

        /// <summary>
        /// Builds the designer controls and applies resource texts; the public constructor chains
        /// here first so the controls exist before it touches them.
        /// </summary>
        private ReferenceDialog()
		{
			InitializeComponent();
			InitializeComponentStrings();
		}

        /// <summary>
        /// Units are mixed: averageTime and timeoutInSeconds are seconds, while intervalTime is
        /// divided by 1e6 for the window count and by 1000 for the millisecond timer interval. For
        /// example, averageTime 10 and intervalTime 500000 give a 20-entry window and a 500 ms
        /// tick.
        /// </summary>
        public ReferenceDialog(FunctionHandler fh, HEISampler heiSampler, double timeoutInSeconds, double averageTime, double intervalTime, double dEditLimit, GeneralSettingsTable dialogSettingsTable, bool useAverageOCP)
            : this()
		{
			TheRenteria instrCom = TheRenteria.FindInstance(heiSampler.HTimeProperty);
			if (instrCom != null && instrCom.Connection != null)
			{
				Text = Text + " - " + instrCom.Connection.RenteriaConnectionInfo.InstrumentId.SerialUsedInUI;
			}

			DialogResult = DialogResult.None;

            // Math.Max keeps at least one entry when averageTime is so short that the ratio rounds
            // to zero.
            int count = Math.Max(1, Convert.ToInt32((averageTime * 1e6) / intervalTime));

			_averageTime = averageTime;

			_heiSampler = heiSampler;

            _fh = fh;

			_timeoutInSeconds = timeoutInSeconds;

            _sampledPotentialList = new Queue<double>(count);
            _timeList = new Queue<double>(count);

            _dEdtList = new DerivativeQueue();
			
			_intervalTime = intervalTime;
			_dEdtLimit = dEditLimit;

			lbl_dEdtLimit.Text = string.Format(new SIFormat(), "{0:#4$V/s}", dEditLimit);

			_props = new Dictionary<SupportedProps, HCalcProperty>();

			HCalcProperty potential = new HCalcProperty("EI_0.Calc" + SystemSignal.Potential, "V");
            _props.Add(SupportedProps.Potential, potential);

			HCalcProperty time = new HCalcProperty("Time", "s");
			_props.Add(SupportedProps.Time, time);

			HCalcProperty dEdt = new HCalcProperty("dEdt", "V/s");
			_props.Add(SupportedProps.dEdt, dEdt);

			HCalcProperty current = new HCalcProperty("EI_0.Calc" + SystemSignal.Current, "A");
			_props.Add(SupportedProps.Current, potential);

			_values = new Dictionary<SupportedProps, double>();
            _values.Add(SupportedProps.Potential, 0);
			_values.Add(SupportedProps.Time, 0);
			_values.Add(SupportedProps.dEdt, 0);
            _values.Add(SupportedProps.Current, 0);

			_labels = new Dictionary<SupportedProps, Label>();
			_labels.Add(SupportedProps.Potential, lblSampledSignalRT);
			_labels.Add(SupportedProps.Time, lblSampledTimeRT);
 			_labels.Add(SupportedProps.dEdt, lbl_dEdt);

            _labelsAverage = new Dictionary<SupportedProps, Label>();
            _labelsAverage.Add(SupportedProps.Potential, lblSampledSignalAvg);

            _labelsMinimum = new Dictionary<SupportedProps, Label>();
            _labelsMinimum.Add(SupportedProps.Potential, lblSampledSignalMin);

            _labelsMaximum = new Dictionary<SupportedProps, Label>();
            _labelsMaximum.Add(SupportedProps.Potential, lblSampledSignalMax);

			_texts = new Dictionary<SupportedProps, Label>();
			_texts.Add(SupportedProps.Potential, lblTextSampledSignal);

			// AverageCount sizes the plot dataset in InitializeSample and caps every queue in
			// LimitQueueSizeToRequestedSize; because it is publicly settable, a change takes
			// effect at the next trim.
			AverageCount = count;
			_previousTime = DateTime.Now; // to get an initial positive dE/dt

			_fhPotentialList = (_fh.CommandParameters13["EI_0.Calc" + SystemSignal.Potential].Value as IList);
			PotentialListResult = new List<double>();
			_fhTimeList = (_fh.CommandParameters13["Calc" + SystemSignal.Time].Value as IList);
			TimeListResult = new List<double>();
			// The current list is wired only when the handler has that parameter; otherwise
			// _fhCurrentList and CurrentListResult stay null and TimerUpdate skips current output.
			if (_fh.CommandParameters13.Contains("EI_0.Calc" + SystemSignal.Current))
			{
				ICommandParameter fhcp = _fh.CommandParameters13["EI_0.Calc" + SystemSignal.Current];
				_fhCurrentList = (fhcp.Value as IList);
				CurrentListResult = new List<double>();
			}
			
			systemtimer = new System.Timers.Timer();
			// Convert.ToInt32 rounds intervalTime/1000 to whole milliseconds.
			systemtimer.Interval = Convert.ToInt32(intervalTime / 1000);
			systemtimer.Elapsed += systemtimer_Elapsed;

			_boldFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			_regularFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			// Needed here because setting the radio buttons below raises CheckedChanged only when
			// a value changes; with useAverageOCP true the designer default already matches and no
			// event would set the fonts.
			SetApplicableBoldFont();

			_dialogSettingsTable = dialogSettingsTable;

			rbAverageOcp.Checked = useAverageOCP;
			rbLastOcp.Checked = !useAverageOCP;
		}

		#region Protected methods

		/// <summary>
		/// InitializeSample must finish before the timer starts, because TimerUpdate uses
		/// _startTime, _endTime and _nplotDataset, which it sets.
		/// </summary>
		protected override void OnLoad(EventArgs e)
        {
			base.OnLoad(e);

			// Without this a lot of 'control accessed from non-owning thread' errors. For unknown reason.
			Invoke(new InitializeSampleDelegate(InitializeSample));

			systemtimer.Start();
		}

        private delegate void InitializeSampleDelegate();

		/// <summary>
		/// Registers the sampler with the handler's function call layer and starts it. It fixes the
		/// timeout deadline from now and rebuilds the plot as a real-time dataset of AverageCount
		/// points, with the dE/dt limit drawn as a horizontal line.
		/// </summary>
		private void InitializeSample()
		{
			_heiSampler.CreateOrAddRefEmbObject(_fh.EFunctionHandler.FunctionCallLayer);
			
			_heiSampler.PrepareAndSample();

            _startTime = DateTime.Now;
            _endTime = _startTime + TimeSpan.FromSeconds(_timeoutInSeconds);

			_nplot2d.Clear();
			_nplotDataset = _nplot2d.Datasets.AddNewRealTime(AverageCount, PlotStyle.CombiPlot, "OCP Determination");

			#region Apply Graph settings from Settings file

			// Stored graph settings are applied before the axis range below, so the range set
			// afterwards overrides any stored scale on that axis.
			if (_dialogSettingsTable != null)
			{
				SettingsTable settingsTable = _dialogSettingsTable.NPlotDatasetSettingsTable2D;
				if (settingsTable != null)
				{
					settingsTable.ApplyTo(_nplot2d, _nplotDataset);
				}

				settingsTable = _dialogSettingsTable.NPlotSettingsTable2D;
				if (settingsTable != null)
				{
					settingsTable.ApplyTo(_nplot2d);
				}
			}

			#endregion

			// A zero limit becomes 1e-6 only for the axis range, so the initial span is not 0 to
			// 0; a limit of 1e-3 V/s gives 0.85e-3 to 1.2e-3. The drawn line still uses the
			// unmodified _dEdtLimit.
			double limit = _dEdtLimit;
			if (limit == 0)
			{
				limit = 1e-6;
			}

			_nplot2d.Axes[1].ScaleMaxValue = 1.2 * limit;
			_nplot2d.Axes[1].ScaleMinValue = 0.85 * limit;

			var additionalDrawable = new List<IDrawable2D>();
			additionalDrawable.Add(new HorizontalLine2D(_dEdtLimit, new Pen(Color.YellowGreen)));
			((NPlot2DDataset)_nplotDataset).AdditionalDrawables = additionalDrawable;

			_nplot2d.Axes[0].Enabled = true;
			_nplot2d.Axes[1].Enabled = true;
		}

		#endregion Protected methods

		#region Public methods

        /// <summary>
        /// Full history of every tick's values, kept after the dialog closes; CurrentListResult is
        /// null when the handler has no current parameter.
        /// </summary>
        public IList PotentialListResult { get; }
        public IList TimeListResult { get; }
        public IList CurrentListResult { get; }

		/// <summary>
		/// Overwrites designer texts with resource strings; lblTextSampledSignal is assigned twice,
		/// and the later Potential text is the one that remains.
		/// </summary>
		private void InitializeComponentStrings()
		{
			lblTextSampledSignal.Text = Properties.Resource.CalcPotential;
			btnAbort.Text = Properties.Resource.ButtonAbort;
			btnAccept.Text = Properties.Resource.ButtonAccept;
			Text = Properties.Resource.DetermineOcp;
			cbdEdt.Text = Properties.Resource.AcceptOnLimitdEdt;
			cbTimeout.Text = Properties.Resource.AcceptOnTimeout;
			lblTextSampledSignal.Text = Properties.Resource.Potential;
			lblTextLimitdEdt.Text = Properties.Resource.LimitdEdt;
			lblTxtTimeLeft.Text = Properties.Resource.TimeLeft;
			lblTextdEdt.Text = Properties.Resource.dEdt;
			lblTextMinimum.Text = Properties.Resource.Minimum;
			lblTextLatestValue.Text = Properties.Resource.LatestValue;
			lblTextMaximum.Text = Properties.Resource.Maximum;
			lblTextAverage.Text = Properties.Resource.Average;
			rbAverageOcp.Text = Properties.Resource.AverageOcp;
			rbLastOcp.Text = Properties.Resource.LastOcp;
		}

		public int AverageCount { get; set; }

        /// <summary>
        /// Drops the oldest entries until at most newSize remain and returns the same queue
        /// instance; a newSize of zero or less empties it.
        /// </summary>
        private static Queue<T> AdjustQueueSize<T>(Queue<T> queue, int newSize)
        {
            while (queue.Count > newSize)
            {
                queue.Dequeue();
            }
            return queue;
        }

        /// <summary>
        /// The timer is stopped and its handler detached before the sampler connection is released.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
			_nplot2d.Clear();

			systemtimer.Stop();
			systemtimer.Elapsed -= systemtimer_Elapsed;

			_heiSampler.ReleaseConnection();

			base.OnFormClosed(e);
		}

		/// <summary>
		/// Finds the instrument owning hEqcm and adds its calculated property named Calc plus the
		/// enum name. It throws ArgumentException when no instrument is found and adds nothing when
		/// the property is missing; Dictionary.Add throws if name is already a key.
		/// </summary>
		private void FindAndAddProperty(HEqcm hEqcm, SupportedProps name)
		{
			TheRenteria instrCom = TheRenteria.FindInstance(hEqcm);
			if (instrCom == null)
			{
				throw new ArgumentException("Couldn't find TheRenteria object for given HEqcm");
			}

            HCalcProperty calcProp = instrCom.GetInstrument().Signals.CalcProperties.FindPropertyByRole(hEqcm.RoleUri, "Calc" + name);

			if (calcProp != null)
			{
				_props.Add(name, calcProp);
			}
		}

		/// <summary>
		/// Formats with SIFormat's #4$ pattern plus the property's unit, for example #4$V for
		/// potential. Only keys present in _labels can be shown.
		/// </summary>
		private void ShowValue(SupportedProps w, object value)
		{
			double scalarValue = Convert.ToDouble(value);
			if (_props[w] != null)
			{
				_labels[w].Text = string.Format(new SIFormat(), "{0:#4$" + _props[w].Unit + "}", scalarValue);
			}
			else
			{
				_labels[w].Text = string.Format("{0} (raw)", scalarValue);
			}
		}

        /// <summary>
        /// Same formatting as ShowValue, applied to Statistics.Mean over the queue's current
        /// contents, that is, the averaging window rather than the whole run.
        /// </summary>
        private void ShowAverageValue<T>(SupportedProps w, Queue<T> value)
        {
            double scalarValue = Statistics.Mean(value.ToArray());
            if (_props[w] != null)
            {
                _labelsAverage[w].Text = string.Format(new SIFormat(), "{0:#4$" + _props[w].Unit + "}", scalarValue);
            }
            else
            {
                _labelsAverage[w].Text = string.Format("{0} (raw)", scalarValue);
            }
        }

        /// <summary>
        /// The minimum and maximum variants write to their own label maps, which hold only
        /// Potential.
        /// </summary>
        private void ShowMinimumValue<T>(SupportedProps w, T value)
        {
            double scalarValue = Convert.ToDouble(value);
            if (_props[w] != null)
            {
                _labelsMinimum[w].Text = string.Format(new SIFormat(), "{0:#4$" + _props[w].Unit + "}", scalarValue);
            }
            else
            {
                _labelsMinimum[w].Text = string.Format("{0} (raw)", scalarValue);
            }
        }

        private void ShowMaximumValue<T>(SupportedProps w, T value)
        {
            double scalarValue = Convert.ToDouble(value);
            if (_props[w] != null)
            {
                _labelsMaximum[w].Text = string.Format(new SIFormat(), "{0:#4$" + _props[w].Unit + "}", scalarValue);
            }
            else
            {
                _labelsMaximum[w].Text = string.Format("{0} (raw)", scalarValue);
            }
        }

		/// <summary>
		/// Stopping first keeps ticks from overlapping, because Elapsed is raised on a pool thread
		/// and could fire again while a slow TimerUpdate still runs. Once Ready or Abort has set
		/// DialogResult, the timer is not restarted.
		/// </summary>
		private void systemtimer_Elapsed(object sender, EventArgs e)
		{
			systemtimer.Stop();

			TimerUpdate();

			// In some cases this will result in an exception otherwise.
			if (DialogResult == DialogResult.None)
			{
				systemtimer.Start();
			}
		}

		// The polling is part of the timer thread, i.e. not the GUI thread
		private void TimerUpdate()
		{
			// A single timestamp per tick feeds the dE/dt spacing, the elapsed time and the time
			// left, so all three agree.
			DateTime now = DateTime.Now;

			_heiSampler.Sample(_fh.EFunctionHandler.FunctionCallLayer);

			// Use buffers to update objects
			foreach (HPropertyBufferContainer pbc in ((IPropertyBufferSupport)_fh).PropertyBufferContainers)
			{
				pbc.Store();
			}

			// Only properties named exactly Potential or Current are copied; if one is absent this
			// tick, its previous value is reused.
			IEnumerable<HCalcProperty> calcProperties = _heiSampler.CollectCalcProperties();
			foreach (HCalcProperty calc in calcProperties)
			{
				if (calc.Name == SystemSignal.Potential.ToString())
				{
					_values[SupportedProps.Potential] = calc.Value;
				}
				else
					if (calc.Name == SystemSignal.Current.ToString())
					{
						_values[SupportedProps.Current] = calc.Value;
					}
			}

			double currentPotential = _values[SupportedProps.Potential];

            _sampledPotentialList.Enqueue(currentPotential);

            // Extremes cover every sample since the dialog opened, unlike the average, which
            // covers only the window.
            if (_minimumPotential > currentPotential)
            {
                _minimumPotential = currentPotential;
            }
            if (_maximumPotential < currentPotential)
            {
                _maximumPotential = currentPotential;
            }

            // The handler's list gets only the newest value, and Number of datapoints grows by
            // that list's count, one per tick, while PotentialListResult keeps the full run.
            _fhPotentialList.Clear();
			_fhPotentialList.Add(currentPotential);
			PotentialListResult.Add(currentPotential);
			int datapoints = _fh.CommandParameters13["Number of datapoints"].ValueAsInt + _fhPotentialList.Count;
			_fh.CommandParameters13["Number of datapoints"].Value = datapoints;

			// DeltaT is set to the time since the previous tick before the potential is enqueued;
			// on the first tick it spans from construction.
			_dEdtList.DeltaT = (now - _previousTime).TotalSeconds;
			_dEdtList.Enqueue(currentPotential);

			// If the TDS doesn't include a current output dont empty the _fhCurrentList
			if (_fhCurrentList != null)
			{
				_fhCurrentList.Clear();
				_fhCurrentList.Add(_values[SupportedProps.Current]);
				CurrentListResult.Add(_values[SupportedProps.Current]);
			}

			TimeSpan current = now - _startTime;
			TimeSpan timeLeft = _endTime - now;

            // Time left is rounded to 0.1 s and clamped at zero; a deadline passed by 0.3 s gives
            // -0.3, which is then set to 0.
            _values[SupportedProps.Time] = Math.Round(timeLeft.TotalSeconds, 1);
			if (_values[SupportedProps.Time] < 0)
			{
				_values[SupportedProps.Time] = 0;
			}

			_timeList.Enqueue(current.TotalSeconds);

			_fhTimeList.Clear();
			_fhTimeList.Add(current.TotalSeconds);
			TimeListResult.Add(current.TotalSeconds);

			// Once trimming removes anything, the flag stays true; a later false return does not
			// clear it.
			if (LimitQueueSizeToRequestedSize(current.TotalSeconds))
			{
				_minimumTimeReached = true;
			}

			// Mean of absolute values, so rising and falling drift both keep dE/dt above the
			// limit.
			_values[SupportedProps.dEdt] = Statistics.MeanAbs(_dEdtList.ToArray());

			// Invoke blocks the timer thread until the UI update, including any Ready and Close,
			// has run.
			try
			{
				if (InvokeRequired)
				{
					Invoke(new TimerUpdateDelegate(TimerUpdateUI));
				}
				else
				{
					TimerUpdateUI();
				}
			}
			catch (ObjectDisposedException)
			{
				// The timer thread might be running, the GUI might be disposed already.
			}

			// Updated last so the next tick's DeltaT spans from this tick to the next.
			_previousTime = now;
		}

        private delegate void TimerUpdateDelegate();

		/// <summary>
		/// Runs on the UI thread: refreshes the labels, appends an (elapsed time, dE/dt) point,
		/// widens the dE/dt axis as needed, then checks the two accept rules.
		/// </summary>
		private void TimerUpdateUI()
		{
            ShowValue(SupportedProps.Potential, _values[SupportedProps.Potential]);

			_labels[SupportedProps.Time].Text = string.Format("{0:#0.0} {1}", _values[SupportedProps.Time], _props[SupportedProps.Time].Unit);
			// dE/dt shows as "-" until the window has been trimmed once.
			if (_minimumTimeReached)
			{
				_labels[SupportedProps.dEdt].Text = string.Format(new SIFormat(), "{0:#4$" + _props[SupportedProps.dEdt].Unit + "}", _values[SupportedProps.dEdt]);
			}
			else
			{
				_labels[SupportedProps.dEdt].Text = "-";
			}

			// Average, over AverageTime sampling time, of the potential
			ShowAverageValue(SupportedProps.Potential, _sampledPotentialList);
            ShowMinimumValue(SupportedProps.Potential, _minimumPotential);
            ShowMaximumValue(SupportedProps.Potential, _maximumPotential);

			double time = _timeList.Last();
			XYPosition position = new XYPosition(_index++, time, _values[SupportedProps.dEdt]);
			_nplotDataset.AddDatapoint(position);

			// The axis only widens: the top grows to 1.2 times a larger value and the bottom drops
			// to 0.85 times a smaller one.
			if (position.Y*1.2 > _nplot2d.Axes[1].ScaleMaxValue)
			{
				_nplot2d.Axes[1].ScaleMaxValue = position.Y*1.2;
			}

			if (position.Y*0.85 < _nplot2d.Axes[1].ScaleMinValue)
			{
				_nplot2d.Axes[1].ScaleMinValue = position.Y*0.85;
			}

			// When the top exceeds 100 times the bottom's magnitude, the bottom moves below zero
			// to a fifth of the top; a top of 1.2e-3 and a bottom of 8.5e-7 give a new bottom of
			// -2.4e-4.
			if (Math.Abs(_nplot2d.Axes[1].ScaleMaxValue) > 100*Math.Abs(_nplot2d.Axes[1].ScaleMinValue))
			{
				_nplot2d.Axes[1].ScaleMinValue = -Math.Abs(_nplot2d.Axes[1].ScaleMaxValue/5);
			}

			_nplot2d.Refresh();

			// Timeout is checked first. Either rule ends in Ready, after which DialogResult is no
			// longer None, so the tick handler does not restart the timer.
			if (_values[SupportedProps.Time] <= 0 && cbTimeout.Checked)
			{
				Ready();
				return;
			}

			// Also requires _minimumTimeReached, so a window that has never been trimmed cannot
			// end sampling.
			if (_values[SupportedProps.dEdt] < _dEdtLimit && cbdEdt.Checked && _minimumTimeReached)
			{
				Ready();
				return;
			}
		}

		// To prevent bad behavior on slow response of the device this method is called with the current time past (TotalSeconds)
		private bool LimitQueueSizeToRequestedSize(double currentTimePast)
		{
			bool minTimeReached = false; // Prevents accidental closing of dialog due to too fast response queue fill up

			while (_timeList.Count > AverageCount)
			{
				minTimeReached = true;
				_timeList.Dequeue();
			}

			while (_sampledPotentialList.Count > AverageCount)
			{
				_sampledPotentialList.Dequeue();
			}

			while (_dEdtList.Count > AverageCount)
			{
				_dEdtList.Dequeue();
			}

			// The age trim dequeues from all three queues together, so they are shortened in step
			// by position.
			while (_timeList.Count > 0)
			{
				double dBase = _timeList.Peek();
				if (currentTimePast - dBase <= _averageTime)
				{
					break;
				}

				minTimeReached = true;
				_timeList.Dequeue();
				_sampledPotentialList.Dequeue();
				_dEdtList.Dequeue();
			}

			return minTimeReached;
		}

		/// <summary>
		/// Shared by both accept rules and the Accept button: it stops sampling, fixes
		/// ResultingReference from the current window, then closes with OK.
		/// </summary>
		private void Ready()
		{
			systemtimer.Stop();
			SetResultingValue();
            DialogResult = DialogResult.OK;
            Close();
		}

		private void btnAccept_Click(object sender, EventArgs e)
		{
			Ready();
		}

		/// <summary>
		/// Closes with Abort without computing a result.
		/// </summary>
		private void btnAbort_Click(object sender, EventArgs e)
		{
			systemtimer.Stop();
            DialogResult = DialogResult.Abort;
            Close();
		}

		/// <summary>
		/// With an empty window the result is left as it was. Otherwise it is the window mean when
		/// Average OCP is selected, or else the newest sample; a window of 0.100, 0.102 and 0.104 V
		/// gives 0.102 or 0.104.
		/// </summary>
		private void SetResultingValue()
		{
			IList<double> values = _sampledPotentialList.ToArray();
			if (values == null || values.Count == 0)
			{
				return;
			}

			if (rbAverageOcp.Checked)
			{
				ResultingReference = Statistics.Mean(values);
				return;
			}

			ResultingReference = values[values.Count - 1];
		}

		public double ResultingReference
		{
			get { return _resultingReference; }
			private set	{ _resultingReference = value; }
		}

		private void rbAverageOcp_CheckedChanged(object sender, EventArgs e)
		{
			SetApplicableBoldFont();
		}

		private void rbLastOcp_CheckedChanged(object sender, EventArgs e)
		{
			SetApplicableBoldFont();
		}

		/// <summary>
		/// Bolds the label whose value becomes the result: the latest value for Last OCP, the
		/// average otherwise.
		/// </summary>
		private void SetApplicableBoldFont()
		{
			if (rbLastOcp.Checked)
			{
				lblSampledSignalRT.Font = _boldFont;
				lblSampledSignalAvg.Font = _regularFont;
				return;
			}

			lblSampledSignalRT.Font = _regularFont;
			lblSampledSignalAvg.Font = _boldFont;
		}

		#endregion Public methods

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnAccept;
		private System.Windows.Forms.Label lblSampledSignalAvg;
		private System.Windows.Forms.Timer timer1;
		private Timer systemtimer;
		private System.Windows.Forms.GroupBox groupBoxBottom;
		private System.Windows.Forms.Label lblTextSampledSignal;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblSampledSignalRT;
		private System.Windows.Forms.Label lblSampledSignalMax;
		private System.Windows.Forms.Label lblTextMaximum;
		private System.Windows.Forms.Label lblTextAverage;
		private System.Windows.Forms.Label lblTextLatestValue;
		private System.Windows.Forms.Label lblTextdEdt;
		private System.Windows.Forms.Label lbl_dEdt;
		private System.Windows.Forms.Label lblTextMinimum;
		private System.Windows.Forms.Label lblSampledSignalMin;
		private System.Windows.Forms.Label lblTxtTimeLeft;
		private System.Windows.Forms.Label lblSampledTimeRT;
		private System.Windows.Forms.GroupBox groupBoxFill;
		private LanvaVan.Graphics.NPlot2DPlot _nplot2d;
		private System.Windows.Forms.CheckBox cbTimeout;
		private System.Windows.Forms.CheckBox cbdEdt;
		private System.Windows.Forms.Label lbl_dEdtLimit;
		private System.Windows.Forms.Label lblTextLimitdEdt;
		private System.Windows.Forms.RadioButton rbAverageOcp;
		private System.Windows.Forms.RadioButton rbLastOcp;
		private System.Windows.Forms.Button btnAbort;

		/// <summary>
		/// Disposes only what was added to components, which here is timer1; systemtimer is created
		/// outside the designer and is not in that container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout places the statistics labels docked at the top, the plot filling the middle, and
		/// the accept options and buttons docked at the bottom. Accept and Abort also carry
		/// DialogResult values, which their click handlers set explicitly as well.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnAccept = new System.Windows.Forms.Button();
			this.lblSampledSignalAvg = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.groupBoxBottom = new System.Windows.Forms.GroupBox();
			this.btnAbort = new System.Windows.Forms.Button();
			this.rbLastOcp = new System.Windows.Forms.RadioButton();
			this.rbAverageOcp = new System.Windows.Forms.RadioButton();
			this.cbdEdt = new System.Windows.Forms.CheckBox();
			this.cbTimeout = new System.Windows.Forms.CheckBox();
			this.lblTextSampledSignal = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lbl_dEdtLimit = new System.Windows.Forms.Label();
			this.lblTextLimitdEdt = new System.Windows.Forms.Label();
			this.lblTxtTimeLeft = new System.Windows.Forms.Label();
			this.lblSampledTimeRT = new System.Windows.Forms.Label();
			this.lblTextdEdt = new System.Windows.Forms.Label();
			this.lbl_dEdt = new System.Windows.Forms.Label();
			this.lblTextMinimum = new System.Windows.Forms.Label();
			this.lblSampledSignalMin = new System.Windows.Forms.Label();
			this.lblTextLatestValue = new System.Windows.Forms.Label();
			this.lblTextMaximum = new System.Windows.Forms.Label();
			this.lblTextAverage = new System.Windows.Forms.Label();
			this.lblSampledSignalMax = new System.Windows.Forms.Label();
			this.lblSampledSignalRT = new System.Windows.Forms.Label();
			this.groupBoxFill = new System.Windows.Forms.GroupBox();
			this._nplot2d = new LanvaVan.Graphics.NPlot2DPlot();
			this.groupBoxBottom.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBoxFill.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnAccept
			// 
			this.btnAccept.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnAccept.Location = new System.Drawing.Point(525, 39);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(76, 23);
			this.btnAccept.TabIndex = 0;
			this.btnAccept.TabStop = false;
			this.btnAccept.Text = "Accept";
			this.btnAccept.UseVisualStyleBackColor = true;
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			// 
			// lblSampledSignalAvg
			// 
			this.lblSampledSignalAvg.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblSampledSignalAvg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSampledSignalAvg.Location = new System.Drawing.Point(198, 44);
			this.lblSampledSignalAvg.Name = "lblSampledSignalAvg";
			this.lblSampledSignalAvg.Size = new System.Drawing.Size(72, 21);
			this.lblSampledSignalAvg.TabIndex = 2;
			this.lblSampledSignalAvg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			// 
			// groupBoxBottom
			// 
			this.groupBoxBottom.Controls.Add(this.btnAbort);
			this.groupBoxBottom.Controls.Add(this.rbLastOcp);
			this.groupBoxBottom.Controls.Add(this.rbAverageOcp);
			this.groupBoxBottom.Controls.Add(this.cbdEdt);
			this.groupBoxBottom.Controls.Add(this.btnAccept);
			this.groupBoxBottom.Controls.Add(this.cbTimeout);
			this.groupBoxBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBoxBottom.Location = new System.Drawing.Point(0, 418);
			this.groupBoxBottom.Name = "groupBoxBottom";
			this.groupBoxBottom.Size = new System.Drawing.Size(613, 79);
			this.groupBoxBottom.TabIndex = 3;
			this.groupBoxBottom.TabStop = false;
			// 
			// btnAbort
			// 
			this.btnAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAbort.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btnAbort.Location = new System.Drawing.Point(443, 39);
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.Size = new System.Drawing.Size(76, 23);
			this.btnAbort.TabIndex = 25;
			this.btnAbort.TabStop = false;
			this.btnAbort.Text = "Abort";
			this.btnAbort.UseVisualStyleBackColor = true;
			this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
			// 
			// rbLastOcp
			// 
			this.rbLastOcp.AutoSize = true;
			this.rbLastOcp.Location = new System.Drawing.Point(168, 45);
			this.rbLastOcp.Name = "rbLastOcp";
			this.rbLastOcp.Size = new System.Drawing.Size(70, 17);
			this.rbLastOcp.TabIndex = 24;
			this.rbLastOcp.Text = "Last OCP";
			this.rbLastOcp.UseVisualStyleBackColor = true;
			this.rbLastOcp.CheckedChanged += new System.EventHandler(this.rbLastOcp_CheckedChanged);
			// 
			// rbAverageOcp
			// 
			this.rbAverageOcp.AutoSize = true;
			this.rbAverageOcp.Checked = true;
			this.rbAverageOcp.Location = new System.Drawing.Point(168, 22);
			this.rbAverageOcp.Name = "rbAverageOcp";
			this.rbAverageOcp.Size = new System.Drawing.Size(90, 17);
			this.rbAverageOcp.TabIndex = 23;
			this.rbAverageOcp.TabStop = true;
			this.rbAverageOcp.Text = "Average OCP";
			this.rbAverageOcp.UseVisualStyleBackColor = true;
			this.rbAverageOcp.CheckedChanged += new System.EventHandler(this.rbAverageOcp_CheckedChanged);
			// 
			// cbdEdt
			// 
			this.cbdEdt.AutoSize = true;
			this.cbdEdt.Checked = true;
			this.cbdEdt.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbdEdt.Location = new System.Drawing.Point(27, 45);
			this.cbdEdt.Name = "cbdEdt";
			this.cbdEdt.Size = new System.Drawing.Size(125, 17);
			this.cbdEdt.TabIndex = 22;
			this.cbdEdt.Text = "Accept on dE/dt limit";
			this.cbdEdt.UseVisualStyleBackColor = true;
			// 
			// cbTimeout
			// 
			this.cbTimeout.AutoSize = true;
			this.cbTimeout.Checked = true;
			this.cbTimeout.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbTimeout.Location = new System.Drawing.Point(27, 22);
			this.cbTimeout.Name = "cbTimeout";
			this.cbTimeout.Size = new System.Drawing.Size(117, 17);
			this.cbTimeout.TabIndex = 21;
			this.cbTimeout.Text = "Accept on time limit";
			this.cbTimeout.UseVisualStyleBackColor = true;
			// 
			// lblTextSampledSignal
			// 
			this.lblTextSampledSignal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTextSampledSignal.Location = new System.Drawing.Point(27, 44);
			this.lblTextSampledSignal.Name = "lblTextSampledSignal";
			this.lblTextSampledSignal.Size = new System.Drawing.Size(83, 22);
			this.lblTextSampledSignal.TabIndex = 2;
			this.lblTextSampledSignal.Text = "Potential:";
			this.lblTextSampledSignal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lbl_dEdtLimit);
			this.groupBox2.Controls.Add(this.lblTextLimitdEdt);
			this.groupBox2.Controls.Add(this.lblTxtTimeLeft);
			this.groupBox2.Controls.Add(this.lblSampledTimeRT);
			this.groupBox2.Controls.Add(this.lblTextdEdt);
			this.groupBox2.Controls.Add(this.lbl_dEdt);
			this.groupBox2.Controls.Add(this.lblTextMinimum);
			this.groupBox2.Controls.Add(this.lblSampledSignalMin);
			this.groupBox2.Controls.Add(this.lblTextLatestValue);
			this.groupBox2.Controls.Add(this.lblTextMaximum);
			this.groupBox2.Controls.Add(this.lblTextAverage);
			this.groupBox2.Controls.Add(this.lblSampledSignalMax);
			this.groupBox2.Controls.Add(this.lblSampledSignalRT);
			this.groupBox2.Controls.Add(this.lblTextSampledSignal);
			this.groupBox2.Controls.Add(this.lblSampledSignalAvg);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Location = new System.Drawing.Point(0, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(613, 110);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			// 
			// lbl_dEdtLimit
			// 
			this.lbl_dEdtLimit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbl_dEdtLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_dEdtLimit.Location = new System.Drawing.Point(510, 43);
			this.lbl_dEdtLimit.Name = "lbl_dEdtLimit";
			this.lbl_dEdtLimit.Size = new System.Drawing.Size(72, 22);
			this.lbl_dEdtLimit.TabIndex = 22;
			this.lbl_dEdtLimit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTextLimitdEdt
			// 
			this.lblTextLimitdEdt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTextLimitdEdt.Location = new System.Drawing.Point(432, 43);
			this.lblTextLimitdEdt.Name = "lblTextLimitdEdt";
			this.lblTextLimitdEdt.Size = new System.Drawing.Size(75, 22);
			this.lblTextLimitdEdt.TabIndex = 21;
			this.lblTextLimitdEdt.Text = "Limit dE/dt:";
			this.lblTextLimitdEdt.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTxtTimeLeft
			// 
			this.lblTxtTimeLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTxtTimeLeft.Location = new System.Drawing.Point(27, 71);
			this.lblTxtTimeLeft.Name = "lblTxtTimeLeft";
			this.lblTxtTimeLeft.Size = new System.Drawing.Size(83, 22);
			this.lblTxtTimeLeft.TabIndex = 20;
			this.lblTxtTimeLeft.Text = "Time left:";
			this.lblTxtTimeLeft.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblSampledTimeRT
			// 
			this.lblSampledTimeRT.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblSampledTimeRT.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSampledTimeRT.Location = new System.Drawing.Point(120, 73);
			this.lblSampledTimeRT.Name = "lblSampledTimeRT";
			this.lblSampledTimeRT.Size = new System.Drawing.Size(72, 20);
			this.lblSampledTimeRT.TabIndex = 19;
			this.lblSampledTimeRT.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTextdEdt
			// 
			this.lblTextdEdt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTextdEdt.Location = new System.Drawing.Point(439, 71);
			this.lblTextdEdt.Name = "lblTextdEdt";
			this.lblTextdEdt.Size = new System.Drawing.Size(68, 22);
			this.lblTextdEdt.TabIndex = 18;
			this.lblTextdEdt.Text = "dE/dt:";
			this.lblTextdEdt.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_dEdt
			// 
			this.lbl_dEdt.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbl_dEdt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_dEdt.Location = new System.Drawing.Point(510, 72);
			this.lbl_dEdt.Name = "lbl_dEdt";
			this.lbl_dEdt.Size = new System.Drawing.Size(72, 22);
			this.lbl_dEdt.TabIndex = 17;
			this.lbl_dEdt.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTextMinimum
			// 
			this.lblTextMinimum.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTextMinimum.Location = new System.Drawing.Point(279, 43);
			this.lblTextMinimum.Name = "lblTextMinimum";
			this.lblTextMinimum.Size = new System.Drawing.Size(61, 19);
			this.lblTextMinimum.TabIndex = 16;
			this.lblTextMinimum.Text = "Minimum:";
			this.lblTextMinimum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblSampledSignalMin
			// 
			this.lblSampledSignalMin.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblSampledSignalMin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSampledSignalMin.Location = new System.Drawing.Point(346, 44);
			this.lblSampledSignalMin.Name = "lblSampledSignalMin";
			this.lblSampledSignalMin.Size = new System.Drawing.Size(72, 21);
			this.lblSampledSignalMin.TabIndex = 15;
			this.lblSampledSignalMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTextLatestValue
			// 
			this.lblTextLatestValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTextLatestValue.Location = new System.Drawing.Point(117, 25);
			this.lblTextLatestValue.Name = "lblTextLatestValue";
			this.lblTextLatestValue.Size = new System.Drawing.Size(79, 19);
			this.lblTextLatestValue.TabIndex = 14;
			this.lblTextLatestValue.Text = "Latest value";
			this.lblTextLatestValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTextMaximum
			// 
			this.lblTextMaximum.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTextMaximum.Location = new System.Drawing.Point(276, 72);
			this.lblTextMaximum.Name = "lblTextMaximum";
			this.lblTextMaximum.Size = new System.Drawing.Size(64, 19);
			this.lblTextMaximum.TabIndex = 13;
			this.lblTextMaximum.Text = "Maximum:";
			this.lblTextMaximum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTextAverage
			// 
			this.lblTextAverage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTextAverage.Location = new System.Drawing.Point(200, 25);
			this.lblTextAverage.Name = "lblTextAverage";
			this.lblTextAverage.Size = new System.Drawing.Size(70, 19);
			this.lblTextAverage.TabIndex = 12;
			this.lblTextAverage.Text = "Average";
			this.lblTextAverage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblSampledSignalMax
			// 
			this.lblSampledSignalMax.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblSampledSignalMax.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSampledSignalMax.Location = new System.Drawing.Point(346, 73);
			this.lblSampledSignalMax.Name = "lblSampledSignalMax";
			this.lblSampledSignalMax.Size = new System.Drawing.Size(72, 21);
			this.lblSampledSignalMax.TabIndex = 11;
			this.lblSampledSignalMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblSampledSignalRT
			// 
			this.lblSampledSignalRT.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblSampledSignalRT.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSampledSignalRT.Location = new System.Drawing.Point(120, 44);
			this.lblSampledSignalRT.Name = "lblSampledSignalRT";
			this.lblSampledSignalRT.Size = new System.Drawing.Size(72, 21);
			this.lblSampledSignalRT.TabIndex = 9;
			this.lblSampledSignalRT.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBoxFill
			// 
			this.groupBoxFill.Controls.Add(this._nplot2d);
			this.groupBoxFill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxFill.Location = new System.Drawing.Point(0, 110);
			this.groupBoxFill.Name = "groupBoxFill";
			this.groupBoxFill.Size = new System.Drawing.Size(613, 308);
			this.groupBoxFill.TabIndex = 5;
			this.groupBoxFill.TabStop = false;
			// 
			// _nplot2d
			// 
			this._nplot2d.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this._nplot2d.AntiAliasing = true;
			this._nplot2d.AutoScaleAutoGeneratedAxes = false;
			this._nplot2d.AutoScaleTitle = false;
			this._nplot2d.AxesCoupled = LanvaVan.NPlot.AxesCoupling.Independent;
			this._nplot2d.BackColor = System.Drawing.SystemColors.Control;
			this._nplot2d.Cursor = System.Windows.Forms.Cursors.Default;
			this._nplot2d.CustomColors = null;
			this._nplot2d.DefaultLineSize = 0;
			this._nplot2d.DefaultPlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;
			this._nplot2d.DefaultPointSize = 0;
			this._nplot2d.DefaultPointStyle = LanvaVan.Graphics.PointStyle.Dot;
			this._nplot2d.EnableDataLine = false;
			this._nplot2d.EnableLine = false;
			this._nplot2d.EnableMultiPointLine = false;
			this._nplot2d.EnableRange = false;
			this._nplot2d.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._nplot2d.GridType = LanvaVan.Graphics.GridType.Fine;
			this._nplot2d.HideUserAdditions = false;
			this._nplot2d.id = "";
			this._nplot2d.IgnoreEvents = false;
			this._nplot2d.InteractionMode = LanvaVan.Graphics.InteractionMode.ZoomOrRotate;
			this._nplot2d.IsOriginalDimensions = true;
			this._nplot2d.LegendBorderStyle = LanvaVan.NPlot.LegendBase.BorderType.Shadow;
			this._nplot2d.LegendFont = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._nplot2d.LegendPosition = LanvaVan.Graphics.PositionLegend.TopRightOut;
			this._nplot2d.LegendTextColor = System.Drawing.Color.Black;
			this._nplot2d.LegendZOrder = -1;
			this._nplot2d.Location = new System.Drawing.Point(9, 16);
			this._nplot2d.Margin = new System.Windows.Forms.Padding(0);
			this._nplot2d.MinimumSize = new System.Drawing.Size(456, 190);
			this._nplot2d.MinMaxAutoAdjust = true;
			this._nplot2d.MultiDatasetSelect = false;
			this._nplot2d.Name = "_nplot2d";
			this._nplot2d.PaddingInt = 10;
			this._nplot2d.PlotBackBrushStyle = LanvaVan.Graphics.ThirdParty.NPlotChart.BrushType.HorizontalCenterFade;
			this._nplot2d.PlotBackImage = null;
			this._nplot2d.ProjectionType = LanvaVan.NPlot.P3D.ProjectionType.Orthogonal;
			this._nplot2d.RealTimeMarkerType = LanvaVan.Graphics.RealTimeMarkerType.Plus;
			this._nplot2d.RightMouseMenuEnable = true;
			this._nplot2d.ShowCoordinates = false;
			this._nplot2d.ShowLegend = false;
			this._nplot2d.ShowMinMax = false;
			this._nplot2d.ShowOrigin = false;
			this._nplot2d.ShowPositioningLines = false;
			this._nplot2d.ShowTitle = false;
			this._nplot2d.ShowZ = false;
			this._nplot2d.ShrinkEnable = false;
			this._nplot2d.ShrinkSize = 10000;
			this._nplot2d.Size = new System.Drawing.Size(595, 276);
			this._nplot2d.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			this._nplot2d.SubTitle = "";
			this._nplot2d.SuspendRefresh = false;
			this._nplot2d.TabIndex = 0;
			this._nplot2d.Title = "";
			this._nplot2d.TitleColor = System.Drawing.Color.Black;
			this._nplot2d.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._nplot2d.TitlePosition = LanvaVan.NPlot.PositionTitle.TopLeft;
			// 
			// ReferenceDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(613, 497);
			this.ControlBox = false;
			this.Controls.Add(this.groupBoxFill);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBoxBottom);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(621, 505);
			this.Name = "ReferenceDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Determine OCP";
			this.groupBoxBottom.ResumeLayout(false);
			this.groupBoxBottom.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBoxFill.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
