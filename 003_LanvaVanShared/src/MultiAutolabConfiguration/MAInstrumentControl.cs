using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using LanvaVan.Renteria;
using LanvaVan.Overall.Settings;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.MultiAutolabConfiguration
{
    /// <summary>
    /// Contains controls for selecting and configuring a Autolab for multi-autolab measurement.
    /// </summary>
    public class MAInstrumentControl : UserControl
    {
        // Verbose serial.
        string _serial;
        // Instrument to be configured.
        MAInstrument _instrument;

        #region Constructors

        /// <summary>
		/// Constructor.
		/// </summary>
		public MAInstrumentControl()
		{
            InitializeComponent();
            InitializeStrings();
            // This ensures _instrument is not null before any event handler or getter runs.
            Instrument = new MAInstrument();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instrument">The instrument to be configured.</param>
        public MAInstrumentControl(MAInstrument instrument)
            : this()
        {
            Instrument = instrument;
        }

        #endregion

        /// <summary>
        /// Initializes strings with resources.
        /// </summary>
        private void InitializeStrings()
        {
            instrumentLabel.Text = Resources.MAInstrumentControl_InstrumentLabel;
            // The status starts as Idle. The label stays hidden until the instrument reports
            // another state.
            statusLabel.Text = Resources.MAInstrumentControl_StatusLabel + " " + EcoConvert.ConvertToString<MAMeasuringState>(MAMeasuringState.Idle);
            procedureLabel.Text = Resources.MAInstrumentControl_ProcedureLabel;
            outputLabel.Text = Resources.MAInstrumentControl_OutputLabel;
            procedureBrowseButton.Text = Resources.MAInstrumentControl_BrowseButton;
            outputBrowseButton.Text = Resources.MAInstrumentControl_BrowseButton;
            procedureCheckBox.Text = Resources.MAInstrumentControl_UseActive;
            outputCheckBox.Text = Resources.MAInstrumentControl_StoreInDb;
            descriptionLabel.Text = Resources.MAInstrumentControl_DescriptionLabel;
            plotButton.Text = Resources.MAInstrumentControl_PlotButton;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the title and name of the instrument.
        /// </summary>
        public override string Text
        {
            get { return checkedGroupBox.Text; }
            set { checkedGroupBox.Text = value; }
        }

        /// <summary>
        /// Gets or sets whether the instrument is selected for multi-autolab measurement.
        /// </summary>
        public bool Checked
        {
            get { return checkedGroupBox.Checked; }
            set { checkedGroupBox.Checked = value; }
        }

        /// <summary>
        /// Gets or sets the dirty state. This is <see langword="true"/> if at least one setting has changed.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Gets or sets the instrument instance.
        /// </summary>
        public MAInstrument Instrument
        {
            get
            {
                // Reading this property copies the current control values into the instance first.
                // Any read therefore has that side effect.
                UpdateInstrument();
                return _instrument;
            }
            set
            {
                if (_instrument != null)
                {
                    // Unsubscribe from the previous instrument so its state changes no longer
                    // update this control.
                    _instrument.StateChanged -= instrument_StateChanged;
                }
                _instrument = value;
                if (_instrument != null)
                {
                    _instrument.StateChanged += instrument_StateChanged;
                    // UpdateView assigns texts and check states, which raise the change handlers.
                    // Setting an instrument can therefore leave Dirty true, and the caller is the
                    // one who resets it.
                    UpdateView();
                }
            }
        }

        /// <summary>
        /// Gets or sets the parent procedure editor control.
        /// </summary>
        public ProcedureEditorControl ProcedureEditorControl { get; set; }

        #endregion

        #region Control event handling

        /// <summary>
        /// Gets called if the measuring state of an instrument has changed.
        /// </summary>
        /// <param name="sender">The instrument providing the state change.</param>
        /// <param name="e">Event information.</param>
        private void instrument_StateChanged(object sender, ValueChangeEventArgs<MAMeasuringState> e)
        {
            // The status text is shown only while the instrument is not Idle. The whole settings
            // panel is disabled during that time, so nothing can be edited while measuring.
            Threadsafe.SetControlText(statusLabel, Resources.MAInstrumentControl_StatusLabel + " " + EcoConvert.ConvertToString(e.Value));
            Threadsafe.SetControlVisible(statusLabel, e.Value != MAMeasuringState.Idle);
            Threadsafe.SetControlEnable(settingsPanel, e.Value == MAMeasuringState.Idle);
        }

        /// <summary>
        /// Gets called if the use active layout check state has changed.
        /// </summary>
        /// <param name="sender">The control providing the event.</param>
        /// <param name="e">Event information.</param>
        private void procedureCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // While the active procedure is used, the file fields are only disabled. Their Tag and
            // Text stay in place, so the stored procedure path survives when the box is unchecked.
            procedureTextBox.Enabled = !procedureCheckBox.Checked;
            procedureBrowseButton.Enabled = !procedureCheckBox.Checked;
            procedureEditButton.Enabled = !procedureCheckBox.Checked;
            Dirty = true;
        }

        /// <summary>
        /// Gets called if the store in database check state has changed.
        /// </summary>
        /// <param name="sender">The control providing the event.</param>
        /// <param name="e">Event information.</param>
        private void outputCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // While storing in the database, the output path is only disabled. It is still written
            // to the instrument.
            outputTextBox.Enabled = !outputCheckBox.Checked;
            outputBrowseButton.Enabled = !outputCheckBox.Checked;
            Dirty = true;
        }

        /// <summary>
        /// Gets called to browse for a procedure file.
        /// </summary>
        /// <param name="sender">The button which was clicked.</param>
        /// <param name="e">Event args.</param>
        private void procedureBrowseButton_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = Resources.FilterNox;
            openFileDialog.CheckFileExists = true;
            // The dialog starts from the full path in the Tag, not from the possibly shortened
            // display text.
            var filename = procedureTextBox.Tag as string;
            if (filename != null)
            {
                openFileDialog.FileName = filename;
            }
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                procedureTextBox.Text = openFileDialog.FileName;
                // Trimming refreshes the Tag with the newly chosen full path.
                TrimTextBox(procedureTextBox);
            }
        }

        /// <summary>
        /// Gets called when a procedure textbox enters.
        /// </summary>
        /// <param name="sender">The textbox the event is comming from.</param>
        /// <param name="e">Event information.</param>
        private void procedureTextBox_Enter(object sender, EventArgs e)
        {
            //Show the hidden full file path in a tag on focus.
            var filename = procedureTextBox.Tag as string;
            if (filename != null)
            {
                procedureTextBox.Text = filename;
            }
        }

        /// <summary>
        /// Gets called when a procedure textbox leaves.
        /// </summary>
        /// <param name="sender">The textbox the event is comming from.</param>
        /// <param name="e">Event information.</param>
        private void procedureTextBox_Leave(object sender, EventArgs e)
        {
            TrimTextBox(procedureTextBox);
        }

        /// <summary>
        /// Gets called to browse for an output file.
        /// </summary>
        /// <param name="sender">The button which was clicked.</param>
        /// <param name="e">Event args.</param>
        private void outputBrowseButton_Click(object sender, EventArgs e)
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = Resources.FilterNox;
            // The output file does not need to exist yet.
            saveFileDialog.CheckFileExists = false;
            saveFileDialog.AddExtension = true;
            saveFileDialog.ValidateNames = true;
            var filename = outputTextBox.Tag as string;
            if (filename != null)
            {
                saveFileDialog.FileName = filename;
            }
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                outputTextBox.Text = saveFileDialog.FileName;
                TrimTextBox(outputTextBox);
            }
        }

        /// <summary>
        /// Gets called when an output textbox enters.
        /// </summary>
        /// <param name="sender">The textbox the event is comming from.</param>
        /// <param name="e">Event information.</param>
        private void outputTextBox_Enter(object sender, EventArgs e)
        {
            // On focus the full path is put back for editing. It is shortened again on Leave.
            var filename = outputTextBox.Tag as string;
            if (filename != null)
            {
                outputTextBox.Text = filename;
            }
        }

        /// <summary>
        /// Gets called when an output textbox leaves.
        /// </summary>
        /// <param name="sender">The textbox the event is comming from.</param>
        /// <param name="e">Event information.</param>
        private void outputTextBox_Leave(object sender, EventArgs e)
        {
            TrimTextBox(outputTextBox);
        }

        /// <summary>
        /// Gets called when a new instrument has been selected.
        /// </summary>
        /// <param name="sender">The combo box which provides the event.</param>
        /// <param name="e">Event information.</param>
        private void instrumentComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var serial = instrumentComboBox.SelectedItem as string;
            // An empty item, or the serial that is already selected, does not mark the control
            // dirty. Clearing the items during SetAvailableInstruments also leaves _serial
            // unchanged this way.
            if (!string.IsNullOrEmpty(serial) && serial != _serial)
            {
                _serial = serial;
                this.Dirty = true;
            }
            // After a choice is made, focus is moved from the combo box to the parent.
            if (this.Parent != null)
            {
                this.Parent.Focus();
            }
        }

        /// <summary>
        /// Gets called when an item of the instrument combo box needs to be drawn.
        /// </summary>
        /// <param name="sender">The combo box which needs to draw.</param>
        /// <param name="e">Event information.</param>
        private void instrumentComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();
            // Index is negative when nothing is selected. In that case the remembered serial is
            // drawn greyed even though it is not in the available list.
            if (e.Index < 0 && !string.IsNullOrEmpty(_serial))
            {
                // The verbose serial is not in the list, but it is still there. Display it greyed.
                using (Brush brush = new SolidBrush(SystemColors.GrayText))
                {
                    var stringFormat = new StringFormat();
                    // Far line alignment draws the text at the bottom of the item bounds.
                    stringFormat.LineAlignment = StringAlignment.Far;
                    e.Graphics.DrawString(_serial, e.Font, brush, e.Bounds, stringFormat);
                }
            }
            else if (e.Index >= 0 && e.Index < instrumentComboBox.Items.Count)
            {
                var color = e.ForeColor;
                // A disabled combo box draws its items greyed while keeping its selection visible.
                if (!instrumentComboBox.Enabled)
                {
                    // The autolab is enabled by control is not (maybe is has been disabled by another combo box instance).
                    color = SystemColors.GrayText;
                }
                using (Brush brush = new SolidBrush(color))
                {
                    var stringFormat = new StringFormat();
                    stringFormat.LineAlignment = StringAlignment.Far;
                    e.Graphics.DrawString(instrumentComboBox.Items[e.Index].ToString(), e.Font, brush, e.Bounds, stringFormat);
                }
            }
        }

        /// <summary>
        /// Gets called when the check state of the group box has changed.
        /// </summary>
        /// <param name="sender">The control providing the event.</param>
        /// <param name="e">Event information.</param>
        private void checkedGroupBox_CheckedChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        /// <summary>
        /// Gets called when the procedure in the procedure textbox has changed.
        /// </summary>
        /// <param name="sender">The control providing the event.</param>
        /// <param name="e">Event information.</param>
        private void procedureTextBox_TextChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        /// <summary>
        /// Gets called when the output in the output textbox has changed.
        /// </summary>
        /// <param name="sender">The control providing the event.</param>
        /// <param name="e">Event information.</param>
        private void outputTextBox_TextChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        /// <summary>
        /// Gets called when the description in the description textbox has changed.
        /// </summary>
        /// <param name="sender">The control providing the event.</param>
        /// <param name="e">Event information.</param>
        private void descriptionTextBox_TextChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        /// <summary>
        /// Diplays the graphical settigns dialog when the Graphical Seetings button is clicked.
        /// </summary>
        /// <param name="sender">The button the event is comming from.</param>
        /// <param name="e">Event information.</param>
        private void plotButton_Click(object sender, EventArgs e)
        {
            // The dialog edits the instrument's PlotSettings object. Changes are applied only on
            // OK, and only then is Dirty set.
            var optionsDialog = GeneralSettingsTableEditorHelper.CreateDialog(_instrument.PlotSettings);
            if (optionsDialog.ShowDialog() == DialogResult.OK)
            {
                GeneralSettingsTableEditorHelper.ApplyGraphicalSettings(_instrument.PlotSettings, optionsDialog);
                Dirty = true;
            }
        }

        /// <summary>
        /// Show a procedure editor window when the edit procedure button is clicked.
        /// </summary>
        /// <param name="sender">The button the event is comming from.</param>
        /// <param name="e">Event information.</param>
        private void procedureEditButton_Click(object sender, EventArgs e)
        {
            ProcedureDescription procedureDescription = null;
            var defaultInstance = TheRenteria.DefaultInstance;
            // The Tag holds the full path when the displayed text has been shortened.
            var procedureFilename = this.procedureTextBox.Tag as string ?? this.procedureTextBox.Text;
            try
            {
                //Check out for the selected instrument and its parameters
                var cursor = this.Cursor;
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    // The selected instrument temporarily becomes the default instance while the
                    // procedure is loaded. If no instance exists for _serial, the current default
                    // stays in use.
                    var instance = TheRenteria.GetInstance(_serial);
                    if (instance != null)
                    {
                        TheRenteria.DefaultInstance = instance;
                    }
                    procedureDescription = ProcedureDescription.Load(procedureFilename,
                                                                     true,
                                                                     MAMeasurementEngine.ConvertMethod,
                                                                     null);
                    ((ExtendedSequence)procedureDescription.ExecCommand).Instrument = _serial;
                    ((ExtendedSequence)procedureDescription.ExecCommand).InstrumentDescription = this.descriptionTextBox.Text;
                }
                catch (ProcedureDescriptionVersionMismatchException)
                {
                    MessageBox.Show(Resources.MAValidation_ProcedureVersionMismatch);
                }
                catch
                {
                    MessageBox.Show(String.Format("There was an error loading file \"{0}\".", procedureFilename),
                                    "Error loading file", MessageBoxButtons.OK, MessageBoxIcon.Error);

                }
                finally
                {
                    // The cursor is restored before the editor form opens, because that form is
                    // modal.
                    this.Cursor = cursor;
                }

                //Now Load the Procegramm Editor for a procedure
                if (procedureDescription != null)
                {
                    ProcedureEditor.ProcedureQuickEditForm procedureEditForm = new ProcedureQuickEditForm(
                        procedureFilename, procedureDescription);
                    procedureEditForm.ShowDialog();
                }
            }
            finally
            {
                // The default instance is restored only after the modal editor closes. The editor
                // therefore runs with the selected instrument as default. The restore also happens
                // if loading or the editor throws.
                TheRenteria.DefaultInstance = defaultInstance;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the list of instruments which can be configured for multi-autolab measurement.
        /// </summary>
        /// <param name="serials">The list of available instruments for multi-autolab measurement.</param>
        public void SetAvailableInstruments(IEnumerable<string> serials)
        {
            instrumentComboBox.Items.Clear();
            foreach (var serial in serials)
            {
                instrumentComboBox.Items.Add(serial);
            }
            // Clear drops the selection, so the remembered serial is reselected only if it is
            // still available. Otherwise the box stays without a selection and shows the serial
            // greyed.
            if (_serial != null && instrumentComboBox.Items.Contains(_serial))
            {
                instrumentComboBox.SelectedItem = _serial;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Update the instrument from the contained controls.
        /// </summary>
        private void UpdateInstrument()
        {
            _instrument.Name = checkedGroupBox.Text;
            _instrument.Description = descriptionTextBox.Text;
            _instrument.SelectedInstrument = _serial;
            // Procedure and Output take the full path from the Tag, and fall back to the typed
            // text when no Tag was stored.
            _instrument.Procedure = procedureTextBox.Tag as string ?? procedureTextBox.Text;
            _instrument.Output = outputTextBox.Tag as string ?? outputTextBox.Text;
            _instrument.Selected = checkedGroupBox.Checked;
            _instrument.UseActiveProcedure = procedureCheckBox.Checked;
            _instrument.StoreInDatabase = outputCheckBox.Checked;
        }

        /// <summary>
        /// Update the contained controls from the current instrument instance.
        /// </summary>
        private void UpdateView()
        {
            checkedGroupBox.Text = _instrument.Name;
            descriptionTextBox.Text = _instrument.Description;
            _serial = _instrument.SelectedInstrument;
            procedureTextBox.Text = _instrument.Procedure;
            outputTextBox.Text = _instrument.Output;
            checkedGroupBox.Checked = _instrument.Selected;
            procedureCheckBox.Checked = _instrument.UseActiveProcedure;
            outputCheckBox.Checked = _instrument.StoreInDatabase;
            // Trimming runs after the raw paths are assigned, because it stores those full paths
            // in the Tag before it shortens the display.
            TrimTextBox(procedureTextBox);
            TrimTextBox(outputTextBox);
            string statusText = Resources.MAInstrumentControl_StatusLabel + " " + EcoConvert.ConvertToString<MAMeasuringState>(_instrument.State);
            statusLabel.Text = statusText;
            // A serial that is not in the current list is not selected. It stays in _serial and is
            // drawn greyed by instrumentComboBox_DrawItem.
            if (_serial != null && instrumentComboBox.Items.Contains(_serial))
            {
                instrumentComboBox.SelectedItem = _serial;
            }
        }

        /// <summary>
        /// Trims a texbox text from beginning to fit into the textbox.
        /// </summary>
        /// <param name="textbox">The textbox to trim.</param>
        private void TrimTextBox(TextBox textbox)
        {
            // Empty text clears the Tag and returns, so no earlier full path stays in place.
            if (string.IsNullOrEmpty(textbox.Text))
            {
                textbox.Tag = null;
                return;
            }
            //Store the current filename in the tag to later restore when focusing the textbox.
            textbox.Tag = textbox.Text;
            try
            {
                string fileName = Path.GetFileName(textbox.Text);
                // Path.GetFileName and Path.GetDirectoryName throw ArgumentException on invalid
                // path characters. The catch below then leaves the text untrimmed.
                string directoryName = Path.GetDirectoryName(textbox.Text);
                if (directoryName == null)
                {
                    return;
                }
                string pathName = directoryName.TrimEnd(Path.DirectorySeparatorChar);
                string trimmedPath = pathName + Path.DirectorySeparatorChar + fileName;
                var g = textbox.CreateGraphics();
                // Each pass cuts one character from the end of the directory part and inserts
                // "..." before the file name, until the text fits the visible width. For example,
                // "C:\Data\Run\a.nox" can become "C:\Data\R...\a.nox". The file name itself is
                // never shortened.
                while (g.MeasureString(trimmedPath, textbox.Font).Width > textbox.DisplayRectangle.Width)
                {
                    // If only one character of the directory is left and the text still does not
                    // fit, the method returns before assigning. The textbox then keeps the full,
                    // untrimmed path.
                    if (pathName.Length == 1)
                    {
                        //A single letter is left. That's enough trimming..
                        return;
                    }
                    //Cut off a letter
                    pathName = pathName.Substring(0, pathName.Length - 1);
                    trimmedPath = pathName + "..." + Path.DirectorySeparatorChar + fileName;
                }
                // This assignment raises TextChanged, so trimming also sets Dirty.
                textbox.Text = trimmedPath;
            }
            catch (ArgumentException)
            {
                //Corrupt path name, just leave the path as is.
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkedGroupBox = new LanvaVan.Utils.Controls.CheckedGroupBox();
            this.settingsPanel = new System.Windows.Forms.Panel();
            this.statusLabel = new System.Windows.Forms.Label();
            this.plotButton = new System.Windows.Forms.Button();
            this.outputCheckBox = new System.Windows.Forms.CheckBox();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.procedureCheckBox = new System.Windows.Forms.CheckBox();
            this.outputBrowseButton = new System.Windows.Forms.Button();
            this.instrumentLabel = new System.Windows.Forms.Label();
            this.outputTextBox = new System.Windows.Forms.TextBox();
            this.procedureBrowseButton = new System.Windows.Forms.Button();
            this.instrumentComboBox = new System.Windows.Forms.ComboBox();
            this.outputLabel = new System.Windows.Forms.Label();
            this.procedureLabel = new System.Windows.Forms.Label();
            this.procedureTextBox = new System.Windows.Forms.TextBox();
            this.procedureEditButton = new System.Windows.Forms.Button();
            this.checkedGroupBox.SuspendLayout();
            this.settingsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkedGroupBox
            // 
            this.checkedGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedGroupBox.Controls.Add(this.settingsPanel);
            this.checkedGroupBox.Location = new System.Drawing.Point(6, 6);
            this.checkedGroupBox.Name = "checkedGroupBox";
            this.checkedGroupBox.Size = new System.Drawing.Size(795, 114);
            this.checkedGroupBox.TabIndex = 0;
            this.checkedGroupBox.Text = "Instrument";
            this.checkedGroupBox.CheckedChanged += new System.EventHandler(this.checkedGroupBox_CheckedChanged);
            // 
            // settingsPanel
            // 
            this.settingsPanel.Controls.Add(this.procedureEditButton);
            this.settingsPanel.Controls.Add(this.statusLabel);
            this.settingsPanel.Controls.Add(this.plotButton);
            this.settingsPanel.Controls.Add(this.outputCheckBox);
            this.settingsPanel.Controls.Add(this.descriptionLabel);
            this.settingsPanel.Controls.Add(this.descriptionTextBox);
            this.settingsPanel.Controls.Add(this.procedureCheckBox);
            this.settingsPanel.Controls.Add(this.outputBrowseButton);
            this.settingsPanel.Controls.Add(this.instrumentLabel);
            this.settingsPanel.Controls.Add(this.outputTextBox);
            this.settingsPanel.Controls.Add(this.procedureBrowseButton);
            this.settingsPanel.Controls.Add(this.instrumentComboBox);
            this.settingsPanel.Controls.Add(this.outputLabel);
            this.settingsPanel.Controls.Add(this.procedureLabel);
            this.settingsPanel.Controls.Add(this.procedureTextBox);
            this.settingsPanel.Location = new System.Drawing.Point(7, 19);
            this.settingsPanel.Name = "settingsPanel";
            this.settingsPanel.Size = new System.Drawing.Size(782, 86);
            this.settingsPanel.TabIndex = 15;
            // 
            // statusLabel
            // 
            this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusLabel.Location = new System.Drawing.Point(657, 52);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(122, 23);
            this.statusLabel.TabIndex = 9;
            this.statusLabel.Text = "Status: Idle";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusLabel.Visible = false;
            // 
            // plotButton
            // 
            this.plotButton.Location = new System.Drawing.Point(660, 13);
            this.plotButton.Name = "plotButton";
            this.plotButton.Size = new System.Drawing.Size(102, 23);
            this.plotButton.TabIndex = 15;
            this.plotButton.Text = "Graphical Settings";
            this.plotButton.UseVisualStyleBackColor = true;
            this.plotButton.Click += new System.EventHandler(this.plotButton_Click);
            // 
            // outputCheckBox
            // 
            this.outputCheckBox.AutoSize = true;
            this.outputCheckBox.Location = new System.Drawing.Point(526, 56);
            this.outputCheckBox.Name = "outputCheckBox";
            this.outputCheckBox.Size = new System.Drawing.Size(109, 17);
            this.outputCheckBox.TabIndex = 14;
            this.outputCheckBox.Text = "Store in database";
            this.outputCheckBox.UseVisualStyleBackColor = true;
            this.outputCheckBox.CheckedChanged += new System.EventHandler(this.outputCheckBox_CheckedChanged);
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new System.Drawing.Point(0, 0);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(63, 13);
            this.descriptionLabel.TabIndex = 12;
            this.descriptionLabel.Text = "Description:";
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.Location = new System.Drawing.Point(3, 15);
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.Size = new System.Drawing.Size(150, 20);
            this.descriptionTextBox.TabIndex = 13;
            this.descriptionTextBox.TextChanged += new System.EventHandler(this.descriptionTextBox_TextChanged);
            // 
            // procedureCheckBox
            // 
            this.procedureCheckBox.AutoSize = true;
            this.procedureCheckBox.Location = new System.Drawing.Point(526, 17);
            this.procedureCheckBox.Name = "procedureCheckBox";
            this.procedureCheckBox.Size = new System.Drawing.Size(128, 17);
            this.procedureCheckBox.TabIndex = 5;
            this.procedureCheckBox.Text = "Use active procedure";
            this.procedureCheckBox.UseVisualStyleBackColor = true;
            this.procedureCheckBox.CheckedChanged += new System.EventHandler(this.procedureCheckBox_CheckedChanged);
            // 
            // outputBrowseButton
            // 
            this.outputBrowseButton.Location = new System.Drawing.Point(364, 52);
            this.outputBrowseButton.Name = "outputBrowseButton";
            this.outputBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.outputBrowseButton.TabIndex = 8;
            this.outputBrowseButton.Text = "Browse";
            this.outputBrowseButton.UseVisualStyleBackColor = true;
            this.outputBrowseButton.Click += new System.EventHandler(this.outputBrowseButton_Click);
            // 
            // instrumentLabel
            // 
            this.instrumentLabel.AutoSize = true;
            this.instrumentLabel.Location = new System.Drawing.Point(0, 38);
            this.instrumentLabel.Name = "instrumentLabel";
            this.instrumentLabel.Size = new System.Drawing.Size(59, 13);
            this.instrumentLabel.TabIndex = 2;
            this.instrumentLabel.Text = "Instrument:";
            // 
            // outputTextBox
            // 
            this.outputTextBox.Location = new System.Drawing.Point(158, 54);
            this.outputTextBox.Name = "outputTextBox";
            this.outputTextBox.Size = new System.Drawing.Size(200, 20);
            this.outputTextBox.TabIndex = 7;
            this.outputTextBox.TextChanged += new System.EventHandler(this.outputTextBox_TextChanged);
            this.outputTextBox.Enter += new System.EventHandler(this.outputTextBox_Enter);
            this.outputTextBox.Leave += new System.EventHandler(this.outputTextBox_Leave);
            // 
            // procedureBrowseButton
            // 
            this.procedureBrowseButton.Location = new System.Drawing.Point(364, 13);
            this.procedureBrowseButton.Name = "procedureBrowseButton";
            this.procedureBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.procedureBrowseButton.TabIndex = 4;
            this.procedureBrowseButton.Text = "Browse";
            this.procedureBrowseButton.UseVisualStyleBackColor = true;
            this.procedureBrowseButton.Click += new System.EventHandler(this.procedureBrowseButton_Click);
            // 
            // instrumentComboBox
            // 
            this.instrumentComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.instrumentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.instrumentComboBox.FormattingEnabled = true;
            this.instrumentComboBox.Location = new System.Drawing.Point(3, 54);
            this.instrumentComboBox.Name = "instrumentComboBox";
            this.instrumentComboBox.Size = new System.Drawing.Size(150, 21);
            this.instrumentComboBox.TabIndex = 0;
            this.instrumentComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.instrumentComboBox_DrawItem);
            this.instrumentComboBox.SelectedIndexChanged += new System.EventHandler(this.instrumentComboBox_SelectedIndexChanged);
            // 
            // outputLabel
            // 
            this.outputLabel.AutoSize = true;
            this.outputLabel.Location = new System.Drawing.Point(155, 38);
            this.outputLabel.Name = "outputLabel";
            this.outputLabel.Size = new System.Drawing.Size(42, 13);
            this.outputLabel.TabIndex = 6;
            this.outputLabel.Text = "Output:";
            // 
            // procedureLabel
            // 
            this.procedureLabel.AutoSize = true;
            this.procedureLabel.Location = new System.Drawing.Point(155, 0);
            this.procedureLabel.Name = "procedureLabel";
            this.procedureLabel.Size = new System.Drawing.Size(59, 13);
            this.procedureLabel.TabIndex = 3;
            this.procedureLabel.Text = "Procedure:";
            // 
            // procedureTextBox
            // 
            this.procedureTextBox.Location = new System.Drawing.Point(158, 15);
            this.procedureTextBox.Name = "procedureTextBox";
            this.procedureTextBox.Size = new System.Drawing.Size(200, 20);
            this.procedureTextBox.TabIndex = 1;
            this.procedureTextBox.TextChanged += new System.EventHandler(this.procedureTextBox_TextChanged);
            this.procedureTextBox.Enter += new System.EventHandler(this.procedureTextBox_Enter);
            this.procedureTextBox.Leave += new System.EventHandler(this.procedureTextBox_Leave);
            // 
            // procedureEditButton
            // 
            this.procedureEditButton.Location = new System.Drawing.Point(445, 13);
            this.procedureEditButton.Name = "procedureEditButton";
            this.procedureEditButton.Size = new System.Drawing.Size(75, 23);
            this.procedureEditButton.TabIndex = 16;
            this.procedureEditButton.Text = "Edit";
            this.procedureEditButton.UseVisualStyleBackColor = true;
            this.procedureEditButton.Click += new System.EventHandler(this.procedureEditButton_Click);
            // 
            // MAInstrumentControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkedGroupBox);
            this.MinimumSize = new System.Drawing.Size(807, 126);
            this.Name = "MAInstrumentControl";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(807, 126);
            this.checkedGroupBox.ResumeLayout(false);
            this.settingsPanel.ResumeLayout(false);
            this.settingsPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private CheckedGroupBox checkedGroupBox;
        private TextBox procedureTextBox;
        private ComboBox instrumentComboBox;
        private Label procedureLabel;
        private Label instrumentLabel;
        private CheckBox procedureCheckBox;
        private Button procedureBrowseButton;
        private Button outputBrowseButton;
        private TextBox outputTextBox;
        private Label outputLabel;
        private Label statusLabel;
        private CheckBox outputCheckBox;
        private TextBox descriptionTextBox;
        private Label descriptionLabel;
        private Panel settingsPanel;
        private Button plotButton;
        private Button procedureEditButton;
    }
}
