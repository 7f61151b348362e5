/*
 * Shows the sampler assigned through HEISampler as a single root SamplerTreeNode in a borderless
 * tree under a header label; assigning another sampler rebuilds the tree, and null leaves it
 * empty.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Renteria.SamplerEditor;

namespace LanvaVan.Renteria.SamplerEditor
{
	public class SamplerEditTreeControl : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Label lblheader;
        private System.Windows.Forms.TreeView treeView1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

        private HEISampler _hEISampler;

		public SamplerEditTreeControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Runs after InitializeComponent, which creates lblheader, and replaces the designer's
            // fixed header text with the resource string.
            InitializeStrings();
		}

        private void InitializeStrings()
        {
            lblheader.Text = LanvaVan.Properties.Resource.SamplerConfiguration;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panelHeader = new System.Windows.Forms.Panel();
            this.lblheader = new System.Windows.Forms.Label();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.Controls.Add(this.lblheader);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(240, 16);
            this.panelHeader.TabIndex = 0;
            // 
            // lblheader
            // 
            this.lblheader.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lblheader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblheader.Location = new System.Drawing.Point(0, 0);
            this.lblheader.Name = "lblheader";
            this.lblheader.Size = new System.Drawing.Size(240, 16);
            this.lblheader.TabIndex = 0;
            this.lblheader.Text = "Sampler configuration";
            // 
            // treeView1
            // 
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageIndex = -1;
            this.treeView1.Location = new System.Drawing.Point(0, 16);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = -1;
            this.treeView1.Size = new System.Drawing.Size(240, 160);
            this.treeView1.TabIndex = 1;
            this.treeView1.Scrollable = true;
            // 
            // SamplerEditTreeControl
            // 
            this.AutoScroll = false;
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.panelHeader);
            this.Name = "SamplerEditTreeControl";
            this.Size = new System.Drawing.Size(240, 176);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public void ExpandAll()
		{
			treeView1.ExpandAll();
		}

        public HEISampler HEISampler
        {
            get { return _hEISampler; }
            set
            {
                // Cleared before the null check, so assigning null also empties the tree instead
                // of leaving the old sampler shown.
                treeView1.Nodes.Clear();
                this._hEISampler = value;
                if (_hEISampler == null)
                    return;


                SamplerTreeNode bob = new SamplerTreeNode(_hEISampler);
		        treeView1.Nodes.Add(bob);


            }
        }
	}
}
