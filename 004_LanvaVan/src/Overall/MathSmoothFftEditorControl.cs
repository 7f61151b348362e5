/*
 * Edits the filter type and one or two cutoff frequencies of a MathSmoothFft command. The
 * frequencies can be typed into text boxes or taken from the X values of points picked on the
 * plot. BandPass and BandStop use two frequencies and ask the plot for a range; the other types
 * use one and ask for a point. Every path writes to the command first and then calls
 * UpdateControl, which rewrites the combo box and both text boxes from the command.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Maths;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Maths.Filters;

namespace LanvaVan.Overall
{
    public class MathSmoothFftEditorControl : AnalysisEditorUserControl
    {
        private readonly MathSmoothFft _smoothCommand;

        private System.ComponentModel.IContainer components;
        private ComboBox filterComboBox;
        private TextBox frequencyTextBox1;
        private TextBox frequencyTextBox2;
        private Label filterLabel;
        private Label frequency1Label;
        private Label frequency2Label;

        public MathSmoothFftEditorControl(MathSmoothFft smoothCommand) : base(smoothCommand)
        {
            _smoothCommand = smoothCommand;

            InitializeComponent();

            filterLabel.Text = Properties.Resource.MathSmoothFftEditor_Filter;
            frequency1Label.Text = Properties.Resource.MathSmoothFftEditor_Frequency1;
            frequency2Label.Text = Properties.Resource.MathSmoothFftEditor_Frequency2;

            // The four filter types are the combo box items, so SelectedItem can be set directly
            // from the command's FilterType.
            filterComboBox.Items.Add(FilterType.LowPass);
            filterComboBox.Items.Add(FilterType.HighPass);
            filterComboBox.Items.Add(FilterType.BandPass);
            filterComboBox.Items.Add(FilterType.BandStop);

            // Setting SelectedItem here raises SelectedIndexChanged, but the selected type matches
            // the command, so the handler changes nothing in the command.
            UpdateControl();
        }

        #region Overrides

        /// <summary>
        /// Only X values are used: the first point sets Frequency1 and a second point, as from a
        /// range, sets Frequency2. An empty array still refreshes the controls and raises the
        /// event.
        /// </summary>
        public override void ValueChanged(ValueChangeEventArgs args)
        {
            XYPosition[] newPoints = args.Value as XYPosition[];

            if (newPoints != null)
            {
                if (newPoints.Length > 0)
                    _smoothCommand.Frequency1 = newPoints[0].X;
                if (newPoints.Length > 1)
                    _smoothCommand.Frequency2 = newPoints[1].X;

                UpdateControl();
                
                OnValueChangedEvent(args, true);
            }
        }

        public override void Initialize()
        {
            if (ValueProvider != null)
            {
                // A two-frequency type needs a range from the plot; a single cutoff needs only a
                // point.
                if (_smoothCommand.FilterType == FilterType.BandPass || _smoothCommand.FilterType == FilterType.BandStop)
                {
                    ValueProvider.RequestRange();
                }
                else
                {
                    ValueProvider.RequestPoint();
                }
            }
        }
        #endregion

        #region Events

        private void filterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The kind of request follows the new type even when the type has not changed.
            FilterType newType = (FilterType)filterComboBox.SelectedItem;
           if(ValueProvider != null)
             {
                 if (newType == FilterType.BandPass ||newType ==FilterType.BandStop)
                 {
                         ValueProvider.RequestRange();
                 }
                 else
                 {
                         ValueProvider.RequestPoint();
                 }
             }
            if (newType != _smoothCommand.FilterType)
            {
                _smoothCommand.FilterType = newType;
                // Single-cutoff types drop Frequency2 to NaN, so the second box is shown empty and
                // disabled.
                if (newType != FilterType.BandPass && newType != FilterType.BandStop)
                {
                    _smoothCommand.Frequency2 = double.NaN;
                }
                UpdateControl();

                OnValueChangedEvent(new ValueChangeEventArgs(newType), true);
            }
        }

        private void frequencyTextBox1_Leave(object sender, EventArgs e)
        {
            double newFrequency;
            // The text is compared with the G6 form of the current value first, so leaving a box
            // without editing it keeps the full value. For example, 1.23456789 is shown as
            // "1.23457", and leaving the box unedited does not round the value. Text that fails to
            // parse leaves the command unchanged.
            if (frequencyTextBox1.Text != _smoothCommand.Frequency1.ToString("G6") && double.TryParse(frequencyTextBox1.Text, out newFrequency) && _smoothCommand.Frequency1 != newFrequency)
            {
                _smoothCommand.Frequency1 = newFrequency;

                OnValueChangedEvent(new ValueChangeEventArgs(newFrequency), true);
            }

            // Always rewrites the boxes, so unparsable text reverts to the command's value.
            UpdateControl();
        }

        private void frequencyTextBox2_Leave(object sender, EventArgs e)
        {
            double newFrequency;
            // Same checks as for the first box, applied to Frequency2.
            if (frequencyTextBox2.Text != _smoothCommand.Frequency2.ToString("G6") && double.TryParse(frequencyTextBox2.Text, out newFrequency) && _smoothCommand.Frequency2 != newFrequency)
            {
                _smoothCommand.Frequency2 = newFrequency;

                OnValueChangedEvent(new ValueChangeEventArgs(newFrequency), true);
            }

            UpdateControl();
        }

        #endregion Events

        #region Updates

        private void UpdateControl()
        {
            filterComboBox.SelectedItem = _smoothCommand.FilterType;

            // A NaN frequency is shown as an empty box rather than as "NaN".
            if (Double.IsNaN(_smoothCommand.Frequency1))
            {
                frequencyTextBox1.Text = String.Empty;
            }
            else
            {
                frequencyTextBox1.Text = _smoothCommand.Frequency1.ToString("G6");
            }

            if (Double.IsNaN(_smoothCommand.Frequency2))
            {
                frequencyTextBox2.Text = String.Empty;
            }
            else
            {
                frequencyTextBox2.Text = _smoothCommand.Frequency2.ToString("G6");
            }

            // The second box can be edited only for the two band types.
            frequencyTextBox2.Enabled = _smoothCommand.FilterType == FilterType.BandPass || _smoothCommand.FilterType == FilterType.BandStop;
        }

        #endregion Updates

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
            this.filterComboBox = new ComboBox();
            this.frequencyTextBox1 = new TextBox();
            this.frequencyTextBox2 = new TextBox();
            this.filterLabel = new Label();
            this.frequency1Label = new Label();
            this.frequency2Label = new Label();
            this.SuspendLayout();
            // 
            // filterComboBox
            // 
            this.filterComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.filterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.filterComboBox.FormattingEnabled = true;
            this.filterComboBox.Location = new System.Drawing.Point(104, 3);
            this.filterComboBox.Name = "filterComboBox";
            this.filterComboBox.Size = new System.Drawing.Size(185, 21);
            this.filterComboBox.TabIndex = 0;
            this.filterComboBox.SelectedIndexChanged += new EventHandler(this.filterComboBox_SelectedIndexChanged);
            // 
            // frequencyTextBox1
            // 
            this.frequencyTextBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.frequencyTextBox1.Location = new System.Drawing.Point(104, 30);
            this.frequencyTextBox1.Name = "frequencyTextBox1";
            this.frequencyTextBox1.Size = new System.Drawing.Size(185, 20);
            this.frequencyTextBox1.TabIndex = 1;
            this.frequencyTextBox1.Leave += new EventHandler(this.frequencyTextBox1_Leave);
            // 
            // frequencyTextBox2
            // 
            this.frequencyTextBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.frequencyTextBox2.Location = new System.Drawing.Point(104, 56);
            this.frequencyTextBox2.Name = "frequencyTextBox2";
            this.frequencyTextBox2.Size = new System.Drawing.Size(185, 20);
            this.frequencyTextBox2.TabIndex = 2;
            this.frequencyTextBox2.Leave += new EventHandler(this.frequencyTextBox2_Leave);
            // 
            // filterLabel
            // 
            this.filterLabel.AutoSize = true;
            this.filterLabel.Location = new System.Drawing.Point(3, 6);
            this.filterLabel.Name = "filterLabel";
            this.filterLabel.Size = new System.Drawing.Size(52, 13);
            this.filterLabel.TabIndex = 3;
            this.filterLabel.Text = "Filter type";
            // 
            // frequency1Label
            // 
            this.frequency1Label.AutoSize = true;
            this.frequency1Label.Location = new System.Drawing.Point(3, 33);
            this.frequency1Label.Name = "frequency1Label";
            this.frequency1Label.Size = new System.Drawing.Size(66, 13);
            this.frequency1Label.TabIndex = 4;
            this.frequency1Label.Text = "Frequency 1";
            // 
            // frequency2Label
            // 
            this.frequency2Label.AutoSize = true;
            this.frequency2Label.Location = new System.Drawing.Point(3, 59);
            this.frequency2Label.Name = "frequency2Label";
            this.frequency2Label.Size = new System.Drawing.Size(66, 13);
            this.frequency2Label.TabIndex = 5;
            this.frequency2Label.Text = "Frequency 2";
            // 
            // MathSmoothFftEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.frequency2Label);
            this.Controls.Add(this.frequency1Label);
            this.Controls.Add(this.filterLabel);
            this.Controls.Add(this.frequencyTextBox2);
            this.Controls.Add(this.frequencyTextBox1);
            this.Controls.Add(this.filterComboBox);
            this.Name = "MathSmoothFftEditorControl";
            this.Size = new System.Drawing.Size(292, 229);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
