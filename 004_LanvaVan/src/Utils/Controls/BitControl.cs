/*
 * Shows one bit as a bordered, centred "1" or "0" label. The BitValue setter stores a changed
 * value, rewrites the base text through UpdateText and raises BitValueChanged, and does nothing
 * when the value is unchanged. Assigning Text, or clicking with AutoChangeBitValue on, goes
 * through that setter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
    [ToolboxBitmap(typeof(BitControl), "Icons.BitControlIcon.ico")]
    public class BitControl : Label
    {
        private System.ComponentModel.Container components = null;
        public event EventHandler BitValueChanged;
        private bool _bitValue = false;

        public BitControl()
        {
            InitializeComponent();
            this.TextAlign = ContentAlignment.MiddleCenter;
            this.BorderStyle = BorderStyle.FixedSingle;
            // False equals the field's initial value, so the setter does nothing and raises no
            // event; UpdateText below writes the first "0".
            this.BitValue = false;
            this.UpdateText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion Component Designer generated code

        #region Properties
        [Category("Behavior")]
        [Description("Toggle BitValue when control is clicked.")]
        public bool AutoChangeBitValue { get; set; } = false;
        public Boolean BitValue
        {
            get
            {
                return this._bitValue;
            }
            set
            {
                if (this._bitValue != value)
                {
                    this._bitValue = value;
                    this.UpdateText();
                    this.OnBitValueChange(EventArgs.Empty);
                }
            }
        }

        public override String Text
        {
            get { return base.Text; }
            set
            {
                // Only the exact strings "1" and "0" are accepted; any other value, including
                // null, throws.
                if (value == "1")
                    this.BitValue = true;
                else if (value == "0")
                    this.BitValue = false;
                else
                    throw new System.ArgumentOutOfRangeException(
                        "BitControl.set_Text: Incorrect value, set 0 or 1");
            }
        }
        #endregion Properties

        #region Methods

        protected void OnBitValueChange(EventArgs e)
        {
            if (this.BitValueChanged != null)
                this.BitValueChanged(this, e);
        }

        protected override void OnClick(EventArgs e)
        {
            // The toggle runs before base.OnClick, so BitValueChanged has already fired and Click
            // handlers see the new value.
            if (this.AutoChangeBitValue)
                BitValue = !BitValue;
            base.OnClick(e);
        }

        private void UpdateText()
        {
            // Writes base.Text because the overridden Text setter would route back through
            // BitValue.
            if (this._bitValue) { base.Text = "1"; }
            else { base.Text = "0"; }
        }

        #endregion Methods
    }
}
