/*
 * A WinForms panel that shows and edits the settings of a NoiseAnalysisCommand: baseline
 * subtraction, window function, analysis method and the number of MEMS coefficients. The
 * constructor fills both combo boxes from their enum values and sets localized texts. Initialize
 * then copies the command's current values into the controls. Each change handler writes a new
 * value back into the shared command only when it differs, then raises OnValueChangedEvent. The
 * coefficient box is enabled only while the method is MEM.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Shared.Analysis.NoiseAnalysis {
	public class NoiseAnalysisEditor: AnalysisEditorUserControl {
		private readonly NoiseAnalysisCommand _noiseCommand;
		/// <summary>
		/// Set by KeyDown so that the KeyPress for the same key can let Backspace through while
		/// other non-digits are rejected.
		/// </summary>
		private bool _backspace;
		private IContainer components;
		private ComboBox windowComboBox;
		private Label windowLabel;
		private CheckBox baselineCheckBox;
		private ComboBox methodComboBox;
		private Label methodLabel;
		private TextBox memsTextBox;
		private Label memsLabel;

		public NoiseAnalysisEditor(NoiseAnalysisCommand command) : base(command) {
			_noiseCommand = command;
			InitializeComponent();
			// The items are the enum values themselves, so the handlers can cast SelectedItem
			// straight back, and Initialize can select by assigning the command's value.
			foreach (var v in Enum.GetValues(typeof(WindowFunction))) {
				windowComboBox.Items.Add(v);
			}
			foreach (var v in Enum.GetValues(typeof(NoiseAnalysisMethod))) {
				methodComboBox.Items.Add(v);
			}
			baselineCheckBox.Text = Resources.NoiseAnalysisEditor_Baseline;
			windowLabel.Text = Resources.NoiseAnalysisEditor_Window;
			methodLabel.Text = Resources.NoiseAnalysisEditor_Method;
			memsLabel.Text = Resources.NoiseAnalysisEditor_Mems;
		}

		public override void Initialize() {
			// Setting these controls fires their change handlers. The values match the command, so
			// the handlers' equality checks stop any change event from being raised during
			// initialization.
			baselineCheckBox.Checked = _noiseCommand.SubtractBaseline;
			windowComboBox.SelectedItem = _noiseCommand.WindowFunction;
			methodComboBox.SelectedItem = _noiseCommand.NoiseAnalysisMethod;
			memsTextBox.Text = _noiseCommand.NrOfMemsCoefficients.ToString();
			memsTextBox.Enabled = _noiseCommand.NoiseAnalysisMethod == NoiseAnalysisMethod.MEM;
			base.Initialize();
		}

		private void baselineCheckBox_CheckedChanged(object sender, EventArgs e) {
			// Raises an event only on a real change, so a repeated or programmatic assignment of
			// the same value stays silent.
			if (baselineCheckBox.Checked != _noiseCommand.SubtractBaseline) {
				_noiseCommand.SubtractBaseline = baselineCheckBox.Checked;
				OnValueChangedEvent(new ValueChangeEventArgs(baselineCheckBox.Checked), true);
			}
		}

		private void windowComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			var windowFunction = (WindowFunction)windowComboBox.SelectedItem;
			if (windowFunction != _noiseCommand.WindowFunction) {
				_noiseCommand.WindowFunction = windowFunction;
				OnValueChangedEvent(new ValueChangeEventArgs(windowFunction), true);
			}
		}

		private void methodComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			var noiseMethod = (NoiseAnalysisMethod)methodComboBox.SelectedItem;
			if (noiseMethod != _noiseCommand.NoiseAnalysisMethod) {
				_noiseCommand.NoiseAnalysisMethod = noiseMethod;
				memsTextBox.Enabled = noiseMethod == NoiseAnalysisMethod.MEM;
				OnValueChangedEvent(new ValueChangeEventArgs(noiseMethod), true);
			}
		}

		/// <summary>
		/// KeyDown fires before KeyPress, so the flag always describes the key being pressed now.
		/// </summary>
		private void memsTextBox_KeyDown(object sender, KeyEventArgs e) {
			_backspace = e.KeyCode == Keys.Back;
		}

		private void memsTextBox_KeyPress(object sender, KeyPressEventArgs e) {
			// A non-digit is swallowed unless Backspace is down. For example, 'a' is dropped,
			// while '7' and Backspace pass.
			if (e.KeyChar < '0' || e.KeyChar > '9') {
				if(!_backspace) {
					e.Handled = true;
				}
			}
		}

		private void memsTextBox_Leave(object sender, EventArgs e) {
			int value;
			// The value is applied only when focus leaves the box. Empty text, or digits too large
			// for int, fail to parse and leave the command unchanged.
			if (int.TryParse(memsTextBox.Text, out value) && value != _noiseCommand.NrOfMemsCoefficients) {
				_noiseCommand.NrOfMemsCoefficients = value;
				OnValueChangedEvent(new ValueChangeEventArgs(value), true);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.windowComboBox = new System.Windows.Forms.ComboBox();
			this.windowLabel = new System.Windows.Forms.Label();
			this.baselineCheckBox = new System.Windows.Forms.CheckBox();
			this.methodComboBox = new System.Windows.Forms.ComboBox();
			this.methodLabel = new System.Windows.Forms.Label();
			this.memsTextBox = new System.Windows.Forms.TextBox();
			this.memsLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// windowComboBox
			// 
			this.windowComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.windowComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.windowComboBox.FormattingEnabled = true;
			this.windowComboBox.Location = new System.Drawing.Point(121, 26);
			this.windowComboBox.Name = "windowComboBox";
			this.windowComboBox.Size = new System.Drawing.Size(261, 21);
			this.windowComboBox.TabIndex = 0;
			this.windowComboBox.SelectedIndexChanged += new System.EventHandler(this.windowComboBox_SelectedIndexChanged);
			// 
			// windowLabel
			// 
			this.windowLabel.AutoSize = true;
			this.windowLabel.Location = new System.Drawing.Point(3, 29);
			this.windowLabel.Name = "windowLabel";
			this.windowLabel.Size = new System.Drawing.Size(87, 13);
			this.windowLabel.TabIndex = 1;
			this.windowLabel.Text = "Window function";
			// 
			// baselineCheckBox
			// 
			this.baselineCheckBox.AutoSize = true;
			this.baselineCheckBox.Location = new System.Drawing.Point(6, 3);
			this.baselineCheckBox.Name = "baselineCheckBox";
			this.baselineCheckBox.Size = new System.Drawing.Size(108, 17);
			this.baselineCheckBox.TabIndex = 2;
			this.baselineCheckBox.Text = "Subtract baseline";
			this.baselineCheckBox.UseVisualStyleBackColor = true;
			this.baselineCheckBox.CheckedChanged += new System.EventHandler(this.baselineCheckBox_CheckedChanged);
			// 
			// methodComboBox
			// 
			this.methodComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.methodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.methodComboBox.FormattingEnabled = true;
			this.methodComboBox.Location = new System.Drawing.Point(121, 53);
			this.methodComboBox.Name = "methodComboBox";
			this.methodComboBox.Size = new System.Drawing.Size(261, 21);
			this.methodComboBox.TabIndex = 3;
			this.methodComboBox.SelectedIndexChanged += new System.EventHandler(this.methodComboBox_SelectedIndexChanged);
			// 
			// methodLabel
			// 
			this.methodLabel.AutoSize = true;
			this.methodLabel.Location = new System.Drawing.Point(3, 56);
			this.methodLabel.Name = "methodLabel";
			this.methodLabel.Size = new System.Drawing.Size(112, 13);
			this.methodLabel.TabIndex = 4;
			this.methodLabel.Text = "Noise analysis method";
			// 
			// memsTextBox
			// 
			this.memsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.memsTextBox.Location = new System.Drawing.Point(121, 80);
			this.memsTextBox.Name = "memsTextBox";
			this.memsTextBox.Size = new System.Drawing.Size(261, 20);
			this.memsTextBox.TabIndex = 5;
			this.memsTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.memsTextBox_KeyDown);
			this.memsTextBox.Leave += new System.EventHandler(this.memsTextBox_Leave);
			this.memsTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.memsTextBox_KeyPress);
			// 
			// memsLabel
			// 
			this.memsLabel.AutoSize = true;
			this.memsLabel.Location = new System.Drawing.Point(3, 83);
			this.memsLabel.Name = "memsLabel";
			this.memsLabel.Size = new System.Drawing.Size(96, 13);
			this.memsLabel.TabIndex = 6;
			this.memsLabel.Text = "MEMS coefficients";
			// 
			// NoiseAnalysisEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.memsLabel);
			this.Controls.Add(this.memsTextBox);
			this.Controls.Add(this.methodLabel);
			this.Controls.Add(this.methodComboBox);
			this.Controls.Add(this.baselineCheckBox);
			this.Controls.Add(this.windowLabel);
			this.Controls.Add(this.windowComboBox);
			this.Name = "NoiseAnalysisEditor";
			this.Size = new System.Drawing.Size(385, 215);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
