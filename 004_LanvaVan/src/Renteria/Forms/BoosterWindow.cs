/*
 * A Windows Forms window for manually controlling a stack booster and its electrochemical
 * interface. The constructor first makes sure an HStackBooster with an HDio exists. It then
 * creates or references the booster's embedded object on the connection's function call layer and
 * initializes it. Next it builds an electrochemical interface that carries the booster as an
 * additional module, and binds four property grids to the booster, its master module, that
 * module's master view and the interface control. A one-second timer polls the connection and five
 * master alarm flags into LED check boxes, while menu items and a button reset or check alarms on
 * demand. Dispose stops the timer before releasing the objects the window holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using System.IO;
using System.Xml.Serialization;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Renteria.Forms
{
	/// <summary>
	/// For the description of the class fields see <see cref="System.Windows.Forms.Form">the baseclass constructor</see>.
	/// </summary>
	public class BoosterWindow : System.Windows.Forms.Form
	{
		#region Data Members
		/// <summary>
		/// Local reference to the HStackBooster instance.
		/// </summary>
		private HStackBooster _hStackBooster;

		/// <summary>
		/// Local reference to the EStackBoosterModule.
		/// </summary>
		private EStackBoosterModule _stackModule;

		/// <summary>
		/// Local reference to the EStackBoosterMasterModule.
		/// </summary>
		private EStackBoosterMasterModule _stackMaster;

		/// <summary>
		/// Local reference to Dio instance.
		/// </summary>
		private Dio _dio;

		/// <summary>
		/// Local reference to the electrochemical interface.
		/// </summary>
		private HEI _hei;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Timer _timer;

		private System.Windows.Forms.PropertyGrid grdStackBooster;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuClose;
		private System.Windows.Forms.GroupBox groupBox1;
		private LanvaVan.Utils.Controls.LightCheckBox cbAlarmConnection;
		private LanvaVan.Utils.Controls.LightCheckBox cbEmergencyStop;
		private LanvaVan.Utils.Controls.LightCheckBox cbCurrentLeakage;
		private LanvaVan.Utils.Controls.LightCheckBox cbSystemFailure;
		private System.Windows.Forms.MenuItem menuResetAlarms;
		private System.Windows.Forms.MenuItem menuResetWarnings;
		private System.Windows.Forms.GroupBox groupBox2;
		private LanvaVan.Utils.Controls.LightCheckBox cbVoltageOverload;
		private LanvaVan.Utils.Controls.LightCheckBox cbCurrentOverload;
		private System.Windows.Forms.PropertyGrid grdBoosterModule;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.PropertyGrid grdBoosterMasterModule;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label lblCheckAlarms;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.PropertyGrid gridEIControl;
		#endregion

		#region Constructors & Destructor
		/// <summary>
		/// The Form is initialized, the <see cref="HStackBooster.Connect">HStackBooster.Connect</see> is called to
		/// change the state. 
		/// </summary>
		/// <param name="hStackBooster">A valid instance of the HStackBooster class.</param>
		/// <param name="dio">Valid instance of a Dio class</param>
		/// <param name="group">The input lines of the Dio instance that is connected to the StackBooster</param>
		/// <param name="nrOfSlaveModules">The number of connected StackBooster modules.</param>
		/// <param name="connection">A valid instance of the <see cref="RenteriaConnection">RenteriaConnection</see>.</param>
		public BoosterWindow(HStackBooster hStackBooster, Dio dio, DioGroup group, byte nrOfSlaveModules,
			LanvaVan.Renteria.Apk.RenteriaConnection connection)
		{
			// A null booster is replaced by a fresh HStackBooster; the shorter constructors rely
			// on this by passing null.
			_hStackBooster = hStackBooster;
			if (_hStackBooster == null)
				_hStackBooster = new HStackBooster();
			if (_hStackBooster.HDio == null)
			{
				// if no hDio is given a default one is created
				_hStackBooster.HDio = new HDio();
			}
			// connection is dereferenced here, so a null connection throws NullReferenceException.
			// This call must precede any use of EStackBooster below.
			_hStackBooster.CreateOrAddRefEmbObject(connection.Ast.Communication.FunctionCallLayer);
			if (!_hStackBooster.EStackBooster.IsInitialized)
				_hStackBooster.EStackBooster.Initialize();

			if (_hei == null)
			{
				// The booster is added to AdditionalRenteriaModules before the interface creates
				// its embedded object and initializes, so both steps see it.
				_hei = RenteriaFactory.CreateElectroChemicalInterface(RenteriaModule.PGSTAT30);
				_hei.AdditionalRenteriaModules.Add(_hStackBooster);
				_hei.CreateTheEmbObject(connection.Ast.Communication.FunctionCallLayer);
				_hei.Initialize();
			}

			// The grids are null until InitializeComponent runs, so every SelectedObject
			// assignment must come after it.
			InitializeComponent();
			grdStackBooster.SelectedObject = _hStackBooster.EObjectBase;
			grdStackBooster.PropertyValueChanged +=new PropertyValueChangedEventHandler(pgStackBooster_PropertyValueChanged);
			
			// _stackMaster, obtained from the master module, is read on every timer tick by
			// RefreshAlarmLeds.
			_stackModule = _hStackBooster.EStackBooster.GetModule(SBModule_ID.MASTER);
			grdBoosterModule.SelectedObject = _stackModule;
			
			_stackMaster = _stackModule.GetMasterModule();
			grdBoosterMasterModule.SelectedObject = _stackMaster;

			gridEIControl.SelectedObject = _hei.HEIControl;

			this.Text = "StackBooster Manual Control";

			// set updates periodically
			_timer = new System.Windows.Forms.Timer();
			// Polling uses a 1000 ms interval; Tick runs on the UI thread, so Update may touch
			// controls directly.
			_timer.Tick += new System.EventHandler(Update);
			_timer.Interval = 1000;
			_timer.Start();
		}

		/// <summary>
		/// Passes a null booster, so the main constructor builds a default HStackBooster.
		/// </summary>
		public BoosterWindow(Dio dio, DioGroup group, byte nrOfSlaveModules,
			LanvaVan.Renteria.Apk.RenteriaConnection connection)
			: this(null, dio, group, nrOfSlaveModules, connection)
		{
		}

		/// <summary>
		/// Forwards a null Dio, DioGroup.P1 and zero slave modules to the main constructor.
		/// </summary>
		public BoosterWindow(HStackBooster hStackBooster, 
			LanvaVan.Renteria.Apk.RenteriaConnection connection)
			: this(hStackBooster, null, DioGroup.P1, 0, connection)
		{
		}

		/// <summary>
		/// Chains through the two-argument constructor with a null booster, which ends in the
		/// default-booster path.
		/// </summary>
		public BoosterWindow(LanvaVan.Renteria.Apk.RenteriaConnection connection)
			: this((HStackBooster)null, connection)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed objects are torn down only when disposing is true; a finalizer call goes
			// straight to the base class.
			if( disposing )
			{
				// dispose Windows-Forms timer
				_timer.Stop();
				// A new delegate for the same target and method compares equal, so this removes
				// the handler added in the constructor.
				_timer.Tick -= new System.EventHandler(Update);
				_timer = null;
				
				if(components != null)
					components.Dispose();

				// Each reference is checked for null before release, and all are cleared
				// afterwards so a second Dispose skips them.
				if (_hei != null)
					_hei.ReleaseConnection();
				if (_dio != null)
					_dio.Release();
				if (_stackModule != null)
					_stackModule.Release();
				if (_stackMaster != null)
					_stackMaster.Release();
				if (_hStackBooster != null)
					_hStackBooster.ReleaseConnection();
				_hei = null;
				_dio = null;
				_stackModule = null;
				_stackMaster = null;
				_hStackBooster = null;
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Define de basic Layout of the Form.
		/// </summary>
		private void InitializeComponent() {

			this.components = new System.ComponentModel.Container();
			this.grdStackBooster = new System.Windows.Forms.PropertyGrid();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuClose = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuResetAlarms = new System.Windows.Forms.MenuItem();
			this.menuResetWarnings = new System.Windows.Forms.MenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblCheckAlarms = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.grdBoosterModule = new System.Windows.Forms.PropertyGrid();
			this.grdBoosterMasterModule = new System.Windows.Forms.PropertyGrid();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.gridEIControl = new System.Windows.Forms.PropertyGrid();
			this.cbVoltageOverload = new LanvaVan.Utils.Controls.LightCheckBox();
			this.cbCurrentOverload = new LanvaVan.Utils.Controls.LightCheckBox();
			this.cbSystemFailure = new LanvaVan.Utils.Controls.LightCheckBox();
			this.cbCurrentLeakage = new LanvaVan.Utils.Controls.LightCheckBox();
			this.cbEmergencyStop = new LanvaVan.Utils.Controls.LightCheckBox();
			this.cbAlarmConnection = new LanvaVan.Utils.Controls.LightCheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.SuspendLayout();
			// 
			// grdStackBooster
			// 
			this.grdStackBooster.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grdStackBooster.HelpVisible = false;
			this.grdStackBooster.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.grdStackBooster.Location = new System.Drawing.Point(0, 0);
			this.grdStackBooster.Name = "grdStackBooster";
			this.grdStackBooster.Size = new System.Drawing.Size(570, 277);
			this.grdStackBooster.TabIndex = 0;
			this.grdStackBooster.ToolbarVisible = false;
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
            this.menuClose});
			this.menuFile.Text = "File";
			// 
			// menuClose
			// 
			this.menuClose.Index = 0;
			this.menuClose.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.menuClose.Text = "Close";
			this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 1;
			this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuResetAlarms,
            this.menuResetWarnings});
			this.menuOptions.Text = "Options";
			// 
			// menuResetAlarms
			// 
			this.menuResetAlarms.Index = 0;
			this.menuResetAlarms.Text = "Reset failures";
			this.menuResetAlarms.Click += new System.EventHandler(this.menuResetFailures_Click);
			// 
			// menuResetWarnings
			// 
			this.menuResetWarnings.Index = 1;
			this.menuResetWarnings.Text = "Reset warnings";
			this.menuResetWarnings.Click += new System.EventHandler(this.menuResetWarnings_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.lblCheckAlarms);
			this.groupBox1.Controls.Add(this.button1);
			this.groupBox1.Controls.Add(this.cbSystemFailure);
			this.groupBox1.Controls.Add(this.cbCurrentLeakage);
			this.groupBox1.Controls.Add(this.cbEmergencyStop);
			this.groupBox1.Controls.Add(this.cbAlarmConnection);
			this.groupBox1.Location = new System.Drawing.Point(10, 10);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(576, 72);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Master failures";
			// 
			// lblCheckAlarms
			// 
			this.lblCheckAlarms.Location = new System.Drawing.Point(398, 14);
			this.lblCheckAlarms.Name = "lblCheckAlarms";
			this.lblCheckAlarms.Size = new System.Drawing.Size(171, 25);
			this.lblCheckAlarms.TabIndex = 9;
			this.lblCheckAlarms.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(305, 15);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(88, 23);
			this.button1.TabIndex = 8;
			this.button1.Text = "Check Alarms";
			this.button1.Click += new System.EventHandler(this.button1_Click_1);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.cbVoltageOverload);
			this.groupBox2.Controls.Add(this.cbCurrentOverload);
			this.groupBox2.Location = new System.Drawing.Point(10, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(576, 48);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Master warnings";
			// 
			// grdBoosterModule
			// 
			this.grdBoosterModule.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grdBoosterModule.HelpVisible = false;
			this.grdBoosterModule.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.grdBoosterModule.Location = new System.Drawing.Point(0, 0);
			this.grdBoosterModule.Name = "grdBoosterModule";
			this.grdBoosterModule.Size = new System.Drawing.Size(570, 298);
			this.grdBoosterModule.TabIndex = 0;
			this.grdBoosterModule.ToolbarVisible = false;
			// 
			// grdBoosterMasterModule
			// 
			this.grdBoosterMasterModule.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grdBoosterMasterModule.HelpVisible = false;
			this.grdBoosterMasterModule.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.grdBoosterMasterModule.Location = new System.Drawing.Point(0, 0);
			this.grdBoosterMasterModule.Name = "grdBoosterMasterModule";
			this.grdBoosterMasterModule.Size = new System.Drawing.Size(570, 298);
			this.grdBoosterMasterModule.TabIndex = 0;
			this.grdBoosterMasterModule.ToolbarVisible = false;
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Location = new System.Drawing.Point(9, 141);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(578, 303);
			this.tabControl1.TabIndex = 4;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.grdStackBooster);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(570, 277);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "StackBooster";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.grdBoosterModule);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(570, 298);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "StackBoosterModule";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.grdBoosterMasterModule);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(570, 298);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "StackBoosterMasterModule";
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.gridEIControl);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(570, 298);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "EIControl";
			// 
			// gridEIControl
			// 
			this.gridEIControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridEIControl.HelpVisible = false;
			this.gridEIControl.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.gridEIControl.Location = new System.Drawing.Point(0, 0);
			this.gridEIControl.Name = "gridEIControl";
			this.gridEIControl.Size = new System.Drawing.Size(570, 298);
			this.gridEIControl.TabIndex = 1;
			this.gridEIControl.ToolbarVisible = false;
			// 
			// cbVoltageOverload
			// 
			this.cbVoltageOverload.Enabled = false;
			this.cbVoltageOverload.LedColor = System.Drawing.Color.DarkOrange;
			this.cbVoltageOverload.LedSize = 15;
			this.cbVoltageOverload.Location = new System.Drawing.Point(168, 16);
			this.cbVoltageOverload.Name = "cbVoltageOverload";
			this.cbVoltageOverload.Size = new System.Drawing.Size(128, 24);
			this.cbVoltageOverload.TabIndex = 6;
			this.cbVoltageOverload.Text = "Voltage overload";
			// 
			// cbCurrentOverload
			// 
			this.cbCurrentOverload.Enabled = false;
			this.cbCurrentOverload.LedColor = System.Drawing.Color.DarkOrange;
			this.cbCurrentOverload.LedSize = 15;
			this.cbCurrentOverload.Location = new System.Drawing.Point(16, 16);
			this.cbCurrentOverload.Name = "cbCurrentOverload";
			this.cbCurrentOverload.Size = new System.Drawing.Size(128, 24);
			this.cbCurrentOverload.TabIndex = 5;
			this.cbCurrentOverload.Text = "Current overload";
			// 
			// cbSystemFailure
			// 
			this.cbSystemFailure.Enabled = false;
			this.cbSystemFailure.LedColor = System.Drawing.Color.Red;
			this.cbSystemFailure.LedSize = 15;
			this.cbSystemFailure.Location = new System.Drawing.Point(169, 41);
			this.cbSystemFailure.Name = "cbSystemFailure";
			this.cbSystemFailure.Size = new System.Drawing.Size(128, 24);
			this.cbSystemFailure.TabIndex = 7;
			this.cbSystemFailure.Text = "System failure";
			// 
			// cbCurrentLeakage
			// 
			this.cbCurrentLeakage.Enabled = false;
			this.cbCurrentLeakage.LedColor = System.Drawing.Color.Red;
			this.cbCurrentLeakage.LedSize = 15;
			this.cbCurrentLeakage.Location = new System.Drawing.Point(16, 41);
			this.cbCurrentLeakage.Name = "cbCurrentLeakage";
			this.cbCurrentLeakage.Size = new System.Drawing.Size(120, 24);
			this.cbCurrentLeakage.TabIndex = 4;
			this.cbCurrentLeakage.Text = "Current Leakage";
			// 
			// cbEmergencyStop
			// 
			this.cbEmergencyStop.Enabled = false;
			this.cbEmergencyStop.LedColor = System.Drawing.Color.Red;
			this.cbEmergencyStop.LedSize = 15;
			this.cbEmergencyStop.Location = new System.Drawing.Point(169, 15);
			this.cbEmergencyStop.Name = "cbEmergencyStop";
			this.cbEmergencyStop.Size = new System.Drawing.Size(120, 24);
			this.cbEmergencyStop.TabIndex = 3;
			this.cbEmergencyStop.Text = "Emergency stop";
			// 
			// cbAlarmConnection
			// 
			this.cbAlarmConnection.Enabled = false;
			this.cbAlarmConnection.LedColor = System.Drawing.Color.ForestGreen;
			this.cbAlarmConnection.LedSize = 15;
			this.cbAlarmConnection.Location = new System.Drawing.Point(16, 15);
			this.cbAlarmConnection.Name = "cbAlarmConnection";
			this.cbAlarmConnection.Size = new System.Drawing.Size(120, 24);
			this.cbAlarmConnection.TabIndex = 2;
			this.cbAlarmConnection.Text = "Connected";
			// 
			// BoosterWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(596, 452);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Menu = this.mainMenu1;
			this.Name = "BoosterWindow";
			this.Text = "StackBooster Manual Control";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The Object Editor property value has changed, so make sure that the grid gets updated.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		protected void pgStackBooster_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Refresh re-reads every property, so values changed as side effects of one edit also
			// show.
			grdStackBooster.Refresh();	// read all properties from the object editor
		}

		private void menuClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		#region Local Methods and Eventhandlers
		/// <summary>
		/// Windows Forms timer callback 
		/// called every second
		/// </summary>
		private void Update(object sender, System.EventArgs e)
		{
			// Disabling the timer during the refresh means the next tick comes a full interval
			// after this refresh finishes.
			_timer.Enabled = false;

			// and the connections etc.
			RefreshAlarmLeds();

			_timer.Enabled = true;
		}

		private void RefreshAlarmLeds()
		{
			// The green Connected LED follows the result of CheckConnection.
			cbAlarmConnection.Checked = _hStackBooster.EStackBooster.CheckConnection();

			// Each LED is checked only when its flag equals OnOff.On; any other value leaves it
			// unchecked.
			cbCurrentLeakage.Checked = _stackMaster.Alarm_CurrentLeakage == OnOff.On;
			cbEmergencyStop.Checked = _stackMaster.Alarm_EmergencyStop == OnOff.On;
			cbSystemFailure.Checked = _stackMaster.Alarm_SystemFailure == OnOff.On;
			cbCurrentOverload.Checked = _stackMaster.Alarm_CurrentOverload == OnOff.On;
			cbVoltageOverload.Checked = _stackMaster.Alarm_VoltageOverload == OnOff.On;
		}

		private void menuResetFailures_Click(object sender, System.EventArgs e)
		{
			// Delegates straight to the booster; the LEDs show the change on the next tick.
			_hStackBooster.EStackBooster.ResetFailures();
		}

		private void menuResetWarnings_Click(object sender, System.EventArgs e)
		{
			_hStackBooster.EStackBooster.ResetWarnings();
		}

		private void button1_Click_1(object sender, System.EventArgs e)
		{
			SBModule_ID modID;
			int alarms;
			// the called function will return false if everything is ok, so let's see
			if (!_hStackBooster.EStackBooster.CheckAlarms(out modID, out alarms))
			{
				// On a false result the label shows the module id and alarm value from the out
				// parameters; on true it shows OK.
				lblCheckAlarms.Text = string.Format("modID = {0} alarms = {1}", modID, alarms);
			}
			else
			{
				lblCheckAlarms.Text = "OK";
			}
			// The LEDs are refreshed right away instead of waiting up to a second for the next
			// tick.
			RefreshAlarmLeds();
		}
		#endregion
	}
}
