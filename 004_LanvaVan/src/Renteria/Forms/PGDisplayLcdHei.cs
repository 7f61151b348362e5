/*
 * Extends the LCD-style pgstat display so that clicks on its LEDs and on the current range display
 * are written through to the attached HEI and/or IBasePgstat objects. Each click handler acts only
 * while AutoActivate is true and passes its value to a private *_Hardware property. Those
 * properties read from HEI first, then IBasePgstat, and write to whichever of the two is non-null.
 * Changing the current range or mode re-evaluates the fixed bandwidth afterwards, and the mode
 * LEDs also turn the cell off and zero the setpoints before switching. SynchronizeDisplay copies
 * the hardware values back into the display's software state before the base refresh.
 */
namespace LanvaVan.Renteria.Forms
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using LanvaVan.Properties;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Controls;

    public class PGDisplayLcdHei : PGDisplayLcd
    {
        #region ctor
        public PGDisplayLcdHei()
            : base()
        {
            // Handlers are attached once here. Each one checks AutoActivate when it is clicked, so
            // changing AutoActivate later needs no re-wiring.
            this.currentRangeDisplay.Click += new LanvaVan.Utils.Controls.CurrentRangeClickEventHandler(this.currentRangeDisplay_Click);
            this.led_PStat.Click += new System.EventHandler(this.led_PStat_Click);
            this.led_GStat.Click += new System.EventHandler(this.led_GStat_Click);
            this.led_iRC.Click += new EventHandler(this.led_iRC_Click);
            this.led_HStab.Click += new System.EventHandler(this.led_HStab_Click);
            this.led_ECD.Click += new EventHandler(this.led_ECD_Click);
            this.led_CellOn.Click += new EventHandler(this.led_CellOn_Click);
        }
        #endregion
        #region properties

        /// <summary>
        /// Off by default, so every click handler does nothing until AutoActivate is set to true.
        /// </summary>
        private bool _autoActivate = false;
        /// <summary>
        /// The three Activate flags back the *AutoCheck properties below and start true. They only
        /// record the last value set and do not change any control by themselves.
        /// </summary>
        private bool _iRCActivate = true;
        private bool _ecdActivate = true;
        private bool _currentRangeActivate = true;
        /// <summary>
        /// Gets or sets whether this display should directly control the pgstat control according to 
        /// the displays state in case that it is altered by the user.
        /// If this flag is true the DisplayControl will automatically detect changes to the displays
        /// state and try to change the pgstat control states respectively.
        /// </summary>
        public bool AutoActivate
        {
            get
            {
                return _autoActivate;
            }
            set
            {
                _autoActivate = value;
                // Turning AutoActivate on also turns AutoSelect on, while turning it off leaves
                // AutoSelect as it was. The new value reaches the LEDs' AutoCheck only when an
                // *AutoCheck property is next set to true.
                if (_autoActivate)
                {
                    AutoSelect = true;
                }
            }
        }

        public override Cursor Cursor
        {
            get
            {
                return base.Cursor;
            }
            set
            {
                // The setter passes the cursor to the seven clickable child controls. The getter
                // still returns the base control's own cursor.
                this.currentRangeDisplay.Cursor = value;
                this.led_CellOn.Cursor = value;
                this.led_ECD.Cursor = value;
                this.led_GStat.Cursor = value;
                this.led_PStat.Cursor = value;
                this.led_HStab.Cursor = value;
                this.led_iRC.Cursor = value;
            }
        }

        /// <summary>
        /// The pgstat mode, system-fail and leakage LEDs are hidden in every case. With a null hei
        /// the other LEDs keep their current visibility. Otherwise each LED is shown only if the
        /// HEI's value descriptor supports the matching named value; for example, led_ECD appears
        /// only when "OperationMode" is supported. The manual-cell-off label gets lowercased
        /// resource text or is blanked.
        /// </summary>
        protected override void CheckSupportForMainModule(LanvaVan.Renteria.HEI hei)
        {
            this.led_PgstatMode.Visible = false;
            this.led_SysFail.Visible = false;
            this.led_ILeak.Visible = false;
            if (hei == null)
            {
                return;
            }
            GetSetValueDescriptor descriptor = hei.GetGetSetValueDescriptor();

            this.led_Tovl.Visible = descriptor.SupportsValue("TemperatureOverload");
            this.led_Iovl.Visible = descriptor.SupportsValue("CurrentOverload");
            this.led_Vovl.Visible = descriptor.SupportsValue("PotentialOverload");
            this.led_Osc.Visible = descriptor.SupportsValue("Oscillation");
            this.led_ECD.Visible = descriptor.SupportsValue("OperationMode");
            this.led_iRC.Visible = descriptor.SupportsValue("IrCompensation");

            if (descriptor.SupportsValue("ManualCellswitch"))
            {
                this.labelManualCellOff.Text = Properties.Resource.DisplayManualCellOff.ToLower();
            }
            else
            {
                this.labelManualCellOff.Text = String.Empty;
            }
        }

        private void led_iRC_Click(object sender, EventArgs e)
        {
            if (AutoActivate)
            {
                // The LED's Checked state after the click becomes the new iR compensation setting
                // on the HEI.
                iRC_Hardware = this.led_iRC.Checked;
            }
        }

        protected bool iRC_Hardware
        {
            get
            {
                // Reads false when no HEI is attached, and the setter ignores writes in that case,
                // so an IBasePgstat alone never receives iR compensation.
                return HEI != null && HEI.IrCompensation;
            }
            set
            {
                if (HEI != null)
                {
                    HEI.IrCompensation = value;
                }
            }
        }
        private Cursor _iRCCursorSave;
        public bool iRCAutoCheck
        {
            get
            {
                return this._iRCActivate;
            }
            set
            {
                // False makes the iR LED ignore clicks by clearing AutoCheck, saves its cursor and
                // shows the default cursor. True lets the LED toggle only if AutoActivate is on,
                // and restores the saved cursor if one exists.
                this._iRCActivate = value;
                if (!value)
                {
                    this.led_iRC.AutoCheck = false;
                    this._iRCCursorSave = this.led_iRC.Cursor;
                    Threadsafe.SetControlCursor(this.led_iRC, Cursors.Default);
                }
                else
                {
                    this.led_iRC.AutoCheck = this.AutoActivate;
                    if (this._iRCCursorSave != null)
                    {
                        Threadsafe.SetControlCursor(this.led_iRC, this._iRCCursorSave);
                    }
                }
            }
        }

        /// <summary>
        /// iR compensation can be toggled only in potentiostatic mode. When leaving that mode with
        /// the LED lit, for example when switching to Galvanostatic, the LED is cleared. The click
        /// handler is then called directly so that, under AutoActivate, the HEI's iR compensation
        /// is switched off too.
        /// </summary>
        private void ircForNewMode(Mode newMode)
        {
            this.iRCAutoCheck = newMode == Mode.Potentiostatic;
            if (newMode != Mode.Potentiostatic && this.led_iRC.Checked)
            {
                this.led_iRC.Checked = false;
                led_iRC_Click(this.led_iRC, EventArgs.Empty);
            }
        }

        private Cursor _ecdCursorSave;
        public bool ECDAutoCheck
        {
            get
            {
                return this._ecdActivate;
            }
            set
            {
                this._ecdActivate = value;
                if (!value)
                {
                    this.led_ECD.AutoCheck = false;
                    this._ecdCursorSave = this.led_ECD.Cursor;
                    Threadsafe.SetControlCursor(this.led_ECD, Cursors.Default);
                }
                else
                {
                    this.led_ECD.AutoCheck = this.AutoActivate;
                    if (this._ecdCursorSave != null)
                    {
                        Threadsafe.SetControlCursor(this.led_ECD, this._ecdCursorSave);
                    }
                }
            }
        }

        private Cursor _currentRangeCursorSave;
        public bool CurrentRangeAutoCheck
        {
            get
            {
                return this._currentRangeActivate;
            }
            set
            {
                // Unlike the LED variants, false disables the whole current range control. True
                // enables it only under AutoActivate and reapplies the saved cursor.
                this._currentRangeActivate = value;
                if (!value)
                {
                    Threadsafe.SetControlEnable(this.currentRangeDisplay, false);
                    this._currentRangeCursorSave = this.currentRangeDisplay.Cursor;
                    Threadsafe.SetControlCursor(this.currentRangeDisplay, Cursors.Default);
                }
                else
                {
                    Threadsafe.SetControlEnable(this.currentRangeDisplay, this.AutoActivate);
                    Threadsafe.SetControlCursor(this.currentRangeDisplay, this._currentRangeCursorSave);
                }
            }
        }

        private void led_ECD_Click(object sender, EventArgs e)
        {
            if (AutoActivate)
            {
                if (led_ECD.Checked)
                {
                    //drop cell off and set modus to potentiostatic 
                    if (Mode_Hardware != Mode.Potentiostatic)
                    {
                        // The cell is switched off before the mode changes, and only if it is not
                        // already off.
                        if (Cell_Hardware != OnOff.Off)
                        {
                            Cell_Hardware = OnOff.Off;
                        }
                        Mode_Hardware = Mode.Potentiostatic;
                    }
                    // The operation mode becomes ECD in every checked case, whether or not the
                    // mode had to change first.
                    OperationMode_Hardware = OperationMode.Mode_ECD;
                }
                else
                {
                    OperationMode_Hardware = OperationMode.Mode_Normal;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool ECD
        {
            get { return base.ECD; }
            set
            {
                // The galvanostatic LED cannot be clicked while ECD is on.
                this.led_GStat.Enabled = !value;
                base.ECD = value;
                if (HEI != null)
                {
                    // After the base state changes, the selectable current ranges are reloaded
                    // from the HEI's available list. Without an HEI the list stays as it was.
                    this.CurrentRanges = HEI.AvailableCurrentRanges;
                }
            }
        }

        private OperationMode OperationMode_Hardware
        {
            get
            {
                // Only the HEI supplies an operation mode. With just an IBasePgstat the getter
                // reports Mode_Normal, and with neither it throws. The setter ignores writes when
                // no HEI is attached.
                if (HEI != null)
                {
                    return HEI.OperationMode;
                }
                else if (IBasePgstat != null)
                {
                    return OperationMode.Mode_Normal;
                }
                else
                {
                    throw new ApplicationException("This should not happen");
                }
            }
            set
            {
                if (HEI != null)
                {
                    HEI.OperationMode = value;
                }
            }
        }

        private void led_CellOn_Click(object sender, EventArgs e)
        {
            if (AutoActivate)
            {
                Cell_Hardware = this.led_CellOn.Checked ? OnOff.On : OnOff.Off;
            }
        }

        private OnOff Cell_Hardware
        {
            get
            {
                // Reads prefer the HEI, then IBasePgstat, and return Off when neither is attached.
                // Writes go to both when both are attached, converting between the HEI's bool and
                // OnOff.
                if (this.HEI != null)
                {
                    return HEI.CellOn ? OnOff.On : OnOff.Off;
                }
                else if (this.IBasePgstat != null)
                {
                    return IBasePgstat.CellOnOff;
                }
                else
                {
                    return OnOff.Off;
                }
            }
            set
            {
                if (this.HEI != null)
                {
                    HEI.CellOn = (value == OnOff.On);
                }
                if (this.IBasePgstat != null)
                {
                    this.IBasePgstat.CellOnOff = value;
                }
            }
        }

        private void currentRangeDisplay_Click(object sender, LanvaVan.Utils.Controls.CurrentRangeClickEventArgs e)
        {
            if (AutoActivate)
            {
                CurrentRange_Hardware = e.CurrentRange;
            }
        }

        private LanvaVan.Utils.CurrentRange CurrentRange_Hardware
        {
            get
            {
                if (this.HEI != null)
                {
                    return HEI.CurrentRange;
                }
                else if (this.IBasePgstat != null)
                {
                    return IBasePgstat.CurrentRange;
                }
                else
                {
                    // With no device attached the getter reports CR10_1mA as the range.
                    return CurrentRange.CR10_1mA;
                }
            }
            set
            {
                // Both device writes and the bandwidth check that follows share one try block. A
                // failure at any step skips the remaining steps and is shown in an error box
                // naming the requested range, rather than reaching the click handler.
                try
                {
                    if (this.HEI != null)
                    {
                        HEI.CurrentRange = value;
                    }
                    if (this.IBasePgstat != null)
                    {
                        this.IBasePgstat.CurrentRange = value;
                    }

                    //After setting Range the bandwidth could have changed if in 
                    //time mode (Galvano).
                    Bandwidth correctBandwidth = this.EvaluateFixedBandwidthWhenCrOrModeSet(value,
                                                                               this.PGStatMode,
                                                                               this.Bandwidth);

                    // The assignment goes through the overridden Bandwidth setter, which under
                    // AutoActivate writes the corrected value to the hardware. Nothing is written
                    // when the evaluated bandwidth already matches.
                    if (this.Bandwidth != correctBandwidth)
                    {
                        this.Bandwidth = correctBandwidth;
                    }
                }
                catch (Exception ex)
                {
                    ErrorBox.Show(string.Format("Error occured while trying to set {0}",
                                                EcoConvert.ConvertToString(value)),
                                  ex);
                }
            }
        }

        private void led_PStat_Click(object sender, EventArgs e)
        {
            if (AutoActivate)
            {
                // The PStat LED's new Checked state picks the mode: checked means Potentiostatic,
                // unchecked means Galvanostatic.
                Mode mode = (this.led_PStat.Checked ? Mode.Potentiostatic : Mode.Galvanostatic);
                // iR handling runs first, so iR compensation is switched off before the mode
                // changes.
                ircForNewMode(mode);
                //klick bei aktivem Cell On wirft Cell off!
                if (CellOnOff == OnOff.On)
                {
                    Cell_Hardware = OnOff.Off;  
                }
                // Every setpoint's future value and the HEI setpoint are zeroed before the new
                // mode is applied, so the new mode starts from a zero setpoint.
                foreach (HEISetpoint setpoint in HEI.HEISetpointControl.HEISetpointCollection)
                {
                    setpoint.FutureValue = 0;
                }
                HEI.Setpoint = 0;
                Mode_Hardware = mode;
            }
        }

        private void led_GStat_Click(object sender, EventArgs e)
        {
            if (AutoActivate)
            {
                // Mirrors led_PStat_Click with the mapping reversed: a checked GStat LED means
                // Galvanostatic.
                Mode mode = (this.led_GStat.Checked ? Mode.Galvanostatic : Mode.Potentiostatic);
                ircForNewMode(mode);
                //klick bei aktivem Cell On wirft Cell off!
                if (CellOnOff == OnOff.On)
                {
                    Cell_Hardware = OnOff.Off;
                }
                foreach (HEISetpoint setpoint in HEI.HEISetpointControl.HEISetpointCollection)
                {
                    setpoint.FutureValue = 0;
                }
                HEI.Setpoint = 0;
                Mode_Hardware = mode;
            }
        }

        private Mode Mode_Hardware
        {
            get
            {
                if (this.HEI != null)
                {
                    return HEI.Mode;
                }
                else if (this.IBasePgstat != null)
                {
                    return this.IBasePgstat.Mode;
                }
                else
                {
                    return Mode.Potentiostatic;
                }
            }
            set
            {
                // Writes both devices, then checks the bandwidth against the selected current
                // range and the new mode. If the evaluation for the new mode returns a bandwidth
                // different from Bandwidth, that value is assigned through the Bandwidth setter.
                if (this.HEI != null)
                {
                    HEI.Mode = value;
                }
                if (this.IBasePgstat != null)
                {
                    this.IBasePgstat.Mode = value;
                }
                Bandwidth correctBandwidth = this.EvaluateFixedBandwidthWhenCrOrModeSet(this.SelectedCurrentRange,
                                                                                        value,
                                                                                        this.Bandwidth);
                if (this.Bandwidth != correctBandwidth)
                {
                    this.Bandwidth = correctBandwidth;
                }
            }
        }

        private void led_HStab_Click(object sender, EventArgs e)
        {
            if (AutoActivate)
            {
                if (led_HStab.Checked)
                {
                    Bandwidth_Hardware = Bandwidth.High_Stability;
                }
                else
                {
                    // Unchecking asks EvaluateFixedBandwidth what High_Speed becomes in the
                    // current PGStatMode. If the answer differs from the hardware bandwidth, it is
                    // written. If it equals the current value, nothing is sent and the LED is
                    // checked again. For example, if the mode turns High_Speed into High_Stability
                    // while the hardware is already at High_Stability, the uncheck is undone.
                    Bandwidth correctBandwidth = this.EvaluateFixedBandwidth(Bandwidth.High_Speed, this.PGStatMode);
                    if (Bandwidth_Hardware != correctBandwidth)
                    {
                        Bandwidth_Hardware = correctBandwidth;
                    }
                    else
                    {
                        led_HStab.Checked = true; //force LED Bandwith to set to Hight Stability
                    }

                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Bandwidth Bandwidth
        {
            get
            {
                return base.Bandwidth;
            }
            set
            {
                // Every assignment first passes through EvaluateFixedBandwidth for the current
                // PGStatMode. Under AutoActivate the result goes only to the hardware and
                // base.Bandwidth is not set here. Otherwise only the display's base value changes.
                value = EvaluateFixedBandwidth(value, PGStatMode);
                if (AutoActivate)
                {
                    Bandwidth_Hardware = value;
                }
                else
                {
                    base.Bandwidth = value;
                }
            }
        }

        private Bandwidth Bandwidth_Hardware
        {
            get
            {
                // Unlike Cell_Hardware and CurrentRange_Hardware, this getter has no default and
                // throws when neither device is attached.
                if (this.HEI != null)
                {
                    return HEI.Bandwidth;
                }
                else if (this.IBasePgstat != null)
                {
                    return this.IBasePgstat.Bandwidth;
                }
                throw new ApplicationException("This should not happen");
            }
            set
            {
                if (this.HEI != null)
                {
                    HEI.Bandwidth = value;
                }
                if (this.IBasePgstat != null)
                {
                    this.IBasePgstat.Bandwidth = value;
                }
            }
        }

        protected override void SynchronizeDisplay()
        {
            // Hardware values are copied into the display's software state in the order cell,
            // current range, mode, bandwidth, before the base refresh. Because Bandwidth_Hardware
            // throws with no device attached, the bandwidth copy throws in that case.
            this.Cell_Software = this.Cell_Hardware;
            this.CurrentRange_Software = this.CurrentRange_Hardware;
            this.Mode_Software = this.Mode_Hardware;
            this.Bandwidth_Software = this.Bandwidth_Hardware;
            this.EvaluateFixedBandwidth(this.Bandwidth, this.PGStatMode);
            base.SynchronizeDisplay();
        }

        #endregion
    }

}
