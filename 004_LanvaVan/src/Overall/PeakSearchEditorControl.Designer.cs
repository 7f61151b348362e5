namespace LanvaVan.Overall
{
	partial class PeakSearchEditorControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnReset = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.radioReverse = new System.Windows.Forms.RadioButton();
			this.radioForward = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioManual = new System.Windows.Forms.RadioButton();
			this.radioAutomatic = new System.Windows.Forms.RadioButton();
			this.labelPeakType = new System.Windows.Forms.Label();
			this.labelSigDigits = new System.Windows.Forms.Label();
			this.textBoxSigDigits = new System.Windows.Forms.TextBox();
			this.labelSearchWindow = new System.Windows.Forms.Label();
			this.labelMinPeakWidth = new System.Windows.Forms.Label();
			this.textBoxMinPeakWidth = new System.Windows.Forms.TextBox();
			this.textBoxMinPeakHeigt = new System.Windows.Forms.TextBox();
			this.labelMinPeakHeigt = new System.Windows.Forms.Label();
			this.labelSearchMode = new System.Windows.Forms.Label();
			this.comboBoxBaselineMode = new System.Windows.Forms.ComboBox();
			this.labelBaselineMode = new System.Windows.Forms.Label();
			this.panelResults = new System.Windows.Forms.Panel();
			this.dataResults = new System.Windows.Forms.DataGridView();
			this.numericSearchWindow = new System.Windows.Forms.NumericUpDown();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panelResults.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataResults)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericSearchWindow)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.AutoSize = true;
			this.panel1.Controls.Add(this.numericSearchWindow);
			this.panel1.Controls.Add(this.btnReset);
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.labelPeakType);
			this.panel1.Controls.Add(this.labelSigDigits);
			this.panel1.Controls.Add(this.textBoxSigDigits);
			this.panel1.Controls.Add(this.labelSearchWindow);
			this.panel1.Controls.Add(this.labelMinPeakWidth);
			this.panel1.Controls.Add(this.textBoxMinPeakWidth);
			this.panel1.Controls.Add(this.textBoxMinPeakHeigt);
			this.panel1.Controls.Add(this.labelMinPeakHeigt);
			this.panel1.Controls.Add(this.labelSearchMode);
			this.panel1.Controls.Add(this.comboBoxBaselineMode);
			this.panel1.Controls.Add(this.labelBaselineMode);
			this.panel1.Location = new System.Drawing.Point(3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(340, 181);
			this.panel1.TabIndex = 0;
			// 
			// btnReset
			// 
			this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnReset.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnReset.Location = new System.Drawing.Point(6, 155);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(57, 23);
			this.btnReset.TabIndex = 18;
			this.btnReset.Text = "Reset";
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.radioReverse);
			this.panel3.Controls.Add(this.radioForward);
			this.panel3.Location = new System.Drawing.Point(174, 158);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(138, 15);
			this.panel3.TabIndex = 17;
			// 
			// radioReverse
			// 
			this.radioReverse.AutoSize = true;
			this.radioReverse.Location = new System.Drawing.Point(78, 0);
			this.radioReverse.Name = "radioReverse";
			this.radioReverse.Size = new System.Drawing.Size(65, 17);
			this.radioReverse.TabIndex = 17;
			this.radioReverse.TabStop = true;
			this.radioReverse.Text = "Reverse";
			this.radioReverse.UseVisualStyleBackColor = true;
			// 
			// radioForward
			// 
			this.radioForward.AutoSize = true;
			this.radioForward.Location = new System.Drawing.Point(0, 0);
			this.radioForward.Name = "radioForward";
			this.radioForward.Size = new System.Drawing.Size(63, 17);
			this.radioForward.TabIndex = 16;
			this.radioForward.TabStop = true;
			this.radioForward.Text = "Forward";
			this.radioForward.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.radioManual);
			this.panel2.Controls.Add(this.radioAutomatic);
			this.panel2.Location = new System.Drawing.Point(174, 4);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(153, 15);
			this.panel2.TabIndex = 16;
			// 
			// radioManual
			// 
			this.radioManual.AutoSize = true;
			this.radioManual.Location = new System.Drawing.Point(78, 0);
			this.radioManual.Name = "radioManual";
			this.radioManual.Size = new System.Drawing.Size(60, 17);
			this.radioManual.TabIndex = 4;
			this.radioManual.TabStop = true;
			this.radioManual.Text = "Manual";
			this.radioManual.UseVisualStyleBackColor = true;
			// 
			// radioAutomatic
			// 
			this.radioAutomatic.AutoSize = true;
			this.radioAutomatic.Location = new System.Drawing.Point(0, 0);
			this.radioAutomatic.Name = "radioAutomatic";
			this.radioAutomatic.Size = new System.Drawing.Size(72, 17);
			this.radioAutomatic.TabIndex = 3;
			this.radioAutomatic.TabStop = true;
			this.radioAutomatic.Text = "Automatic";
			this.radioAutomatic.UseVisualStyleBackColor = true;
			// 
			// labelPeakType
			// 
			this.labelPeakType.AutoSize = true;
			this.labelPeakType.Location = new System.Drawing.Point(77, 160);
			this.labelPeakType.Name = "labelPeakType";
			this.labelPeakType.Size = new System.Drawing.Size(59, 13);
			this.labelPeakType.TabIndex = 13;
			this.labelPeakType.Text = "Peak Type";
			// 
			// labelSigDigits
			// 
			this.labelSigDigits.AutoSize = true;
			this.labelSigDigits.Location = new System.Drawing.Point(3, 135);
			this.labelSigDigits.Name = "labelSigDigits";
			this.labelSigDigits.Size = new System.Drawing.Size(133, 13);
			this.labelSigDigits.TabIndex = 11;
			this.labelSigDigits.Text = "Number of significant digits";
			// 
			// textBoxSigDigits
			// 
			this.textBoxSigDigits.Location = new System.Drawing.Point(174, 132);
			this.textBoxSigDigits.Name = "textBoxSigDigits";
			this.textBoxSigDigits.Size = new System.Drawing.Size(41, 20);
			this.textBoxSigDigits.TabIndex = 12;
			// 
			// labelSearchWindow
			// 
			this.labelSearchWindow.AutoSize = true;
			this.labelSearchWindow.Location = new System.Drawing.Point(3, 109);
			this.labelSearchWindow.Name = "labelSearchWindow";
			this.labelSearchWindow.Size = new System.Drawing.Size(149, 13);
			this.labelSearchWindow.TabIndex = 9;
			this.labelSearchWindow.Text = "Nr. of points in search window";
			// 
			// labelMinPeakWidth
			// 
			this.labelMinPeakWidth.AutoSize = true;
			this.labelMinPeakWidth.Location = new System.Drawing.Point(3, 83);
			this.labelMinPeakWidth.Name = "labelMinPeakWidth";
			this.labelMinPeakWidth.Size = new System.Drawing.Size(103, 13);
			this.labelMinPeakWidth.TabIndex = 7;
			this.labelMinPeakWidth.Text = "Minimum peak width";
			// 
			// textBoxMinPeakWidth
			// 
			this.textBoxMinPeakWidth.Location = new System.Drawing.Point(174, 80);
			this.textBoxMinPeakWidth.Name = "textBoxMinPeakWidth";
			this.textBoxMinPeakWidth.Size = new System.Drawing.Size(104, 20);
			this.textBoxMinPeakWidth.TabIndex = 8;
			// 
			// textBoxMinPeakHeigt
			// 
			this.textBoxMinPeakHeigt.Location = new System.Drawing.Point(174, 54);
			this.textBoxMinPeakHeigt.Name = "textBoxMinPeakHeigt";
			this.textBoxMinPeakHeigt.Size = new System.Drawing.Size(104, 20);
			this.textBoxMinPeakHeigt.TabIndex = 6;
			// 
			// labelMinPeakHeigt
			// 
			this.labelMinPeakHeigt.AutoSize = true;
			this.labelMinPeakHeigt.Location = new System.Drawing.Point(3, 57);
			this.labelMinPeakHeigt.Name = "labelMinPeakHeigt";
			this.labelMinPeakHeigt.Size = new System.Drawing.Size(107, 13);
			this.labelMinPeakHeigt.TabIndex = 5;
			this.labelMinPeakHeigt.Text = "Minimum peak height";
			// 
			// labelSearchMode
			// 
			this.labelSearchMode.AutoSize = true;
			this.labelSearchMode.Location = new System.Drawing.Point(3, 6);
			this.labelSearchMode.Name = "labelSearchMode";
			this.labelSearchMode.Size = new System.Drawing.Size(70, 13);
			this.labelSearchMode.TabIndex = 0;
			this.labelSearchMode.Text = "Search mode";
			// 
			// comboBoxBaselineMode
			// 
			this.comboBoxBaselineMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBaselineMode.FormattingEnabled = true;
			this.comboBoxBaselineMode.Location = new System.Drawing.Point(174, 27);
			this.comboBoxBaselineMode.Name = "comboBoxBaselineMode";
			this.comboBoxBaselineMode.Size = new System.Drawing.Size(121, 21);
			this.comboBoxBaselineMode.TabIndex = 4;
			// 
			// labelBaselineMode
			// 
			this.labelBaselineMode.AutoSize = true;
			this.labelBaselineMode.Location = new System.Drawing.Point(3, 30);
			this.labelBaselineMode.Name = "labelBaselineMode";
			this.labelBaselineMode.Size = new System.Drawing.Size(79, 13);
			this.labelBaselineMode.TabIndex = 3;
			this.labelBaselineMode.Text = "Base line mode";
			// 
			// panelResults
			// 
			this.panelResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panelResults.AutoSize = true;
			this.panelResults.Controls.Add(this.dataResults);
			this.panelResults.Location = new System.Drawing.Point(3, 190);
			this.panelResults.Name = "panelResults";
			this.panelResults.Size = new System.Drawing.Size(337, 160);
			this.panelResults.TabIndex = 4;
			// 
			// dataResults
			// 
			this.dataResults.AllowUserToAddRows = false;
			this.dataResults.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
			this.dataResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataResults.Location = new System.Drawing.Point(0, 0);
			this.dataResults.Name = "dataResults";
			this.dataResults.Size = new System.Drawing.Size(337, 160);
			this.dataResults.TabIndex = 0;
			// 
			// numericSearchWindow
			// 
			this.numericSearchWindow.Location = new System.Drawing.Point(174, 107);
			this.numericSearchWindow.Minimum = new decimal(new int[] {
			2,
			0,
			0,
			0});
			this.numericSearchWindow.Name = "numericSearchWindow";
			this.numericSearchWindow.Size = new System.Drawing.Size(104, 20);
			this.numericSearchWindow.TabIndex = 19;
			this.numericSearchWindow.Value = new decimal(new int[] {
			3,
			0,
			0,
			0});
			// 
			// PeakSearchEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelResults);
			this.Controls.Add(this.panel1);
			this.Name = "PeakSearchEditorControl";
			this.Size = new System.Drawing.Size(343, 353);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.panelResults.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataResults)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericSearchWindow)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelPeakType;
		private System.Windows.Forms.Label labelSigDigits;
		private System.Windows.Forms.TextBox textBoxSigDigits;
		private System.Windows.Forms.Label labelSearchWindow;
		private System.Windows.Forms.Label labelMinPeakWidth;
		private System.Windows.Forms.TextBox textBoxMinPeakWidth;
		private System.Windows.Forms.TextBox textBoxMinPeakHeigt;
		private System.Windows.Forms.Label labelMinPeakHeigt;
		private System.Windows.Forms.Label labelSearchMode;
		private System.Windows.Forms.ComboBox comboBoxBaselineMode;
		private System.Windows.Forms.Label labelBaselineMode;
		private System.Windows.Forms.Panel panelResults;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.RadioButton radioReverse;
		private System.Windows.Forms.RadioButton radioForward;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RadioButton radioManual;
		private System.Windows.Forms.RadioButton radioAutomatic;
		private System.Windows.Forms.DataGridView dataResults;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.NumericUpDown numericSearchWindow;
	}
}
