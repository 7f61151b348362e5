/*
 * A WinForms control for editing a multi-instrument measurement configuration: a name, remarks and
 * a vertical stack of MAInstrumentControl children kept in both instrumentPanel and
 * _instrumentControls. SetConfiguration rebuilds the children from an MAConfiguration and marks
 * everything clean, and GetConfiguration gathers the current name, remarks and each child's
 * Instrument in list order. The start button runs an MAMeasurementEngine in a background task
 * using the procedure description from ProcedureEditorControl. It turns the engine's state changes
 * into the started and finished events and re-enables the control on the UI thread afterwards. The
 * serials given to SetAvailableInstruments are cached so children added later receive them too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LanvaVan.Graphics.Settings;
using LanvaVan.Shared.MultiAutolabConfiguration;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils;

namespace LanvaVan.Shared.MultiAutolabConfiguration
{
    public class MAConfigurationControl : UserControl
    {
        /// <summary>
        /// Null until SetAvailableInstruments is called; AddInstrumentControl and
        /// GenerateDefaultConfiguration skip serial handling while it is null.
        /// </summary>
        private IEnumerable<string> _serials;
        /// <summary>
        /// Tracks changes made at this level only (name, remarks, adding, removing, generating);
        /// each child tracks its own edits.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// Must stay in step with instrumentPanel.Controls; its order decides instrument numbering
        /// and the order of instruments in GetConfiguration.
        /// </summary>
        private readonly List<MAInstrumentControl> _instrumentControls = new List<MAInstrumentControl>();

        public MAConfigurationControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it overwrites the designer texts with
            // resource strings, and the controls only exist once the designer code has run.
            InitializeStrings();
        }

        private void InitializeStrings()
        {
            nameLabel.Text = Properties.Resources.MAConfigurationControl_NameLabel;
            remarksLabel.Text = Properties.Resources.MAConfigurationControl_RemarksLabel;
            selectAllButton.Text = Properties.Resources.MAConfigurationControl_SelectAllButton;
            selectNoneButton.Text = Properties.Resources.MAConfigurationControl_SelectNoneButton;
            addButton.Text = Properties.Resources.MAConfigurationControl_AddButton;
            removeButton.Text = Properties.Resources.MAConfigurationControl_RemoveButton;
            startButton.Text = Properties.Resources.MAConfigurationControl_StartButton;
            stopButton.Text = Properties.Resources.MAConfigurationControl_StopButton;
        }


        /// <summary>
        /// True if this control or any child is dirty; setting it pushes the same value to every
        /// child, so assigning false marks the whole configuration clean.
        /// </summary>
        public bool Dirty
        {
            get
            {
                if (_dirty)
                    return true;
                foreach (var control in _instrumentControls)
                {
                    if (control.Dirty)
                        return true;
                }
                return false;
            }
            set
            {
                _dirty = value;
                foreach (var control in _instrumentControls)
                    control.Dirty = value;
            }
        }

        public ProcedureEditorControl ProcedureEditorControl { get; set; }

        public event ValueEventHandler<MAMeasurementEngine> MAMeasurementEngineStarted;
        /// <summary>
        /// Raised from the engine's StateChanged handler, which is attached inside the background
        /// task in startButton_Click, so subscribers are not guaranteed to be called on the UI
        /// thread.
        /// </summary>
        protected void OnMAMeasurementEngineStarted(MAMeasurementEngine engine)
        {
            if (MAMeasurementEngineStarted != null)
                MAMeasurementEngineStarted(this, new ValueEventArgs<MAMeasurementEngine>(engine));
        }

        public event ValueEventHandler<MAMeasurementEngine> MAMeasurementEngineFinished;
        protected void OnMAMeasurementEngineFinished(MAMeasurementEngine engine)
        {
            if (MAMeasurementEngineFinished != null)
                MAMeasurementEngineFinished(this, new ValueEventArgs<MAMeasurementEngine>(engine));
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            var control = new MAInstrumentControl();
            // The title number comes from the panel's child count, so with two instruments present
            // the new one is titled 3.
            var number = instrumentPanel.Controls.Count + 1;
            control.Text = string.Format(Properties.Resources.MAConfigurationControl_InstrumentTitle, number);
            AddInstrumentControl(control);
            _dirty = true;
        }

        private void selectAllButton_Click(object sender, EventArgs e)
        {
            foreach (var control in _instrumentControls)
                control.Checked = true;
        }

        private void selectNoneButton_Click(object sender, EventArgs e)
        {
            foreach (var control in _instrumentControls)
                control.Checked = false;
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // The query is lazy, so it is copied with ToArray before the loop; removing from
            // _instrumentControls while enumerating the live query would throw.
            var checkedControls = _instrumentControls.Where(control => control.Checked);
            if (checkedControls.Count() > 0)
            {
                if (MessageBox.Show(Properties.Resources.MAConfigurationControl_ConfirmRemoveMessage,
                    Properties.Resources.MAConfigurationControl_ConfirmRemoveTitle,
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1) == DialogResult.OK)
                {
                    foreach (var control in checkedControls.ToArray())
                    {
                        instrumentPanel.Controls.Remove(control);
                        _instrumentControls.Remove(control);
                    }
                    // Keeps titles consecutive, e.g. removing instrument 2 of 3 renames the old
                    // third one to 2.
                    RenumberInstruments();
                    _dirty = true;
                }
            }
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            _dirty = true;
        }

        private void remarksTextBox_TextChanged(object sender, EventArgs e)
        {
            _dirty = true;
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // The wait cursor and disabled control block edits while the engine runs; both are
            // restored in the continuation.
            Parent.Cursor = Cursors.WaitCursor;
            Enabled = false;

            // The configuration and procedure description are read here on the UI thread, before
            // the task starts, so the task itself reads no controls.
            var configuration = GetConfiguration();
            var procedureDescription = ProcedureEditorControl.ProcedureDescription;
            Task.Factory.StartNew(() =>
            {
                var maEngine = new MAMeasurementEngine(procedureDescription);
                maEngine.StateChanged += (s, se) =>
                {
                    switch (se.Value)
                    {
                        case (MeasurementEngine2.MeasurementEngineState.Busy):
                            OnMAMeasurementEngineStarted(s as MAMeasurementEngine);
                            break;
                        case (MeasurementEngine2.MeasurementEngineState.Finished):
                            OnMAMeasurementEngineFinished(s as MAMeasurementEngine);
                            break;
                    }
                };
                // The continuation runs once Start returns or throws, and
                // FromCurrentSynchronizationContext puts it on the UI thread so it can touch
                // Parent and Enabled; a faulted task shows the innermost exception message.
                maEngine.Start(configuration);}).ContinueWith(t =>
                {
                    Parent.Cursor = Cursors.Default;
                    Enabled = true;
                    if (t.IsFaulted)
                        MessageBox.Show(t.Exception.GetBaseException().Message, string.Empty,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            // Only checked instruments that are Measuring or Paused are stopped; Continue is sent
            // before AbortTotal, so a paused run is resumed before the abort command.
            foreach (var instrument in _instrumentControls
                    .Where(instrument => instrument.Checked && (instrument.Instrument.State == MAMeasuringState.Measuring || instrument.Instrument.State == MAMeasuringState.Paused))
                    .Select(instrument => instrument.Instrument))
            {
                instrument.RunProcedure.ExecCommand.Continue();
                instrument.RunProcedure.ExecCommand.AbortTotal();
            }
        }

        private void generateButton_Click(object sender, EventArgs e)
        {
            // SetConfiguration replaces every child and resets Dirty to false, so _dirty is set
            // afterwards to mark the generated configuration as unsaved; renumbering supplies
            // titles, which SetConfiguration does not set.
            var configuration = GenerateDefaultConfiguration();
            SetConfiguration(configuration);
            RenumberInstruments();
            _dirty = true;
        }

        private void RenumberInstruments()
        {
            var number = 1;
            foreach (var control in _instrumentControls)
                control.Text = string.Format(
                    Properties.Resources.MAConfigurationControl_InstrumentTitle, number++);
        }

        private void AddInstrumentControl(MAInstrumentControl control)
        {
            // Top-docked controls lay out in reverse z-order, so BringToFront makes each new
            // control dock below the earlier ones and the list reads top to bottom in adding
            // order.
            control.Dock = DockStyle.Top;
            control.ProcedureEditorControl = ProcedureEditorControl;
            if (_serials != null)
                control.SetAvailableInstruments(_serials);
            instrumentPanel.Controls.Add(control);
            control.BringToFront();
            // Only the width is tracked: it grows to the widest child's MinimumSize so the panel
            // scrolls horizontally instead of squeezing children; a height of 0 leaves vertical
            // scrolling to the docked layout.
            var autoScrollWidth = instrumentPanel.AutoScrollMinSize.Width;
            instrumentPanel.AutoScrollMinSize = new Size(Math.Max(autoScrollWidth, control.MinimumSize.Width), 0);
            _instrumentControls.Add(control);
        }

        private MAConfiguration GenerateDefaultConfiguration()
        {
            var configuration = new MAConfiguration();
            if (_serials != null)
            {
                var i = 0;
                var count = _serials.Count();
                foreach (var serial in _serials)
                {
                    var instrument = new MAInstrument()
                    {
                        SelectedInstrument = serial,
                        UseActiveProcedure = true,
                        StoreInDatabase = true,
                        Selected = true,
                    };
                    // Spreads hues evenly with integer math; for four serials the hues are 0, 90,
                    // 180 and 270.
                    var color = ColorFromHue(360*(i++)/count);
                    instrument.PlotSettings.NPlotDatasetSettingsTable2D = new NPlotDatasetSettingsTable
                        {PointColor = color, LineColor = color};
                    instrument.PlotSettings.NPlotDatasetSettingsTable3D = new NPlotDatasetSettingsTable
                        {PointColor = color, LineColor = color};
                    configuration.Instruments.Add(instrument);
                }
            }
            return configuration;
        }

        /// <summary>
        /// Converts a hue in degrees to a fully saturated, full-brightness color by splitting the
        /// circle into six 60-degree sectors, with one channel ramping inside each sector. For h =
        /// 90: sect = 1, frac = 30*255/60 = 127, giving r = 128, g = 255, b = 0.
        /// </summary>
        private Color ColorFromHue(int h)
        {
            // Clamping keeps sect within 0..5, so the default branch handles only sector 5
            // (300–359).
            h = Math.Max(0, Math.Min(h, 359));
            var sect = h/60;
            var frac = h%60*255/60;
            int r, g, b;
            switch (sect)
            {
                case 0:
                    r = 255; g = frac; b = 0; break;
                case 1:
                    r = 255 - frac; g = 255; b = 0; break;
                case 2:
                    r = 0; g = 255; b = frac; break;
                case 3:
                    r = 0; g = 255 - frac; b = 255; break;
                case 4:
                    r = frac; g = 0; b = 255; break;
                default:
                    r = 255; g = 0; b = 255 - frac;
                    break;
            }
            return Color.FromArgb(r, g, b);
        }

        public void SetAvailableInstruments(IEnumerable<string> serials)
        {
            _serials = serials;
            foreach (var control in _instrumentControls)
                control.SetAvailableInstruments(serials);
        }

        public MAConfiguration GetConfiguration()
        {
            var configuration = new MAConfiguration();
            configuration.Name = nameTextBox.Text;
            configuration.Remarks = remarksTextBox.Text;
            foreach (var instrumentControl in _instrumentControls)
                configuration.Instruments.Add(instrumentControl.Instrument);
            return configuration;
        }

        /// <summary>
        /// Both collections are cleared before rebuilding, and each instrument gets a new child
        /// control. Dirty is reset last because assigning the text boxes above fires TextChanged,
        /// which sets _dirty; resetting through the property also clears the new children.
        /// </summary>
        public void SetConfiguration(MAConfiguration configuration)
        {
            nameTextBox.Text = configuration.Name;
            remarksTextBox.Text = configuration.Remarks;
            _instrumentControls.Clear();
            instrumentPanel.Controls.Clear();
            foreach (var instrument in configuration.Instruments)
            {
                var instrumentControl = new MAInstrumentControl(instrument);
                AddInstrumentControl(instrumentControl);
            }
            Dirty = false;
        }

        private IContainer components;
        private TextBox nameTextBox;
        private Label nameLabel;
        private TextBox remarksTextBox;
        private Label remarksLabel;
        private Panel instrumentPanel;
        private Button addButton;
        private Button selectAllButton;
        private Button selectNoneButton;
        private Button removeButton;
        private Button startButton;
        private Button stopButton;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private Button generateButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: tableLayoutPanel1 docks to the top with name and remarks,
        /// tableLayoutPanel2 docks to the bottom with the buttons, and tableLayoutPanel3 fills the
        /// rest with instrumentPanel. InitializeStrings later replaces these button and label
        /// texts, except generateButton's.
        /// </summary>
        private void InitializeComponent()
        {
            nameTextBox = new TextBox();
            nameLabel = new Label();
            remarksTextBox = new TextBox();
            remarksLabel = new Label();
            instrumentPanel = new Panel();
            addButton = new Button();
            selectAllButton = new Button();
            selectNoneButton = new Button();
            removeButton = new Button();
            startButton = new Button();
            stopButton = new Button();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            tableLayoutPanel3 = new TableLayoutPanel();
            generateButton = new Button();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();

            // nameTextBox
            nameTextBox.Location = new Point(110, 3);
            nameTextBox.MaximumSize = new Size(400, 20);
            nameTextBox.Name = "nameTextBox";
            nameTextBox.Size = new Size(400, 20);
            nameTextBox.TabIndex = 0;
            nameTextBox.TextChanged += nameTextBox_TextChanged;

            // nameLabel
            nameLabel.AutoSize = true;
            nameLabel.Location = new Point(3, 3);
            nameLabel.Margin = new Padding(3, 3, 3, 3);
            nameLabel.Name = "nameLabel";
            nameLabel.Size = new Size(101, 13);
            nameLabel.TabIndex = 1;
            nameLabel.Text = "Configuration name:";

            // remarksTextBox
            remarksTextBox.Location = new Point(110, 29);
            remarksTextBox.MaximumSize = new Size(400, 60);
            remarksTextBox.Multiline = true;
            remarksTextBox.Name = "remarksTextBox";
            remarksTextBox.ScrollBars = ScrollBars.Vertical;
            remarksTextBox.Size = new Size(400, 60);
            remarksTextBox.TabIndex = 2;
            remarksTextBox.TextChanged += remarksTextBox_TextChanged;

            // remarksLabel
            remarksLabel.AutoSize = true;
            remarksLabel.Location = new Point(3, 29);
            remarksLabel.Margin = new Padding(3, 3, 3, 3);
            remarksLabel.Name = "remarksLabel";
            remarksLabel.Size = new Size(52, 13);
            remarksLabel.TabIndex = 3;
            remarksLabel.Text = "Remarks:";

            // instrumentPanel
            instrumentPanel.AutoScroll = true;
            instrumentPanel.BackColor = SystemColors.Control;
            instrumentPanel.Dock = DockStyle.Fill;
            instrumentPanel.Location = new Point(1, 1);
            instrumentPanel.Margin = new Padding(1);
            instrumentPanel.Name = "instrumentPanel";
            instrumentPanel.Padding = new Padding(3, 3, 3, 3);
            instrumentPanel.Size = new Size(542, 192);
            instrumentPanel.TabIndex = 4;

            // addButton
            addButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            addButton.Location = new Point(360, 3);
            addButton.Name = "addButton";
            addButton.Size = new Size(75, 23);
            addButton.TabIndex = 9;
            addButton.Text = "Add";
            addButton.UseVisualStyleBackColor = true;
            addButton.Click += addButton_Click;

            // selectAllButton
            selectAllButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            selectAllButton.Location = new Point(215, 3);
            selectAllButton.Name = "selectAllButton";
            selectAllButton.Size = new Size(75, 23);
            selectAllButton.TabIndex = 7;
            selectAllButton.Text = "Select All";
            selectAllButton.UseVisualStyleBackColor = true;
            selectAllButton.Click += selectAllButton_Click;

            // selectNoneButton
            selectNoneButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            selectNoneButton.Location = new Point(215, 32);
            selectNoneButton.Name = "selectNoneButton";
            selectNoneButton.Size = new Size(75, 23);
            selectNoneButton.TabIndex = 8;
            selectNoneButton.Text = "Select None";
            selectNoneButton.UseVisualStyleBackColor = true;
            selectNoneButton.Click += selectNoneButton_Click;

            // removeButton
            removeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            removeButton.Location = new Point(360, 32);
            removeButton.Name = "removeButton";
            removeButton.Size = new Size(75, 23);
            removeButton.TabIndex = 10;
            removeButton.Text = "Remove";
            removeButton.UseVisualStyleBackColor = true;
            removeButton.Click += removeButton_Click;

            // startButton
            startButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            startButton.Image = Properties.Resources.start2;
            startButton.Location = new Point(3, 3);
            startButton.Name = "startButton";
            tableLayoutPanel2.SetRowSpan(startButton, 2);
            startButton.Size = new Size(100, 52);
            startButton.TabIndex = 11;
            startButton.Text = "Start Selected";
            startButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            startButton.UseVisualStyleBackColor = true;
            startButton.Click += startButton_Click;

            // stopButton
            stopButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            stopButton.Image = Properties.Resources.stop2;
            stopButton.Location = new Point(109, 3);
            stopButton.Name = "stopButton";
            tableLayoutPanel2.SetRowSpan(stopButton, 2);
            stopButton.Size = new Size(100, 52);
            stopButton.TabIndex = 12;
            stopButton.Text = "Stop Selected";
            stopButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            stopButton.UseVisualStyleBackColor = true;
            stopButton.Click += stopButton_Click;

            // tableLayoutPanel1
            tableLayoutPanel1.AutoScroll = true;
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.Controls.Add(nameLabel, 0, 0);
            tableLayoutPanel1.Controls.Add(nameTextBox, 1, 0);
            tableLayoutPanel1.Controls.Add(remarksTextBox, 1, 1);
            tableLayoutPanel1.Controls.Add(remarksLabel, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Top;
            tableLayoutPanel1.Location = new Point(3, 3);
            tableLayoutPanel1.Margin = new Padding(2, 2, 2, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new Size(544, 92);
            tableLayoutPanel1.TabIndex = 13;

            // tableLayoutPanel2
            tableLayoutPanel2.AutoScroll = true;
            tableLayoutPanel2.AutoSize = true;
            tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel2.ColumnCount = 6;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.Controls.Add(selectAllButton, 2, 0);
            tableLayoutPanel2.Controls.Add(removeButton, 4, 1);
            tableLayoutPanel2.Controls.Add(stopButton, 1, 0);
            tableLayoutPanel2.Controls.Add(selectNoneButton, 2, 1);
            tableLayoutPanel2.Controls.Add(addButton, 4, 0);
            tableLayoutPanel2.Controls.Add(startButton, 0, 0);
            tableLayoutPanel2.Controls.Add(generateButton, 5, 0);
            tableLayoutPanel2.Dock = DockStyle.Bottom;
            tableLayoutPanel2.Location = new Point(3, 289);
            tableLayoutPanel2.Margin = new Padding(2, 2, 2, 2);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.Size = new Size(544, 58);
            tableLayoutPanel2.TabIndex = 0;

            // tableLayoutPanel3
            tableLayoutPanel3.BackColor = SystemColors.ControlDark;
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            tableLayoutPanel3.Controls.Add(instrumentPanel, 0, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(3, 95);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            tableLayoutPanel3.Size = new Size(544, 194);
            tableLayoutPanel3.TabIndex = 14;

            // generateButton
            generateButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            generateButton.Location = new Point(441, 3);
            generateButton.Name = "generateButton";
            tableLayoutPanel2.SetRowSpan(generateButton, 2);
            generateButton.Size = new Size(100, 52);
            generateButton.TabIndex = 13;
            generateButton.Text = "Generate default configuration";
            generateButton.UseVisualStyleBackColor = true;
            generateButton.Click += generateButton_Click;

            // MAConfigurationControl
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel3);
            Controls.Add(tableLayoutPanel2);
            Controls.Add(tableLayoutPanel1);
            Name = "MAConfigurationControl";
            Padding = new Padding(3, 3, 3, 3);
            Size = new Size(550, 350);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
