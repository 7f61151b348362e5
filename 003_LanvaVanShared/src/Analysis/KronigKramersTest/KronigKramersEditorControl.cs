/*
 * Shows and edits the settings of the command passed to the constructor, read as a
 * KronigKramersCommand: whether a default circuit count is used, the circuit count, test type,
 * frequency-per-decade extension, test data and number of significant digits. Initialize copies
 * the command's values into the controls while SuspendEvents is set, so the change events those
 * assignments fire do not write back. value_Changed runs on Leave, SelectedIndexChanged and
 * CheckedChanged, writes each differing control value to the command, and raises one value-changed
 * event if any field changed. ValueChanged calls Initialize again, so changes reported to the
 * control refresh the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils;

namespace LanvaVan.Shared.Analysis.KronigKramersTest
{
    public class KronigKramersEditorControl : AnalysisEditorUserControl
    {
        private IContainer components;
        private TextBox textBoxNrOfCircuits;
        private Panel panel1;
        private Label labelNrOfCircuits;
        private ComboBox comboBoxTestType;
        private Label labelTestType;
        private TextBox textBoxFrequencyPerDecade;
        private Label labelFrequencyPerDecade;
        private ComboBox comboBoxTestData;
        private Label labelTestData;
        private Label labelSigDigits;
        private TextBox textBoxSigDigits;
        private CheckBox checkBoxUseNrOfFreqs;
        private Label labelUseNrOfFreqs;

        /// <summary>
        /// InitializeComponent must run first because InitializeComponentCustom fills and wires the
        /// controls it creates.
        /// </summary>
        public KronigKramersEditorControl(IExecCommand command)
            : base(command)
        {
            InitializeComponent();
            InitializeComponentCustom();

            this.textBoxSigDigits.Leave += new EventHandler(this.value_Changed);
            this.textBoxSigDigits.KeyUp += new KeyEventHandler(this.textBoxSigDigits_KeyUp);
        }

        /// <summary>
        /// Clamps the digit count to at least 1 on each key release, e.g. "0", "-3" or "abc" all
        /// become "1", since a failed or overflowing conversion leaves iValue at 0; empty text is
        /// left alone so the user can clear the box and retype.
        /// </summary>
        private void textBoxSigDigits_KeyUp(object sender, KeyEventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxSigDigits.Text))
                return;

            int iValue = 0;

            try
            {
                iValue = Convert.ToInt32(textBoxSigDigits.Text);
            }
            catch
            { }
            if (iValue < 1)
            {
                iValue = 1;
                textBoxSigDigits.Text = "1";
            }
        }

        /// <summary>
        /// Yields null when Command is some other type, and every member below dereferences it.
        /// </summary>
        private KronigKramersCommand KronigKramersCommand
        {
            get { return this.Command as KronigKramersCommand; }
        }

        public override void ValueChanged(LanvaVan.Utils.ValueChangeEventArgs args)
        {
            this.Initialize();
        }

        /// <summary>
        /// The combo boxes hold the enum values themselves, so Initialize finds the selection with
        /// Items.IndexOf and value_Changed casts the selected item back to the enum; test data
        /// offers only Impedance.
        /// </summary>
        private void InitializeComponentCustom()
        {
            comboBoxTestType.SuspendLayout();
            comboBoxTestType.Items.Clear();
            comboBoxTestType.Items.Add(
                KronigKramersCommand.EnumTestType.Complex);
            comboBoxTestType.Items.Add(
                KronigKramersCommand.EnumTestType.Real);
            comboBoxTestType.Items.Add(
                KronigKramersCommand.EnumTestType.Imaginary);
            comboBoxTestType.ResumeLayout();

            comboBoxTestData.SuspendLayout();
            comboBoxTestData.Items.Clear();
            comboBoxTestData.Items.Add(
                KronigKramersCommand.EnumTestOn.Impedance);
            comboBoxTestData.ResumeLayout();

            textBoxNrOfCircuits.Leave += new EventHandler(this.value_Changed);
            comboBoxTestType.SelectedIndexChanged += new EventHandler(this.value_Changed);
            textBoxFrequencyPerDecade.Leave += new EventHandler(this.value_Changed);
            comboBoxTestData.SelectedIndexChanged += new EventHandler(this.value_Changed);
            checkBoxUseNrOfFreqs.CheckedChanged += new EventHandler(this.value_Changed);
        }

        /// <summary>
        /// Setting Text, Checked and SelectedIndex raises the events wired to value_Changed, which
        /// returns early while SuspendEvents is true.
        /// </summary>
        public override void Initialize()
        {
            this.SuspendEvents = true;

            this.textBoxSigDigits.Text =
                this.KronigKramersCommand.NrOfSignificants.ToString();
            this.checkBoxUseNrOfFreqs.Checked =
                this.KronigKramersCommand.UseDefaultNumberOfCircuits;
            // The circuit box is editable only when the default count is not used.
            this.textBoxNrOfCircuits.Enabled =
                !this.checkBoxUseNrOfFreqs.Checked;
            this.textBoxNrOfCircuits.Text =
                this.KronigKramersCommand.NumberOfCircuits.ToString();
            this.comboBoxTestType.SelectedIndex =
                this.comboBoxTestType.Items.IndexOf(
                    this.KronigKramersCommand.TestType);
            this.textBoxFrequencyPerDecade.Text =
                this.KronigKramersCommand.Fext.ToString();
            this.comboBoxTestData.SelectedIndex =
                this.comboBoxTestData.Items.IndexOf(
                    this.KronigKramersCommand.TestOn);

            if (this.ValueProvider != null)
                this.ValueProvider.ResetRequests();

            this.SuspendEvents = false;
        }

        /// <summary>
        /// Compares each control with the command field by field and writes only differences,
        /// collecting whether anything changed.
        /// </summary>
        private void value_Changed(object sender, EventArgs e)
        {
            if (this.SuspendEvents)
                return;

            bool changed = false;

            if (this.KronigKramersCommand.UseDefaultNumberOfCircuits
                != checkBoxUseNrOfFreqs.Checked)
            {
                this.KronigKramersCommand.UseDefaultNumberOfCircuits =
                    checkBoxUseNrOfFreqs.Checked;
                changed = true;
            }

            int nrOfCircuits;
            // Text that does not parse, e.g. "12a", is replaced by the command's current count
            // instead of being stored.
            if (!int.TryParse(textBoxNrOfCircuits.Text, out nrOfCircuits))
            {
                textBoxNrOfCircuits.Text =
                    this.KronigKramersCommand.NumberOfCircuits.ToString();
            }
            else if (this.KronigKramersCommand.NumberOfCircuits != nrOfCircuits)
            {
                this.KronigKramersCommand.NumberOfCircuits = nrOfCircuits;
                changed = true;
            }

            if (this.KronigKramersCommand.TestType
                != (KronigKramersCommand.EnumTestType)
                comboBoxTestType.Items[comboBoxTestType.SelectedIndex])
            {
                this.KronigKramersCommand.TestType =
                (KronigKramersCommand.EnumTestType)
                comboBoxTestType.Items[comboBoxTestType.SelectedIndex];
                changed = true;
            }

            int fext;
            // Same revert-on-bad-text rule as the circuit count, e.g. "x" restores the command's
            // Fext.
            if (!int.TryParse(textBoxFrequencyPerDecade.Text, out fext))
            {
                textBoxFrequencyPerDecade.Text =
                    this.KronigKramersCommand.Fext.ToString();
            }
            else if (this.KronigKramersCommand.Fext != fext)
            {
                this.KronigKramersCommand.Fext = fext;
                changed = true;
            }

            if (this.KronigKramersCommand.TestOn
                != (KronigKramersCommand.EnumTestOn)
                comboBoxTestData.Items[comboBoxTestData.SelectedIndex])
            {
                this.KronigKramersCommand.TestOn =
                (KronigKramersCommand.EnumTestOn)
                comboBoxTestData.Items[comboBoxTestData.SelectedIndex];
                changed = true;
            }

            // An empty box is reset to 5 on both command and text without setting changed, so this
            // alone raises no event; KeyUp normally rewrites non-numeric text to "1" before Leave
            // reaches the conversion below.
            if (string.IsNullOrEmpty(textBoxSigDigits.Text))
            {
                this.KronigKramersCommand.NrOfSignificants = 5;
                textBoxSigDigits.Text = "5";
            }
            else if (KronigKramersCommand.NrOfSignificants != Convert.ToInt32(textBoxSigDigits.Text))
            {
                this.KronigKramersCommand.NrOfSignificants = Convert.ToInt32(textBoxSigDigits.Text);
                changed = true;
            }

            // One event covers any number of changed fields.
            if (changed)
                this.OnValueChangedEvent(
                    new ValueChangeEventArgs(null), true);
        }

        /// <summary>
        /// Releases designer components before base disposal.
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
        /// Lays out one anchored panel holding a label-and-input row per setting, inputs at x 184.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxNrOfCircuits = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelSigDigits = new System.Windows.Forms.Label();
            this.textBoxSigDigits = new System.Windows.Forms.TextBox();
            this.comboBoxTestData = new System.Windows.Forms.ComboBox();
            this.labelTestData = new System.Windows.Forms.Label();
            this.textBoxFrequencyPerDecade = new System.Windows.Forms.TextBox();
            this.labelFrequencyPerDecade = new System.Windows.Forms.Label();
            this.labelNrOfCircuits = new System.Windows.Forms.Label();
            this.comboBoxTestType = new System.Windows.Forms.ComboBox();
            this.labelTestType = new System.Windows.Forms.Label();
            this.checkBoxUseNrOfFreqs = new System.Windows.Forms.CheckBox();
            this.labelUseNrOfFreqs = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxNrOfCircuits
            // 
            this.textBoxNrOfCircuits.Location = new System.Drawing.Point(184, 30);
            this.textBoxNrOfCircuits.Name = "textBoxNrOfCircuits";
            this.textBoxNrOfCircuits.Size = new System.Drawing.Size(100, 20);
            this.textBoxNrOfCircuits.TabIndex = 6;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.labelUseNrOfFreqs);
            this.panel1.Controls.Add(this.checkBoxUseNrOfFreqs);
            this.panel1.Controls.Add(this.labelSigDigits);
            this.panel1.Controls.Add(this.textBoxSigDigits);
            this.panel1.Controls.Add(this.comboBoxTestData);
            this.panel1.Controls.Add(this.labelTestData);
            this.panel1.Controls.Add(this.textBoxFrequencyPerDecade);
            this.panel1.Controls.Add(this.labelFrequencyPerDecade);
            this.panel1.Controls.Add(this.textBoxNrOfCircuits);
            this.panel1.Controls.Add(this.labelNrOfCircuits);
            this.panel1.Controls.Add(this.comboBoxTestType);
            this.panel1.Controls.Add(this.labelTestType);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(312, 163);
            this.panel1.TabIndex = 7;
            // 
            // labelSigDigits
            // 
            this.labelSigDigits.AutoSize = true;
            this.labelSigDigits.Location = new System.Drawing.Point(3, 136);
            this.labelSigDigits.Name = "labelSigDigits";
            this.labelSigDigits.Size = new System.Drawing.Size(133, 13);
            this.labelSigDigits.TabIndex = 17;
            this.labelSigDigits.Text = "Number of significant digits";
            // 
            // textBoxSigDigits
            // 
            this.textBoxSigDigits.Location = new System.Drawing.Point(184, 134);
            this.textBoxSigDigits.Name = "textBoxSigDigits";
            this.textBoxSigDigits.Size = new System.Drawing.Size(100, 20);
            this.textBoxSigDigits.TabIndex = 18;
            // 
            // comboBoxTestData
            // 
            this.comboBoxTestData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTestData.FormattingEnabled = true;
            this.comboBoxTestData.Location = new System.Drawing.Point(184, 107);
            this.comboBoxTestData.Name = "comboBoxTestData";
            this.comboBoxTestData.Size = new System.Drawing.Size(121, 21);
            this.comboBoxTestData.TabIndex = 16;
            // 
            // labelTestData
            // 
            this.labelTestData.AutoSize = true;
            this.labelTestData.Location = new System.Drawing.Point(3, 111);
            this.labelTestData.Name = "labelTestData";
            this.labelTestData.Size = new System.Drawing.Size(52, 13);
            this.labelTestData.TabIndex = 15;
            this.labelTestData.Text = "Test data";
            // 
            // textBoxFrequencyPerDecade
            // 
            this.textBoxFrequencyPerDecade.Location = new System.Drawing.Point(184, 81);
            this.textBoxFrequencyPerDecade.Name = "textBoxFrequencyPerDecade";
            this.textBoxFrequencyPerDecade.Size = new System.Drawing.Size(100, 20);
            this.textBoxFrequencyPerDecade.TabIndex = 14;
            // 
            // labelFrequencyPerDecade
            // 
            this.labelFrequencyPerDecade.AutoSize = true;
            this.labelFrequencyPerDecade.Location = new System.Drawing.Point(3, 83);
            this.labelFrequencyPerDecade.Name = "labelFrequencyPerDecade";
            this.labelFrequencyPerDecade.Size = new System.Drawing.Size(165, 13);
            this.labelFrequencyPerDecade.TabIndex = 13;
            this.labelFrequencyPerDecade.Text = "Frequency per decade extension";
            // 
            // labelNrOfCircuits
            // 
            this.labelNrOfCircuits.AutoSize = true;
            this.labelNrOfCircuits.Location = new System.Drawing.Point(3, 33);
            this.labelNrOfCircuits.Name = "labelNrOfCircuits";
            this.labelNrOfCircuits.Size = new System.Drawing.Size(92, 13);
            this.labelNrOfCircuits.TabIndex = 5;
            this.labelNrOfCircuits.Text = "Number of subcircuits";
            // 
            // comboBoxTestType
            // 
            this.comboBoxTestType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTestType.FormattingEnabled = true;
            this.comboBoxTestType.Location = new System.Drawing.Point(184, 54);
            this.comboBoxTestType.Name = "comboBoxTestType";
            this.comboBoxTestType.Size = new System.Drawing.Size(121, 21);
            this.comboBoxTestType.TabIndex = 4;
            // 
            // labelTestType
            // 
            this.labelTestType.AutoSize = true;
            this.labelTestType.Location = new System.Drawing.Point(3, 57);
            this.labelTestType.Name = "labelTestType";
            this.labelTestType.Size = new System.Drawing.Size(51, 13);
            this.labelTestType.TabIndex = 3;
            this.labelTestType.Text = "Test type";
            // 
            // checkBoxUseNrOfFreqs
            // 
            this.checkBoxUseNrOfFreqs.AutoSize = true;
            this.checkBoxUseNrOfFreqs.Location = new System.Drawing.Point(184, 7);
            this.checkBoxUseNrOfFreqs.Name = "checkBoxUseNrOfFreqs";
            this.checkBoxUseNrOfFreqs.Size = new System.Drawing.Size(15, 14);
            this.checkBoxUseNrOfFreqs.TabIndex = 22;
            this.checkBoxUseNrOfFreqs.UseVisualStyleBackColor = true;
            // 
            // labelUseNrOfFreqs
            // 
            this.labelUseNrOfFreqs.AutoSize = true;
            this.labelUseNrOfFreqs.Location = new System.Drawing.Point(3, 7);
            this.labelUseNrOfFreqs.Name = "labelUseNrOfFreqs";
            this.labelUseNrOfFreqs.Size = new System.Drawing.Size(134, 13);
            this.labelUseNrOfFreqs.TabIndex = 23;
            this.labelUseNrOfFreqs.Text = "Use number of frequencies";
            // 
            // KronigKramersEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "KronigKramersEditorControl";
            this.Size = new System.Drawing.Size(318, 173);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
