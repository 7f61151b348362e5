/*
 * Shows a potentiostat's state as two readouts, a current range column and LEDs. Public setters
 * and HEI change handlers write private fields, then RefreshDisplay relights the LEDs from them.
 * Clicks never change those fields; they only raise events, and controls toggle themselves only
 * while AutoSelect enables AutoCheck. Assigning an HEI subscribes to its events, takes its
 * EIUpdater, whose sampler's potential and current calc properties feed the readouts, offers its
 * ranges and synchronises once. Replacing the source or disposing unsubscribes. Control changes go
 * through CallMethod.
 */
namespace LanvaVan.Renteria.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Controls;

    /// <summary>
    /// Front-panel display of a potentiostat: potential and current readouts, the current range
    /// column and the LEDs for cell, mode, bandwidth, ECD, iR compensation and the overloads.
    /// The display shows what it is given; a click on an LED or a range only raises the matching
    /// *Clicked event (and toggles the LED when AutoSelect is set). With a Datasource (an HEI or an
    /// IBasePgstat) the HEI's change events keep the display current.
    /// </summary>
    public class PGDisplayLcd : UserControl, IPGDisplay
    {
        #region controls
        protected CurrentRangeDisplay currentRangeDisplay;
        protected BoxedDVMDisplay potentialDisplay;
        protected BoxedDVMDisplay currentDisplay;
        protected LedCheckBox led_CellOn;
        protected LedCheckBox led_PStat;
        protected LedCheckBox led_GStat;
        protected LedCheckBox led_PgstatMode;
        protected LedCheckBox led_HStab;
        protected LedCheckBox led_ECD;
        protected LedCheckBox led_iRC;
        protected LedCheckBox led_Iovl;
        protected LedCheckBox led_Vovl;
        protected LedCheckBox led_Tovl;
        protected LedCheckBox led_Osc;
        protected LedCheckBox led_ILeak;
        protected LedCheckBox led_SysFail;
        protected Label labelManualCellOff;
        private FlowLayoutPanel panelLeds;
        private Panel panelReadings;
        #endregion

        #region ctor
        public PGDisplayLcd()
        {
            InitializeComponent();

            // Each lambda reads the event field at click time, so listeners added after
            // construction are still called. The pstat and gstat LEDs both raise
            // PGStatModeClicked, so the event does not tell which of the two was clicked.
            this.led_CellOn.Click += (s, e) => OnClicked(CellOnOffClicked);
            this.led_PStat.Click += (s, e) => OnClicked(PGStatModeClicked);
            this.led_GStat.Click += (s, e) => OnClicked(PGStatModeClicked);
            this.led_HStab.Click += (s, e) => OnClicked(BandwidthClicked);
            this.led_ECD.Click += (s, e) => OnClicked(ECDClicked);
            this.led_iRC.Click += (s, e) => OnClicked(iRCompensationClicked);
            // The range column's click is passed on by currentRangeDisplay_Clicked with this
            // control as sender and the same event arguments.
            this.currentRangeDisplay.Click += new CurrentRangeClickEventHandler(this.currentRangeDisplay_Clicked);

            // This lights the LEDs from the field defaults: cell off, pstat lit and gstat dark,
            // high stability dark.
            RefreshDisplay();
        }

        /// <summary>
        /// With AutoCheck false a click leaves the LED unchanged; the AutoSelect setter turns it
        /// back on for the clickable LEDs only.
        /// </summary>
        private LedCheckBox CreateLed(string name, string text)
        {
            return new LedCheckBox
            {
                Name = name,
                Text = text,
                AutoCheck = false,
                AutoSize = true,
                ActivatedColor = Color.Yellow,
                Margin = new Padding(2),
            };
        }

        /// <summary>
        /// WinForms docks controls from the last added to the first. So panelLeds takes the bottom,
        /// the 90-pixel range column takes the right edge, and panelReadings fills the rest. Inside
        /// it, potentialDisplay ends up on top, then currentDisplay, then the hidden
        /// manual-cell-off note. RefreshDisplay later overwrites the mode LED's text with the
        /// display mode name.
        /// </summary>
        private void InitializeComponent()
        {
            this.currentRangeDisplay = new CurrentRangeDisplay();
            this.potentialDisplay = new BoxedDVMDisplay();
            this.currentDisplay = new BoxedDVMDisplay();
            this.panelLeds = new FlowLayoutPanel();
            this.panelReadings = new Panel();
            this.labelManualCellOff = new Label();

            this.led_CellOn = CreateLed("led_CellOn", "cell on");
            this.led_PStat = CreateLed("led_PStat", "pstat");
            this.led_GStat = CreateLed("led_GStat", "gstat");
            this.led_PgstatMode = CreateLed("led_PgstatMode", "mode");
            this.led_HStab = CreateLed("led_HStab", "high stability");
            this.led_ECD = CreateLed("led_ECD", "ecd");
            this.led_iRC = CreateLed("led_iRC", "iR comp.");
            this.led_Iovl = CreateLed("led_Iovl", "i ovl");
            this.led_Vovl = CreateLed("led_Vovl", "v ovl");
            this.led_Tovl = CreateLed("led_Tovl", "t ovl");
            this.led_Osc = CreateLed("led_Osc", "osc");
            this.led_ILeak = CreateLed("led_ILeak", "i leak");
            this.led_SysFail = CreateLed("led_SysFail", "sys fail");

            this.SuspendLayout();

            this.potentialDisplay.Label = "potential";
            this.potentialDisplay.Units = new string[] { "V" };
            this.potentialDisplay.Dock = DockStyle.Top;
            this.potentialDisplay.Height = 80;
            this.currentDisplay.Label = "current";
            this.currentDisplay.Dock = DockStyle.Top;
            this.currentDisplay.Height = 80;

            this.labelManualCellOff.Dock = DockStyle.Top;
            this.labelManualCellOff.Height = 16;
            this.labelManualCellOff.ForeColor = Color.Red;
            this.labelManualCellOff.Visible = false;

            this.panelReadings.Dock = DockStyle.Fill;
            this.panelReadings.Controls.Add(this.labelManualCellOff);
            this.panelReadings.Controls.Add(this.currentDisplay);
            this.panelReadings.Controls.Add(this.potentialDisplay);

            this.currentRangeDisplay.Dock = DockStyle.Right;
            this.currentRangeDisplay.Width = 90;

            this.panelLeds.Dock = DockStyle.Bottom;
            this.panelLeds.AutoSize = true;
            this.panelLeds.Controls.AddRange(new Control[]
            {
                this.led_CellOn, this.led_PStat, this.led_GStat, this.led_PgstatMode, this.led_HStab,
                this.led_ECD, this.led_iRC, this.led_Iovl, this.led_Vovl, this.led_Tovl, this.led_Osc,
                this.led_ILeak, this.led_SysFail,
            });

            this.Controls.Add(this.panelReadings);
            this.Controls.Add(this.currentRangeDisplay);
            this.Controls.Add(this.panelLeds);
            this.BackColor = Color.Black;
            this.ForeColor = Color.DimGray;
            this.Name = "PGDisplayLcd";
            this.Size = new Size(380, 224);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region click events
        public event EventHandler CellOnOffClicked;
        public event EventHandler PGStatModeClicked;
        public event EventHandler BandwidthClicked;
        public event EventHandler ECDClicked;
        public event EventHandler iRCompensationClicked;
        public event CurrentRangeClickEventHandler CurrentRangeClicked;

        /// <summary>
        /// A null handler means no listener, and the click is then dropped.
        /// </summary>
        private void OnClicked(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void currentRangeDisplay_Clicked(object sender, CurrentRangeClickEventArgs e)
        {
            if (CurrentRangeClicked != null)
            {
                CurrentRangeClicked(this, e);
            }
        }
        #endregion

        #region display state
        /// <summary>
        /// _pgstatMode decides which of the pstat and gstat LEDs is lit, while _displayMode only
        /// supplies the mode LED's text. The two are set independently.
        /// </summary>
        private Mode _pgstatMode = Mode.Potentiostatic;
        private Mode _displayMode = Mode.Potentiostatic;
        private Bandwidth _bandwidth = Bandwidth.High_Speed;
        private OnOff _cellOnOff = OnOff.Off;
        private bool _ecd;
        private bool _iRCompensation;
        private bool _boosterMode;
        private bool _iOverload;
        private bool _vOverload;
        private bool _oscillation;
        private bool _autoSelect;

        /// <summary>
        /// When set, a clicked LED or range changes its own lit state at once; otherwise only the
        /// click event is raised and the display waits for the new value to be pushed.
        /// </summary>
        public bool AutoSelect
        {
            get { return _autoSelect; }
            set
            {
                _autoSelect = value;
                // Only the LEDs that raise a click event follow AutoSelect. The mode, overload,
                // oscillation, leak and failure LEDs keep AutoCheck false.
                foreach (LedCheckBox led in new[] { led_CellOn, led_PStat, led_GStat, led_HStab, led_ECD, led_iRC })
                {
                    led.AutoCheck = value;
                }
                this.currentRangeDisplay.AutoSelect = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Mode PGStatMode
        {
            get { return _pgstatMode; }
            // This goes through Mode_Software, so a set from code and an HEI event update the
            // display the same way.
            set { Mode_Software = value; }
        }

        /// <summary>
        /// The mode named on the mode LED.
        /// </summary>
        public Mode DisplayMode
        {
            get { return _displayMode; }
            set
            {
                _displayMode = value;
                RefreshDisplay();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CurrentRange SelectedCurrentRange
        {
            get { return this.currentRangeDisplay.SelectedCurrentRange; }
            set { CurrentRange_Software = value; }
        }

        /// <summary>
        /// The ranges the range column offers.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<CurrentRange> CurrentRanges
        {
            get { return this.currentRangeDisplay.CurrentRangeCollection; }
            set
            {
                // The collection is replaced first; then the present selection is put back through
                // the column's setter so it is applied against the new ranges.
                this.CallMethod(delegate
                {
                    this.currentRangeDisplay.CurrentRangeCollection = value;
                    this.currentRangeDisplay.SelectedCurrentRange = this.currentRangeDisplay.SelectedCurrentRange;
                });
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Bandwidth Bandwidth
        {
            get { return _bandwidth; }
            set { Bandwidth_Software = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ECD
        {
            get { return _ecd; }
            set
            {
                _ecd = value;
                RefreshDisplay();
            }
        }

        public bool iRCompensation
        {
            get { return _iRCompensation; }
            set
            {
                _iRCompensation = value;
                RefreshDisplay();
            }
        }

        public OnOff CellOnOff
        {
            get { return _cellOnOff; }
            set { Cell_Software = value; }
        }

        /// <summary>
        /// Kept for the callers that push it; the display shows no own indicator for it.
        /// </summary>
        public bool BoosterMode
        {
            get { return _boosterMode; }
            set { _boosterMode = value; }
        }

        public bool I_Overload
        {
            get { return _iOverload; }
            set
            {
                _iOverload = value;
                RefreshDisplay();
            }
        }

        public bool V_Overload
        {
            get { return _vOverload; }
            set
            {
                _vOverload = value;
                RefreshDisplay();
            }
        }

        public bool Oscillation
        {
            get { return _oscillation; }
            set
            {
                _oscillation = value;
                RefreshDisplay();
            }
        }

        public double Potential
        {
            get { return this.potentialDisplay.Value; }
            set { this.CallMethod(delegate { this.potentialDisplay.Value = value; }); }
        }

        /// <summary>
        /// The current in A; the readout shows it in the first of its units (A, mA, µA, nA) in which
        /// it reaches 1, and lights that unit.
        /// </summary>
        public double Current
        {
            get { return _current; }
            set
            {
                _current = value;
                // The loop scales by 1000 per step while the magnitude is below 1, up to the last
                // unit. For example, 0.0042 becomes 4.2 in the second unit; 2e-10 only reaches 0.2
                // because the loop stops at the fourth unit; 0 stays in the first unit.
                var units = new[] { currentDisplay.LedUnit1, currentDisplay.LedUnit2, currentDisplay.LedUnit3, currentDisplay.LedUnit4 };
                int unit = 0;
                double shown = value;
                // NaN fails the Math.Abs test, so it stays in the first unit, and the check below
                // leaves the lit unit LED unchanged.
                while (unit < units.Length - 1 && shown != 0 && Math.Abs(shown) < 1)
                {
                    shown *= 1000;
                    unit++;
                }
                this.CallMethod(delegate
                {
                    this.currentDisplay.Value = shown;
                    // The LEDs do not check each other off: the other units go dark here.
                    if (!double.IsNaN(shown))
                        for (int i = 0; i < units.Length; i++)
                            units[i].Checked = i == unit;
                });
            }
        }

        public BoxedDVMDisplay PotentialDisplay
        {
            get { return this.potentialDisplay; }
        }

        public BoxedDVMDisplay CurrentDisplay
        {
            get { return this.currentDisplay; }
        }

        /// <summary>
        /// The *_Software values set only what the display shows; they never reach a device.
        /// </summary>
        protected OnOff Cell_Software
        {
            get { return _cellOnOff; }
            set
            {
                _cellOnOff = value;
                RefreshDisplay();
            }
        }

        protected CurrentRange CurrentRange_Software
        {
            get { return this.currentRangeDisplay.SelectedCurrentRange; }
            // Unlike the other *_Software setters there is no backing field here; the range column
            // itself holds the selection.
            set { this.CallMethod(delegate { this.currentRangeDisplay.SelectedCurrentRange = value; }); }
        }

        protected Mode Mode_Software
        {
            get { return _pgstatMode; }
            set
            {
                _pgstatMode = value;
                RefreshDisplay();
            }
        }

        protected Bandwidth Bandwidth_Software
        {
            get { return _bandwidth; }
            set
            {
                _bandwidth = value;
                RefreshDisplay();
            }
        }

        /// <summary>
        /// Lights the LEDs from the display values, on the thread that owns the control.
        /// </summary>
        private void RefreshDisplay()
        {
            // led_Tovl, the unit LEDs and the manual-cell-off note are not set here. They change
            // only in their own handlers, so a refresh never clears them.
            this.CallMethod(delegate
            {
                this.led_CellOn.Checked = _cellOnOff == OnOff.On;
                // Potentiostatic lights pstat and Galvanostatic lights gstat; any other mode
                // leaves both dark.
                this.led_PStat.Checked = _pgstatMode == Mode.Potentiostatic;
                this.led_GStat.Checked = _pgstatMode == Mode.Galvanostatic;
                this.led_PgstatMode.Text = EcoConvert.ConvertToString(_displayMode);
                // Only High_Stability lights this LED; every other bandwidth leaves it dark.
                this.led_HStab.Checked = _bandwidth == Bandwidth.High_Stability;
                this.led_ECD.Checked = _ecd;
                this.led_iRC.Checked = _iRCompensation;
                this.led_Iovl.Checked = _iOverload;
                this.led_Vovl.Checked = _vOverload;
                this.led_Osc.Checked = _oscillation;
            });
        }

        /// <summary>
        /// Brings the display in step with its source; the base only redraws from the display
        /// values, subclasses read their device first.
        /// </summary>
        protected virtual void SynchronizeDisplay()
        {
            RefreshDisplay();
        }

        /// <summary>
        /// Hides the indicators the module has no value for; the base display shows them all.
        /// </summary>
        protected virtual void CheckSupportForMainModule(HEI hei)
        {
        }

        /// <summary>
        /// The bandwidth a mode allows for a requested one. No mode of this display imposes a
        /// fixed bandwidth, so the requested bandwidth is returned.
        /// </summary>
        protected virtual Bandwidth EvaluateFixedBandwidth(Bandwidth bandwidth, Mode mode)
        {
            return bandwidth;
        }

        /// <summary>
        /// The bandwidth to keep after a range or mode change: the one EvaluateFixedBandwidth
        /// allows for the present bandwidth in the new mode.
        /// </summary>
        protected virtual Bandwidth EvaluateFixedBandwidthWhenCrOrModeSet(CurrentRange currentRange, Mode mode, Bandwidth bandwidth)
        {
            return EvaluateFixedBandwidth(bandwidth, mode);
        }
        #endregion

        #region data source
        private HEI _hei;
        private IBasePgstat _iBasePgstat;
        private EIUpdater _eiUpdater;
        private bool _autoUpdate;
        private HCalcProperty _potentialProperty;
        private HCalcProperty _currentProperty;
        private double _current;

        /// <summary>
        /// The device shown: an HEI or an IBasePgstat; anything else detaches the display.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Datasource
        {
            // An HEI is returned in preference to an IBasePgstat when the same object is both.
            get { return (object)_hei ?? _iBasePgstat; }
            set
            {
                // _iBasePgstat is set before HEI so that the HEI setter sees it when deciding
                // whether to synchronise. A value of neither type clears both fields.
                _iBasePgstat = value as IBasePgstat;
                HEI = value as HEI;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IBasePgstat IBasePgstat
        {
            get { return _iBasePgstat; }
        }

        /// <summary>
        /// The electrochemical interface shown. Setting it follows its change events, takes its
        /// updater, offers its current ranges and reads its state once.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HEI HEI
        {
            get { return _hei; }
            set
            {
                // The old events and updater are dropped while _hei still refers to the old
                // interface.
                if (_hei != null)
                {
                    UnsubscribeHEI(_hei);
                    this.EIUpdater = null;
                }
                // _hei is assigned before EIUpdater, because that setter reads _hei for the
                // RoleUri and the FunctionCallLayer.
                _hei = value;
                // This also runs with null, giving subclasses the value that is about to be shown.
                CheckSupportForMainModule(value);
                if (_hei != null)
                {
                    SubscribeHEI(_hei);
                    this.EIUpdater = _hei.EIUpdater;
                    this.CurrentRanges = _hei.AvailableCurrentRanges;
                }
                // With only an IBasePgstat the display still synchronises; with neither source it
                // keeps what it last showed.
                if (_hei != null || _iBasePgstat != null)
                {
                    SynchronizeDisplay();
                }
            }
        }

        /// <summary>
        /// The updater that polls the device; with AutoUpdate it runs while this display shows it.
        /// Its sampler feeds the potential and current readouts.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EIUpdater EIUpdater
        {
            get { return _eiUpdater; }
            set
            {
                // Assigning the same updater again does nothing, so the readings are not detached
                // and re-attached.
                if (_eiUpdater == value)
                {
                    return;
                }
                // Only an updater that AutoUpdate switched on is switched off here.
                if (_eiUpdater != null && _autoUpdate)
                {
                    _eiUpdater.Enabled = false;
                }
                // The readouts are detached from the old properties before the new updater is
                // looked at; without an HEI and a sampler they stay detached.
                SetReadingProperties(null, null);
                _eiUpdater = value;
                if (_eiUpdater != null)
                {
                    if (_hei != null && _eiUpdater.EISampler != null)
                    {
                        // Potential and current are looked up by RoleUri in the sampler's calc
                        // properties, and either one may come back null.
                        IList<HCalcProperty> calcProperties = _eiUpdater.EISampler.CollectCalcProperties();
                        SetReadingProperties(FindCalcProperty(calcProperties, SystemSignal.Potential),
                                             FindCalcProperty(calcProperties, SystemSignal.Current));
                        // The updater samples only a connected sampler and reads only its own calc
                        // properties, whose ValueChanged feeds the readouts.
                        if (!_eiUpdater.EISampler.IsConnected)
                            _eiUpdater.EISampler.CreateOrAddRefEmbObject(_hei.EEI.FunctionCallLayer);
                        // The Contains test stops a property from being added twice when the same
                        // updater is reattached after being set to null.
                        foreach (HCalcProperty reading in new[] { _potentialProperty, _currentProperty })
                            if (reading != null && !_eiUpdater.CalcProperties.Contains(reading))
                                _eiUpdater.CalcProperties.Add(reading);
                        _eiUpdater.UseSampler = true;
                    }
                    // If AutoUpdate was set before the updater arrived, the updater is started
                    // here.
                    if (_autoUpdate)
                    {
                        _eiUpdater.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the updater while set, so the display follows the device without being pushed.
        /// </summary>
        public bool AutoUpdate
        {
            get { return _autoUpdate; }
            set
            {
                _autoUpdate = value;
                if (_eiUpdater != null)
                {
                    _eiUpdater.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Matches RoleUri "&lt;module RoleUri&gt;.Calc&lt;signal&gt;"; null when not present.
        /// </summary>
        private HCalcProperty FindCalcProperty(IList<HCalcProperty> list, SystemSignal signal)
        {
            // The URI is the module's RoleUri, ".Calc" and the signal's name, for example
            // "M.CalcCurrent" for an HEI with RoleUri "M".
            string uri = _hei.RoleUri + ".Calc" + signal;
            // Null entries are skipped, and the first match wins.
            foreach (HCalcProperty calcProperty in list)
            {
                if (calcProperty != null && uri.Equals(calcProperty.RoleUri))
                {
                    return calcProperty;
                }
            }
            return null;
        }

        /// <summary>
        /// Old handlers are always removed before new ones are added, so repeating a call with the
        /// same properties does not add a handler twice.
        /// </summary>
        private void SetReadingProperties(HCalcProperty potential, HCalcProperty current)
        {
            if (_potentialProperty != null)
            {
                _potentialProperty.ValueChanged -= PotentialProperty_ValueChanged;
            }
            if (_currentProperty != null)
            {
                _currentProperty.ValueChanged -= CurrentProperty_ValueChanged;
            }
            _potentialProperty = potential;
            _currentProperty = current;
            if (_potentialProperty != null)
            {
                _potentialProperty.ValueChanged += PotentialProperty_ValueChanged;
            }
            if (_currentProperty != null)
            {
                _currentProperty.ValueChanged += CurrentProperty_ValueChanged;
            }
        }

        private void PotentialProperty_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            Potential = Convert.ToDouble(e.Value);
        }

        private void CurrentProperty_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            Current = Convert.ToDouble(e.Value);
        }

        /// <summary>
        /// Every handler added here must be removed in UnsubscribeHEI; otherwise the old HEI would
        /// keep calling this control after a switch or after disposal.
        /// </summary>
        private void SubscribeHEI(HEI hei)
        {
            hei.CellOnChanged += HEI_CellOnChanged;
            hei.CurrentRangeChanged += HEI_CurrentRangeChanged;
            hei.ModeChanged += HEI_ModeChanged;
            hei.BandwidthChanged += HEI_BandwidthChanged;
            hei.OperationModeChanged += HEI_OperationModeChanged;
            hei.IrCompensationChanged += HEI_IrCompensationChanged;
            hei.CurrentOverloadChanged += HEI_CurrentOverloadChanged;
            hei.PotentialOverloadChanged += HEI_PotentialOverloadChanged;
            hei.OscillationChanged += HEI_OscillationChanged;
            hei.TemperatureOverloadChanged += HEI_TemperatureOverloadChanged;
            hei.ManualCellswitchChanged += HEI_ManualCellswitchChanged;
        }

        private void UnsubscribeHEI(HEI hei)
        {
            hei.CellOnChanged -= HEI_CellOnChanged;
            hei.CurrentRangeChanged -= HEI_CurrentRangeChanged;
            hei.ModeChanged -= HEI_ModeChanged;
            hei.BandwidthChanged -= HEI_BandwidthChanged;
            hei.OperationModeChanged -= HEI_OperationModeChanged;
            hei.IrCompensationChanged -= HEI_IrCompensationChanged;
            hei.CurrentOverloadChanged -= HEI_CurrentOverloadChanged;
            hei.PotentialOverloadChanged -= HEI_PotentialOverloadChanged;
            hei.OscillationChanged -= HEI_OscillationChanged;
            hei.TemperatureOverloadChanged -= HEI_TemperatureOverloadChanged;
            hei.ManualCellswitchChanged -= HEI_ManualCellswitchChanged;
        }

        private void HEI_CellOnChanged(object sender, ValueChangeEventArgs<bool> e)
        {
            Cell_Software = e.Value ? OnOff.On : OnOff.Off;
        }

        private void HEI_CurrentRangeChanged(object sender, ValueChangeEventArgs<CurrentRange> e)
        {
            CurrentRange_Software = e.Value;
        }

        private void HEI_ModeChanged(object sender, ValueChangeEventArgs<Mode> e)
        {
            Mode_Software = e.Value;
        }

        private void HEI_BandwidthChanged(object sender, ValueChangeEventArgs<Bandwidth> e)
        {
            Bandwidth_Software = e.Value;
        }

        private void HEI_OperationModeChanged(object sender, ValueChangeEventArgs<OperationMode> e)
        {
            // Any operation mode other than Mode_ECD turns the ECD LED off.
            bool ecd = e.Value == OperationMode.Mode_ECD;
            this.CallMethod(delegate { ECD = ecd; });
        }

        private void HEI_IrCompensationChanged(object sender, ValueChangeEventArgs<bool> e)
        {
            iRCompensation = e.Value;
        }

        private void HEI_CurrentOverloadChanged(object sender, ValueChangeEventArgs<bool> e)
        {
            I_Overload = e.Value;
        }

        private void HEI_PotentialOverloadChanged(object sender, ValueChangeEventArgs<bool> e)
        {
            V_Overload = e.Value;
        }

        private void HEI_OscillationChanged(object sender, ValueChangeEventArgs<bool> e)
        {
            Oscillation = e.Value;
        }

        private void HEI_TemperatureOverloadChanged(object sender, ValueChangeEventArgs<bool> e)
        {
            bool on = e.Value;
            // The temperature overload has no backing field, so the LED itself is its only record.
            this.CallMethod(delegate { this.led_Tovl.Checked = on; });
        }

        /// <summary>
        /// The manual-cell-off note shows while the manual cell switch is reported on.
        /// </summary>
        private void HEI_ManualCellswitchChanged(object sender, ValueChangeEventArgs<bool> e)
        {
            bool on = e.Value;
            this.CallMethod(delegate { this.labelManualCellOff.Visible = on; });
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the handlers stops the HEI and the calc properties from calling into
                // the disposed control.
                if (_hei != null)
                {
                    UnsubscribeHEI(_hei);
                }
                SetReadingProperties(null, null);
            }
            base.Dispose(disposing);
        }
    }
}
