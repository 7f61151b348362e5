/*
 * Modal dialog that edits one signal's display text, unit and internal name. The caller sets
 * SignalName, SignalText and Unit, then shows the form; Form_Load fills the unit and signal-text
 * drop-downs and loads the current values. Picking a known signal text fills in a default unit. OK
 * copies both combo boxes back into the properties and derives SignalName from the chosen text
 * through two index-matched arrays. Cancel closes without touching the properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Maths.Commands;
using LanvaVan.Utils.Sequencer;

using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Maths
{
	public class SignalTextAndUnitDialog : Form
    {
        private IContainer components;
        private Label labelText;
		private Button buttonOK;
		private Button buttonCancel;
        private Label labelUnit;
        private ComboBox cbUnit;
        /// <summary>
        /// Internal signal names, index-matched to _signalTexts; both arrays are filled in
        /// Form_Load and hold 17 entries.
        /// </summary>
        private string[] _signalNames;
        private string[] _signalTexts;
        private ComboBox cbSignalTexts;
        private string _signalName;
        private string _signalText;

		public SignalTextAndUnitDialog()
		{
			InitializeComponent();
            InitializeStrings();
        }

        private void InitializeStrings()
        {           
            buttonOK.Text = Resource.ButtonOK;
            buttonCancel.Text = Resource.ButtonCancel;
        }

        private void Form_Load(object sender, EventArgs e)
        {
            cbUnit.Items.AddRange(new object[] {
            "V",
            "A",
            "s",
            Symbols.Ohm,
            Symbols.Hertz,
            "S",
            "Mho",
            "H",
            "T",
            "C",
            "F",
            "N",
            Symbols.Radians,
            Symbols.Degrees,
            "J",
            "W",
            "kg",
            "m",
            "mol",
            "cd",
            Symbols.Kelvin,
            Symbols.DegreesCelcius,
            "Pa",
            "Wb",
            "lm",
            "lx",
            "Bq",
            "Gy",
            "Sv",
            "kat",
            "%"});

            // Position i here must correspond to position i of _signalTexts, because names and
            // texts are translated by shared index.
            _signalNames = new[] { "EI_0.CalcCurrent", "EI_0.CalcPotential", "Frequency", "Eqcm_0.CalcDeltaFrequency",
                "Eqcm_0.CalcDrivingForce", "pX1000_0.CalcpH", "pX1000_0.CalcpX", "pX1000_0.CalcTemperature", 
                "CalcTime", "External_0.CalcExternal1", "External_0.CalcExternal2", "H_Modulus", "H_Real", "H_Imaginary", "H_Phase", "Admittance",
                "SPRAngle"}; 

            _signalTexts = new[] {Resource.CalcCurrent, Resource.CalcPotential, Resource.CalcFrequency, Resource.CalcDeltaFrequency,
                Resource.CalcDrivingForce, Resource.CalcpH, Resource.CalcpX, Resource.CalcTemperature, Resource.CalcTime,
                Resource.CalcExternal1, Resource.CalcExternal2, Resource.ZModulus, Resource.ZReal, Resource.ZImaginary, Resource.Phase, Resource.Admittance,
                Resource.SPR_Angle}; 

            foreach (var signalText in _signalTexts)
                cbSignalTexts.Items.Add(signalText);

            // Setting Text can select a matching item, so the selection handler is attached only
            // afterwards. Otherwise loading the caller's signal text could replace the unit just
            // loaded.
            cbUnit.Text = Unit;
            cbSignalTexts.Text = SignalText;

            cbSignalTexts.SelectedIndexChanged += cbSignalName_SelectedIndexChanged;
        }

        /// <summary>
        /// Maps a chosen signal text to its default unit; for example, selecting the CalcFrequency
        /// text sets Symbols.Hertz and the CalcTime text sets "s". Some branches set an empty unit,
        /// and a text that matches no branch leaves the current unit as it is.
        /// </summary>
        private void cbSignalName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndexChanged can also fire when nothing is selected.
            if (cbSignalTexts.SelectedItem == null) return;

            var text = cbSignalTexts.SelectedItem.ToString();

            if (text == Resource.CalcCurrent)
                cbUnit.Text = "A";
            else if (text == Resource.CalcPotential)
                cbUnit.Text = "V";
            else if (text == Resource.CalcACCurrent)
                cbUnit.Text = String.Empty;
            else if (text == Resource.CalcACSetpoint)
                cbUnit.Text = String.Empty;
            else if (text == Resource.CalcConductivity)
                cbUnit.Text = String.Empty;
            else if (text == Resource.CalcFastSetpoint)
                cbUnit.Text = String.Empty;
            else if (text == Resource.CalcFraDCOffset1)
                cbUnit.Text = "V";
            else if (text == Resource.CalcFraDCOffset2)
                cbUnit.Text = "V";
            else if (text == Resource.CalcFrequency)
                cbUnit.Text = Symbols.Hertz;
            else if (text == Resource.CalcDeltaFrequency)
                cbUnit.Text = Symbols.Hertz;
            else if (text == Resource.CalcDrivingForce)
                cbUnit.Text = "V";
            else if (text == Resource.CalcOffsetSetpoint)
                cbUnit.Text = "V";
            else if (text == Resource.CalcpH)
                cbUnit.Text = String.Empty;
            else if (text == Resource.CalcPotential_applied)
                cbUnit.Text = "V";
            else if (text == Resource.CalcPotentialDivX)
                cbUnit.Text = String.Empty;
            else if (text == Resource.CalcpX)
                cbUnit.Text = String.Empty;
            else if (text == Resource.CalcResistance)
                cbUnit.Text = Symbols.Ohm;
            else if (text == Resource.CalcTemperature)
                cbUnit.Text = "K";
            else if (text == Resource.CalcTime)
                cbUnit.Text = "s";
            else if (text == Resource.CalcExternal1)
                cbUnit.Text = String.Empty;
            else if (text == Resource.CalcExternal2)
                cbUnit.Text = String.Empty;
            else if (text == Resource.ZModulus)
                cbUnit.Text = Symbols.Ohm;
            else if (text == Resource.ZReal)
                cbUnit.Text = Symbols.Ohm;
            else if (text == Resource.ZImaginary)
                cbUnit.Text = Symbols.Ohm;
            else if (text == Resource.Phase)
                cbUnit.Text = Symbols.Degrees;
            else if (text == Resource.Admittance)
                cbUnit.Text = "Mho";
            else if (text == "SPR Angle")
                cbUnit.Text = "mdeg";
        }

        /// <summary>
        /// Supplied by the caller but not shown for editing; OK replaces it with a name derived
        /// from the chosen text.
        /// </summary>
        public string SignalName
        {
			get
            {
                return _signalName;
            }
			set
            {
                _signalName = value;
            }
		}

        public string SignalText
        {
            get
            {
                return _signalText;
            }
            set
            {
                _signalText = value;
            }
        }

        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }



        private string _unit;

	    /// <summary>
	    /// buttonOK has DialogResult OK, so this handler runs before the form closes, and
	    /// ShowDialog returns OK with the properties already updated.
	    /// </summary>
	    private void buttonOK_Click(object sender, EventArgs e)
	    {
            Unit = cbUnit.Text;
            SignalText = cbSignalTexts.Text;
            SignalName = ConvertSignalTextToSignalName(cbSignalTexts.Text);
	    }

        /// <summary>
        /// Searches linearly for the first text that matches exactly (ordinal, case-sensitive) and
        /// returns the name at the same index; for example, the CalcTime text gives "CalcTime".
        /// Typed text that matches no entry is returned unchanged as the name. This relies on
        /// Form_Load having filled both arrays.
        /// </summary>
        string ConvertSignalTextToSignalName(string text)
        {
            for (int i = 0; i < _signalTexts.Length; i++)
            {
                if (text.Equals(_signalTexts[i]))  
                    return _signalNames[i];
            }

            return text;
        }

        /// <summary>
        /// Reverse of ConvertSignalTextToSignalName: a known name returns its text, and any other
        /// name comes back unchanged.
        /// </summary>
        string ConvertSignalNameToSignalText(string name)
        {
            for (int i = 0; i < _signalNames.Length; i++)
            {
                if (name.Equals(_signalNames[i]))
                    return _signalTexts[i];
            }

            return name;
        }

        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.labelText = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelUnit = new System.Windows.Forms.Label();
            this.cbUnit = new System.Windows.Forms.ComboBox();
            this.cbSignalTexts = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Location = new System.Drawing.Point(12, 22);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(65, 13);
            this.labelText.TabIndex = 3;
            this.labelText.Text = "Signal name";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(230, 93);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(149, 93);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 13;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelUnit
            // 
            this.labelUnit.AutoSize = true;
            this.labelUnit.Location = new System.Drawing.Point(12, 57);
            this.labelUnit.Name = "labelUnit";
            this.labelUnit.Size = new System.Drawing.Size(26, 13);
            this.labelUnit.TabIndex = 14;
            this.labelUnit.Text = "Unit";
            // 
            // cbUnit
            // 
            this.cbUnit.FormattingEnabled = true;
            this.cbUnit.Location = new System.Drawing.Point(185, 54);
            this.cbUnit.Name = "cbUnit";
            this.cbUnit.Size = new System.Drawing.Size(121, 21);
            this.cbUnit.TabIndex = 15;
            // 
            // cbSignalTexts
            // 
            this.cbSignalTexts.FormattingEnabled = true;
            this.cbSignalTexts.Location = new System.Drawing.Point(184, 19);
            this.cbSignalTexts.Name = "cbSignalTexts";
            this.cbSignalTexts.Size = new System.Drawing.Size(121, 21);
            this.cbSignalTexts.TabIndex = 16;
            // 
            // SignalTextAndUnitDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(317, 151);
            this.Controls.Add(this.cbSignalTexts);
            this.Controls.Add(this.cbUnit);
            this.Controls.Add(this.labelUnit);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelText);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(325, 159);
            this.Name = "SignalTextAndUnitDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit signal";
            this.Load += new System.EventHandler(this.Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
