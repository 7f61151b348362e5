/*
 * Shows and controls one instrument through either an IBasePgstat object or an HEI object, using
 * an LCD-style display control, a categorized property grid and a column of LED check boxes. Both
 * public constructors chain to the internal one, which builds the controls and stores the
 * connection. The IBasePgstat path takes a reference, wires each display click to a private
 * property setter, and wires each device change event back to the display. The HEI path does its
 * setup in the HEI property setter. ReleaseComponents runs on close and again on dispose; it
 * unhooks the events and gives back the references those paths took.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Renteria.Apk;


namespace LanvaVan.Renteria.Forms {
    /// <summary>
    /// Cell, Mode, CurrentRange and Bandwidth are private properties that send each read or write
    /// to _pgstat when it is set and to HEI otherwise, so the click handlers work the same way in
    /// both modes.
    /// </summary>
    public class BasePgstatWindow : Form {

        #region public constructors
        /// <summary>
        /// InitializeComponent must run first, because the following lines use btnRefresh and the
        /// menu items it creates. The title gets the connection info appended after the designer
        /// text, so it reads "PGSTAT - " followed by that info.
        /// </summary>
        internal BasePgstatWindow(RenteriaConnection connection) {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            Closed += new EventHandler(BasePgstatWindow_Closed);

            _connection = connection;
            Text += " - " + connection.RenteriaConnectionInfo;

        }

        /// <summary>
        /// The AddRef here is balanced by the Release in ReleaseComponents. Initialize is called
        /// only when the object is not yet initialized, and it must come before
        /// SetupControlsPGStat, which reads live values to seed the display and LEDs.
        /// </summary>
        public BasePgstatWindow(IBasePgstat pgstat, RenteriaConnection connection)
            : this(connection) {
            _pgstat = pgstat;
            _pgstat.AddRef();
            if (!_pgstat.IsInitialized)
                _pgstat.Initialize();
            SetupControlsPGStat();
        }

        /// <summary>
        /// Assigning through the HEI property rather than the field makes the connection check, the
        /// menu state and SetupControlsEIControl run. _pgstat stays null, so the routing properties
        /// fall through to HEI.
        /// </summary>
        public BasePgstatWindow(HEI ei, RenteriaConnection connection) : this(connection) {
            HEI = ei;
        }

        /// <summary>
        /// Used only by the Connect menu item, to create the embedded object on this connection's
        /// function-call layer.
        /// </summary>
        private readonly RenteriaConnection _connection;

        #endregion

        #region private members

        /// <summary>
        /// Null in HEI mode and after ReleaseComponents. Every routing property tests it to pick
        /// its target.
        /// </summary>
        private IBasePgstat _pgstat;
        /// <summary>
        /// Backing field of HEI. The connect handler and ReleaseComponents use it directly, and
        /// ReleaseComponents clears it.
        /// </summary>
        public HEI _hEI;
        private Panel panelPGDisplay;
        private Splitter splitter1;
        private Panel panel1;
        private Button btnRefresh;
        private CheckBox checkBoxAutoRefresh;
        private Panel panelPropertyGridArea;
        private Panel panelPropertyGrid;
        private PropertyGrid propertyGrid1;
        private PGDisplayLcdHei pgDisplay1;
        private Panel panelMiscLeds;
        private LedCheckBox ledCellStatus;
        private Label labelReadings;
        private CheckBox chkAutoRead;
        /// <summary>
        /// Runs every 500 ms once started. The indicator setup methods add its Tick handlers, and
        /// chkAutoRead starts and stops it, but only when no HEI is set.
        /// </summary>
        private Timer timer1;
        private LedCheckBox ledManualCellSwitch;
        private LedCheckBox ledTemperatureOvl;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem connectionToolStripMenuItem;
        private ToolStripMenuItem connectToolStripMenuItem;
        private System.ComponentModel.IContainer components;
        #endregion
        //Properties
        #region properties
        public HEI HEI {
            get {
                return _hEI;
            }
            // The value must not be null, because IsConnected is read at once. A connected HEI
            // takes a reference on EEI and checks and disables the Connection menu so it cannot
            // connect twice. A disconnected one leaves the menu enabled.
            set {
                _hEI = value;
                if (_hEI.IsConnected) {
                    _hEI.EEI.AddRef();
                    this.connectionToolStripMenuItem.Checked = true;
                    this.connectionToolStripMenuItem.Enabled = false;
                } else {
                    this.connectionToolStripMenuItem.Checked = false;
                    this.connectionToolStripMenuItem.Enabled = true;
                }
                this.SetupControlsEIControl();
            }
        }
        #endregion

        /// <summary>
        /// ledManualCellSwitch.Enabled marks whether SetupControlsEIControl subscribed to
        /// ManualCellswitchChanged, since that method enables the LED only on the branch that
        /// subscribes.
        /// </summary>
        private void ReleaseControlsEIControl() {
            if (this.HEI != null) {
                if (this.ledManualCellSwitch.Enabled == true) {
                    this.HEI.ManualCellswitchChanged -=
                        new ValueChangeEventHandler<bool>(HEI_ManualCellswitchChanged);
                }
            }
        }
        /// <summary>
        /// Undoes SetupControlsPGStat and the indicator setups. For standard events, removing a
        /// handler that was never attached leaves the event unchanged. That lets the removals run
        /// without conditions, even for indicators whose setup hit NotSupportedException. Handlers
        /// are detached before Release, so no device event reaches the form after its reference is
        /// given back.
        /// </summary>
        private void ReleaseComponents() {
            if (_pgstat != null) {
                pgDisplay1.CellOnOffClicked -= new EventHandler(pgDisplay1_CellOnOffClicked);
                _pgstat.CellOnOffChanged -= new OnOffChangeEventHandler(Cell_OnOffChanged);
                pgDisplay1.PGStatModeClicked -= new EventHandler(pgDisplay1_PGStatModeClicked);
                _pgstat.ModeChanged -= new ValueChangeEventHandler(Mode_ValueChanged);
                pgDisplay1.CurrentRangeClicked -= new
                    LanvaVan.Utils.Controls.CurrentRangeClickEventHandler(pgDisplay1_UserChangedCurrentRange);
                _pgstat.CurrentRangeChanged -= new CurrentRangeChangeEventHandler(_pgstat_CurrentRangeChanged);
                _pgstat.CurrentRangeChanged -= new CurrentRangeChangeEventHandler(_pgstat_CurrentRangeChanged);
                pgDisplay1.BandwidthClicked -= new EventHandler(pgDisplay1_HighStabilityClicked);
                _pgstat.BandwidthChanged -= new ValueChangeEventHandler(_pgstat_BandwidthChanged);
                _pgstat.CellStatusChanged -= new OnOffChangeEventHandler(basePGStat_CellStatusChanged);
                _pgstat.CurrentOverloadChanged -= new OnOffChangeEventHandler(basePGStat_CurrentOverloadChanged);
                // These events exist only on BasePGStat, matching the casts made during setup.
                if (_pgstat is BasePGStat) {
                    BasePGStat basePGStat = (BasePGStat)_pgstat;
                    pgDisplay1.ECDClicked -= new EventHandler(pgDisplay1_ECDClicked);
                    basePGStat.EcdModeChanged -= new ValueChangeEventHandler(basePGStat_EcdModeChanged);
                    pgDisplay1.iRCompensationClicked -= new EventHandler(pgDisplay1_IRCompensationClicked);
                    basePGStat.Enable_IRcompensationChanged -= new
                        ValueChangeEventHandler(basePGStat_Enable_IRcompensationChanged);
                    basePGStat.ManualCellSwitchChanged -=
                        new ValueChangeEventHandler(basePGStat_ManualCellSwitchChanged);
                    basePGStat.ManualCellSwitchChanged -=
                        new ValueChangeEventHandler(basePGStat_ManualCellSwitchChanged);
                    basePGStat.OscillationChanged -= new ValueChangeEventHandler(basePGStat_OscillationChanged);
                    basePGStat.TemperatureOverloadChanged -=
                        new ValueChangeEventHandler(basePGStat_TemperatureOverloadChanged);
                    basePGStat.VoltageOverloadChanged -=
                        new OnOffChangeEventHandler(basePGStat_VoltageOverloadChanged);
                }
                // Balances the AddRef taken in the IBasePgstat constructor.
                _pgstat.Release();
            }
            // Clearing the field makes a second call, from Dispose after OnClosed, skip the whole
            // unhook-and-release block.
            _pgstat = null;
            // Must run before _hEI is cleared, because it reads HEI to find the handler to remove.
            ReleaseControlsEIControl();
            if (this.HEI != null)
                if (this.HEI.IsConnected) {
                    // Only a connected HEI has its connection released. This matches the
                    // EEI.AddRef, which is taken only when IsConnected is true.
                    _hEI.ReleaseConnection();
                }
            _hEI = null;
        }

        /// <summary>
        /// disposing is true only on an explicit Dispose. The container in components owns timer1,
        /// so disposing it also stops and frees the timer.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                ReleaseComponents();
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The device is released before the base class raises Closed, so Closed handlers already
        /// see _pgstat and _hEI as null.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            ReleaseComponents();
            base.OnClosed(e);
        }

        private void BasePgstatWindow_Closed(object sender, EventArgs e) {
        }


        /// <summary>
        /// The grid and the display both take HEI as their source, and the display activates
        /// itself. The manual-cell LED is wired only when the value descriptor reports
        /// ManualCellswitch. Otherwise it is struck out and disabled. If HEI is not connected,
        /// ApkExceptionNotConnected is swallowed, and the grid and display stay set up while the
        /// LED keeps its previous state.
        /// </summary>
        private void SetupControlsEIControl() {
            propertyGrid1.SelectedObject = HEI;
            // The categories are collapsed one by one: Mono's CollapseAllGridItems walks into every
            // expandable value of the EI's object graph and never ends; new entries start collapsed.
            foreach (GridItem item in DevFunctions.GetRootGridItem(propertyGrid1).GridItems)
                item.Expanded = false;
            // Now the displaycontrols
            pgDisplay1.AutoActivate = true;
            pgDisplay1.Datasource = HEI;
            try {
                if ((HEI != null) && HEI.GetGetSetValueDescriptor().SupportsValue("ManualCellswitch")) {
                    bool manualCellSwitch = HEI.ManualCellswitch;
                    ledManualCellSwitch.Checked = manualCellSwitch;
                    ledManualCellSwitch.ForeColor = Color.FromKnownColor(KnownColor.Control);
                    ledManualCellSwitch.Enabled = true;
                    HEI.ManualCellswitchChanged += new
                        ValueChangeEventHandler<bool>(HEI_ManualCellswitchChanged);
                } else {
                    ledManualCellSwitch.Font = new Font(
                        ledManualCellSwitch.Font, FontStyle.Strikeout | FontStyle.Bold);
                    ledManualCellSwitch.Enabled = false;
                }

            } catch (ApkExceptionNotConnected) {
            }
            // Setting this to true fires CheckedChanged when it was false. With HEI set, that
            // turns on the display's own AutoUpdate rather than the timer.
            chkAutoRead.Checked = true;
        }
        private void HEI_ManualCellswitchChanged(object sender, ValueChangeEventArgs<bool> e) {
            ledManualCellSwitch.Checked = e.Value;
        }

        /// <summary>
        /// Cell, mode, current range and bandwidth follow the same pattern: seed the display from
        /// the device, wire the display click to a toggle, and wire the device change event back to
        /// the display. The display therefore changes only when the device reports the new value,
        /// not when the click happens.
        /// </summary>
        private void SetupControlsPGStat() {

            propertyGrid1.SelectedObject = _pgstat;
            propertyGrid1.CollapseAllGridItems();
            // After the whole grid is collapsed, only the "Basic settings" category is reopened.
            DevFunctions.FindGridItem(propertyGrid1, "Basic settings").Expanded = true;
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            pgDisplay1.CellOnOff = _pgstat.CellOnOff;
            pgDisplay1.CellOnOffClicked += new EventHandler(pgDisplay1_CellOnOffClicked);
            _pgstat.CellOnOffChanged += new OnOffChangeEventHandler(Cell_OnOffChanged);
            pgDisplay1.PGStatMode = _pgstat.Mode;
            pgDisplay1.PGStatModeClicked += new EventHandler(pgDisplay1_PGStatModeClicked);
            _pgstat.ModeChanged += new ValueChangeEventHandler(Mode_ValueChanged);
            pgDisplay1.SelectedCurrentRange = _pgstat.CurrentRange;
            pgDisplay1.CurrentRangeClicked += new
                LanvaVan.Utils.Controls.CurrentRangeClickEventHandler(pgDisplay1_UserChangedCurrentRange);

            _pgstat.CurrentRangeChanged += new CurrentRangeChangeEventHandler(_pgstat_CurrentRangeChanged);
            _pgstat.CurrentRangeChanged += new CurrentRangeChangeEventHandler(_pgstat_CurrentRangeChanged);
            pgDisplay1.Bandwidth = _pgstat.Bandwidth;
            pgDisplay1.BandwidthClicked += new EventHandler(pgDisplay1_HighStabilityClicked);
            _pgstat.BandwidthChanged += new ValueChangeEventHandler(_pgstat_BandwidthChanged);
            // Each indicator helper reads its value once as a probe. Only when that read succeeds
            // does it subscribe and add a timer1 Tick handler, so indicators the device does not
            // support stay unwired.
            Cellstatus();
            ManualCellSwitch();
            Oscillation();
            CurrentOverload();
            TemperatureOverload();
            VoltageOverload();
            // Reset first so a device that is not a BasePGStat shows ECD off. Only BasePGStat gets
            // ECD and iR compensation wiring.
            pgDisplay1.ECD = false;
            if (_pgstat is BasePGStat) {
                BasePGStat basePGStat = (BasePGStat)_pgstat;
                pgDisplay1.ECD = basePGStat.EcdMode == OnOff.On;
                pgDisplay1.ECDClicked += new EventHandler(pgDisplay1_ECDClicked);
                basePGStat.EcdModeChanged += new ValueChangeEventHandler(basePGStat_EcdModeChanged);
                pgDisplay1.iRCompensation = basePGStat.Enable_IRcompensation == OnOff.On;
                pgDisplay1.iRCompensationClicked += new EventHandler(pgDisplay1_IRCompensationClicked);
                basePGStat.Enable_IRcompensationChanged += new
                    ValueChangeEventHandler(basePGStat_Enable_IRcompensationChanged);
            }
        }


        #region initialize
        /// <summary>
        /// Docked controls are laid out in reverse order of adding, so the menu takes the top 24
        /// pixels first. The right-docked panels then stack inward, and the display fills the rest.
        /// At the 736-pixel width this gives the grid area 266 at x=470, the splitter 4 at 466, the
        /// LEDs 86 at 380 and the display 380 at 0.
        /// </summary>
        private void InitializeComponent() { 
            this.components = new System.ComponentModel.Container();
            this.panelPGDisplay = new System.Windows.Forms.Panel();
            this.pgDisplay1 = new PGDisplayLcdHei();
            this.panelPropertyGridArea = new System.Windows.Forms.Panel();
            this.panelPropertyGrid = new System.Windows.Forms.Panel();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBoxAutoRefresh = new System.Windows.Forms.CheckBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelMiscLeds = new System.Windows.Forms.Panel();
            this.chkAutoRead = new System.Windows.Forms.CheckBox();
            this.ledTemperatureOvl = new LanvaVan.Utils.Controls.LedCheckBox();
            this.ledCellStatus = new LanvaVan.Utils.Controls.LedCheckBox();
            this.ledManualCellSwitch = new LanvaVan.Utils.Controls.LedCheckBox();
            this.labelReadings = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.connectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelPGDisplay.SuspendLayout();
            this.panelPropertyGridArea.SuspendLayout();
            this.panelPropertyGrid.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelMiscLeds.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPGDisplay
            // 
            this.panelPGDisplay.Controls.Add(this.pgDisplay1);
            this.panelPGDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPGDisplay.Location = new System.Drawing.Point(0, 24);
            this.panelPGDisplay.Name = "panelPGDisplay";
            this.panelPGDisplay.Size = new System.Drawing.Size(380, 224);
            this.panelPGDisplay.TabIndex = 2;
            // 
            // pgDisplay1
            // 
            this.pgDisplay1.AutoActivate = false;
            this.pgDisplay1.AutoSelect = false;
            this.pgDisplay1.AutoUpdate = false;
            this.pgDisplay1.BackColor = System.Drawing.Color.Black;
            this.pgDisplay1.Bandwidth = LanvaVan.Renteria.Bandwidth.High_Speed;
            this.pgDisplay1.BoosterMode = false;
            this.pgDisplay1.CellOnOff = OnOff.Off;
            this.pgDisplay1.Current = 0;
            this.pgDisplay1.Datasource = null;
            this.pgDisplay1.DisplayMode = LanvaVan.Renteria.Mode.Potentiostatic;
            this.pgDisplay1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgDisplay1.ECD = false;
            this.pgDisplay1.EIUpdater = null;
            this.pgDisplay1.ForeColor = System.Drawing.Color.DimGray;
            this.pgDisplay1.I_Overload = false;
            this.pgDisplay1.iRCompensation = false;
            this.pgDisplay1.Location = new System.Drawing.Point(0, 0);
            this.pgDisplay1.Name = "pgDisplay1";
            this.pgDisplay1.Oscillation = false;
            this.pgDisplay1.PGStatMode = LanvaVan.Renteria.Mode.Potentiostatic;
            this.pgDisplay1.Potential = 0;
            this.pgDisplay1.SelectedCurrentRange = LanvaVan.Utils.CurrentRange.CR07_1A;
            this.pgDisplay1.Size = new System.Drawing.Size(380, 224);
            this.pgDisplay1.TabIndex = 0;
            this.pgDisplay1.V_Overload = false;
            // 
            // panelPropertyGridArea
            // 
            this.panelPropertyGridArea.Controls.Add(this.panelPropertyGrid);
            this.panelPropertyGridArea.Controls.Add(this.panel1);
            this.panelPropertyGridArea.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelPropertyGridArea.Location = new System.Drawing.Point(470, 24);
            this.panelPropertyGridArea.Name = "panelPropertyGridArea";
            this.panelPropertyGridArea.Size = new System.Drawing.Size(266, 224);
            this.panelPropertyGridArea.TabIndex = 4;
            // 
            // panelPropertyGrid
            // 
            this.panelPropertyGrid.Controls.Add(this.propertyGrid1);
            this.panelPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPropertyGrid.Location = new System.Drawing.Point(0, 0);
            this.panelPropertyGrid.Name = "panelPropertyGrid";
            this.panelPropertyGrid.Size = new System.Drawing.Size(266, 196);
            this.panelPropertyGrid.TabIndex = 2;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid1.Size = new System.Drawing.Size(266, 196);
            this.propertyGrid1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.checkBoxAutoRefresh);
            this.panel1.Controls.Add(this.btnRefresh);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 196);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(266, 28);
            this.panel1.TabIndex = 1;
            // 
            // checkBoxAutoRefresh
            // 
            this.checkBoxAutoRefresh.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxAutoRefresh.Location = new System.Drawing.Point(0, 0);
            this.checkBoxAutoRefresh.Name = "checkBoxAutoRefresh";
            this.checkBoxAutoRefresh.Size = new System.Drawing.Size(212, 28);
            this.checkBoxAutoRefresh.TabIndex = 1;
            this.checkBoxAutoRefresh.Text = "Auto Refresh";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnRefresh.Location = new System.Drawing.Point(212, 0);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(54, 28);
            this.btnRefresh.TabIndex = 0;
            this.btnRefresh.Text = "Refresh";
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(466, 24);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 224);
            this.splitter1.TabIndex = 5;
            this.splitter1.TabStop = false;
            // 
            // panelMiscLeds
            // 
            this.panelMiscLeds.BackColor = System.Drawing.SystemColors.ControlText;
            this.panelMiscLeds.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelMiscLeds.Controls.Add(this.chkAutoRead);
            this.panelMiscLeds.Controls.Add(this.ledTemperatureOvl);
            this.panelMiscLeds.Controls.Add(this.ledCellStatus);
            this.panelMiscLeds.Controls.Add(this.ledManualCellSwitch);
            this.panelMiscLeds.Controls.Add(this.labelReadings);
            this.panelMiscLeds.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelMiscLeds.Location = new System.Drawing.Point(380, 24);
            this.panelMiscLeds.Name = "panelMiscLeds";
            this.panelMiscLeds.Size = new System.Drawing.Size(86, 224);
            this.panelMiscLeds.TabIndex = 6;
            // 
            // chkAutoRead
            // 
            this.chkAutoRead.BackColor = System.Drawing.SystemColors.ControlText;
            this.chkAutoRead.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.chkAutoRead.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.chkAutoRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAutoRead.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.chkAutoRead.Location = new System.Drawing.Point(0, 200);
            this.chkAutoRead.Name = "chkAutoRead";
            this.chkAutoRead.Size = new System.Drawing.Size(82, 20);
            this.chkAutoRead.TabIndex = 2;
            this.chkAutoRead.Text = "Auto Read";
            this.chkAutoRead.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkAutoRead.UseVisualStyleBackColor = false;
            this.chkAutoRead.CheckedChanged += new System.EventHandler(this.chkAutoRead_CheckedChanged);
            // 
            // ledTemperatureOvl
            // 
            this.ledTemperatureOvl.ActivatedColor = System.Drawing.Color.Red;
            this.ledTemperatureOvl.AutoCheck = false;
            this.ledTemperatureOvl.BackColor = System.Drawing.SystemColors.ControlText;
            this.ledTemperatureOvl.Dock = System.Windows.Forms.DockStyle.Top;
            this.ledTemperatureOvl.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ledTemperatureOvl.ForeColor = System.Drawing.SystemColors.Control;
            this.ledTemperatureOvl.Location = new System.Drawing.Point(0, 62);
            this.ledTemperatureOvl.Name = "ledTemperatureOvl";
            this.ledTemperatureOvl.Size = new System.Drawing.Size(82, 21);
            this.ledTemperatureOvl.TabIndex = 4;
            this.ledTemperatureOvl.Text = "- Temp. Ovl";
            this.ledTemperatureOvl.UseVisualStyleBackColor = false;
            // 
            // ledCellStatus
            // 
            this.ledCellStatus.ActivatedColor = System.Drawing.Color.Red;
            this.ledCellStatus.AutoCheck = false;
            this.ledCellStatus.BackColor = System.Drawing.SystemColors.ControlText;
            this.ledCellStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.ledCellStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ledCellStatus.ForeColor = System.Drawing.SystemColors.Control;
            this.ledCellStatus.Location = new System.Drawing.Point(0, 42);
            this.ledCellStatus.Name = "ledCellStatus";
            this.ledCellStatus.Size = new System.Drawing.Size(82, 20);
            this.ledCellStatus.TabIndex = 0;
            this.ledCellStatus.Text = "- CellStatus";
            this.ledCellStatus.UseVisualStyleBackColor = false;
            // 
            // ledManualCellSwitch
            // 
            this.ledManualCellSwitch.ActivatedColor = System.Drawing.Color.Red;
            this.ledManualCellSwitch.AutoCheck = false;
            this.ledManualCellSwitch.BackColor = System.Drawing.SystemColors.ControlText;
            this.ledManualCellSwitch.Dock = System.Windows.Forms.DockStyle.Top;
            this.ledManualCellSwitch.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ledManualCellSwitch.ForeColor = System.Drawing.SystemColors.Control;
            this.ledManualCellSwitch.Location = new System.Drawing.Point(0, 21);
            this.ledManualCellSwitch.Name = "ledManualCellSwitch";
            this.ledManualCellSwitch.Size = new System.Drawing.Size(82, 21);
            this.ledManualCellSwitch.TabIndex = 3;
            this.ledManualCellSwitch.Text = "- Manual Cell";
            this.ledManualCellSwitch.UseVisualStyleBackColor = false;
            // 
            // labelReadings
            // 
            this.labelReadings.BackColor = System.Drawing.SystemColors.ControlText;
            this.labelReadings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelReadings.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelReadings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelReadings.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.labelReadings.Location = new System.Drawing.Point(0, 0);
            this.labelReadings.Name = "labelReadings";
            this.labelReadings.Size = new System.Drawing.Size(82, 21);
            this.labelReadings.TabIndex = 1;
            this.labelReadings.Text = "Readings";
            this.labelReadings.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectionToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(736, 24);
            this.menuStrip1.TabIndex = 7;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // connectionToolStripMenuItem
            // 
            this.connectionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem});
            this.connectionToolStripMenuItem.Name = "connectionToolStripMenuItem";
            this.connectionToolStripMenuItem.Size = new System.Drawing.Size(81, 20);
            this.connectionToolStripMenuItem.Text = "Connection";
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // BasePgstatWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(736, 248);
            this.Controls.Add(this.panelPGDisplay);
            this.Controls.Add(this.panelMiscLeds);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelPropertyGridArea);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "BasePgstatWindow";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PGSTAT";
            this.panelPGDisplay.ResumeLayout(false);
            this.panelPropertyGridArea.ResumeLayout(false);
            this.panelPropertyGrid.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelMiscLeds.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Events of HEI - ControlUnit

        /// <summary>
        /// The first else belongs to the HEI test and the second to the Checked test. With HEI set,
        /// the display's own AutoUpdate polls. Without it, timer1 fires the indicator Tick handlers
        /// every 500 ms.
        /// </summary>
        private void chkAutoRead_CheckedChanged(object sender, System.EventArgs e) {
            if (chkAutoRead.Checked)
                // Using HEI
                if (this.HEI != null) {
                    pgDisplay1.AutoUpdate = true;
                } else {
                    timer1.Start();
                }
            else {
                // Using HEI
                if (this.HEI != null) {
                    pgDisplay1.AutoUpdate = false;
                }
                // Using Pgstat
                else {
                    timer1.Stop();
                }
            }
        }





        #endregion

        #region common

        /// <summary>
        /// Sets the wait cursor around the synchronous grid refresh, and Free puts the default
        /// back.
        /// </summary>
        private void Busy() {
            Cursor.Current = Cursors.WaitCursor;
        }

        void Free() {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Shows the exception text with the given title as the caption.
        /// </summary>
        private void ShowErrorMessage(string title, Exception ex) {
            MessageBox.Show(ex.Message, title);
        }
        #endregion

        #region Events of Pgstat

        /// <summary>
        /// Called from the device change handlers so the grid re-reads values only when Auto
        /// Refresh is checked. The Refresh button refreshes regardless of that box.
        /// </summary>
        private void RefreshPropertyGrid() {
            if (checkBoxAutoRefresh.Checked) {
                Busy();
                propertyGrid1.Refresh();
                Free();
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e) {
            Busy();
            propertyGrid1.Refresh();
            Free();
        }

        private void CellMonitor_ValueChanged(object sender,
               OnOffChangeEventArgs e) {
            pgDisplay1.CellOnOff = e.OnOff;
            RefreshPropertyGrid();
        }

        /// <summary>
        /// Raised by the device. This is the only path that updates the display's cell state after
        /// a click.
        /// </summary>
        private void Cell_OnOffChanged(object sender,
        OnOffChangeEventArgs e) {
            pgDisplay1.CellOnOff = e.OnOff;
            RefreshPropertyGrid();
        }

        /// <summary>
        /// The toggle starts from what the display shows, not from a fresh device read. For
        /// example, if the display shows On, Cell is set to Off, and the display follows when
        /// CellOnOffChanged arrives.
        /// </summary>
        private void pgDisplay1_CellOnOffClicked(object sender, EventArgs e) {
            if (pgDisplay1.CellOnOff == OnOff.On)
                Cell = OnOff.Off;
            else
                Cell = OnOff.On;
        }

        /// <summary>
        /// Unlike Mode, CurrentRange and Bandwidth, this setter uses else, so only one target is
        /// written even when both _pgstat and HEI are set.
        /// </summary>
        private OnOff Cell {
            get {
                if (_pgstat != null)
                    return _pgstat.CellOnOff;
                else
                    return HEI.Cell;
            }
            set {
                if (_pgstat != null)
                    _pgstat.CellOnOff = value;
                else
                    HEI.Cell = value;
            }
        }

        /// <summary>
        /// Any value other than Potentiostatic, not just Galvanostatic, is switched to
        /// Potentiostatic.
        /// </summary>
        private void pgDisplay1_PGStatModeClicked(object sender, EventArgs e) {
            if (pgDisplay1.PGStatMode == Mode.Potentiostatic)
                Mode = Mode.Galvanostatic;
            else
                Mode = Mode.Potentiostatic;
        }

        /// <summary>
        /// The event carries the mode boxed as object, so it is cast back before reaching the
        /// display.
        /// </summary>
        private void Mode_ValueChanged(object sender, ValueChangeEventArgs e) {
            pgDisplay1.PGStatMode = (Mode)e.Value;
            RefreshPropertyGrid();
        }
        /// <summary>
        /// The getter prefers _pgstat. The setter writes to every target that is set, so a window
        /// holding both sends the new mode to both.
        /// </summary>
        private Mode Mode {
            get {
                if (_pgstat != null)
                    return _pgstat.Mode;
                else
                    return HEI.Mode;
            }
            set {
                if (_pgstat != null)
                    _pgstat.Mode = value;
                if (HEI != null)
                    HEI.Mode = value;
            }
        }

        /// <summary>
        /// Follows the same routing as Mode: the getter prefers _pgstat, and the setter writes both
        /// when both exist.
        /// </summary>
        private CurrentRange CurrentRange {
            get {
                if (_pgstat != null)
                    return _pgstat.CurrentRange;
                else
                    return HEI.CurrentRange;
            }
            set {
                if (_pgstat != null)
                    _pgstat.CurrentRange = value;
                if (HEI != null)
                    HEI.CurrentRange = value;
            }
        }

        /// <summary>
        /// When the setter throws, the user sees the message and the display is set back to the
        /// device's current range, so it does not keep showing a range the device refused.
        /// </summary>
        private void pgDisplay1_UserChangedCurrentRange(object sender,
        CurrentRangeClickEventArgs e) {
            try {
                CurrentRange = e.CurrentRange;
            }
            catch (Exception ex) {
                ShowErrorMessage("Set current range", ex);
                pgDisplay1.SelectedCurrentRange = _pgstat.CurrentRange;
            }
        }

        /// <summary>
        /// Only the display follows here. Unlike the other device events, this one does not refresh
        /// the grid.
        /// </summary>
        private void _pgstat_CurrentRangeChanged(object sender,
                      LanvaVan.Renteria.CurrentRangeChangeEventArgs e) {
            pgDisplay1.SelectedCurrentRange = e.CurrentRange;
        }

        private void CurrentRangeMonitor_ValueChanged(object sender,
            CurrentRangeChangeEventArgs e) {
            pgDisplay1.SelectedCurrentRange = e.CurrentRange;
        }

        /// <summary>
        /// Follows the same routing as Mode and CurrentRange.
        /// </summary>
        private Bandwidth Bandwidth {
            get {
                if (_pgstat != null)
                    return _pgstat.Bandwidth;
                else
                    return HEI.Bandwidth;
            }
            set {
                if (_pgstat != null)
                    _pgstat.Bandwidth = value;
                if (HEI != null)
                    HEI.Bandwidth = value;
            }
        }
        /// <summary>
        /// A display showing High_Stability switches to High_Speed. Any other value switches to
        /// High_Stability.
        /// </summary>
        private void pgDisplay1_HighStabilityClicked(object sender, EventArgs e) {
            if (pgDisplay1.Bandwidth == LanvaVan.Renteria.Bandwidth.High_Stability)
                Bandwidth = LanvaVan.Renteria.Bandwidth.High_Speed;
            else
                Bandwidth = LanvaVan.Renteria.Bandwidth.High_Stability;
        }

        private void _pgstat_BandwidthChanged(object sender, ValueChangeEventArgs e) {
            pgDisplay1.Bandwidth = (Bandwidth)e.Value;
            RefreshPropertyGrid();
        }
        private void BandwidthMonitor_ValueChanged(object sender, ValueChangeEventArgs e) {
            pgDisplay1.Bandwidth = (Bandwidth)e.Value;
            RefreshPropertyGrid();
        }

        /// <summary>
        /// This click is wired only when _pgstat is a BasePGStat, which is what makes the casts
        /// here hold.
        /// </summary>
        private void pgDisplay1_ECDClicked(object sender, EventArgs e) {
            if (pgDisplay1.ECD)
                ((BasePGStat)_pgstat).EcdMode = OnOff.Off;
            else
                ((BasePGStat)_pgstat).EcdMode = OnOff.On;
        }

        /// <summary>
        /// e.Value holds a boxed OnOff, and only On lights ECD.
        /// </summary>
        private void basePGStat_EcdModeChanged(object sender, ValueChangeEventArgs e) {
            pgDisplay1.ECD = (OnOff)e.Value == OnOff.On;
            RefreshPropertyGrid();
        }

        /// <summary>
        /// Wired under the same BasePGStat condition as the ECD click, so the cast holds here too.
        /// </summary>
        private void pgDisplay1_IRCompensationClicked(object sender, EventArgs e) {
            if (!pgDisplay1.iRCompensation)
                ((BasePGStat)_pgstat).Enable_IRcompensation = OnOff.On;
            else
                ((BasePGStat)_pgstat).Enable_IRcompensation = OnOff.Off;
        }

        private void basePGStat_Enable_IRcompensationChanged(object sender, ValueChangeEventArgs e) {
            pgDisplay1.iRCompensation = (OnOff)e.Value == OnOff.On;
            RefreshPropertyGrid();
        }

        /// <summary>
        /// Only NotSupportedException is caught. It strikes out and disables the LED, with no
        /// subscription and no Tick handler. Any other exception passes up through
        /// SetupControlsPGStat to the constructor.
        /// </summary>
        private void Cellstatus() {
            try {
                OnOff cellStatusOnOff = _pgstat.CellStatusOnOff;
                ledCellStatus.Checked = cellStatusOnOff == OnOff.On;
                ledCellStatus.ForeColor = Color.FromKnownColor(KnownColor.Control);
                ledCellStatus.Enabled = true;
                _pgstat.CellStatusChanged += new OnOffChangeEventHandler(basePGStat_CellStatusChanged);
                timer1.Tick += new EventHandler(timer1_CellStatus);
            }
            catch (NotSupportedException) {
                ledCellStatus.Font = new Font(ledCellStatus.Font, FontStyle.Strikeout | FontStyle.Bold);
                ledCellStatus.Enabled = false;
            }
        }
        /// <summary>
        /// Reads the status on each tick and discards it. Any exception is swallowed, so a failed
        /// read neither stops the timer nor shows an error.
        /// </summary>
        private void timer1_CellStatus(object sender, EventArgs e) {
            try {
                OnOff cellStatusOnOff = _pgstat.CellStatusOnOff;
            }
            catch {
                return;
            }
        }
        /// <summary>
        /// Keeps the LED in step with the device's reported cell status.
        /// </summary>
        private void basePGStat_CellStatusChanged(object sender, OnOffChangeEventArgs e) {
            ledCellStatus.Checked = e.OnOff == OnOff.On;
        }

        /// <summary>
        /// Available only on BasePGStat. For any other IBasePgstat the LED is struck out and
        /// disabled, the same as when the read is unsupported.
        /// </summary>
        void ManualCellSwitch() {
            if (_pgstat is BasePGStat) {
                BasePGStat basePGStat = (BasePGStat)_pgstat;
                try {
                    OnOff manualCellSwitch = basePGStat.ManualCellSwitch;
                    ledManualCellSwitch.Checked = manualCellSwitch == OnOff.On;
                    ledManualCellSwitch.ForeColor = Color.FromKnownColor(KnownColor.Control);
                    ledManualCellSwitch.Enabled = true;
                    basePGStat.ManualCellSwitchChanged +=
                        new ValueChangeEventHandler(basePGStat_ManualCellSwitchChanged);
                    timer1.Tick += new EventHandler(timer1_ledManualCellSwitch);
                }
                catch (NotSupportedException) {
                    ledManualCellSwitch.Font = new
                        Font(ledManualCellSwitch.Font, FontStyle.Strikeout | FontStyle.Bold);
                    ledManualCellSwitch.Enabled = false;
                }
            } else {
                ledManualCellSwitch.Font = new
                    Font(ledManualCellSwitch.Font, FontStyle.Strikeout | FontStyle.Bold);
                ledManualCellSwitch.Enabled = false;
            }
        }
        /// <summary>
        /// Like the other Tick handlers, it reads the value, keeps nothing, and swallows every
        /// exception. The as-cast makes it do nothing when the device is not a BasePGStat.
        /// </summary>
        private void timer1_ledManualCellSwitch(object sender, EventArgs e) {
            try {
                BasePGStat basePGStat = _pgstat as BasePGStat;
                if (basePGStat != null) {
                    OnOff manualCellSwitch = basePGStat.ManualCellSwitch;
                }
            }
            catch {
                return;
            }
        }
        private void basePGStat_ManualCellSwitchChanged(object sender, ValueChangeEventArgs e) {
            OnOff newOnOff = (OnOff)e.Value;
            ledManualCellSwitch.Checked = newOnOff == OnOff.On;
        }

        /// <summary>
        /// Has no LED; it drives the display's oscillation flag. When the value is unsupported,
        /// nothing is wired and the flag keeps the designer's false.
        /// </summary>
        private void Oscillation() {
            if (_pgstat is BasePGStat) {
                BasePGStat basePGStat = (BasePGStat)_pgstat;
                try {
                    OnOff oscillation = basePGStat.Oscillation;
                    pgDisplay1.Oscillation = oscillation == OnOff.On;
                    basePGStat.OscillationChanged += new ValueChangeEventHandler(basePGStat_OscillationChanged);
                    basePGStat.ManualCellSwitchChanged +=
                        new ValueChangeEventHandler(basePGStat_ManualCellSwitchChanged);
                    timer1.Tick += new EventHandler(timer1_ledOscillation);
                }
                catch (NotSupportedException) {
                }
            }
        }
        private void timer1_ledOscillation(object sender, EventArgs e) {
            try {
                BasePGStat basePGStat = _pgstat as BasePGStat;
                if (basePGStat != null) {
                    OnOff oscillation = basePGStat.Oscillation;
                }
            }
            catch {
                return;
            }
        }
        /// <summary>
        /// e.Value holds a boxed OnOff that is mapped to the display's boolean flag.
        /// </summary>
        private void basePGStat_OscillationChanged(object sender, ValueChangeEventArgs e) {
            OnOff newOnOff = (OnOff)e.Value;
            pgDisplay1.Oscillation = newOnOff == OnOff.On;
        }

        /// <summary>
        /// Part of IBasePgstat itself, so no cast is needed. The seed comes from the boolean
        /// CurrentOverloadOn, while later updates come from the OnOff in the change event.
        /// </summary>
        private void CurrentOverload() {
            try {
                pgDisplay1.I_Overload = _pgstat.CurrentOverloadOn;
                _pgstat.CurrentOverloadChanged += new OnOffChangeEventHandler(basePGStat_CurrentOverloadChanged);
                timer1.Tick += new EventHandler(timer1_ledCurrentOverload);
            }
            catch (NotSupportedException) {
            }
        }

        private void timer1_ledCurrentOverload(object sender, EventArgs e) {
            try {
                OnOff currentOver = _pgstat.CurrentOverloadOnOff;
            }
            catch {
                return;
            }
        }
        private void basePGStat_CurrentOverloadChanged(object sender, OnOffChangeEventArgs e) {
            pgDisplay1.I_Overload = e.OnOff == OnOff.On;
        }

        /// <summary>
        /// Follows the manual-cell pattern: BasePGStat only, and struck out when unsupported or
        /// when the device is another kind.
        /// </summary>
        private void TemperatureOverload() {
            if (_pgstat is BasePGStat) {
                BasePGStat basePGStat = (BasePGStat)_pgstat;
                try {
                    OnOff temperatureOvl = basePGStat.TemperatureOverload;
                    ledTemperatureOvl.Checked = temperatureOvl == OnOff.On;
                    ledTemperatureOvl.ForeColor = Color.FromKnownColor(KnownColor.Control);
                    ledTemperatureOvl.Enabled = true;
                    basePGStat.TemperatureOverloadChanged +=
                        new ValueChangeEventHandler(basePGStat_TemperatureOverloadChanged);
                    timer1.Tick += new EventHandler(timer1_ledTemperatureOvl);
                }
                catch (NotSupportedException) {
                    ledTemperatureOvl.Font = new
                        Font(ledTemperatureOvl.Font, FontStyle.Strikeout | FontStyle.Bold);
                    ledTemperatureOvl.Enabled = false;
                }
            } else {
                ledTemperatureOvl.Font = new
                    Font(ledTemperatureOvl.Font, FontStyle.Strikeout | FontStyle.Bold);
                ledTemperatureOvl.Enabled = false;
            }
        }
        private void timer1_ledTemperatureOvl(object sender, EventArgs e) {
            try {
                BasePGStat basePGStat = _pgstat as BasePGStat;
                if (basePGStat != null) {
                    OnOff temperatureOvl = basePGStat.TemperatureOverload;
                }
            }
            catch {
                return;
            }
        }
        private void basePGStat_TemperatureOverloadChanged(object sender, ValueChangeEventArgs e) {
            OnOff newOnOff = (OnOff)e.Value;
            ledTemperatureOvl.Checked = newOnOff == OnOff.On;
        }


        /// <summary>
        /// Follows the oscillation pattern: it drives the display's flag and leaves it at false
        /// when unsupported.
        /// </summary>
        private void VoltageOverload() {
            if (_pgstat is BasePGStat) {
                BasePGStat basePGStat = (BasePGStat)_pgstat;
                try {
                    pgDisplay1.V_Overload = basePGStat.VoltageOverload == OnOff.On;
                    basePGStat.VoltageOverloadChanged +=
                        new OnOffChangeEventHandler(basePGStat_VoltageOverloadChanged);
                    timer1.Tick += new EventHandler(timer1_ledVoltageOverload);
                }
                catch (NotSupportedException) {
                }
            }
        }

        private void timer1_ledVoltageOverload(object sender, EventArgs e) {
            try {
                BasePGStat basePGStat = _pgstat as BasePGStat;
                if (basePGStat != null) {
                    OnOff voltageOverload = basePGStat.VoltageOverload;
                }
            }
            catch {
                return;
            }
        }

        private void basePGStat_VoltageOverloadChanged(object sender, OnOffChangeEventArgs e) {
            pgDisplay1.V_Overload = e.OnOff == OnOff.On;
        }
        #endregion

        /// <summary>
        /// Passes straight through to the display control, and the form keeps no copy of its own.
        /// </summary>
        public EIUpdater EIUpdater {
            get {
                return pgDisplay1.EIUpdater;
            }
            set {
                pgDisplay1.EIUpdater = value;
            }
        }

        /// <summary>
        /// Does nothing without an HEI. A disconnected HEI creates or adds a reference to its
        /// embedded object on the connection's function-call layer and then initializes. If that
        /// still leaves it disconnected, the menu stays enabled so the user can try again. With no
        /// connection, ApkExceptionNotConnected leaves this click handler.
        /// </summary>
        private void connectToolStripMenuItem_Click(object sender, EventArgs e) {
            if (_hEI == null)
                return;
            if (!_hEI.IsConnected) {
                if (_connection != null) {

                    _hEI.CreateOrAddRefEmbObject(_connection.Ast.Communication.FunctionCallLayer);
                    _hEI.Initialize();
                } else
                    throw new ApkExceptionNotConnected();
            }
            // Uses the same menu and EEI.AddRef rule as the HEI setter, so ReleaseComponents
            // balances the reference in either case.
            if (_hEI.IsConnected) {
                _hEI.EEI.AddRef();
                this.connectionToolStripMenuItem.Checked = true;
                this.connectionToolStripMenuItem.Enabled = false;
            } else {
                this.connectionToolStripMenuItem.Checked = false;
                this.connectionToolStripMenuItem.Enabled = true;
            }
        }
    }
}
