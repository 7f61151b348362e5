/*
 * Implements a WinForms panel for a two-tower sample processor. For each tower it shows and
 * commands the rack position, lift position, two pumps, two valves and a stirrer, and it adds a
 * peristaltic pump and an injection valve row when the device is the 858 subtype. Assigning the
 * device through the ExternalVelvivelOEM property runs SetSampleProcessor, which sets ranges,
 * initial values, visibility and the panel size. After that, device events push value changes into
 * the UI on its own thread. OnTimerElapsed polls the device state to switch controls between idle
 * and running. User actions send "tower;value" strings to Special, and only while the device is
 * idle and its last return state was OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Communication.External
{
    /// <summary>
    /// Everything here works from the device held in the base ExternalVelvivelOEM property. Fields
    /// ending in 1 (for example tbRackPosition1, cbPump1_1) belong to tower 2 and are driven with
    /// tower index 2. The fields without that suffix belong to tower 1.
    /// </summary>
    public class ExternalVelvivelSampleProcessorControl : ExternalVelvivelUserControl
    {
        /// <summary>
        /// Disposed in Dispose only when it is non-null. InitializeComponent below never assigns
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnRackPosition;
        private System.Windows.Forms.TextBox tbRackPosition;
        private System.Windows.Forms.Button btnLiftPosition;
        private System.Windows.Forms.TextBox tbLiftPosition;
        private System.Windows.Forms.Label labelRackPosition;
        private System.Windows.Forms.Button btnWorkLiftPosition;
        private System.Windows.Forms.Button btnShiftLiftPosition;
        private System.Windows.Forms.Label labelLiftPosition;
        private System.Windows.Forms.Label labelRack;
        private System.Windows.Forms.Label labelLift;
        private System.Windows.Forms.Label lbPump;
        private System.Windows.Forms.Label lbValve;
        private System.Windows.Forms.Label lbStirrer;
        private System.Windows.Forms.NumericUpDown numericSpeed;
        private System.Windows.Forms.Label labelPerPump;
        private System.Windows.Forms.NumericUpDown numericPerPump;
        private System.Windows.Forms.Button btnHoldContinue;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.StatusStrip statusStrip;
        /// <summary>
        /// Shows the device serial number. It is refreshed both at setup and on every timer tick.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel toolStripSerial;
        /// <summary>
        /// Empty while the device is idle, "PAUSED" in hold, and "BUSY" in any other state, as set
        /// by OnTimerElapsed.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripRackCode;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelTop;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
        private System.Windows.Forms.Button btnHomeLiftPosition;
        private System.Windows.Forms.RadioButton rbInject;
        private System.Windows.Forms.RadioButton rbFill;
        private System.Windows.Forms.CheckBox cbValve2;
        private System.Windows.Forms.CheckBox cbValve1;
        private System.Windows.Forms.CheckBox cbPump2;
        private System.Windows.Forms.CheckBox cbPump1;
        private System.Windows.Forms.Label labelInjectionValve;
        private System.Windows.Forms.TableLayoutPanel tlpTower1Top;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TableLayoutPanel tlpTower2Top;
        private System.Windows.Forms.Label labelRack1;
        private System.Windows.Forms.Label labelRackPosition1;
        private System.Windows.Forms.TextBox tbRackPosition1;
        private System.Windows.Forms.Button btnRackPosition1;
        private System.Windows.Forms.Label labelLift1;
        private System.Windows.Forms.Label labelLiftPosition1;
        private System.Windows.Forms.TextBox tbLiftPosition1;
        private System.Windows.Forms.Button btnLiftPosition1;
        private System.Windows.Forms.Button btnWorkLiftPosition1;
        private System.Windows.Forms.Button btnShiftLiftPosition1;
        private System.Windows.Forms.Button btnHomeLiftPosition1;
        private System.Windows.Forms.Label lbPump1;
        private System.Windows.Forms.CheckBox cbPump1_1;
        private System.Windows.Forms.CheckBox cbPump2_1;
        private System.Windows.Forms.Label lbValve1;
        private System.Windows.Forms.CheckBox cbValve1_1;
        private System.Windows.Forms.CheckBox cbValve2_1;
        private System.Windows.Forms.Label lbStirrer1;
        private System.Windows.Forms.NumericUpDown numericSpeed1;
        /// <summary>
        /// Shows the message returned by ValidateSpecial after a Move click. An empty message
        /// clears the previous text.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        /// <summary>
        /// Despite its name this is a TableLayoutPanel. It holds the peristaltic pump and injection
        /// valve controls in row 3 of tlpTower1Top, and that row's height is set to 28 or 0
        /// depending on whether the device is the 858 subtype.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel flp858;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;

        /// <summary>
        /// InitializeComponent must run before the property assignment, because the setter writes
        /// to controls that InitializeComponent creates.
        /// </summary>
        public ExternalVelvivelSampleProcessorControl(ExternalVelvivelSampleProcessor processor)
        {
            InitializeComponent();
            ExternalVelvivelOEM = processor;
        }

        /// <summary>
        /// The setter stores the device in the base class first and then configures the UI.
        /// SetSampleProcessor reads the device back through the SampleProcessor property rather
        /// than from its parameter, so the base assignment has to happen first.
        /// </summary>
        public override ExternalVelvivelOEM ExternalVelvivelOEM
        {
            get
            {
                return base.ExternalVelvivelOEM;
            }
            set
            {
                base.ExternalVelvivelOEM = value;
                SetSampleProcessor(value as ExternalVelvivelSampleProcessor);
            }
        }

        /// <summary>
        /// Returns null when no device is set or the device is another OEM type. Every handler
        /// checks for that null before touching the device.
        /// </summary>
        private ExternalVelvivelSampleProcessor SampleProcessor
        {
            get
            {
                return ExternalVelvivelOEM as ExternalVelvivelSampleProcessor;
            }
        }

        /// <summary>
        /// Non-null only for the 858 subtype. This one test chooses between the single-tower layout
        /// with the extra row and the two-tower layout.
        /// </summary>
        private ExternalVelvivelSampleProcessor858 SampleProcessor858
        {
            get
            {
                return ExternalVelvivelOEM as ExternalVelvivelSampleProcessor858;
            }
        }

        /// <summary>
        /// Rebuilds the whole panel from the current device: title, status strip, range labels,
        /// current values, per-feature visibility, and the layout heights that fix the control's
        /// size. If the device is null or not a sample processor, only the title and numeric ranges
        /// change.
        /// </summary>
        private void SetSampleProcessor(ExternalVelvivelSampleProcessor processor)
        {
            // These controls exist only for the 858 subtype. The two branches below switch the
            // whole group on or off together.
            List<Control> controls858 = new List<Control>(new Control[]
            {             
                flp858,
                labelPerPump,
                numericPerPump,
                labelInjectionValve,
                rbFill,
                rbInject,
            });

            // This is the fallback title, kept when SampleProcessor is null.
            this.Text = "Sample Processor";

            // The ranges must be set before any Value assignment below. NumericUpDown throws
            // ArgumentOutOfRangeException for a Value outside Minimum..Maximum, and its designer
            // defaults are 0..100, which would reject negative stirrer speeds.
            this.numericSpeed.Minimum = -15;
            this.numericSpeed.Maximum = 15;
            this.numericSpeed1.Minimum = -15;
            this.numericSpeed1.Maximum = 15;
            this.numericPerPump.Minimum = -15;
            this.numericPerPump.Maximum = 15;

            if (SampleProcessor != null)
            {
                this.Text = SampleProcessor.Name;
                this.toolStripSerial.Text = SampleProcessor.Serial;
                this.toolStripRackCode.Text = SampleProcessor.TheRackCode;

                // A MaximumRack of -1 stands for an unknown upper limit. In that case the label
                // keeps "1..?" instead of showing a number.
                string rackLabelText = "Rack position (1..?)";
                if (SampleProcessor.MaximumRack != -1)
                    rackLabelText = string.Format("Rack position (1..{0})", SampleProcessor.MaximumRack);

                // Both towers share one rack range label text. The lift ranges below are asked for
                // per tower.
                this.labelRack.Text = this.labelRack1.Text = rackLabelText;
                this.labelLift.Text = string.Format("Lift position (0..{0})", SampleProcessor.MaxPosition(1));
                this.labelLift1.Text = string.Format("Lift position (0..{0})", SampleProcessor.MaxPosition(2));

                // The label shows the position the device reports. The text box is seeded with the
                // same value so that pressing Move without editing targets the current position.
                this.labelLiftPosition.Text = this.tbLiftPosition.Text = string.Format("{0}", SampleProcessor.GetLiftPosition(1));
                this.labelRackPosition.Text = this.tbRackPosition.Text = string.Format("{0}", SampleProcessor.GetRackPosition(1));
                // Pump state is packed into one integer. An odd value turns on the first pump box
                // and a value of 10 or more turns on the second. For example, 11 checks both, 10
                // checks only the second, and 1 checks only the first. Setting Checked raises
                // CheckedChanged when the value changes, which runs the handlers below.
                this.cbPump1.Checked = SampleProcessor.GetPump(1) % 2 == 1;
                this.cbPump2.Checked = SampleProcessor.GetPump(1) >= 10;
                this.cbValve1.Checked = SampleProcessor.GetValve(1) % 2 == 1;
                this.cbValve2.Checked = SampleProcessor.GetValve(1) >= 10;
                // This must lie within -15..15 set above, or the assignment throws. Changing Value
                // also raises ValueChanged and runs numericSpeed_ValueChanged.
                this.numericSpeed.Value = SampleProcessor.GetStirrer(1);

                this.labelLiftPosition1.Text = this.tbLiftPosition1.Text = string.Format("{0}", SampleProcessor.GetLiftPosition(2));
                this.labelRackPosition1.Text = this.tbRackPosition1.Text = string.Format("{0}", SampleProcessor.GetRackPosition(2));
                this.cbPump1_1.Checked = SampleProcessor.GetPump(2) % 2 == 1;
                this.cbPump2_1.Checked = SampleProcessor.GetPump(2) >= 10;
                this.cbValve1_1.Checked = SampleProcessor.GetValve(2) % 2 == 1;
                this.cbValve2_1.Checked = SampleProcessor.GetValve(2) >= 10;
                this.numericSpeed1.Value = SampleProcessor.GetStirrer(2);

                // Each Active flag drives both Enabled and Visible. A feature the device lacks
                // disappears from the layout rather than just being greyed out.
                this.lbPump.Enabled = this.lbPump.Visible = SampleProcessor.Tower1PumpsActive;
                this.cbPump1.Enabled = this.cbPump1.Visible = SampleProcessor.Tower1PumpsActive;
                this.cbPump2.Enabled = this.cbPump2.Visible = SampleProcessor.Tower1PumpsActive;

                this.lbValve.Enabled = this.lbValve.Visible = SampleProcessor.Tower1ValvesActive;
                this.cbValve1.Enabled = this.cbValve1.Visible = SampleProcessor.Tower1ValvesActive;
                this.cbValve2.Enabled = this.cbValve2.Visible = SampleProcessor.Tower1ValvesActive;

                this.lbStirrer.Enabled = this.lbStirrer.Visible = SampleProcessor.Tower1StirrerActive;
                this.numericSpeed.Enabled = this.numericSpeed.Visible = SampleProcessor.Tower1StirrerActive;


                this.lbPump1.Enabled = this.lbPump1.Visible = SampleProcessor.Tower2PumpsActive;
                this.cbPump1_1.Enabled = this.cbPump1_1.Visible = SampleProcessor.Tower2PumpsActive;
                this.cbPump2_1.Enabled = this.cbPump2_1.Visible = SampleProcessor.Tower2PumpsActive;

                this.lbValve1.Enabled = this.lbValve1.Visible = SampleProcessor.Tower2ValvesActive;
                this.cbValve1_1.Enabled = this.cbValve1_1.Visible = SampleProcessor.Tower2ValvesActive;
                this.cbValve2_1.Enabled = this.cbValve2_1.Visible = SampleProcessor.Tower2ValvesActive;

                this.lbStirrer1.Enabled = this.lbStirrer1.Visible = SampleProcessor.Tower2StirrerActive;
                this.numericSpeed1.Enabled = this.numericSpeed1.Visible = SampleProcessor.Tower2StirrerActive;


                // The control's height is built from the button row and the status strip, plus
                // whatever tower rows the branch below shows. With the designer sizes, 28 + 22
                // gives a base of 50.
                int newHeight = this.btnStop.Height +
                    this.statusStrip.Height;
                // The width comes from the layout panel rather than from the control itself. In
                // the designer it is 341.
                int newWidth = this.tableLayoutPanelTop.Width;

                // The 858 subtype shows only tower 1, enlarged by the extra row. The other subtype
                // can show a second tower group.
                if (SampleProcessor858 != null)
                {
                    groupBox1.Enabled = SampleProcessor.Tower1Active;
                    // Row 1 is collapsed to 0 below, so the hidden tower 2 group takes no space.
                    this.groupBox2.Visible = this.groupBox2.Enabled = false;

                    // All 858-only controls are shown first. The PerPumpActive and
                    // InjectValveActive checks further down then hide the ones the device does not
                    // support.
                    controls858.ForEach(c => c.Enabled = c.Visible = true);
                    // Row 3 of tlpTower1Top holds flp858. Giving it 28 pixels, plus the three
                    // other 28-pixel rows and the group box frame, fits inside the 140-pixel outer
                    // row. With the designer sizes the total height is 50 + 140 = 190.
                    tlpTower1Top.RowStyles[3].Height = 28;
                    this.tableLayoutPanelTop.RowStyles[0].Height = 140;
                    this.tableLayoutPanelTop.RowStyles[1].Height = 0;
                    newHeight += 140;
                    // Range -15..15 was set above. Setting Value raises ValueChanged, which can
                    // send PERPUMP if the device is idle.
                    this.numericPerPump.Value = SampleProcessor858.PerPumpSpeed;
                    // Only 1 and 0 are mapped to a radio button. Any other InjectValve value
                    // leaves both unchecked.
                    this.rbInject.Checked = SampleProcessor858.InjectValve == 1;
                    this.rbFill.Checked = SampleProcessor858.InjectValve == 0;
                    this.labelPerPump.Enabled = this.labelPerPump.Visible = SampleProcessor858.PerPumpActive;
                    this.numericPerPump.Enabled = this.numericPerPump.Visible = SampleProcessor858.PerPumpActive;
                    this.rbInject.Enabled = this.rbInject.Visible = SampleProcessor858.InjectValveActive;
                    this.rbFill.Enabled = this.rbFill.Visible = SampleProcessor858.InjectValveActive;
                    this.labelInjectionValve.Enabled = this.labelInjectionValve.Visible = SampleProcessor858.InjectValveActive;
                }
                else
                {
                    // Without the extra row, each tower group gets 112 pixels. With the designer
                    // sizes, one tower gives 50 + 112 = 162 and two towers give 50 + 112 + 112 =
                    // 274.
                    groupBox1.Enabled = SampleProcessor.Tower1Active;
                    this.groupBox2.Visible = this.groupBox2.Enabled = SampleProcessor.Tower2Active;
                    // Hides and disables the 858-only controls so that they neither show nor take
                    // input on this subtype.
                    controls858.ForEach(c => c.Enabled = c.Visible = false);
                    tlpTower1Top.RowStyles[3].Height = 0;
                    this.tableLayoutPanelTop.RowStyles[0].Height = 112;
                    newHeight += 112;
                    if (SampleProcessor.Tower2Active)
                    {
                        this.tableLayoutPanelTop.RowStyles[1].Height = 112;
                        newHeight += 112;
                    }
                    else
                        this.tableLayoutPanelTop.RowStyles[1].Height = 0;
                }

                // MinimumSize is set together with Size because the control is AutoSize with
                // GrowAndShrink. Without the minimum, the auto-sizing could shrink it below the
                // computed height.
                this.MinimumSize = new Size(newWidth, newHeight);
                this.Size = new Size(newWidth, newHeight);
            }
        }

        /// <summary>
        /// Runs the base subscription first, then attaches the tower-aware value events. The two
        /// 858-only events are attached only when the device is that subtype.
        /// </summary>
        protected override void OnSubscribeToEvents()
        {
            base.OnSubscribeToEvents();

            if (SampleProcessor != null)
            {
                SampleProcessor.RackPositionValueChanged += new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_RackPositionValueChanged);
                SampleProcessor.LiftPositionValueChanged += new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_LiftPositionValueChanged);
                SampleProcessor.ValveValueChanged += new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_ValveValueChanged);
                SampleProcessor.PumpValueChanged += new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_PumpValueChanged);
                SampleProcessor.StirrerValueChanged += new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_StirrerValueChanged);

                if (SampleProcessor858 != null)
                {
                    // These events use the generic Utils handler type, which has no tower field,
                    // because they concern a single device-wide value.
                    SampleProcessor858.PerPumpValueChanged += new Utils.ValueChangeEventHandler<int>(SampleProcessor858_PerPumpValueChanged);
                    SampleProcessor858.InjectValveValueChanged += new Utils.ValueChangeEventHandler<int>(SampleProcessor858_InjectValveValueChanged);
                }
            }
        }

        /// <summary>
        /// Detaches the same handlers before the base cleanup. A new delegate built from the same
        /// target and method compares equal, so -= removes the earlier subscription. This relies on
        /// SampleProcessor still returning the same object that was subscribed to, since both
        /// properties re-read ExternalVelvivelOEM.
        /// </summary>
        protected override void OnUnsubscribeToEvents()
        {
            if (SampleProcessor != null)
            {
                SampleProcessor.RackPositionValueChanged -= new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_RackPositionValueChanged);
                SampleProcessor.LiftPositionValueChanged -= new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_LiftPositionValueChanged);
                SampleProcessor.ValveValueChanged -= new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_ValveValueChanged);
                SampleProcessor.PumpValueChanged -= new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_PumpValueChanged);
                SampleProcessor.StirrerValueChanged -= new SampleProcessorValueChangeEventHandler<int>(SampleProcessor_StirrerValueChanged);

                if (SampleProcessor858 != null)
                {
                    SampleProcessor858.PerPumpValueChanged -= new Utils.ValueChangeEventHandler<int>(SampleProcessor858_PerPumpValueChanged);
                    SampleProcessor858.InjectValveValueChanged -= new Utils.ValueChangeEventHandler<int>(SampleProcessor858_InjectValveValueChanged);
                }
            }

            base.OnUnsubscribeToEvents();
        }

        /// <summary>
        /// Called on each timer tick and directly after every command. It refreshes the title and
        /// status, enables manual controls only while the device is idle, and asks for the current
        /// rack and lift positions of both towers.
        /// </summary>
        protected override void OnTimerElapsed()
        {
            base.OnTimerElapsed();

            if (SampleProcessor != null)
            {
                // The state is read once so that every control below is switched from the same
                // snapshot, even if the device changes state partway through.
                ExternalVelvivelOEM.eDeviceState state = SampleProcessor.State;

                this.Text = SampleProcessor.Name;
                this.toolStripSerial.Text = SampleProcessor.Serial;
                this.toolStripRackCode.Text = SampleProcessor.TheRackCode;
                // These assignments override the Enabled values from SetSampleProcessor. A control
                // hidden there because its feature is inactive still becomes enabled here while
                // idle, and its visibility is left unchanged.
                this.btnRackPosition.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.tbRackPosition.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.btnLiftPosition.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.tbLiftPosition.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.btnWorkLiftPosition.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.btnShiftLiftPosition.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.btnHomeLiftPosition.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.numericSpeed.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.cbPump1.Enabled = state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.cbPump2.Enabled = state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.cbValve1.Enabled = state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.cbValve2.Enabled = state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;

                this.btnRackPosition1.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.tbRackPosition1.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.btnLiftPosition1.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.tbLiftPosition1.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.btnWorkLiftPosition1.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.btnShiftLiftPosition1.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.btnHomeLiftPosition1.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.numericSpeed1.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.cbPump1_1.Enabled = state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.cbPump2_1.Enabled = state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.cbValve1_1.Enabled = state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;
                this.cbValve2_1.Enabled = state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE;

                // The 858-only inputs also require the subtype. On other devices they stay
                // disabled even when the device is idle.
                this.numericPerPump.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                    && SampleProcessor858 != null;

                this.rbFill.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                    && SampleProcessor858 != null;
                this.rbInject.Enabled =
                    state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                    && SampleProcessor858 != null;

                // Hold/Continue and Stop act only on a running or held device, so they are the
                // exact opposite of the idle-only controls.
                this.btnHoldContinue.Enabled = !(state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE);
                this.btnStop.Enabled = !(state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE);

                // In states other than idle or hold the button keeps its last text and only the
                // status reads BUSY.
                if (state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE)
                {
                    this.btnHoldContinue.Text = Properties.Resource.DosinoHold;
                    this.toolStripStatus.Text = string.Empty;
                }
                else if (state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_HOLD)
                {
                    this.btnHoldContinue.Text = Properties.Resource.DosinoContinue;
                    this.toolStripStatus.Text = "PAUSED";
                }
                else
                {
                    this.toolStripStatus.Text = "BUSY";
                }

                // The return values are not used here. The position labels are changed only by the
                // RackPositionValueChanged and LiftPositionValueChanged handlers.
                SampleProcessor.GetRackPosition(1);
                SampleProcessor.GetLiftPosition(1);

                SampleProcessor.GetRackPosition(2);
                SampleProcessor.GetLiftPosition(2);
            }
        }

        /// <summary>
        /// Device events may arrive on another thread, so each handler marshals its update to the
        /// UI thread with Invoke. Invoke blocks the caller until the UI runs the delegate. Tower
        /// numbers other than 1 or 2 are ignored.
        /// </summary>
        private void SampleProcessor_LiftPositionValueChanged(object sender, SampleProcessorValueChangeEventArgs<int> e)
        {
            this.Invoke(new Action(() =>
            {
                if(e.Tower == 1)
                    this.labelLiftPosition.Text = string.Format("{0}", e.Value);
                else if(e.Tower == 2)
                    this.labelLiftPosition1.Text = string.Format("{0}", e.Value);
            }));
        }

        /// <summary>
        /// Updates only the read-only position label. The text box keeps whatever the user typed.
        /// </summary>
        private void SampleProcessor_RackPositionValueChanged(object sender, SampleProcessorValueChangeEventArgs<int> e)
        {
            this.Invoke(new Action(() =>
            {
                if(e.Tower == 1)
                    this.labelRackPosition.Text = string.Format("{0}", e.Value);
                else if(e.Tower == 2)
                    this.labelRackPosition1.Text = string.Format("{0}", e.Value);
            }));
        }

        /// <summary>
        /// Decodes with the same rule as SetSampleProcessor. For example, an incoming value of 10
        /// unchecks the first pump box and checks the second. Each changed Checked value raises
        /// CheckedChanged, whose handler can send PUMP back to the device if it is idle.
        /// </summary>
        private void SampleProcessor_PumpValueChanged(object sender, SampleProcessorValueChangeEventArgs<int> e)
        {
            this.Invoke(new Action(() =>
            {
                if (e.Tower == 1)
                {
                    this.cbPump1.Checked = e.Value % 2 == 1;
                    this.cbPump2.Checked = e.Value >= 10;
                }
                else if (e.Tower == 2)
                {
                    this.cbPump1_1.Checked = e.Value % 2 == 1;
                    this.cbPump2_1.Checked = e.Value >= 10;
                }
            }));
        }

        /// <summary>
        /// Decodes valve values with the same rule as pumps. For example, 1 checks only the first
        /// box and 11 checks both.
        /// </summary>
        private void SampleProcessor_ValveValueChanged(object sender, SampleProcessorValueChangeEventArgs<int> e)
        {
            this.Invoke(new Action(() =>
            {
                if (e.Tower == 1)
                {
                    this.cbValve1.Checked = e.Value % 2 == 1;
                    this.cbValve2.Checked = e.Value >= 10;
                }
                else if (e.Tower == 2)
                {
                    this.cbValve1_1.Checked = e.Value % 2 == 1;
                    this.cbValve2_1.Checked = e.Value >= 10;
                }
            }));
        }

        /// <summary>
        /// A value outside -15..15 would throw from the Value setter. A change also raises
        /// ValueChanged and may send STIR.
        /// </summary>
        private void SampleProcessor_StirrerValueChanged(object sender, SampleProcessorValueChangeEventArgs<int> e)
        {
            this.Invoke(new Action(() =>
            {
                if (e.Tower == 1)
                    this.numericSpeed.Value = e.Value;
                else if (e.Tower == 2)
                    this.numericSpeed1.Value = e.Value;
            }));
        }

        /// <summary>
        /// The event argument is not read. The spinner is set from the device's current
        /// PerPumpSpeed, so it always shows the stored value rather than the one carried by the
        /// event.
        /// </summary>
        private void SampleProcessor858_PerPumpValueChanged(object sender, Utils.ValueChangeEventArgs<int> e)
        {
            this.Invoke(new Action(() =>
            {
                this.numericPerPump.Value = SampleProcessor858.PerPumpSpeed;
            }));
        }

        /// <summary>
        /// Sets both radio buttons explicitly. For a value other than 0 or 1, both end up
        /// unchecked.
        /// </summary>
        private void SampleProcessor858_InjectValveValueChanged(object sender, Utils.ValueChangeEventArgs<int> e)
        {
            this.Invoke(new Action(() =>
            {
                this.rbInject.Checked = e.Value == 1;
                this.rbFill.Checked = e.Value == 0;
            }));
        }

        /// <summary>
        /// Each command handler below uses the same gate: a device is present, the device is idle,
        /// and the last command returned OK. If any check fails, the click does nothing and gives
        /// no feedback.
        /// </summary>
        private void btnRackPosition_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                // The typed text is passed through unparsed in the "tower;value" form, for example
                // "1;12". ValidateSpecial returns a non-empty message to reject it, and only an
                // empty or null message lets the command go out.
                string message = SampleProcessor.ValidateSpecial("MOVE", string.Format("{0};{1}", 1, this.tbRackPosition.Text));
                if (string.IsNullOrEmpty(message))
                    SampleProcessor.Special("MOVE", string.Format("{0};{1}", 1, this.tbRackPosition.Text));

                this.statusLabel.Text = message;

                // Refreshes immediately so that the controls disable as soon as the device leaves
                // idle, without waiting for the next timer tick.
                OnTimerElapsed();
            }
        }

        /// <summary>
        /// Same flow as the rack Move, but sends LIFT with the tower 1 lift text box.
        /// </summary>
        private void btnLiftPosition_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                string message = SampleProcessor.ValidateSpecial("LIFT", string.Format("{0};{1}", 1, this.tbLiftPosition.Text));
                if (string.IsNullOrEmpty(message))
                    SampleProcessor.Special("LIFT", string.Format("{0};{1}", 1, this.tbLiftPosition.Text));

                this.statusLabel.Text = message;

                OnTimerElapsed();
            }
        }

        private void btnWorkLiftPosition_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                // The target is not typed by the user. It is asked from the device for tower 1 and
                // sent without going through ValidateSpecial.
                string command = string.Format("{0};{1}", 1, SampleProcessor.WorkPosition(1));
                SampleProcessor.Special("LIFT", command);

                OnTimerElapsed();
            }
        }

        private void btnShiftLiftPosition_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                // Sends a LIFT to position 0 for tower 1, built as "1;0", without validation.
                SampleProcessor.Special("LIFT", string.Format("{0};{1}", 1, 0));

                OnTimerElapsed();
            }
        }

        private void btnHomeLiftPosition_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                // HOME takes only the tower number, with no value after it.
                SampleProcessor.Special("HOME", string.Format("{0}", 1));

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// Both pump checkboxes of a tower build the same combined value, so toggling either one
        /// sends the full state of both. For example, first checked and second unchecked gives 1,
        /// and both checked gives 11. When the gate fails, the checkbox keeps its new state but
        /// nothing is sent.
        /// </summary>
        private void cbPump1_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.cbPump1.Checked)
                requestedValue += 1;
            if (this.cbPump2.Checked)
                requestedValue += 10;

            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("PUMP", string.Format("{0};{1}", 1, requestedValue));

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// This is the same computation as cbPump1_CheckedChanged. Only the checkbox that raised
        /// the event differs.
        /// </summary>
        private void cbPump2_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.cbPump1.Checked)
                requestedValue += 1;
            if (this.cbPump2.Checked)
                requestedValue += 10;

            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("PUMP", string.Format("{0};{1}", 1, requestedValue));

                OnTimerElapsed();
            }
        }


        /// <summary>
        /// Valves use the same 1 and 10 encoding as pumps, sent with the VALVE keyword for tower 1.
        /// </summary>
        private void cbValve1_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.cbValve1.Checked)
                requestedValue += 1;
            if (this.cbValve2.Checked)
                requestedValue += 10;

            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("VALVE", string.Format("{0};{1}", 1, requestedValue));

                OnTimerElapsed();
            }
        }

        private void cbValve2_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.cbValve1.Checked)
                requestedValue += 1;
            if (this.cbValve2.Checked)
                requestedValue += 10;

            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("VALVE", string.Format("{0};{1}", 1, requestedValue));

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// Sends the spinner's decimal value, for example "1;-3". Programmatic Value changes from
        /// SetSampleProcessor or the stirrer event also reach this handler.
        /// </summary>
        private void numericSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("STIR", string.Format("{0};{1}", 1, this.numericSpeed.Value));

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// Tower 2 counterparts of the tower 1 handlers above. They use index 2 and the controls
        /// whose names end in 1.
        /// </summary>
        private void btnRackPosition1_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                string message = SampleProcessor.ValidateSpecial("MOVE", string.Format("{0};{1}", 2, this.tbRackPosition1.Text));
                if (string.IsNullOrEmpty(message))
                    SampleProcessor.Special("MOVE", string.Format("{0};{1}", 2, this.tbRackPosition1.Text));

                this.statusLabel.Text = message;

                OnTimerElapsed();
            }
        }

        private void btnLiftPosition1_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                string message = SampleProcessor.ValidateSpecial("LIFT", string.Format("{0};{1}", 2, this.tbLiftPosition1.Text));
                if (string.IsNullOrEmpty(message))
                    SampleProcessor.Special("LIFT", string.Format("{0};{1}", 2, this.tbLiftPosition1.Text));

                this.statusLabel.Text = message;

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// The target comes from the device's work position for tower 2, sent without validation.
        /// </summary>
        private void btnWorkLiftPosition1_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                string command = string.Format("{0};{1}", 2, SampleProcessor.WorkPosition(2));
                SampleProcessor.Special("LIFT", command);

                OnTimerElapsed();
            }
        }

        private void btnShiftLiftPosition1_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("LIFT", string.Format("{0};{1}", 2, 0));

                OnTimerElapsed();
            }
        }

        private void btnHomeLiftPosition1_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("HOME", string.Format("{0}", 2));

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// Same 1 and 10 encoding as for tower 1, sent for tower 2, for example "2;11" when both
        /// boxes are checked.
        /// </summary>
        private void cbPump1_1_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.cbPump1_1.Checked)
                requestedValue += 1;
            if (this.cbPump2_1.Checked)
                requestedValue += 10;

            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("PUMP", string.Format("{0};{1}", 2, requestedValue));

                OnTimerElapsed();
            }
        }

        private void cbPump2_1_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.cbPump1_1.Checked)
                requestedValue += 1;
            if (this.cbPump2_1.Checked)
                requestedValue += 10;

            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("PUMP", string.Format("{0};{1}", 2, requestedValue));

                OnTimerElapsed();
            }
        }


        private void cbValve1_1_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.cbValve1_1.Checked)
                requestedValue += 1;
            if (this.cbValve2_1.Checked)
                requestedValue += 10;

            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("VALVE", string.Format("{0};{1}", 2, requestedValue));

                OnTimerElapsed();
            }
        }

        private void cbValve2_1_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.cbValve1_1.Checked)
                requestedValue += 1;
            if (this.cbValve2_1.Checked)
                requestedValue += 10;

            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("VALVE", string.Format("{0};{1}", 2, requestedValue));

                OnTimerElapsed();
            }
        }

        private void numericSpeed1_ValueChanged(object sender, EventArgs e)
        {
            if (SampleProcessor != null
                && SampleProcessor.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor.Special("STIR", string.Format("{0};{1}", 2, this.numericSpeed1.Value));

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// PERPUMP carries no tower prefix, just the value, for example "5". The gate reads the 858
        /// subtype, so this does nothing on other devices.
        /// </summary>
        private void numericPerPump_ValueChanged(object sender, EventArgs e)
        {
            if (SampleProcessor858 != null
                && SampleProcessor858.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor858.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor858.Special("PERPUMP", string.Format("{0}", this.numericPerPump.Value));

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// The value is derived from rbInject alone: 1 when Inject is checked, otherwise 0.
        /// Switching between the two radio buttons raises CheckedChanged on both, so this logic can
        /// run twice per switch, each time computing from rbInject's current state.
        /// </summary>
        private void rbFill_CheckedChanged(object sender, EventArgs e)
        {
            int requestedValue = 0;
            if (this.rbInject.Checked)
                requestedValue = 1;

            if (SampleProcessor858 != null
                && SampleProcessor858.State == ExternalVelvivelOEM.eDeviceState.CHG_STAT_IDLE
                && SampleProcessor858.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
            {
                SampleProcessor858.Special("INJECT", string.Format("{0}", requestedValue));

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// Delegates to the Fill handler so that both radio buttons share one command path.
        /// </summary>
        private void rbInject_CheckedChanged(object sender, EventArgs e)
        {
            this.rbFill_CheckedChanged(sender, e);
        }

        /// <summary>
        /// Stop skips the idle and return-state checks and is sent whenever a device is present.
        /// While idle the button itself is disabled by OnTimerElapsed.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null)
                SampleProcessor.Stop();
        }

        /// <summary>
        /// Toggles the device: Continue when it is in hold, Hold otherwise. It requires only an OK
        /// last return state. The idle case is excluded because OnTimerElapsed disables the button.
        /// </summary>
        private void btnHoldContinue_Click(object sender, EventArgs e)
        {
            if (SampleProcessor != null)
            {
                ExternalVelvivelOEM.eDeviceState state = SampleProcessor.State;

                if (SampleProcessor.LastReturnState == ExternalVelvivelOEM.eReturnstate.RET_STAT_OK)
                {
                    if (state == ExternalVelvivelOEM.eDeviceState.CHG_STAT_HOLD)
                        SampleProcessor.Continue();
                    else
                        SampleProcessor.Hold();
                }
            }
        }

        /// <summary>
        /// Releases the designer container when there is one, then lets the base class dispose
        /// child controls and its own resources.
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
        /// Builds the layout. tableLayoutPanelTop stacks tower 1, tower 2 and the Hold/Stop button
        /// row in three fixed-height rows, and SetSampleProcessor later resizes those rows. Each
        /// tower group is three or four 28-pixel rows: rack, lift, pump/valve/stirrer, and for
        /// tower 1 the 858 row. Every interactive control's event is wired here, and layout is
        /// suspended until all properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbStirrer = new System.Windows.Forms.Label();
            this.tbRackPosition = new System.Windows.Forms.TextBox();
            this.tbLiftPosition = new System.Windows.Forms.TextBox();
            this.btnWorkLiftPosition = new System.Windows.Forms.Button();
            this.btnShiftLiftPosition = new System.Windows.Forms.Button();
            this.labelRack = new System.Windows.Forms.Label();
            this.labelRackPosition = new System.Windows.Forms.Label();
            this.labelLift = new System.Windows.Forms.Label();
            this.labelLiftPosition = new System.Windows.Forms.Label();
            this.lbPump = new System.Windows.Forms.Label();
            this.lbValve = new System.Windows.Forms.Label();
            this.numericSpeed = new System.Windows.Forms.NumericUpDown();
            this.labelPerPump = new System.Windows.Forms.Label();
            this.numericPerPump = new System.Windows.Forms.NumericUpDown();
            this.btnRackPosition = new System.Windows.Forms.Button();
            this.btnLiftPosition = new System.Windows.Forms.Button();
            this.btnHoldContinue = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripSerial = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripRackCode = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tableLayoutPanelTop = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tlpTower2Top = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.btnRackPosition1 = new System.Windows.Forms.Button();
            this.tbRackPosition1 = new System.Windows.Forms.TextBox();
            this.labelRackPosition1 = new System.Windows.Forms.Label();
            this.labelRack1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.btnHomeLiftPosition1 = new System.Windows.Forms.Button();
            this.btnShiftLiftPosition1 = new System.Windows.Forms.Button();
            this.btnWorkLiftPosition1 = new System.Windows.Forms.Button();
            this.btnLiftPosition1 = new System.Windows.Forms.Button();
            this.tbLiftPosition1 = new System.Windows.Forms.TextBox();
            this.labelLiftPosition1 = new System.Windows.Forms.Label();
            this.labelLift1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.numericSpeed1 = new System.Windows.Forms.NumericUpDown();
            this.lbStirrer1 = new System.Windows.Forms.Label();
            this.cbValve2_1 = new System.Windows.Forms.CheckBox();
            this.cbValve1_1 = new System.Windows.Forms.CheckBox();
            this.lbValve1 = new System.Windows.Forms.Label();
            this.cbPump2_1 = new System.Windows.Forms.CheckBox();
            this.cbPump1_1 = new System.Windows.Forms.CheckBox();
            this.lbPump1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tlpTower1Top = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btnHomeLiftPosition = new System.Windows.Forms.Button();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.cbValve2 = new System.Windows.Forms.CheckBox();
            this.cbValve1 = new System.Windows.Forms.CheckBox();
            this.cbPump2 = new System.Windows.Forms.CheckBox();
            this.cbPump1 = new System.Windows.Forms.CheckBox();
            this.flp858 = new System.Windows.Forms.TableLayoutPanel();
            this.rbInject = new System.Windows.Forms.RadioButton();
            this.rbFill = new System.Windows.Forms.RadioButton();
            this.labelInjectionValve = new System.Windows.Forms.Label();
            this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();

            ((System.ComponentModel.ISupportInitialize)(this.numericSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPerPump)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.tableLayoutPanelTop.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tlpTower2Top.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericSpeed1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.tlpTower1Top.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.flp858.SuspendLayout();
            this.flowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();

            // 
            // lbStirrer
            // 
            this.lbStirrer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStirrer.Location = new System.Drawing.Point(178, 0);
            this.lbStirrer.Margin = new System.Windows.Forms.Padding(0);
            this.lbStirrer.Name = "lbStirrer";
            this.lbStirrer.Size = new System.Drawing.Size(45, 28);
            this.lbStirrer.TabIndex = 18;
            this.lbStirrer.Text = "Stirrer";
            this.lbStirrer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbRackPosition
            // 
            this.tbRackPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbRackPosition.Location = new System.Drawing.Point(158, 2);
            this.tbRackPosition.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tbRackPosition.Name = "tbRackPosition";
            this.tbRackPosition.Size = new System.Drawing.Size(45, 20);
            this.tbRackPosition.TabIndex = 1;
            this.tbRackPosition.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbLiftPosition
            // 
            this.tbLiftPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbLiftPosition.Location = new System.Drawing.Point(158, 2);
            this.tbLiftPosition.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tbLiftPosition.Name = "tbLiftPosition";
            this.tbLiftPosition.Size = new System.Drawing.Size(45, 20);
            this.tbLiftPosition.TabIndex = 3;
            this.tbLiftPosition.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnWorkLiftPosition
            // 
            this.btnWorkLiftPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnWorkLiftPosition.Location = new System.Drawing.Point(249, 1);
            this.btnWorkLiftPosition.Margin = new System.Windows.Forms.Padding(1);
            this.btnWorkLiftPosition.Name = "btnWorkLiftPosition";
            this.btnWorkLiftPosition.Size = new System.Drawing.Size(20, 26);
            this.btnWorkLiftPosition.TabIndex = 5;
            this.btnWorkLiftPosition.Text = "W";
            this.btnWorkLiftPosition.UseVisualStyleBackColor = true;
            this.btnWorkLiftPosition.Click += this.btnWorkLiftPosition_Click;
            // 
            // btnShiftLiftPosition
            // 
            this.btnShiftLiftPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnShiftLiftPosition.Location = new System.Drawing.Point(271, 1);
            this.btnShiftLiftPosition.Margin = new System.Windows.Forms.Padding(1);
            this.btnShiftLiftPosition.Name = "btnShiftLiftPosition";
            this.btnShiftLiftPosition.Size = new System.Drawing.Size(20, 26);
            this.btnShiftLiftPosition.TabIndex = 6;
            this.btnShiftLiftPosition.Text = "S";
            this.btnShiftLiftPosition.UseVisualStyleBackColor = true;
            this.btnShiftLiftPosition.Click += this.btnShiftLiftPosition_Click;
            // 
            // labelRack
            // 
            this.labelRack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelRack.Location = new System.Drawing.Point(0, 0);
            this.labelRack.Margin = new System.Windows.Forms.Padding(0);
            this.labelRack.Name = "labelRack";
            this.labelRack.Size = new System.Drawing.Size(113, 28);
            this.labelRack.TabIndex = 5;
            this.labelRack.Text = "Rack position (1-999)";
            this.labelRack.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelRackPosition
            // 
            this.labelRackPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelRackPosition.Location = new System.Drawing.Point(113, 0);
            this.labelRackPosition.Margin = new System.Windows.Forms.Padding(0);
            this.labelRackPosition.Name = "labelRackPosition";
            this.labelRackPosition.Size = new System.Drawing.Size(45, 28);
            this.labelRackPosition.TabIndex = 4;
            this.labelRackPosition.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelLift
            // 
            this.labelLift.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLift.Location = new System.Drawing.Point(0, 0);
            this.labelLift.Margin = new System.Windows.Forms.Padding(0);
            this.labelLift.Name = "labelLift";
            this.labelLift.Size = new System.Drawing.Size(113, 28);
            this.labelLift.TabIndex = 8;
            this.labelLift.Text = "Lift position (0-235)";
            this.labelLift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelLiftPosition
            // 
            this.labelLiftPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLiftPosition.Location = new System.Drawing.Point(113, 0);
            this.labelLiftPosition.Margin = new System.Windows.Forms.Padding(0);
            this.labelLiftPosition.Name = "labelLiftPosition";
            this.labelLiftPosition.Size = new System.Drawing.Size(45, 28);
            this.labelLiftPosition.TabIndex = 7;
            this.labelLiftPosition.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbPump
            // 
            this.lbPump.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbPump.Location = new System.Drawing.Point(0, 0);
            this.lbPump.Margin = new System.Windows.Forms.Padding(0);
            this.lbPump.Name = "lbPump";
            this.lbPump.Size = new System.Drawing.Size(45, 28);
            this.lbPump.TabIndex = 16;
            this.lbPump.Text = "Pump";
            this.lbPump.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbValve
            // 
            this.lbValve.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbValve.Location = new System.Drawing.Point(89, 0);
            this.lbValve.Margin = new System.Windows.Forms.Padding(0);
            this.lbValve.Name = "lbValve";
            this.lbValve.Size = new System.Drawing.Size(45, 28);
            this.lbValve.TabIndex = 17;
            this.lbValve.Text = "Valve";
            this.lbValve.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericSpeed
            // 
            this.numericSpeed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericSpeed.Location = new System.Drawing.Point(223, 2);
            this.numericSpeed.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.numericSpeed.MinimumSize = new System.Drawing.Size(46, 0);
            this.numericSpeed.Name = "numericSpeed";
            this.numericSpeed.Size = new System.Drawing.Size(46, 20);
            this.numericSpeed.TabIndex = 19;
            this.numericSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericSpeed.ValueChanged += this.numericSpeed_ValueChanged;
            // 
            // labelPerPump
            // 
            this.labelPerPump.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelPerPump.Location = new System.Drawing.Point(0, 0);
            this.labelPerPump.Margin = new System.Windows.Forms.Padding(0);
            this.labelPerPump.Name = "labelPerPump";
            this.labelPerPump.Size = new System.Drawing.Size(84, 28);
            this.labelPerPump.TabIndex = 22;
            this.labelPerPump.Text = "Peristaltic pump";
            this.labelPerPump.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericPerPump
            // 
            this.numericPerPump.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericPerPump.Location = new System.Drawing.Point(84, 2);
            this.numericPerPump.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.numericPerPump.Name = "numericPerPump";
            this.numericPerPump.Size = new System.Drawing.Size(39, 20);
            this.numericPerPump.TabIndex = 23;
            this.numericPerPump.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericPerPump.ValueChanged += this.numericPerPump_ValueChanged;
            // 
            // btnRackPosition
            // 
            this.btnRackPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRackPosition.Location = new System.Drawing.Point(204, 1);
            this.btnRackPosition.Margin = new System.Windows.Forms.Padding(1);
            this.btnRackPosition.Name = "btnRackPosition";
            this.btnRackPosition.Size = new System.Drawing.Size(43, 26);
            this.btnRackPosition.TabIndex = 0;
            this.btnRackPosition.Text = "Move";
            this.btnRackPosition.UseVisualStyleBackColor = true;
            this.btnRackPosition.Click += this.btnRackPosition_Click;
            // 
            // btnLiftPosition
            // 
            this.btnLiftPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnLiftPosition.Location = new System.Drawing.Point(204, 1);
            this.btnLiftPosition.Margin = new System.Windows.Forms.Padding(1);
            this.btnLiftPosition.Name = "btnLiftPosition";
            this.btnLiftPosition.Size = new System.Drawing.Size(43, 26);
            this.btnLiftPosition.TabIndex = 2;
            this.btnLiftPosition.Text = "Move";
            this.btnLiftPosition.UseVisualStyleBackColor = true;
            this.btnLiftPosition.Click += this.btnLiftPosition_Click;

            // 
            // btnHoldContinue
            // 
            this.btnHoldContinue.Location = new System.Drawing.Point(0, 0);
            this.btnHoldContinue.Margin = new System.Windows.Forms.Padding(0);
            this.btnHoldContinue.Name = "btnHoldContinue";
            this.btnHoldContinue.Size = new System.Drawing.Size(92, 28);
            this.btnHoldContinue.TabIndex = 20;
            this.btnHoldContinue.Text = "Hold/Continue";
            this.btnHoldContinue.Click += this.btnHoldContinue_Click;
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(92, 0);
            this.btnStop.Margin = new System.Windows.Forms.Padding(0);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(92, 28);
            this.btnStop.TabIndex = 21;
            this.btnStop.Text = "Stop";
            this.btnStop.Click += this.btnStop_Click;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSerial,
            this.toolStripStatus,
            this.toolStripRackCode,
            this.statusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 280);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.statusStrip.Size = new System.Drawing.Size(341, 22);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip1";
            // 
            // toolStripSerial
            // 
            this.toolStripSerial.Name = "toolStripSerial";
            this.toolStripSerial.Size = new System.Drawing.Size(10, 17);
            this.toolStripSerial.Text = " ";
            // 
            // toolStripStatus
            // 
            this.toolStripStatus.Name = "toolStripStatus";
            this.toolStripStatus.Size = new System.Drawing.Size(10, 17);
            this.toolStripStatus.Text = " ";
            // 
            // toolStripRackCode
            // 
            this.toolStripRackCode.Name = "toolStripRackCode";
            this.toolStripRackCode.Size = new System.Drawing.Size(10, 17);
            this.toolStripRackCode.Text = " ";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(0, 17);

            // 
            // tableLayoutPanelTop
            // 
            this.tableLayoutPanelTop.ColumnCount = 1;
            this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelTop.Controls.Add(this.groupBox2, 0, 1);
            this.tableLayoutPanelTop.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanelTop.Controls.Add(this.flowLayoutPanelButtons, 0, 2);
            this.tableLayoutPanelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelTop.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelTop.Margin = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanelTop.Name = "tableLayoutPanelTop";
            this.tableLayoutPanelTop.RowCount = 3;
            this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 112F));
            this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanelTop.Size = new System.Drawing.Size(341, 280);
            this.tableLayoutPanelTop.TabIndex = 2;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tlpTower2Top);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(4, 144);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(333, 104);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tower 2";
            // 
            // tlpTower2Top
            // 
            this.tlpTower2Top.ColumnCount = 1;
            this.tlpTower2Top.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTower2Top.Controls.Add(this.tableLayoutPanel4, 0, 0);
            this.tlpTower2Top.Controls.Add(this.tableLayoutPanel5, 0, 1);
            this.tlpTower2Top.Controls.Add(this.tableLayoutPanel6, 0, 2);
            this.tlpTower2Top.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTower2Top.Location = new System.Drawing.Point(4, 17);
            this.tlpTower2Top.Margin = new System.Windows.Forms.Padding(0);
            this.tlpTower2Top.Name = "tlpTower2Top";
            this.tlpTower2Top.RowCount = 3;
            this.tlpTower2Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpTower2Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpTower2Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpTower2Top.Size = new System.Drawing.Size(325, 83);
            this.tlpTower2Top.TabIndex = 2;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 5;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23F));
            this.tableLayoutPanel4.Controls.Add(this.btnRackPosition1, 3, 0);
            this.tableLayoutPanel4.Controls.Add(this.tbRackPosition1, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.labelRackPosition1, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.labelRack1, 0, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(325, 28);
            this.tableLayoutPanel4.TabIndex = 3;
            // 
            // btnRackPosition1
            // 
            this.btnRackPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRackPosition1.Location = new System.Drawing.Point(204, 1);
            this.btnRackPosition1.Margin = new System.Windows.Forms.Padding(1);
            this.btnRackPosition1.Name = "btnRackPosition1";
            this.btnRackPosition1.Size = new System.Drawing.Size(43, 26);
            this.btnRackPosition1.TabIndex = 0;
            this.btnRackPosition1.Text = "Move";
            this.btnRackPosition1.UseVisualStyleBackColor = true;
            this.btnRackPosition1.Click += this.btnRackPosition1_Click;
            // 
            // tbRackPosition1
            // 
            this.tbRackPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbRackPosition1.Location = new System.Drawing.Point(158, 2);
            this.tbRackPosition1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tbRackPosition1.Name = "tbRackPosition1";
            this.tbRackPosition1.Size = new System.Drawing.Size(45, 20);
            this.tbRackPosition1.TabIndex = 1;
            this.tbRackPosition1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // labelRackPosition1
            // 
            this.labelRackPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelRackPosition1.Location = new System.Drawing.Point(113, 0);
            this.labelRackPosition1.Margin = new System.Windows.Forms.Padding(0);
            this.labelRackPosition1.Name = "labelRackPosition1";
            this.labelRackPosition1.Size = new System.Drawing.Size(45, 28);
            this.labelRackPosition1.TabIndex = 4;
            this.labelRackPosition1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelRack1
            // 
            this.labelRack1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelRack1.Location = new System.Drawing.Point(0, 0);
            this.labelRack1.Margin = new System.Windows.Forms.Padding(0);
            this.labelRack1.Name = "labelRack1";
            this.labelRack1.Size = new System.Drawing.Size(113, 28);
            this.labelRack1.TabIndex = 5;
            this.labelRack1.Text = "Rack  (1-..)";
            this.labelRack1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 8;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 2F));
            this.tableLayoutPanel5.Controls.Add(this.btnHomeLiftPosition1, 6, 0);
            this.tableLayoutPanel5.Controls.Add(this.btnShiftLiftPosition1, 5, 0);
            this.tableLayoutPanel5.Controls.Add(this.btnWorkLiftPosition1, 4, 0);
            this.tableLayoutPanel5.Controls.Add(this.btnLiftPosition1, 3, 0);
            this.tableLayoutPanel5.Controls.Add(this.tbLiftPosition1, 2, 0);
            this.tableLayoutPanel5.Controls.Add(this.labelLiftPosition1, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.labelLift1, 0, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 28);
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(325, 28);
            this.tableLayoutPanel5.TabIndex = 4;
            // 
            // btnHomeLiftPosition1
            // 
            this.btnHomeLiftPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnHomeLiftPosition1.Location = new System.Drawing.Point(293, 1);
            this.btnHomeLiftPosition1.Margin = new System.Windows.Forms.Padding(1);
            this.btnHomeLiftPosition1.Name = "btnHomeLiftPosition1";
            this.btnHomeLiftPosition1.Size = new System.Drawing.Size(20, 26);
            this.btnHomeLiftPosition1.TabIndex = 9;
            this.btnHomeLiftPosition1.Text = "H";
            this.btnHomeLiftPosition1.UseVisualStyleBackColor = true;
            this.btnHomeLiftPosition1.Click += this.btnHomeLiftPosition1_Click;
            // 
            // btnShiftLiftPosition1
            // 
            this.btnShiftLiftPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnShiftLiftPosition1.Location = new System.Drawing.Point(271, 1);
            this.btnShiftLiftPosition1.Margin = new System.Windows.Forms.Padding(1);
            this.btnShiftLiftPosition1.Name = "btnShiftLiftPosition1";
            this.btnShiftLiftPosition1.Size = new System.Drawing.Size(20, 26);
            this.btnShiftLiftPosition1.TabIndex = 6;
            this.btnShiftLiftPosition1.Text = "S";
            this.btnShiftLiftPosition1.UseVisualStyleBackColor = true;
            this.btnShiftLiftPosition1.Click += this.btnShiftLiftPosition1_Click;
            // 
            // btnWorkLiftPosition1
            // 
            this.btnWorkLiftPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnWorkLiftPosition1.Location = new System.Drawing.Point(249, 1);
            this.btnWorkLiftPosition1.Margin = new System.Windows.Forms.Padding(1);
            this.btnWorkLiftPosition1.Name = "btnWorkLiftPosition1";
            this.btnWorkLiftPosition1.Size = new System.Drawing.Size(20, 26);
            this.btnWorkLiftPosition1.TabIndex = 5;
            this.btnWorkLiftPosition1.Text = "W";
            this.btnWorkLiftPosition1.UseVisualStyleBackColor = true;
            this.btnWorkLiftPosition1.Click += this.btnWorkLiftPosition1_Click;
            // 
            // btnLiftPosition1
            // 
            this.btnLiftPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnLiftPosition1.Location = new System.Drawing.Point(204, 1);
            this.btnLiftPosition1.Margin = new System.Windows.Forms.Padding(1);
            this.btnLiftPosition1.Name = "btnLiftPosition1";
            this.btnLiftPosition1.Size = new System.Drawing.Size(43, 26);
            this.btnLiftPosition1.TabIndex = 2;
            this.btnLiftPosition1.Text = "Move";
            this.btnLiftPosition1.UseVisualStyleBackColor = true;
            this.btnLiftPosition1.Click += this.btnLiftPosition1_Click;
            // 
            // tbLiftPosition1
            // 
            this.tbLiftPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbLiftPosition1.Location = new System.Drawing.Point(158, 2);
            this.tbLiftPosition1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tbLiftPosition1.Name = "tbLiftPosition1";
            this.tbLiftPosition1.Size = new System.Drawing.Size(45, 20);
            this.tbLiftPosition1.TabIndex = 3;
            this.tbLiftPosition1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // labelLiftPosition1
            // 
            this.labelLiftPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLiftPosition1.Location = new System.Drawing.Point(113, 0);
            this.labelLiftPosition1.Margin = new System.Windows.Forms.Padding(0);
            this.labelLiftPosition1.Name = "labelLiftPosition1";
            this.labelLiftPosition1.Size = new System.Drawing.Size(45, 28);
            this.labelLiftPosition1.TabIndex = 7;
            this.labelLiftPosition1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelLift1
            // 
            this.labelLift1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLift1.Location = new System.Drawing.Point(0, 0);
            this.labelLift1.Margin = new System.Windows.Forms.Padding(0);
            this.labelLift1.Name = "labelLift1";
            this.labelLift1.Size = new System.Drawing.Size(113, 28);
            this.labelLift1.TabIndex = 8;
            this.labelLift1.Text = "Lift (0-..)";
            this.labelLift1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 9;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16F));
            this.tableLayoutPanel6.Controls.Add(this.numericSpeed1, 7, 0);
            this.tableLayoutPanel6.Controls.Add(this.lbStirrer1, 6, 0);
            this.tableLayoutPanel6.Controls.Add(this.cbValve2_1, 5, 0);
            this.tableLayoutPanel6.Controls.Add(this.cbValve1_1, 4, 0);
            this.tableLayoutPanel6.Controls.Add(this.lbValve1, 3, 0);
            this.tableLayoutPanel6.Controls.Add(this.cbPump2_1, 2, 0);
            this.tableLayoutPanel6.Controls.Add(this.cbPump1_1, 1, 0);
            this.tableLayoutPanel6.Controls.Add(this.lbPump1, 0, 0);
            this.tableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel6.Location = new System.Drawing.Point(0, 56);
            this.tableLayoutPanel6.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 1;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.Size = new System.Drawing.Size(325, 28);
            this.tableLayoutPanel6.TabIndex = 5;
            // 
            // numericSpeed1
            // 
            this.numericSpeed1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericSpeed1.Location = new System.Drawing.Point(223, 2);
            this.numericSpeed1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.numericSpeed1.MinimumSize = new System.Drawing.Size(46, 0);
            this.numericSpeed1.Name = "numericSpeed1";
            this.numericSpeed1.Size = new System.Drawing.Size(46, 20);
            this.numericSpeed1.TabIndex = 19;
            this.numericSpeed1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericSpeed1.ValueChanged += this.numericSpeed1_ValueChanged;
            // 
            // lbStirrer1
            // 
            this.lbStirrer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStirrer1.Location = new System.Drawing.Point(178, 0);
            this.lbStirrer1.Margin = new System.Windows.Forms.Padding(0);
            this.lbStirrer1.Name = "lbStirrer1";
            this.lbStirrer1.Size = new System.Drawing.Size(45, 28);
            this.lbStirrer1.TabIndex = 18;
            this.lbStirrer1.Text = "Stirrer";
            this.lbStirrer1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbValve2_1
            // 
            this.cbValve2_1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbValve2_1.Location = new System.Drawing.Point(156, 2);
            this.cbValve2_1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.cbValve2_1.Name = "cbValve2_1";
            this.cbValve2_1.Size = new System.Drawing.Size(22, 26);
            this.cbValve2_1.TabIndex = 28;
            this.cbValve2_1.UseVisualStyleBackColor = true;
            this.cbValve2_1.CheckedChanged += this.cbValve2_1_CheckedChanged;
            // 
            // cbValve1_1
            // 
            this.cbValve1_1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbValve1_1.Location = new System.Drawing.Point(134, 2);
            this.cbValve1_1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.cbValve1_1.Name = "cbValve1_1";
            this.cbValve1_1.Size = new System.Drawing.Size(22, 26);
            this.cbValve1_1.TabIndex = 27;
            this.cbValve1_1.UseVisualStyleBackColor = true;
            this.cbValve1_1.CheckedChanged += this.cbValve1_1_CheckedChanged;
            // 
            // lbValve1
            // 
            this.lbValve1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbValve1.Location = new System.Drawing.Point(89, 0);
            this.lbValve1.Margin = new System.Windows.Forms.Padding(0);
            this.lbValve1.Name = "lbValve1";
            this.lbValve1.Size = new System.Drawing.Size(45, 28);
            this.lbValve1.TabIndex = 17;
            this.lbValve1.Text = "Valve";
            this.lbValve1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbPump2_1
            // 
            this.cbPump2_1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbPump2_1.Location = new System.Drawing.Point(67, 2);
            this.cbPump2_1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.cbPump2_1.Name = "cbPump2_1";
            this.cbPump2_1.Size = new System.Drawing.Size(22, 26);
            this.cbPump2_1.TabIndex = 26;
            this.cbPump2_1.UseVisualStyleBackColor = true;
            this.cbPump2_1.CheckedChanged += this.cbPump2_1_CheckedChanged;
            // 
            // cbPump1_1
            // 
            this.cbPump1_1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbPump1_1.Location = new System.Drawing.Point(45, 2);
            this.cbPump1_1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.cbPump1_1.Name = "cbPump1_1";
            this.cbPump1_1.Size = new System.Drawing.Size(22, 26);
            this.cbPump1_1.TabIndex = 25;
            this.cbPump1_1.UseVisualStyleBackColor = true;
            this.cbPump1_1.CheckedChanged += this.cbPump1_1_CheckedChanged;
            // 
            // lbPump1
            // 
            this.lbPump1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbPump1.Location = new System.Drawing.Point(0, 0);
            this.lbPump1.Margin = new System.Windows.Forms.Padding(0);
            this.lbPump1.Name = "lbPump1";
            this.lbPump1.Size = new System.Drawing.Size(45, 28);
            this.lbPump1.TabIndex = 16;
            this.lbPump1.Text = "Pump";
            this.lbPump1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tlpTower1Top);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(4, 4);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(333, 132);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Tower 1";
            // 
            // tlpTower1Top
            // 
            this.tlpTower1Top.ColumnCount = 1;
            this.tlpTower1Top.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTower1Top.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tlpTower1Top.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tlpTower1Top.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tlpTower1Top.Controls.Add(this.flp858, 0, 3);
            this.tlpTower1Top.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTower1Top.Location = new System.Drawing.Point(4, 17);
            this.tlpTower1Top.Margin = new System.Windows.Forms.Padding(0);
            this.tlpTower1Top.Name = "tlpTower1Top";
            this.tlpTower1Top.RowCount = 4;
            this.tlpTower1Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpTower1Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpTower1Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpTower1Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpTower1Top.Size = new System.Drawing.Size(325, 111);
            this.tlpTower1Top.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23F));
            this.tableLayoutPanel1.Controls.Add(this.labelRack, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelRackPosition, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tbRackPosition, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnRackPosition, 3, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(325, 28);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 8;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 2F));
            this.tableLayoutPanel2.Controls.Add(this.btnHomeLiftPosition, 6, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnShiftLiftPosition, 5, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnWorkLiftPosition, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnLiftPosition, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.tbLiftPosition, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelLiftPosition, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelLift, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 28);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(325, 28);
            this.tableLayoutPanel2.TabIndex = 5;
            // 
            // btnHomeLiftPosition
            // 
            this.btnHomeLiftPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnHomeLiftPosition.Location = new System.Drawing.Point(293, 1);
            this.btnHomeLiftPosition.Margin = new System.Windows.Forms.Padding(1);
            this.btnHomeLiftPosition.Name = "btnHomeLiftPosition";
            this.btnHomeLiftPosition.Size = new System.Drawing.Size(20, 26);
            this.btnHomeLiftPosition.TabIndex = 9;
            this.btnHomeLiftPosition.Text = "H";
            this.btnHomeLiftPosition.UseVisualStyleBackColor = true;
            this.btnHomeLiftPosition.Click += this.btnHomeLiftPosition_Click;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 9;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16F));
            this.tableLayoutPanel3.Controls.Add(this.numericSpeed, 7, 0);
            this.tableLayoutPanel3.Controls.Add(this.lbStirrer, 6, 0);
            this.tableLayoutPanel3.Controls.Add(this.cbValve2, 5, 0);
            this.tableLayoutPanel3.Controls.Add(this.cbValve1, 4, 0);
            this.tableLayoutPanel3.Controls.Add(this.lbValve, 3, 0);
            this.tableLayoutPanel3.Controls.Add(this.cbPump2, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.cbPump1, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.lbPump, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 56);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(325, 28);
            this.tableLayoutPanel3.TabIndex = 6;
            // 
            // cbValve2
            // 
            this.cbValve2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbValve2.Location = new System.Drawing.Point(156, 2);
            this.cbValve2.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.cbValve2.Name = "cbValve2";
            this.cbValve2.Size = new System.Drawing.Size(22, 26);
            this.cbValve2.TabIndex = 28;
            this.cbValve2.UseVisualStyleBackColor = true;
            this.cbValve2.CheckedChanged += this.cbValve2_CheckedChanged;
            // 
            // cbValve1
            // 
            this.cbValve1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbValve1.Location = new System.Drawing.Point(134, 2);
            this.cbValve1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.cbValve1.Name = "cbValve1";
            this.cbValve1.Size = new System.Drawing.Size(22, 26);
            this.cbValve1.TabIndex = 27;
            this.cbValve1.UseVisualStyleBackColor = true;
            this.cbValve1.CheckedChanged += this.cbValve1_CheckedChanged;
            // 
            // cbPump2
            // 
            this.cbPump2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbPump2.Location = new System.Drawing.Point(67, 2);
            this.cbPump2.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.cbPump2.Name = "cbPump2";
            this.cbPump2.Size = new System.Drawing.Size(22, 26);
            this.cbPump2.TabIndex = 26;
            this.cbPump2.UseVisualStyleBackColor = true;
            this.cbPump2.CheckedChanged += this.cbPump2_CheckedChanged;
            // 
            // cbPump1
            // 
            this.cbPump1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbPump1.Location = new System.Drawing.Point(45, 2);
            this.cbPump1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.cbPump1.Name = "cbPump1";
            this.cbPump1.Size = new System.Drawing.Size(22, 26);
            this.cbPump1.TabIndex = 25;
            this.cbPump1.UseVisualStyleBackColor = true;
            this.cbPump1.CheckedChanged += this.cbPump1_CheckedChanged;
            // 
            // flp858
            // 
            this.flp858.ColumnCount = 6;
            this.flp858.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 26F));
            this.flp858.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12F));
            this.flp858.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 26F));
            this.flp858.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 17F));
            this.flp858.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 17F));
            this.flp858.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 2F));
            this.flp858.Controls.Add(this.rbInject, 4, 0);
            this.flp858.Controls.Add(this.rbFill, 3, 0);
            this.flp858.Controls.Add(this.labelInjectionValve, 2, 0);
            this.flp858.Controls.Add(this.numericPerPump, 1, 0);
            this.flp858.Controls.Add(this.labelPerPump, 0, 0);
            this.flp858.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flp858.Location = new System.Drawing.Point(0, 84);
            this.flp858.Margin = new System.Windows.Forms.Padding(0);
            this.flp858.Name = "flp858";
            this.flp858.RowCount = 1;
            this.flp858.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.flp858.Size = new System.Drawing.Size(325, 28);
            this.flp858.TabIndex = 7;
            // 
            // rbInject
            // 
            this.rbInject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rbInject.Location = new System.Drawing.Point(262, 0);
            this.rbInject.Margin = new System.Windows.Forms.Padding(0);
            this.rbInject.Name = "rbInject";
            this.rbInject.Size = new System.Drawing.Size(55, 28);
            this.rbInject.TabIndex = 30;
            this.rbInject.TabStop = true;
            this.rbInject.Text = "Inject";
            this.rbInject.UseVisualStyleBackColor = true;
            this.rbInject.CheckedChanged += this.rbInject_CheckedChanged;
            // 
            // rbFill
            // 
            this.rbFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rbFill.Location = new System.Drawing.Point(207, 0);
            this.rbFill.Margin = new System.Windows.Forms.Padding(0);
            this.rbFill.Name = "rbFill";
            this.rbFill.Size = new System.Drawing.Size(55, 28);
            this.rbFill.TabIndex = 29;
            this.rbFill.TabStop = true;
            this.rbFill.Text = "Fill";
            this.rbFill.UseVisualStyleBackColor = true;
            this.rbFill.CheckedChanged += this.rbFill_CheckedChanged;
            // 
            // labelInjectionValve
            // 
            this.labelInjectionValve.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelInjectionValve.Location = new System.Drawing.Point(123, 0);
            this.labelInjectionValve.Margin = new System.Windows.Forms.Padding(0);
            this.labelInjectionValve.Name = "labelInjectionValve";
            this.labelInjectionValve.Size = new System.Drawing.Size(84, 28);
            this.labelInjectionValve.TabIndex = 24;
            this.labelInjectionValve.Text = "Injection valve";
            this.labelInjectionValve.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // 
            // flowLayoutPanelButtons
            // 
            this.flowLayoutPanelButtons.Controls.Add(this.btnHoldContinue);
            this.flowLayoutPanelButtons.Controls.Add(this.btnStop);
            this.flowLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelButtons.Location = new System.Drawing.Point(0, 252);
            this.flowLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            this.flowLayoutPanelButtons.Size = new System.Drawing.Size(341, 28);
            this.flowLayoutPanelButtons.TabIndex = 1;

            // 
            // ExternalVelvivelSampleProcessorControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanelTop);
            this.Controls.Add(this.statusStrip);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(341, 302);
            this.Name = "ExternalVelvivelSampleProcessorControl";
            this.Size = new System.Drawing.Size(341, 302);

            ((System.ComponentModel.ISupportInitialize)(this.numericSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPerPump)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.tableLayoutPanelTop.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tlpTower2Top.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.tableLayoutPanel6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericSpeed1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.tlpTower1Top.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.flp858.ResumeLayout(false);
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
