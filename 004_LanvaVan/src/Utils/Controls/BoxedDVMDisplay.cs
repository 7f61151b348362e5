/*
 * Shows one measured value as a labelled box: a digital LED readout with up to four unit LEDs
 * beside it and a level meter strip underneath. Most properties pass straight through to these
 * child controls, and ActivatedColor pushes a single color into the unit LEDs, the readout and the
 * label. When edit mode is on, clicking the label swaps the readout for a text box. Pressing
 * Return with a number or a reset word raises EditModeValueChanged and swaps back, while Escape
 * swaps back without raising it. The entered number is only handed to subscribers and is not
 * written into Value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

namespace LanvaVan.Utils.Controls
{
    public class BoxedDVMDisplay : UserControl
    {
        #region Fields

        /// <summary>
        /// Last array given to Units; index 0 to 3 maps onto LedUnit1 to LedUnit4.
        /// </summary>
        private string[] _units;
        private Color _activatedColor;        
        private bool _editModeEnabled;
        /// <summary>
        /// Backing delegate for the explicit add and remove accessors of EditModeValueChanged.
        /// </summary>
        private ValueChangeEventHandler<Double> _editModeValueChanged;

        private IContainer components;
        private Label label;
        private Panel panelForm;
        private Panel panelFill;
        private Panel panelDisplay;
        private DVMDisplay2 dvmDisplay;
        private Panel panelUnits;
        private TextBox dvmEdit;
        private VuMeter vuMeter1;

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first, because Units, Label and the readout settings
        /// dereference child controls it creates. The lines after it override designer defaults,
        /// for example label text "voltage" becomes "current".
        /// </summary>
        public BoxedDVMDisplay()
        {
            InitializeComponent();

            this.Units = new string[] { "A", "mA", "µA", "nA" };
            this.Label = "current";
            this.LabelTextAlign = ContentAlignment.MiddleLeft;
            this.dvmDisplay.ShowInactiveLedSegments = false;
        }

        #endregion

        #region Properties

        public string Label
        {
            get { return (label.Text); }
            set { Threadsafe.SetControlText(this.label, value); }
        }

        /// <summary>
        /// legt die verfügbaren Einheiten fest
        /// </summary>
        public string[] Units 
        {
            get { return _units; }
            // Every LED is cleared and disabled first, then filled by position, and entries after
            // the fourth are ignored. For example, {"V", "", "mV"} gives LedUnit1 "V" enabled,
            // LedUnit2 empty and disabled, LedUnit3 "mV" enabled and LedUnit4 empty and disabled.
            // Only a one-element array checks LedUnit1; otherwise checked states stay as they
            // were.
            set
            {
                LedUnit1.Enabled = false;
                LedUnit2.Enabled = false;
                LedUnit3.Enabled = false;
                LedUnit4.Enabled = false;

                LedUnit1.Text = string.Empty;
                LedUnit2.Text = string.Empty;
                LedUnit3.Text = string.Empty;
                LedUnit4.Text = string.Empty;

                if (value.Length >= 1)
                {
                    LedUnit1.Text = value[0];
                    LedUnit1.Enabled = !string.IsNullOrEmpty(value[0]);
                    if (value.Length == 1)
                        LedUnit1.Checked = true;
                }
                if (value.Length > 1)
                {
                    LedUnit2.Text = value[1];
                    LedUnit2.Enabled = !string.IsNullOrEmpty(value[1]);
                }
                if (value.Length > 2)
                {
                    LedUnit3.Text = value[2];
                    LedUnit3.Enabled = !string.IsNullOrEmpty(value[2]);
                }
                if (value.Length > 3)
                {
                    LedUnit4.Text = value[3];
                    LedUnit4.Enabled = !string.IsNullOrEmpty(value[3]);
                }                
                _units = value;

            }
        }

        public double Value { get { return dvmDisplay.Value; } set { dvmDisplay.Value = value; } }
        public bool AutoActivate { get { return dvmDisplay.AutoActivate; } set { dvmDisplay.AutoActivate = value; } }
        public ContentAlignment LabelTextAlign { get { return label.TextAlign; } set { label.TextAlign = value; } }
        
        /// <summary>
        /// The getter returns the stored field, which holds the default Color until first set, even
        /// though the designer gives the LEDs red or black.
        /// </summary>
        public Color ActivatedColor 
        { 
            get 
            { 
                return _activatedColor; 
            }
            set
            {
                _activatedColor = value;

                LedUnit1.ActivatedColor = value;
                LedUnit2.ActivatedColor = value;
                LedUnit3.ActivatedColor = value;
                LedUnit4.ActivatedColor = value;

                dvmDisplay.ActivatedLedColor = value;

                label.ForeColor = value;
            }
        }

        /// <summary>
        /// Forwards to the level of the meter strip docked below the readout.
        /// </summary>
        public int NoiseLevel { get { return vuMeter1.Level; } set { vuMeter1.Level = value; } }
        
        #region Units

        /// <summary>
        /// The setter is private so only InitializeComponent assigns it, while the designer can
        /// still edit the LED through LedRadioButtonEditor.
        /// </summary>
        [Category("Appearance")]
        [Editor(typeof(LedRadioButtonEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public LedRadioButton LedUnit1 { get; private set; }

        [Category("Appearance")]
        [Editor(typeof(LedRadioButtonEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public LedRadioButton LedUnit2 { get; private set; }

        [Category("Appearance")]
        [Editor(typeof(LedRadioButtonEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public LedRadioButton LedUnit3 { get; private set; }

        [Category("Appearance")]
        [Editor(typeof(LedRadioButtonEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public LedRadioButton LedUnit4 { get; private set; }

        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// The flag goes only to the readout, and then all four unit LEDs are checked.
        /// </summary>
        public void SetAll_LEDS(Boolean on)
        {
            this.dvmDisplay.SetAll_LEDS(on);
            LedUnit1.Checked = true;
            LedUnit2.Checked = true;
            LedUnit3.Checked = true;
            LedUnit4.Checked = true;
            
        }
        #region EditMode
        
        /// <summary>
        /// gibt an, ob der Editmodus aktiviert ist
        /// </summary>
        public bool EditModeEnabled
        {
            get { return _editModeEnabled; }
            // The early return keeps label_Click from being subscribed twice. Switching off
            // unsubscribes it, restores the cursor and leaves edit mode, so the text box is
            // hidden.
            set
            {
                // wenn der Wert denselben Wert hat wie der aktuelle, dann keine Änderung
                if (_editModeEnabled == value)
                    return;

                _editModeEnabled = value;
                if (_editModeEnabled == true)
                {
                    label.Click += new EventHandler(label_Click);
                    Threadsafe.SetControlCursor(this.label, Cursors.Hand);
                }
                else
                {
                    label.Click -= new EventHandler(label_Click);
                    Threadsafe.SetControlCursor(this.label, Cursors.Default);
                    EditModeLeave();
                }
            }
        }

        void label_Click(object sender, EventArgs e)
        {
            // Null selects the built-in text box, the only editor EditModeEnter accepts.
            EditModeEnter(null);
        }

        /// <summary>
        /// aktiviert den Edtimodus für das angegebene Control
        /// </summary>
        /// <param name="control"></param>
        private void EditModeEnter(Control control)
        {
            if(control != null)
                throw new Exception("Not yet implemented to use user controls");

            // The readout is hidden before the text box is enabled, shown and focused, so typing
            // goes straight into the box.
            Threadsafe.SetControlVisible(dvmDisplay, false);

            Threadsafe.SetControlEnable(dvmEdit, true);
            Threadsafe.SetControlVisible(dvmEdit, true);
            dvmEdit.Focus();
        }

        /// <summary>
        /// Reverses the swap done by EditModeEnter; the returned 0 is ignored by every caller here.
        /// </summary>
        private Double EditModeLeave()
        {
            Threadsafe.SetControlVisible(dvmEdit, false);
            Threadsafe.SetControlEnable(dvmEdit,false);
            Threadsafe.SetControlVisible(dvmDisplay, true);

            return 0;
        }

        public void CancelEditMode()
        {
            EditModeLeave();
        }

        private void dvmEdit_KeyUp(object sender, KeyEventArgs e)
        {
            // Reacting on key release means the Return or Escape press has already been handled by
            // the text box.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    // RESET, RST and R match in any letter case and raise the event with NaN.
                    // Other text is parsed with the current culture. Text that fails to parse
                    // raises nothing and leaves the box open for correction.
                    if (dvmEdit.Text.ToUpper().CompareTo("RESET") == 0 ||
                        dvmEdit.Text.ToUpper().CompareTo("RST") == 0 ||
                        dvmEdit.Text.ToUpper().CompareTo("R") == 0)
                    {
                        // The event is raised before leaving, so handlers run while the text box
                        // is still shown.
                        FireEditModeValueChanged(new ValueChangeEventArgs<Double>(Double.NaN));
                        EditModeLeave();                        
                    }
                    else if (Double.TryParse(dvmEdit.Text, out Double val) == true)
                    {
                        FireEditModeValueChanged(new ValueChangeEventArgs<double>(val));
                        EditModeLeave();                        
                    }
                    break;

                case Keys.Escape:
                    // Escape discards the text without raising the event. The text stays in the
                    // box for the next time edit mode is entered.
                    EditModeLeave();
                    break;
            }
        }

        #region reference event

        public event ValueChangeEventHandler<Double> EditModeValueChanged
        {
            add { _editModeValueChanged += value; }
            remove { _editModeValueChanged -= value; }
        }

        /// <summary>
        /// The null check makes raising with no subscribers a no-op.
        /// </summary>
        private void FireEditModeValueChanged(ValueChangeEventArgs<Double> arg)
        {
            if (_editModeValueChanged != null)
                _editModeValueChanged(this, arg);
        }
        #endregion
        
        #endregion

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the nesting: panelForm, docked to the bottom, holds the label at the top, the
        /// meter at the bottom and panelFill in between. panelFill holds panelDisplay as the fill
        /// and the 28-pixel panelUnits on the right. panelDisplay holds the hidden dvmEdit over
        /// dvmDisplay. Layout is suspended until all children are configured.
        /// </summary>
        private void InitializeComponent()
        {
            this.label = new Label();
            this.panelForm = new Panel();
            this.panelFill = new Panel();
            this.panelDisplay = new Panel();
            this.dvmEdit = new TextBox();
            this.dvmDisplay = new DVMDisplay2();
            this.panelUnits = new Panel();
            this.LedUnit2 = new LedRadioButton();
            this.LedUnit4 = new LedRadioButton();
            this.LedUnit1 = new LedRadioButton();
            this.LedUnit3 = new LedRadioButton();
            this.vuMeter1 = new VuMeter();
            this.panelForm.SuspendLayout();
            this.panelFill.SuspendLayout();
            this.panelDisplay.SuspendLayout();
            this.panelUnits.SuspendLayout();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Dock = DockStyle.Top;
            this.label.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label.ForeColor = Color.Black;
            this.label.Location = new Point(0, 0);
            this.label.Name = "label";
            this.label.Size = new Size(158, 15);
            this.label.TabIndex = 18;
            this.label.Text = "voltage";
            this.label.TextAlign = ContentAlignment.TopRight;
            // 
            // panelForm
            // 
            this.panelForm.BorderStyle = BorderStyle.FixedSingle;
            this.panelForm.Controls.Add(this.panelFill);
            this.panelForm.Controls.Add(this.label);
            this.panelForm.Controls.Add(this.vuMeter1);
            this.panelForm.Dock = DockStyle.Bottom;
            this.panelForm.Location = new Point(2, 5);
            this.panelForm.Name = "panelForm";
            this.panelForm.Size = new Size(160, 85);
            this.panelForm.TabIndex = 20;
            // 
            // panelFill
            // 
            this.panelFill.Controls.Add(this.panelDisplay);
            this.panelFill.Controls.Add(this.panelUnits);
            this.panelFill.Dock = DockStyle.Fill;
            this.panelFill.Location = new Point(0, 15);
            this.panelFill.Margin = new Padding(0);
            this.panelFill.Name = "panelFill";
            this.panelFill.Size = new Size(158, 60);
            this.panelFill.TabIndex = 29;
            // 
            // panelDisplay
            // 
            this.panelDisplay.Controls.Add(this.dvmEdit);
            this.panelDisplay.Controls.Add(this.dvmDisplay);
            this.panelDisplay.Dock = DockStyle.Fill;
            this.panelDisplay.Location = new Point(0, 0);
            this.panelDisplay.Margin = new Padding(0);
            this.panelDisplay.Name = "panelDisplay";
            this.panelDisplay.Size = new Size(130, 60);
            this.panelDisplay.TabIndex = 28;
            // 
            // dvmEdit
            // 
            this.dvmEdit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dvmEdit.Font = new Font("Microsoft Sans Serif", 20F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.dvmEdit.Location = new Point(15, 12);
            this.dvmEdit.Name = "dvmEdit";
            this.dvmEdit.Size = new Size(99, 38);
            this.dvmEdit.TabIndex = 32;
            this.dvmEdit.TextAlign = HorizontalAlignment.Center;
            this.dvmEdit.Visible = false;
            this.dvmEdit.KeyUp += new KeyEventHandler(this.dvmEdit_KeyUp);
            // 
            // dvmDisplay
            // 
            this.dvmDisplay.AutoActivate = false;
            this.dvmDisplay.CharacterSize = new Size(23, 50);
            this.dvmDisplay.CharacterSpacing = 1;
            this.dvmDisplay.CharacterWeight = 4;
            this.dvmDisplay.Dock = DockStyle.Fill;
            this.dvmDisplay.Location = new Point(0, 0);
            this.dvmDisplay.Margin = new Padding(0);
            this.dvmDisplay.Name = "dvmDisplay";
            this.dvmDisplay.Padding = new Padding(0, 4, 0, 4);
            this.dvmDisplay.ShowInactiveLedSegments = true;
            this.dvmDisplay.Size = new Size(130, 60);
            this.dvmDisplay.TabIndex = 31;
            this.dvmDisplay.Value = 0D;
            // 
            // panelUnits
            // 
            this.panelUnits.Controls.Add(this.LedUnit2);
            this.panelUnits.Controls.Add(this.LedUnit4);
            this.panelUnits.Controls.Add(this.LedUnit1);
            this.panelUnits.Controls.Add(this.LedUnit3);
            this.panelUnits.Dock = DockStyle.Right;
            this.panelUnits.Location = new Point(130, 0);
            this.panelUnits.Margin = new Padding(0);
            this.panelUnits.Name = "panelUnits";
            this.panelUnits.Size = new Size(28, 60);
            this.panelUnits.TabIndex = 30;
            // 
            // LedUnit2
            // 
            this.LedUnit2.ActivatedColor = Color.Red;
            this.LedUnit2.AutoCheck = false;
            this.LedUnit2.Checked = true;
            this.LedUnit2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.LedUnit2.Location = new Point(6, 12);
            this.LedUnit2.Name = "LedUnit2";
            this.LedUnit2.Size = new Size(24, 14);
            this.LedUnit2.TabIndex = 30;
            this.LedUnit2.TabStop = true;
            this.LedUnit2.Text = "mA";
            this.LedUnit2.UseVisualStyleBackColor = false;
            // 
            // LedUnit4
            // 
            this.LedUnit4.ActivatedColor = Color.Black;
            this.LedUnit4.AutoCheck = false;
            this.LedUnit4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.LedUnit4.Location = new Point(6, 36);
            this.LedUnit4.Name = "LedUnit4";
            this.LedUnit4.Size = new Size(26, 14);
            this.LedUnit4.TabIndex = 29;
            this.LedUnit4.Text = "nA";
            // 
            // LedUnit1
            // 
            this.LedUnit1.ActivatedColor = Color.Red;
            this.LedUnit1.AutoCheck = false;
            this.LedUnit1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.LedUnit1.Location = new Point(6, 0);
            this.LedUnit1.Name = "LedUnit1";
            this.LedUnit1.Size = new Size(13, 14);
            this.LedUnit1.TabIndex = 27;
            this.LedUnit1.Text = "A";
            // 
            // LedUnit3
            // 
            this.LedUnit3.ActivatedColor = Color.Red;
            this.LedUnit3.AutoCheck = false;
            this.LedUnit3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.LedUnit3.Location = new Point(6, 24);
            this.LedUnit3.Name = "LedUnit3";
            this.LedUnit3.Size = new Size(23, 14);
            this.LedUnit3.TabIndex = 28;
            this.LedUnit3.Text = "µA";
            // 
            // vuMeter1
            // 
            this.vuMeter1.Dock = DockStyle.Bottom;
            this.vuMeter1.Level = 0;
            this.vuMeter1.Location = new Point(0, 75);
            this.vuMeter1.Name = "vuMeter1";
            this.vuMeter1.Size = new Size(158, 8);
            this.vuMeter1.TabIndex = 30;
            // 
            // BoxedDVMDisplay
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelForm);
            this.Margin = new Padding(0);
            this.Name = "BoxedDVMDisplay";
            this.Padding = new Padding(2);
            this.Size = new Size(164, 92);
            this.panelForm.ResumeLayout(false);
            this.panelFill.ResumeLayout(false);
            this.panelDisplay.ResumeLayout(false);
            this.panelDisplay.PerformLayout();
            this.panelUnits.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
