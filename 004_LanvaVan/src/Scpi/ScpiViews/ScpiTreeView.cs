using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils;

namespace LanvaVan.Scpi.ScpiViews
{
    /// <summary>
	/// Summary description for ScpiTreeView.
	/// </summary>
	public class ScpiTreeView : UserControl
	{
		private Panel panelTreeView;
		private TreeView treeView1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly Container components=null;


		public ScpiTreeView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );

		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    this.panelTreeView = new System.Windows.Forms.Panel();
		    this.treeView1 = new System.Windows.Forms.TreeView();
		    this.panelTreeView.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // panelTreeView
		    // 
		    this.panelTreeView.Controls.Add(this.treeView1);
		    this.panelTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.panelTreeView.Location = new System.Drawing.Point(0, 0);
		    this.panelTreeView.Name = "panelTreeView";
		    this.panelTreeView.Size = new System.Drawing.Size(208, 224);
		    this.panelTreeView.TabIndex = 0;
		    // 
		    // treeView1
		    // 
		    this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.treeView1.ImageIndex = -1;
		    this.treeView1.Location = new System.Drawing.Point(0, 0);
		    this.treeView1.Name = "treeView1";
		    this.treeView1.SelectedImageIndex = -1;
		    this.treeView1.Size = new System.Drawing.Size(208, 224);
		    this.treeView1.TabIndex = 0;
		    // 
		    // ScpiTreeView
		    // 
		    this.Controls.Add(this.panelTreeView);
		    this.Name = "ScpiTreeView";
		    this.Size = new System.Drawing.Size(208, 224);
		    this.panelTreeView.ResumeLayout(false);
		    this.ResumeLayout(false);

		}
		#endregion

		private ScpiCommand _dataSourceScpiCommand;

		/// <summary>
		/// sets the datasource to a scpi header 
		/// </summary>
		public ScpiCommand DataSource
		{
			get
			{
				return _dataSourceScpiCommand;
			}
			set
			{
				// The old tree is cleared first, so assigning null leaves the control empty.
				treeView1.Nodes.Clear();
				_dataSourceScpiCommand = value;
				if(_dataSourceScpiCommand==null) return;

				// The tree always has a single root, built from the command that was assigned.
				TreeNode tn = CreateScpiTreeNode(_dataSourceScpiCommand);
				
				treeView1.Nodes.Add(tn);
			}
		}

		/// <summary>
		/// creates a Tree Node
		/// </summary>
		/// <param name="scpiCommand"></param>
		/// <returns></returns>
		protected TreeNode CreateScpiTreeNode(ScpiCommand scpiCommand)
		{
			ScpiNode result;
			// The node type is chosen only when a node is built. Changing ShowOnlyQueries later
			// does not rebuild the tree; assign DataSource again for that.
			if(ShowOnlyQueries)
			{
				result = new ScpiResponseTreeNode(scpiCommand);
			}
			else
			{
				result = new ScpiCommandTreeNode(scpiCommand);
			}


			return result;

		}
		
		/// <summary>
		/// the underlying treeview object
		/// </summary>
		public TreeView TreeView
		{
			get
			{
				return treeView1;
			}


		}

		/// <summary>
		/// By default, response nodes are built.
		/// </summary>
		private bool _showOnlyQueries = true;
		///<summary>
		/// if set, it tries to guess if the command is a query.
		/// if true, only queries are shown
		///</summary>

		public bool ShowOnlyQueries
		{
			get
			{
				return _showOnlyQueries;
			}
			set
			{
				_showOnlyQueries = value;
			}

		}
	}
}
