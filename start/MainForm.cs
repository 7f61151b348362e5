using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LanvaVan.Communication.External;
using LanvaVan.Graphics;
using LanvaVan.Overall.Settings;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.AutolabConnectionService;
using LanvaVan.Renteria.Forms;
using LanvaVan.Renteria.RenteriaConnectionService;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Shared;
using LanvaVan.Shared.Database;
using LanvaVan.Shared.DataPresentation;
using LanvaVan.Shared.ElectroChemicalInterface;
using LanvaVan.Shared.MultiAutolabConfiguration;
using LanvaVan.Shared.ParameterAssignment;
using LanvaVan.Shared.ProcedureBrowserTreeview;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Shared.Profiles;
using LanvaVan.Shared.RealtimeParameterUpdates;
using LanvaVan.Shared.UserLog;
using LanvaVan.Shared.Validation;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using ViewElements = LanvaVan.Shared.ViewControllers.ViewElementTable.ViewElements;

namespace Start
{
    /// <summary>
    /// The main window: the procedure editor, the live views of a run, the data, several
    /// instruments at once and the user log, one tab each; the menus reach the instrument and the
    /// settings.
    /// </summary>
    public class MainForm : Form
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly NPlot2DPlot[] _plots = Enumerable.Range(0, 4).Select(i => new NPlot2DPlot { Dock = DockStyle.Fill }).ToArray();
        private readonly ViewElementTable _viewTable = new ViewElementTable();
        private readonly PGDisplayLcdHei _pgDisplay = new PGDisplayLcdHei { Dock = DockStyle.Top, AutoUpdate = true };
        private readonly ProcedureIEcoTreeview _procedureTree = new ProcedureIEcoTreeview { Dock = DockStyle.Left, Width = 250 };
        private LanvaVan.Renteria.Sdk.Instrument _instrument;
        /// <summary>The instruments connected, by WinUSB address, with the serial each is registered under.</summary>
        private readonly System.Collections.Generic.List<(int Address, LanvaVan.Renteria.Sdk.Instrument Instrument, string Serial)> _instruments = new System.Collections.Generic.List<(int, LanvaVan.Renteria.Sdk.Instrument, string)>();
        private MeasurementEngine2 _engine;
        /// <summary>The Multi instrument tab's last run.</summary>
        private MeasurementEngine2 _multiEngine;
        private readonly MAConfigurationControl _multi;
        private readonly AutolabFirmwareUploadControl _connectionService = new AutolabFirmwareUploadControl();

        public ProcedureEditorControl Editor { get; } = new ProcedureEditorControl { Dock = DockStyle.Fill };
        public DataPresentation Data { get; } = new DataPresentation { Dock = DockStyle.Fill };
        public static HardwareProfile HardwareProfile { get; } = new HardwareProfile();

        public MainForm()
        {
            _multi = new MAConfigurationControl { Dock = DockStyle.Fill, ProcedureEditorControl = Editor };
            Text = "LanvaVan";
            Width = 1200;
            Height = 800;
            Editor.FillProcedureBrowserWithFactoryProcedures();
            Editor.AddLocationToProcedureBrowser(ProcedureDatabase.Instance, "My procedures");
            Editor.AddLocationToProcedureBrowser(DataDatabase.Instance, "My data");
            Editor.FillCommandBrowserWithFactoryCommands();
            Editor.AddLocationToCommandBrowser(CommandDatabase.Instance, "My commands");
            // A procedure of the browser opens in the editor on a double-click or from its context menu.
            var browser = Editor.ProcedureBrowserTreeview;
            browser.NodeMouseDoubleClick += (s, e) => OpenFromBrowser(e.Node);
            browser.ToolStripMenuItem(ProcedureBrowserTreeview.ToolStripMenuItemKeys.SetAsActiveProcedure).Click += (s, e) => OpenFromBrowser(browser.SelectedNodes[0]);

            Data.ConvertMethod = Program.Convert;
            Data.SetActiveProcedure += (s, e) => SetProcedure(new ProcedureDescription(ExecCommandBase.Clone((IExecCommand)((ValueEventArgs)e).Value)));
            Data.CopyToMeasurementClicked += (s, e) =>
            {
                foreach (IDataset dataset in Data.DataDisplayControl.Plot2D.Datasets)
                    _plots[e.Value - 1].Datasets.Add(dataset);
                _plots[e.Value - 1].Refresh();
            };
            DataDatabase.Instance.NewEventHandler += DataAdded;

            _multi.MAMeasurementEngineStarted += (s, e) =>
            {
                _multiEngine = e.Value;
                BeginInvoke((Action)(() => _tabs.SelectedIndex = 1));
            };

            _tabs.TabPages.Add(Page("Procedure editor", Editor));
            _tabs.TabPages.Add(Page("Measurement", MeasurementView()));
            _tabs.TabPages.Add(Page("Data", Data));
            _tabs.TabPages.Add(Page("Multi instrument", _multi));
            _tabs.TabPages.Add(Page("User log", new UserLogListControl { Dock = DockStyle.Fill, Messages = UserLog.Messages }));
            Controls.Add(_tabs);
            MainMenuStrip = Menus();
            Controls.Add(MainMenuStrip);

            MAMeasurementEngine.ViewTable = _viewTable;
            MAMeasurementEngine.Invoker = this;
            MAMeasurementEngine.ClearMeasurementPlots = () => Invoke((Action)ClearPlots);
            FormClosing += (s, e) => e.Cancel = !Data.CheckAndSaveLoadedProcedures() || !CheckSaved();
            FormClosed += (s, e) =>
            {
                while (_instrument != null)
                    Disconnect();
            };
            StartConnectionService();
            // The data database is process wide: the window stops following it when it goes.
            Disposed += (s, e) =>
            {
                DataDatabase.Instance.NewEventHandler -= DataAdded;
                Data.DatabaseViewControl.Close();
                _connectionService.Dispose();
            };
        }

        /// <summary>
        /// The connection service finds the attached instruments and prepares them (the program's
        /// embedded application, AST, from beside the program; reset) while the window runs.
        /// </summary>
        private void StartConnectionService()
        {
            var settings = FirmwareUploadSettings.CreateFirmwareUploadSettings(true, "AST", _connectionService.FirmwareUploadSettings.RequiredVersion, true);
            foreach (var processor in settings.EmbeddedExefiles.Keys.ToList())
                settings.EmbeddedExefiles[processor] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RenteriaConnection.DetermineExeFilename("AST", processor));
            _connectionService.FirmwareUploadSettings = settings;
            // The instruments found at the start are prepared before the window shows, so a
            // connection from the menu does not meet their reset.
            _connectionService.FirmwareUploadManager.AsyncUpload = false;
            Load += (s, e) =>
            {
                _connectionService.Owner = this;
                _connectionService.Start();
            };
            FormClosed += (s, e) => _connectionService.Stop();
        }

        private void DataAdded(object sender, EventArgs e)
        {
            BeginInvoke((Action)Data.DatabaseViewControl.ShowProcedures);
        }

        private static TabPage Page(string text, Control control)
        {
            var page = new TabPage(text);
            page.Controls.Add(control);
            return page;
        }

        /// <summary>The live views a run asks for, in the roles of the view table.</summary>
        private Control MeasurementView()
        {
            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2 };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            grid.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            grid.Controls.AddRange(_plots);
            var status1 = new Label { Dock = DockStyle.Top };
            var status2 = new Label { Dock = DockStyle.Top };
            var realtime = new RealtimeDisplay { Dock = DockStyle.Bottom, Height = 120 };
            var side = new Panel { Dock = DockStyle.Right, Width = 300 };
            side.Controls.AddRange(new Control[] { realtime, status2, status1, _pgDisplay });

            InvokeDelegate invoke = (method, args) => Invoke(method, args);
            for (int i = 0; i < 4; i++)
                _viewTable[ViewElements.PeldaDor1 + i] = new PeldaDorController(_plots[i], invoke);
            _viewTable[ViewElements.ProcedureTreeview] = _procedureTree;
            _viewTable[ViewElements.PGDisplay] = _pgDisplay;
            _viewTable[ViewElements.ViewElementControl] = realtime;
            _viewTable[ViewElements.RealtimeDisplay] = realtime;
            _viewTable[ViewElements.StatusLabel1] = new TextviewControl(status1);
            _viewTable[ViewElements.StatusLabel2] = new TextviewControl(status2);
            try
            {
                AddParameterControl(side);
            }
            catch (Exception e)
            {
                // The realtime parameter control is WPF, which does not run under Mono.
                EcoTrace.TraceError("No realtime parameter control: {0}", e.Message, "MainForm");
            }

            var view = new Panel { Dock = DockStyle.Fill };
            view.Controls.AddRange(new Control[] { grid, side, _procedureTree });
            return view;
        }

        private void AddParameterControl(Control side)
        {
            var control = new RealtimeParameterUpdateControl();
            side.Controls.Add(new System.Windows.Forms.Integration.ElementHost { Dock = DockStyle.Fill, Child = control });
            _viewTable["RealtimeParameterUpdateControl"] = control;
        }

        private void ClearPlots()
        {
            foreach (var plot in _plots)
                plot.Clear();
        }

        private MenuStrip Menus()
        {
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&New", null, (s, e) => SetProcedure(new ProcedureDescription(new LanvaVan.ExtendedSequence("Procedure"))));
            file.DropDownItems.Add("&Open...", null, (s, e) => Open());
            file.DropDownItems.Add("&Save", null, (s, e) => Save(Editor.ProcedureDescription.FileName));
            file.DropDownItems.Add("Save &as...", null, (s, e) => Save(null));
            file.DropDownItems.Add("Procedure &parameters...", null, (s, e) => new ParametersAssignWindow(Editor.ProcedureDescription.ExecCommand).ShowDialog(this));
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());

            var measurement = new ToolStripMenuItem("&Measurement");
            measurement.DropDownItems.Add("&Run", null, (s, e) => Run());
            // The engine's abort waits for each instrument's abort, whose state changes wait on
            // this (UI) thread: it runs on another thread.
            measurement.DropDownItems.Add("&Abort", null, (s, e) =>
            {
                var engine = _engine;
                if (engine != null)
                    Task.Run(() => engine.Abort());
            });

            var instrument = new ToolStripMenuItem("&Instrument");
            var connect = new ToolStripMenuItem("&Connect");
            connect.DropDownOpening += (s, e) =>
            {
                connect.DropDownItems.Clear();
                // The instruments the connection service reports, prepared.
                var devices = _connectionService.FirmwareUploadManager.ConnectedDevices.ToList().Where(i => i.InstrumentId != null).ToList();
                devices.Sort(new RenteriaConnectionInfoComparer());
                foreach (var device in devices)
                {
                    int address = device.Address;
                    connect.DropDownItems.Add(device.InstrumentId.SerialUsedInUI, null, (s2, e2) => Try(() => Connect(address)));
                }
                if (devices.Count == 0)
                    connect.DropDownItems.Add("(none)");
            };
            connect.DropDownItems.Add("(none)");
            instrument.DropDownItems.Add(connect);
            instrument.DropDownItems.Add("&Disconnect", null, (s, e) => Disconnect());
            instrument.DropDownItems.Add("&Hardware setup...", null, (s, e) => Try(EditHardwareSetup));
            instrument.DropDownItems.Add("&Manual control", null, (s, e) => Try(ShowManualControl));
            instrument.DropDownItems.Add("&Signals", null, (s, e) => Try(() => new PropertyExplorer(TheRenteria.DefaultInstance.GetInstrument()).Show(this)));

            var tools = new ToolStripMenuItem("&Tools");
            tools.DropDownItems.Add("&Options...", null, (s, e) => EditOptions());
            tools.DropDownItems.Add("&External devices...", null, (s, e) => ExternalDeviceSettings());
            tools.DropDownItems.Add("&View data editor", null, (s, e) => { using (var editor = new ViewDataEditor()) editor.ShowDialog(this); });

            return new MenuStrip { Items = { file, measurement, instrument, tools } };
        }

        private void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, Text);
            }
        }

        private void SetProcedure(ProcedureDescription procedure)
        {
            if (!CheckSaved())
                return;
            Editor.ProcedureDescription = procedure;
            _tabs.SelectedIndex = 0;
        }

        /// <summary>
        /// True when the editor's procedure may be replaced or closed: it has no changes, or the
        /// user saves them as File > Save does (Yes) or drops them (No); Cancel keeps them.
        /// </summary>
        private bool CheckSaved()
        {
            if (!Editor.IsChanged)
                return true;
            switch (MessageBox.Show(this, ProcedureEditorControl.SaveChangesQuestion, Editor.ProcedureDescription.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    Save(Editor.ProcedureDescription.FileName);
                    return !Editor.IsChanged;
                case DialogResult.No:
                    // A procedure of My procedures is changed in place: it loads again from its file.
                    if (ProcedureDatabase.Instance.CollectionContainsValue(Editor.ProcedureDescription))
                        Editor.ProcedureDescription.Deactivate();
                    return true;
                default:
                    return false;
            }
        }

        private void OpenFromBrowser(TreeNode node)
        {
            var procedure = (node as ProcedureTreeNode)?.GetProcedureDescription(true);
            if (procedure != null)
                SetProcedure(procedure);
        }

        private void Open()
        {
            using (var dialog = new OpenFileDialog { Filter = "Procedures (*.nox)|*.nox|All files|*.*" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    Try(() => SetProcedure(ProcedureDescription.Load(dialog.FileName, true, Program.Convert)));
        }

        private void Save(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                using (var dialog = new SaveFileDialog { Filter = "Procedures (*.nox)|*.nox", InitialDirectory = ProcedureDatabase.Instance.Location })
                {
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                        return;
                    fileName = dialog.FileName;
                }
            Try(() =>
            {
                // The procedure browser lists a saved procedure by its modification time.
                if (Editor.ProcedureDescription.ExecCommand is LanvaVan.ExtendedSequence sequence)
                    sequence.ModifiedTimeStamp = DateTime.Now;
                ProcedureDescriptionDatabase.SaveProcedureDescription(Editor.ProcedureDescription, fileName);
                Editor.ProcedureDescription.FileName = fileName;
                Editor.IsChanged = false;
            });
        }

        /// <summary>
        /// Runs a copy of the editor's procedure on the connected instrument with the live views,
        /// and saves the finished run in the data database (not one cancelled at its validation).
        /// </summary>
        public Task Run()
        {
            // With no procedure in the editor nothing runs, as the Multi instrument tab's Start.
            if (Editor.ProcedureDescription == null || !CheckConnected() || _engine?.State == MeasurementEngine2.MeasurementEngineState.Busy)
                return Task.FromResult(false);
            var run = new ProcedureDescription(ExecCommandBase.Clone(Editor.ProcedureDescription.ExecCommand));
            var instrument = new MeasurementEngine2.MeasurementEngineInstrument { Instrument = TheRenteria.DefaultInstance.GetInstrument() };
            instrument.ProcedureDescriptions.Add(run);
            instrument.RealtimeViewsRequest += (s, e) =>
            {
                e.Invoker = this;
                e.Connect = true;
                foreach (var key in _viewTable.Keys)
                    e.ViewTable[key] = _viewTable[key];
            };
            _engine = new MeasurementEngine2();
            _engine.Instruments.Add(instrument);
            _engine.ValidationEvent += (s, e) => e.Cancel = ShowValidation(e.Results.Values.First());
            _engine.ExceptionOccured += (s, e) => BeginInvoke((Action)(() => MessageBox.Show(this, e.Value.Message, Text)));
            // As the multi-instrument engine saves its runs: a run that finished (done, stopped
            // or aborted) is saved under a new name; one cancelled at its validation or that
            // could not start measured nothing.
            ((ExecCommandSequence)run.ExecCommand).Finished += (s, e) =>
            {
                run.FileName = DataDatabase.Instance.CreateUniqueFileName(run);
                ProcedureDescriptionDatabase.SaveProcedureDescription(run, run.FileName);
            };
            ClearPlots();
            _procedureTree.Procedure = run.ExecCommand;
            _tabs.SelectedIndex = 1;
            return _engine.Start();
        }

        /// <summary>Errors and warnings of the validation; true when the user cancels the run.</summary>
        private bool ShowValidation(LanvaVan.Utils.Sequencer.Simulation.SimulatedData data)
        {
            using (var form = new ValidationForm(MAMeasurementEngine.ValidationFormTimeOut) { Owner = this })
            {
                form.AddValidationResults(Editor.ProcedureDescription.Text, data.ResultInfoList, data.MemoryFootPrint);
                return form.NrOfErrors + form.NrOfWarnings > 0 && form.ShowDialog(this) != DialogResult.OK;
            }
        }

        /// <summary>
        /// Connects and registers the WinUSB instrument at <paramref name="address"/> through the
        /// SDK, beside those already connected, and makes it the active one (the one the run, the
        /// PG display and the instrument menu work on); one already connected becomes active.
        /// </summary>
        public void Connect(int address)
        {
            var connected = _instruments.FirstOrDefault(i => i.Address == address);
            if (connected.Instrument == null)
            {
                var info = new RenteriaConnectionInfo { Driver = UsbDriverType.WINUSB, Address = (short)address };
                var instrument = new LanvaVan.Renteria.Sdk.Instrument(new LanvaVan.Renteria.Sdk.RenteriaConnection(new RenteriaConnection(info)));
                instrument.Connect();
                _instruments.Add(connected = (address, instrument, info.InstrumentId.SerialUsedInUI));
            }
            Activate(connected);
            InstrumentsChanged();
        }

        /// <summary>
        /// Disconnects the active instrument; the last one connected before it becomes active. A
        /// run on it, of the Measurement menu or of the Multi instrument tab, ends first, aborted as
        /// Measurement > Abort ends it (and saved); the tab's runs on other instruments go on.
        /// </summary>
        public void Disconnect()
        {
            if (_instrument == null)
                return;
            var instrument = _instrument;
            var renteria = TheRenteria.DefaultInstance;
            foreach (var engine in new[] { _engine, _multiEngine })
            {
                var run = engine?.State == MeasurementEngine2.MeasurementEngineState.Busy ? engine.Instruments.FirstOrDefault(i => i.Instrument == renteria.GetInstrument()) : null;
                if (run == null)
                    continue;
                // The end of the run waits on this (UI) thread, which meanwhile may disconnect it.
                Task.Run(() => run.AbortTotal());
                while (engine.State == MeasurementEngine2.MeasurementEngineState.Busy && renteria.IsMeasuring)
                    Application.DoEvents();
                if (_instrument != instrument)
                    return;
            }
            _pgDisplay.HEI = null;
            _instrument.Disconnect();
            _instruments.RemoveAll(i => i.Instrument == _instrument);
            Activate(_instruments.LastOrDefault());
            InstrumentsChanged();
        }

        private void Activate((int Address, LanvaVan.Renteria.Sdk.Instrument Instrument, string Serial) connected)
        {
            _instrument = connected.Instrument;
            TheRenteria.DefaultInstance = _instrument == null ? Program.Offline : TheRenteria.GetInstance(connected.Serial);
            _pgDisplay.HEI = _instrument == null ? null : (HEI)TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
            Text = _instrument == null ? "LanvaVan" : "LanvaVan - " + connected.Serial;
            HardwareProfile.HardwareSetupChanged();
        }

        /// <summary>The multi-instrument tab offers the instruments now registered.</summary>
        private void InstrumentsChanged()
        {
            _multi.SetAvailableInstruments(TheRenteria.GetInstances().Select(r => r.GetSerial()).Where(id => id != null).Select(id => id.SerialUsedInUI).ToList());
        }

        private void EditHardwareSetup()
        {
            bool licenseWarning;
            try
            {
                licenseWarning = LanvaVan.Renteria.Ats.NovaRegisteredDataTable.Load().IsUnregisteredOnlyPresent;
            }
            catch (Exception)
            {
                // The registration table cannot be read: the instrument counts as unregistered.
                licenseWarning = true;
            }
            string file = _instrument?.HardwareSetupFile ?? EcoEnvironment.HardwareSetupFileName();
            var serial = TheRenteria.DefaultInstance.Connection?.RenteriaConnectionInfo.InstrumentId;
            using (var setup = new HardwareSetup(file, licenseWarning, serial))
            {
                if (setup.ShowDialog(this) != DialogResult.OK || _instrument == null)
                    return;
            }
            var instrument = _instrument;
            instrument.Disconnect();
            instrument.Connect();
            HardwareProfile.HardwareSetupChanged();
        }

        /// <summary>True when an instrument is connected; otherwise says so in the validation's text.</summary>
        private bool CheckConnected()
        {
            if (_instrument == null)
                MessageBox.Show(this, ResourceText.GetValidationStringGeneral_NoRenteriaConnection(), Text);
            return _instrument != null;
        }

        private void ShowManualControl()
        {
            if (!CheckConnected())
                return;
            TheRenteria renteria = TheRenteria.DefaultInstance;
            new BasePgstatWindow((HEI)renteria.GetMainElectrochemicalInterface(), renteria.Connection).Show(this);
            // The other modules open in the property grid of the signals window.
            new PropertyExplorer(renteria.GetInstrument()).Show(this);
        }

        private void EditOptions()
        {
            using (var dialog = GeneralSettingsTableEditorHelper.CreateDialog(Settings.GraphicalSettingsOverall))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                var table = Settings.GraphicalSettingsOverall;
                GeneralSettingsTableEditorHelper.ApplyGraphicalSettings(table, dialog);
                Settings.GraphicalSettingsOverall = table;
            }
        }

        /// <summary>
        /// The settings of the attached external devices, saved under each device's serial. A
        /// device's page is made on its first selection and kept, so edits survive selecting
        /// another device; OK saves every page shown and keeps the dialog open while a page reports
        /// invalid fields.
        /// </summary>
        private void ExternalDeviceSettings()
        {
            var devices = new ListBox { Dock = DockStyle.Left, DataSource = ExternalDeviceRepository.Devices.Keys.ToList() };
            var host = new Panel { Dock = DockStyle.Fill };
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            var pages = new System.Collections.Generic.Dictionary<string, SettingsControlBase>();
            devices.SelectedIndexChanged += (s, e) => Try(() =>
            {
                host.Controls.Clear();
                string serial = (string)devices.SelectedItem;
                SettingsControlBase control;
                if (!pages.TryGetValue(serial, out control))
                {
                    IExternalDevice device = ExternalDeviceRepository.Devices[serial];
                    bool is858 = device is ExternalVelvivelSampleProcessor858;
                    control = device is ExternalVelvivelDosino ? new SettingsControlDosino(device.Settings)
                        : device is ExternalVelvivelSampleProcessor ? new SettingsControlSampleProcessor(device.Settings, is858, is858)
                        : (SettingsControlBase)new SettingsControlDefault(device.Settings);
                    control.Dock = DockStyle.Fill;
                    control.AutoScroll = true;
                    pages.Add(serial, control);
                }
                host.Controls.Add(control);
            });
            // Wide and high enough for the dosing unit's four ports and the sample processor's two towers;
            // a larger page scrolls.
            using (var form = new Form { Text = "External devices", ClientSize = new System.Drawing.Size(800, 640), AcceptButton = ok, Controls = { host, devices, ok } })
            {
                form.FormClosing += (s, e) =>
                {
                    string invalid = form.DialogResult == DialogResult.OK ? string.Concat(pages.Values.Select(page => page.ValidateSettings())) : string.Empty;
                    if (invalid.Length > 0)
                    {
                        MessageBox.Show(form, invalid.Trim(), form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                    }
                };
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (var page in pages)
                        ExternalDeviceRepository.WriteConfigFile(page.Key, page.Value.Settings);
                }
                foreach (var page in pages.Values)
                    page.Dispose();
            }
        }
    }
}
