/*
 * Edits a frequency scan held in a DataTable. The user enters a frequency range, step type,
 * amplitude, wave type and integration limits, and Add or Replace hands them to
 * FIAScan.GenerateScan, which writes rows into the table shown in the grid. Assigning the
 * DataTable property binds the grid and refills the inputs from the table's ExtendedProperties,
 * falling back to its first and last rows. The RMS checkbox and amplitude unit are mirrored into
 * those properties so they stay with the table. Cell tooltips ask the analyzer found through
 * TheRenteria which frequencies and wave type it will use, or show the amplitude as both TOP and
 * RMS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Maths.Generators;
using LanvaVan.Renteria;

namespace LanvaVan.Renteria
{
    public class frmFIAScan : Form
    {
        private IContainer components;
        private StatusStrip statusStrip;
        private Panel panelOkCancel;
        private Button btnOk;
        private Button btnCancel;
        private Panel panelInput;
        private DataTableGridView dataGrid;
        private Button btnClear;
        private Button btnAdd;
        private Button btnReplace;
        private GroupBox groupFrequencyRange;
        private Label lblHzFirst;
        private Label lblHzLast;
        private Label labelNumberOfFrequencies;
        private Label labelFirstFrequency;
        private Label labelLastFrequency;
        private TextBox tbFirstFrequency;
        private TextBox tbLastFrequency;
        private TextBox tbNumberOfFrequencies;
        private Label labelAmplitudeUnit;
        protected TextBox tbAmplitude;
        private GroupBox groupFrequencyStep;
        private RadioButton radioLogaritmic;
        private RadioButton radioSquareroot;
        private RadioButton radioLinear;
        private GroupBox groupWavetype;
        private RadioButton radioMultiSine15;
        private RadioButton radioMultiSine5;
        private RadioButton radioSine;
        private ToolStripStatusLabel toolStripStatusLabel;
        private NumericUpDown numericUpDown;
        private Label label1;
        private Label labelAmplitude;
        private GroupBox groupAmplitude;
        private CheckBox cbRms;
        private GroupBox groupSettingsCalculation;
        private TextBox tbCminimum;
        private Label labelCminimum;
        private TextBox tbTmaximum;
        private Label labelTmaximum;
        private Label label4;
        private RadioButton radioDecade;
        /// <summary>
        /// Shared by every instance of the dialog and written in FormClosing. StaticSignificants
        /// always seeds the digits box when a table is assigned, while the other two are used only
        /// when the table lacks NumberOfFrequencies or RangeType properties.
        /// </summary>
        private static decimal StaticSignificants = 5m;
        private static RangeGenerator.RangeType StaticRangeType = RangeGenerator.RangeType.Log;
        private static int StaticNoOfFrequencies = 50;

        /// <summary>
        /// The defaults set here (100000 Hz down to 0.1 Hz, 50 points, logarithmic, single sine)
        /// stay only until a non-empty table is assigned through DataTable.
        /// </summary>
        public frmFIAScan()
        {
            InitializeComponent();
            dataGrid.DataError += dataGrid_DataError;
            dataGrid.CellToolTipTextNeeded += dataGrid_CellToolTipTextNeeded;
            tbFirstFrequency.Text = "100000";
            tbLastFrequency.Text = "0.1";
            tbNumberOfFrequencies.Text = "50";
            tbAmplitude.Text = "0.1";
            labelAmplitudeUnit.Text = "";
            radioLogaritmic.Checked = true;
            radioSine.Checked = true;
            tbTmaximum.Text = "0.125";
            tbCminimum.Text = "1";
            dataGrid.Rows.Clear();
        }

        public DataTable DataTable
        {
            get { return dataGrid.Table; }
            // Assigning a table rebinds the grid and then refills the inputs from it, so do it
            // before setting AmplitudeUnit or AmplitudeRms, since both reach into the grid's
            // columns or the table.
            set
            {
                dataGrid.Table = value;
                InitializeDataGridView();
            }
        }

        public string AmplitudeUnit
        {
            get { return labelAmplitudeUnit.Text; }
            set
            {
                // Also renames the grid's Amplitude column header, so a unit of "V" gives
                // "Amplitude (V)". This relies on a column named Amplitude already existing in the
                // grid.
                labelAmplitudeUnit.Text = value;
                dataGrid.Columns["Amplitude"].HeaderText = string.Format("Amplitude ({0})", value);
            }
        }

        public bool AmplitudeRms
        {
            get { return cbRms.Checked; }
            // Changing the checked state fires cbRms_CheckedChanged, which writes into the table's
            // properties. The flag decides whether stored amplitudes are read as RMS or TOP in the
            // tooltips.
            set
            {
                cbRms.Checked = value;
            }
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // The properties are removed too. Otherwise stale FirstFrequency, RangeType and
            // similar entries would override the row values the next time the table is loaded.
            // The AmplitudeRms and AmplitudeUnit entries are restored from the dialog afterwards.
            DataTable.Clear();
            DataTable.ExtendedProperties.Clear();
            DataTable.ExtendedProperties["AmplitudeRms"] = cbRms.Checked;
            DataTable.ExtendedProperties["AmplitudeUnit"] = AmplitudeUnit;
        }

        /// <summary>
        /// Validation runs before the clear, so bad input leaves the existing rows untouched
        /// instead of emptying the table.
        /// </summary>
        private void btnReplace_Click(object sender, EventArgs e)
        {
            if (!ResultsCheck()) return;
            btnClear_Click(sender, e);
            btnAdd_Click(sender, e);
        }

        /// <summary>
        /// Appends to the current rows rather than replacing them. The radio groups map to enums,
        /// with Linear and Sine as the fallbacks when no other button is checked.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (!ResultsCheck()) return;

            // These Convert calls match the ones in ResultsCheck, so they succeed once it has
            // returned true.
            double firstFrequency = Convert.ToDouble(tbFirstFrequency.Text);
            double lastFrequency = Convert.ToDouble(tbLastFrequency.Text);
            int noOfFrequencies = Convert.ToInt32(tbNumberOfFrequencies.Text);
            double amplitude = Convert.ToDouble(tbAmplitude.Text);
            RangeGenerator.RangeType rangeType = RangeGenerator.RangeType.Linear;
            if (radioLogaritmic.Checked) { rangeType = RangeGenerator.RangeType.Log; }
            else if (radioSquareroot.Checked) { rangeType = RangeGenerator.RangeType.Sqrt; }
            else if (radioDecade.Checked) { rangeType = RangeGenerator.RangeType.Decade; }
            Fra2.WaveType waveType = Fra2.WaveType.Sine;
            if (radioMultiSine5.Checked) { waveType = Fra2.WaveType.MultiSine5; }
            else if (radioMultiSine15.Checked) { waveType = Fra2.WaveType.MultiSine15; }
            // The up-down is limited to 2..7 in InitializeComponent, so the Int16 conversion
            // cannot overflow.
            int significantDigits = Convert.ToInt16(numericUpDown.Value);
            double tMax = Convert.ToDouble(tbTmaximum.Text);
            int cMin = Convert.ToInt32(tbCminimum.Text);

            FIAScan.GenerateScan(DataTable, firstFrequency, lastFrequency, noOfFrequencies, rangeType, significantDigits, amplitude, waveType, tMax, cMin, true);
        }

        /// <summary>
        /// Each field is tried separately, so every bad field turns red at once, not just the
        /// first. A field that parses again gets its normal colour back. The integer fields reject
        /// decimals such as "2.5".
        /// </summary>
        private bool ResultsCheck()
        {
            bool allValid = true;
            try { Convert.ToDouble(tbFirstFrequency.Text); tbFirstFrequency.ForeColor = SystemColors.ControlText; }
            catch (Exception) { tbFirstFrequency.ForeColor = Color.Red; allValid = false; }
            try { Convert.ToDouble(tbLastFrequency.Text); tbLastFrequency.ForeColor = SystemColors.ControlText; }
            catch (Exception) { tbLastFrequency.ForeColor = Color.Red; allValid = false; }
            try { Convert.ToInt32(tbNumberOfFrequencies.Text); tbNumberOfFrequencies.ForeColor = SystemColors.ControlText; }
            catch (Exception) { tbNumberOfFrequencies.ForeColor = Color.Red; allValid = false; }
            try { Convert.ToDouble(tbAmplitude.Text); tbAmplitude.ForeColor = SystemColors.ControlText; }
            catch (Exception) { tbAmplitude.ForeColor = Color.Red; allValid = false; }
            try { Convert.ToDouble(tbTmaximum.Text); tbTmaximum.ForeColor = SystemColors.ControlText; }
            catch (Exception) { tbTmaximum.ForeColor = Color.Red; allValid = false; }
            try { Convert.ToInt32(tbCminimum.Text); tbCminimum.ForeColor = SystemColors.ControlText; }
            catch (Exception) { tbCminimum.ForeColor = Color.Red; allValid = false; }
            return allValid;
        }

        /// <summary>
        /// Each input prefers the matching ExtendedProperties entry and falls back to row data: the
        /// first and last frequency come from the first and last rows, the amplitude and
        /// integration settings from the first row. For example, rows at 1000, 100 and 10 Hz with
        /// no properties give 1000 and 10 in the range boxes. The count then falls back to
        /// StaticNoOfFrequencies, not to the row count of 3.
        /// </summary>
        private void InitializeDataGridView()
        {
            numericUpDown.Value = StaticSignificants;
            // An empty table leaves the constructor defaults, or values from an earlier load, in
            // the inputs.
            if (DataTable.Rows.Count > 0)
            {
                double first = Convert.ToDouble(DataTable.ExtendedProperties["FirstFrequency"] ?? DataTable.Rows[0]["Frequency"]);
                // The {0,-5} format left-aligns into five characters, so 0.1 becomes "0.1"
                // followed by two spaces.
                tbFirstFrequency.Text = string.Format("{0,-5}", first);
                double last = Convert.ToDouble(DataTable.ExtendedProperties["LastFrequency"] ?? DataTable.Rows[DataTable.Rows.Count - 1]["Frequency"]);
                tbLastFrequency.Text = string.Format("{0,-5}", last);
                int noOfFrequencies = Convert.ToInt32(DataTable.ExtendedProperties["NumberOfFrequencies"] ?? StaticNoOfFrequencies);
                tbNumberOfFrequencies.Text = noOfFrequencies.ToString();
                RangeGenerator.RangeType range = StaticRangeType;
                if (DataTable.ExtendedProperties.ContainsKey("RangeType"))
                {
                    // The property is parsed through ToString, so both a stored enum value and its
                    // name as a string are accepted.
                    range = (RangeGenerator.RangeType)Enum.Parse(typeof(RangeGenerator.RangeType), DataTable.ExtendedProperties["RangeType"].ToString());
                }
                // Exactly one step radio ends up checked for any of the four range types.
                radioLogaritmic.Checked = range == RangeGenerator.RangeType.Log;
                radioSquareroot.Checked = range == RangeGenerator.RangeType.Sqrt;
                radioLinear.Checked = range == RangeGenerator.RangeType.Linear;
                radioDecade.Checked = range == RangeGenerator.RangeType.Decade;
                double amplitude = Convert.ToDouble(DataTable.ExtendedProperties["Amplitude"] ?? DataTable.Rows[0]["Amplitude"]);
                tbAmplitude.Text = string.Format("{0,-5}", amplitude);
                // Unlike the other inputs, the wave type is always read from row 0 first and the
                // property only overrides it afterwards. That cell must therefore hold a value
                // castable to Fra2.WaveType.
                Fra2.WaveType waveType = (Fra2.WaveType)DataTable.Rows[0]["Wavetype"];
                if (DataTable.ExtendedProperties.ContainsKey("WaveType"))
                {
                    waveType = (Fra2.WaveType)Enum.Parse(typeof(Fra2.WaveType), DataTable.ExtendedProperties["WaveType"].ToString());
                }
                radioSine.Checked = waveType == Fra2.WaveType.Sine;
                radioMultiSine5.Checked = waveType == Fra2.WaveType.MultiSine5;
                radioMultiSine15.Checked = waveType == Fra2.WaveType.MultiSine15;
                double tMax = Convert.ToDouble(DataTable.ExtendedProperties["MaxIntegrationTime"] ?? DataTable.Rows[0]["IntegrationTime"]);
                tbTmaximum.Text = string.Format("{0,-5}", tMax);
                int cMin = Convert.ToInt32(DataTable.ExtendedProperties["MinIntegrationCycles"] ?? DataTable.Rows[0]["IntegrationCycles"]);
                tbCminimum.Text = cMin.ToString();
            }
            // Limits the wave-type cell choices to the three supported types. This runs for empty
            // tables too.
            DataGridViewComboBoxColumn comboBox = dataGrid.Columns["Wavetype"] as DataGridViewComboBoxColumn;
            comboBox.DataSource = new Fra2.WaveType[] { Fra2.WaveType.MultiSine15, Fra2.WaveType.MultiSine5, Fra2.WaveType.Sine };
            dataGrid.Columns["Frequency"].HeaderText = "Frequency (Hz)";
        }

        private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            //Needed, no user feedback (just preventing an error from popping up).
        }

        /// <summary>
        /// Tooltip text is built only when an analyzer is available. Column indices 0 and 1 are
        /// taken to be Frequency and Amplitude.
        /// </summary>
        private void dataGrid_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (e.RowIndex < 0)
            {//header
                return;
            }
            // Rows with missing cells are skipped because the casts below would throw on DBNull.
            if (DataTable.Rows[e.RowIndex]["Frequency"] is DBNull || DataTable.Rows[e.RowIndex]["Wavetype"] is DBNull)
            {
                return;
            }
            int significantDigits = Convert.ToInt16(numericUpDown.Value);
            double Frequency = (double)DataTable.Rows[e.RowIndex]["Frequency"];
            Fra2.WaveType wavetype = (Fra2.WaveType)DataTable.Rows[e.RowIndex]["Wavetype"];
            if (TheRenteria.DefaultInstance != null)
            {
                HImpedanceAnalyzer fia = TheRenteria.DefaultInstance.FindFIA() as HImpedanceAnalyzer;
                if (fia != null)
                {
                    if (e.ColumnIndex == 0)
                    {//frequency column
                        // The wave type shown is the one the analyzer returns for this frequency
                        // and cell value, not the raw cell value.
                        wavetype = fia.GetWaveType(Frequency, wavetype);
                        IList<double> frequencies = fia.GetFrequenciesOfInterest(Frequency, wavetype);
                        WaveTypeTypeConverter converter = new WaveTypeTypeConverter();
                        e.ToolTipText = string.Format("{0}Hz ({1})", Round.RoundSignificant(Frequency, significantDigits), converter.ConvertToString(wavetype));
                        // Each line holds one frequency, rounded to the digit count chosen in the
                        // up-down box.
                        for (int i = 1; i < frequencies.Count; i++)
                        {//first one already added manually
                            e.ToolTipText += string.Format("\r\n{0}Hz", Round.RoundSignificant(frequencies[i], significantDigits));
                        }
                    }
                    if (e.ColumnIndex == 1)
                    {//amplitude column
                        if (DataTable.Rows[e.RowIndex]["Amplitude"] is DBNull)
                        {
                            return;
                        }
                        wavetype = fia.GetWaveType(Frequency, wavetype);
                        double amplitude = (double)DataTable.Rows[e.RowIndex]["Amplitude"];
                        // When RMS is ticked, the stored value is RMS and only TOP is computed;
                        // otherwise the reverse. For example, RMS 0.1 with MultiSine5 gives TOP
                        // 0.1 / 0.483821 ≈ 0.2067.
                        double amplitudeTop = AmplitudeRms ? Rms2Top(amplitude, wavetype) : amplitude;
                        double amplitudeRms = AmplitudeRms ? amplitude : Top2Rms(amplitude, wavetype);
                        e.ToolTipText = string.Format("{0} {1}(TOP), {2} {1}(RMS)", Round.RoundSignificant(amplitudeTop, significantDigits), AmplitudeUnit, Round.RoundSignificant(amplitudeRms, significantDigits));
                    }
                }
            }
        }

        /// <summary>
        /// Divides by a per-wave-type factor, and Top2Rms multiplies by the same factors, so
        /// converting one way and back returns the input. Any other wave type throws.
        /// </summary>
        private double Rms2Top(double amplitude, Fra2.WaveType wavetype)
        {
            double amplitudeTop = amplitude;
            switch (wavetype)
            {
                case Fra2.WaveType.Sine: amplitudeTop /= SignalGenerator.EffectiveValueFactor_Sine; break;
                case Fra2.WaveType.MultiSine5: amplitudeTop /= 0.483821; break;
                case Fra2.WaveType.MultiSine15: amplitudeTop /= 0.350825; break;
                default: throw new Exception("Unsupported wavetype in RMS/TOP conversion");
            }
            return amplitudeTop;
        }

        private double Top2Rms(double amplitude, Fra2.WaveType wavetype)
        {
            double amplitudeRms = amplitude;
            switch (wavetype)
            {
                case Fra2.WaveType.Sine: amplitudeRms *= SignalGenerator.EffectiveValueFactor_Sine; break;
                case Fra2.WaveType.MultiSine5: amplitudeRms *= 0.483821; break;
                case Fra2.WaveType.MultiSine15: amplitudeRms *= 0.350825; break;
                default: throw new Exception("Unsupported wavetype in TOP/RMS conversion");
            }
            return amplitudeRms;
        }

        /// <summary>
        /// Keeps the table's AmplitudeRms property in step with the checkbox, so the setting is
        /// stored with the scan.
        /// </summary>
        private void cbRms_CheckedChanged(object sender, EventArgs e)
        {
            DataTable.ExtendedProperties["AmplitudeRms"] = cbRms.Checked;
        }

        /// <summary>
        /// Runs whichever way the dialog is closed, OK or Cancel alike, so the next instance starts
        /// from these values either way.
        /// </summary>
        private void frmFIAScan_FormClosing(object sender, FormClosingEventArgs e)
        {
            //save settings
            StaticSignificants = numericUpDown.Value;
            if (radioLogaritmic.Checked) { StaticRangeType = RangeGenerator.RangeType.Log; }
            if (radioSquareroot.Checked) { StaticRangeType = RangeGenerator.RangeType.Sqrt; }
            if (radioLinear.Checked) { StaticRangeType = RangeGenerator.RangeType.Linear; }
            if (radioDecade.Checked) { StaticRangeType = RangeGenerator.RangeType.Decade; }
            // This value is only used again when a loaded table lacks a NumberOfFrequencies
            // property.
            int.TryParse(tbNumberOfFrequencies.Text, out StaticNoOfFrequencies);
        }

        /// <summary>
        /// In decade mode the count box is read as points per decade. Only the label changes here,
        /// and the number itself goes to GenerateScan as typed.
        /// </summary>
        private void radioDecade_CheckedChanged(object sender, EventArgs e)
        {
            if (radioDecade.Checked)
            {
                labelNumberOfFrequencies.Text = "Number of frequencies per decade";
            }
            else
            {
                labelNumberOfFrequencies.Text = "Number of frequencies";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Fill-docked grid is added to Controls before the top and bottom panels, so the
        /// panels take their edges first and the grid fills the space between them. The up-down
        /// allows 2 to 7 digits and starts at 5. The cbRms, radioDecade, button and FormClosing
        /// handlers are wired here, while the grid's DataError and tooltip handlers are wired in
        /// the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle alternatingStyle = new DataGridViewCellStyle();
            this.statusStrip = new StatusStrip();
            this.toolStripStatusLabel = new ToolStripStatusLabel();
            this.panelOkCancel = new Panel();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.panelInput = new Panel();
            this.groupSettingsCalculation = new GroupBox();
            this.label4 = new Label();
            this.tbCminimum = new TextBox();
            this.labelCminimum = new Label();
            this.tbTmaximum = new TextBox();
            this.labelTmaximum = new Label();
            this.groupAmplitude = new GroupBox();
            this.cbRms = new CheckBox();
            this.labelAmplitudeUnit = new Label();
            this.labelAmplitude = new Label();
            this.tbAmplitude = new TextBox();
            this.groupWavetype = new GroupBox();
            this.radioMultiSine15 = new RadioButton();
            this.radioMultiSine5 = new RadioButton();
            this.radioSine = new RadioButton();
            this.groupFrequencyStep = new GroupBox();
            this.radioLogaritmic = new RadioButton();
            this.radioSquareroot = new RadioButton();
            this.radioLinear = new RadioButton();
            this.groupFrequencyRange = new GroupBox();
            this.label1 = new Label();
            this.lblHzFirst = new Label();
            this.numericUpDown = new NumericUpDown();
            this.lblHzLast = new Label();
            this.labelNumberOfFrequencies = new Label();
            this.labelFirstFrequency = new Label();
            this.labelLastFrequency = new Label();
            this.tbFirstFrequency = new TextBox();
            this.tbLastFrequency = new TextBox();
            this.tbNumberOfFrequencies = new TextBox();
            this.btnClear = new Button();
            this.btnAdd = new Button();
            this.btnReplace = new Button();
            this.radioDecade = new RadioButton();
            this.dataGrid = new DataTableGridView();
            this.statusStrip.SuspendLayout();
            this.panelOkCancel.SuspendLayout();
            this.panelInput.SuspendLayout();
            this.groupSettingsCalculation.SuspendLayout();
            this.groupAmplitude.SuspendLayout();
            this.groupWavetype.SuspendLayout();
            this.groupFrequencyStep.SuspendLayout();
            this.groupFrequencyRange.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDown)).BeginInit();
            ((ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.toolStripStatusLabel });
            this.statusStrip.Location = new Point(0, 484);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Padding = new Padding(1, 0, 16, 0);
            this.statusStrip.Size = new Size(652, 22);
            this.statusStrip.TabIndex = 3;
            this.statusStrip.Text = "statusStrip";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new Size(0, 17);
            // 
            // panelOkCancel
            // 
            this.panelOkCancel.Controls.Add(this.btnOk);
            this.panelOkCancel.Controls.Add(this.btnCancel);
            this.panelOkCancel.Dock = DockStyle.Bottom;
            this.panelOkCancel.Location = new Point(0, 446);
            this.panelOkCancel.Name = "panelOkCancel";
            this.panelOkCancel.Size = new Size(652, 38);
            this.panelOkCancel.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(459, 6);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(87, 25);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(552, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(87, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // panelInput
            // 
            this.panelInput.Controls.Add(this.groupSettingsCalculation);
            this.panelInput.Controls.Add(this.groupAmplitude);
            this.panelInput.Controls.Add(this.groupWavetype);
            this.panelInput.Controls.Add(this.groupFrequencyStep);
            this.panelInput.Controls.Add(this.groupFrequencyRange);
            this.panelInput.Controls.Add(this.btnClear);
            this.panelInput.Controls.Add(this.btnAdd);
            this.panelInput.Controls.Add(this.btnReplace);
            this.panelInput.Dock = DockStyle.Top;
            this.panelInput.Location = new Point(0, 0);
            this.panelInput.Name = "panelInput";
            this.panelInput.Size = new Size(652, 269);
            this.panelInput.TabIndex = 0;
            // 
            // groupSettingsCalculation
            // 
            this.groupSettingsCalculation.Controls.Add(this.label4);
            this.groupSettingsCalculation.Controls.Add(this.tbCminimum);
            this.groupSettingsCalculation.Controls.Add(this.labelCminimum);
            this.groupSettingsCalculation.Controls.Add(this.tbTmaximum);
            this.groupSettingsCalculation.Controls.Add(this.labelTmaximum);
            this.groupSettingsCalculation.Location = new Point(327, 13);
            this.groupSettingsCalculation.Name = "groupSettingsCalculation";
            this.groupSettingsCalculation.Size = new Size(307, 84);
            this.groupSettingsCalculation.TabIndex = 8;
            this.groupSettingsCalculation.TabStop = false;
            this.groupSettingsCalculation.Text = "Integration time calculation";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(278, 23);
            this.label4.Name = "label4";
            this.label4.Size = new Size(12, 13);
            this.label4.TabIndex = 23;
            this.label4.Text = "s";
            // 
            // tbCminimum
            // 
            this.tbCminimum.Location = new Point(188, 48);
            this.tbCminimum.Name = "tbCminimum";
            this.tbCminimum.Size = new Size(84, 20);
            this.tbCminimum.TabIndex = 11;
            // 
            // labelCminimum
            // 
            this.labelCminimum.AutoSize = true;
            this.labelCminimum.Location = new Point(7, 52);
            this.labelCminimum.Name = "labelCminimum";
            this.labelCminimum.Size = new Size(139, 13);
            this.labelCminimum.TabIndex = 10;
            this.labelCminimum.Text = "Integration cycles (minimum)";
            // 
            // tbTmaximum
            // 
            this.tbTmaximum.Location = new Point(188, 20);
            this.tbTmaximum.Name = "tbTmaximum";
            this.tbTmaximum.Size = new Size(84, 20);
            this.tbTmaximum.TabIndex = 9;
            // 
            // labelTmaximum
            // 
            this.labelTmaximum.AutoSize = true;
            this.labelTmaximum.Location = new Point(7, 24);
            this.labelTmaximum.Name = "labelTmaximum";
            this.labelTmaximum.Size = new Size(131, 13);
            this.labelTmaximum.TabIndex = 8;
            this.labelTmaximum.Text = "Integration time (maximum)";
            // 
            // groupAmplitude
            // 
            this.groupAmplitude.Controls.Add(this.cbRms);
            this.groupAmplitude.Controls.Add(this.labelAmplitudeUnit);
            this.groupAmplitude.Controls.Add(this.labelAmplitude);
            this.groupAmplitude.Controls.Add(this.tbAmplitude);
            this.groupAmplitude.Location = new Point(14, 155);
            this.groupAmplitude.Name = "groupAmplitude";
            this.groupAmplitude.Size = new Size(307, 72);
            this.groupAmplitude.TabIndex = 7;
            this.groupAmplitude.TabStop = false;
            this.groupAmplitude.Text = "Amplitude";
            // 
            // cbRms
            // 
            this.cbRms.AutoSize = true;
            this.cbRms.Location = new Point(188, 45);
            this.cbRms.Name = "cbRms";
            this.cbRms.Size = new Size(50, 17);
            this.cbRms.TabIndex = 11;
            this.cbRms.Text = "RMS";
            this.cbRms.UseVisualStyleBackColor = true;
            this.cbRms.CheckedChanged += new EventHandler(this.cbRms_CheckedChanged);
            // 
            // labelAmplitudeUnit
            // 
            this.labelAmplitudeUnit.AutoSize = true;
            this.labelAmplitudeUnit.Location = new Point(280, 24);
            this.labelAmplitudeUnit.Name = "labelAmplitudeUnit";
            this.labelAmplitudeUnit.Size = new Size(26, 13);
            this.labelAmplitudeUnit.TabIndex = 1;
            this.labelAmplitudeUnit.Text = "Unit";
            // 
            // labelAmplitude
            // 
            this.labelAmplitude.AutoSize = true;
            this.labelAmplitude.Location = new Point(7, 24);
            this.labelAmplitude.Name = "labelAmplitude";
            this.labelAmplitude.Size = new Size(53, 13);
            this.labelAmplitude.TabIndex = 10;
            this.labelAmplitude.Text = "Amplitude";
            // 
            // tbAmplitude
            // 
            this.tbAmplitude.Location = new Point(188, 19);
            this.tbAmplitude.Name = "tbAmplitude";
            this.tbAmplitude.Size = new Size(84, 20);
            this.tbAmplitude.TabIndex = 0;
            // 
            // groupWavetype
            // 
            this.groupWavetype.Controls.Add(this.radioMultiSine15);
            this.groupWavetype.Controls.Add(this.radioMultiSine5);
            this.groupWavetype.Controls.Add(this.radioSine);
            this.groupWavetype.Location = new Point(502, 103);
            this.groupWavetype.Name = "groupWavetype";
            this.groupWavetype.Size = new Size(132, 124);
            this.groupWavetype.TabIndex = 3;
            this.groupWavetype.TabStop = false;
            this.groupWavetype.Text = "Wave type";
            // 
            // radioMultiSine15
            // 
            this.radioMultiSine15.AutoSize = true;
            this.radioMultiSine15.Location = new Point(6, 65);
            this.radioMultiSine15.Name = "radioMultiSine15";
            this.radioMultiSine15.Size = new Size(64, 17);
            this.radioMultiSine15.TabIndex = 2;
            this.radioMultiSine15.Text = "15 sines";
            // 
            // radioMultiSine5
            // 
            this.radioMultiSine5.AutoSize = true;
            this.radioMultiSine5.Location = new Point(6, 42);
            this.radioMultiSine5.Name = "radioMultiSine5";
            this.radioMultiSine5.Size = new Size(58, 17);
            this.radioMultiSine5.TabIndex = 1;
            this.radioMultiSine5.Text = "5 sines";
            // 
            // radioSine
            // 
            this.radioSine.AutoSize = true;
            this.radioSine.Checked = true;
            this.radioSine.Location = new Point(6, 19);
            this.radioSine.Name = "radioSine";
            this.radioSine.Size = new Size(76, 17);
            this.radioSine.TabIndex = 0;
            this.radioSine.TabStop = true;
            this.radioSine.Text = "Single sine";
            // 
            // groupFrequencyStep
            // 
            this.groupFrequencyStep.Controls.Add(this.radioDecade);
            this.groupFrequencyStep.Controls.Add(this.radioLogaritmic);
            this.groupFrequencyStep.Controls.Add(this.radioSquareroot);
            this.groupFrequencyStep.Controls.Add(this.radioLinear);
            this.groupFrequencyStep.Location = new Point(327, 103);
            this.groupFrequencyStep.Name = "groupFrequencyStep";
            this.groupFrequencyStep.Size = new Size(169, 124);
            this.groupFrequencyStep.TabIndex = 2;
            this.groupFrequencyStep.TabStop = false;
            this.groupFrequencyStep.Text = "Frequency step";
            // 
            // radioLogaritmic
            // 
            this.radioLogaritmic.AutoSize = true;
            this.radioLogaritmic.Checked = true;
            this.radioLogaritmic.Location = new Point(9, 42);
            this.radioLogaritmic.Name = "radioLogaritmic";
            this.radioLogaritmic.Size = new Size(79, 17);
            this.radioLogaritmic.TabIndex = 1;
            this.radioLogaritmic.TabStop = true;
            this.radioLogaritmic.Text = "Logarithmic";
            // 
            // radioSquareroot
            // 
            this.radioSquareroot.AutoSize = true;
            this.radioSquareroot.Location = new Point(9, 65);
            this.radioSquareroot.Name = "radioSquareroot";
            this.radioSquareroot.Size = new Size(80, 17);
            this.radioSquareroot.TabIndex = 2;
            this.radioSquareroot.Text = "Square root";
            // 
            // radioLinear
            // 
            this.radioLinear.AutoSize = true;
            this.radioLinear.Location = new Point(10, 19);
            this.radioLinear.Name = "radioLinear";
            this.radioLinear.Size = new Size(54, 17);
            this.radioLinear.TabIndex = 0;
            this.radioLinear.Text = "Linear";
            // 
            // groupFrequencyRange
            // 
            this.groupFrequencyRange.Controls.Add(this.label1);
            this.groupFrequencyRange.Controls.Add(this.lblHzFirst);
            this.groupFrequencyRange.Controls.Add(this.numericUpDown);
            this.groupFrequencyRange.Controls.Add(this.lblHzLast);
            this.groupFrequencyRange.Controls.Add(this.labelNumberOfFrequencies);
            this.groupFrequencyRange.Controls.Add(this.labelFirstFrequency);
            this.groupFrequencyRange.Controls.Add(this.labelLastFrequency);
            this.groupFrequencyRange.Controls.Add(this.tbFirstFrequency);
            this.groupFrequencyRange.Controls.Add(this.tbLastFrequency);
            this.groupFrequencyRange.Controls.Add(this.tbNumberOfFrequencies);
            this.groupFrequencyRange.Location = new Point(14, 13);
            this.groupFrequencyRange.Name = "groupFrequencyRange";
            this.groupFrequencyRange.Size = new Size(307, 136);
            this.groupFrequencyRange.TabIndex = 0;
            this.groupFrequencyRange.TabStop = false;
            this.groupFrequencyRange.Text = "Frequency range";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(7, 107);
            this.label1.Name = "label1";
            this.label1.Size = new Size(83, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Significant digits";
            // 
            // lblHzFirst
            // 
            this.lblHzFirst.AutoSize = true;
            this.lblHzFirst.Location = new Point(278, 23);
            this.lblHzFirst.Name = "lblHzFirst";
            this.lblHzFirst.Size = new Size(20, 13);
            this.lblHzFirst.TabIndex = 2;
            this.lblHzFirst.Text = "Hz";
            // 
            // numericUpDown
            // 
            this.numericUpDown.Location = new Point(188, 104);
            this.numericUpDown.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.numericUpDown.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDown.Name = "numericUpDown";
            this.numericUpDown.Size = new Size(38, 20);
            this.numericUpDown.TabIndex = 8;
            this.numericUpDown.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // lblHzLast
            // 
            this.lblHzLast.AutoSize = true;
            this.lblHzLast.Location = new Point(278, 51);
            this.lblHzLast.Name = "lblHzLast";
            this.lblHzLast.Size = new Size(20, 13);
            this.lblHzLast.TabIndex = 5;
            this.lblHzLast.Text = "Hz";
            // 
            // labelNumberOfFrequencies
            // 
            this.labelNumberOfFrequencies.AutoSize = true;
            this.labelNumberOfFrequencies.Location = new Point(7, 80);
            this.labelNumberOfFrequencies.Name = "labelNumberOfFrequencies";
            this.labelNumberOfFrequencies.Size = new Size(114, 13);
            this.labelNumberOfFrequencies.TabIndex = 6;
            this.labelNumberOfFrequencies.Text = "Number of frequencies";
            // 
            // labelFirstFrequency
            // 
            this.labelFirstFrequency.AutoSize = true;
            this.labelFirstFrequency.Location = new Point(7, 24);
            this.labelFirstFrequency.Name = "labelFirstFrequency";
            this.labelFirstFrequency.Size = new Size(113, 13);
            this.labelFirstFrequency.TabIndex = 0;
            this.labelFirstFrequency.Text = "First applied frequency";
            // 
            // labelLastFrequency
            // 
            this.labelLastFrequency.AutoSize = true;
            this.labelLastFrequency.Location = new Point(7, 52);
            this.labelLastFrequency.Name = "labelLastFrequency";
            this.labelLastFrequency.Size = new Size(114, 13);
            this.labelLastFrequency.TabIndex = 3;
            this.labelLastFrequency.Text = "Last applied frequency";
            // 
            // tbFirstFrequency
            // 
            this.tbFirstFrequency.Location = new Point(188, 20);
            this.tbFirstFrequency.Name = "tbFirstFrequency";
            this.tbFirstFrequency.Size = new Size(84, 20);
            this.tbFirstFrequency.TabIndex = 1;
            // 
            // tbLastFrequency
            // 
            this.tbLastFrequency.Location = new Point(188, 48);
            this.tbLastFrequency.Name = "tbLastFrequency";
            this.tbLastFrequency.Size = new Size(84, 20);
            this.tbLastFrequency.TabIndex = 4;
            // 
            // tbNumberOfFrequencies
            // 
            this.tbNumberOfFrequencies.Location = new Point(188, 76);
            this.tbNumberOfFrequencies.Name = "tbNumberOfFrequencies";
            this.tbNumberOfFrequencies.Size = new Size(84, 20);
            this.tbNumberOfFrequencies.TabIndex = 7;
            // 
            // btnClear
            // 
            this.btnClear.Location = new Point(198, 233);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(87, 25);
            this.btnClear.TabIndex = 6;
            this.btnClear.Text = "C&lear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new Point(105, 233);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(87, 25);
            this.btnAdd.TabIndex = 5;
            this.btnAdd.Text = "&Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnReplace
            // 
            this.btnReplace.Location = new Point(12, 233);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new Size(87, 25);
            this.btnReplace.TabIndex = 4;
            this.btnReplace.Text = "&Replace";
            this.btnReplace.UseVisualStyleBackColor = true;
            this.btnReplace.Click += new EventHandler(this.btnReplace_Click);
            // 
            // radioDecade
            // 
            this.radioDecade.AutoSize = true;
            this.radioDecade.Location = new Point(9, 88);
            this.radioDecade.Name = "radioDecade";
            this.radioDecade.Size = new Size(140, 17);
            this.radioDecade.TabIndex = 3;
            this.radioDecade.Text = "Frequencies per decade";
            this.radioDecade.CheckedChanged += new EventHandler(this.radioDecade_CheckedChanged);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            alternatingStyle.BackColor = Color.FromArgb(255, 255, 250);
            this.dataGrid.AlternatingRowsDefaultCellStyle = alternatingStyle;
            this.dataGrid.Dock = DockStyle.Fill;
            this.dataGrid.Location = new Point(0, 269);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.Size = new Size(652, 177);
            this.dataGrid.TabIndex = 1;
            this.dataGrid.Table = null;
            // 
            // frmFIAScan
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(652, 506);
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.panelInput);
            this.Controls.Add(this.panelOkCancel);
            this.Controls.Add(this.statusStrip);
            this.MinimumSize = new Size(660, 540);
            this.Name = "frmFIAScan";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FRA frequency scan editor";
            this.FormClosing += new FormClosingEventHandler(this.frmFIAScan_FormClosing);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.panelOkCancel.ResumeLayout(false);
            this.panelInput.ResumeLayout(false);
            this.groupSettingsCalculation.ResumeLayout(false);
            this.groupSettingsCalculation.PerformLayout();
            this.groupAmplitude.ResumeLayout(false);
            this.groupAmplitude.PerformLayout();
            this.groupWavetype.ResumeLayout(false);
            this.groupWavetype.PerformLayout();
            this.groupFrequencyStep.ResumeLayout(false);
            this.groupFrequencyStep.PerformLayout();
            this.groupFrequencyRange.ResumeLayout(false);
            this.groupFrequencyRange.PerformLayout();
            ((ISupportInitialize)(this.numericUpDown)).EndInit();
            ((ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
