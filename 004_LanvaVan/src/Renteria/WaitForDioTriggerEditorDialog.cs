/*
 * Modal editor for a WaitForDioTrigger command, backed by the default DIO device. The constructor
 * fills the connector and port lists from the device's byte values and preselects the command's
 * current settings. OK writes the edited fields back into the command. Cancel returns
 * DialogResult.Cancel without changing the command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Renteria
{
    public class WaitForDioTriggerEditorDialog : Form
    {
        private readonly WaitForDioTrigger _command;
        private IContainer components;
        private ListBox connectorListBox;
        private Label connectorLabel;
        private Button cancelButton;
        private Button okButton;
        private TextBox timeLimitTextBox;
        private TextBox maskTextBox;
        private CheckBox timeLimitCheckBox;
        private Label maskLabel;
        private ListBox portListBox;
        private Label portLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.connectorListBox = new System.Windows.Forms.ListBox();
            this.connectorLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.timeLimitTextBox = new System.Windows.Forms.TextBox();
            this.maskTextBox = new System.Windows.Forms.TextBox();
            this.timeLimitCheckBox = new System.Windows.Forms.CheckBox();
            this.maskLabel = new System.Windows.Forms.Label();
            this.portListBox = new System.Windows.Forms.ListBox();
            this.portLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.connectorListBox.FormattingEnabled = true;
            this.connectorListBox.IntegralHeight = false;
            this.connectorListBox.Location = new System.Drawing.Point(12, 25);
            this.connectorListBox.Name = "connectorListBox";
            this.connectorListBox.Size = new System.Drawing.Size(181, 150);
            this.connectorListBox.Sorted = true;
            this.connectorListBox.TabIndex = 2;
            this.connectorLabel.AutoSize = true;
            this.connectorLabel.Location = new System.Drawing.Point(9, 9);
            this.connectorLabel.Name = "connectorLabel";
            this.connectorLabel.Size = new System.Drawing.Size(77, 13);
            this.connectorLabel.TabIndex = 1;
            this.connectorLabel.Text = "DIO connector";
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(307, 233);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.okButton.Location = new System.Drawing.Point(226, 233);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            this.timeLimitTextBox.Location = new System.Drawing.Point(124, 207);
            this.timeLimitTextBox.Name = "timeLimitTextBox";
            this.timeLimitTextBox.Size = new System.Drawing.Size(258, 20);
            this.timeLimitTextBox.TabIndex = 8;
            this.timeLimitTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.timeLimitTextBox_KeyPress);
            this.maskTextBox.Location = new System.Drawing.Point(124, 181);
            this.maskTextBox.MaxLength = 8;
            this.maskTextBox.Name = "maskTextBox";
            this.maskTextBox.Size = new System.Drawing.Size(258, 20);
            this.maskTextBox.TabIndex = 6;
            this.timeLimitCheckBox.AutoSize = true;
            this.timeLimitCheckBox.Location = new System.Drawing.Point(12, 209);
            this.timeLimitCheckBox.Name = "timeLimitCheckBox";
            this.timeLimitCheckBox.Size = new System.Drawing.Size(83, 17);
            this.timeLimitCheckBox.TabIndex = 7;
            this.timeLimitCheckBox.Text = "Time limit (s)";
            this.timeLimitCheckBox.UseVisualStyleBackColor = true;
            this.maskLabel.AutoSize = true;
            this.maskLabel.Location = new System.Drawing.Point(9, 184);
            this.maskLabel.Name = "maskLabel";
            this.maskLabel.Size = new System.Drawing.Size(63, 13);
            this.maskLabel.TabIndex = 5;
            this.maskLabel.Text = "Trigger byte";
            this.portListBox.FormattingEnabled = true;
            this.portListBox.IntegralHeight = false;
            this.portListBox.Location = new System.Drawing.Point(201, 25);
            this.portListBox.Name = "portListBox";
            this.portListBox.Size = new System.Drawing.Size(181, 150);
            this.portListBox.Sorted = true;
            this.portListBox.TabIndex = 4;
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(198, 9);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(98, 13);
            this.portLabel.TabIndex = 3;
            this.portLabel.Text = "DIO connector port";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 268);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.portListBox);
            this.Controls.Add(this.maskLabel);
            this.Controls.Add(this.timeLimitCheckBox);
            this.Controls.Add(this.maskTextBox);
            this.Controls.Add(this.timeLimitTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.connectorLabel);
            this.Controls.Add(this.connectorListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForDioTriggerEditorDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "WaitForDioTriggerEditor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public WaitForDioTriggerEditorDialog(WaitForDioTrigger command)
        {
            this._command = command;
            this.InitializeComponent();
            this.Text = command.Text;
            // The dialog cannot be built without a device, so a missing DIO throws here instead of
            // showing empty lists.
            HDio hdio = TheRenteria.DefaultInstance.FindDio();
            if (hdio == null)
                throw new InvalidOperationException("No DIO found.");
            foreach (GetSetValue getSetValue in hdio.GetGetSetValueDescriptor().GetSetValues())
            {
                GetSetValueDioByte getSetValueDioByte = getSetValue as GetSetValueDioByte;
                // Only values whose low four bits equal 3 are kept: ValueId 0x13 passes, 0x14 does
                // not.
                if (getSetValueDioByte != null && (getSetValueDioByte.ValueId & 15) == 3)
                {
                    if (!this.connectorListBox.Items.Contains((object)getSetValueDioByte.ConnectorName))
                        this.connectorListBox.Items.Add((object)getSetValueDioByte.ConnectorName);
                    // Many values share a connector or port, so the Contains checks keep each name
                    // once. IsValidPort also leaves out both halves of port C.
                    if (this.IsValidPort(getSetValueDioByte.PortName) && !this.portListBox.Items.Contains((object)getSetValueDioByte.PortName))
                        this.portListBox.Items.Add((object)getSetValueDioByte.PortName);
                }
            }
            this.connectorListBox.SelectedItem = (object)command.Connector;
            this.portListBox.SelectedItem = (object)command.Port;
            this.maskTextBox.Text = command.Mask;
            this.timeLimitCheckBox.Checked = command.TimeOut;
            this.timeLimitTextBox.Text = command.TimeLimit.ToString();
            // An unmatched SelectedItem leaves the index at -1, so the first sorted entry is used
            // instead. Setting index 0 on an empty list throws.
            if (this.connectorListBox.SelectedIndex < 0)
                this.connectorListBox.SelectedIndex = 0;
            if (this.portListBox.SelectedIndex >= 0)
                return;
            this.portListBox.SelectedIndex = 0;
        }

        private bool IsValidPort(DioPorts port)
        {
            if (port != DioPorts.Port_C_Lower)
                return port != DioPorts.Port_C_Upper;
            return false;
        }

        private void timeLimitTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace and other control keys still work. Pasted text is not filtered, so
            // okButton_Click parses with TryParse.
            if (char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))
                return;
            e.Handled = true;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this._command.Connector = (DioGroup)this.connectorListBox.SelectedItem;
            this._command.Port = (DioPorts)this.portListBox.SelectedItem;
            this._command.Mask = this.maskTextBox.Text;
            this._command.TimeOut = this.timeLimitCheckBox.Checked;
            int result;
            // Text that is not a number, or that overflows int such as "99999999999", is stored as
            // 0.
            if (!int.TryParse(this.timeLimitTextBox.Text, out result))
                result = 0;
            this._command.TimeLimit = result;
            // The OK button has no DialogResult of its own, so setting it here is what closes the
            // modal form.
            this.DialogResult = DialogResult.OK;
        }
    }
}
