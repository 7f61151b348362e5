/*
 * Provides a modal Windows Forms editor for the Renteria hardware configuration held in a
 * RenteriaModules object loaded from an XML file. Three views are bound to that shared data
 * source: a checked list for the main instrument, a checked list for common modules, and a tree
 * for additional modules. Checking a main module pulls disabled, forbidden, obligatory and hidden
 * module lists from AllowedModules and pushes them into the other two views. Selecting any module
 * swaps a type-specific editor into the right-hand panel. Every change ends in IsDirty, which
 * OnClosing turns into a save prompt. Further actions import FRA2 calibration data, set the FRA2
 * offset range and auto-configure modules from a connected instrument.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using System.IO;
using LanvaVan.Utils;
using System.Drawing;
using System.Management;
using System.Xml.Serialization;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
    /// <summary>
    /// A single _datasource object is shared by the module lists, the tree controller and the
    /// property mappers. Assigning DataSource always rebuilds every view, while edits made in place
    /// only show after RefreshData runs.
    /// </summary>
    public class HardwareSetup : Form
    {
        private MainMenu mainMenu;
        private MenuItem menuFile;
        private MenuItem menuSave;
        private MenuItem menuSaveAs;
        private MenuItem menuOpen;
        private MenuItem menuSeperator1;
        private MenuItem menuExit;
        private MenuItem menuTools;
        private MenuItem menuAdvanced;
        private MenuItem menuAddSignalModule;
        private MenuItem menuAddRenteriaModule;
        private MenuItem menuAdd;
        private MenuItem menuRefresh;
        private MenuItem menuCopySelectedModule;
        private MenuItem menuMergeWith;
        private MenuItem menuDefault;
        private SplitContainer splitContainer;
        private SplitContainer splitContainerLeft;
        private GroupBox groupMainModule;
        private HardwareCheckedList MainModuleList;
        private GroupBox groupCommonModule;
        private HardwareCheckedList CommonModuleList;
        private SplitContainer splitContainerRight;
        private GroupBox groupAdditionalModule;
        private GroupBox groupPowerSupplyFrequency;
        private Button buttonImportFraCal;
        private Button btnOK;
        private Button btnCancel;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ComboBox cbFraOffsetRange;
        private Label lblFraOffsetDacRange;
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip contextMenuStripAdditionalModules;
        private ToolStripMenuItem toolStripMenuItemAdditionalModulesProperties;
        private MenuItem menuReplace;
        private ComboBox frequencyComboBox;
        private TreeViewNoCheckOnDblClick treeViewAdditionalModules;
        private Panel panelCommandButtons;
        private PropertyGrid propertyGrid1;
        private Panel panel4Border;
        private MenuItem menuEnableModules;
        private MenuItem menuItemOpenFileOnly;
        private Button btnAuto;

        /// <summary>
        /// Key under which the selected power supply frequency is stored as a string on the first
        /// available main module. RefreshData reads it back, and checking or unchecking a main
        /// module adds or removes it.
        /// </summary>
        internal const String LineFrequencyKey = "LineFrequency";
        private const String OffsetRange5V = "5V";
        private const String OffsetRange10V = "10V";
        /// <summary>
        /// Cached copy of the FRA2 offset DAC maximum. RefreshData fills it from the data, and the
        /// FraRange setter writes it back as a symmetric range.
        /// </summary>
        double _fraRange;
        private RenteriaModules _datasource;
        private string _datasourceFileName;
        /// <summary>
        /// Sticky dirty flag. It is also raised lazily from the current property mapper; see
        /// IsDirty.
        /// </summary>
        private bool _isDirty;
        private HardwareListController _additionalModuleTreeviewController;
        PropertyMapper _propertyMapper;
        /// <summary>
        /// ItemRole values are matched against these lists to decide which view shows a module.
        /// Main roles appear only in the main list, common roles only in the common list, and the
        /// tree shows everything else.
        /// </summary>
        private static readonly List<String> ConstMainModules = new List<string>(new string[] { "MainModule" });
        private static readonly List<String> ConstCommonModules = new List<string>(
            new string[]
            {
                "Adc",
                "Dac",
                "Dio",
            });

        /// <summary>
        /// Public entry point when an instrument is known. Its internal serial is stored for the
        /// FRA2 calibration check and for Auto configuration, and its UI serial is appended to the
        /// title. Auto stays disabled when connectedRenteriaNumber is null, because btnAuto_Click
        /// needs a serial to find the instrument.
        /// </summary>
        public HardwareSetup(string fileName, bool showLicenseWarning, InstrumentId connectedRenteriaNumber)
            : this(fileName, showLicenseWarning)
        {
            // A null instrument leaves the serial empty. CheckRenteriaNumbers then warns that the
            // serial could not be read but still lets the import proceed.
            RenteriaSerialNumber = connectedRenteriaNumber != null ? connectedRenteriaNumber.SerialUsedInternal : String.Empty;

            if (connectedRenteriaNumber != null)
            {
                Text = Text + " (" + connectedRenteriaNumber.SerialUsedInUI + ")";
                btnAuto.Enabled = true;
            }
        }

        /// <summary>
        /// Setting DatasourceFileName loads the file and runs RefreshData. It runs only after the
        /// private constructor has created the controls, the tree controller and the frequency
        /// items that RefreshData relies on.
        /// </summary>
        public HardwareSetup(string fileName, bool showLicenseWarning) : this(showLicenseWarning)
        {
            DatasourceFileName = fileName;
        }

        readonly AllowedModules _allowedModules = new AllowedModules();
        private string _renteriaSerialNumber = String.Empty;

        /// <summary>
        /// Builds the controls, wires the additional-module tree controller and prepares the
        /// restriction lists, without loading any data yet. The public constructors chain through
        /// here so that everything RefreshData touches exists before a file is loaded.
        /// </summary>
        private HardwareSetup(bool showLicenseWarning)
        {
            InitializeComponent();
            // The tree is driven through a controller rather than handled directly. Its
            // ModuleProperties event decides which modules appear, ModuleChanged reacts to check
            // changes, and SelectedValueChanged drives the editor panel. The settings mirror
            // CommonModuleList: several checks are allowed, a selection is not required and
            // nothing is checked automatically.
            AdditionalModuleTreeviewController = new HardwareTreeviewController(treeViewAdditionalModules);
            AdditionalModuleTreeviewController.ModuleProperties += AdditionalModuleList_ModuleProperties;
            AdditionalModuleTreeviewController.ModuleChanged += AdditionalModuleList_ModuleChanged;
            AdditionalModuleTreeviewController.SelectedValueChanged += AdditionalModuleController_SelectedValueChanged;
            AdditionalModuleTreeviewController.AllowMultiples = true;
            AdditionalModuleTreeviewController.AlwaysSelection = false;
            AdditionalModuleTreeviewController.AutoCheck = false;

            InitializeStrings(showLicenseWarning);
            menuEnableModules.Visible = false;
            menuItemOpenFileOnly.Visible = false;
            // Starts in simple mode, which hides Merge, disables Add and Copy, collapses the
            // common-module pane and lets the main list auto-check.
            AdvancedMode = false;

            // Must run before the first RefreshData, because InitializeAllAllowedLists(module)
            // queries AllowedModules for the restriction lists of the checked main module.
            this.AllowedModules.Initialize(); // Read the embedded xml file with list of allowed modules

            MainModuleList.HiddenModules = new List<RenteriaModule>();

            // PSTAT10 is kept out of the main list unless the environment asks to show hidden
            // modules.
            if (!LanvaVan.Utils.EcoEnvironment.ShowHiddenModules)
            {
                MainModuleList.HiddenModules.Add(RenteriaModule.PSTAT10);
            }

            // The combo box holds the enum values themselves, not strings. RefreshData and the
            // change handler therefore cast SelectedItem back to LineFrequency.
            foreach (LineFrequency line in Enum.GetValues(typeof(LineFrequency)))
            {
                frequencyComboBox.Items.Add(line);
            }
        }

        /// <summary>
        /// Replaces designer captions with localized resource strings.
        /// </summary>
        private void InitializeStrings(bool showLicenseWarning)
        {
            btnOK.Text = Properties.Resource.ButtonOK;
            btnCancel.Text = Properties.Resource.ButtonCancel;
            menuFile.Text = Properties.Resource.File;
            menuOpen.Text = Properties.Resource.Open;
            menuReplace.Text = Properties.Resource.Replace;
            menuMergeWith.Text = Properties.Resource.MergeWith;
            menuSave.Text = Properties.Resource.Save;
            menuSaveAs.Text = Properties.Resource.SaveAs;
            menuExit.Text = Properties.Resource.Exit;
            menuTools.Text = Properties.Resource.Tools;
            menuRefresh.Text = Properties.Resource.Refresh;
            menuAdvanced.Text = Properties.Resource.Advanced;
            menuAdd.Text = Properties.Resource.Add;
            menuAddSignalModule.Text = Properties.Resource.SignalModule;
            menuAddRenteriaModule.Text = Properties.Resource.RenteriaModule;
            menuCopySelectedModule.Text = Properties.Resource.CopySelectedModule;
            buttonImportFraCal.Text = Properties.Resource.ImportFraCalibration + "...";
            Text = Properties.Resource.HardwareSetup;

            if (showLicenseWarning)
            {
                // An unlicensed session is flagged in the window title in upper case.
                Text += "  " + Properties.Resource.UnlicensedVersion.ToUpper();
            }

            // The two offset-range entries are plain strings.
            // cbFraOffsetRange_SelectedValueChanged maps "5V" to 5.0 and anything else to 10.0.
            cbFraOffsetRange.Items.Add(OffsetRange5V);
            cbFraOffsetRange.Items.Add(OffsetRange10V);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }      

        /// <summary>
        /// Designer-built layout. The left splitter stacks the main and common module lists. The
        /// right splitter holds the additional-module tree above the frequency box, and beside them
        /// the editor panel. The bottom panel holds Import, offset range, Auto, OK and Cancel, and
        /// a status strip shows the file name. KeyPreview is on so the form's key handlers see Ctrl
        /// before child controls do.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuOpen = new System.Windows.Forms.MenuItem();
            this.menuItemOpenFileOnly = new System.Windows.Forms.MenuItem();
            this.menuReplace = new System.Windows.Forms.MenuItem();
            this.menuMergeWith = new System.Windows.Forms.MenuItem();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.menuSaveAs = new System.Windows.Forms.MenuItem();
            this.menuSeperator1 = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
            this.menuTools = new System.Windows.Forms.MenuItem();
            this.menuRefresh = new System.Windows.Forms.MenuItem();
            this.menuAdvanced = new System.Windows.Forms.MenuItem();
            this.menuAdd = new System.Windows.Forms.MenuItem();
            this.menuAddSignalModule = new System.Windows.Forms.MenuItem();
            this.menuAddRenteriaModule = new System.Windows.Forms.MenuItem();
            this.menuCopySelectedModule = new System.Windows.Forms.MenuItem();
            this.menuDefault = new System.Windows.Forms.MenuItem();
            this.menuEnableModules = new System.Windows.Forms.MenuItem();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.splitContainerLeft = new System.Windows.Forms.SplitContainer();
            this.groupMainModule = new System.Windows.Forms.GroupBox();
            this.MainModuleList = new LanvaVan.Renteria.RenteriaHardware.HardwareCheckedList();
            this.groupCommonModule = new System.Windows.Forms.GroupBox();
            this.CommonModuleList = new LanvaVan.Renteria.RenteriaHardware.HardwareCheckedList();
            this.splitContainerRight = new System.Windows.Forms.SplitContainer();
            this.groupAdditionalModule = new System.Windows.Forms.GroupBox();
            this.panel4Border = new System.Windows.Forms.Panel();
            this.treeViewAdditionalModules = new LanvaVan.Renteria.RenteriaHardware.TreeViewNoCheckOnDblClick();
            this.groupPowerSupplyFrequency = new System.Windows.Forms.GroupBox();
            this.frequencyComboBox = new System.Windows.Forms.ComboBox();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.contextMenuStripAdditionalModules = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemAdditionalModulesProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonImportFraCal = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.cbFraOffsetRange = new System.Windows.Forms.ComboBox();
            this.lblFraOffsetDacRange = new System.Windows.Forms.Label();
            this.panelCommandButtons = new System.Windows.Forms.Panel();
            this.btnAuto = new System.Windows.Forms.Button();
            System.Windows.Forms.MenuItem menuItem13 = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLeft)).BeginInit();
            this.splitContainerLeft.Panel1.SuspendLayout();
            this.splitContainerLeft.Panel2.SuspendLayout();
            this.splitContainerLeft.SuspendLayout();
            this.groupMainModule.SuspendLayout();
            this.groupCommonModule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerRight)).BeginInit();
            this.splitContainerRight.Panel1.SuspendLayout();
            this.splitContainerRight.Panel2.SuspendLayout();
            this.splitContainerRight.SuspendLayout();
            this.groupAdditionalModule.SuspendLayout();
            this.panel4Border.SuspendLayout();
            this.groupPowerSupplyFrequency.SuspendLayout();
            this.contextMenuStripAdditionalModules.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panelCommandButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuItem13
            // 
            menuItem13.Index = 4;
            menuItem13.Text = "-";
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuTools});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuOpen,
            this.menuItemOpenFileOnly,
            this.menuReplace,
            this.menuMergeWith,
            menuItem13,
            this.menuSave,
            this.menuSaveAs,
            this.menuSeperator1,
            this.menuExit});
            this.menuFile.Text = "File";
            // 
            // menuOpen
            // 
            this.menuOpen.Index = 0;
            this.menuOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuOpen.Text = "Open";
            this.menuOpen.Click += new System.EventHandler(this.menuOpen_Click);
            // 
            // menuItemOpenFileOnly
            // 
            this.menuItemOpenFileOnly.Index = 1;
            this.menuItemOpenFileOnly.Text = "Open file only (no merging)";
            this.menuItemOpenFileOnly.Click += new System.EventHandler(this.menuItemOpenFileOnly_Click);
            // 
            // menuReplace
            // 
            this.menuReplace.Index = 2;
            this.menuReplace.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
            this.menuReplace.Text = "Replace";
            this.menuReplace.Click += new System.EventHandler(this.menuReplace_Click);
            // 
            // menuMergeWith
            // 
            this.menuMergeWith.Index = 3;
            this.menuMergeWith.Text = "Merge with";
            this.menuMergeWith.Click += new System.EventHandler(this.menuMergeWith_Click);
            // 
            // menuSave
            // 
            this.menuSave.Index = 5;
            this.menuSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuSave.Text = "Save";
            this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
            // 
            // menuSaveAs
            // 
            this.menuSaveAs.Index = 6;
            this.menuSaveAs.Text = "Save As";
            this.menuSaveAs.Click += new System.EventHandler(this.menuSaveAs_Click);
            // 
            // menuSeperator1
            // 
            this.menuSeperator1.Index = 7;
            this.menuSeperator1.Text = "-";
            // 
            // menuExit
            // 
            this.menuExit.Index = 8;
            this.menuExit.Text = "Exit";
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // menuTools
            // 
            this.menuTools.Index = 1;
            this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuRefresh,
            this.menuAdvanced,
            this.menuAdd,
            this.menuCopySelectedModule,
            this.menuDefault,
            this.menuEnableModules});
            this.menuTools.Text = "Tools";
            // 
            // menuRefresh
            // 
            this.menuRefresh.Index = 0;
            this.menuRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
            this.menuRefresh.Text = "Refresh";
            this.menuRefresh.Click += new System.EventHandler(this.menuRefresh_Click);
            // 
            // menuAdvanced
            // 
            this.menuAdvanced.Index = 1;
            this.menuAdvanced.Text = "Advanced";
            this.menuAdvanced.Click += new System.EventHandler(this.menuAdvanced_Click);
            // 
            // menuAdd
            // 
            this.menuAdd.Index = 2;
            this.menuAdd.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAddSignalModule,
            this.menuAddRenteriaModule});
            this.menuAdd.Text = "Add";
            // 
            // menuAddSignalModule
            // 
            this.menuAddSignalModule.Index = 0;
            this.menuAddSignalModule.Text = "Signal module";
            this.menuAddSignalModule.Click += new System.EventHandler(this.menuAddSignalModule_Click);
            // 
            // menuAddRenteriaModule
            // 
            this.menuAddRenteriaModule.Index = 1;
            this.menuAddRenteriaModule.Text = "Renteria module";
            this.menuAddRenteriaModule.Click += new System.EventHandler(this.menuAddRenteriaModule_Click);
            // 
            // menuCopySelectedModule
            // 
            this.menuCopySelectedModule.Index = 3;
            this.menuCopySelectedModule.Text = "Copy selected module";
            this.menuCopySelectedModule.Click += new System.EventHandler(this.menuCopySelectedModule_Click);
            // 
            // menuDefault
            // 
            this.menuDefault.Index = 4;
            this.menuDefault.Text = "Reset to default";
            this.menuDefault.Click += new System.EventHandler(this.menuDefault_Click);
            // 
            // menuEnableModules
            // 
            this.menuEnableModules.Index = 5;
            this.menuEnableModules.Text = "Enable all modules";
            this.menuEnableModules.Click += new System.EventHandler(this.menuEnableModules_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.splitContainerLeft);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.splitContainerRight);
            this.splitContainer.Size = new System.Drawing.Size(784, 342);
            this.splitContainer.SplitterDistance = 230;
            this.splitContainer.TabIndex = 7;
            // 
            // splitContainerLeft
            // 
            this.splitContainerLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerLeft.Location = new System.Drawing.Point(0, 0);
            this.splitContainerLeft.Name = "splitContainerLeft";
            this.splitContainerLeft.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerLeft.Panel1
            // 
            this.splitContainerLeft.Panel1.Controls.Add(this.groupMainModule);
            // 
            // splitContainerLeft.Panel2
            // 
            this.splitContainerLeft.Panel2.Controls.Add(this.groupCommonModule);
            this.splitContainerLeft.Size = new System.Drawing.Size(230, 342);
            this.splitContainerLeft.SplitterDistance = 198;
            this.splitContainerLeft.TabIndex = 0;
            // 
            // groupMainModule
            // 
            this.groupMainModule.Controls.Add(this.MainModuleList);
            this.groupMainModule.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupMainModule.Location = new System.Drawing.Point(0, 0);
            this.groupMainModule.Name = "groupMainModule";
            this.groupMainModule.Size = new System.Drawing.Size(230, 198);
            this.groupMainModule.TabIndex = 5;
            this.groupMainModule.TabStop = false;
            this.groupMainModule.Text = "Main Module";
            // 
            // MainModuleList
            // 
            this.MainModuleList.AllowMultiples = false;
            this.MainModuleList.AlwaysSelection = true;
            this.MainModuleList.AutoCheck = true;
            this.MainModuleList.CheckOnClick = true;
            this.MainModuleList.DataSource = null;
            this.MainModuleList.DisabledModules = null;
            this.MainModuleList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainModuleList.ForbiddenModules = null;
            this.MainModuleList.HiddenModules = null;
            this.MainModuleList.IntegralHeight = false;
            this.MainModuleList.Location = new System.Drawing.Point(3, 16);
            this.MainModuleList.Name = "MainModuleList";
            this.MainModuleList.ObligatoryModules = null;
            this.MainModuleList.Size = new System.Drawing.Size(224, 179);
            this.MainModuleList.TabIndex = 2;
            this.MainModuleList.ModuleProperties += new LanvaVan.Renteria.AutolabHardware.ModuleEventHandler(this.MainModuleList_ModuleProperties);
            this.MainModuleList.ModuleChanged += new LanvaVan.Renteria.AutolabHardware.ModuleEventHandler(this.MainModuleList_ModuleChanged);
            this.MainModuleList.SelectedValueChanged += new System.EventHandler(this.MainModuleList_SelectedValueChanged);
            // 
            // groupCommonModule
            // 
            this.groupCommonModule.Controls.Add(this.CommonModuleList);
            this.groupCommonModule.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupCommonModule.Location = new System.Drawing.Point(0, 0);
            this.groupCommonModule.Name = "groupCommonModule";
            this.groupCommonModule.Size = new System.Drawing.Size(230, 140);
            this.groupCommonModule.TabIndex = 6;
            this.groupCommonModule.TabStop = false;
            this.groupCommonModule.Text = "Common Module(s)";
            // 
            // CommonModuleList
            // 
            this.CommonModuleList.AllowMultiples = true;
            this.CommonModuleList.AlwaysSelection = false;
            this.CommonModuleList.AutoCheck = false;
            this.CommonModuleList.DataSource = null;
            this.CommonModuleList.DisabledModules = null;
            this.CommonModuleList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CommonModuleList.ForbiddenModules = null;
            this.CommonModuleList.FormattingEnabled = true;
            this.CommonModuleList.HiddenModules = null;
            this.CommonModuleList.IntegralHeight = false;
            this.CommonModuleList.Location = new System.Drawing.Point(3, 16);
            this.CommonModuleList.Name = "CommonModuleList";
            this.CommonModuleList.ObligatoryModules = null;
            this.CommonModuleList.Size = new System.Drawing.Size(224, 121);
            this.CommonModuleList.TabIndex = 0;
            this.CommonModuleList.ModuleProperties += new LanvaVan.Renteria.AutolabHardware.ModuleEventHandler(this.CommonModuleList_ModuleProperties);
            this.CommonModuleList.ModuleChanged += new LanvaVan.Renteria.AutolabHardware.ModuleEventHandler(this.CommonModuleList_ModuleChanged);
            this.CommonModuleList.SelectedValueChanged += new System.EventHandler(this.CommonModuleList_SelectedValueChanged);
            // 
            // splitContainerRight
            // 
            this.splitContainerRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerRight.Location = new System.Drawing.Point(0, 0);
            this.splitContainerRight.Name = "splitContainerRight";
            // 
            // splitContainerRight.Panel1
            // 
            this.splitContainerRight.Panel1.Controls.Add(this.groupAdditionalModule);
            this.splitContainerRight.Panel1.Controls.Add(this.groupPowerSupplyFrequency);
            // 
            // splitContainerRight.Panel2
            // 
            this.splitContainerRight.Panel2.Controls.Add(this.propertyGrid1);
            this.splitContainerRight.Size = new System.Drawing.Size(550, 342);
            this.splitContainerRight.SplitterDistance = 340;
            this.splitContainerRight.TabIndex = 0;
            // 
            // groupAdditionalModule
            // 
            this.groupAdditionalModule.Controls.Add(this.panel4Border);
            this.groupAdditionalModule.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupAdditionalModule.Location = new System.Drawing.Point(0, 0);
            this.groupAdditionalModule.Name = "groupAdditionalModule";
            this.groupAdditionalModule.Size = new System.Drawing.Size(340, 299);
            this.groupAdditionalModule.TabIndex = 8;
            this.groupAdditionalModule.TabStop = false;
            this.groupAdditionalModule.Text = "Additional Module(s)";
            // 
            // panel4Border
            // 
            this.panel4Border.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panel4Border.Controls.Add(this.treeViewAdditionalModules);
            this.panel4Border.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4Border.Location = new System.Drawing.Point(3, 16);
            this.panel4Border.Name = "panel4Border";
            this.panel4Border.Padding = new System.Windows.Forms.Padding(1);
            this.panel4Border.Size = new System.Drawing.Size(334, 280);
            this.panel4Border.TabIndex = 12;
            // 
            // treeViewAdditionalModules
            // 
            this.treeViewAdditionalModules.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeViewAdditionalModules.CheckBoxes = true;
            this.treeViewAdditionalModules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewAdditionalModules.HideSelection = false;
            this.treeViewAdditionalModules.Location = new System.Drawing.Point(1, 1);
            this.treeViewAdditionalModules.Name = "treeViewAdditionalModules";
            this.treeViewAdditionalModules.ShowLines = false;
            this.treeViewAdditionalModules.Size = new System.Drawing.Size(332, 278);
            this.treeViewAdditionalModules.TabIndex = 11;
            // 
            // groupPowerSupplyFrequency
            // 
            this.groupPowerSupplyFrequency.Controls.Add(this.frequencyComboBox);
            this.groupPowerSupplyFrequency.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupPowerSupplyFrequency.Location = new System.Drawing.Point(0, 299);
            this.groupPowerSupplyFrequency.Name = "groupPowerSupplyFrequency";
            this.groupPowerSupplyFrequency.Size = new System.Drawing.Size(340, 43);
            this.groupPowerSupplyFrequency.TabIndex = 9;
            this.groupPowerSupplyFrequency.TabStop = false;
            this.groupPowerSupplyFrequency.Text = "Power Supply Frequency";
            // 
            // frequencyComboBox
            // 
            this.frequencyComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.frequencyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frequencyComboBox.FormattingEnabled = true;
            this.frequencyComboBox.Location = new System.Drawing.Point(6, 18);
            this.frequencyComboBox.Name = "frequencyComboBox";
            this.frequencyComboBox.Size = new System.Drawing.Size(328, 21);
            this.frequencyComboBox.TabIndex = 0;
            this.frequencyComboBox.SelectedIndexChanged += new System.EventHandler(this.frequencyComboBox_SelectedIndexChanged);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(206, 342);
            this.propertyGrid1.TabIndex = 0;
            // 
            // contextMenuStripAdditionalModules
            // 
            this.contextMenuStripAdditionalModules.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemAdditionalModulesProperties});
            this.contextMenuStripAdditionalModules.Name = "contextMenuStripAdditionalModules";
            this.contextMenuStripAdditionalModules.Size = new System.Drawing.Size(128, 26);
            // 
            // toolStripMenuItemAdditionalModulesProperties
            // 
            this.toolStripMenuItemAdditionalModulesProperties.Name = "toolStripMenuItemAdditionalModulesProperties";
            this.toolStripMenuItemAdditionalModulesProperties.Size = new System.Drawing.Size(127, 22);
            this.toolStripMenuItemAdditionalModulesProperties.Text = "Properties";
            this.toolStripMenuItemAdditionalModulesProperties.Visible = false;
            // 
            // buttonImportFraCal
            // 
            this.buttonImportFraCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonImportFraCal.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonImportFraCal.Location = new System.Drawing.Point(4, 10);
            this.buttonImportFraCal.Name = "buttonImportFraCal";
            this.buttonImportFraCal.Size = new System.Drawing.Size(148, 24);
            this.buttonImportFraCal.TabIndex = 6;
            this.buttonImportFraCal.Text = "Import FRA Calibration...";
            this.buttonImportFraCal.Click += new System.EventHandler(this.buttonImportFraCal_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(540, 11);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(701, 11);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 387);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(784, 22);
            this.statusStrip1.TabIndex = 8;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // cbFraOffsetRange
            // 
            this.cbFraOffsetRange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbFraOffsetRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFraOffsetRange.FormattingEnabled = true;
            this.cbFraOffsetRange.Location = new System.Drawing.Point(282, 13);
            this.cbFraOffsetRange.Name = "cbFraOffsetRange";
            this.cbFraOffsetRange.Size = new System.Drawing.Size(56, 21);
            this.cbFraOffsetRange.TabIndex = 9;
            this.cbFraOffsetRange.SelectedValueChanged += new System.EventHandler(this.cbFraOffsetRange_SelectedValueChanged);
            // 
            // lblFraOffsetDacRange
            // 
            this.lblFraOffsetDacRange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblFraOffsetDacRange.AutoSize = true;
            this.lblFraOffsetDacRange.Location = new System.Drawing.Point(158, 16);
            this.lblFraOffsetDacRange.Name = "lblFraOffsetDacRange";
            this.lblFraOffsetDacRange.Size = new System.Drawing.Size(118, 13);
            this.lblFraOffsetDacRange.TabIndex = 10;
            this.lblFraOffsetDacRange.Text = "FRA2 offset DAC range";
            // 
            // panelCommandButtons
            // 
            this.panelCommandButtons.Controls.Add(this.btnAuto);
            this.panelCommandButtons.Controls.Add(this.cbFraOffsetRange);
            this.panelCommandButtons.Controls.Add(this.lblFraOffsetDacRange);
            this.panelCommandButtons.Controls.Add(this.btnCancel);
            this.panelCommandButtons.Controls.Add(this.btnOK);
            this.panelCommandButtons.Controls.Add(this.buttonImportFraCal);
            this.panelCommandButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelCommandButtons.Location = new System.Drawing.Point(0, 342);
            this.panelCommandButtons.Name = "panelCommandButtons";
            this.panelCommandButtons.Size = new System.Drawing.Size(784, 45);
            this.panelCommandButtons.TabIndex = 11;
            // 
            // btnAuto
            // 
            this.btnAuto.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAuto.Enabled = false;
            this.btnAuto.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAuto.Location = new System.Drawing.Point(621, 11);
            this.btnAuto.Name = "btnAuto";
            this.btnAuto.Size = new System.Drawing.Size(75, 23);
            this.btnAuto.TabIndex = 11;
            this.btnAuto.Text = "Auto";
            this.btnAuto.UseVisualStyleBackColor = true;
            this.btnAuto.Click += new System.EventHandler(this.btnAuto_Click);
            // 
            // HardwareSetup
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(784, 409);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.panelCommandButtons);
            this.Controls.Add(this.statusStrip1);
            this.KeyPreview = true;
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(650, 300);
            this.Name = "HardwareSetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Hardware Setup";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.splitContainerLeft.Panel1.ResumeLayout(false);
            this.splitContainerLeft.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLeft)).EndInit();
            this.splitContainerLeft.ResumeLayout(false);
            this.groupMainModule.ResumeLayout(false);
            this.groupCommonModule.ResumeLayout(false);
            this.splitContainerRight.Panel1.ResumeLayout(false);
            this.splitContainerRight.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerRight)).EndInit();
            this.splitContainerRight.ResumeLayout(false);
            this.groupAdditionalModule.ResumeLayout(false);
            this.panel4Border.ResumeLayout(false);
            this.groupPowerSupplyFrequency.ResumeLayout(false);
            this.contextMenuStripAdditionalModules.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panelCommandButtons.ResumeLayout(false);
            this.panelCommandButtons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// In simple mode, holding Ctrl switches off AutoCheck on the main list for as long as the
        /// key is down.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Control && !AdvancedMode)
            {
                MainModuleList.AutoCheck = false;
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Any key release restores AutoCheck in simple mode, not just the release of Ctrl.
            // Advanced mode keeps AutoCheck off, as set by the AdvancedMode setter.
            if (!MainModuleList.AutoCheck && !AdvancedMode)
            {
                MainModuleList.AutoCheck = true;
                e.Handled = true;
            }

            base.OnKeyUp(e);
        }

        /// <summary>
        /// Asks to save pending changes when the dialog closes. Yes saves and closes with OK, No
        /// closes with Cancel and discards, and Cancel keeps the form open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (IsDirty)
            {
                // Set before the prompt so that a No answer closes the dialog as Cancel, even when
                // the close came from OK.
                DialogResult = DialogResult.Cancel;
                DialogResult ret = MessageBox.Show(Properties.Resource.ChangesNotSaved, Properties.Resource.SaveChanges,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (ret == DialogResult.Yes)
                {
                    Save();
                    DialogResult = DialogResult.OK;
                }
                else if (ret == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Probes write access by opening the current file for read/write and closing it at once.
        /// On any exception, OK and FRA import are disabled, since neither could be persisted.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            FileStream stream = null;

            try
            {
                stream = File.Open(_datasourceFileName, FileMode.Open, FileAccess.ReadWrite);
            }
            catch
            {
                MessageBox.Show(Properties.Resource.LimitedUserRightsOnFile, Properties.Resource.CannotWriteFile + Path.GetFileName(_datasourceFileName));
                btnOK.Enabled = false;
                buttonImportFraCal.Enabled = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Saves to the current file. OnClosing uses this after the user agrees to save.
        /// </summary>
        void Save()
        {
            Save(DatasourceFileName);
        }

        /// <summary>
        /// Stamps the running assembly's version into the data before writing. menuOpen_Click
        /// compares against that version later. The dirty flag is cleared only after the save
        /// returns.
        /// </summary>
        void Save(string fileName)
        {
            DataSource.Version = GetType().Assembly.GetName().Version;
            DataSource.Save(fileName, true);
            IsDirty = false;
        }

        /// <summary>
        /// Returns the chosen path, or an empty string on cancel, which each caller treats as "do
        /// nothing".
        /// </summary>
        string OpenFileDialog()
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = Properties.Resource.FilterXml;
            dlg.FilterIndex = 0;

            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return String.Empty;
            }

            return dlg.FileName;
        }

        /// <summary>
        /// Gets the filter xml.
        /// </summary>
        /// <value>The XML filter text.</value>
        public static string FilterXml
        {
            get { return Properties.Resource.FilterXml; }
        }

        /// <summary>
        /// Gets or sets the FRA range.
        /// </summary>
        /// <value>The FRA range.</value>
        public double FraRange
        {
            // Setting this rewrites the FRA2 module at index 0 with a symmetric range and forces
            // both limits as overrides. For example, 5.0 gives max 5.0 and min -5.0, both with
            // Override true. The value is not compared with the old one here; callers do that.
            get
            {
                return _fraRange;
            }
            set
            {
                _fraRange = value;
                FraModuleProperties fraModuleProperties = (FraModuleProperties)DataSource.FindRenteriaModule(RenteriaModule.FRA2, 0);
                fraModuleProperties.OffsetDacMaxValue.DblValue = _fraRange;
                fraModuleProperties.OffsetDacMaxValue.Override = true;
                fraModuleProperties.OffsetDacMinValue.DblValue = -_fraRange;
                fraModuleProperties.OffsetDacMinValue.Override = true;
            }
        }

        /// <summary>
        /// Assigning this always runs RefreshData. Callers that change the data in place reassign
        /// it, as menuMergeWith_Click does, to rebuild the views.
        /// </summary>
        RenteriaModules DataSource
        {
            get
            {
                return _datasource;
            }
            set
            {
                _datasource = value;
                RefreshData();
            }
        }

        /// <summary>
        /// Setting this reloads the data from the file through RenteriaFactory, refreshes all views
        /// through DataSource and shows the path in the status strip.
        /// </summary>
        public string DatasourceFileName
        {
            get
            {
                return _datasourceFileName;
            }
            set
            {
                _datasourceFileName = value;
                DataSource = RenteriaFactory.LoadDefaultRenteriaModuleData(value);
                toolStripStatusLabel1.Text = value;
            }
        }

        /// <summary>
        /// Advanced mode is stored only as the menu check mark. Turning it on enables Add and Copy,
        /// shows Merge, stops auto-checking in the main list and shows the common-module pane. It
        /// also changes which restrictions RefreshData applies and which editor
        /// GetOrCreatePropertyMapper picks.
        /// </summary>
        bool AdvancedMode
        {
            get
            {
                return menuAdvanced.Checked;
            }
            set
            {
                menuAdvanced.Checked = value;
                menuAdd.Enabled = value;
                menuCopySelectedModule.Enabled = value;
                menuMergeWith.Visible = value;
                MainModuleList.AutoCheck = !value;
                splitContainerLeft.Panel2Collapsed = !value;
            }
        }

        /// <summary>
        /// Reads are lazy. Once the current property mapper reports changes, that result is latched
        /// into _isDirty and stays true until something assigns false.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (!_isDirty && PropertyMapper != null)
                {
                    _isDirty = PropertyMapper.IsDirty;
                }

                return _isDirty;
            }
            set
            {
                _isDirty = value;
            }
        }

        /// <summary>
        /// Opens another configuration file. The file is loaded once only to read its saved
        /// version. When its major version is lower, or its major is equal and its minor is lower,
        /// the user must confirm. For example, a file saved at 1.2 opened by 1.3 asks first, while
        /// 1.3 or 2.0 opens silently.
        /// </summary>
        void menuOpen_Click(object sender, EventArgs e)
        {
            var fileName = OpenFileDialog();
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }

            Version softwareVersion = GetType().Assembly.GetName().Version;
            RenteriaModules test = RenteriaModules.Load(fileName);

            if (test.Version.Major < softwareVersion.Major ||
                 ((test.Version.Major == softwareVersion.Major) && (test.Version.Minor < softwareVersion.Minor)))
            {
                if (MessageBox.Show(Properties.Resource.HwsOldVersion, Text,
                           MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return;
                }
            }

            // The assignment loads the file a second time through RenteriaFactory and rebinds the
            // views. OK is then disabled, so the dialog cannot confirm a file other than the one
            // it was opened with.
            DatasourceFileName = fileName;
            btnOK.Enabled = false;
        }

        /// <summary>
        /// Takes the modules from another file but keeps the current file name, so a later Save
        /// writes the imported content into the original file. That is why the form is marked dirty
        /// here.
        /// </summary>
        void menuReplace_Click(object sender, EventArgs e)
        {
            var fileName = OpenFileDialog();
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }

            DataSource = RenteriaFactory.LoadDefaultRenteriaModuleData(fileName);
            IsDirty = true;
        }

        /// <summary>
        /// Merges the chosen file into the existing object and reassigns it only to trigger
        /// RefreshData.
        /// </summary>
        void menuMergeWith_Click(object sender, EventArgs e)
        {
            var fileName = OpenFileDialog();
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }

            RenteriaModules data = DataSource;
            data.Merge(fileName);
            DataSource = data;
            IsDirty = true;
        }

        void menuSave_Click(object sender, EventArgs e)
        {
            Save(DatasourceFileName);
        }

        /// <summary>
        /// Writes to a new path, then makes it the current file without reloading, so later Save
        /// calls go to the new file.
        /// </summary>
        void menuSaveAs_Click(object sender, EventArgs e)
        {
            var dlg = new SaveFileDialog();
            dlg.Filter = Properties.Resource.FilterXml;
            dlg.FilterIndex = 0;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            Save(dlg.FileName);
            _datasourceFileName = dlg.FileName;
            toolStripStatusLabel1.Text = _datasourceFileName;
        }

        void menuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        void menuRefresh_Click(object sender, EventArgs e)
        {
            RefreshData();
        }

        void menuAdvanced_Click(object sender, EventArgs e)
        {
            AdvancedMode = !menuAdvanced.Checked;
        }

        /// <summary>
        /// Appends a blank module of the chosen kind and rebuilds the views so it appears in
        /// whichever list its role selects.
        /// </summary>
        void menuAddSignalModule_Click(object sender, EventArgs e)
        {
            DataSource.AddModule(new SignalModuleProperties());
            RefreshData();
            IsDirty = true;
        }

        void menuAddRenteriaModule_Click(object sender, EventArgs e)
        {
            DataSource.AddModule(new RenteriaModuleProperties());
            RefreshData();
            IsDirty = true;
        }

        /// <summary>
        /// Copies the module shown in the editor. This works only while a DefaultPropertyMapper is
        /// active, which GetOrCreatePropertyMapper returns only in advanced mode or with the
        /// special key combination. With a type-specific editor, or no editor, the user sees "no
        /// module selected".
        /// </summary>
        void menuCopySelectedModule_Click(object sender, EventArgs e)
        {

            RenteriaModuleProperties renteriaModuleProperties = null;

            if (PropertyMapper is DefaultPropertyMapper)
            {
                renteriaModuleProperties = PropertyMapper.RenteriaModuleProperties;
            }

            if (renteriaModuleProperties == null)
            {
                MessageBox.Show(Properties.Resource.NoModuleSelected);
                return;
            }

            // The clone from XmlSerialize is added, not the selected instance itself.
            var newRenteriaModuleProperties = XmlSerialize.Clone<RenteriaModuleProperties>(renteriaModuleProperties);

            DataSource.AddModule(newRenteriaModuleProperties);
            MessageBox.Show(String.Format("Module added {0}", renteriaModuleProperties.ItemRole));
            RefreshData();
            IsDirty = true;
        }

        /// <summary>
        /// Replaces the data with the embedded default set and makes five modules available at
        /// index 0, then rebinds. The file name is unchanged and the form is marked dirty, so
        /// saving writes the defaults into the current file.
        /// </summary>
        void menuDefault_Click(object sender, EventArgs e)
        {
            RenteriaModules data = RenteriaModules.LoadFromEmbeddedResource();
            data.SetModuleAvailable(RenteriaModule.PGSTAT302N, 0, true);
            data.SetModuleAvailable(RenteriaModule.DIO48, 0, true);
            data.SetModuleAvailable(RenteriaModule.DAC164, 0, true);
            data.SetModuleAvailable(RenteriaModule.ADC164, 0, true);
            data.SetModuleAvailable(RenteriaModule.External, 0, true);
            DataSource = data;
            IsDirty = true;
        }

        /// <summary>
        /// Clears the flag so closing through Cancel does not trigger the save prompt in OnClosing.
        /// </summary>
        void btnCancel_Click(object sender, EventArgs e)
        {
            IsDirty = false;
        }

        AllowedModules AllowedModules
        {
            get { return _allowedModules; }
        }

        HardwareListController AdditionalModuleTreeviewController
        {
            get { return _additionalModuleTreeviewController; }
            set { _additionalModuleTreeviewController = value; }
        }

        /// <summary>
        /// Rebuilds all views from DataSource. The order matters: views are rebound, then
        /// restrictions are reset, then restrictions are narrowed for the checked main module, then
        /// the lists are redrawn.
        /// </summary>
        void RefreshData()
        {
            MainModuleList.DataSource = DataSource;
            CommonModuleList.DataSource = DataSource;
            AdditionalModuleTreeviewController.DataSource = DataSource;
            // Starts from the empty restriction set. In advanced mode, or with no main module
            // checked, this is all that applies.
            InitializeAllAllowedLists();

            var modules = DataSource.GetAvailableMainModules();

            // Drops the current editor, which the setter replaces with an empty PropertyGrid.
            // Before that, the old mapper's dirty state is folded into IsDirty.
            PropertyMapper = null;

            if (modules.Count > 0)
            {
                // Only the first available main module drives the restrictions and the frequency.
                if (!AdvancedMode)
                {
                    InitializeAllAllowedLists(modules[0].RenteriaModule);
                }

                // Initialize power supply frequency
                LineFrequency frequency = LineFrequency._50Hz;

                // Missing key means 50 Hz. A stored value must parse as a LineFrequency name,
                // otherwise Enum.Parse throws.
                if (modules[0].ContainsKeyValuePairXml(LineFrequencyKey))
                {
                    string v = modules[0].GetKeyValuePairXml<string>(LineFrequencyKey).Value;
                    frequency = (LineFrequency)Enum.Parse(typeof(LineFrequency), v);
                }

                // When this changes the selection, frequencyComboBox_SelectedIndexChanged runs. It
                // writes the key to the main module only if the key is missing or differs, which
                // then marks the form dirty.
                frequencyComboBox.SelectedItem = frequency;
            }
            else
            {
                frequencyComboBox.SelectedItem = LineFrequency._50Hz;
            }

            MainModuleList.RefreshData();
            CommonModuleList.RefreshData();
            // CheckEnableAllModules returns false, so each refresh clears the Enable-all-modules
            // toggle that menuEnableModules_Click may have set.
            menuEnableModules.Checked = CheckEnableAllModules();
            AdditionalModuleTreeviewController.EnableAllMoldules = menuEnableModules.Checked;
            AdditionalModuleTreeviewController.RefreshData();

            if (DataSource != null)
            {
                FraModuleProperties fraModuleProperties = DataSource.FindRenteriaModule(RenteriaModule.FRA2, 0) as FraModuleProperties;

                if (fraModuleProperties != null)
                {
                    // The cache is set before the combo box, so the SelectedValueChanged handler
                    // sees an equal range and does not mark the form dirty. For example, a stored
                    // max of 10.0 selects "10V", which maps back to 10.0 with no change. A stored
                    // 7.5 also selects "10V", but the handler then maps it to 10.0, rewrites the
                    // range as ±10 and sets dirty.
                    _fraRange = fraModuleProperties.OffsetDacMaxValue.DblValue;

                    if (_fraRange == 5.0)
                    {
                        cbFraOffsetRange.SelectedItem = OffsetRange5V;
                    }
                    else
                    {
                        cbFraOffsetRange.SelectedItem = OffsetRange10V;
                    }
                }

                UpdateFraControls();
            }
        }

        /// <summary>
        /// Always reports false. RefreshData uses the result to reset the Enable-all-modules
        /// toggle.
        /// </summary>
        internal bool CheckEnableAllModules()
        {
            return false;
        }

        /// <summary>
        /// The list raises this per module, passing the module as sender. Only modules whose
        /// ItemRole is "MainModule" stay in; null senders are excluded.
        /// </summary>
        void MainModuleList_ModuleProperties(object sender, ModuleEventArgs args)
        {
            RenteriaModuleProperties selected = sender as RenteriaModuleProperties;

            args.Exclude = true;

            if (selected != null)
            {
                args.Exclude = !ConstMainModules.Contains(selected.ItemRole);
            }
        }

        /// <summary>
        /// Reacts to a main module being checked or unchecked. Checking applies the restrictions
        /// for that model in simple mode and stamps the current frequency on it. Unchecking clears
        /// the restrictions and removes the frequency key. The other views are then redrawn,
        /// because their allowed content depends on the main module.
        /// </summary>
        void MainModuleList_ModuleChanged(object sender, ModuleEventArgs args)
        {
            IsDirty = true;
            RenteriaModuleProperties selected = sender as RenteriaModuleProperties;

            if (args.Available)
            {
                if (!AdvancedMode)
                {
                    InitializeAllAllowedLists(selected.RenteriaModule);
                }

                selected.SetKeyValuePairXml(new KeyValuePairXml<string>(LineFrequencyKey, frequencyComboBox.SelectedItem.ToString()));
            }
            else
            {
                InitializeAllAllowedLists();
                selected.RemoveKeyValuePairXml(LineFrequencyKey);
            }

            CommonModuleList.RefreshData();
            AdditionalModuleTreeviewController.RefreshData();
            UpdateFraControls();
        }

        /// <summary>
        /// Resets the four restriction lists through the fan-out properties below.
        /// </summary>
        void InitializeAllAllowedLists()
        {
            // Each of the four restriction properties gets its own new empty list; this reset is
            // used when no main module is checked and, in advanced mode, it is the only
            // restriction set applied.
            DisabledModules = new List<RenteriaModule>();
            ForbiddenModules = new List<RenteriaModule>();
            ObligatoryModules = new List<RenteriaModule>();
            HiddenModules = new List<RenteriaModule>();

            // Now hide PowerPStat and IA Simulator modules: 
            if (!LanvaVan.Utils.EcoEnvironment.ShowHiddenModules)
            {
                HiddenModules.Add(RenteriaModule.PowerPStat);
                HiddenModules.Add(RenteriaModule.IASimulator);
            }
        }

        /// <summary>
        /// Loads the four restriction lists for the given main module from AllowedModules. In
        /// advanced mode this overload is not called, so no model-based restrictions apply there.
        /// </summary>
        void InitializeAllAllowedLists(RenteriaModule module)
        {
            DisabledModules = AllowedModules.GetDisabledModules(module);
            ForbiddenModules = AllowedModules.GetForbiddenModules(module);
            ObligatoryModules = AllowedModules.GetObligatoryModules(module);

            // With hidden modules shown, nothing is hidden. Otherwise the model's hidden list is
            // used, with PowerPStat and IASimulator added to it.
            if (LanvaVan.Utils.EcoEnvironment.ShowHiddenModules)
            {
                HiddenModules = new List<RenteriaModule>();
            }
            else
            {
                HiddenModules = AllowedModules.GetHiddenModules(module);

                // Now hide PowerPStat and IA Simulator modules: 
                HiddenModules.Add(RenteriaModule.PowerPStat);                
                HiddenModules.Add(RenteriaModule.IASimulator);                
            }
        }

        /// <summary>
        /// Each of the four restriction properties assigns the same list instance to both
        /// CommonModuleList and the tree controller, so the two views share one list. The getter
        /// reads it back from CommonModuleList.
        /// </summary>
        List<RenteriaModule> DisabledModules
        {
            get
            {
                return CommonModuleList.DisabledModules;
            }
            set
            {
                CommonModuleList.DisabledModules = value;
                AdditionalModuleTreeviewController.DisabledModules = value;
            }
        }

        List<RenteriaModule> ForbiddenModules
        {
            get
            {
                return CommonModuleList.ForbiddenModules;
            }
            set
            {
                CommonModuleList.ForbiddenModules = value;
                AdditionalModuleTreeviewController.ForbiddenModules = value;
            }
        }

        List<RenteriaModule> ObligatoryModules
        {
            get
            {
                return CommonModuleList.ObligatoryModules;
            }
            set
            {
                CommonModuleList.ObligatoryModules = value;
                AdditionalModuleTreeviewController.ObligatoryModules = value;
            }
        }

        List<RenteriaModule> HiddenModules
        {
            get
            {
                return CommonModuleList.HiddenModules;
            }
            set
            {
                CommonModuleList.HiddenModules = value;
                AdditionalModuleTreeviewController.HiddenModules = value;
            }
        }

        /// <summary>
        /// Shows the editor for the main module the user selects.
        /// </summary>
        void MainModuleList_SelectedValueChanged(Object sender, EventArgs e)
        {
            var control = sender as HardwareCheckedList;

            if (control != null)
            {
                ShowPropertiesSelectedItem(control.SelectedRenteriaModuleProperties);
            }
        }

        /// <summary>
        /// Keeps only modules whose ItemRole is listed in ConstCommonModules, and excludes null
        /// senders.
        /// </summary>
        void CommonModuleList_ModuleProperties(object sender, ModuleEventArgs args)
        {
            RenteriaModuleProperties selected = sender as RenteriaModuleProperties;

            args.Exclude = selected == null || !ConstCommonModules.Contains(selected.ItemRole);            
        }

        /// <summary>
        /// The common list handles availability itself, so only the dirty flag is updated here.
        /// </summary>
        void CommonModuleList_ModuleChanged(object sender, ModuleEventArgs args)
        {
            IsDirty = true;
        }

        void CommonModuleList_SelectedValueChanged(Object sender, EventArgs e)
        {
            var control = sender as HardwareCheckedList;

            if (control != null)
            {
                ShowPropertiesSelectedItem(control.SelectedRenteriaModuleProperties);
            }
        }

        /// <summary>
        /// Decides, per module, whether the additional-module tree shows it, and may switch a
        /// second BA module off as a side effect. Main and common roles are excluded because the
        /// left-hand lists show them. DacECI10M is also excluded, since its availability follows
        /// CBA in AdditionalModuleList_ModuleChanged.
        /// </summary>
        void AdditionalModuleList_ModuleProperties(object sender, ModuleEventArgs args)
        {
            RenteriaModuleProperties selected = sender as RenteriaModuleProperties;

            args.Exclude = true;

            if (selected != null)
            {
                args.Exclude = ConstMainModules.Contains(selected.ItemRole)
                    || ConstCommonModules.Contains(selected.ItemRole);
            }

            // "Digital Control Module (10M-current)" module is handled by control module ("Dio10M", "Control" module in the setup screen).
            if (selected.RenteriaModule == RenteriaModule.DacECI10M)
            {
                // Just skip this module.
                args.Exclude = true;
            }

            if (args.Exclude) return;

            // verify if the "additional" module selection is valid
            if (selected.RenteriaModule == RenteriaModule.BA && selected.Index.IntValue > 0)
            {
                bool isValidSelection = true;

                // check if we are in PGSTAT100/204/M101/M204/IMPEDANCE mode
                var modules = DataSource.GetAvailableMainModules();
                if (modules.Count > 0)
                {
                    if (modules[0].RenteriaModule == RenteriaModule.PGSTAT100 || modules[0].RenteriaModule == RenteriaModule.PGSTAT100N
                        || modules[0].RenteriaModule == RenteriaModule.M101 || modules[0].RenteriaModule == RenteriaModule.PGSTAT204
                        || modules[0].RenteriaModule == RenteriaModule.RENTERIA_IMP || modules[0].RenteriaModule == RenteriaModule.M204)
                    {
                        isValidSelection = false;
                    }
                }

                // check if CBA module is selected.
                if (DataSource.AvailableRenteriaModules.Any(renteriaModule => renteriaModule.RenteriaModule == RenteriaModule.CBA))
                {
                    isValidSelection = false;
                }

                if (!isValidSelection)
                {
                    // Set the Available field of the tree view item for second BA module to false.

                    // Just skip this module.
                    args.Exclude = true;

                    // Only a module that is on, or forced, is switched off. The change handler is
                    // then called by hand so the BA mapper flags and the dirty state follow.
                    if (selected.Available.BoolValue || selected.Available.Override)
                    {
                        selected.Available.BoolValue = selected.Available.Override = false;
                        AdditionalModuleList_ModuleChanged(selected, new ModuleEventArgs(false));
                    }
                }
            }
        }

        /// <summary>
        /// Applies side effects of checking or unchecking an additional module, then marks the form
        /// dirty.
        /// </summary>
        void AdditionalModuleList_ModuleChanged(object sender, ModuleEventArgs args)
        {            
            var selected = sender as RenteriaModuleProperties;

            if (selected.RenteriaModule == RenteriaModule.FRA2)
            {
                UpdateFraControls();
            }

            // Recomputes the BA flag over every available BA module. With two available, both get
            // PotentialMeasurementSupport = true; with one, it is false. Each BAPropertyMapper is
            // created only to apply that setting to its module.
            if (selected.RenteriaModule == RenteriaModule.BA)
            {
                var basis = new List<RenteriaModuleProperties>();

                foreach (RenteriaModuleProperties module in CommonModuleList.DataSource.Modules)
                {
                    if (module.RenteriaModule == RenteriaModule.BA && module.Available.BoolValue)
                    {
                        basis.Add(module as RenteriaModuleProperties);
                    }                    
                }

                foreach (RenteriaModuleProperties module in basis)
                {
                    var baPropertyMapper = new BAPropertyMapper(module);
                    baPropertyMapper.PotentialMeasurementSupport = (basis.Count > 1);
                }
            }

            // The DacECI10M backup DAC at index 0 mirrors the CBA check state in both value and
            // override. The tree is refreshed because availability changed outside the
            // controller's own check handling.
            if (selected.RenteriaModule == RenteriaModule.CBA)
            {
                var backupDac = DataSource.FindRenteriaModule(RenteriaModule.DacECI10M, 0);
                backupDac.Available.BoolValue = backupDac.Available.Override = args.Available;
                AdditionalModuleTreeviewController.RefreshData();
            }

            IsDirty = true;
        }

        /// <summary>
        /// Shows the editor for the selected module when the sender is a HardwareCheckedList.
        /// </summary>
        void AdditionalModuleList_SelectedValueChanged(Object sender, EventArgs e)
        {
            var control = sender as HardwareCheckedList;

            if (control != null)
            {
                ShowPropertiesSelectedItem(control.SelectedRenteriaModuleProperties);
            }
        }

        /// <summary>
        /// The tree controller's selection drives the editor panel, in the same way the two checked
        /// lists do.
        /// </summary>
        void AdditionalModuleController_SelectedValueChanged(Object sender, EventArgs e)
        {
            var controller = sender as HardwareListController;

            if (controller != null)
            {
                ShowPropertiesSelectedItem(controller.SelectedItem);
            }
        }

        /// <summary>
        /// Same as the controller handler above: shows the editor for the controller's selected
        /// item.
        /// </summary>
        void HardwareListController_SelectedValueChanged(Object sender, EventArgs e)
        {
            var controller = sender as HardwareListController;

            if (controller != null)
            {
                ShowPropertiesSelectedItem(controller.SelectedItem);
            }
        }

        void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            IsDirty = true;
        }

        void editPowerSupplyFrequency_TextChanged(object sender, EventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Maps the combo box text to a range, "5V" to 5.0 and anything else to 10.0. The FRA2
        /// limits are written and the form marked dirty only when the value differs from the cached
        /// one.
        /// </summary>
        void cbFraOffsetRange_SelectedValueChanged(object sender, EventArgs e)
        {
            double newOffsetRange;

            if (cbFraOffsetRange.SelectedItem.Equals(OffsetRange5V))
            {
                newOffsetRange = 5.0;
            }
            else
            {
                newOffsetRange = 10.0;
            }

            if (FraRange != newOffsetRange)
            {
                FraRange = newOffsetRange;
                IsDirty = true;
            }
        }

        void UpdateFraControls()
        {
            // Uses the first available main module and the first FRA2 entry in the data, whatever
            // its index.
            var availableMainModule = DataSource.GetAvailableMainModules().FirstOrDefault();

            var fra2Module = DataSource.Modules
                .Where(module => module.RenteriaModule == RenteriaModule.FRA2)
                .FirstOrDefault();

            if (availableMainModule != null && fra2Module != null)
            {
                // The import button follows FRA2 availability. The offset range is also disabled
                // for a µRenteria_III main module. Without a main module or an FRA2 entry, all
                // three are disabled.
                buttonImportFraCal.Enabled = fra2Module.Available.BoolValue;
                lblFraOffsetDacRange.Enabled = cbFraOffsetRange.Enabled = (fra2Module.Available.BoolValue && !(availableMainModule.RenteriaModule == RenteriaModule.µRenteria_III));
            }
            else
            {
                buttonImportFraCal.Enabled = lblFraOffsetDacRange.Enabled = cbFraOffsetRange.Enabled = false;
            }
        }

        /// <summary>
        /// Returns true when the FRA2 import may go ahead. A missing connected serial or a USB
        /// interface serial only shows a warning and proceeds. A missing file serial proceeds
        /// silently. Otherwise the serials must be equal or share their last five characters; for
        /// example "AB12345" and "XY12345" both end in "12345" and pass. Any other pair shows an
        /// error and returns false.
        /// </summary>
        bool CheckRenteriaNumbers(string serialNumConnected, string serialNumFromFile)
        {
            if (String.IsNullOrEmpty(serialNumConnected))
            {
                MessageBox.Show(String.Format("Renteria not connected:\n" +
                               "- Serial number could not be read from instrument.\n" +
                               "- Check if Renteria serial number matches the serial number\n" +
                               "read from the calibration file ({0}).", serialNumFromFile),
                               "No connection");
                return true;
            }

            if (serialNumConnected.StartsWith("USB"))
            {
                MessageBox.Show(String.Format("Check if the Renteria serial number matches the serial number\n" +
                   "read from the calibration file ({0}).", serialNumFromFile),
                   String.Format("Connected to USB Interface box with serial number {0}", serialNumConnected));
                return true;
            }

            if (String.IsNullOrEmpty(serialNumFromFile))
            {
                return true;
            }

            if (serialNumConnected.Equals(serialNumFromFile))
            {
                return true;
            }

            string connectedSuffix = serialNumConnected.Substring(serialNumConnected.Length - 5);
            string fileSuffix = serialNumFromFile.Substring(serialNumFromFile.Length - 5);

            if (connectedSuffix.Equals(fileSuffix))
            {
                return true;
            }

            MessageBox.Show(String.Format("Serial number read from FRA2 calibration file ({0}) does not match the serial number of the connected Renteria ({1}).", serialNumFromFile, serialNumConnected), "Incorrect FRA2 calibration file");
            return false;
        }

        /// <summary>
        /// Imports FRA2 calibration data in order: confirm overwriting an existing calibration,
        /// pick the file, load and validate it, and check the instrument serial. The impedance
        /// calibration is then stored on FRA2 index 0. The current follower constants from the same
        /// file go to a signal module the user picks. Cancelling the second dialog still leaves the
        /// FRA2 calibration set, so the form is marked dirty in either case.
        /// </summary>
        void buttonImportFraCal_Click(object sender, EventArgs e)
        {
            // Get the FRA2 hardware module:
            var destinationFile = DataSource.FindRenteriaModule(RenteriaModule.FRA2, 0) as FraModuleProperties;

            // Ask if the FRA2 calibration file must be overwritten:
            if (ConfirmLoadFromGpesFile(destinationFile) != DialogResult.Yes)
            {
                return;
            }

            // Load FRA2 calibration data:
            var dlg = new OpenFileDialog();
            dlg.Filter = Properties.Resource.FilterFra2Cal;
            // Selects the third entry of the calibration file filter by default.
            dlg.FilterIndex = 3;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            Cursor = Cursors.WaitCursor;
            var fra2Cal = FraCalibration.LoadFromGpesFile(dlg.FileName);
            Cursor = Cursors.Default;

            // A file with no impedance calibrations counts as invalid, the same as one that fails
            // to load.
            if (fra2Cal == null || fra2Cal.ImpedanceCalibrations.Count == 0)
            {
                MessageBox.Show("Incorrect FRA2 calibration file.");
                return;
            }

            if (!CheckRenteriaNumbers(RenteriaSerialNumber, fra2Cal.RenteriaNumber))
            {
                return;
            }

            destinationFile.FraCalibration = fra2Cal;

            FraCfCalibrationStoreObject fracfCal = FraCfCalibration.LoadFromGpesFile(dlg.FileName);

            var dlg1 = new SignalModuleSelectionDialog();

            if (dlg1.ShowDialog() == DialogResult.OK)
            {
                Cursor = Cursors.WaitCursor;
                RenteriaModule module = dlg1.RenteriaModule;

                var destinationSignalModule = DataSource.FindRenteriaModule(
                    module, 0) as SignalModuleProperties;

                if (destinationSignalModule == null)
                {
                    Cursor = Cursors.Default;
                    MessageBox.Show(String.Format("Not able to find module {0} in hardware setup", module));
                    return;
                }

                // C2 always goes to the chosen signal module. Where C1 goes depends on the model,
                // as handled below.
                destinationSignalModule.CurrentFollowerC2 = new DoubleSpecValue(fracfCal.CurrentFollowerCalibration.C2, true);

                switch (module)
                {
                    case RenteriaModule.PGSTAT10:
                    case RenteriaModule.PSTAT10:
                    case RenteriaModule.µRenteria_II:
                    case RenteriaModule.µRenteria_III:

                        // These models get C1 on every current range.
                        foreach (var crp in destinationSignalModule.CurrentRangeProperties)
                        {
                            crp.CurrentFollowerC1 = new DoubleSpecValue(fracfCal.CurrentFollowerCalibration.C1, true);
                        }
                        break;

                    case RenteriaModule.PGSTAT20:
                        foreach (var crp in destinationSignalModule.CurrentRangeProperties)
                        {
                            // Only ranges of 100 µA or below keep C1; larger ranges get 0. For
                            // example, a 100 µA range converts to 1E-4 and gets C1, while a 1 mA
                            // range converts to 1E-3 and gets 0.
                            var multiplier = LanvaVan.Utils.CurrentRangeConverter.ConvertToMultiplier(crp.CurrentRange);
                            
                            if (multiplier <= 1E-4) // everything smaller or equal than 100 µA
                            {
                                crp.CurrentFollowerC1 = new DoubleSpecValue(fracfCal.CurrentFollowerCalibration.C1, true);
                            }
                            else
                            {
                                crp.CurrentFollowerC1 = new DoubleSpecValue(0, true);
                            }
                        }
                        break;

                    case RenteriaModule.PGSTAT12:
                    case RenteriaModule.PGSTAT30:
                    case RenteriaModule.PGSTAT100:
                    case RenteriaModule.PGSTAT302N:
                    case RenteriaModule.PGSTAT101:
                    case RenteriaModule.PGSTAT128N:
                    case RenteriaModule.PGSTAT302:
                    case RenteriaModule.PGSTAT204:
                    case RenteriaModule.M101:
                    case RenteriaModule.PGSTAT302F:
                    case RenteriaModule.PGSTAT100N:
                    case RenteriaModule.PGSTAT30_9:
                    case RenteriaModule.PGSTAT100_9:
                    case RenteriaModule.M204:
                    case RenteriaModule.RENTERIA_IMP:

                        // Same range rule as PGSTAT20: ranges up to 100 µA get C1 and larger
                        // ranges get 0.
                        foreach (var crp in destinationSignalModule.CurrentRangeProperties)
                        {
                            var multiplier = LanvaVan.Utils.CurrentRangeConverter.ConvertToMultiplier(crp.CurrentRange);
                            
                            if (multiplier <= 1E-4) // everything smaller or equal than 100 µA
                            {
                                crp.CurrentFollowerC1 = new DoubleSpecValue(fracfCal.CurrentFollowerCalibration.C1, true);
                            }
                            else
                            {
                                crp.CurrentFollowerC1 = new DoubleSpecValue(0, true);
                            }
                        }
                        break;

                    default:
                        // A model outside these lists ends the import with an exception after FRA2
                        // data and C2 have already been written, and the wait cursor is not
                        // restored.
                        throw new Exception(String.Format("{0} not supported in buttonImportFraCal_Click()", module));
                }

                Cursor = Cursors.Default;
            }

            IsDirty = true;
        }

        /// <summary>
        /// Path-based variant. The prompt depends only on whether destinationFile exists.
        /// </summary>
        DialogResult ConfirmLoadFromGpesFile(string sourceFile, string destinationFile)
        {

            // Notify user if the destination file exists and is not empty:
            if (new FileInfo(destinationFile).Exists)
            {
                return MessageBox.Show(
                                 String.Format(Properties.Resource.FileFraCalibExists, destinationFile, Environment.NewLine),
                                 Properties.Resource.ImportFraCalibration,
                                 MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }

            return DialogResult.Yes;
        }

        /// <summary>
        /// Asks before replacing a calibration already stored on the FRA2 module. Yes is returned
        /// directly when there is none.
        /// </summary>
        DialogResult ConfirmLoadFromGpesFile(FraModuleProperties destination)
        {
            // Notify user if the destination already holds a calibration:
            if (destination.FraCalibration != null)
            {
                return MessageBox.Show(
                                 String.Format(Properties.Resource.FileFraCalibExists, RenteriaModule.FRA2, Environment.NewLine),
                                 Properties.Resource.ImportFraCalibration,
                                 MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }

            return DialogResult.Yes;
        }

        public string RenteriaSerialNumber
        {
            get
            {
                return _renteriaSerialNumber;
            }
            set
            {
                _renteriaSerialNumber = value;
            }
        }

        /// <summary>
        /// A null selection leaves the current editor in place.
        /// </summary>
        void ShowPropertiesSelectedItem(RenteriaModuleProperties p)
        {
            if (p != null)
            {
                var mapper = GetOrCreatePropertyMapper(p);
                PropertyMapper = mapper;
            }
        }

        /// <summary>
        /// Swapping mappers keeps pending edits. The outgoing mapper's dirty state is folded into
        /// IsDirty before it is replaced. A null mapper shows a fresh empty PropertyGrid.
        /// </summary>
        PropertyMapper PropertyMapper
        {
            get
            {
                return _propertyMapper;
            }
            set
            {
                if (PropertyMapper != null && !IsDirty)
                {
                    IsDirty = PropertyMapper.IsDirty;
                }

                _propertyMapper = value;

                if (_propertyMapper != null)
                {
                    SpecificEditorControl = _propertyMapper.GetEditor();
                }
                else
                {
                    SpecificEditorControl = new PropertyGrid();
                }
            }
        }

        /// <summary>
        /// The editor pane holds a single control at index 0. Setting replaces it, starting with
        /// the designer's propertyGrid1, and docks the new editor to fill the pane.
        /// </summary>
        Control SpecificEditorControl
        {
            get
            {
                if (splitContainerRight.Panel2.Controls.Count > 0)
                {
                    return splitContainerRight.Panel2.Controls[0];
                }
                else
                {
                    return null;
                }
            }

            set
            {
                splitContainerRight.SuspendLayout();
                if ((splitContainerRight.Panel2.Controls.Count > 0))
                {
                    splitContainerRight.Panel2.Controls.RemoveAt(0);
                }

                if ((value != null))
                {
                    value.SuspendLayout();
                    value.Dock = DockStyle.Fill;
                    splitContainerRight.Panel2.Controls.Add(value);
                    value.ResumeLayout();
                }
                splitContainerRight.ResumeLayout();
            }
        }

        /// <summary>
        /// Picks the editor for a module. The generic DefaultPropertyMapper is used in advanced
        /// mode or with the special key combination. Otherwise a mapper type is looked up in the
        /// registry by module type and constructed with the module through reflection. An
        /// unregistered type gives null, which leaves the editor pane empty.
        /// </summary>
        PropertyMapper GetOrCreatePropertyMapper(RenteriaModuleProperties p)
        {
            if (LanvaVan.Utils.EcoEnvironment.IsSpecialKeyCombination() || AdvancedMode)
            {
                return new DefaultPropertyMapper(p);
            }

            if (LanvaVan.Renteria.AutolabHardware.PropertyMapper.GetPropertyMappers().ContainsKey(p.RenteriaModule))
            {
                var type = LanvaVan.Renteria.AutolabHardware.PropertyMapper.GetPropertyMappers()[p.RenteriaModule];
                return (PropertyMapper)Activator.CreateInstance(type, p);
            }

            return null;
        }

        /// <summary>
        /// Writes the chosen frequency to the first available main module only when the key is
        /// missing or differs, so re-selecting the stored value does not mark the form dirty. With
        /// no main module checked the choice is not stored; it is applied when a main module is
        /// checked.
        /// </summary>
        void frequencyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var modules = DataSource.GetAvailableMainModules();
            if (modules.Count > 0)
            {
                var selectedFrequency = (LineFrequency)frequencyComboBox.SelectedItem;
                var newValue = selectedFrequency.ToString();
                var keyValue = modules[0].GetKeyValuePairXml<string>(LineFrequencyKey);
                
                if (keyValue == null)
                {
                    keyValue = new KeyValuePairXml<string>(LineFrequencyKey, selectedFrequency.ToString());
                    modules[0].SetKeyValuePairXml(keyValue);
                    IsDirty = true;
                }
                else
                {                    
                    if (keyValue.Value != newValue)
                    {
                        keyValue = new KeyValuePairXml<string>(LineFrequencyKey, selectedFrequency.ToString());
                        modules[0].SetKeyValuePairXml(keyValue);
                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles whether the tree controller enables every module and redraws the tree. The next
        /// RefreshData resets the toggle through CheckEnableAllModules.
        /// </summary>
        void menuEnableModules_Click(object sender, EventArgs e)
        {
            menuEnableModules.Checked = !menuEnableModules.Checked;
            AdditionalModuleTreeviewController.EnableAllMoldules = menuEnableModules.Checked;
            AdditionalModuleTreeviewController.RefreshData();
           
        }

        /// <summary>
        /// Like Open but without the version check. OK is disabled in the same way.
        /// </summary>
        private void menuItemOpenFileOnly_Click(object sender, EventArgs e)
        {
            var fileName = OpenFileDialog();
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }

            DatasourceFileName = fileName;
            btnOK.Enabled = false;
        }               
        
        /// <summary>
        /// Auto-configures the modules from the instrument matching RenteriaSerialNumber. Nothing
        /// happens if no instance is found. The connection state is restored afterwards, so an
        /// instrument that was disconnected before is disconnected again.
        /// </summary>
        void btnAuto_Click(object sender, EventArgs e)
        {
            // check if the selected instrument identifier is in the list of Renteria instruments and is connected
            TheRenteria renteria = TheRenteria.GetInstance(RenteriaSerialNumber);
            if (renteria != null)
            {
                bool wasConnected = false;
                if (!renteria.Connection.IsConnected)
                {
                    renteria.Connection.Connect();
                }
                else
                {
                    wasConnected = true;
                }

                // perform the auto-config: populate modules in the HWs screen as determined by the BIOS based on modules physically connected
                AutoConfigHardware config = new AutoConfigHardware(DataSource, RenteriaSerialNumber);
                // Auto-configuration edits the current DataSource in place. The views therefore
                // pick up the result only through the RefreshData call at the end.
                config.AutoConfig();
               
                // after auto-config, disconnect from Renteria if this was not done originally
                if (!wasConnected)
                {
                    renteria.Connection.Disconnect();
                }

                if (!String.IsNullOrEmpty(config.Message))
                {
                    MessageBox.Show(config.Message, Text, MessageBoxButtons.OK, config.Icon);
                }
                
                IsDirty = true;
                RefreshData();
            }
        }

    }
}
