/*
 * Drives a two-channel high-speed ADC through a handle whose embedded object is created on the
 * connection's function call layer, and shows its settings in a property grid. The measure button
 * cycles through Start, Interrupt and Clear. Start resets the device and runs a 10 ms poll timer
 * that shows online readings until the device stops reporting busy. "Get memory data" runs a 100
 * ms timer that reads device memory block by block until a read returns zero, then fills a table,
 * averages both channels as voltages and lets a point be picked by index. Enable states are set by
 * SetMeasureButton, both timer ticks and the click handlers, so the order of those calls decides
 * the final state.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Renteria.Forms
{
	public class Adc750Window : System.Windows.Forms.Form
	{
        /// <summary>
        /// Current button role, stored in _measureState by SetMeasureButton; btnMeasure_Click
        /// branches on it to decide what the next click does.
        /// </summary>
        public enum MeasureButtonState
        {
            Start,
            Interrupt,
            Clear
        };

        /// <summary>
        /// Taken from the connection in every constructor and reused to create the ADC handle, the
        /// scangen object and the memory read buffer.
        /// </summary>
        readonly FunctionCallLayer _fcl;
        HAdc750 _hAdc750;
        /// <summary>
        /// Holds the points read from device memory, indexed by point number; its MaxSize follows
        /// numUpDownBlocks and drives the progress bar percentage.
        /// </summary>
        protected HAdc750Data _hAdc750Data;
        /// <summary>
        /// Read buffer created on the first memory tick, then released and set to null when a read
        /// returns zero, so each "Get memory data" run builds a fresh one.
        /// </summary>
        HLongBufferParameter _dataBlock;
        /// <summary>
        /// Both gains are copied when a measurement starts, so online values and the later averages
        /// are converted with the gains in effect while the data was taken.
        /// </summary>
        protected Adc750.HighSpeedAdcGain _gainAdc1;
        protected Adc750.HighSpeedAdcGain _gainAdc2;
		private Timer timPollMeasBusy;
		private Timer timGetMemBlock;
		private MainMenu mainMenu1;
		private MenuItem menuFile;
		private MenuItem menuWrite;
		private MenuItem menuRead;
		private MenuItem menuOptions;
		private MenuItem menuDump;
		private MenuItem menuReinit;
		private DataGrid dataGrid1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set only by MeasureInterrupt and cleared by MeasureStart or by the poll tick that sees
		/// it, telling that tick the stop came from the user.
		/// </summary>
		private bool _interruptFlag;
		private GroupBox gbData;
		private TextBox tbAdc2Voltage;
		private TextBox tbAdc1Voltage;
		private TextBox tbSoftReg;
		private TextBox tbAdcData2;
		private TextBox tbAdcData1;
		private Label label1;
		private NumericUpDown numUpDownDataNr;
		private Label lblAdc2;
		private Label lblAdc1;
		private Label lblSoftReg;
		private RegisterControl regCtrlAdc1Msb;
		private RegisterControl regCtrlSoftReg;
		private RegisterControl regCtrlAdc2Msb;
		private RegisterControl regCtrlAdc2Lsb;
		private RegisterControl regCtrlAdc1Lsb;
		private GroupBox gbOptions;
		private NumericUpDown numUpDownBlocks;
		private Label label2;
		private Button btnGetData;
        private MeasureButtonState _measureState;
		private Button btnMeasure;
		private PropertyGrid pgAdc750;
		private TextBox tbGain1;
		private TextBox tbGain2;
		private MenuItem menuClose;
		protected MenuItem menuBar1;
		protected MenuItem menuGraphs;
		private TextBox tbAverage1;
		private TextBox tbAverage2;
		private Label lblAverages;
		private MenuItem menuItem1;
		private MenuItem menuDeviceNr0;
		private MenuItem menuDeviceNr1;
		private MenuItem menuDeviceNr2;
		private MenuItem menuDeviceNr3;
		private MenuItem menuDeviceNr4;
		private MenuItem menuDeviceNr5;
		private MenuItem menuDeviceNr6;
		private MenuItem menuDeviceNr7;
		private ProgressBar progressBar;
		private Button buttonInitMemory;
		readonly Instrument _instrument;
		/// <summary>
		/// Looked up lazily in the poll tick by module role; stays null when no instrument was
		/// passed in.
		/// </summary>
		private HScangen _hScangen;




		readonly bool _scangenStarted;
		
		/// <summary>
		/// The design-mode check returns before the connection is touched, so the form designer can
		/// create the window without a live connection.
		/// </summary>
		public Adc750Window(byte deviceNumber, Instrument instrument, RenteriaConnection connection)
		{
		    if (ControlHelper.AnyDesignMode(this)) return;
            _instrument = instrument;
            _fcl = connection.Ast.Communication.FunctionCallLayer;
            LoadAdc750Window(deviceNumber, null);
		}

        /// <summary>
        /// With no instrument the poll tick can never find a scangen, so scangen control is
        /// skipped; device number 0 is used.
        /// </summary>
        public Adc750Window(RenteriaConnection connection)
        {
            if (ControlHelper.AnyDesignMode(this)) return;
            _fcl = connection.Ast.Communication.FunctionCallLayer;
            LoadAdc750Window(0, null);
        }

        /// <summary>
        /// Wraps an existing handle; LoadAdc750Window adds a reference to it instead of creating a
        /// new one.
        /// </summary>
        public Adc750Window(HAdc750 hAdc750, Instrument instrument, RenteriaConnection connection)
        {
            _instrument = instrument;
            _fcl = connection.Ast.Communication.FunctionCallLayer;
            LoadAdc750Window(0, hAdc750);
        }
        
        public Adc750Window(byte deviceNum, HAdc750 hAdc750, RenteriaConnection connection)
        {
            _fcl = connection.Ast.Communication.FunctionCallLayer;
            LoadAdc750Window(deviceNum, hAdc750);
        }

        /// <summary>
        /// InitializeComponent must run first because every later step uses the controls. The
        /// device number is written even to a handle passed in, and an Initialize failure is only
        /// shown, so the window still opens with an uninitialized device.
        /// </summary>
        void LoadAdc750Window(byte deviceNum, HAdc750 hAdc750)
        {
            InitializeComponent();
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            timPollMeasBusy.Enabled = false;
            timGetMemBlock.Enabled = false;
            _hAdc750 = hAdc750;
            if (_hAdc750 == null)
                _hAdc750 = new HAdc750();
            _hAdc750.CreateOrAddRefEmbObject(_fcl);

            // The requested device number is applied to the handle, whether passed in or newly created.
            _hAdc750.HighSpeedAdc.DeviceNr = deviceNum;
            
            try
            {
                if (!_hAdc750.HighSpeedAdc.IsInitialized)
                    _hAdc750.HighSpeedAdc.Initialize(false);
            }
            catch (Exception ex)
            {
                ErrorBox.Show(ex);
            }
            // Setting numUpDownBlocks below to this value (from the designer's 10000) fires its
            // ValueChanged handler, which writes the count back and sets _hAdc750Data.MaxSize, so
            // _hAdc750Data must exist before that line.
            _hAdc750.HighSpeedAdc.NrOfDataPointsRequested = 30000;
            _hAdc750Data = new HAdc750Data(_hAdc750.HighSpeedAdc.NrOfDataPointsRequested);
            pgAdc750.SelectedObject = _hAdc750.HighSpeedAdc;
            numUpDownBlocks.Value = _hAdc750.HighSpeedAdc.NrOfDataPointsRequested;
            Text = "Adc750 Control";
            RefreshAll();
        }

        /// <summary>
        /// Dispose and OnClosed both release and then null the handle, so whichever runs second
        /// sees null and releases nothing more.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (_hAdc750 != null) _hAdc750.ReleaseConnection();
                _hAdc750 = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            if (_hAdc750 != null) _hAdc750.ReleaseConnection();
            _hAdc750 = null;
            base.OnClosed(e);
        }

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.timPollMeasBusy = new System.Windows.Forms.Timer(this.components);
            this.timGetMemBlock = new System.Windows.Forms.Timer(this.components);
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuWrite = new System.Windows.Forms.MenuItem();
            this.menuRead = new System.Windows.Forms.MenuItem();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.menuOptions = new System.Windows.Forms.MenuItem();
            this.menuDump = new System.Windows.Forms.MenuItem();
            this.menuReinit = new System.Windows.Forms.MenuItem();
            this.menuBar1 = new System.Windows.Forms.MenuItem();
            this.menuGraphs = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuDeviceNr0 = new System.Windows.Forms.MenuItem();
            this.menuDeviceNr1 = new System.Windows.Forms.MenuItem();
            this.menuDeviceNr2 = new System.Windows.Forms.MenuItem();
            this.menuDeviceNr3 = new System.Windows.Forms.MenuItem();
            this.menuDeviceNr4 = new System.Windows.Forms.MenuItem();
            this.menuDeviceNr5 = new System.Windows.Forms.MenuItem();
            this.menuDeviceNr6 = new System.Windows.Forms.MenuItem();
            this.menuDeviceNr7 = new System.Windows.Forms.MenuItem();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.dataGrid1 = new System.Windows.Forms.DataGrid();
            this.gbData = new System.Windows.Forms.GroupBox();
            this.tbGain2 = new System.Windows.Forms.TextBox();
            this.tbGain1 = new System.Windows.Forms.TextBox();
            this.tbAdc2Voltage = new System.Windows.Forms.TextBox();
            this.tbAdc1Voltage = new System.Windows.Forms.TextBox();
            this.tbSoftReg = new System.Windows.Forms.TextBox();
            this.tbAdcData2 = new System.Windows.Forms.TextBox();
            this.tbAdcData1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numUpDownDataNr = new System.Windows.Forms.NumericUpDown();
            this.lblAdc2 = new System.Windows.Forms.Label();
            this.lblAdc1 = new System.Windows.Forms.Label();
            this.lblSoftReg = new System.Windows.Forms.Label();
            this.gbOptions = new System.Windows.Forms.GroupBox();
            this.numUpDownBlocks = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.btnGetData = new System.Windows.Forms.Button();
            this.btnMeasure = new System.Windows.Forms.Button();
            this.pgAdc750 = new System.Windows.Forms.PropertyGrid();
            this.tbAverage1 = new System.Windows.Forms.TextBox();
            this.tbAverage2 = new System.Windows.Forms.TextBox();
            this.lblAverages = new System.Windows.Forms.Label();
            this.buttonInitMemory = new System.Windows.Forms.Button();
            this.regCtrlAdc1Msb = new LanvaVan.Utils.Controls.RegisterControl();
            this.regCtrlSoftReg = new LanvaVan.Utils.Controls.RegisterControl();
            this.regCtrlAdc2Msb = new LanvaVan.Utils.Controls.RegisterControl();
            this.regCtrlAdc2Lsb = new LanvaVan.Utils.Controls.RegisterControl();
            this.regCtrlAdc1Lsb = new LanvaVan.Utils.Controls.RegisterControl();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.gbData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownDataNr)).BeginInit();
            this.gbOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownBlocks)).BeginInit();
            this.SuspendLayout();
            // 
            // timPollMeasBusy
            // 
            this.timPollMeasBusy.Tick += new System.EventHandler(this.timPollMeasBusy_Tick);
            // 
            // timGetMemBlock
            // 
            this.timGetMemBlock.Tick += new System.EventHandler(this.timGetMemBlock_Tick);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuOptions});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuWrite,
            this.menuRead,
            this.menuClose});
            this.menuFile.Text = "File";
            // 
            // menuWrite
            // 
            this.menuWrite.Index = 0;
            this.menuWrite.Text = "Write settings";
            this.menuWrite.Click += new System.EventHandler(this.menuWriteSettings_Click);
            // 
            // menuRead
            // 
            this.menuRead.Index = 1;
            this.menuRead.Text = "Read settings";
            this.menuRead.Click += new System.EventHandler(this.menuReadSettings_Click);
            // 
            // menuClose
            // 
            this.menuClose.Index = 2;
            this.menuClose.Shortcut = System.Windows.Forms.Shortcut.AltF4;
            this.menuClose.Text = "Close";
            this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // menuOptions
            // 
            this.menuOptions.Index = 1;
            this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuDump,
            this.menuReinit,
            this.menuBar1,
            this.menuGraphs,
            this.menuItem1});
            this.menuOptions.Text = "Options";
            // 
            // menuDump
            // 
            this.menuDump.Index = 0;
            this.menuDump.Text = "Dump driver settings";
            this.menuDump.Click += new System.EventHandler(this.menuAdcDump_Click);
            // 
            // menuReinit
            // 
            this.menuReinit.Index = 1;
            this.menuReinit.Text = "Re-initialize with trimdacs";
            this.menuReinit.Click += new System.EventHandler(this.menuReinit_Click);
            // 
            // menuBar1
            // 
            this.menuBar1.Index = 2;
            this.menuBar1.Text = "-";
            this.menuBar1.Visible = false;
            // 
            // menuGraphs
            // 
            this.menuGraphs.Index = 3;
            this.menuGraphs.Text = "Graphs...";
            this.menuGraphs.Visible = false;
            this.menuGraphs.Click += new System.EventHandler(this.menuGraphs_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 4;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuDeviceNr0,
            this.menuDeviceNr1,
            this.menuDeviceNr2,
            this.menuDeviceNr3,
            this.menuDeviceNr4,
            this.menuDeviceNr5,
            this.menuDeviceNr6,
            this.menuDeviceNr7});
            this.menuItem1.Text = "Select device number (No Trimdac init)";
            // 
            // menuDeviceNr0
            // 
            this.menuDeviceNr0.Index = 0;
            this.menuDeviceNr0.Text = "0";
            this.menuDeviceNr0.Click += new System.EventHandler(this.menuDeviceNr0_Click);
            // 
            // menuDeviceNr1
            // 
            this.menuDeviceNr1.Index = 1;
            this.menuDeviceNr1.Text = "1";
            this.menuDeviceNr1.Click += new System.EventHandler(this.menuDeviceNr1_Click);
            // 
            // menuDeviceNr2
            // 
            this.menuDeviceNr2.Index = 2;
            this.menuDeviceNr2.Text = "2";
            this.menuDeviceNr2.Click += new System.EventHandler(this.menuDeviceNr2_Click);
            // 
            // menuDeviceNr3
            // 
            this.menuDeviceNr3.Index = 3;
            this.menuDeviceNr3.Text = "3";
            this.menuDeviceNr3.Click += new System.EventHandler(this.menuDeviceNr3_Click);
            // 
            // menuDeviceNr4
            // 
            this.menuDeviceNr4.Index = 4;
            this.menuDeviceNr4.Text = "4";
            this.menuDeviceNr4.Click += new System.EventHandler(this.menuDeviceNr4_Click);
            // 
            // menuDeviceNr5
            // 
            this.menuDeviceNr5.Index = 5;
            this.menuDeviceNr5.Text = "5";
            this.menuDeviceNr5.Click += new System.EventHandler(this.menuDeviceNr5_Click);
            // 
            // menuDeviceNr6
            // 
            this.menuDeviceNr6.Index = 6;
            this.menuDeviceNr6.Text = "6";
            this.menuDeviceNr6.Click += new System.EventHandler(this.menuDeviceNr6_Click);
            // 
            // menuDeviceNr7
            // 
            this.menuDeviceNr7.Index = 7;
            this.menuDeviceNr7.Text = "7";
            this.menuDeviceNr7.Click += new System.EventHandler(this.menuDeviceNr7_Click);
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 497);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(681, 16);
            this.progressBar.TabIndex = 12;
            // 
            // dataGrid1
            // 
            this.dataGrid1.AllowSorting = false;
            this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGrid1.DataMember = "";
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.Location = new System.Drawing.Point(374, 287);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.PreferredColumnWidth = 50;
            this.dataGrid1.ReadOnly = true;
            this.dataGrid1.RowHeadersVisible = false;
            this.dataGrid1.Size = new System.Drawing.Size(291, 201);
            this.dataGrid1.TabIndex = 26;
            this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
            // 
            // gbData
            // 
            this.gbData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbData.Controls.Add(this.tbGain2);
            this.gbData.Controls.Add(this.tbGain1);
            this.gbData.Controls.Add(this.tbAdc2Voltage);
            this.gbData.Controls.Add(this.tbAdc1Voltage);
            this.gbData.Controls.Add(this.tbSoftReg);
            this.gbData.Controls.Add(this.tbAdcData2);
            this.gbData.Controls.Add(this.tbAdcData1);
            this.gbData.Controls.Add(this.label1);
            this.gbData.Controls.Add(this.numUpDownDataNr);
            this.gbData.Controls.Add(this.lblAdc2);
            this.gbData.Controls.Add(this.lblAdc1);
            this.gbData.Controls.Add(this.lblSoftReg);
            this.gbData.Controls.Add(this.regCtrlAdc1Msb);
            this.gbData.Controls.Add(this.regCtrlSoftReg);
            this.gbData.Controls.Add(this.regCtrlAdc2Msb);
            this.gbData.Controls.Add(this.regCtrlAdc2Lsb);
            this.gbData.Controls.Add(this.regCtrlAdc1Lsb);
            this.gbData.Enabled = false;
            this.gbData.Location = new System.Drawing.Point(374, 8);
            this.gbData.Name = "gbData";
            this.gbData.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.gbData.Size = new System.Drawing.Size(291, 216);
            this.gbData.TabIndex = 27;
            this.gbData.TabStop = false;
            this.gbData.Text = "Data";
            // 
            // tbGain2
            // 
            this.tbGain2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbGain2.Enabled = false;
            this.tbGain2.ForeColor = System.Drawing.Color.Black;
            this.tbGain2.Location = new System.Drawing.Point(80, 112);
            this.tbGain2.Name = "tbGain2";
            this.tbGain2.ReadOnly = true;
            this.tbGain2.Size = new System.Drawing.Size(72, 20);
            this.tbGain2.TabIndex = 28;
            this.tbGain2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tbGain1
            // 
            this.tbGain1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbGain1.Enabled = false;
            this.tbGain1.ForeColor = System.Drawing.Color.Black;
            this.tbGain1.Location = new System.Drawing.Point(80, 48);
            this.tbGain1.Name = "tbGain1";
            this.tbGain1.ReadOnly = true;
            this.tbGain1.Size = new System.Drawing.Size(72, 20);
            this.tbGain1.TabIndex = 27;
            this.tbGain1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tbAdc2Voltage
            // 
            this.tbAdc2Voltage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAdc2Voltage.Enabled = false;
            this.tbAdc2Voltage.ForeColor = System.Drawing.Color.Black;
            this.tbAdc2Voltage.Location = new System.Drawing.Point(164, 112);
            this.tbAdc2Voltage.Name = "tbAdc2Voltage";
            this.tbAdc2Voltage.ReadOnly = true;
            this.tbAdc2Voltage.Size = new System.Drawing.Size(112, 20);
            this.tbAdc2Voltage.TabIndex = 26;
            this.tbAdc2Voltage.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tbAdc1Voltage
            // 
            this.tbAdc1Voltage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAdc1Voltage.Enabled = false;
            this.tbAdc1Voltage.ForeColor = System.Drawing.Color.Black;
            this.tbAdc1Voltage.Location = new System.Drawing.Point(164, 48);
            this.tbAdc1Voltage.Name = "tbAdc1Voltage";
            this.tbAdc1Voltage.ReadOnly = true;
            this.tbAdc1Voltage.Size = new System.Drawing.Size(112, 20);
            this.tbAdc1Voltage.TabIndex = 25;
            this.tbAdc1Voltage.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tbSoftReg
            // 
            this.tbSoftReg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSoftReg.Enabled = false;
            this.tbSoftReg.ForeColor = System.Drawing.Color.Black;
            this.tbSoftReg.Location = new System.Drawing.Point(236, 176);
            this.tbSoftReg.Name = "tbSoftReg";
            this.tbSoftReg.ReadOnly = true;
            this.tbSoftReg.Size = new System.Drawing.Size(40, 20);
            this.tbSoftReg.TabIndex = 24;
            this.tbSoftReg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tbAdcData2
            // 
            this.tbAdcData2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAdcData2.Enabled = false;
            this.tbAdcData2.ForeColor = System.Drawing.Color.Black;
            this.tbAdcData2.Location = new System.Drawing.Point(236, 144);
            this.tbAdcData2.Name = "tbAdcData2";
            this.tbAdcData2.ReadOnly = true;
            this.tbAdcData2.Size = new System.Drawing.Size(40, 20);
            this.tbAdcData2.TabIndex = 23;
            this.tbAdcData2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tbAdcData1
            // 
            this.tbAdcData1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAdcData1.Enabled = false;
            this.tbAdcData1.ForeColor = System.Drawing.Color.Black;
            this.tbAdcData1.Location = new System.Drawing.Point(236, 80);
            this.tbAdcData1.Name = "tbAdcData1";
            this.tbAdcData1.ReadOnly = true;
            this.tbAdcData1.Size = new System.Drawing.Size(40, 20);
            this.tbAdcData1.TabIndex = 22;
            this.tbAdcData1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 24);
            this.label1.TabIndex = 21;
            this.label1.Text = "No data";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numUpDownDataNr
            // 
            this.numUpDownDataNr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numUpDownDataNr.Enabled = false;
            this.numUpDownDataNr.Location = new System.Drawing.Point(180, 16);
            this.numUpDownDataNr.Maximum = new decimal(new int[] {
            1048576,
            0,
            0,
            0});
            this.numUpDownDataNr.Name = "numUpDownDataNr";
            this.numUpDownDataNr.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.numUpDownDataNr.Size = new System.Drawing.Size(96, 20);
            this.numUpDownDataNr.TabIndex = 20;
            this.numUpDownDataNr.Visible = false;
            this.numUpDownDataNr.ValueChanged += new System.EventHandler(this.numUpDownDataNr_ValueChanged);
            // 
            // lblAdc2
            // 
            this.lblAdc2.Location = new System.Drawing.Point(16, 112);
            this.lblAdc2.Name = "lblAdc2";
            this.lblAdc2.Size = new System.Drawing.Size(48, 24);
            this.lblAdc2.TabIndex = 19;
            this.lblAdc2.Text = "ADC #2";
            this.lblAdc2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAdc1
            // 
            this.lblAdc1.Location = new System.Drawing.Point(16, 48);
            this.lblAdc1.Name = "lblAdc1";
            this.lblAdc1.Size = new System.Drawing.Size(48, 24);
            this.lblAdc1.TabIndex = 18;
            this.lblAdc1.Text = "ADC #1";
            this.lblAdc1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSoftReg
            // 
            this.lblSoftReg.Location = new System.Drawing.Point(120, 176);
            this.lblSoftReg.Name = "lblSoftReg";
            this.lblSoftReg.Size = new System.Drawing.Size(48, 24);
            this.lblSoftReg.TabIndex = 17;
            this.lblSoftReg.Text = "SoftReg";
            this.lblSoftReg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // gbOptions
            // 
            this.gbOptions.Controls.Add(this.buttonInitMemory);
            this.gbOptions.Controls.Add(this.numUpDownBlocks);
            this.gbOptions.Controls.Add(this.label2);
            this.gbOptions.Controls.Add(this.btnGetData);
            this.gbOptions.Controls.Add(this.btnMeasure);
            this.gbOptions.Location = new System.Drawing.Point(16, 8);
            this.gbOptions.Name = "gbOptions";
            this.gbOptions.Size = new System.Drawing.Size(339, 112);
            this.gbOptions.TabIndex = 28;
            this.gbOptions.TabStop = false;
            this.gbOptions.Text = "Options";
            // 
            // numUpDownBlocks
            // 
            this.numUpDownBlocks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numUpDownBlocks.Increment = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numUpDownBlocks.Location = new System.Drawing.Point(247, 72);
            this.numUpDownBlocks.Maximum = new decimal(new int[] {
            1048576,
            0,
            0,
            0});
            this.numUpDownBlocks.Name = "numUpDownBlocks";
            this.numUpDownBlocks.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.numUpDownBlocks.Size = new System.Drawing.Size(72, 20);
            this.numUpDownBlocks.TabIndex = 21;
            this.numUpDownBlocks.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numUpDownBlocks.LostFocus += new System.EventHandler(this.numUpDownBlocks_LostFocus);
            this.numUpDownBlocks.ValueChanged += new System.EventHandler(this.numUpDownBlocks_ValueChanged);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.Location = new System.Drawing.Point(16, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(168, 24);
            this.label2.TabIndex = 22;
            this.label2.Text = "Nr of memory data points to read";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnGetData
            // 
            this.btnGetData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGetData.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnGetData.Location = new System.Drawing.Point(215, 32);
            this.btnGetData.Name = "btnGetData";
            this.btnGetData.Size = new System.Drawing.Size(104, 32);
            this.btnGetData.TabIndex = 9;
            this.btnGetData.Text = "Get memory data";
            this.btnGetData.Click += new System.EventHandler(this.btnGetData_Click);
            // 
            // btnMeasure
            // 
            this.btnMeasure.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnMeasure.Location = new System.Drawing.Point(16, 32);
            this.btnMeasure.Name = "btnMeasure";
            this.btnMeasure.Size = new System.Drawing.Size(104, 32);
            this.btnMeasure.TabIndex = 7;
            this.btnMeasure.Text = "Start measurement";
            this.btnMeasure.Click += new System.EventHandler(this.btnMeasure_Click);
            // 
            // pgAdc750
            // 
            this.pgAdc750.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.pgAdc750.Cursor = System.Windows.Forms.Cursors.Default;
            this.pgAdc750.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.pgAdc750.Location = new System.Drawing.Point(16, 136);
            this.pgAdc750.Name = "pgAdc750";
            this.pgAdc750.Size = new System.Drawing.Size(339, 352);
            this.pgAdc750.TabIndex = 29;
            this.pgAdc750.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgAdc750_PropertyValueChanged);
            // 
            // tbAverage1
            // 
            this.tbAverage1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAverage1.Enabled = false;
            this.tbAverage1.ForeColor = System.Drawing.Color.Black;
            this.tbAverage1.Location = new System.Drawing.Point(489, 244);
            this.tbAverage1.Name = "tbAverage1";
            this.tbAverage1.ReadOnly = true;
            this.tbAverage1.Size = new System.Drawing.Size(72, 20);
            this.tbAverage1.TabIndex = 30;
            this.tbAverage1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tbAverage2
            // 
            this.tbAverage2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAverage2.Enabled = false;
            this.tbAverage2.ForeColor = System.Drawing.Color.Black;
            this.tbAverage2.Location = new System.Drawing.Point(581, 244);
            this.tbAverage2.Name = "tbAverage2";
            this.tbAverage2.ReadOnly = true;
            this.tbAverage2.Size = new System.Drawing.Size(72, 20);
            this.tbAverage2.TabIndex = 31;
            this.tbAverage2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblAverages
            // 
            this.lblAverages.AutoSize = true;
            this.lblAverages.Location = new System.Drawing.Point(371, 247);
            this.lblAverages.Name = "lblAverages";
            this.lblAverages.Size = new System.Drawing.Size(77, 13);
            this.lblAverages.TabIndex = 32;
            this.lblAverages.Text = "ADC Averages";
            this.lblAverages.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonInitMemory
            // 
            this.buttonInitMemory.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonInitMemory.Location = new System.Drawing.Point(126, 32);
            this.buttonInitMemory.Name = "buttonInitMemory";
            this.buttonInitMemory.Size = new System.Drawing.Size(83, 32);
            this.buttonInitMemory.TabIndex = 23;
            this.buttonInitMemory.Text = "Init memory";
            this.buttonInitMemory.Click += new System.EventHandler(this.buttonInitMemory_Click);
            // 
            // regCtrlAdc1Msb
            // 
            this.regCtrlAdc1Msb.AutoChangeBitValue = false;
            this.regCtrlAdc1Msb.Location = new System.Drawing.Point(16, 80);
            this.regCtrlAdc1Msb.Name = "regCtrlAdc1Msb";
            this.regCtrlAdc1Msb.Size = new System.Drawing.Size(96, 24);
            this.regCtrlAdc1Msb.TabIndex = 16;
            this.regCtrlAdc1Msb.Value = 63;
            // 
            // regCtrlSoftReg
            // 
            this.regCtrlSoftReg.AutoChangeBitValue = false;
            this.regCtrlSoftReg.Location = new System.Drawing.Point(120, 176);
            this.regCtrlSoftReg.Name = "regCtrlSoftReg";
            this.regCtrlSoftReg.Size = new System.Drawing.Size(96, 24);
            this.regCtrlSoftReg.TabIndex = 15;
            this.regCtrlSoftReg.Value = 0;
            // 
            // regCtrlAdc2Msb
            // 
            this.regCtrlAdc2Msb.AutoChangeBitValue = false;
            this.regCtrlAdc2Msb.Location = new System.Drawing.Point(16, 144);
            this.regCtrlAdc2Msb.Name = "regCtrlAdc2Msb";
            this.regCtrlAdc2Msb.Size = new System.Drawing.Size(96, 24);
            this.regCtrlAdc2Msb.TabIndex = 14;
            this.regCtrlAdc2Msb.Value = 63;
            // 
            // regCtrlAdc2Lsb
            // 
            this.regCtrlAdc2Lsb.AutoChangeBitValue = false;
            this.regCtrlAdc2Lsb.Location = new System.Drawing.Point(120, 144);
            this.regCtrlAdc2Lsb.Name = "regCtrlAdc2Lsb";
            this.regCtrlAdc2Lsb.Size = new System.Drawing.Size(96, 24);
            this.regCtrlAdc2Lsb.TabIndex = 13;
            this.regCtrlAdc2Lsb.Value = 255;
            // 
            // regCtrlAdc1Lsb
            // 
            this.regCtrlAdc1Lsb.AutoChangeBitValue = false;
            this.regCtrlAdc1Lsb.Location = new System.Drawing.Point(120, 80);
            this.regCtrlAdc1Lsb.Name = "regCtrlAdc1Lsb";
            this.regCtrlAdc1Lsb.Size = new System.Drawing.Size(96, 24);
            this.regCtrlAdc1Lsb.TabIndex = 10;
            this.regCtrlAdc1Lsb.Value = 255;
            // 
            // Adc750Window
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(681, 513);
            this.Controls.Add(this.lblAverages);
            this.Controls.Add(this.tbAverage2);
            this.Controls.Add(this.tbAverage1);
            this.Controls.Add(this.pgAdc750);
            this.Controls.Add(this.gbOptions);
            this.Controls.Add(this.dataGrid1);
            this.Controls.Add(this.gbData);
            this.Controls.Add(this.progressBar);
            this.Menu = this.mainMenu1;
            this.MinimumSize = new System.Drawing.Size(600, 547);
            this.Name = "Adc750Window";
            this.Text = "Adc750 Manual Control";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.gbData.ResumeLayout(false);
            this.gbData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownDataNr)).EndInit();
            this.gbOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownBlocks)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		
		#endregion

        private void RefreshAll()
        {
            pgAdc750.Refresh();
        }

        /// <summary>
        /// Returns true only when it actually starts a scan: false if a scan is already running or
        /// the scangen is not ready, and an exception if no scangen was found. A disconnected
        /// scangen is connected and initialized first.
        /// </summary>
        public virtual bool StartScangen()
        {
            
            if (_hScangen == null)
                throw new Exception("No scangen defined");
            if (!_hScangen.IsConnected)
            {
                _hScangen.CreateOrAddRefEmbObject(_fcl);
                _hScangen.Scangen.Initialize();
            }
            if (_hScangen.Scangen.StartScan)
                return false;
            _hScangen.Scangen.SetForcedDirection(Scangen.ScangenDirectionForced.Up);
            // The self-assignment runs the property setter with the current vertex count before
            // ReadyToStartScan is checked.
            _hScangen.Scangen.NrVerticesLoad = _hScangen.Scangen.NrVerticesLoad;
            if (!_hScangen.Scangen.ReadyToStartScan)
                return false;
            _hScangen.Scangen.OutputSignal = true;
            _hScangen.Scangen.StartScan = true;
            return true;
        }
        
        /// <summary>
        /// Runs every 10 ms during a measurement on the UI thread; it shows online values while the
        /// device is busy and switches the window back to idle once it is not.
        /// </summary>
        private void timPollMeasBusy_Tick(object sender, System.EventArgs e)
        {
            if (_hAdc750.HighSpeedAdc.ScanGenControl)
            {
                if (_hScangen == null && _instrument != null)
                _hScangen = (HScangen) _instrument.FindModuleWithRole(ModuleRole.ScanGen);
                if (_hScangen != null && _scangenStarted == false)
                {
                    // The timer is paused around StartScangen so no further ticks are raised while
                    // the scangen is being set up.
                    timPollMeasBusy.Enabled = false;
                    StartScangen();
                    timPollMeasBusy.Enabled = true;
                }

            }
             
            try
            {
                if (_hAdc750.HighSpeedAdc.IsMeasuringBusy == true)
                {
                    RefreshAll();
                    SetTbDataValues((int)_hAdc750.HighSpeedAdc.OnlineData.adc1Val,
                        (int)_hAdc750.HighSpeedAdc.OnlineData.adc2Val,
                        _hAdc750.HighSpeedAdc.OnlineData.softRegVal);
                }
                else
                {
                    // Polling stops here, so this idle branch runs once per measurement.
                    timPollMeasBusy.Enabled = false;
                    // After a user interrupt, InterruptMeasurement has already been called by
                    // MeasureInterrupt; otherwise the measurement ended by itself and is
                    // interrupted here before memory reading is enabled.
                    if (_interruptFlag == true)
                    {
                        _interruptFlag = false;
                        btnGetData.Enabled = false;
                        numUpDownBlocks.Enabled = false;
                    }
                    else
                    {
                        _hAdc750.HighSpeedAdc.InterruptMeasurement();
                        btnGetData.Enabled = true;
                        numUpDownBlocks.Enabled = true;
                    }
                    buttonInitMemory.Enabled = true;
                    // SetMeasureButton(Start) sets btnGetData and numUpDownBlocks again, after the
                    // branch above.
                    SetMeasureButton(MeasureButtonState.Start);
                    label1.Text = "No data";
                    SetEmptyTbDataValues();
                    gbData.Enabled = false;
                    _hAdc750.HighSpeedAdc.DataMemoryRead = true;
                    Cursor = Cursors.Arrow;
                }
            }
            catch
            {
                // The timer is disabled before rethrowing so the failing tick is not repeated
                // every 10 ms.
                timPollMeasBusy.Enabled = false;
                throw new ApkException("Error in Adc750Window (timPollMeasBusy_Tick) ");
            }
		}

        /// <summary>
        /// Each tick disables the timer and re-enables it only after a block read returns nonzero,
        /// so reads never overlap and the loop ends on the first zero return.
        /// </summary>
        private void timGetMemBlock_Tick(object sender, System.EventArgs e)
		{
            timGetMemBlock.Enabled = false;
            if (_dataBlock == null)
            {
                _dataBlock = new HLongBufferParameter(65536, false);
                _dataBlock.CreateTheEmbObject(_fcl);
            }

            if (_hAdc750.MemoryReadBlock(_dataBlock, 0, _dataBlock.SizeHost) != 0)
			{
                _hAdc750Data.Add(_dataBlock);
                double count = _hAdc750Data.Count;
                double max = _hAdc750Data.MaxSize;
                // Progress is count * 100 / max, e.g. 15000 points of 30000 give 50; the check
                // avoids dividing by a zero MaxSize.
                if (max != 0)
                    progressBar.Value = (int)((count * 100/ max));
                progressBar.Refresh();
                timGetMemBlock.Enabled = true;
            }
            else
            {
                // The zero return ends the run: the buffer is released, the index selector is
                // shown and the button turns to "Clear data".
                if (_dataBlock != null && _dataBlock.IsConnected) _dataBlock.ReleaseConnection();
                _dataBlock = null;
                numUpDownDataNr.Visible = true;
                numUpDownDataNr.Enabled = true;
                numUpDownDataNr_ValueChanged(sender, e);
                SetMeasureButton(MeasureButtonState.Clear);
                gbData.Enabled = true;
                btnGetData.Enabled = false;
                numUpDownBlocks.Enabled = false;
                btnMeasure.Enabled = true;
                label1.Text = "Memory datapoint";
                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn("Point", typeof(int)));
                dt.Columns.Add(new DataColumn("ADC #1", typeof(int)));
                dt.Columns.Add(new DataColumn("ADC #2", typeof(int)));
                dt.Columns.Add(new DataColumn("SoftReg", typeof(byte)));
                // Averages are the mean of the converted voltages, e.g. two points converting to
                // 1.0 V and 2.0 V give 1.5; with no points the double division 0/0 shows "NaN".
                double sumADC1 = 0;
                double sumADC2 = 0;
                Adc750Convert conv = new Adc750Convert();
                for (int i = 0; i < _hAdc750Data.Count; i++)
                {

                    dt.Rows.Add(new object[]{
											i, 
											_hAdc750Data[i].adc1Val,
											_hAdc750Data[i].adc2Val,
											_hAdc750Data[i].softRegVal});
                    sumADC1 = sumADC1 + conv.ToRealValue((int)_hAdc750Data[i].adc1Val, _gainAdc1);
                    sumADC2 = sumADC2 + conv.ToRealValue((int)_hAdc750Data[i].adc2Val, _gainAdc2);
                }
                tbAverage1.Text = (sumADC1 / _hAdc750Data.Count).ToString();
                tbAverage2.Text = (sumADC2 / _hAdc750Data.Count).ToString();
                dataGrid1.DataSource = dt;
                progressBar.Value = 0;
                Cursor = Cursors.Default;
            }
            RefreshAll();
        }

        private void menuExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void pgAdc750_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			RefreshAll();
		}

        /// <summary>
        /// Settings are written to a relative file name, so they land in the process's current
        /// working directory; Read settings uses the same name.
        /// </summary>
        private void menuWriteSettings_Click(object sender, System.EventArgs e)
        {
            Cursor = Cursors.AppStarting;
            _hAdc750.HighSpeedAdc.Save("Adc750.xml");
            Cursor = Cursors.Default;
        }

        private void menuReadSettings_Click(object sender, System.EventArgs e)
        {
            Cursor = Cursors.AppStarting;
            try
            {
                _hAdc750.HighSpeedAdc.Load("Adc750.xml");
            }
            catch (Exception exception)
            {
                // A failed load only shows the message; the grid is still refreshed with whatever
                // the device holds.
                MessageBox.Show("Reading failed: " + exception.Message);
            }
            RefreshAll();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The menu texts pair Initialize(true) with re-initialization including trimdacs, while
        /// the device-number menu uses Initialize(false) with none.
        /// </summary>
        private void menuReinit_Click(object sender, System.EventArgs e)
        {
            Cursor = Cursors.AppStarting;
            _hAdc750.HighSpeedAdc.Initialize(true);
            RefreshAll();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Setting numUpDownDataNr fires its handler, which finds the grid row already matching and
        /// does not set CurrentCell back, so the two controls don't loop.
        /// </summary>
        private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
        {
            if (numUpDownDataNr.Value != dataGrid1.CurrentCell.RowNumber)
            {
                numUpDownDataNr.Value = dataGrid1.CurrentCell.RowNumber;
            }
            RefreshAll();
        }

        /// <summary>
        /// Pushes a typed value through the same path when the control loses focus.
        /// </summary>
        private void numUpDownBlocks_LostFocus(object sender, System.EventArgs e)
        {
            numUpDownBlocks_ValueChanged(sender, e);
        }

        /// <summary>
        /// Clamps the count to at least 1 (0 becomes 1), writes it to the device and reads it back.
        /// Assigning the read-back value re-enters this handler only if it differs, and the nested
        /// call stops once the value is stable.
        /// </summary>
        private void numUpDownBlocks_ValueChanged(object sender, System.EventArgs e)
        {
            int nrOfBlocks = (int)numUpDownBlocks.Value;
            if (nrOfBlocks <= 0)
                nrOfBlocks = 1;
            if (_hAdc750 != null)
            {
                _hAdc750.HighSpeedAdc.NrOfDataPointsRequested = nrOfBlocks;
                numUpDownBlocks.Value = _hAdc750.HighSpeedAdc.NrOfDataPointsRequested;
            }
            _hAdc750Data.MaxSize = (int)numUpDownBlocks.Value;
            RefreshAll();
        }

        /// <summary>
        /// Clamps the index to the last requested point, e.g. 30000 with 30000 requested becomes
        /// 29999, moves the grid to that row and shows the point's raw values, register bits and
        /// voltages.
        /// </summary>
        private void numUpDownDataNr_ValueChanged(object sender, System.EventArgs e)
        {
            int arrayPointNr = (int)numUpDownDataNr.Value;
            if (arrayPointNr >= _hAdc750.HighSpeedAdc.NrOfDataPointsRequested)
            {
                numUpDownDataNr.Value = ((decimal)_hAdc750.HighSpeedAdc.NrOfDataPointsRequested) - 1;
                arrayPointNr = _hAdc750.HighSpeedAdc.NrOfDataPointsRequested - 1;
            }
            if (dataGrid1.CurrentCell.RowNumber != (int)numUpDownDataNr.Value)
            {
                dataGrid1.CurrentCell = new DataGridCell((int)numUpDownDataNr.Value, 0);
            }
            SetTbDataValues((int)_hAdc750Data[arrayPointNr].adc1Val,
                (int)_hAdc750Data[arrayPointNr].adc2Val,
                _hAdc750Data[arrayPointNr].softRegVal);
        }

        private void menuAdcDump_Click(object sender, System.EventArgs e)
        {
            _hAdc750.HighSpeedAdc.DumpEmbRegSettings();
        }

		/// <summary>
		/// Reading controls are disabled before the state branch; SetMeasureButton then sets the
		/// final enable states for the new role.
		/// </summary>
		private void btnMeasure_Click(object sender, System.EventArgs e)
		{
			btnGetData.Enabled = false;
            buttonInitMemory.Enabled = false;
            numUpDownBlocks.Enabled = false;
            numUpDownDataNr.Visible = false;
			Cursor = Cursors.AppStarting;
			if (_measureState == MeasureButtonState.Start)
			{
                // Gains are captured before StartMeasurement so the first poll tick already
                // converts with them.
                _gainAdc1 = _hAdc750.HighSpeedAdc.GainAdcChannel1;
                _gainAdc2 = _hAdc750.HighSpeedAdc.GainAdcChannel2;
                MeasureStart();
				SetMeasureButton(MeasureButtonState.Interrupt);
			}
			else if (_measureState == MeasureButtonState.Interrupt)
			{
                MeasureInterrupt();
				SetMeasureButton(MeasureButtonState.Start);
				Cursor = Cursors.Default;
			}
			else if (_measureState == MeasureButtonState.Clear)
			{
                MeasureClear();
				SetMeasureButton(MeasureButtonState.Start);
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Overloads, memory pointer and read mode are reset before StartMeasurement so new data is
		/// stored from the start of memory; then polling begins at 10 ms.
		/// </summary>
		private void MeasureStart()
		{
			_interruptFlag = false;
			_hAdc750.HighSpeedAdc.ResetOverloads();
			_hAdc750.HighSpeedAdc.ResetMemoryPointer();
            _hAdc750.HighSpeedAdc.DataMemoryRead = false;
            _hAdc750.HighSpeedAdc.StartMeasurement();
            gbData.Visible = true;
			gbData.Enabled = true;
			label1.Text = "Online reading";
            timPollMeasBusy.Interval = 10;
			timPollMeasBusy.Enabled = true;
		}

		private void MeasureInterrupt()
		{
            _hAdc750.HighSpeedAdc.InterruptMeasurement();
            _hAdc750.HighSpeedAdc.DataMemoryRead = true;
            _interruptFlag = true;
			gbData.Enabled = false;
			label1.Text = "No data";
			SetEmptyTbDataValues();
		}

		/// <summary>
		/// Empties the point collection and the grid source and blanks the averages, leaving the
		/// device untouched.
		/// </summary>
		private void MeasureClear()
		{
			gbData.Enabled = false;
			label1.Text = "No data";
			SetEmptyTbDataValues();
			_hAdc750Data.Clear();
			dataGrid1.DataSource = new DataTable();
            tbAverage1.Text = tbAverage2.Text = string.Empty;
		}

		/// <summary>
		/// _measureState is updated last, after the controls and grid refresh, so the next click
		/// uses the new role.
		/// </summary>
		private void SetMeasureButton(MeasureButtonState state)
		{
			switch (state)
			{
				case MeasureButtonState.Start:
					btnMeasure.Text = "Start measurement";
					pgAdc750.Enabled = true;
					btnGetData.Enabled = true;
                    numUpDownBlocks.Enabled = true;
                    buttonInitMemory.Enabled = true;
					break;
				case MeasureButtonState.Interrupt:
					btnMeasure.Text = "Interrupt measurement";
					pgAdc750.Enabled = false;
					btnGetData.Enabled = false;
                    numUpDownBlocks.Enabled = false;
                    buttonInitMemory.Enabled = false;
					break;
				case MeasureButtonState.Clear:
					btnMeasure.Text = "Clear data";
					pgAdc750.Enabled = true;
					btnGetData.Enabled = false;
                    numUpDownBlocks.Enabled = false;
                    buttonInitMemory.Enabled = true;
					break;
			}
			RefreshAll();
			_measureState = state;
		}

		/// <summary>
		/// Zero values with "-" texts blank the display without converting anything.
		/// </summary>
		private void SetEmptyTbDataValues()
		{
			SetTbDataValues(0, 0, 0, "-", "-", "-", "-");
		}

        /// <summary>
        /// Voltages are formatted with six decimals and a unit, e.g. "1.234568 V", using the gains
        /// captured at measurement start.
        /// </summary>
        private void SetTbDataValues(int adc1, int adc2, byte softReg)
        {
            Adc750Convert conv = new Adc750Convert();
            string gain1 = _gainAdc1.ToString();
            SetTbDataValues(adc1, adc2, softReg,
                string.Format("{0:0.000000} V", conv.ToRealValue(adc1, _gainAdc1)), 
                string.Format("{0:0.000000} V", conv.ToRealValue(adc2, _gainAdc2)),
                gain1,
                _gainAdc2.ToString());
        }

		/// <summary>
		/// Each 16-bit value is split into two register bytes: 0x1234 (4660) shows LSB 0x34 (52)
		/// and MSB 0x12 (18); bits above 16 appear only in the text box.
		/// </summary>
		private void SetTbDataValues(int adc1, int adc2, byte softReg, string adc1Volt, string adc2Volt, string gain1, string gain2)
		{
            regCtrlSoftReg.Value = softReg;
            tbSoftReg.Text = softReg.ToString();
            tbAdcData1.Text = adc1.ToString();
            regCtrlAdc1Lsb.Value = (byte)(adc1 & 0xFF);
			regCtrlAdc1Msb.Value = (byte)((adc1 & 0xFF00) / 0x100);
			tbAdcData2.Text = adc2.ToString(); 
			regCtrlAdc2Lsb.Value = (byte)(adc2 & 0xFF);
			regCtrlAdc2Msb.Value = (byte)((adc2 & 0xFF00) / 0x100);
			tbAdc1Voltage.Text = adc1Volt;
			tbAdc2Voltage.Text = adc2Volt;
            tbGain1.Text = gain1;
            tbGain2.Text = gain2;
        }

		/// <summary>
		/// The memory pointer is reset so reading starts at the first stored point; the measure
		/// button stays disabled until the read loop re-enables it at its final tick.
		/// </summary>
		private void btnGetData_Click(object sender, System.EventArgs e)
		{
			Cursor = Cursors.AppStarting;
			_hAdc750.HighSpeedAdc.DataMemoryRead = true;
			_hAdc750.HighSpeedAdc.ResetMemoryPointer();
			btnMeasure.Enabled = false;
			btnGetData.Enabled = false;
            buttonInitMemory.Enabled = false;
            numUpDownBlocks.Enabled = false;
			progressBar.Value = 0;
			timGetMemBlock.Enabled = true;
			timGetMemBlock.Interval = 100;
			RefreshAll();
		}

		private void menuClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuGraphs_Click(object sender, System.EventArgs e)
		{
		}

        private void menuDeviceNr0_Click(object sender, System.EventArgs e)
        {
            ConnectWithNewDevice(0);
        }

        private void menuDeviceNr1_Click(object sender, System.EventArgs e)
        {
            ConnectWithNewDevice(1);
        }

        private void menuDeviceNr2_Click(object sender, System.EventArgs e)
        {
            ConnectWithNewDevice(2);
        }

        private void menuDeviceNr3_Click(object sender, System.EventArgs e)
        {
            ConnectWithNewDevice(3);
        }

        private void menuDeviceNr4_Click(object sender, System.EventArgs e)
        {
            ConnectWithNewDevice(4);
        }

        private void menuDeviceNr5_Click(object sender, System.EventArgs e)
        {
            ConnectWithNewDevice(5);
        }

        private void menuDeviceNr6_Click(object sender, System.EventArgs e)
        {
            ConnectWithNewDevice(6);
        }

        private void menuDeviceNr7_Click(object sender, System.EventArgs e)
        {
            ConnectWithNewDevice(7);
        }

        /// <summary>
        /// Releases the current embedded object and creates a new one on the same handle, then
        /// initializes the chosen device and rebinds the property grid to it.
        /// </summary>
        private void ConnectWithNewDevice(byte deviceNumber)
        {
            if (_hAdc750 != null)
            {
                _hAdc750.ReleaseConnection();
                _hAdc750.CreateOrAddRefEmbObject(true, _fcl);
                _hAdc750.HighSpeedAdc.DeviceNr = deviceNumber;
                _hAdc750.HighSpeedAdc.Initialize(false);
                pgAdc750.SelectedObject = _hAdc750.HighSpeedAdc;
            }
        }

        /// <summary>
        /// Clears the shown data, initializes device memory with the current SoftReg value, and
        /// enables reading it back.
        /// </summary>
        private void buttonInitMemory_Click(object sender, EventArgs e)
        {
            MeasureClear();
            _hAdc750.HighSpeedAdc.InitializeMemoryEx(_hAdc750.HighSpeedAdc.SoftReg);
            btnGetData.Enabled = true;
        }
    }
}
