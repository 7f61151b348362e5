/*
 * Shows a modal picker of eleven radio buttons, one per module, all in one panel so that only one
 * can be checked at a time. Each button's CheckedChanged handler writes its own RenteriaModule
 * value into the backing field and then calls CheckButtons, which enables OK once any button is
 * checked. The OK button carries DialogResult.OK, so clicking it closes a dialog shown modally and
 * returns OK, and the caller then reads RenteriaModule.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using LanvaVan;

namespace LanvaVan.Renteria.RenteriaHardware
{
	/// <summary>
	/// Modal dialog that lets the user pick the attached potentiostat model and exposes it through
	/// RenteriaModule.
	/// </summary>
	public class SignalModuleSelectionDialog
		: System.Windows.Forms.Form
	{
		#region Window designer code

		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Panel panelSelection;
		private System.Windows.Forms.Label labelPrompt;
        private System.Windows.Forms.RadioButton rbPgstat10;
        private System.Windows.Forms.RadioButton rbPgstat100;
        private System.Windows.Forms.RadioButton rbPgstat302n;
        private System.Windows.Forms.RadioButton rbPgstat12;
        private System.Windows.Forms.RadioButton rbµRenteriaIII;
        private System.Windows.Forms.RadioButton rbPgstat20;
        private System.Windows.Forms.RadioButton rbPgstat30;
        private System.Windows.Forms.RadioButton rbPgstat128n;
        private System.Windows.Forms.RadioButton rbPgstat302;
		private readonly System.ComponentModel.Container components;
        private System.Windows.Forms.RadioButton rbPGSTAT302Floating;
        private System.Windows.Forms.RadioButton rbPGSTAT100N;
        private System.Windows.Forms.Panel panel1;
	
		#endregion

		/// <summary>
		/// Stays Error until one of the radio buttons is checked, so a caller reading RenteriaModule
		/// can tell that no model was picked.
		/// </summary>
		private RenteriaModule _renteriaModule = RenteriaModule.Error;
		public SignalModuleSelectionDialog()
		{
			InitializeComponent();

			// OK starts disabled so the dialog cannot be confirmed while the field still holds
			// Error; only CheckButtons turns it back on.
			btnOK.Enabled = false;
			// Must run after InitializeComponent because it writes to controls created there,
			// replacing their designer text with resource strings.
			InitializeStrings();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeStrings()
		{
			btnOK.Text = LanvaVan.Properties.Resource.ButtonOK;
			// The title comes from the CurrentFollowerCalibration resource and replaces the
			// designer caption.
			this.Text = LanvaVan.Properties.Resource.CurrentFollowerCalibration;
			labelPrompt.Text = LanvaVan.Properties.Resource.SelectApplicableModule;

			rbPgstat10.Text = LanvaVan.Properties.Resource.PGSTAT10;
			rbPgstat100.Text = LanvaVan.Properties.Resource.PGSTAT100;
			rbPgstat302n.Text = LanvaVan.Properties.Resource.PGSTAT302N;
			rbPgstat12.Text = LanvaVan.Properties.Resource.PGSTAT12;
			rbµRenteriaIII.Text = LanvaVan.Properties.Resource.µRenteria_III;
			rbPgstat20.Text = LanvaVan.Properties.Resource.RENTERIAMODULENAME_PGSTAT20;
			rbPgstat30.Text = LanvaVan.Properties.Resource.PGSTAT30;
			rbPgstat128n.Text = LanvaVan.Properties.Resource.RENTERIAMODULENAME_PGSTAT128N;
			rbPgstat302.Text = LanvaVan.Properties.Resource.RENTERIAMODULENAME_PGSTAT302;
			rbPGSTAT302Floating.Text = LanvaVan.Properties.Resource.RENTERIAMODULENAME_PGSTAT302F;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// The top, bottom and fill panels are added fill-first because docking is resolved in
		/// reverse order of addition, so panelSelection gets whatever space panel1 and pnlButtons
		/// leave.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnOK = new System.Windows.Forms.Button();
			this.panelSelection = new System.Windows.Forms.Panel();
			this.rbPGSTAT302Floating = new System.Windows.Forms.RadioButton();
			this.rbPgstat302 = new System.Windows.Forms.RadioButton();
			this.rbPgstat20 = new System.Windows.Forms.RadioButton();
			this.rbPgstat128n = new System.Windows.Forms.RadioButton();
			this.rbPgstat30 = new System.Windows.Forms.RadioButton();
			this.rbµRenteriaIII = new System.Windows.Forms.RadioButton();
			this.labelPrompt = new System.Windows.Forms.Label();
			this.rbPGSTAT100N = new System.Windows.Forms.RadioButton();
			this.rbPgstat100 = new System.Windows.Forms.RadioButton();
			this.rbPgstat302n = new System.Windows.Forms.RadioButton();
			this.rbPgstat12 = new System.Windows.Forms.RadioButton();
			this.rbPgstat10 = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pnlButtons.SuspendLayout();
			this.panelSelection.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnOK);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 203);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(361, 59);
			this.pnlButtons.TabIndex = 4;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(256, 12);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(93, 35);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// 
			// panelSelection
			// 
			this.panelSelection.Controls.Add(this.rbPGSTAT302Floating);
			this.panelSelection.Controls.Add(this.rbPgstat302);
			this.panelSelection.Controls.Add(this.rbPgstat20);
			this.panelSelection.Controls.Add(this.rbPgstat128n);
			this.panelSelection.Controls.Add(this.rbPgstat30);
			this.panelSelection.Controls.Add(this.rbµRenteriaIII);
			this.panelSelection.Controls.Add(this.rbPGSTAT100N);
			this.panelSelection.Controls.Add(this.rbPgstat100);
			this.panelSelection.Controls.Add(this.rbPgstat302n);
			this.panelSelection.Controls.Add(this.rbPgstat12);
			this.panelSelection.Controls.Add(this.rbPgstat10);
			this.panelSelection.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelSelection.Location = new System.Drawing.Point(0, 33);
			this.panelSelection.Name = "panelSelection";
			this.panelSelection.Size = new System.Drawing.Size(361, 170);
			this.panelSelection.TabIndex = 5;
			// 
			// rbPGSTAT302Floating
			// 
			this.rbPGSTAT302Floating.AutoSize = true;
			this.rbPGSTAT302Floating.Location = new System.Drawing.Point(54, 33);
			this.rbPGSTAT302Floating.Name = "rbPGSTAT302Floating";
			this.rbPGSTAT302Floating.Size = new System.Drawing.Size(169, 21);
			this.rbPGSTAT302Floating.TabIndex = 13;
			this.rbPGSTAT302Floating.Text = "PGSTAT302NFloating";
			this.rbPGSTAT302Floating.UseVisualStyleBackColor = true;
            this.rbPGSTAT302Floating.CheckedChanged += new System.EventHandler(this.rbPGSTAT302Floating_CheckedChanged);
			// 
			// rbPgstat302
			// 
			this.rbPgstat302.AutoSize = true;
            this.rbPgstat302.Location = new System.Drawing.Point(54, 133);
			this.rbPgstat302.Name = "rbPgstat302";
			this.rbPgstat302.Size = new System.Drawing.Size(109, 21);
			this.rbPgstat302.TabIndex = 11;
            this.rbPgstat302.Text = "PGSTAT302";
			this.rbPgstat302.UseVisualStyleBackColor = true;
            this.rbPgstat302.CheckedChanged += new System.EventHandler(this.rbPgstat302_CheckedChanged);
			// 
			// rbPgstat20
			// 
			this.rbPgstat20.AutoSize = true;
			this.rbPgstat20.Location = new System.Drawing.Point(203, 58);
			this.rbPgstat20.Name = "rbPgstat20";
			this.rbPgstat20.Size = new System.Drawing.Size(101, 21);
			this.rbPgstat20.TabIndex = 10;
			this.rbPgstat20.Text = "PGSTAT20";
			this.rbPgstat20.UseVisualStyleBackColor = true;
			this.rbPgstat20.CheckedChanged += new System.EventHandler(this.rbPgstat20_CheckedChanged);
			// 
			// rbPgstat128n
			// 
			this.rbPgstat128n.AutoSize = true;
			this.rbPgstat128n.Location = new System.Drawing.Point(54, 58);
			this.rbPgstat128n.Name = "rbPgstat128n";
			this.rbPgstat128n.Size = new System.Drawing.Size(119, 21);
			this.rbPgstat128n.TabIndex = 9;
			this.rbPgstat128n.Text = "PGSTAT128N";
			this.rbPgstat128n.UseVisualStyleBackColor = true;
			this.rbPgstat128n.CheckedChanged += new System.EventHandler(this.rbPgstat128n_CheckedChanged);
			// 
			// rbPgstat30
			// 
			this.rbPgstat30.AutoSize = true;
			this.rbPgstat30.Location = new System.Drawing.Point(203, 33);
			this.rbPgstat30.Name = "rbPgstat30";
			this.rbPgstat30.Size = new System.Drawing.Size(101, 21);
			this.rbPgstat30.TabIndex = 3;
			this.rbPgstat30.Text = "PGSTAT30";
			this.rbPgstat30.UseVisualStyleBackColor = true;
			this.rbPgstat30.CheckedChanged += new System.EventHandler(this.rbPgstat30_CheckedChanged);
			// 
			// rbµRenteriaIII
			// 
			this.rbµRenteriaIII.AutoSize = true;
			this.rbµRenteriaIII.Location = new System.Drawing.Point(54, 83);
			this.rbµRenteriaIII.Name = "rbµRenteriaIII";
			this.rbµRenteriaIII.Size = new System.Drawing.Size(98, 21);
			this.rbµRenteriaIII.TabIndex = 8;
			this.rbµRenteriaIII.Text = "µRenteria III";
			this.rbµRenteriaIII.UseVisualStyleBackColor = true;
			this.rbµRenteriaIII.CheckedChanged += new System.EventHandler(this.rbµRenteriaIII_CheckedChanged);
			// 
			// labelPrompt
			// 
			this.labelPrompt.AutoSize = true;
			this.labelPrompt.Location = new System.Drawing.Point(12, 8);
			this.labelPrompt.Margin = new System.Windows.Forms.Padding(12, 8, 12, 8);
			this.labelPrompt.MaximumSize = new System.Drawing.Size(337, 0);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new System.Drawing.Size(162, 17);
			this.labelPrompt.TabIndex = 5;
			this.labelPrompt.Text = "C1/C2 calibration factors";
			this.labelPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rbPGSTAT100N
			// 
			this.rbPGSTAT100N.AutoSize = true;
			this.rbPGSTAT100N.Location = new System.Drawing.Point(54, 108);
			this.rbPGSTAT100N.Name = "rbPGSTAT100N";
			this.rbPGSTAT100N.Size = new System.Drawing.Size(119, 21);
			this.rbPGSTAT100N.TabIndex = 5;
			this.rbPGSTAT100N.Text = "PGSTAT100N";
			this.rbPGSTAT100N.UseVisualStyleBackColor = true;
			this.rbPGSTAT100N.CheckedChanged += new System.EventHandler(this.rbPgstat100N_CheckedChanged);
			// 
			// rbPgstat100
			// 
			this.rbPgstat100.AutoSize = true;
			this.rbPgstat100.Location = new System.Drawing.Point(203, 108);
			this.rbPgstat100.Name = "rbPgstat100";
			this.rbPgstat100.Size = new System.Drawing.Size(109, 21);
			this.rbPgstat100.TabIndex = 5;
			this.rbPgstat100.Text = "PGSTAT100";
			this.rbPgstat100.UseVisualStyleBackColor = true;
			this.rbPgstat100.CheckedChanged += new System.EventHandler(this.rbPgstat100_CheckedChanged);
			// 
			// rbPgstat302n
			// 
			this.rbPgstat302n.AutoSize = true;
			this.rbPgstat302n.Location = new System.Drawing.Point(54, 8);
			this.rbPgstat302n.Name = "rbPgstat302n";
			this.rbPgstat302n.Size = new System.Drawing.Size(119, 21);
			this.rbPgstat302n.TabIndex = 4;
			this.rbPgstat302n.Text = "PGSTAT302N";
			this.rbPgstat302n.UseVisualStyleBackColor = true;
			this.rbPgstat302n.CheckedChanged += new System.EventHandler(this.rbPgstat302n_CheckedChanged);
			// 
			// rbPgstat12
			// 
			this.rbPgstat12.AutoSize = true;
			this.rbPgstat12.Location = new System.Drawing.Point(203, 8);
			this.rbPgstat12.Name = "rbPgstat12";
			this.rbPgstat12.Size = new System.Drawing.Size(101, 21);
			this.rbPgstat12.TabIndex = 2;
			this.rbPgstat12.Text = "PGSTAT12";
			this.rbPgstat12.UseVisualStyleBackColor = true;
			this.rbPgstat12.CheckedChanged += new System.EventHandler(this.rbPgstat12_CheckedChanged);
			// 
			// rbPgstat10
			// 
			this.rbPgstat10.AutoSize = true;
			this.rbPgstat10.Location = new System.Drawing.Point(203, 83);
			this.rbPgstat10.Name = "rbPgstat10";
			this.rbPgstat10.Size = new System.Drawing.Size(101, 21);
			this.rbPgstat10.TabIndex = 1;
			this.rbPgstat10.Text = "PGSTAT10";
			this.rbPgstat10.UseVisualStyleBackColor = true;
			this.rbPgstat10.CheckedChanged += new System.EventHandler(this.rbPgstat10_CheckedChanged);
			// 
			// panel1
			// 
			this.panel1.AutoSize = true;
			this.panel1.Controls.Add(this.labelPrompt);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(361, 33);
			this.panel1.TabIndex = 6;
			// 
			// SignalModuleSelectionDialog
			// 
			this.ClientSize = new System.Drawing.Size(361, 262);
			this.ControlBox = false;
			this.Controls.Add(this.panelSelection);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.pnlButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(363, 232);
			this.Name = "SignalModuleSelectionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Current follower calibration";
			this.pnlButtons.ResumeLayout(false);
			this.panelSelection.ResumeLayout(false);
			this.panelSelection.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Setting this from outside changes only the field; it does not check a radio button or
		/// enable OK.
		/// </summary>
		public RenteriaModule RenteriaModule
		{
			get { return _renteriaModule; }
			set { _renteriaModule = value; }
		}


		/// <summary>
		/// Called from every handler after its optional write, so the OK state always matches the
		/// current checks.
		/// </summary>
		private void CheckButtons()
        {
            // This must list every radio button; a button missing here could be checked while OK
            // stayed disabled.
            btnOK.Enabled = rbPgstat10.Checked || rbPGSTAT100N.Checked || rbPgstat12.Checked || rbPgstat128n.Checked || rbPgstat20.Checked || rbPgstat302.Checked || rbPgstat30.Checked || rbPgstat302n.Checked || rbPgstat100.Checked || rbPGSTAT302Floating.Checked || rbµRenteriaIII.Checked;
		}

        /// <summary>
        /// Checking PGSTAT10 stores PGSTAT10 and enables OK. When that same button is unchecked
        /// because a sibling was picked, the Checked guard skips the write, so the field keeps the
        /// sibling's value whichever event fires first.
        /// </summary>
        private void rbPgstat10_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPgstat10.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT10;
            }
            CheckButtons();
        }

        /// <summary>
        /// Follows the same guard-then-CheckButtons pattern as the PGSTAT10 handler.
        /// </summary>
        private void rbPgstat12_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPgstat12.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT12;
            }
            CheckButtons();
        }

        private void rbPgstat20_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPgstat20.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT20;
            }
            CheckButtons();
        }

        private void rbPgstat30_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPgstat30.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT30;
            }
            CheckButtons();
        }
        /// <summary>
        /// The N model has its own enum value, separate from the PGSTAT302 handler below.
        /// </summary>
        private void rbPgstat302n_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPgstat302n.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT302N;
            }
            CheckButtons();
        }

        private void rbPgstat302_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPgstat302.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT302;
            }
            CheckButtons();
        }
        private void rbPgstat128n_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPgstat128n.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT128N;
            }
            CheckButtons();
        }

        private void rbPgstat100_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPgstat100.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT100;
            }
            CheckButtons();
        }
        /// <summary>
        /// This handler is wired to rbPGSTAT100N and stores PGSTAT100N, which is distinct from the
        /// plain PGSTAT100 above.
        /// </summary>
        private void rbPgstat100N_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPGSTAT100N.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT100N;
            }
            CheckButtons();
        }


        /// <summary>
        /// Stores µRenteria_III, the only entry whose enum name does not follow the PGSTAT pattern.
        /// </summary>
        private void rbµRenteriaIII_CheckedChanged(object sender, EventArgs e)
        {
            if (rbµRenteriaIII.Checked)
            {
                this.RenteriaModule = RenteriaModule.µRenteria_III;
            }
            CheckButtons();
        }

        /// <summary>
        /// The floating button maps to PGSTAT302F, so it is not treated as PGSTAT302 or PGSTAT302N.
        /// </summary>
        private void rbPGSTAT302Floating_CheckedChanged(object sender, EventArgs e)
        {
            if (rbPGSTAT302Floating.Checked)
            {
                this.RenteriaModule = RenteriaModule.PGSTAT302F;
            }
            CheckButtons();
        }	
	}
}
