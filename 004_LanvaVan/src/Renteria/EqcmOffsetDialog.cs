/*
 * Runs a live EQCM readout dialog that polls delta frequency, driving force and temperature every
 * 500 ms. Each tick shows the latest value, a rolling average and the lowest averaged driving
 * force, and plots driving force against elapsed time. The zero button starts a short second timer
 * that subtracts the averaged delta frequency from the module's frequency offset several times.
 * The constructor must find all three calculated properties, or it throws before the form can be
 * shown. OnLoad starts polling, and closing the form stops both timers and releases the property
 * connections taken in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Timers;

using LanvaVan.Maths;
using LanvaVan.NPlot;
using LanvaVan.Graphics;
using System.Drawing;
using LanvaVan.Utils;
using LanvaVan.Properties;
using System.Collections;
using LanvaVan.Utils.Controls;


namespace LanvaVan.Renteria
{
	/// <summary>
	/// Dialog to determine the EQCM zero frequency.
	/// </summary>
	public class EqcmOffsetDialog : FormThread
	{
        #region Locals
        /// <summary>
        /// Maps each supported quantity to the label showing its latest reading; ShowValue writes
        /// through this map.
        /// </summary>
        private readonly Dictionary<SupportedProps, Label> _labels;
        private readonly Dictionary<SupportedProps, Label> _texts;
        /// <summary>
        /// Maps each quantity to the label showing the mean of its rolling queue; ShowAverageValue
        /// writes through this map.
        /// </summary>
        private readonly Dictionary<SupportedProps, Label> _labelsAverage;
        /// <summary>
        /// Per-quantity format, used for both latest and average labels: value then unit, with
        /// three decimals for frequency and driving force and one for temperature.
        /// </summary>
        private readonly Dictionary<SupportedProps, string> _formatStrings;

        private readonly Eqcm _eqcm;
        private IDataset _nplotDataset;
        private readonly HCalcProperty _temperatureProperty;
        private readonly HCalcProperty _drivingForceProperty;
        private readonly HCalcProperty _deltaFrequencyProperty;
        /// <summary>
        /// Rolling window length; every queue is trimmed to this many samples after each enqueue.
        /// </summary>
        private int _averageCount;
        private DateTime _startTime;
        /// <summary>
        /// X-index handed to each new plot point; it only grows and is not reset by Clear plot.
        /// </summary>
        private int _index;
        private ushort _temperature;
        private int _drivingForce;
        private int _deltaFrequency;
        /// <summary>
        /// Number of second-timer ticks in one zeroing sequence, counted down and restored to 5
        /// when the sequence ends.
        /// </summary>
        private int _zeroEventCountDown = 5;
        /// <summary>
        /// Smallest rolling driving-force average seen since start or the last Clear plot; MaxValue
        /// means no sample yet, so the first tick always replaces it.
        /// </summary>
        private int _minimumDrivingForce = Int32.MaxValue;
        #endregion
        #region Constructors
        private EqcmOffsetDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		    InitializeComponentStrings();
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="EqcmOffsetDialog"/> class.
        /// </summary>
        /// <param name="hEqcm">The Eqcm module</param>
        /// <param name="averageCount">The averageCount.</param>
        public EqcmOffsetDialog(HEqcm hEqcm, int averageCount)
            : this()
        {
            // systemtimer_Elapsed restarts polling only while DialogResult is None, so it must
            // start as None; the OK and Abort buttons set a result, which ends polling.
            DialogResult = DialogResult.None;
            _eqcm = hEqcm.Eqcm;
            // The queues are created empty here, so the AverageCount setter below has nothing to
            // trim yet.
            DeltaFrequencyList = new Queue<int>(averageCount);
            DrivingForceList = new Queue<int>(averageCount);
            TemperatureList = new Queue<ushort>(averageCount);
            TheRenteria autolab = TheRenteria.FindInstance(hEqcm);

            if (autolab == null)
            {
                // Thrown before any property lookup, so no embedded objects have been created yet
                // when construction fails.
                throw new ArgumentException("Coudn't find TheAutolab instance for given HEqcm");
            }

            //Find the required properties
            HCalcPropertyCollection hCalcPropertyCollection = 
                autolab.GetInstrument().Signals.CollectModuleSignals(hEqcm).GetCalcPropertyCollection();

            // These three properties are used only by the Temperature, DrivingForce and
            // DeltaFrequency setters to raise value-changed events.
            _temperatureProperty = hCalcPropertyCollection.SearchProperty(hEqcm, SystemSignal.Temperature);
            _drivingForceProperty = hCalcPropertyCollection.SearchProperty(hEqcm, ItemRole.ToRole("DrivingForce", false));
            _deltaFrequencyProperty = hCalcPropertyCollection.SearchProperty(hEqcm, ItemRole.ToRole("DeltaFrequency", false));
            Props = new Dictionary<SupportedProps, HCalcProperty>();
            // Each call throws if its "Calc" property is missing, so after these three lines Props
            // holds an entry for every SupportedProps value.
            FindAndAddProperty(hEqcm, SupportedProps.DeltaFrequency);
            FindAndAddProperty(hEqcm, SupportedProps.DrivingForce);
            FindAndAddProperty(hEqcm, SupportedProps.Temperature);
            
            _labels = new Dictionary<SupportedProps, Label>();
            _labels.Add (SupportedProps.DeltaFrequency, lblFrequencyRT);
            _labels.Add (SupportedProps.DrivingForce, lblDrivingForceRT);
            _labels.Add (SupportedProps.Temperature, lblTemperatureRT);

            _labelsAverage = new Dictionary<SupportedProps, Label>();
            _labelsAverage.Add (SupportedProps.DeltaFrequency, lblFrequencyAvg);
            _labelsAverage.Add (SupportedProps.DrivingForce, lblDrivingForceAvg);
            _labelsAverage.Add (SupportedProps.Temperature, lblTemperatureAvg);

            _texts = new Dictionary<SupportedProps, Label>();
            _texts.Add (SupportedProps.DeltaFrequency, lblTextFrequency);
            _texts.Add (SupportedProps.DrivingForce, lblTextDrivingForce);
            _texts.Add (SupportedProps.Temperature, lblTextTemperature);

            _formatStrings = new Dictionary<SupportedProps, string>();
            _formatStrings.Add (SupportedProps.DeltaFrequency, "{0:#0.000} {1}");
            _formatStrings.Add (SupportedProps.DrivingForce, "{0:#0.000} {1}");
            _formatStrings.Add (SupportedProps.Temperature, "{0:#0.0} {1}");

            // Creates or add-refs the embedded object for each property and labels its row with
            // the property's display name; OnClosed releases each of these.
            foreach (SupportedProps value in Enum.GetValues(typeof(SupportedProps))) {
                if(Props.ContainsKey(value))
                {
                    Props[value].CreateOrAddRefEmbObject(hEqcm.Eqcm.FunctionCallLayer);
                    _texts[value].Text = Props[value].GetDisplayName();
                }
            }

            // Runs the setter, which updates the count label; if averageCount is 0 the setter
            // returns early because the field already equals 0, and the label stays blank.
            AverageCount = averageCount;
            // This timer has no SynchronizingObject, so its Elapsed handler may run off the UI
            // thread and must marshal its work.
            systemtimer = new System.Timers.Timer();
            systemtimer.Interval = 500;
            systemtimer.Elapsed += new System.Timers.ElapsedEventHandler(systemtimer_Elapsed);
        }

        #endregion
        #region Overrides
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the
        ///            event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);
            // Sets up the plot on the form's thread before the first tick can append data to
            // _nplotDataset.
            Invoke(new InitializeSampleDelegate(InitializeSample));
            // The start time is taken just before polling starts, so plot x values count seconds
            // from the first tick's schedule.
            _startTime = DateTime.Now;
            systemtimer.Start();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Closed"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the
        ///            event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            // Stops polling and unhooks the handler so no tick reaches a closed form.
            _nplot2d.Clear();
            systemtimer.Stop();
            systemtimer.Elapsed -= systemtimer_Elapsed;
            // systemtimer2 is non-null only while a zeroing sequence is running, so it is stopped
            // and disposed here if the dialog closes mid-sequence.
            if (systemtimer2 != null)
            {
                systemtimer2.Stop();
                systemtimer2.Elapsed -= systemtimer2_Elapsed;
                systemtimer2.Dispose();
                systemtimer2 = null;
            }
            // Balances the CreateOrAddRefEmbObject calls made in the constructor.
            foreach (SupportedProps value in Enum.GetValues(typeof(SupportedProps))) {
                if(Props.ContainsKey(value))
                {
                    Props[value].ReleaseConnection();
                }
            }
            base.OnClosed(e);
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the properties supported by this class
        /// </summary>
        public Dictionary<SupportedProps, HCalcProperty> Props { get; private set; }
        #endregion
        #region Private methods

        private void InitializeSample()
		{
			//Initialize the nplot control
			_nplot2d.Clear();
            // The new real-time dataset is kept in _nplotDataset, and TimerUpdate appends each
            // point to it.
            _nplotDataset = _nplot2d.Datasets.AddNewRealTime (120, PlotStyle.CombiPlot, "ZeroDeltaFrequency");

            // Axis 0 carries elapsed seconds and axis 1 driving force, matching the points built
            // in TimerUpdate.
            _nplot2d.Axes[0].Label = string.Format("{0} (s)", Resource.CalcTime);
            _nplot2d.Axes[0].ShowLabel = true;
            _nplot2d.Axes[0].Enabled = true;
            
            _nplot2d.Axes [1].Label = string.Format ("{0} (V)", Resource.CalcDrivingForce);
            _nplot2d.Axes[1].ShowLabel = true;
            _nplot2d.Axes[1].Enabled = true;
            _nplot2d.ShowLegend = false;
		}

        /// <summary>
        /// Replaces the designer's fixed texts with localized resource strings; the quantity row
        /// labels are later overwritten again with the properties' display names.
        /// </summary>
        private void InitializeComponentStrings()
        {
            Text = Resource.DetermineEqcmZeroFreq;
            lblTextFrequency.Text = "Δ " + Resource.Frequency;
            lblTextDrivingForce.Text = Resource.CalcDrivingForce;
            btnOK.Text = Resource.ButtonOK;
            btnAbort.Text = Resource.ButtonAbort;
            btnZeroDeltaFreq.Text = Resource.ZeroDeltaFrequency;
            btnClearPlot.Text = Resource.ClearPlot;
            lblTextNrOfPointAverage.Text = Resource.TimeToAverage;
            lblTextTemperature.Text = Resource.Temperature;
            lblTextLatestValue.Text = Resource.LatestValue;
            lblTextMinimum.Text = Resource.Minimum;
            lblTextAverage.Text = Resource.Averages;
        }

        #endregion
        #region Properties - public

        /// <summary>
        /// Gets or sets the average count.
        /// </summary>
        /// <value>The average count.</value>
        public int AverageCount
        {
            get { return _averageCount; }

            set
            {
                // A change trims the existing queues at once instead of waiting for the next tick.
                // For example, lowering 10 to 4 drops the 6 oldest samples of a full queue.
                if (_averageCount == value) return;
                _averageCount = value;
                DeltaFrequencyList = AdjustQueueSize(DeltaFrequencyList, value);
                DrivingForceList = AdjustQueueSize(DrivingForceList, value);
                TemperatureList = AdjustQueueSize(TemperatureList, value);
                lblAverageCount.Text = value.ToString();
            }
        }

        private static Queue<T> AdjustQueueSize<T>(Queue<T> queue, int newSize)
        {
            // Removes oldest samples first, keeping the newest newSize; a larger newSize leaves
            // the queue unchanged, and it then grows on later ticks.
            while (queue.Count > newSize) {
                queue.Dequeue();
            }
            return queue;
        }

        /// <summary>
        /// Gets the temperature.
        /// </summary>
        public ushort Temperature
        {
            get { return _temperature; }
            // Storing a reading also raises the property's value-changed event with the value from
            // GetValue2, so listeners see every polled sample.
            set {
                _temperature = value;
                _temperatureProperty.FireValueChangedEvent (new ValueChangeEventArgs (
                    _temperatureProperty.GetValue2(value)));
            }
        }

        /// <summary>
        /// Gets the driving force.
        /// </summary>
        public int DrivingForce
        {
            get { return _drivingForce; }
            set {
                _drivingForce = value;
                _drivingForceProperty.FireValueChangedEvent (new ValueChangeEventArgs (
                    _drivingForceProperty.GetValue2(value)));
            }
        }

        /// <summary>
        /// Gets the delta frequency.
        /// </summary>
        public int DeltaFrequency
        {
            get { return _deltaFrequency; }
            // CallZeroEvent also assigns here after shifting, so listeners receive the corrected
            // value as well as the polled one.
            set {
                _deltaFrequency = value;
                _deltaFrequencyProperty.FireValueChangedEvent (
                    new ValueChangeEventArgs (
                        _deltaFrequencyProperty.GetValue2(value)));
            }
        }

        private Queue<int> DrivingForceList { get; set; }

        private Queue<int> DeltaFrequencyList { get; set; }

        private Queue<ushort> TemperatureList { get; set; }

        /// <summary>
        /// Plain backing accessor; btnClearPlot resets it to MaxValue to start a new minimum.
        /// </summary>
        private int MinimumDrivingForce
        {
            get { return _minimumDrivingForce; }

            set
            {
                _minimumDrivingForce = value;
            }
        }

        #endregion

        /// <summary>
        /// Looks up the calculated property by the module's role and the name "Calc" plus the enum
        /// member name, for example CalcDrivingForce. It throws ApkException when the instrument or
        /// the property is absent.
        /// </summary>
        private void FindAndAddProperty(HEqcm hEqcm, SupportedProps name) {
            TheRenteria autolab = TheRenteria.FindInstance (hEqcm);
            HCalcProperty found =
                autolab != null
                    ? autolab.GetInstrument()
                        .Signals.CalcProperties.FindPropertyByRole(hEqcm.RoleUri, "Calc" + name)
                    : null;
            if(found != null)
            {
                Props.Add(name, found);
            } else {
                throw new ApkException(string.Format("Cannot get property {0}, Select EQCM in hardware setup\n", name));
            }
        }

        /// <summary>
        /// Converts the raw value through the property and prints it with the quantity's format and
        /// unit into the latest-value label.
        /// </summary>
        private void ShowValue (SupportedProps w, object value) {
            HCalcProperty property = Props[w];
            if (property == null) {
                _labels[w].Text = string.Format("{0} (raw)", value);
            } else {
                var calculatedPropertyValue = property.CalculateValueFromRawProperty(value);
                _labels[w].Text = string.Format (_formatStrings[w], calculatedPropertyValue,
                    Props[w].Unit);
            }
        }

        /// <summary>
        /// Averages the raw samples first and then converts the mean, so the label shows the
        /// converted value of the raw mean.
        /// </summary>
        private void ShowAverageValue<T>(SupportedProps w, Queue<T> value) {
            double average = Statistics.Mean(value.ToArray());
            HCalcProperty property = Props[w];
            if (property == null) {
                _labelsAverage[w].Text = string.Format("{0} (raw)", average);
            } else {
                var calculatedPropertyValue = property.CalculateValueFromRawProperty(average);
                _labelsAverage[w].Text = string.Format(_formatStrings[w], calculatedPropertyValue,
                    Props[w].Unit);
            }
        }

        /// <summary>
        /// Only driving force has a minimum column; it always uses three decimals and the
        /// driving-force unit.
        /// </summary>
        private void ShowMinimumAverageDrivingForceValue(double value)
        {
            const SupportedProps w = SupportedProps.DrivingForce;
            var calculatedPropertyValue = Props[w].CalculateValueFromRawProperty(value);
            lblMinimumDrivingForce.Text = string.Format("{0:#0.000} {1}", calculatedPropertyValue, Props[w].Unit);
        }

        /// <summary>
        /// Systemtimers the elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/>
        /// instance containing the event data.</param>
        private void systemtimer_Elapsed(object sender, EventArgs e)
        {
            try {
                // Stopping first prevents overlapping ticks while TimerUpdate runs; the finally
                // block restarts the timer unless the dialog has a result.
                systemtimer.Stop();

                if (InvokeRequired) {
                    // Invoke blocks until TimerUpdate finishes on the UI thread, so the restart in
                    // finally comes after the update.
                    Invoke (new TimerUpdateDelegate (TimerUpdate));
                } else {
                    TimerUpdate();
                }
            } catch (Exception ex) {
                // Any failure during a tick is shown to the user, and polling still continues if
                // the dialog is open.
                MessageBox.Show(ex.Message);
            } finally {
                if(DialogResult == DialogResult.None)
                    systemtimer.Start();
            }
        }

        private void TimerUpdate()
        {
            // Elapsed time is measured before the readings, so each plot x value belongs to that
            // tick.
            TimeSpan timeDiff = DateTime.Now - _startTime;

            // Assigning through the properties stores each reading and raises its value-changed
            // event before queuing.
            DeltaFrequency = _eqcm.DeltaFrequency;
            DrivingForce = _eqcm.DrivingForce;
            Temperature = _eqcm.Temperature;

            DeltaFrequencyList.Enqueue(DeltaFrequency);
            DrivingForceList.Enqueue(DrivingForce);
            TemperatureList.Enqueue(Temperature);

            // Keeps each queue at most _averageCount long. With a count of 3 and readings 10, 12,
            // 14 and 16, the fourth tick leaves 12, 14 and 16, for a mean of 14.
            while (DeltaFrequencyList.Count > _averageCount) {
                DeltaFrequencyList.Dequeue();
            }

            while (DrivingForceList.Count > _averageCount) {
                DrivingForceList.Dequeue();
            }

            while (TemperatureList.Count > _averageCount) {
                TemperatureList.Dequeue();
            }

            ShowValue(SupportedProps.DeltaFrequency, DeltaFrequency);
            ShowValue(SupportedProps.DrivingForce, DrivingForce);
            ShowValue(SupportedProps.Temperature, Temperature);

            ShowAverageValue(SupportedProps.DeltaFrequency, DeltaFrequencyList);
            ShowAverageValue(SupportedProps.DrivingForce, DrivingForceList);
            ShowAverageValue(SupportedProps.Temperature, TemperatureList);

            // Convert.ToInt32 rounds halves to even, so a mean of 12.5 becomes 12 and 13.5 becomes
            // 14.
            int drivingForceAverage = Convert.ToInt32(Statistics.Mean(DrivingForceList.ToArray()));

            // The minimum tracks rolling averages, not single readings, so one low spike is damped
            // by the window.
            if (MinimumDrivingForce > drivingForceAverage) {
                MinimumDrivingForce = drivingForceAverage;
            }

            ShowMinimumAverageDrivingForceValue(MinimumDrivingForce);

            // The plot uses the converted latest driving force, not the average, against seconds
            // since start.
            var newPoint = new XYPosition(_index,
                timeDiff.TotalSeconds,
                Props[SupportedProps.DrivingForce].CalculateValueFromRawProperty(DrivingForce));
            _index++;

            _nplotDataset.AddDatapoint(newPoint);
            _nplot2d.Refresh();
        }

        /// <summary>
        /// Btns the zero deltaFreq_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>
        /// instance containing the event data.</param>
        private void btnZeroDeltaFreq_Click(object sender, EventArgs e)
        {
            // Disabling the button keeps a second sequence from starting while systemtimer2
            // exists; systemtimer2_Elapsed enables it again.
            btnZeroDeltaFreq.Enabled = false;
            //we want to have this delay only once so create here
            systemtimer2 = new System.Timers.Timer();
            systemtimer2.Interval = 500;
            // SynchronizingObject makes Elapsed run on the form's thread, so CallZeroEvent can
            // touch the queues and labels directly.
            systemtimer2.SynchronizingObject = this;
            systemtimer2.Elapsed += systemtimer2_Elapsed;
            systemtimer2.Start();
        }

        /// <summary>
        /// Systemtimer2s the elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>
        /// instance containing the event data.</param>
        private void systemtimer2_Elapsed(object sender, EventArgs e)
        {
            // Guards against a tick that arrives after OnClosed or the end of a sequence has
            // disposed the timer.
            if (systemtimer2 == null) return;
            systemtimer2.Stop();
            // Starting from 5, the counter reaches 4, 3, 2 and 1 with a correction each time, so
            // four corrections are applied about 500 ms apart; the fifth tick reaches 0 and ends
            // the sequence.
            if (--_zeroEventCountDown <= 0) {
                _zeroEventCountDown = 5;
                // The button is re-enabled through the thread-safe helper.
                Threadsafe.SetControlEnable(btnZeroDeltaFreq, true);
                systemtimer2.Elapsed -= systemtimer2_Elapsed;
                systemtimer2.Dispose();
                systemtimer2 = null;
                return;
            }
            // The timer is restarted only after the correction, so corrections never overlap.
            CallZeroEvent();
            systemtimer2.Start();
        }

        /// <summary>
        /// Calls the zero event.
        /// </summary>
        private void CallZeroEvent()
        {
            // The current rolling mean of delta frequency, rounded as in TimerUpdate, is the
            // amount removed from the offset.
            int averageDeltaFrequency = Convert.ToInt32(Statistics.Mean(DeltaFrequencyList.ToArray()));
            _eqcm.FrequencyOffset -= averageDeltaFrequency;
            var newQueue = new Queue<int>(_averageCount);
            // Shifts every queued sample by the same amount so the next average reflects the new
            // zero at once. For example, 8, 10 and 12 average 10; the offset drops by 10 and the
            // queue becomes -2, 0 and 2.
            for (int i = 0, top = DeltaFrequencyList.Count; i < top; i++)
            {
                newQueue.Enqueue(DeltaFrequencyList.Dequeue() - averageDeltaFrequency);                
            }
            DeltaFrequencyList = newQueue;
            // Goes through the setter, so the shifted latest value is also announced to listeners.
            DeltaFrequency -= averageDeltaFrequency;
        }

        private void btnClearPlot_Click(object sender, EventArgs e)
        {
            // Datasets[0] is the one dataset that InitializeSample adds after clearing. Resetting
            // the minimum lets the next tick set it from the current average.
            _nplot2d.Datasets[0].Clear();
            MinimumDrivingForce = Int32.MaxValue;
        }

        private delegate void InitializeSampleDelegate();
        public enum SupportedProps { DeltaFrequency = 0, DrivingForce = 1, Temperature = 2 };

        private delegate void TimerUpdateDelegate();

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.OK, which ends polling through
            // systemtimer_Elapsed; the Abort button does the same with Abort.
            Close();
        }

        private void btnAbort_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Designer methods and variables
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the designer container is disposed here; timers and property connections are
            // handled in OnClosed.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private Button btnZeroDeltaFreq;
        private Button btnOK;
        private Label lblFrequencyAvg;
        /// <summary>
        /// Polling timer created in the constructor and started in OnLoad.
        /// </summary>
        private System.Timers.Timer systemtimer;
        /// <summary>
        /// Exists only during a zeroing sequence; it is created by the zero button and set back to
        /// null when the sequence ends or the form closes.
        /// </summary>
        private System.Timers.Timer systemtimer2;
        private GroupBox groupBox1;
        private Label lblTextFrequency;
        private GroupBox groupBox2;
        private Label lblTextTemperature;
        private Label lblTextDrivingForce;
        private Label lblTemperatureAvg;
        private Label lblDrivingForceAvg;

        private Label lblFrequencyRT;
        private Label lblDrivingForceRT;
        private Label lblTemperatureRT;
        private Label lblAverageCount;
        private Label lblTextNrOfPointAverage;
        private Label lblMinimumDrivingForce;
        private Label lblTextMinimum;
        private Label lblTextAverage;
        private Label lblTextLatestValue;
        private GroupBox groupBoxFill;
        /// <summary>
        /// Plot of driving force over time; its settings are made in InitializeComponent and its
        /// axes in InitializeSample.
        /// </summary>
        private NPlot2DPlot _nplot2d;
        private Button btnAbort;
        private Button btnClearPlot;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnZeroDeltaFreq = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            lblFrequencyAvg = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            btnClearPlot = new System.Windows.Forms.Button();
            btnAbort = new System.Windows.Forms.Button();
            lblTextFrequency = new System.Windows.Forms.Label();
            groupBox2 = new System.Windows.Forms.GroupBox();
            lblTextLatestValue = new System.Windows.Forms.Label();
            lblTextMinimum = new System.Windows.Forms.Label();
            lblTextAverage = new System.Windows.Forms.Label();
            lblMinimumDrivingForce = new System.Windows.Forms.Label();
            lblTextNrOfPointAverage = new System.Windows.Forms.Label();
            lblFrequencyRT = new System.Windows.Forms.Label();
            lblDrivingForceRT = new System.Windows.Forms.Label();
            lblTemperatureRT = new System.Windows.Forms.Label();
            lblAverageCount = new System.Windows.Forms.Label();
            lblTemperatureAvg = new System.Windows.Forms.Label();
            lblDrivingForceAvg = new System.Windows.Forms.Label();
            lblTextTemperature = new System.Windows.Forms.Label();
            lblTextDrivingForce = new System.Windows.Forms.Label();
            groupBoxFill = new System.Windows.Forms.GroupBox();
            _nplot2d = new NPlot2DPlot();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBoxFill.SuspendLayout();
            SuspendLayout();
            // 
            // btnZeroDeltaFreq
            // 
            btnZeroDeltaFreq.Location = new System.Drawing.Point(18, 18);
            btnZeroDeltaFreq.Name = "btnZeroDeltaFreq";
            btnZeroDeltaFreq.Size = new System.Drawing.Size(76, 23);
            btnZeroDeltaFreq.TabIndex = 0;
            btnZeroDeltaFreq.Text = "Zero Δf";
            btnZeroDeltaFreq.UseVisualStyleBackColor = true;
            btnZeroDeltaFreq.Click += new System.EventHandler(btnZeroDeltaFreq_Click);
            // 
            // btnOK
            // 
            btnOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(375, 18);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(76, 23);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new System.EventHandler(btnOK_Click);
            // 
            // lblFrequencyAvg
            // 
            lblFrequencyAvg.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblFrequencyAvg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblFrequencyAvg.Location = new System.Drawing.Point(261, 41);
            lblFrequencyAvg.Name = "lblFrequencyAvg";
            lblFrequencyAvg.Size = new System.Drawing.Size(92, 21);
            lblFrequencyAvg.TabIndex = 2;
            lblFrequencyAvg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(btnClearPlot);
            groupBox1.Controls.Add(btnAbort);
            groupBox1.Controls.Add(btnZeroDeltaFreq);
            groupBox1.Controls.Add(btnOK);
            groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            groupBox1.Location = new System.Drawing.Point(0, 377);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(463, 53);
            groupBox1.TabIndex = 3;
            groupBox1.TabStop = false;
            // 
            // btnClearPlot
            // 
            btnClearPlot.Location = new System.Drawing.Point(100, 18);
            btnClearPlot.Name = "btnClearPlot";
            btnClearPlot.Size = new System.Drawing.Size(76, 23);
            btnClearPlot.TabIndex = 4;
            btnClearPlot.Text = "Clear plot";
            btnClearPlot.UseVisualStyleBackColor = true;
            btnClearPlot.Click += new System.EventHandler(btnClearPlot_Click);
            // 
            // btnAbort
            // 
            btnAbort.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            btnAbort.DialogResult = System.Windows.Forms.DialogResult.Abort;
            btnAbort.Location = new System.Drawing.Point(293, 18);
            btnAbort.Name = "btnAbort";
            btnAbort.Size = new System.Drawing.Size(76, 23);
            btnAbort.TabIndex = 2;
            btnAbort.Text = "Abort";
            btnAbort.UseVisualStyleBackColor = true;
            btnAbort.Click += new System.EventHandler(btnAbort_Click);
            // 
            // lblTextFrequency
            // 
            lblTextFrequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTextFrequency.Location = new System.Drawing.Point(15, 41);
            lblTextFrequency.Name = "lblTextFrequency";
            lblTextFrequency.Size = new System.Drawing.Size(143, 21);
            lblTextFrequency.TabIndex = 2;
            lblTextFrequency.Text = "Δ Frequency";
            lblTextFrequency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(lblTextLatestValue);
            groupBox2.Controls.Add(lblTextMinimum);
            groupBox2.Controls.Add(lblTextAverage);
            groupBox2.Controls.Add(lblMinimumDrivingForce);
            groupBox2.Controls.Add(lblTextNrOfPointAverage);
            groupBox2.Controls.Add(lblFrequencyRT);
            groupBox2.Controls.Add(lblDrivingForceRT);
            groupBox2.Controls.Add(lblTemperatureRT);
            groupBox2.Controls.Add(lblAverageCount);
            groupBox2.Controls.Add(lblTemperatureAvg);
            groupBox2.Controls.Add(lblDrivingForceAvg);
            groupBox2.Controls.Add(lblTextTemperature);
            groupBox2.Controls.Add(lblTextDrivingForce);
            groupBox2.Controls.Add(lblTextFrequency);
            groupBox2.Controls.Add(lblFrequencyAvg);
            groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            groupBox2.Location = new System.Drawing.Point(0, 0);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(463, 157);
            groupBox2.TabIndex = 4;
            groupBox2.TabStop = false;
            // 
            // lblTextLatestValue
            // 
            lblTextLatestValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTextLatestValue.Location = new System.Drawing.Point(164, 16);
            lblTextLatestValue.Name = "lblTextLatestValue";
            lblTextLatestValue.Size = new System.Drawing.Size(91, 19);
            lblTextLatestValue.TabIndex = 14;
            lblTextLatestValue.Text = "Latest value";
            lblTextLatestValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTextMinimum
            // 
            lblTextMinimum.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTextMinimum.Location = new System.Drawing.Point(356, 16);
            lblTextMinimum.Name = "lblTextMinimum";
            lblTextMinimum.Size = new System.Drawing.Size(95, 19);
            lblTextMinimum.TabIndex = 13;
            lblTextMinimum.Text = "Minimum";
            lblTextMinimum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTextAverage
            // 
            lblTextAverage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTextAverage.Location = new System.Drawing.Point(261, 16);
            lblTextAverage.Name = "lblTextAverage";
            lblTextAverage.Size = new System.Drawing.Size(92, 19);
            lblTextAverage.TabIndex = 12;
            lblTextAverage.Text = "Averages";
            lblTextAverage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMinimumDrivingForce
            // 
            lblMinimumDrivingForce.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblMinimumDrivingForce.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblMinimumDrivingForce.Location = new System.Drawing.Point(359, 70);
            lblMinimumDrivingForce.Name = "lblMinimumDrivingForce";
            lblMinimumDrivingForce.Size = new System.Drawing.Size(92, 21);
            lblMinimumDrivingForce.TabIndex = 11;
            lblMinimumDrivingForce.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTextNrOfPointAverage
            // 
            lblTextNrOfPointAverage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTextNrOfPointAverage.Location = new System.Drawing.Point(15, 128);
            lblTextNrOfPointAverage.Name = "lblTextNrOfPointAverage";
            lblTextNrOfPointAverage.Size = new System.Drawing.Size(195, 21);
            lblTextNrOfPointAverage.TabIndex = 10;
            lblTextNrOfPointAverage.Text = "Number of points to average";
            lblTextNrOfPointAverage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFrequencyRT
            // 
            lblFrequencyRT.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblFrequencyRT.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblFrequencyRT.Location = new System.Drawing.Point(164, 41);
            lblFrequencyRT.Name = "lblFrequencyRT";
            lblFrequencyRT.Size = new System.Drawing.Size(92, 21);
            lblFrequencyRT.TabIndex = 9;
            lblFrequencyRT.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDrivingForceRT
            // 
            lblDrivingForceRT.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblDrivingForceRT.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblDrivingForceRT.Location = new System.Drawing.Point(164, 70);
            lblDrivingForceRT.Name = "lblDrivingForceRT";
            lblDrivingForceRT.Size = new System.Drawing.Size(92, 21);
            lblDrivingForceRT.TabIndex = 8;
            lblDrivingForceRT.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTemperatureRT
            // 
            lblTemperatureRT.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblTemperatureRT.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTemperatureRT.Location = new System.Drawing.Point(164, 99);
            lblTemperatureRT.Name = "lblTemperatureRT";
            lblTemperatureRT.Size = new System.Drawing.Size(92, 21);
            lblTemperatureRT.TabIndex = 7;
            lblTemperatureRT.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAverageCount
            // 
            lblAverageCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblAverageCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblAverageCount.Location = new System.Drawing.Point(261, 128);
            lblAverageCount.Name = "lblAverageCount";
            lblAverageCount.Size = new System.Drawing.Size(92, 21);
            lblAverageCount.TabIndex = 6;
            lblAverageCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTemperatureAvg
            // 
            lblTemperatureAvg.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblTemperatureAvg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTemperatureAvg.Location = new System.Drawing.Point(261, 99);
            lblTemperatureAvg.Name = "lblTemperatureAvg";
            lblTemperatureAvg.Size = new System.Drawing.Size(92, 21);
            lblTemperatureAvg.TabIndex = 4;
            lblTemperatureAvg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDrivingForceAvg
            // 
            lblDrivingForceAvg.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblDrivingForceAvg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblDrivingForceAvg.Location = new System.Drawing.Point(261, 70);
            lblDrivingForceAvg.Name = "lblDrivingForceAvg";
            lblDrivingForceAvg.Size = new System.Drawing.Size(92, 21);
            lblDrivingForceAvg.TabIndex = 4;
            lblDrivingForceAvg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTextTemperature
            // 
            lblTextTemperature.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTextTemperature.Location = new System.Drawing.Point(15, 99);
            lblTextTemperature.Name = "lblTextTemperature";
            lblTextTemperature.Size = new System.Drawing.Size(143, 21);
            lblTextTemperature.TabIndex = 3;
            lblTextTemperature.Text = "Temperature";
            lblTextTemperature.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTextDrivingForce
            // 
            lblTextDrivingForce.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            lblTextDrivingForce.Location = new System.Drawing.Point(15, 70);
            lblTextDrivingForce.Name = "lblTextDrivingForce";
            lblTextDrivingForce.Size = new System.Drawing.Size(143, 21);
            lblTextDrivingForce.TabIndex = 3;
            lblTextDrivingForce.Text = "Driving Force";
            lblTextDrivingForce.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBoxFill
            // 
            groupBoxFill.Controls.Add(_nplot2d);
            groupBoxFill.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBoxFill.Location = new System.Drawing.Point(0, 157);
            groupBoxFill.Name = "groupBoxFill";
            groupBoxFill.Size = new System.Drawing.Size(463, 220);
            groupBoxFill.TabIndex = 6;
            groupBoxFill.TabStop = false;
            // 
            // _nplot2d
            // 
            _nplot2d.AntiAliasing = true;
            _nplot2d.AutoScaleAutoGeneratedAxes = false;
            _nplot2d.AutoScaleTitle = false;
            _nplot2d.AxesCoupled = AxesCoupling.Independent;
            _nplot2d.BackColor = System.Drawing.SystemColors.Control;
            _nplot2d.Cursor = System.Windows.Forms.Cursors.Default;
            _nplot2d.CustomColors = null;
            _nplot2d.DefaultLineSize = 0;
            _nplot2d.DefaultPlotStyle = PlotStyle.LinePlot;
            _nplot2d.DefaultPointSize = 0;
            _nplot2d.DefaultPointStyle = PointStyle.Dot;
            _nplot2d.Dock = System.Windows.Forms.DockStyle.Fill;
            _nplot2d.EnableDataLine = false;
            _nplot2d.EnableLine = false;
            _nplot2d.EnableMultiPointLine = false;
            _nplot2d.EnableRange = false;
            _nplot2d.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            _nplot2d.GridType = GridType.Fine;
            _nplot2d.HideUserAdditions = false;
            _nplot2d.id = "";
            _nplot2d.IgnoreEvents = false;
            _nplot2d.InteractionMode = InteractionMode.ZoomOrRotate;
            _nplot2d.IsOriginalDimensions = true;
            _nplot2d.LegendBorderStyle = LegendBase.BorderType.Shadow;
            _nplot2d.LegendFont = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Pixel);
            _nplot2d.LegendPosition = PositionLegend.TopRightOut;
            _nplot2d.LegendTextColor = System.Drawing.Color.Black;
            _nplot2d.LegendZOrder = -1;
            _nplot2d.Location = new System.Drawing.Point(3, 16);
            _nplot2d.Margin = new System.Windows.Forms.Padding(0);
            _nplot2d.MinMaxAutoAdjust = true;
            _nplot2d.MultiDatasetSelect = false;
            _nplot2d.Name = "_nplot2d";
            _nplot2d.PaddingInt = 10;
            _nplot2d.PlotBackBrushStyle = LanvaVan.Graphics.ThirdParty.NPlotChart.BrushType.HorizontalCenterFade;
            _nplot2d.PlotBackImage = null;
            _nplot2d.ProjectionType = LanvaVan.NPlot.P3D.ProjectionType.Orthogonal;
            _nplot2d.RealTimeMarkerType = RealTimeMarkerType.Plus;
            _nplot2d.RightMouseMenuEnable = true;
            _nplot2d.ShowCoordinates = false;
            _nplot2d.ShowLegend = false;
            _nplot2d.ShowMinMax = false;
            _nplot2d.ShowOrigin = false;
            _nplot2d.ShowPositioningLines = false;
            _nplot2d.ShowTitle = false;
            _nplot2d.ShowZ = false;
            _nplot2d.ShrinkEnable = false;
            _nplot2d.ShrinkSize = 10000;
            _nplot2d.Size = new System.Drawing.Size(457, 201);
            _nplot2d.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            _nplot2d.SubTitle = "";
            _nplot2d.SuspendRefresh = false;
            _nplot2d.TabIndex = 0;
            _nplot2d.Title = "";
            _nplot2d.TitleColor = System.Drawing.Color.Black;
            _nplot2d.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Pixel);
            _nplot2d.TitlePosition = NPlot.PositionTitle.TopLeft;
            // 
            // EqcmOffsetDialog
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(463, 430);
            ControlBox = false;
            Controls.Add(groupBoxFill);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(469, 436);
            Name = "EqcmOffsetDialog";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Determine EQCM zero frequency";
            TopMost = true;
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBoxFill.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
