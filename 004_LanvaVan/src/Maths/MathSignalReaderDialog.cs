/*
 * Modal dialog that edits how many signals a MathSignalAsciiReader command reads, and the display
 * text, unit and name of each. The command-taking constructor copies the command's count and
 * signal-name list, then fills the list box with one "Text (Unit)" line per signal from
 * CommandParameters13. Committing the count box, by pressing Return or by leaving it, runs
 * CheckCount, whose property setter writes the new count to the command and rebuilds the list. The
 * Edit button opens SignalTextAndUnitDialog for the selected signal and writes its results back
 * into the command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Maths.Commands.Generators;
using System.Windows.Forms;

using LanvaVan.Properties;

namespace LanvaVan.Maths
{
	public class MathSignalReaderDialog : Form
	{
		private readonly MathSignalAsciiReader	_command;
		private readonly List<string>			_signalNames;
        private IContainer components;
        private Label circuitDescriptionLabel;
        private Button buttonOK;
        private TextBox tbNrOfSignals;
        private ListBox listBoxSignals;
        private Button buttonEdit;
        private List<double> _polynoms = new List<double>();
        /// <summary>
        /// Holds the count shown in tbNrOfSignals; the command constructor overwrites the default
        /// of 2 with the command's count.
        /// </summary>
        private int _nrOfSignals = 2;

        /// <summary>
        /// Leaves _command and _signalNames unset, so list building, count changes and editing need
        /// the constructor that takes a command.
        /// </summary>
        public MathSignalReaderDialog()
		{
			InitializeComponent();
            InitializeStrings();
            
		}

        public MathSignalReaderDialog(MathSignalAsciiReader command) : this()
        {
            _signalNames = command.SignalNames;
            _command = command;
            
            // Assigned to the field, not the property, so opening the dialog does not write the
            // count back to the command.
            _nrOfSignals = command.NumberOfSignals;
            tbNrOfSignals.Text = NumberOfSignals.ToString();

            UpdateListbox(_nrOfSignals);
        }

        public int NumberOfSignals
        {
            get { return _nrOfSignals; }

            private set
            {
                SetNrOfSignals(value);

                _nrOfSignals = value;
            }
        }

        private void SetNrOfSignals(int newCount)
        {
            _command.NumberOfSignals = newCount;

            UpdateListbox(newCount);
        }

        private void InitializeStrings()
        {
            buttonOK.Text = Resource.ButtonOK;
        }

        /// <summary>
        /// Each of the first newCount names must index _signalNames and have an entry in
        /// CommandParameters13. A signal with text "Current" and unit "A" is listed as "Current
        /// (A)", and a signal with no unit is listed as just its text.
        /// </summary>
        private void UpdateListbox(int newCount)
        {
            var selectedIndex = listBoxSignals.SelectedIndex;
            listBoxSignals.Items.Clear();

            for (int i = 0; i < newCount; i++)
            {
                string text = _command.CommandParameters13[_signalNames[i]].Text;

                if (!String.IsNullOrEmpty(_command.CommandParameters13[_signalNames[i]].Unit))
                    text += " (" + _command.CommandParameters13[_signalNames[i]].Unit + ")";

                listBoxSignals.Items.Add(text);
            }

            // Clear drops the selection, so the earlier index decides the new one. No selection
            // becomes the first row, and an index at or past the last row is clamped; for example,
            // index 4 with three rows selects row 2.
            if (selectedIndex < 0)
                listBoxSignals.SelectedIndex = 0;
            else if (selectedIndex >= listBoxSignals.Items.Count - 1)
                listBoxSignals.SelectedIndex = listBoxSignals.Items.Count - 1;
        }

        /// <summary>
        /// Text that Convert.ToInt16 cannot parse, including values above 32767, shows a message
        /// and falls back to 1, and values below 1 are raised to 1. The normalized number is
        /// written back to the box before the setter pushes it to the command.
        /// </summary>
        private void CheckCount()
        {
            int nrOfGraphs = 1;

            try
            {
                nrOfGraphs = Convert.ToInt16(tbNrOfSignals.Text);
            }
            catch
            {
                MessageBox.Show("Value must 1 or more.", "Illegal value");
            }

            if (nrOfGraphs < 1)
                nrOfGraphs = 1;

            tbNrOfSignals.Text = nrOfGraphs.ToString();
            NumberOfSignals = nrOfGraphs;
        }

        private void Form_Load(object sender, EventArgs e)
        {
            // Return and losing focus both commit the count, so both may fire for one edit;
            // CheckCount gives the same result each time.
            tbNrOfSignals.KeyDown += textBoxValue_KeyDown;
            tbNrOfSignals.LostFocus += tbNrOfSignals_LostFocus;
        }

	    private void tbNrOfSignals_LostFocus(object sender, EventArgs e)
	    {
	        CheckCount();
	    }

        private void textBoxValue_KeyDown(object sender, KeyEventArgs e)
        {
            var key = e.KeyCode;

            if (key == Keys.Return)
                CheckCount();
        }

	    private void buttonEdit_Click(object sender, EventArgs e)
	    {
            var index = listBoxSignals.SelectedIndex;

            // The selection must lie within the current signal count.
            if (index < 0 || index >= NumberOfSignals)
            {
                MessageBox.Show("No signal selected to edit", "Please select item in list");
                return;
            }

            var commandParameter = _command.CommandParameters13[_signalNames[index]];
            var internalName = commandParameter.Name;
	        var text = commandParameter.Text;
            var unit = commandParameter.Unit;

            var dlg = new SignalTextAndUnitDialog();
            dlg.SignalName = internalName;
            dlg.SignalText = text;
            dlg.Unit = unit;
            dlg.Owner = this;
            dlg.StartPosition = FormStartPosition.CenterParent;

            if (dlg.ShowDialog() == DialogResult.OK)
	        {
                // These lookups still use the old name as key, because _signalNames is only
                // updated after them.
                _command.CommandParameters13[_signalNames[index]].Text = dlg.SignalText;
                _command.CommandParameters13[_signalNames[index]].Unit = dlg.Unit;
                _command.CommandParameters13[_signalNames[index]].Name = dlg.SignalName;

	            _command.SignalNames[index] = dlg.SignalName;
                _signalNames[index] = dlg.SignalName;

                UpdateListbox(NumberOfSignals);
	        }

            // Restores the selection after either dialog result. The child dialog is disposed
            // explicitly because a form shown with ShowDialog is not disposed when it closes.
            listBoxSignals.SelectedIndex = index;
            dlg.Dispose();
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
            this.circuitDescriptionLabel = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tbNrOfSignals = new System.Windows.Forms.TextBox();
            this.listBoxSignals = new System.Windows.Forms.ListBox();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // circuitDescriptionLabel
            // 
            this.circuitDescriptionLabel.AutoSize = true;
            this.circuitDescriptionLabel.Location = new System.Drawing.Point(12, 22);
            this.circuitDescriptionLabel.Name = "circuitDescriptionLabel";
            this.circuitDescriptionLabel.Size = new System.Drawing.Size(98, 13);
            this.circuitDescriptionLabel.TabIndex = 3;
            this.circuitDescriptionLabel.Text = "Number of columns";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(191, 236);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // tbNrOfSignals
            // 
            this.tbNrOfSignals.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbNrOfSignals.Location = new System.Drawing.Point(189, 19);
            this.tbNrOfSignals.Name = "tbNrOfSignals";
            this.tbNrOfSignals.Size = new System.Drawing.Size(78, 20);
            this.tbNrOfSignals.TabIndex = 11;
            // 
            // listBoxSignals
            // 
            this.listBoxSignals.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxSignals.FormattingEnabled = true;
            this.listBoxSignals.Location = new System.Drawing.Point(12, 50);
            this.listBoxSignals.Name = "listBoxSignals";
            this.listBoxSignals.Size = new System.Drawing.Size(255, 173);
            this.listBoxSignals.TabIndex = 12;
            // 
            // buttonEdit
            // 
            this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEdit.Location = new System.Drawing.Point(12, 236);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(75, 23);
            this.buttonEdit.TabIndex = 13;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // MathSignalReaderDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(278, 271);
            this.ControlBox = false;
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.listBoxSignals);
            this.Controls.Add(this.tbNrOfSignals);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.circuitDescriptionLabel);
            this.MinimumSize = new System.Drawing.Size(260, 263);
            this.Name = "MathSignalReaderDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Signal Editor";
            this.Load += new System.EventHandler(this.Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
