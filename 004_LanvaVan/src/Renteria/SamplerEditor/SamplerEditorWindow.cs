/*
 * Wraps a SamplerEditControlExtended in a dialog with OK and Cancel buttons. Their DialogResult
 * values, together with the form's AcceptButton and CancelButton settings, let Enter and Escape
 * close it with the matching result. Instrument and Sampler are passed straight through to the
 * inner control.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.Renteria.SamplerEditor;

namespace LanvaVan.Renteria.SamplerEditor
{
	public class SamplerEditorWindow : System.Windows.Forms.Form
	{
		private SamplerEditControlExtended extendedSamplerEditControl;
		private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public SamplerEditorWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Must follow InitializeComponent, since it overwrites the designer's button and title
            // texts with resource strings.
            InitializeStrings();
		}
        /// <summary>
        /// Chains to the parameterless constructor so the inner control exists before Instrument
        /// and then Sampler are handed to it.
        /// </summary>
        public SamplerEditorWindow(Instrument instrument, HEISampler sampler)
            : this()
        {
            this.Instrument = instrument;
            this.Sampler = sampler;
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private void InitializeStrings()
        {
            btnOK.Text = LanvaVan.Properties.Resource.ButtonOK;
            btnCancel.Text = LanvaVan.Properties.Resource.ButtonCancel;
            this.Text = LanvaVan.Properties.Resource.SamplerEdit;
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SamplerEditorWindow));
            this.btnOK = new System.Windows.Forms.Button();
            this.extendedSamplerEditControl = new LanvaVan.Renteria.SamplerEditor.SamplerEditControlExtended();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(399, 294);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 24);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            // 
            // extendedSamplerEditControl
            // 
            this.extendedSamplerEditControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.extendedSamplerEditControl.BorderColor = System.Drawing.Color.Black;
            this.extendedSamplerEditControl.Location = new System.Drawing.Point(8, 8);
            this.extendedSamplerEditControl.Name = "extendedSamplerEditControl";
            this.extendedSamplerEditControl.Size = new System.Drawing.Size(545, 278);
            this.extendedSamplerEditControl.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(477, 294);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            // 
            // SamplerEditorWindow
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(561, 324);
            this.Controls.Add(this.extendedSamplerEditControl);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Icon = LanvaVan.Properties.Resource.Autolab16_32;
            this.MinimumSize = new System.Drawing.Size(383, 231);
            this.Name = "SamplerEditorWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Sampler";
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// Hidden from designer serialization, so the designer writes no value into
        /// InitializeComponent; the value lives only in the inner control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Instrument Instrument
        {
            get { return extendedSamplerEditControl.Instrument; }
            set { extendedSamplerEditControl.Instrument = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HEISampler Sampler
        {
            get { return extendedSamplerEditControl.Sampler; }
            set { extendedSamplerEditControl.Sampler = value; }
        }
	}
}
