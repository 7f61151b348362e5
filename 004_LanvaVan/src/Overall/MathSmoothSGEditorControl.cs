/*
 * Edits the settings of a Savitzky-Golay smoothing command through a form. Initialize copies the
 * command's spike rejection, polynomial and derivative orders, left/right point counts and level
 * into the controls. value_Changed copies edits back and raises one value-changed event only when
 * something differed. The two share SuspendEvents, so the control updates Initialize makes are not
 * treated as user edits. The chosen level decides which text boxes are enabled, and the same rule
 * is applied on load and on every level change. Reset asks the value provider to reset its
 * requests and always raises the event.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Maths.Commands.Filters;

namespace LanvaVan.Overall {
	public class MathSmoothSGEditorControl : AnalysisEditorUserControl {
		private System.ComponentModel.IContainer components;
		private TextBox textBoxPolynomialOrder;
		private Label labelPolynomialOrder;
		private Label labelSpikeRejection;
		private ComboBox comboBoxSmoothLevel;
		private Label labelSmoothLevel;
		private Panel panel1;
		private Label labelDerivativeOrder;
		private Label labelSigDigits;
		private TextBox textBoxLeft;
		private Button btnReset;
		private TextBox textBoxDerivativeOrder;
		private TextBox textBoxRight;
		private CheckBox checkBoxSpikeRejection;

		public MathSmoothSGEditorControl(IExecCommand command)
			: base(command) {
			InitializeComponent();
			InitializeComponentCustom();
		}

		/// <summary>
		/// The current command cast to the smoothing type; the `as` cast yields null for any other
		/// command type.
		/// </summary>
		private MathSmoothSavitzkyGolay MathSmoothSavitzkyGolay {
			get { return Command as MathSmoothSavitzkyGolay; }
		}

		/// <summary>
		/// Any external value change rebuilds the whole form from the command rather than patching
		/// single controls.
		/// </summary>
		public override void ValueChanged(LanvaVan.Utils.ValueChangeEventArgs args) {
			this.Initialize();
		}

		/// <summary>
		/// Adds the six levels in a fixed order, and a level's position in Items is what Initialize
		/// finds with IndexOf. It then hooks edits: the check box and combo box commit at once, and
		/// the text boxes commit only when focus leaves them.
		/// </summary>
		private void InitializeComponentCustom() {
			comboBoxSmoothLevel.SuspendLayout();
			comboBoxSmoothLevel.Items.Clear();
			comboBoxSmoothLevel.Items.Add(MathSmoothSavitzkyGolay.SavitzkyGolayLevel.None);
			comboBoxSmoothLevel.Items.Add(MathSmoothSavitzkyGolay.SavitzkyGolayLevel.Level1);
			comboBoxSmoothLevel.Items.Add(MathSmoothSavitzkyGolay.SavitzkyGolayLevel.Level2);
			comboBoxSmoothLevel.Items.Add(MathSmoothSavitzkyGolay.SavitzkyGolayLevel.Level3);
			comboBoxSmoothLevel.Items.Add(MathSmoothSavitzkyGolay.SavitzkyGolayLevel.Level4);
			comboBoxSmoothLevel.Items.Add(MathSmoothSavitzkyGolay.SavitzkyGolayLevel.UserDefined);
			comboBoxSmoothLevel.ResumeLayout();

			// 
			// checkBoxSpikeRejection
			// 
			this.checkBoxSpikeRejection.CheckedChanged += new System.EventHandler(this.value_Changed);
			// 
			// textBoxPolynomialOrder
			// 
			this.textBoxPolynomialOrder.Leave += new System.EventHandler(this.value_Changed);
			// 
			// textBoxDerivativeOrder
			// 
			this.textBoxDerivativeOrder.Leave += new System.EventHandler(this.value_Changed);
			// 
			// textBoxLeft
			// 
			this.textBoxLeft.Leave += new System.EventHandler(this.value_Changed);
			// 
			// textBoxRight
			// 
			this.textBoxRight.Leave += new System.EventHandler(this.value_Changed);
			// 
			// comboBoxSmoothLevel
			// 
			this.comboBoxSmoothLevel.SelectedIndexChanged += new System.EventHandler(this.value_Changed);
		}

		public override void Initialize() {
			// Set before touching controls because setting Checked and SelectedIndex raises
			// CheckedChanged and SelectedIndexChanged, which would otherwise run value_Changed
			// mid-load and write back to the command.
			SuspendEvents = true;

			checkBoxSpikeRejection.Checked = MathSmoothSavitzkyGolay.SpikeRejection;
			textBoxPolynomialOrder.Text = MathSmoothSavitzkyGolay.PolynomialOrder.ToString();
			textBoxDerivativeOrder.Text = MathSmoothSavitzkyGolay.DerivativeOrder.ToString();
			textBoxLeft.Text = MathSmoothSavitzkyGolay.NrPointsLeft.ToString();
			textBoxRight.Text = MathSmoothSavitzkyGolay.NrPointsRight.ToString();
			comboBoxSmoothLevel.SelectedIndex = comboBoxSmoothLevel.Items.IndexOf(MathSmoothSavitzkyGolay.SGLevel);

			// Writes the selected row's level back to the command; when the command's level is in
			// the list, this is the same value.
			MathSmoothSavitzkyGolay.SGLevel = (MathSmoothSavitzkyGolay.SavitzkyGolayLevel)comboBoxSmoothLevel.Items[comboBoxSmoothLevel.SelectedIndex];
			// Enabling rule: None disables all four boxes, UserDefined enables all four, and any
			// preset level keeps the orders editable but locks the left/right point counts.
			switch(MathSmoothSavitzkyGolay.SGLevel) {
				case MathSmoothSavitzkyGolay.SavitzkyGolayLevel.None:
					textBoxRight.Enabled = false;
					textBoxLeft.Enabled = false;
					textBoxPolynomialOrder.Enabled = false;
					textBoxDerivativeOrder.Enabled = false;
					break;
				case MathSmoothSavitzkyGolay.SavitzkyGolayLevel.UserDefined:
					textBoxRight.Enabled = true;
					textBoxLeft.Enabled = true;
					textBoxPolynomialOrder.Enabled = true;
					textBoxDerivativeOrder.Enabled = true;
					break;
				default:
					textBoxRight.Enabled = false;
					textBoxLeft.Enabled = false;
					textBoxPolynomialOrder.Enabled = true;
					textBoxDerivativeOrder.Enabled = true;
					break;
			}

			if (ValueProvider != null) {
				ValueProvider.ResetRequests();
			}

			// Cleared last, so later user edits reach value_Changed again.
			SuspendEvents = false;
		}

		/// <summary>
		/// Clamps the left point count text to at least 1: empty text is left alone, and text that
		/// is below 1 or fails to parse becomes "1".
		/// </summary>
		private void textBoxLeft_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (string.IsNullOrEmpty (textBoxLeft.Text)) {
				return;
			}

			int nPoints = 0;
			try {
				nPoints = System.Convert.ToInt32(textBoxLeft.Text);
			} catch { };

			if (nPoints < 1) {
				nPoints = 1;
				textBoxLeft.Text = "1";
			}
		}

		/// <summary>
		/// Returns the box's integer, or restores the box to current and returns current when the
		/// text does not parse. For example, "abc" with current 4 sets the box to "4" and returns
		/// 4, so the caller sees no change.
		/// </summary>
		private static int ParseOrKeep(TextBox box, int current) {
			int value;
			if (int.TryParse(box.Text, out value)) {
				return value;
			}
			box.Text = current.ToString();
			return current;
		}

		private void value_Changed(object sender, EventArgs e) {
			// Ignores the events raised while Initialize is loading the controls.
			if (SuspendEvents) {
				return;
			}

			bool changed = false;
			// Each field is compared and assigned on its own, so changed ends up true only when at
			// least one command value really differs.
			if (MathSmoothSavitzkyGolay.PolynomialOrder != ParseOrKeep(textBoxPolynomialOrder, MathSmoothSavitzkyGolay.PolynomialOrder)) {
				MathSmoothSavitzkyGolay.PolynomialOrder = ParseOrKeep(textBoxPolynomialOrder, MathSmoothSavitzkyGolay.PolynomialOrder);
				changed = true;
			}

			int derivativeOrder = ParseOrKeep(textBoxDerivativeOrder, MathSmoothSavitzkyGolay.DerivativeOrder);

			// Derivative order is capped at 1 in both the box and the command; for example, typing
			// 3 shows "1" and stores 1.
			if (derivativeOrder > 1 ) {
				derivativeOrder = 1;
				textBoxDerivativeOrder.Text = "1";
			}

			if (MathSmoothSavitzkyGolay.DerivativeOrder != derivativeOrder) {
				MathSmoothSavitzkyGolay.DerivativeOrder = derivativeOrder;
				changed = true;
			}

			// It is then capped at the polynomial order; for example, polynomial order 0 lowers a
			// derivative of 1 to 0. This step alone does not set changed.
			if (MathSmoothSavitzkyGolay.DerivativeOrder > MathSmoothSavitzkyGolay.PolynomialOrder) {
				MathSmoothSavitzkyGolay.DerivativeOrder = MathSmoothSavitzkyGolay.PolynomialOrder;
			}

			if (MathSmoothSavitzkyGolay.NrPointsLeft != ParseOrKeep(textBoxLeft, MathSmoothSavitzkyGolay.NrPointsLeft)) {
				MathSmoothSavitzkyGolay.NrPointsLeft = ParseOrKeep(textBoxLeft, MathSmoothSavitzkyGolay.NrPointsLeft);
				changed = true;
			}
			if (MathSmoothSavitzkyGolay.NrPointsRight != ParseOrKeep(textBoxRight, MathSmoothSavitzkyGolay.NrPointsRight)) {
				MathSmoothSavitzkyGolay.NrPointsRight = ParseOrKeep(textBoxRight, MathSmoothSavitzkyGolay.NrPointsRight);
				changed = true;
			}

			if (MathSmoothSavitzkyGolay.SpikeRejection != checkBoxSpikeRejection.Checked) {
				MathSmoothSavitzkyGolay.SpikeRejection = checkBoxSpikeRejection.Checked;
				changed = true;
			}

			// A level change reapplies the same enabling rule that Initialize uses.
			if (MathSmoothSavitzkyGolay.SGLevel != (MathSmoothSavitzkyGolay.SavitzkyGolayLevel)comboBoxSmoothLevel.Items[comboBoxSmoothLevel.SelectedIndex]) {
				MathSmoothSavitzkyGolay.SGLevel = (MathSmoothSavitzkyGolay.SavitzkyGolayLevel)comboBoxSmoothLevel.Items[comboBoxSmoothLevel.SelectedIndex];
				switch(MathSmoothSavitzkyGolay.SGLevel) {
					case MathSmoothSavitzkyGolay.SavitzkyGolayLevel.None:
						textBoxRight.Enabled = false;
						textBoxLeft.Enabled = false;
						textBoxPolynomialOrder.Enabled = false;
						textBoxDerivativeOrder.Enabled = false;
						break;
					case MathSmoothSavitzkyGolay.SavitzkyGolayLevel.UserDefined:
						textBoxRight.Enabled = true;
						textBoxLeft.Enabled = true;
						textBoxPolynomialOrder.Enabled = true;
						textBoxDerivativeOrder.Enabled = true;
						break;
					default:
						textBoxRight.Enabled = false;
						textBoxLeft.Enabled = false;
						textBoxPolynomialOrder.Enabled = true;
						textBoxDerivativeOrder.Enabled = true;
						break;
				}
				changed = true;
			}


			// One event per call, carrying the current level, however many fields changed.
			if (changed) {
				this.OnValueChangedEvent(new LanvaVan.Utils.ValueChangeEventArgs(MathSmoothSavitzkyGolay.SGLevel), true);
			}
		}

		/// <summary>
		/// Raises the value-changed event even when no setting changed, after the value provider,
		/// if any, resets its requests.
		/// </summary>
		private void btnReset_Click(object sender, System.EventArgs e) {
			if (ValueProvider != null) {
				ValueProvider.ResetRequests();
			}

			this.OnValueChangedEvent(new LanvaVan.Utils.ValueChangeEventArgs(MathSmoothSavitzkyGolay.SGLevel), true);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out the child controls. Only the Reset click is wired here; the
		/// value-change handlers are hooked in InitializeComponentCustom. The derivative order box
		/// and its label start hidden.
		/// </summary>
		private void InitializeComponent() {
			this.textBoxPolynomialOrder = new System.Windows.Forms.TextBox();
			this.labelPolynomialOrder = new System.Windows.Forms.Label();
			this.labelSpikeRejection = new System.Windows.Forms.Label();
			this.comboBoxSmoothLevel = new System.Windows.Forms.ComboBox();
			this.labelSmoothLevel = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.checkBoxSpikeRejection = new System.Windows.Forms.CheckBox();
			this.textBoxDerivativeOrder = new System.Windows.Forms.TextBox();
			this.textBoxRight = new System.Windows.Forms.TextBox();
			this.btnReset = new System.Windows.Forms.Button();
			this.labelDerivativeOrder = new System.Windows.Forms.Label();
			this.labelSigDigits = new System.Windows.Forms.Label();
			this.textBoxLeft = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxPolynomialOrder
			// 
			this.textBoxPolynomialOrder.Location = new System.Drawing.Point(184, 54);
			this.textBoxPolynomialOrder.Name = "textBoxPolynomialOrder";
			this.textBoxPolynomialOrder.Size = new System.Drawing.Size(121, 20);
			this.textBoxPolynomialOrder.TabIndex = 6;
			// 
			// labelPolynomialOrder
			// 
			this.labelPolynomialOrder.AutoSize = true;
			this.labelPolynomialOrder.Location = new System.Drawing.Point(3, 58);
			this.labelPolynomialOrder.Name = "labelPolynomialOrder";
			this.labelPolynomialOrder.Size = new System.Drawing.Size(84, 13);
			this.labelPolynomialOrder.TabIndex = 5;
			this.labelPolynomialOrder.Text = "Polynomial order";
			// 
			// labelSpikeRejection
			// 
			this.labelSpikeRejection.AutoSize = true;
			this.labelSpikeRejection.Location = new System.Drawing.Point(3, 6);
			this.labelSpikeRejection.Name = "labelSpikeRejection";
			this.labelSpikeRejection.Size = new System.Drawing.Size(77, 13);
			this.labelSpikeRejection.TabIndex = 0;
			this.labelSpikeRejection.Text = "Spike rejection";
			// 
			// comboBoxSmoothLevel
			// 
			this.comboBoxSmoothLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSmoothLevel.FormattingEnabled = true;
			this.comboBoxSmoothLevel.Location = new System.Drawing.Point(184, 27);
			this.comboBoxSmoothLevel.Name = "comboBoxSmoothLevel";
			this.comboBoxSmoothLevel.Size = new System.Drawing.Size(143, 21);
			this.comboBoxSmoothLevel.TabIndex = 4;
			// 
			// labelSmoothLevel
			// 
			this.labelSmoothLevel.AutoSize = true;
			this.labelSmoothLevel.Location = new System.Drawing.Point(3, 32);
			this.labelSmoothLevel.Name = "labelSmoothLevel";
			this.labelSmoothLevel.Size = new System.Drawing.Size(68, 13);
			this.labelSmoothLevel.TabIndex = 3;
			this.labelSmoothLevel.Text = "Smooth level";
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.AutoSize = true;
			this.panel1.Controls.Add(this.checkBoxSpikeRejection);
			this.panel1.Controls.Add(this.textBoxDerivativeOrder);
			this.panel1.Controls.Add(this.textBoxRight);
			this.panel1.Controls.Add(this.btnReset);
			this.panel1.Controls.Add(this.labelDerivativeOrder);
			this.panel1.Controls.Add(this.labelSigDigits);
			this.panel1.Controls.Add(this.textBoxLeft);
			this.panel1.Controls.Add(this.textBoxPolynomialOrder);
			this.panel1.Controls.Add(this.labelPolynomialOrder);
			this.panel1.Controls.Add(this.labelSpikeRejection);
			this.panel1.Controls.Add(this.comboBoxSmoothLevel);
			this.panel1.Controls.Add(this.labelSmoothLevel);
			this.panel1.Location = new System.Drawing.Point(3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(345, 147);
			this.panel1.TabIndex = 5;
			// 
			// checkBoxSpikeRejection
			// 
			this.checkBoxSpikeRejection.AutoSize = true;
			this.checkBoxSpikeRejection.Location = new System.Drawing.Point(184, 6);
			this.checkBoxSpikeRejection.Name = "checkBoxSpikeRejection";
			this.checkBoxSpikeRejection.Size = new System.Drawing.Size(15, 14);
			this.checkBoxSpikeRejection.TabIndex = 21;
			this.checkBoxSpikeRejection.UseVisualStyleBackColor = true;
			// 
			// textBoxDerivativeOrder
			// 
			this.textBoxDerivativeOrder.Location = new System.Drawing.Point(221, 119);
			this.textBoxDerivativeOrder.Name = "textBoxDerivativeOrder";
			this.textBoxDerivativeOrder.Size = new System.Drawing.Size(106, 20);
			this.textBoxDerivativeOrder.TabIndex = 20;
			this.textBoxDerivativeOrder.Visible = false;
			// 
			// textBoxRight
			// 
			this.textBoxRight.Location = new System.Drawing.Point(252, 80);
			this.textBoxRight.Name = "textBoxRight";
			this.textBoxRight.Size = new System.Drawing.Size(53, 20);
			this.textBoxRight.TabIndex = 19;
			// 
			// btnReset
			// 
			this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnReset.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnReset.Location = new System.Drawing.Point(6, 105);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(57, 23);
			this.btnReset.TabIndex = 18;
			this.btnReset.Text = "Reset";
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// labelDerivativeOrder
			// 
			this.labelDerivativeOrder.AutoSize = true;
			this.labelDerivativeOrder.Location = new System.Drawing.Point(87, 126);
			this.labelDerivativeOrder.Name = "labelDerivativeOrder";
			this.labelDerivativeOrder.Size = new System.Drawing.Size(128, 13);
			this.labelDerivativeOrder.TabIndex = 13;
			this.labelDerivativeOrder.Text = "Derivative order (invisible)";
			this.labelDerivativeOrder.Visible = false;
			// 
			// labelSigDigits
			// 
			this.labelSigDigits.AutoSize = true;
			this.labelSigDigits.Location = new System.Drawing.Point(3, 84);
			this.labelSigDigits.Name = "labelSigDigits";
			this.labelSigDigits.Size = new System.Drawing.Size(129, 13);
			this.labelSigDigits.TabIndex = 11;
			this.labelSigDigits.Text = "Number of points left/right";
			// 
			// textBoxLeft
			// 
			this.textBoxLeft.Location = new System.Drawing.Point(184, 80);
			this.textBoxLeft.Name = "textBoxLeft";
			this.textBoxLeft.Size = new System.Drawing.Size(53, 20);
			this.textBoxLeft.TabIndex = 12;
			// 
			// MathSmoothSGEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Name = "MathSmoothSGEditorControl";
			this.Size = new System.Drawing.Size(348, 155);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
