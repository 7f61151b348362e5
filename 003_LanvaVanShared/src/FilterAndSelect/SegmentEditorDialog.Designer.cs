namespace LanvaVan.Shared.FilterAndSelect
{
	partial class SegmentEditorDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SegmentEditorDialog));
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.radioAll = new System.Windows.Forms.RadioButton();
			this.radioSegment = new System.Windows.Forms.RadioButton();
			this.txtFrom = new System.Windows.Forms.TextBox();
			this.txtTo = new System.Windows.Forms.TextBox();
			this.labelTo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmdOK
			// 
			resources.ApplyResources(this.cmdOK, "cmdOK");
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.UseVisualStyleBackColor = true;
			// 
			// cmdCancel
			// 
			resources.ApplyResources(this.cmdCancel, "cmdCancel");
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// radioAll
			// 
			resources.ApplyResources(this.radioAll, "radioAll");
			this.radioAll.Name = "radioAll";
			this.radioAll.TabStop = true;
			this.radioAll.UseVisualStyleBackColor = true;
			this.radioAll.Click += new System.EventHandler(this.radioAll_Click);
			// 
			// radioSegment
			// 
			resources.ApplyResources(this.radioSegment, "radioSegment");
			this.radioSegment.Name = "radioSegment";
			this.radioSegment.TabStop = true;
			this.radioSegment.UseVisualStyleBackColor = true;
			this.radioSegment.Click += new System.EventHandler(this.radioSegment_Click);
			// 
			// txtFrom
			// 
			resources.ApplyResources(this.txtFrom, "txtFrom");
			this.txtFrom.Name = "txtFrom";
			this.txtFrom.Validating += new System.ComponentModel.CancelEventHandler(this.txtFrom_Validating);
			this.txtFrom.Validated += new System.EventHandler(this.txtFrom_Validated);
			// 
			// txtTo
			// 
			resources.ApplyResources(this.txtTo, "txtTo");
			this.txtTo.Name = "txtTo";
			this.txtTo.Validated += new System.EventHandler(this.txtTo_Validated);
			this.txtTo.Validating += new System.ComponentModel.CancelEventHandler(this.txtTo_Validating);
			// 
			// labelTo
			// 
			resources.ApplyResources(this.labelTo, "labelTo");
			this.labelTo.Name = "labelTo";
			// 
			// SegmentEditorDialog
			// 
			this.AcceptButton = this.cmdOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ControlBox = false;
			this.Controls.Add(this.labelTo);
			this.Controls.Add(this.txtTo);
			this.Controls.Add(this.txtFrom);
			this.Controls.Add(this.radioSegment);
			this.Controls.Add(this.radioAll);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SegmentEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.RadioButton radioAll;
		private System.Windows.Forms.RadioButton radioSegment;
		private System.Windows.Forms.TextBox txtFrom;
		private System.Windows.Forms.TextBox txtTo;
		private System.Windows.Forms.Label labelTo;
	}
}
