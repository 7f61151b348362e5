/*
 * A dialog that shows one procedure in two trees, destination on the left and source on the right,
 * and lets the user bind a destination parameter to a source parameter or command. Setting
 * Procedure gives both trees the same procedure, and a selection change in either tree rebuilds
 * the "dest = source" label. Assign links the selected destination to the selected source. Unlink
 * relinks the destination to a throwaway parameter that holds a serialized copy of its current
 * value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using LanvaVan.Utils;
using LanvaVan.Utils.Controls.ProcedureTreeview;
using LanvaVan.Utils.Sequencer;

using LanvaVan.Shared.Properties;
using LanvaVan.Shared.ProcedureTreeviewExt;


using System.Runtime.Serialization.Formatters.Binary;

namespace LanvaVan.Shared.ParameterAssignment
{
	public class ParametersAssignWindow : Form
	{
		private Panel panelOverall;
		private Panel panelLeft;
		private Panel panelRight;
		private Panel panelBelow;
		private Splitter splitter1;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		private Button btnUnLink;
		private Button btnOK;
		private Button btnAssign;
		private Label label1;
		private Label label2;
		private Label lblAssignment;

		private IExecCommand _procedure;
		private PropertyGrid propertyGrid1;
		private ProcedureTreeviewControl sourceTreeView;
		private ProcedureTreeviewControl destTreeView;

		// Standard controll container
		private System.ComponentModel.Container components = null;

		#region Constructors + destructors
		public ParametersAssignWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// These handlers are attached after InitializeComponent because the trees exist only
			// from then on; both handlers only refresh the label.
			destTreeView.AfterSelect += destTreeView_AfterSelect;
			sourceTreeView.AfterSelect += sourceTreeView_AfterSelect;
		}

		public ParametersAssignWindow(IExecCommand procedure)
			: this()
		{
			// Without a procedure, as with the parameterless constructor, both trees stay empty
			// until Procedure is assigned.
			Procedure = procedure;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				destTreeView.Dispose();
				sourceTreeView.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			panelOverall = new Panel();
			panelRight = new Panel();
			propertyGrid1 = new PropertyGrid();
			sourceTreeView = new ProcedureTreeviewControl();
			label2 = new Label();
			splitter1 = new Splitter();
			panelLeft = new Panel();
			destTreeView = new ProcedureTreeviewControl();
			label1 = new Label();
			panelBelow = new Panel();
			groupBox2 = new GroupBox();
			lblAssignment = new Label();
			btnAssign = new Button();
			groupBox3 = new GroupBox();
			btnUnLink = new Button();
			groupBox1 = new GroupBox();
			btnOK = new Button();
			panelOverall.SuspendLayout();
			panelRight.SuspendLayout();
			panelLeft.SuspendLayout();
			panelBelow.SuspendLayout();
			groupBox2.SuspendLayout();
			groupBox3.SuspendLayout();
			groupBox1.SuspendLayout();
			SuspendLayout();
			// 
			// panelOverall
			// 
			panelOverall.Controls.Add(panelRight);
			panelOverall.Controls.Add(splitter1);
			panelOverall.Controls.Add(panelLeft);
			panelOverall.Dock = DockStyle.Fill;
			panelOverall.Location = new Point(0, 0);
			panelOverall.Name = "panelOverall";
			panelOverall.Size = new Size(586, 568);
			panelOverall.TabIndex = 6;
			// 
			// panelRight
			// 
			panelRight.Controls.Add(propertyGrid1);
			panelRight.Controls.Add(sourceTreeView);
			panelRight.Controls.Add(label2);
			panelRight.Dock = DockStyle.Fill;
			panelRight.Location = new Point(300, 0);
			panelRight.Name = "panelRight";
			panelRight.Size = new Size(286, 568);
			panelRight.TabIndex = 8;
			// 
			// propertyGrid1
			// 
			propertyGrid1.CommandsVisibleIfAvailable = true;
			propertyGrid1.Dock = DockStyle.Bottom;
			propertyGrid1.LargeButtons = false;
			propertyGrid1.LineColor = SystemColors.ScrollBar;
			propertyGrid1.Location = new Point(0, 456);
			propertyGrid1.Name = "propertyGrid1";
			propertyGrid1.Size = new Size(286, 112);
			propertyGrid1.TabIndex = 7;
			propertyGrid1.Text = "propertyGrid1";
			propertyGrid1.ViewBackColor = SystemColors.Window;
			propertyGrid1.ViewForeColor = SystemColors.WindowText;
			propertyGrid1.Visible = false;
			// 
			// sourceTreeView
			// 
			sourceTreeView.AutoUpdate = true;
			sourceTreeView.Dock = DockStyle.Fill;
			sourceTreeView.HideSelection = false;
			sourceTreeView.ImageIndex = -1;
			sourceTreeView.Location = new Point(0, 21);
			sourceTreeView.Name = "sourceTreeView";
			sourceTreeView.SelectedEcoTreeNode = null;
			sourceTreeView.SelectedImageIndex = -1;
			sourceTreeView.ShowParameters = true;
			sourceTreeView.Size = new Size(286, 547);
			sourceTreeView.TabIndex = 8;
			// 
			// label2
			// 
			label2.BorderStyle = BorderStyle.Fixed3D;
			label2.Dock = DockStyle.Top;
			label2.Location = new Point(0, 0);
			label2.Name = "label2";
			label2.Size = new Size(286, 21);
			label2.TabIndex = 5;
			label2.Text = "Source";
			label2.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// splitter1
			// 
			splitter1.Location = new Point(293, 0);
			splitter1.Name = "splitter1";
			splitter1.Size = new Size(7, 568);
			splitter1.TabIndex = 7;
			splitter1.TabStop = false;
			// 
			// panelLeft
			// 
			panelLeft.Controls.Add(destTreeView);
			panelLeft.Controls.Add(label1);
			panelLeft.Dock = DockStyle.Left;
			panelLeft.Location = new Point(0, 0);
			panelLeft.Name = "panelLeft";
			panelLeft.Size = new Size(293, 568);
			panelLeft.TabIndex = 6;
			// 
			// destTreeView
			// 
			destTreeView.AutoUpdate = true;
			destTreeView.Dock = DockStyle.Fill;
			destTreeView.HideSelection = false;
			destTreeView.ImageIndex = -1;
			destTreeView.Location = new Point(0, 21);
			destTreeView.Name = "destTreeView";
			destTreeView.SelectedEcoTreeNode = null;
			destTreeView.SelectedImageIndex = -1;
			destTreeView.ShowParameters = true;
			destTreeView.Size = new Size(293, 547);
			destTreeView.TabIndex = 0;
			// 
			// label1
			// 
			label1.BorderStyle = BorderStyle.Fixed3D;
			label1.Dock = DockStyle.Top;
			label1.Location = new Point(0, 0);
			label1.Name = "label1";
			label1.Size = new Size(293, 21);
			label1.TabIndex = 5;
			label1.Text = "Destination";
			label1.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// panelBelow
			// 
			panelBelow.Controls.Add(groupBox2);
			panelBelow.Controls.Add(groupBox3);
			panelBelow.Controls.Add(groupBox1);
			panelBelow.Dock = DockStyle.Bottom;
			panelBelow.Location = new Point(0, 568);
			panelBelow.Name = "panelBelow";
			panelBelow.Size = new Size(586, 62);
			panelBelow.TabIndex = 7;
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(lblAssignment);
			groupBox2.Controls.Add(btnAssign);
			groupBox2.Dock = DockStyle.Fill;
			groupBox2.Location = new Point(0, 0);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new Size(386, 62);
			groupBox2.TabIndex = 1;
			groupBox2.TabStop = false;
			// 
			// lblAssignment
			// 
			lblAssignment.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
			lblAssignment.BorderStyle = BorderStyle.Fixed3D;
			lblAssignment.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
			lblAssignment.Location = new Point(104, 21);
			lblAssignment.Name = "lblAssignment";
			lblAssignment.Size = new Size(272, 28);
			lblAssignment.TabIndex = 1;
			lblAssignment.Text = "=";
			lblAssignment.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// btnAssign
			// 
			btnAssign.FlatStyle = FlatStyle.System;
			btnAssign.Location = new Point(8, 21);
			btnAssign.Name = "btnAssign";
			btnAssign.Size = new Size(80, 26);
			btnAssign.TabIndex = 0;
			btnAssign.Text = "Assign";
			btnAssign.Click += btnAssign_Click;
			// 
			// groupBox3
			// 
			groupBox3.Controls.Add(btnUnLink);
			groupBox3.Dock = DockStyle.Right;
			groupBox3.Location = new Point(386, 0);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new Size(96, 62);
			groupBox3.TabIndex = 2;
			groupBox3.TabStop = false;
			// 
			// btnUnLink
			// 
			btnUnLink.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			btnUnLink.FlatStyle = FlatStyle.System;
			btnUnLink.Location = new Point(12, 21);
			btnUnLink.Name = "btnUnLink";
			btnUnLink.Size = new Size(72, 26);
			btnUnLink.TabIndex = 6;
			btnUnLink.Text = "Unlink";
			btnUnLink.Click += btnUnLink_Click;
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(btnOK);
			groupBox1.Dock = DockStyle.Right;
			groupBox1.Location = new Point(482, 0);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(104, 62);
			groupBox1.TabIndex = 0;
			groupBox1.TabStop = false;
			// 
			// btnOK
			// 
			btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			btnOK.DialogResult = DialogResult.OK;
			btnOK.FlatStyle = FlatStyle.System;
			btnOK.Location = new Point(16, 21);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(72, 26);
			btnOK.TabIndex = 5;
			btnOK.Text = "OK";
			// 
			// ParametersAssignWindow
			// 
			AcceptButton = btnOK;
			AutoScaleBaseSize = new Size(5, 13);
			ClientSize = new Size(586, 630);
			Controls.Add(panelOverall);
			Controls.Add(panelBelow);
			MinimizeBox = false;
			Name = "ParametersAssignWindow";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Parameter assign window";
			panelOverall.ResumeLayout(false);
			panelRight.ResumeLayout(false);
			panelLeft.ResumeLayout(false);
			panelBelow.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			groupBox3.ResumeLayout(false);
			groupBox1.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion


		public IExecCommand Procedure
		{
			get { return _procedure; }
			set
			{
				_procedure = value;
				// Both trees get the same command hierarchy, so the source and destination can be
				// nodes of one procedure.
				sourceTreeView.Procedure = value;
				sourceTreeView.ExpandToCommands();
				destTreeView.Procedure = value;
				destTreeView.ExpandToCommands();
			}
		}


		#region Private event methods

		private void btnOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Null means there is no usable destination, and each caller shows a message instead of
		/// linking.
		/// </summary>
		private ICommandParameter GetDestinationParameter()
		{
			EcoTreeNode node = destTreeView.SelectedEcoTreeNode;
			if (node is ParameterTreeNode)
				return ((ParameterTreeNode)node).CommandParameter;
			return null;
		}

		private void LinkItems(EcoTreeNode source)
		{
			ICommandParameter target = GetDestinationParameter();
			if (target == null)
			{
				MessageBox.Show(Resources.CanNotLinkDestination);
				return;
			}

			if (!(source is ParameterTreeNode) && !(source is CommandTreeNode))
			{
				MessageBox.Show(Resources.CanNotLinkSource);
				return;
			}

			// A command node stores the command object itself as the destination's value, while a
			// parameter node makes the destination follow the source through LinkTo.
			if (source is CommandTreeNode)
			{
				IExecCommand execCommand = ((CommandTreeNode)source).ExecCommand;
				target.Parameter.Value = execCommand;
			}
			else if (source is ParameterTreeNode)
			{
				ICommandParameter sourceParameter = ((ParameterTreeNode)source).CommandParameter;
				target.LinkTo(sourceParameter);
			}
			else MessageBox.Show(Resources.CanNotLinkSource); // should never get here...
		}

		private void destTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			UpdateLabelAssignment();
		}

		private void btnAssign_Click(object sender, EventArgs e)
		{
			LinkItems(sourceTreeView.SelectedEcoTreeNode);
		}

		private void sourceTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			UpdateLabelAssignment();
		}

		private void UpdateLabelAssignment()
		{
			string textDest = "...";
			string textSource = "...";

			// Collection nodes are excluded from the label, so they show "...". For example, no
			// destination and a source parameter Speed with value 5 give "... = Speed (=5)".
			if (destTreeView.SelectedEcoTreeNode is ParameterTreeNode && 
				(!(destTreeView.SelectedEcoTreeNode is LanvaVan.Shared.ProcedureTreeviewExt.ParameterCollectionTreeNode)))
				textDest = ((ParameterTreeNode) destTreeView.SelectedEcoTreeNode).CommandParameter.Text;

			EcoTreeNode sourceNode = sourceTreeView.SelectedEcoTreeNode;
			if (sourceNode != null)
			{
				if (sourceNode is ParameterTreeNode)
				{
					ICommandParameter sourceParameter = ((ParameterTreeNode)sourceNode).CommandParameter;
					textSource = String.Format("{0} (={1})",
					                           sourceParameter.Text,
					                           sourceParameter.ValueAsString);
				}
				else if (sourceNode is CommandTreeNode)
				{
					textSource = ((CommandTreeNode)sourceNode).ExecCommand.ToString();
				}
			}

			lblAssignment.Text = String.Format("{0} = {1}", textDest, textSource);
		}

		private void btnUnLink_Click(object sender, EventArgs e)
		{
			try
			{
				ICommandParameter destParameter = GetDestinationParameter();
				if (destParameter == null)
				{
					MessageBox.Show(Resources.CanNotUnlink);
					return;
				}
				// clone current value, so we can restore it after unlinking!
				IParameter clonedParameter = CloneParameter(destParameter.Parameter);

				// Linking to a new holder of the copied value keeps the value the destination has
				// now while cutting its tie to the previous source.
				CommandParameter dummyCP = new CommandParameter("dummy", "Null", clonedParameter);
				destParameter.LinkTo(dummyCP);
			}
			catch (Exception ex)
			{
 				ErrorBox.Show(Resources.UnlinkError, ex);
			}
		}

		/// <summary>
		/// Makes a deep copy by serializing into memory and reading it back. The stream is rewound
		/// first so Deserialize starts at the first byte. A parameter that can't be serialized
		/// throws here, and the Unlink handler's catch reports it.
		/// </summary>
		private IParameter CloneParameter(IParameter parameter)
		{
			MemoryStream stream = new MemoryStream();

			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, parameter);

			stream.Position = 0;
			return (IParameter) formatter.Deserialize(stream);
		}
		#endregion
	}
}
