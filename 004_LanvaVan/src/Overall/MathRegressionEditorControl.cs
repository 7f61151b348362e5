/*
 * Keeps a MathRegression command and a WinForms panel of settings in step: mode, regression type,
 * polynomial order, direction and significant digits, with the current result shown in a read-only
 * grid. Initialize copies the command into the controls while SuspendEvents is set, so the control
 * handlers do not write the half-filled values back. value_Changed does the reverse: it copies
 * each control value that differs into the command and raises one change event. ValueChanged takes
 * a selected XY range as the regression bounds and otherwise redraws from the command. Reset
 * clears the computed fit, then asks ValueProvider for new input according to the mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LanvaVan.Maths;
using LanvaVan.Maths.Commands.Functions;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Overall
{
    /// <summary>
    /// Edits the command handed to the base constructor, reached through the MathRegression
    /// property.
    /// </summary>
    public class MathRegressionEditorControl : AnalysisEditorUserControl
    {
        /// <summary>
        /// Disposed in Dispose, but InitializeComponent never assigns it, so it stays null here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TextBox textBoxPolynomialOrder;
        private Label labelPolynomialOrder;
        private Panel panelResults;
        private DataGridView dataResults;
        private Label labelSearchMode;
        private ComboBox comboBoxRegressionType;
        private Label labelRegressionType;
        private Panel panel2;
        private RadioButton radioManual;
        private RadioButton radioAutomatic;
        private Panel panel1;
        private Label labelDirection;
        private Label labelSigDigits;
        private TextBox textBoxSigDigits;
        private ComboBox comboBoxDirection;
        private Button btnReset;

        public MathRegressionEditorControl(IExecCommand command)
            : base(command)
        {
            // Must run first, because InitializeComponentCustom fills and wires up the controls
            // created here.
            InitializeComponent();

            InitializeComponentCustom();
        }


        /// <summary>
        /// Gets access to the regression command.
        /// </summary>
        MathRegression MathRegression
        {
            // Yields null when Command is some other type, since it uses an as cast.
            get { return Command as MathRegression; }
        }


        /// <summary>
        /// Respond to a change of the value of the variable being edited.
        /// </summary>
        /// <remarks>
        /// Use this method to update the controls to display the current state of the variable.
        /// The command to which this class provides the user interface could for instance be 
        /// driven by a graph. When a user moves the trace cursor the variables of the command
        /// will be updated with the current cursor position and the user interface must be updated
        /// to reflect this.
        /// If a variable is set to null the default value need to be used for the variable.
        /// </remarks>
        /// <param name="args">Event data containing the new value</param>
        public override void ValueChanged(ValueChangeEventArgs args)
        {
            // the value changed event is caused by the selection of a range
            if (args.Value != null && args.Value is XYPosition[])
            {
                XYPosition[] positions = args.Value as XYPosition[];

                // The first position always sets StartX. A second one, if present, sets EndX, so a
                // one-element array moves only the start and keeps the previous end.
                MathRegression.StartX = positions[0].X;
                if (positions.Length > 1)
                    MathRegression.EndX = positions[1].X;

                // Passes the new StartX on to listeners of this editor.
                OnValueChangedEvent(new ValueChangeEventArgs(MathRegression.StartX), true);
            }
            else
                Initialize();
        }



        /// <summary>
        /// Place to add more initialization for the child controls.
        /// Called from the constructor after InitializeComponent()
        /// </summary>
        private void InitializeComponentCustom()
        {
            // intialize combobox items
            comboBoxRegressionType.SuspendLayout();
            // Cleared first so the list holds exactly these seven values. Initialize maps an enum
            // value to an index with Items.IndexOf, so a RegressionType left out here gives -1 and
            // no selection.
            comboBoxRegressionType.Items.Clear();
            comboBoxRegressionType.Items.Add(MathRegression.RegressionType.Linear);
            comboBoxRegressionType.Items.Add(MathRegression.RegressionType.LinearThroughOrigin);
            comboBoxRegressionType.Items.Add(MathRegression.RegressionType.PolynomialFixedOrder);
            comboBoxRegressionType.Items.Add(MathRegression.RegressionType.PolynomialMaximumOrder);
            comboBoxRegressionType.Items.Add(MathRegression.RegressionType.ExponentialNoOffset);
            comboBoxRegressionType.Items.Add(MathRegression.RegressionType.Exponential);
            comboBoxRegressionType.Items.Add(MathRegression.RegressionType.Circle);
            comboBoxRegressionType.ResumeLayout();

            comboBoxDirection.SuspendLayout();
            comboBoxDirection.Items.Clear();
            // Same mapping as for the regression type: Initialize and value_Changed find Direction
            // values by their place in this list.
            comboBoxDirection.Items.Add(Direction.All);
            comboBoxDirection.Items.Add(Direction.Forward);
            comboBoxDirection.Items.Add(Direction.Reverse);
            comboBoxDirection.ResumeLayout();

            // add event handlers
            radioManual.CheckedChanged += new EventHandler(radioManual_CheckedChanged);
            // Only radioManual goes through its own handler, which also resets. A mode switch
            // raises CheckedChanged on both buttons, and the second value_Changed call then finds
            // nothing left to change.
            radioAutomatic.CheckedChanged += new EventHandler(value_Changed);
            comboBoxRegressionType.SelectedIndexChanged += new EventHandler(value_Changed);
            comboBoxDirection.SelectedIndexChanged += new EventHandler(value_Changed);
            // Text boxes commit on Leave, not on every keystroke. KeyUp on the digits box only
            // adjusts the text.
            textBoxPolynomialOrder.Leave += new EventHandler(value_Changed);
            textBoxSigDigits.Leave += new EventHandler(value_Changed);
            textBoxSigDigits.KeyUp += new KeyEventHandler(textBoxSigDigits_KeyUp);
        }


        /// <summary>
        /// Handle the CheckedChanged event of the radioManual control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void radioManual_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while Initialize sets Checked, so loading a command does not wipe its
            // result.
            if (!SuspendEvents)
            {
                // update text boxes and such
                value_Changed(sender, e);

                // Runs after value_Changed has stored the new mode, so the reset sees the new mode
                // and picks ResetRequests or RequestRange to match.
                btnReset_Click(sender, e);
            }
            }


        /// <summary>
        /// Update the controls to display the current state of the command.
        /// </summary>
        public override void Initialize()
        {
            // Stops the handlers from firing value_Changed and the reset while the controls are
            // filled one at a time. It is cleared again at the end of this method.
            SuspendEvents = true;

            // guess search mode
            radioAutomatic.Checked = (MathRegression.RegressionMode == AnalysisMode.Automatic);
            // Both buttons are set explicitly; a mode other than these two leaves both unchecked.
            radioManual.Checked = (MathRegression.RegressionMode == AnalysisMode.Manual);

            // guess search type
            comboBoxRegressionType.SelectedIndex = comboBoxRegressionType.Items.IndexOf(MathRegression.RegressionMethod);
            textBoxPolynomialOrder.Text = MathRegression.PolynomialOrder.ToString();

            comboBoxDirection.SelectedIndex = comboBoxDirection.Items.IndexOf(MathRegression.Direction);

            textBoxSigDigits.Text = MathRegression.NrOfSignificants.ToString();
            // Only the two polynomial types enable the order box. value_Changed repeats this
            // switch, so the two must be changed together.
            switch (MathRegression.RegressionMethod)
            {
                case MathRegression.RegressionType.Linear:
                case MathRegression.RegressionType.LinearThroughOrigin:
                case MathRegression.RegressionType.ExponentialNoOffset:
                case MathRegression.RegressionType.Exponential:

                case MathRegression.RegressionType.Circle:
                    textBoxPolynomialOrder.Enabled = false;
                    break;
                case MathRegression.RegressionType.PolynomialFixedOrder:
                case MathRegression.RegressionType.PolynomialMaximumOrder:
                    textBoxPolynomialOrder.Enabled = true;
                    break;
            }

            // Holds at most the single current Result. When Result is null, the table is built
            // from an empty collection.
            RegressionLineCollection results = new RegressionLineCollection();
            if (MathRegression.Result != null)
            {
                results.Add(MathRegression.Result);
            }            
            // NrOfSignificants is passed along, so the grid is rebuilt when the digit setting
            // changes and Initialize runs again.
            dataResults.DataSource = RegressionLineCollection.GetResultDataTable(results, MathRegression.NrOfSignificants);
            dataResults.ReadOnly = true;


            // Automatic mode clears any pending request. Manual mode asks for a range, and a
            // selected range comes back into ValueChanged as an XYPosition array.
            if (ValueProvider != null && MathRegression.RegressionMode == AnalysisMode.Automatic)
            {
                ValueProvider.ResetRequests();
            }
            else if (ValueProvider != null && MathRegression.RegressionMode == AnalysisMode.Manual)
            {
                ValueProvider.RequestRange();
            }

            SuspendEvents = false;
        }


        /// <summary>
        /// Limit the number of significants to a minimum of 1.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void textBoxSigDigits_KeyUp(object sender, KeyEventArgs e)
        {
            // make sure we are within limits
            if (string.IsNullOrEmpty(textBoxSigDigits.Text))
                return;

            // Text that does not parse leaves sigDigits at 0, so "abc", "0" and "-3" all become "1".
            // Empty text is left alone so the box can be cleared while typing. There is no upper
            // limit.
            int sigDigits = 0;
            try
            {
                // Convert.ToInt32 throws on text that is not a number and on out-of-range text
                // such as "99999999999". The catch leaves 0 in both cases, and that becomes 1
                // below.
                sigDigits = Convert.ToInt32(textBoxSigDigits.Text);
            }
            catch
            { }

            if (sigDigits < 1)
            {
                sigDigits = 1;
                // Only the text is corrected here. The command takes the value when the box loses
                // focus and value_Changed runs.
                textBoxSigDigits.Text = "1";
            }
        }


        /// <summary>
        /// Compares each control with the command and writes only the values that differ. The
        /// change event is raised once, at the end, and only if something was written.
        /// </summary>
        private void value_Changed(object sender, EventArgs e)
        {
            if (SuspendEvents)
                return;

            // all methods call value_Changed...

            bool changed = false;

            // The mode is taken from radioAutomatic alone: unchecked means Manual.
            if (MathRegression.RegressionMode != (radioAutomatic.Checked ? AnalysisMode.Automatic : AnalysisMode.Manual))
            {
                MathRegression.RegressionMode = (radioAutomatic.Checked ? AnalysisMode.Automatic : AnalysisMode.Manual);
                changed = true;
            }

            // The DropDownList style restricts choices to the items added in
            // InitializeComponentCustom, so the cast matches one of the enum values listed there.
            if (MathRegression.RegressionMethod != (MathRegression.RegressionType)comboBoxRegressionType.Items[comboBoxRegressionType.SelectedIndex])
            {
                MathRegression.RegressionMethod = (MathRegression.RegressionType)comboBoxRegressionType.Items[comboBoxRegressionType.SelectedIndex];
                switch (MathRegression.RegressionMethod)
                {
                    case MathRegression.RegressionType.Linear:
                    case MathRegression.RegressionType.LinearThroughOrigin:
                    case MathRegression.RegressionType.ExponentialNoOffset:
                    case MathRegression.RegressionType.Exponential:
                    case MathRegression.RegressionType.Circle:
                        textBoxPolynomialOrder.Enabled = false;
                        break;
                    case MathRegression.RegressionType.PolynomialFixedOrder:
                    case MathRegression.RegressionType.PolynomialMaximumOrder:
                        textBoxPolynomialOrder.Enabled = true;
                        break;
                }
                changed = true;
            }

            // A cleared box, or one that holds no whole number, gets the command's value back.
            if (!int.TryParse(textBoxPolynomialOrder.Text, out _))
                textBoxPolynomialOrder.Text = MathRegression.PolynomialOrder.ToString();
            // The TryParse guard above makes this conversion succeed. Example: the text "abc" is
            // replaced by the stored order, say 3, which equals the command's value, so nothing
            // changes. Any whole number, 0 and negatives included, is written through.
            if (MathRegression.PolynomialOrder != Convert.ToInt32(textBoxPolynomialOrder.Text))
            {
                MathRegression.PolynomialOrder = Convert.ToInt32(textBoxPolynomialOrder.Text);
                changed = true;
            }

            if (MathRegression.Direction != (Direction)comboBoxDirection.Items[comboBoxDirection.SelectedIndex])
            {
                MathRegression.Direction = (Direction)comboBoxDirection.Items[comboBoxDirection.SelectedIndex];
                changed = true;
            }

            // Same restore-on-bad-text rule as for the order box. Values typed below 1 have
            // already been raised to 1 by the KeyUp handler.
            if (!int.TryParse(textBoxSigDigits.Text, out _))
                textBoxSigDigits.Text = MathRegression.NrOfSignificants.ToString();
            if (MathRegression.NrOfSignificants != Convert.ToInt32(textBoxSigDigits.Text))
            {
                MathRegression.NrOfSignificants = Convert.ToInt32(textBoxSigDigits.Text);
                changed = true;
            }


            if (changed)
            {
                // A null value tells listeners that the settings changed, not a position.
                OnValueChangedEvent(new ValueChangeEventArgs(null), true);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnReset control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void btnReset_Click(object sender, EventArgs e)
        {
            // NaN marks both bounds as unset. The fit, plot, description and correlation are
            // cleared, so nothing from the old settings stays displayed.
            MathRegression.StartX = double.NaN;
            MathRegression.EndX = double.NaN;
            MathRegression.Result = null;
            MathRegression.PlotFunction = null;
            MathRegression.FunctionDescription = string.Empty;
            MathRegression.CorrelationCoefficient = double.NaN;

            // The same mode-dependent request as at the end of Initialize, so new input is fetched
            // after the reset.
            if (ValueProvider != null && MathRegression.RegressionMode == AnalysisMode.Automatic)
            {
                ValueProvider.ResetRequests();
            }
            else if (ValueProvider != null && MathRegression.RegressionMode == AnalysisMode.Manual)
            {
                ValueProvider.RequestRange();
            }


            // Raised on every reset, whether or not anything was set before.
            OnValueChangedEvent(new ValueChangeEventArgs(null), true);

        }


        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned here, so in practice only the base class disposes
            // anything.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxPolynomialOrder = new System.Windows.Forms.TextBox();
            this.labelPolynomialOrder = new System.Windows.Forms.Label();
            this.panelResults = new System.Windows.Forms.Panel();
            this.dataResults = new System.Windows.Forms.DataGridView();
            this.labelSearchMode = new System.Windows.Forms.Label();
            this.comboBoxRegressionType = new System.Windows.Forms.ComboBox();
            this.labelRegressionType = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioManual = new System.Windows.Forms.RadioButton();
            this.radioAutomatic = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnReset = new System.Windows.Forms.Button();
            this.comboBoxDirection = new System.Windows.Forms.ComboBox();
            this.labelDirection = new System.Windows.Forms.Label();
            this.labelSigDigits = new System.Windows.Forms.Label();
            this.textBoxSigDigits = new System.Windows.Forms.TextBox();
            this.panelResults.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataResults)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxPolynomialOrder
            // 
            this.textBoxPolynomialOrder.Location = new System.Drawing.Point(184, 54);
            this.textBoxPolynomialOrder.Name = "textBoxPolynomialOrder";
            this.textBoxPolynomialOrder.Size = new System.Drawing.Size(100, 20);
            this.textBoxPolynomialOrder.TabIndex = 6;
            // 
            // labelPolynomialOrder
            // 
            this.labelPolynomialOrder.AutoSize = true;
            this.labelPolynomialOrder.Location = new System.Drawing.Point(3, 57);
            this.labelPolynomialOrder.Name = "labelPolynomialOrder";
            this.labelPolynomialOrder.Size = new System.Drawing.Size(84, 13);
            this.labelPolynomialOrder.TabIndex = 5;
            this.labelPolynomialOrder.Text = "Polynomial order";
            // 
            // panelResults
            // 
            this.panelResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelResults.AutoSize = true;
            this.panelResults.Controls.Add(this.dataResults);
            this.panelResults.Location = new System.Drawing.Point(3, 170);
            this.panelResults.Name = "panelResults";
            this.panelResults.Size = new System.Drawing.Size(345, 180);
            this.panelResults.TabIndex = 6;
            // 
            // dataResults
            // 
            this.dataResults.AllowUserToAddRows = false;
            this.dataResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataResults.Location = new System.Drawing.Point(0, 0);
            this.dataResults.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            this.dataResults.Name = "dataResults";
            this.dataResults.Size = new System.Drawing.Size(345, 180);
            this.dataResults.TabIndex = 0;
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
            // comboBoxRegressionType
            // 
            this.comboBoxRegressionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRegressionType.FormattingEnabled = true;
            this.comboBoxRegressionType.Location = new System.Drawing.Point(184, 27);
            this.comboBoxRegressionType.Name = "comboBoxRegressionType";
            this.comboBoxRegressionType.Size = new System.Drawing.Size(143, 21);
            this.comboBoxRegressionType.TabIndex = 4;
            // 
            // labelRegressionType
            // 
            this.labelRegressionType.AutoSize = true;
            this.labelRegressionType.Location = new System.Drawing.Point(3, 30);
            this.labelRegressionType.Name = "labelRegressionType";
            this.labelRegressionType.Size = new System.Drawing.Size(83, 13);
            this.labelRegressionType.TabIndex = 3;
            this.labelRegressionType.Text = "Regression type";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioManual);
            this.panel2.Controls.Add(this.radioAutomatic);
            this.panel2.Location = new System.Drawing.Point(184, 4);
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
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.btnReset);
            this.panel1.Controls.Add(this.comboBoxDirection);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.labelDirection);
            this.panel1.Controls.Add(this.labelSigDigits);
            this.panel1.Controls.Add(this.textBoxSigDigits);
            this.panel1.Controls.Add(this.textBoxPolynomialOrder);
            this.panel1.Controls.Add(this.labelPolynomialOrder);
            this.panel1.Controls.Add(this.labelSearchMode);
            this.panel1.Controls.Add(this.comboBoxRegressionType);
            this.panel1.Controls.Add(this.labelRegressionType);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(345, 161);
            this.panel1.TabIndex = 5;
            // 
            // btnReset
            // 
            this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReset.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnReset.Location = new System.Drawing.Point(6, 135);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(57, 23);
            this.btnReset.TabIndex = 18;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // comboBoxDirection
            // 
            this.comboBoxDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDirection.FormattingEnabled = true;
            this.comboBoxDirection.Location = new System.Drawing.Point(184, 105);
            this.comboBoxDirection.Name = "comboBoxDirection";
            this.comboBoxDirection.Size = new System.Drawing.Size(143, 21);
            this.comboBoxDirection.TabIndex = 17;
            // 
            // labelDirection
            // 
            this.labelDirection.AutoSize = true;
            this.labelDirection.Location = new System.Drawing.Point(3, 108);
            this.labelDirection.Name = "labelDirection";
            this.labelDirection.Size = new System.Drawing.Size(49, 13);
            this.labelDirection.TabIndex = 13;
            this.labelDirection.Text = "Direction";
            // 
            // labelSigDigits
            // 
            this.labelSigDigits.AutoSize = true;
            this.labelSigDigits.Location = new System.Drawing.Point(3, 83);
            this.labelSigDigits.Name = "labelSigDigits";
            this.labelSigDigits.Size = new System.Drawing.Size(133, 13);
            this.labelSigDigits.TabIndex = 11;
            this.labelSigDigits.Text = "Number of significant digits";
            // 
            // textBoxSigDigits
            // 
            this.textBoxSigDigits.Location = new System.Drawing.Point(184, 80);
            this.textBoxSigDigits.Name = "textBoxSigDigits";
            this.textBoxSigDigits.Size = new System.Drawing.Size(100, 20);
            this.textBoxSigDigits.TabIndex = 12;
            // 
            // MathRegressionEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelResults);
            this.Controls.Add(this.panel1);
            this.Name = "MathRegressionEditorControl";
            this.Size = new System.Drawing.Size(348, 354);
            this.panelResults.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataResults)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
