namespace LanvaVan.Communication.External
{
	partial class SettingsControlDosino
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.groupBoxDosino = new System.Windows.Forms.GroupBox();
			this.cbParallel = new System.Windows.Forms.CheckBox();
			this.tbName = new System.Windows.Forms.TextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.cbRole3 = new System.Windows.Forms.ComboBox();
			this.cbRole2 = new System.Windows.Forms.ComboBox();
			this.cbRole1 = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbActive1 = new System.Windows.Forms.CheckBox();
			this.tbDiameter1 = new System.Windows.Forms.TextBox();
			this.tbLength1 = new System.Windows.Forms.TextBox();
			this.tbRate1 = new System.Windows.Forms.TextBox();
			this.labelDiameter1 = new System.Windows.Forms.Label();
			this.labelLength1 = new System.Windows.Forms.Label();
			this.labelRate1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbActive2 = new System.Windows.Forms.CheckBox();
			this.tbDiameter2 = new System.Windows.Forms.TextBox();
			this.tbLength2 = new System.Windows.Forms.TextBox();
			this.tbRate2 = new System.Windows.Forms.TextBox();
			this.labelDiameter2 = new System.Windows.Forms.Label();
			this.labelLength2 = new System.Windows.Forms.Label();
			this.labelRate2 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cbActive3 = new System.Windows.Forms.CheckBox();
			this.tbDiameter3 = new System.Windows.Forms.TextBox();
			this.tbLength3 = new System.Windows.Forms.TextBox();
			this.tbRate3 = new System.Windows.Forms.TextBox();
			this.labelDiameter3 = new System.Windows.Forms.Label();
			this.labelLength3 = new System.Windows.Forms.Label();
			this.labelRate3 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.cbActive4 = new System.Windows.Forms.CheckBox();
			this.cbRole4 = new System.Windows.Forms.ComboBox();
			this.tbRate4 = new System.Windows.Forms.TextBox();
			this.labelRate4 = new System.Windows.Forms.Label();
			this.groupBoxDosino.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxDosino
			// 
			this.groupBoxDosino.Controls.Add(this.cbParallel);
			this.groupBoxDosino.Controls.Add(this.tbName);
			this.groupBoxDosino.Controls.Add(this.labelName);
			this.groupBoxDosino.Location = new System.Drawing.Point(0, 3);
			this.groupBoxDosino.Name = "groupBoxDosino";
			this.groupBoxDosino.Size = new System.Drawing.Size(480, 50);
			this.groupBoxDosino.TabIndex = 0;
			this.groupBoxDosino.TabStop = false;
			// 
			// cbParallel
			// 
			this.cbParallel.AutoSize = true;
			this.cbParallel.Location = new System.Drawing.Point(350, 21);
			this.cbParallel.Name = "cbParallel";
			this.cbParallel.Size = new System.Drawing.Size(109, 17);
			this.cbParallel.TabIndex = 2;
			this.cbParallel.Text = "Parallel execution";
			this.cbParallel.UseVisualStyleBackColor = true;
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(220, 19);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(110, 20);
			this.tbName.TabIndex = 1;
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new System.Drawing.Point(6, 22);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(35, 13);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Name";
			// 
			// cbRole3
			// 
			this.cbRole3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRole3.FormattingEnabled = true;
			this.cbRole3.Items.AddRange(new object[] {
			"Dosing port",
			"Fill port",
			"Special port",
			"None"});
			this.cbRole3.Location = new System.Drawing.Point(350, 45);
			this.cbRole3.Name = "cbRole3";
			this.cbRole3.Size = new System.Drawing.Size(102, 21);
			this.cbRole3.TabIndex = 7;
			// 
			// cbRole2
			// 
			this.cbRole2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRole2.FormattingEnabled = true;
			this.cbRole2.Items.AddRange(new object[] {
			"Dosing port",
			"Fill port",
			"Special port",
			"None"});
			this.cbRole2.Location = new System.Drawing.Point(350, 45);
			this.cbRole2.Name = "cbRole2";
			this.cbRole2.Size = new System.Drawing.Size(102, 21);
			this.cbRole2.TabIndex = 5;
			// 
			// cbRole1
			// 
			this.cbRole1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRole1.FormattingEnabled = true;
			this.cbRole1.Items.AddRange(new object[] {
			"Dosing port",
			"Fill port",
			"Special port",
			"None"});
			this.cbRole1.Location = new System.Drawing.Point(350, 45);
			this.cbRole1.Name = "cbRole1";
			this.cbRole1.Size = new System.Drawing.Size(102, 21);
			this.cbRole1.TabIndex = 3;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cbActive1);
			this.groupBox1.Controls.Add(this.tbDiameter1);
			this.groupBox1.Controls.Add(this.tbLength1);
			this.groupBox1.Controls.Add(this.cbRole1);
			this.groupBox1.Controls.Add(this.tbRate1);
			this.groupBox1.Controls.Add(this.labelDiameter1);
			this.groupBox1.Controls.Add(this.labelLength1);
			this.groupBox1.Controls.Add(this.labelRate1);
			this.groupBox1.Location = new System.Drawing.Point(0, 56);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(480, 100);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Port 1 settings";
			// 
			// cbActive1
			// 
			this.cbActive1.AutoSize = true;
			this.cbActive1.Location = new System.Drawing.Point(350, 21);
			this.cbActive1.Name = "cbActive1";
			this.cbActive1.Size = new System.Drawing.Size(56, 17);
			this.cbActive1.TabIndex = 7;
			this.cbActive1.Text = "Active";
			this.cbActive1.UseVisualStyleBackColor = true;
			// 
			// tbDiameter1
			// 
			this.tbDiameter1.Location = new System.Drawing.Point(220, 71);
			this.tbDiameter1.Name = "tbDiameter1";
			this.tbDiameter1.Size = new System.Drawing.Size(110, 20);
			this.tbDiameter1.TabIndex = 5;
			// 
			// tbLength1
			// 
			this.tbLength1.Location = new System.Drawing.Point(220, 44);
			this.tbLength1.Name = "tbLength1";
			this.tbLength1.Size = new System.Drawing.Size(110, 20);
			this.tbLength1.TabIndex = 3;
			// 
			// tbRate1
			// 
			this.tbRate1.Location = new System.Drawing.Point(220, 18);
			this.tbRate1.Name = "tbRate1";
			this.tbRate1.Size = new System.Drawing.Size(110, 20);
			this.tbRate1.TabIndex = 1;
			// 
			// labelDiameter1
			// 
			this.labelDiameter1.AutoSize = true;
			this.labelDiameter1.Location = new System.Drawing.Point(6, 74);
			this.labelDiameter1.Name = "labelDiameter1";
			this.labelDiameter1.Size = new System.Drawing.Size(100, 13);
			this.labelDiameter1.TabIndex = 4;
			this.labelDiameter1.Text = "Tube diameter (mm)";
			// 
			// labelLength1
			// 
			this.labelLength1.AutoSize = true;
			this.labelLength1.Location = new System.Drawing.Point(6, 48);
			this.labelLength1.Name = "labelLength1";
			this.labelLength1.Size = new System.Drawing.Size(89, 13);
			this.labelLength1.TabIndex = 2;
			this.labelLength1.Text = "Tube length (mm)";
			// 
			// labelRate1
			// 
			this.labelRate1.AutoSize = true;
			this.labelRate1.Location = new System.Drawing.Point(6, 22);
			this.labelRate1.Name = "labelRate1";
			this.labelRate1.Size = new System.Drawing.Size(155, 13);
			this.labelRate1.TabIndex = 0;
			this.labelRate1.Text = "Rate (0.01 ml/min - 166 ml/min)";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.cbActive2);
			this.groupBox2.Controls.Add(this.tbDiameter2);
			this.groupBox2.Controls.Add(this.cbRole2);
			this.groupBox2.Controls.Add(this.tbLength2);
			this.groupBox2.Controls.Add(this.tbRate2);
			this.groupBox2.Controls.Add(this.labelDiameter2);
			this.groupBox2.Controls.Add(this.labelLength2);
			this.groupBox2.Controls.Add(this.labelRate2);
			this.groupBox2.Location = new System.Drawing.Point(0, 162);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(480, 100);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Port 2 settings";
			// 
			// cbActive2
			// 
			this.cbActive2.AutoSize = true;
			this.cbActive2.Location = new System.Drawing.Point(350, 21);
			this.cbActive2.Name = "cbActive2";
			this.cbActive2.Size = new System.Drawing.Size(56, 17);
			this.cbActive2.TabIndex = 6;
			this.cbActive2.Text = "Active";
			this.cbActive2.UseVisualStyleBackColor = true;
			// 
			// tbDiameter2
			// 
			this.tbDiameter2.Location = new System.Drawing.Point(220, 71);
			this.tbDiameter2.Name = "tbDiameter2";
			this.tbDiameter2.Size = new System.Drawing.Size(110, 20);
			this.tbDiameter2.TabIndex = 5;
			// 
			// tbLength2
			// 
			this.tbLength2.Location = new System.Drawing.Point(220, 45);
			this.tbLength2.Name = "tbLength2";
			this.tbLength2.Size = new System.Drawing.Size(110, 20);
			this.tbLength2.TabIndex = 3;
			// 
			// tbRate2
			// 
			this.tbRate2.Location = new System.Drawing.Point(220, 19);
			this.tbRate2.Name = "tbRate2";
			this.tbRate2.Size = new System.Drawing.Size(110, 20);
			this.tbRate2.TabIndex = 1;
			// 
			// labelDiameter2
			// 
			this.labelDiameter2.AutoSize = true;
			this.labelDiameter2.Location = new System.Drawing.Point(6, 69);
			this.labelDiameter2.Name = "labelDiameter2";
			this.labelDiameter2.Size = new System.Drawing.Size(100, 13);
			this.labelDiameter2.TabIndex = 4;
			this.labelDiameter2.Text = "Tube diameter (mm)";
			// 
			// labelLength2
			// 
			this.labelLength2.AutoSize = true;
			this.labelLength2.Location = new System.Drawing.Point(6, 48);
			this.labelLength2.Name = "labelLength2";
			this.labelLength2.Size = new System.Drawing.Size(89, 13);
			this.labelLength2.TabIndex = 2;
			this.labelLength2.Text = "Tube length (mm)";
			// 
			// labelRate2
			// 
			this.labelRate2.AutoSize = true;
			this.labelRate2.Location = new System.Drawing.Point(6, 22);
			this.labelRate2.Name = "labelRate2";
			this.labelRate2.Size = new System.Drawing.Size(155, 13);
			this.labelRate2.TabIndex = 0;
			this.labelRate2.Text = "Rate (0.01 ml/min - 166 ml/min)";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cbActive3);
			this.groupBox3.Controls.Add(this.cbRole3);
			this.groupBox3.Controls.Add(this.tbDiameter3);
			this.groupBox3.Controls.Add(this.tbLength3);
			this.groupBox3.Controls.Add(this.tbRate3);
			this.groupBox3.Controls.Add(this.labelDiameter3);
			this.groupBox3.Controls.Add(this.labelLength3);
			this.groupBox3.Controls.Add(this.labelRate3);
			this.groupBox3.Location = new System.Drawing.Point(0, 268);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(480, 100);
			this.groupBox3.TabIndex = 3;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Port 3 settings";
			// 
			// cbActive3
			// 
			this.cbActive3.AutoSize = true;
			this.cbActive3.Location = new System.Drawing.Point(350, 21);
			this.cbActive3.Name = "cbActive3";
			this.cbActive3.Size = new System.Drawing.Size(56, 17);
			this.cbActive3.TabIndex = 8;
			this.cbActive3.Text = "Active";
			this.cbActive3.UseVisualStyleBackColor = true;
			// 
			// tbDiameter3
			// 
			this.tbDiameter3.Location = new System.Drawing.Point(220, 71);
			this.tbDiameter3.Name = "tbDiameter3";
			this.tbDiameter3.Size = new System.Drawing.Size(110, 20);
			this.tbDiameter3.TabIndex = 5;
			// 
			// tbLength3
			// 
			this.tbLength3.Location = new System.Drawing.Point(220, 45);
			this.tbLength3.Name = "tbLength3";
			this.tbLength3.Size = new System.Drawing.Size(110, 20);
			this.tbLength3.TabIndex = 3;
			// 
			// tbRate3
			// 
			this.tbRate3.Location = new System.Drawing.Point(220, 19);
			this.tbRate3.Name = "tbRate3";
			this.tbRate3.Size = new System.Drawing.Size(110, 20);
			this.tbRate3.TabIndex = 1;
			// 
			// labelDiameter3
			// 
			this.labelDiameter3.AutoSize = true;
			this.labelDiameter3.Location = new System.Drawing.Point(6, 74);
			this.labelDiameter3.Name = "labelDiameter3";
			this.labelDiameter3.Size = new System.Drawing.Size(100, 13);
			this.labelDiameter3.TabIndex = 4;
			this.labelDiameter3.Text = "Tube diameter (mm)";
			// 
			// labelLength3
			// 
			this.labelLength3.AutoSize = true;
			this.labelLength3.Location = new System.Drawing.Point(6, 48);
			this.labelLength3.Name = "labelLength3";
			this.labelLength3.Size = new System.Drawing.Size(89, 13);
			this.labelLength3.TabIndex = 2;
			this.labelLength3.Text = "Tube length (mm)";
			// 
			// labelRate3
			// 
			this.labelRate3.AutoSize = true;
			this.labelRate3.Location = new System.Drawing.Point(6, 22);
			this.labelRate3.Name = "labelRate3";
			this.labelRate3.Size = new System.Drawing.Size(155, 13);
			this.labelRate3.TabIndex = 0;
			this.labelRate3.Text = "Rate (0.01 ml/min - 166 ml/min)";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.cbActive4);
			this.groupBox4.Controls.Add(this.cbRole4);
			this.groupBox4.Controls.Add(this.tbRate4);
			this.groupBox4.Controls.Add(this.labelRate4);
			this.groupBox4.Location = new System.Drawing.Point(0, 374);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(480, 77);
			this.groupBox4.TabIndex = 4;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Port 4 settings";
			// 
			// cbActive4
			// 
			this.cbActive4.AutoSize = true;
			this.cbActive4.Location = new System.Drawing.Point(350, 21);
			this.cbActive4.Name = "cbActive4";
			this.cbActive4.Size = new System.Drawing.Size(56, 17);
			this.cbActive4.TabIndex = 9;
			this.cbActive4.Text = "Active";
			this.cbActive4.UseVisualStyleBackColor = true;
			// 
			// cbRole4
			// 
			this.cbRole4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRole4.FormattingEnabled = true;
			this.cbRole4.Items.AddRange(new object[] {
			"Dosing port",
			"Fill port",
			"Special port",
			"None"});
			this.cbRole4.Location = new System.Drawing.Point(350, 45);
			this.cbRole4.Name = "cbRole4";
			this.cbRole4.Size = new System.Drawing.Size(102, 21);
			this.cbRole4.TabIndex = 8;
			// 
			// tbRate4
			// 
			this.tbRate4.Location = new System.Drawing.Point(220, 19);
			this.tbRate4.Name = "tbRate4";
			this.tbRate4.Size = new System.Drawing.Size(110, 20);
			this.tbRate4.TabIndex = 1;
			// 
			// labelRate4
			// 
			this.labelRate4.AutoSize = true;
			this.labelRate4.Location = new System.Drawing.Point(6, 22);
			this.labelRate4.Name = "labelRate4";
			this.labelRate4.Size = new System.Drawing.Size(155, 13);
			this.labelRate4.TabIndex = 0;
			this.labelRate4.Text = "Rate (0.01 ml/min - 166 ml/min)";
			// 
			// SettingsControlDosino
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBoxDosino);
			this.Name = "SettingsControlDosino";
			this.groupBoxDosino.ResumeLayout(false);
			this.groupBoxDosino.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox groupBoxDosino;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox cbRole3;
		private System.Windows.Forms.ComboBox cbRole2;
		private System.Windows.Forms.ComboBox cbRole1;
		private System.Windows.Forms.TextBox tbDiameter1;
		private System.Windows.Forms.TextBox tbLength1;
		private System.Windows.Forms.TextBox tbRate1;
		private System.Windows.Forms.Label labelDiameter1;
		private System.Windows.Forms.Label labelLength1;
		private System.Windows.Forms.Label labelRate1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox tbDiameter2;
		private System.Windows.Forms.TextBox tbLength2;
		private System.Windows.Forms.TextBox tbRate2;
		private System.Windows.Forms.Label labelDiameter2;
		private System.Windows.Forms.Label labelLength2;
		private System.Windows.Forms.Label labelRate2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox tbDiameter3;
		private System.Windows.Forms.TextBox tbLength3;
		private System.Windows.Forms.TextBox tbRate3;
		private System.Windows.Forms.Label labelDiameter3;
		private System.Windows.Forms.Label labelLength3;
		private System.Windows.Forms.Label labelRate3;
		private System.Windows.Forms.CheckBox cbParallel;
		private System.Windows.Forms.CheckBox cbActive1;
		private System.Windows.Forms.CheckBox cbActive2;
		private System.Windows.Forms.CheckBox cbActive3;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox cbActive4;
		private System.Windows.Forms.ComboBox cbRole4;
		private System.Windows.Forms.TextBox tbRate4;
		private System.Windows.Forms.Label labelRate4;
	}
}
