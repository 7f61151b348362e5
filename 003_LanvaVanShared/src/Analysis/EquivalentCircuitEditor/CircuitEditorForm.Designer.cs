namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    partial class CircuitEditorForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CircuitEditorForm));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.circuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.importFRACircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.clearCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectNoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.centerDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateCDCFromCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateCircuitFromCDCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.runFitAndSimulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resumeFitAndSimulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.generateReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(633, 4);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(714, 4);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 24);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(792, 512);
            this.elementHost1.TabIndex = 2;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 536);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(792, 30);
            this.panel1.TabIndex = 3;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.elementHost1);
            this.panel2.Controls.Add(this.menuStrip1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(792, 536);
            this.panel2.TabIndex = 4;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.circuitToolStripMenuItem,
            this.editToolStripMenuItem,
            this.toolsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(792, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // circuitToolStripMenuItem
            // 
            this.circuitToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openCircuitToolStripMenuItem,
            this.insertCircuitToolStripMenuItem,
            this.saveCircuitToolStripMenuItem,
            this.toolStripSeparator2,
            this.importCircuitToolStripMenuItem,
            this.exportCircuitToolStripMenuItem,
            this.importFRACircuitToolStripMenuItem,
            this.toolStripSeparator3,
            this.clearCircuitToolStripMenuItem});
            this.circuitToolStripMenuItem.Name = "circuitToolStripMenuItem";
            this.circuitToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.circuitToolStripMenuItem.Text = "Circuit";
            // 
            // openCircuitToolStripMenuItem
            // 
            this.openCircuitToolStripMenuItem.Image = global::LanvaVan.Shared.Properties.Resources.openHS;
            this.openCircuitToolStripMenuItem.Name = "openCircuitToolStripMenuItem";
            this.openCircuitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.openCircuitToolStripMenuItem.Text = "Open Circuit...";
            this.openCircuitToolStripMenuItem.Click += new System.EventHandler(this.openCircuitToolStripMenuItem_Click);
            // 
            // insertCircuitToolStripMenuItem
            // 
            this.insertCircuitToolStripMenuItem.Name = "insertCircuitToolStripMenuItem";
            this.insertCircuitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.insertCircuitToolStripMenuItem.Text = "Insert Circuit...";
            this.insertCircuitToolStripMenuItem.Click += new System.EventHandler(this.insertCircuitToolStripMenuItem_Click);
            // 
            // saveCircuitToolStripMenuItem
            // 
            this.saveCircuitToolStripMenuItem.Image = global::LanvaVan.Shared.Properties.Resources.saveHS;
            this.saveCircuitToolStripMenuItem.Name = "saveCircuitToolStripMenuItem";
            this.saveCircuitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.saveCircuitToolStripMenuItem.Text = "Save Circuit...";
            this.saveCircuitToolStripMenuItem.Click += new System.EventHandler(this.saveCircuitToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(178, 6);
            // 
            // importFRACircuitToolStripMenuItem
            // 
            this.importFRACircuitToolStripMenuItem.Image = global::LanvaVan.Shared.Properties.Resources.FRA;
            this.importFRACircuitToolStripMenuItem.Name = "importFRACircuitToolStripMenuItem";
            this.importFRACircuitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.importFRACircuitToolStripMenuItem.Text = "Import FRA Circuit...";
            this.importFRACircuitToolStripMenuItem.Click += new System.EventHandler(this.importFRACircuitToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(178, 6);
            // 
            // clearCircuitToolStripMenuItem
            // 
            this.clearCircuitToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("clearCircuitToolStripMenuItem.Image")));
            this.clearCircuitToolStripMenuItem.Name = "clearCircuitToolStripMenuItem";
            this.clearCircuitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.clearCircuitToolStripMenuItem.Text = "Clear Circuit";
            this.clearCircuitToolStripMenuItem.Click += new System.EventHandler(this.clearCircuitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertToolStripMenuItem,
            this.toolStripSeparator7,
            this.selectAllToolStripMenuItem,
            this.selectNoneToolStripMenuItem,
            this.toolStripSeparator5,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator1,
            this.centerDrawingToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // insertToolStripMenuItem
            // 
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            this.insertToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.insertToolStripMenuItem.Text = "Insert";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(208, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // selectNoneToolStripMenuItem
            // 
            this.selectNoneToolStripMenuItem.Name = "selectNoneToolStripMenuItem";
            this.selectNoneToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.A)));
            this.selectNoneToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.selectNoneToolStripMenuItem.Text = "Select None";
            this.selectNoneToolStripMenuItem.Click += new System.EventHandler(this.selectNoneToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(208, 6);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Enabled = false;
            this.cutToolStripMenuItem.Image = global::LanvaVan.Shared.Properties.Resources.CutHS;
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Enabled = false;
            this.copyToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripMenuItem.Image")));
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Enabled = false;
            this.pasteToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("pasteToolStripMenuItem.Image")));
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(208, 6);
            // 
            // centerDrawingToolStripMenuItem
            // 
            this.centerDrawingToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("centerDrawingToolStripMenuItem.Image")));
            this.centerDrawingToolStripMenuItem.Name = "centerDrawingToolStripMenuItem";
            this.centerDrawingToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.centerDrawingToolStripMenuItem.Text = "Center Drawing";
            this.centerDrawingToolStripMenuItem.Click += new System.EventHandler(this.centerDrawingToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generateCDCFromCircuitToolStripMenuItem,
            this.generateCircuitFromCDCToolStripMenuItem,
            this.toolStripSeparator4,
            this.runFitAndSimulationToolStripMenuItem,
            this.resumeFitAndSimulationToolStripMenuItem,
            this.toolStripSeparator6,
            this.generateReportToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            this.toolsToolStripMenuItem.DropDownOpening += new System.EventHandler(this.toolsToolStripMenuItem_DropDownOpening);
            // 
            // generateCDCFromCircuitToolStripMenuItem
            // 
            this.generateCDCFromCircuitToolStripMenuItem.Name = "generateCDCFromCircuitToolStripMenuItem";
            this.generateCDCFromCircuitToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.generateCDCFromCircuitToolStripMenuItem.Text = "Generate CDC from Circuit";
            this.generateCDCFromCircuitToolStripMenuItem.Click += new System.EventHandler(this.generateCDCFromCircuitToolStripMenuItem_Click);
            // 
            // generateCircuitFromCDCToolStripMenuItem
            // 
            this.generateCircuitFromCDCToolStripMenuItem.Name = "generateCircuitFromCDCToolStripMenuItem";
            this.generateCircuitFromCDCToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.generateCircuitFromCDCToolStripMenuItem.Text = "Generate Circuit from CDC...";
            this.generateCircuitFromCDCToolStripMenuItem.Click += new System.EventHandler(this.generateCircuitFromCDCToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(231, 6);
            // 
            // runFitAndSimulationToolStripMenuItem
            // 
            this.runFitAndSimulationToolStripMenuItem.Name = "runFitAndSimulationToolStripMenuItem";
            this.runFitAndSimulationToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.runFitAndSimulationToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.runFitAndSimulationToolStripMenuItem.Text = "Run Fit and Simulation";
            this.runFitAndSimulationToolStripMenuItem.Click += new System.EventHandler(this.runFitAndSimulationToolStripMenuItem_Click);
            // 
            // resumeFitAndSimulationToolStripMenuItem
            // 
            this.resumeFitAndSimulationToolStripMenuItem.Name = "resumeFitAndSimulationToolStripMenuItem";
            this.resumeFitAndSimulationToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F9;
            this.resumeFitAndSimulationToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.resumeFitAndSimulationToolStripMenuItem.Text = "Resume Fit and Simulation";
            this.resumeFitAndSimulationToolStripMenuItem.Click += new System.EventHandler(this.resumeFitAndSimulationToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(231, 6);
            // 
            // generateReportToolStripMenuItem
            // 
            this.generateReportToolStripMenuItem.Name = "generateReportToolStripMenuItem";
            this.generateReportToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.generateReportToolStripMenuItem.Text = "Generate Report...";
            this.generateReportToolStripMenuItem.Click += new System.EventHandler(this.generateReportToolStripMenuItem_Click);
            // 
            // importCircuitToolStripMenuItem
            // 
            this.importCircuitToolStripMenuItem.Name = "importCircuitToolStripMenuItem";
            this.importCircuitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.importCircuitToolStripMenuItem.Text = "Import Circuit...";
            this.importCircuitToolStripMenuItem.Click += new System.EventHandler(this.importCircuitToolStripMenuItem_Click);
            // 
            // exportCircuitToolStripMenuItem
            // 
            this.exportCircuitToolStripMenuItem.Name = "exportCircuitToolStripMenuItem";
            this.exportCircuitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.exportCircuitToolStripMenuItem.Text = "Export Circuit...";
            this.exportCircuitToolStripMenuItem.Click += new System.EventHandler(this.exportCircuitToolStripMenuItem_Click);
            // 
            // CircuitEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "CircuitEditorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Equivalent Circuit Editor";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem circuitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearCircuitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateCDCFromCircuitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateCircuitFromCDCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem centerDrawingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem openCircuitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertCircuitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem saveCircuitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem runFitAndSimulationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resumeFitAndSimulationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectNoneToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem generateReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem importFRACircuitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importCircuitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportCircuitToolStripMenuItem;
    }
}
