/*
 * Edits a polynomial baseline fit command through a form: the polynomial order, the point
 * selection style (snap to data or free) and the number of significant digits. The order box is
 * bound to whichever of the fixed-order or maximum-order command types the command turns out to
 * be, with fixed order checked first. Initialize loads the controls under SuspendEvents and then
 * runs the base initialization. value_Changed writes edits back and raises one value-changed event
 * when anything differed.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Maths.Commands.Fit;
using CurveFitting = LanvaVan.Maths.CurveFitting;

namespace LanvaVan.Overall {
	public class PolynomialFitEditorControl : BaselineFitAnalysisEditorControl {
		private System.ComponentModel.IContainer components;
		private Panel panelResults;
		private Panel panel1;
		private Label labelSigDigits;
		private TextBox textBoxSigDigits;
		private Button btnReset;
		private RadioButton radioFree;
		private Label label1;

		private Label labelOrder;
		private TextBox textBoxOrder;
		private RadioButton radioSnap;

		public PolynomialFitEditorControl(IExecCommand command)
			: base(command) {
			InitializeComponent();
			InitializeComponentCustom();
		}

		/// <summary>
		/// Each view is null unless the command is of that type; Initialize and value_Changed use
		/// whichever one is non-null.
		/// </summary>
		private PolynomialMaxOrderFitCommand PolynomialMaxOrderFitCommand {
			get { return Command as PolynomialMaxOrderFitCommand; }
		}

		private PolynomialFixedOrderFitCommand PolynomialFixedOrderFitCommand {
			get { return Command as PolynomialFixedOrderFitCommand; }
		}

		/// <summary>
		/// Radio buttons commit as soon as their state changes. The text boxes commit when focus
		/// leaves them, while KeyUp clamps their text as the user types.
		/// </summary>
		private void InitializeComponentCustom() {
			// 
			// radioFree
			// 
			this.radioFree.CheckedChanged += new System.EventHandler(this.value_Changed);
			// 
			// radioSnap
			// 
			this.radioSnap.CheckedChanged += new System.EventHandler(this.value_Changed);
			// 
			// textBoxSigDigits
			// 
			this.textBoxSigDigits.Leave += new System.EventHandler(this.value_Changed);
			this.textBoxSigDigits.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
			// 
			// textBoxOrder
			// 
			this.textBoxOrder.Leave += new System.EventHandler(this.value_Changed);
			this.textBoxOrder.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
		}

		/// <summary>
		/// Reset handling is done by the base class.
		/// </summary>
		private void btnReset_Click(object sender, EventArgs e) {
			ResetClicked();
		}

		public override void Initialize() {
			// Suppresses value_Changed while Checked and Text are set from the command.
			this.SuspendEvents = true;

			radioFree.Checked = BaselineFitBaseCommand.PointSelectionStyle == CurveFitting.PointSelection.SelectFreely;
			radioSnap.Checked = BaselineFitBaseCommand.PointSelectionStyle == CurveFitting.PointSelection.SnapToDataset;

			textBoxSigDigits.Text = BaselineFitBaseCommand.NrOfSignificants.ToString();

			if (this.PolynomialFixedOrderFitCommand != null) {
				textBoxOrder.Text = this.PolynomialFixedOrderFitCommand.PolynomialFixedOrder.ToString();
			} else if (this.PolynomialMaxOrderFitCommand != null) {
				textBoxOrder.Text = this.PolynomialMaxOrderFitCommand.PolynomialMaximumOrder.ToString();
			}

			// Cleared before base.Initialize, so events raised during the base step are not
			// suppressed by this flag.
			this.SuspendEvents = false;

			base.Initialize();
		}

		/// <summary>
		/// Runs on key release in the order and significant-digit boxes. Empty text is skipped,
		/// which lets the user clear a box, and values below 1, such as "0" or "-2", become "1".
		/// </summary>
		private void textBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			TextBox theText = sender as TextBox;

			if (theText == null) {
				return;
			}
			if (string.IsNullOrEmpty(theText.Text)) {
				return;
			}

			// Text that doesn't parse leaves value at 0, which then becomes "1".
			int value = 0;
			try {
				value = System.Convert.ToInt32(theText.Text);
			} catch { };


			if (value < 1) {
				value = 1;
				theText.Text = "1";
			}
		}

		private void value_Changed(object sender, EventArgs e) {
			if (this.SuspendEvents) {
				return;
			} 

			bool changed = false;

			// Switching radios raises CheckedChanged on both buttons. The style is written only
			// when it differs, so the second of the two calls finds nothing to change.
			if((BaselineFitBaseCommand.PointSelectionStyle != CurveFitting.PointSelection.SelectFreely) && radioFree.Checked) {
				BaselineFitBaseCommand.PointSelectionStyle = CurveFitting.PointSelection.SelectFreely;
				changed = true;
			}

			if((BaselineFitBaseCommand.PointSelectionStyle != CurveFitting.PointSelection.SnapToDataset) && radioSnap.Checked) {
				BaselineFitBaseCommand.PointSelectionStyle = CurveFitting.PointSelection.SnapToDataset;
				changed = true;
			}

			// Empty digit text resets the value to 5 in both the command and the box, without
			// counting as a change.
			if (string.IsNullOrEmpty(textBoxSigDigits.Text)) {
				this.BaselineFitBaseCommand.NrOfSignificants = 5;
				textBoxSigDigits.Text = "5";
			} else if (BaselineFitBaseCommand.NrOfSignificants != System.Convert.ToInt32(textBoxSigDigits.Text)) {
				BaselineFitBaseCommand.NrOfSignificants = System.Convert.ToInt32(textBoxSigDigits.Text);
				changed = true;
			}

			// Empty order text leaves both command types untouched; otherwise the fixed-order
			// command takes precedence over the maximum-order one.
			bool hasOrder = !string.IsNullOrEmpty(textBoxOrder.Text);
			int order = hasOrder ? System.Convert.ToInt32(textBoxOrder.Text) : 0;
			if (hasOrder && this.PolynomialFixedOrderFitCommand != null) {
				if (this.PolynomialFixedOrderFitCommand.PolynomialFixedOrder != order) {
					this.PolynomialFixedOrderFitCommand.PolynomialFixedOrder = order;
					changed = true;
				}
			} else if (hasOrder && this.PolynomialMaxOrderFitCommand != null) {
				if (this.PolynomialMaxOrderFitCommand.PolynomialMaximumOrder != order) {
					this.PolynomialMaxOrderFitCommand.PolynomialMaximumOrder = order;
					changed = true;
				}
			}

			// Raised once per call, with a null value.
			if (changed) {
				this.OnValueChangedEvent(new LanvaVan.Utils.ValueChangeEventArgs(null), true);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out the child controls. panelResults is added empty, the
		/// significant-digit box starts hidden and disabled, and its label starts hidden.
		/// </summary>
		private void InitializeComponent() {
			this.panelResults = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioSnap = new System.Windows.Forms.RadioButton();
			this.radioFree = new System.Windows.Forms.RadioButton();
			this.labelOrder = new System.Windows.Forms.Label();
			this.textBoxOrder = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnReset = new System.Windows.Forms.Button();
			this.labelSigDigits = new System.Windows.Forms.Label();
			this.textBoxSigDigits = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelResults
			// 
			this.panelResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panelResults.AutoSize = true;
			this.panelResults.Location = new System.Drawing.Point(3, 140);
			this.panelResults.Name = "panelResults";
			this.panelResults.Size = new System.Drawing.Size(345, 210);
			this.panelResults.TabIndex = 6;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.AutoSize = true;
			this.panel1.Controls.Add(this.radioSnap);
			this.panel1.Controls.Add(this.radioFree);
			this.panel1.Controls.Add(this.labelOrder);
			this.panel1.Controls.Add(this.textBoxOrder);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.btnReset);
			this.panel1.Controls.Add(this.labelSigDigits);
			this.panel1.Controls.Add(this.textBoxSigDigits);
			this.panel1.Location = new System.Drawing.Point(3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(342, 131);
			this.panel1.TabIndex = 5;
			// 
			// radioSnap
			// 
			this.radioSnap.AutoSize = true;
			this.radioSnap.Location = new System.Drawing.Point(162, 37);
			this.radioSnap.Name = "radioSnap";
			this.radioSnap.Size = new System.Drawing.Size(86, 17);
			this.radioSnap.TabIndex = 3;
			this.radioSnap.TabStop = true;
			this.radioSnap.Text = "Snap to data";
			this.radioSnap.UseVisualStyleBackColor = true;
			// 
			// radioFree
			// 
			this.radioFree.AutoSize = true;
			this.radioFree.Location = new System.Drawing.Point(162, 60);
			this.radioFree.Name = "radioFree";
			this.radioFree.Size = new System.Drawing.Size(91, 17);
			this.radioFree.TabIndex = 4;
			this.radioFree.TabStop = true;
			this.radioFree.Text = "Free selection";
			this.radioFree.UseVisualStyleBackColor = true;
			// 
			// labelOrder
			// 
			this.labelOrder.AutoSize = true;
			this.labelOrder.Location = new System.Drawing.Point(13, 12);
			this.labelOrder.Name = "labelOrder";
			this.labelOrder.Size = new System.Drawing.Size(84, 13);
			this.labelOrder.TabIndex = 21;
			this.labelOrder.Text = "Polynomial order";
			// 
			// textBoxOrder
			// 
			this.textBoxOrder.Location = new System.Drawing.Point(160, 9);
			this.textBoxOrder.Name = "textBoxOrder";
			this.textBoxOrder.Size = new System.Drawing.Size(100, 20);
			this.textBoxOrder.TabIndex = 20;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 37);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(113, 13);
			this.label1.TabIndex = 19;
			this.label1.Text = "Data selection method";
			// 
			// btnReset
			// 
			this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnReset.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnReset.Location = new System.Drawing.Point(16, 82);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(57, 23);
			this.btnReset.TabIndex = 17;
			this.btnReset.Text = "Reset";
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// labelSigDigits
			// 
			this.labelSigDigits.AutoSize = true;
			this.labelSigDigits.Location = new System.Drawing.Point(100, 111);
			this.labelSigDigits.Name = "labelSigDigits";
			this.labelSigDigits.Size = new System.Drawing.Size(133, 13);
			this.labelSigDigits.TabIndex = 11;
			this.labelSigDigits.Text = "Number of significant digits";
			this.labelSigDigits.Visible = false;
			// 
			// textBoxSigDigits
			// 
			this.textBoxSigDigits.Enabled = false;
			this.textBoxSigDigits.Location = new System.Drawing.Point(239, 108);
			this.textBoxSigDigits.Name = "textBoxSigDigits";
			this.textBoxSigDigits.Size = new System.Drawing.Size(100, 20);
			this.textBoxSigDigits.TabIndex = 12;
			this.textBoxSigDigits.Visible = false;
			// 
			// PolynomialFitEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelResults);
			this.Controls.Add(this.panel1);
			this.Name = "PolynomialFitEditorControl";
			this.Size = new System.Drawing.Size(348, 354);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
