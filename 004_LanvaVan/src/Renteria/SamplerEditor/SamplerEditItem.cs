using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.SamplerEditor
{
	public class SamplerEditItem : UserControl
	{
		private CheckBox chkOptimized;
		private Label lblText;
		private CheckBox chkSample;
		private CheckBox ddtCheckBox;

		public event EventHandler DataChanged;

		#region Auto Generated Code
		private readonly Container components;
		public SamplerEditItem()
		{
			// required to enable Forms designer support
			InitializeComponent();
			// Optimized and Ddt start disabled and are enabled only by chkSample_CheckedChanged,
			// so neither can be ticked before Sample is.
			this.chkOptimized.Enabled = false;
			this.ddtCheckBox.Enabled = false;
		}

		/// <summary>
		/// Passes NotUsed as the calc type, so an HRawPropertyIntegrator given here reaches the
		/// default case below and throws.
		/// </summary>
		public SamplerEditItem(HProperty p) : this(p, HRawPropertyIntegrator.CalcTypes.NotUsed)
		{
		}

		public SamplerEditItem(HProperty p, HRawPropertyIntegrator.CalcTypes calcix) : this()
		{
			this.HProperty = p;
			this.CalcIx = calcix;
			HRawProperty raw = p as HRawProperty;

			// The integrator test comes first, so for such a property the calc type alone chooses
			// which calculated property names the row.
			if (p is HRawPropertyIntegrator)
			{
				switch (this.CalcIx)
				{
					case HRawPropertyIntegrator.CalcTypes.Charge:
						this.Text= ResourceText.GetDisplayName(((HRawPropertyIntegrator) p).CalcProperty);
						break;
					case HRawPropertyIntegrator.CalcTypes.IntegratedCurrent:
						this.Text = ResourceText.GetDisplayName(((HRawPropertyIntegrator)p).CalcICProperty);
						break;
					default:
						throw new ApkException(@"Illegal integration calculated type");
				}
				
			}
			else if (raw != null && raw.CalcProperty!=null)
			{
				this.Text = ResourceText.GetDisplayName(raw.CalcProperty);
			}
			else
			{
				this.Text = ResourceText.GetDisplayName(p);
			}
		}

		public HProperty HProperty { get; }

		public HRawPropertyIntegrator.CalcTypes CalcIx { get; }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkOptimized = new System.Windows.Forms.CheckBox();
			this.chkSample = new System.Windows.Forms.CheckBox();
			this.lblText = new System.Windows.Forms.Label();
			this.ddtCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// chkOptimized
			// 
			this.chkOptimized.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkOptimized.Dock = System.Windows.Forms.DockStyle.Right;
			this.chkOptimized.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOptimized.Location = new System.Drawing.Point(188, 0);
			this.chkOptimized.Name = "chkOptimized";
			this.chkOptimized.Size = new System.Drawing.Size(39, 16);
			this.chkOptimized.TabIndex = 0;
			this.chkOptimized.CheckedChanged += new System.EventHandler(this.chkOptimized_CheckedChanged);
			// 
			// chkSample
			// 
			this.chkSample.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkSample.Dock = System.Windows.Forms.DockStyle.Right;
			this.chkSample.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSample.Location = new System.Drawing.Point(141, 0);
			this.chkSample.Name = "chkSample";
			this.chkSample.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chkSample.Size = new System.Drawing.Size(47, 16);
			this.chkSample.TabIndex = 1;
			this.chkSample.CheckedChanged += new System.EventHandler(this.chkSample_CheckedChanged);
			// 
			// lblText
			// 
			this.lblText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblText.Location = new System.Drawing.Point(0, 0);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(141, 16);
			this.lblText.TabIndex = 2;
			this.lblText.Text = "label1";
			this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ddtCheckBox
			// 
			this.ddtCheckBox.Dock = System.Windows.Forms.DockStyle.Right;
			this.ddtCheckBox.Location = new System.Drawing.Point(227, 0);
			this.ddtCheckBox.Name = "ddtCheckBox";
			this.ddtCheckBox.Size = new System.Drawing.Size(21, 16);
			this.ddtCheckBox.TabIndex = 3;
			this.ddtCheckBox.UseVisualStyleBackColor = true;
			this.ddtCheckBox.CheckedChanged += new System.EventHandler(this.ddtCheckBox_CheckedChanged);
			// 
			// SamplerEditItem
			// 
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.chkSample);
			this.Controls.Add(this.chkOptimized);
			this.Controls.Add(this.ddtCheckBox);
			this.Name = "SamplerEditItem";
			this.Size = new System.Drawing.Size(248, 16);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		[TypeConverter(typeof(BooleanTypeConverter))]
		public bool Sample
		{
			get
			{
				return this.chkSample.Checked;
			}
			set
			{
				this.chkSample.Checked = value;
			}
		}

		[TypeConverter(typeof(BooleanTypeConverter))]
		public bool Optimized
		{
			get
			{
				return this.chkOptimized.Checked;
			}
			set
			{
				this.chkOptimized.Checked = value;
			}
		}

		[TypeConverter(typeof(BooleanTypeConverter))]
		public bool Ddt
		{
			get
			{
				return this.ddtCheckBox.Checked;
			}
			set
			{
				this.ddtCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Text is redirected to the label, so the constructors' label choice and any designer-set
		/// text both appear in lblText.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get
			{
				return this.lblText.Text;
			}
			set
			{
				this.lblText.Text = value;
			}
		}

		/// <summary>
		/// Optimized stays usable only for HRawPropertyAdc164 properties not named "Integrator" and
		/// only while Sample is checked; otherwise it is disabled and unchecked. In the Adc164
		/// branch, unchecking Sample disables Optimized but keeps its checked state. Clearing a box
		/// here fires that box's own CheckedChanged handler too, so one click can raise DataChanged
		/// more than once.
		/// </summary>
		private void chkSample_CheckedChanged(object sender, EventArgs e)
		{
			if (!(HProperty is HRawPropertyAdc164) || HProperty.Name.Equals("Integrator"))
			{
				this.chkOptimized.Enabled = false;
				this.chkOptimized.Checked = false;
			}
			else
			{
				this.chkOptimized.Enabled = this.chkSample.Checked;
				this.ddtCheckBox.Enabled = this.chkSample.Checked;				
			}
			// This line alone decides Ddt enabling: only while Sample is checked and the property
			// is not an HRawPropertyTime.
			this.ddtCheckBox.Enabled = !(this.HProperty is HRawPropertyTime) && this.chkSample.Checked;
			if (!this.ddtCheckBox.Enabled)
				ddtCheckBox.Checked = false;
			OnDataChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Checks for subscribers first, so raising with none attached does nothing.
		/// </summary>
		protected void OnDataChanged(EventArgs e)
		{
			if (this.DataChanged != null)
			{
				this.DataChanged(this, e);
			}
		}

		private void chkOptimized_CheckedChanged(object sender, EventArgs e)
		{
			OnDataChanged(EventArgs.Empty);
		}

		private void ddtCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			OnDataChanged(EventArgs.Empty);
		}
	}
}
