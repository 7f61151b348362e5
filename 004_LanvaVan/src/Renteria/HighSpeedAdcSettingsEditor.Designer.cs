namespace LanvaVan.Renteria
{
    partial class HighSpeedAdcSettingsEditor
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

        private void InitializeComponent()
        {
            this.groupBoxChannel1 = new System.Windows.Forms.GroupBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButtonChannel1Gain20 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel1Gain25 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel1Gain100 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel1Gain10 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel1Gain5 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel1Gain1 = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonChannel1Extern = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel1Intern = new System.Windows.Forms.RadioButton();
            this.groupBoxChannel2 = new System.Windows.Forms.GroupBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.radioButtonChannel2Gain20 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel2Gain25 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel2Gain100 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel2Gain10 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel2Gain5 = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel2Gain1 = new System.Windows.Forms.RadioButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.radioButtonChannel2Extern = new System.Windows.Forms.RadioButton();
            this.radioButtonChannel2Intern = new System.Windows.Forms.RadioButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.btnOK = new System.Windows.Forms.Button();
            this.panelCommands = new System.Windows.Forms.Panel();
            this.groupBoxChannel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBoxChannel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panelCommands.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxChannel1
            // 
            this.groupBoxChannel1.Controls.Add(this.panel2);
            this.groupBoxChannel1.Controls.Add(this.panel1);
            this.groupBoxChannel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxChannel1.Location = new System.Drawing.Point(3, 3);
            this.groupBoxChannel1.Name = "groupBoxChannel1";
            this.groupBoxChannel1.Size = new System.Drawing.Size(281, 125);
            this.groupBoxChannel1.TabIndex = 0;
            this.groupBoxChannel1.TabStop = false;
            this.groupBoxChannel1.Text = "Channel 1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioButtonChannel1Gain20);
            this.panel2.Controls.Add(this.radioButtonChannel1Gain25);
            this.panel2.Controls.Add(this.radioButtonChannel1Gain100);
            this.panel2.Controls.Add(this.radioButtonChannel1Gain10);
            this.panel2.Controls.Add(this.radioButtonChannel1Gain5);
            this.panel2.Controls.Add(this.radioButtonChannel1Gain1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(119, 16);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(159, 106);
            this.panel2.TabIndex = 1;
            // 
            // radioButtonChannel1Gain20
            // 
            this.radioButtonChannel1Gain20.AutoSize = true;
            this.radioButtonChannel1Gain20.Location = new System.Drawing.Point(43, 67);
            this.radioButtonChannel1Gain20.Name = "radioButtonChannel1Gain20";
            this.radioButtonChannel1Gain20.Size = new System.Drawing.Size(62, 17);
            this.radioButtonChannel1Gain20.TabIndex = 1;
            this.radioButtonChannel1Gain20.Text = "Gain 20";
            this.radioButtonChannel1Gain20.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel1Gain25
            // 
            this.radioButtonChannel1Gain25.AutoSize = true;
            this.radioButtonChannel1Gain25.Location = new System.Drawing.Point(43, 22);
            this.radioButtonChannel1Gain25.Name = "radioButtonChannel1Gain25";
            this.radioButtonChannel1Gain25.Size = new System.Drawing.Size(65, 17);
            this.radioButtonChannel1Gain25.TabIndex = 0;
            this.radioButtonChannel1Gain25.Text = "Gain 2.5";
            this.radioButtonChannel1Gain25.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel1Gain100
            // 
            this.radioButtonChannel1Gain100.AutoSize = true;
            this.radioButtonChannel1Gain100.Location = new System.Drawing.Point(43, 82);
            this.radioButtonChannel1Gain100.Name = "radioButtonChannel1Gain100";
            this.radioButtonChannel1Gain100.Size = new System.Drawing.Size(68, 17);
            this.radioButtonChannel1Gain100.TabIndex = 0;
            this.radioButtonChannel1Gain100.Text = "Gain 100";
            this.radioButtonChannel1Gain100.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel1Gain10
            // 
            this.radioButtonChannel1Gain10.AutoSize = true;
            this.radioButtonChannel1Gain10.Location = new System.Drawing.Point(43, 52);
            this.radioButtonChannel1Gain10.Name = "radioButtonChannel1Gain10";
            this.radioButtonChannel1Gain10.Size = new System.Drawing.Size(62, 17);
            this.radioButtonChannel1Gain10.TabIndex = 0;
            this.radioButtonChannel1Gain10.Text = "Gain 10";
            this.radioButtonChannel1Gain10.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel1Gain5
            // 
            this.radioButtonChannel1Gain5.AutoSize = true;
            this.radioButtonChannel1Gain5.Location = new System.Drawing.Point(43, 37);
            this.radioButtonChannel1Gain5.Name = "radioButtonChannel1Gain5";
            this.radioButtonChannel1Gain5.Size = new System.Drawing.Size(56, 17);
            this.radioButtonChannel1Gain5.TabIndex = 0;
            this.radioButtonChannel1Gain5.Text = "Gain 5";
            this.radioButtonChannel1Gain5.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel1Gain1
            // 
            this.radioButtonChannel1Gain1.AutoSize = true;
            this.radioButtonChannel1Gain1.Checked = true;
            this.radioButtonChannel1Gain1.Location = new System.Drawing.Point(43, 7);
            this.radioButtonChannel1Gain1.Name = "radioButtonChannel1Gain1";
            this.radioButtonChannel1Gain1.Size = new System.Drawing.Size(56, 17);
            this.radioButtonChannel1Gain1.TabIndex = 0;
            this.radioButtonChannel1Gain1.TabStop = true;
            this.radioButtonChannel1Gain1.Text = "Gain 1";
            this.radioButtonChannel1Gain1.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButtonChannel1Extern);
            this.panel1.Controls.Add(this.radioButtonChannel1Intern);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(3, 16);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(116, 106);
            this.panel1.TabIndex = 0;
            // 
            // radioButtonChannel1Extern
            // 
            this.radioButtonChannel1Extern.AutoSize = true;
            this.radioButtonChannel1Extern.Location = new System.Drawing.Point(14, 37);
            this.radioButtonChannel1Extern.Name = "radioButtonChannel1Extern";
            this.radioButtonChannel1Extern.Size = new System.Drawing.Size(63, 17);
            this.radioButtonChannel1Extern.TabIndex = 1;
            this.radioButtonChannel1Extern.Text = "External";
            this.radioButtonChannel1Extern.UseVisualStyleBackColor = true;
            this.radioButtonChannel1Extern.CheckedChanged += new System.EventHandler(this.radioButtonChannel1Selection_CheckedChanged);
            // 
            // radioButtonChannel1Intern
            // 
            this.radioButtonChannel1Intern.AutoSize = true;
            this.radioButtonChannel1Intern.Checked = true;
            this.radioButtonChannel1Intern.Location = new System.Drawing.Point(14, 7);
            this.radioButtonChannel1Intern.Name = "radioButtonChannel1Intern";
            this.radioButtonChannel1Intern.Size = new System.Drawing.Size(66, 17);
            this.radioButtonChannel1Intern.TabIndex = 0;
            this.radioButtonChannel1Intern.TabStop = true;
            this.radioButtonChannel1Intern.Text = "Potential";
            this.radioButtonChannel1Intern.UseVisualStyleBackColor = true;
            this.radioButtonChannel1Intern.CheckedChanged += new System.EventHandler(this.radioButtonChannel1Selection_CheckedChanged);
            // 
            // groupBoxChannel2
            // 
            this.groupBoxChannel2.Controls.Add(this.panel3);
            this.groupBoxChannel2.Controls.Add(this.panel4);
            this.groupBoxChannel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxChannel2.Location = new System.Drawing.Point(3, 128);
            this.groupBoxChannel2.Name = "groupBoxChannel2";
            this.groupBoxChannel2.Size = new System.Drawing.Size(281, 127);
            this.groupBoxChannel2.TabIndex = 0;
            this.groupBoxChannel2.TabStop = false;
            this.groupBoxChannel2.Text = "Channel 2";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.radioButtonChannel2Gain20);
            this.panel3.Controls.Add(this.radioButtonChannel2Gain25);
            this.panel3.Controls.Add(this.radioButtonChannel2Gain100);
            this.panel3.Controls.Add(this.radioButtonChannel2Gain10);
            this.panel3.Controls.Add(this.radioButtonChannel2Gain5);
            this.panel3.Controls.Add(this.radioButtonChannel2Gain1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(119, 16);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(159, 108);
            this.panel3.TabIndex = 1;
            // 
            // radioButtonChannel2Gain20
            // 
            this.radioButtonChannel2Gain20.AutoSize = true;
            this.radioButtonChannel2Gain20.Location = new System.Drawing.Point(43, 67);
            this.radioButtonChannel2Gain20.Name = "radioButtonChannel2Gain20";
            this.radioButtonChannel2Gain20.Size = new System.Drawing.Size(62, 17);
            this.radioButtonChannel2Gain20.TabIndex = 6;
            this.radioButtonChannel2Gain20.Text = "Gain 20";
            this.radioButtonChannel2Gain20.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel2Gain25
            // 
            this.radioButtonChannel2Gain25.AutoSize = true;
            this.radioButtonChannel2Gain25.Location = new System.Drawing.Point(43, 22);
            this.radioButtonChannel2Gain25.Name = "radioButtonChannel2Gain25";
            this.radioButtonChannel2Gain25.Size = new System.Drawing.Size(65, 17);
            this.radioButtonChannel2Gain25.TabIndex = 4;
            this.radioButtonChannel2Gain25.Text = "Gain 2.5";
            this.radioButtonChannel2Gain25.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel2Gain100
            // 
            this.radioButtonChannel2Gain100.AutoSize = true;
            this.radioButtonChannel2Gain100.Location = new System.Drawing.Point(43, 82);
            this.radioButtonChannel2Gain100.Name = "radioButtonChannel2Gain100";
            this.radioButtonChannel2Gain100.Size = new System.Drawing.Size(68, 17);
            this.radioButtonChannel2Gain100.TabIndex = 5;
            this.radioButtonChannel2Gain100.Text = "Gain 100";
            this.radioButtonChannel2Gain100.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel2Gain10
            // 
            this.radioButtonChannel2Gain10.AutoSize = true;
            this.radioButtonChannel2Gain10.Location = new System.Drawing.Point(43, 52);
            this.radioButtonChannel2Gain10.Name = "radioButtonChannel2Gain10";
            this.radioButtonChannel2Gain10.Size = new System.Drawing.Size(62, 17);
            this.radioButtonChannel2Gain10.TabIndex = 3;
            this.radioButtonChannel2Gain10.Text = "Gain 10";
            this.radioButtonChannel2Gain10.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel2Gain5
            // 
            this.radioButtonChannel2Gain5.AutoSize = true;
            this.radioButtonChannel2Gain5.Location = new System.Drawing.Point(43, 37);
            this.radioButtonChannel2Gain5.Name = "radioButtonChannel2Gain5";
            this.radioButtonChannel2Gain5.Size = new System.Drawing.Size(56, 17);
            this.radioButtonChannel2Gain5.TabIndex = 1;
            this.radioButtonChannel2Gain5.Text = "Gain 5";
            this.radioButtonChannel2Gain5.UseVisualStyleBackColor = true;
            // 
            // radioButtonChannel2Gain1
            // 
            this.radioButtonChannel2Gain1.AutoSize = true;
            this.radioButtonChannel2Gain1.Checked = true;
            this.radioButtonChannel2Gain1.Location = new System.Drawing.Point(43, 7);
            this.radioButtonChannel2Gain1.Name = "radioButtonChannel2Gain1";
            this.radioButtonChannel2Gain1.Size = new System.Drawing.Size(56, 17);
            this.radioButtonChannel2Gain1.TabIndex = 2;
            this.radioButtonChannel2Gain1.TabStop = true;
            this.radioButtonChannel2Gain1.Text = "Gain 1";
            this.radioButtonChannel2Gain1.UseVisualStyleBackColor = true;
            this.radioButtonChannel2Gain1.CheckedChanged += new System.EventHandler(this.radioButtonChannel2Gain_CheckedChanged);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.radioButtonChannel2Extern);
            this.panel4.Controls.Add(this.radioButtonChannel2Intern);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel4.Location = new System.Drawing.Point(3, 16);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(116, 108);
            this.panel4.TabIndex = 0;
            // 
            // radioButtonChannel2Extern
            // 
            this.radioButtonChannel2Extern.AutoSize = true;
            this.radioButtonChannel2Extern.Location = new System.Drawing.Point(14, 37);
            this.radioButtonChannel2Extern.Name = "radioButtonChannel2Extern";
            this.radioButtonChannel2Extern.Size = new System.Drawing.Size(63, 17);
            this.radioButtonChannel2Extern.TabIndex = 1;
            this.radioButtonChannel2Extern.Text = "External";
            this.radioButtonChannel2Extern.UseVisualStyleBackColor = true;
            this.radioButtonChannel2Extern.CheckedChanged += new System.EventHandler(this.radioButtonChannel2Selection_CheckedChanged);
            // 
            // radioButtonChannel2Intern
            // 
            this.radioButtonChannel2Intern.AutoSize = true;
            this.radioButtonChannel2Intern.Checked = true;
            this.radioButtonChannel2Intern.Location = new System.Drawing.Point(14, 7);
            this.radioButtonChannel2Intern.Name = "radioButtonChannel2Intern";
            this.radioButtonChannel2Intern.Size = new System.Drawing.Size(59, 17);
            this.radioButtonChannel2Intern.TabIndex = 0;
            this.radioButtonChannel2Intern.TabStop = true;
            this.radioButtonChannel2Intern.Text = "Current";
            this.radioButtonChannel2Intern.UseVisualStyleBackColor = true;
            this.radioButtonChannel2Intern.CheckedChanged += new System.EventHandler(this.radioButtonChannel2Selection_CheckedChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(295, 285);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBoxChannel2);
            this.tabPage1.Controls.Add(this.groupBoxChannel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(287, 256);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Channel 1 & 2";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.propertyGrid1);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(287, 256);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Advanced";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(3, 3);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(281, 230);
            this.propertyGrid1.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(208, 13);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // panelCommands
            // 
            this.panelCommands.Controls.Add(this.btnOK);
            this.panelCommands.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelCommands.Location = new System.Drawing.Point(0, 285);
            this.panelCommands.Name = "panelCommands";
            this.panelCommands.Size = new System.Drawing.Size(295, 48);
            this.panelCommands.TabIndex = 1;
            // 
            // HighSpeedAdcSettingsEditor
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(295, 333);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panelCommands);
            this.MinimumSize = new System.Drawing.Size(303, 329);
            this.Name = "HighSpeedAdcSettingsEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ADC settings";
            this.groupBoxChannel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBoxChannel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panelCommands.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBoxChannel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButtonChannel1Extern;
        private System.Windows.Forms.RadioButton radioButtonChannel1Intern;
        private System.Windows.Forms.RadioButton radioButtonChannel1Gain25;
        private System.Windows.Forms.RadioButton radioButtonChannel1Gain100;
        private System.Windows.Forms.RadioButton radioButtonChannel1Gain10;
        private System.Windows.Forms.RadioButton radioButtonChannel1Gain5;
        private System.Windows.Forms.RadioButton radioButtonChannel1Gain1;
        private System.Windows.Forms.GroupBox groupBoxChannel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.RadioButton radioButtonChannel2Extern;
        private System.Windows.Forms.RadioButton radioButtonChannel2Intern;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.RadioButton radioButtonChannel2Gain25;
        private System.Windows.Forms.RadioButton radioButtonChannel2Gain100;
        private System.Windows.Forms.RadioButton radioButtonChannel2Gain10;
        private System.Windows.Forms.RadioButton radioButtonChannel2Gain5;
        private System.Windows.Forms.RadioButton radioButtonChannel2Gain1;
        private System.Windows.Forms.Panel panelCommands;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.RadioButton radioButtonChannel1Gain20;
        private System.Windows.Forms.RadioButton radioButtonChannel2Gain20;
    }
}
