/*
 * Shows a dialog where the user builds a filter with selectors from the commands the caller puts
 * in Commands. On Load it walks each command tree once and fills the left tree. It adds a category
 * node and a command-type filter node for each command whose class view data carries the
 * SignalBuilder flag, with parameter and property selectors beneath. Signal and double parameters
 * also go under a shared parameter-provider root, and linkable cutoff options go under an options
 * root. Double-clicking a selector makes its nearest filter ancestor the current Filter and adds a
 * selector chain built from the tree path. Commands must be filled before the form loads, because
 * the tree is never rebuilt.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Options;
using LanvaVan.Shared.Properties;
using LanvaVan.Shared.ViewData;
using Resources = LanvaVan.Shared.Properties.Resources;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.FilterAndSelect.Selectors;
using LanvaVan.Utils.Sequencer;
using System.Linq;
using System.Drawing;

namespace LanvaVan.Shared.DataPresentation
{
	public class SignalBuilderDialog : Form
	{
		/// <summary>
		/// Mirror the two sort checkboxes; the property setters and both CheckedChanged handlers
		/// keep them in step.
		/// </summary>
		private bool _sortHighToLow;
		private bool _sortLowToHigh;
		/// <summary>
		/// Read only in the Load handler, so entries added after the dialog loads never reach the
		/// tree.
		/// </summary>
		private readonly List<IExecCommand> _commands = new List<IExecCommand>();
		private IContainer components;
		private Button cmdOK;
		private Button cmdCancel;
		private Panel panel1;
		private FilterBrowserTreeview treeViewTypes;
		private FilterAndSelectSetupControl filterSetupControl;
		private Splitter splitter1;
		private CheckBox cbHighToLow;
		private CheckBox cbLowToHigh;
		private TextBox textBoxDepth;
		private Label labelSearchDepthA;
		private Label labelSearchDepthB;

		public SignalBuilderDialog()
		{
			InitializeComponent();
			InitializeStrings();
			// Replaces the title that InitializeStrings just set, so the dialog ends up titled
			// with Resources.SignalBuilder.
			Text = Resources.SignalBuilder;
			SearchDepth = 1;
		}

		void InitializeStrings()
		{
			cmdOK.Text = Resources.ButtonOK;
			cmdCancel.Text = Resources.ButtonCancel;
			cbHighToLow.Text = Resources.Sort1stArrayHighLow;
			cbLowToHigh.Text = Resources.Sort1stArrayLowHigh;
			labelSearchDepthA.Text = Resources.LabelSearchDepthA;
			labelSearchDepthB.Text = Resources.LabelSearchDepthB;
			Text = Resources.FilterSelectSignal;
		}

		public List<IExecCommand> Commands
		{
			get { return _commands; }
		}

		public FilterBase Filter
		{
			get { return filterSetupControl.Filter; }
			set
			{
				filterSetupControl.Filter = value;
				filterSetupControl.ExpandAll();
			}
		}

		/// <summary>
		/// Setting the checkbox fires cbHighToLow_CheckedChanged, which clears the opposite box and
		/// resyncs both fields, so when both sort properties are set to true the last one set wins.
		/// </summary>
		public bool SortArraysHighToLow
		{
			get { return _sortHighToLow; }
			set
			{
				_sortHighToLow = value;
				cbHighToLow.Checked = value;
			}
		}

		public bool SortArraysLowToHigh
		{
			get { return _sortLowToHigh; }
			set
			{
				_sortLowToHigh = value;
				cbLowToHigh.Checked = value;
			}
		}

		public int SearchDepth
		{
			// Text that Convert.ToInt32 cannot parse or that overflows gives 0, while parsed
			// values below 1 are raised to 1: "abc" gives 0, "-3" gives 1 and "4" gives 4.
			get
			{
				int depth = 0;
				try
				{
					depth = Math.Max(1, Convert.ToInt32(textBoxDepth.Text));
				}
				catch (FormatException)
				{ 
					//nothing to do here
				}
				catch (OverflowException)
				{
					//nothing to do here
				}
				return depth;
			}
			set
			{
				// The setter clamps too, so SearchDepth = 0 shows "1".
				textBoxDepth.Text = Math.Max(1, value).ToString();
			}
		}

		private void BuildCommandsList()
		{
			// Null entries and entries without a command list are skipped; each remaining
			// top-level command is passed on with its class view data looked up by ViewDataID.
			foreach (IExecCommand iExecCommand in Commands)
			{
				if (iExecCommand == null) continue;
				if (iExecCommand.Commands == null) continue;
				foreach (ICommand command in iExecCommand.Commands)
				{
					AddCommand(treeViewTypes, command,
						ViewDataElementHelper.FindViewDataElement(command.ViewDataID) as ClassViewDataElement);
				}
			} 
		}

		private void AddCommand(TreeView tree, ICommand command, ClassViewDataElement viewdata)
		{
			// Only commands flagged for SignalBuilder get nodes, but the loop below still recurses
			// into the children of unflagged commands, so flagged descendants are found at any
			// depth.
			if (viewdata != null && (viewdata.ViewMode & ViewMode.SignalBuilder) == ViewMode.SignalBuilder)
			{
				TreeNode node = FindOrCreateCategoryNode(tree, viewdata.GroupID);
				AddFilterTreeNode(command, node.Nodes, viewdata);
			}
			foreach (ICommand childCommand in command.Commands)
			{
				AddCommand(tree, childCommand, ViewDataElementHelper.FindViewDataElement(childCommand.ViewDataID) as ClassViewDataElement);
			}
		}

		private TreeNode FindOrCreateCategoryNode(TreeView tree, string categoryID)
		{
			// Category nodes are keyed by group ID, so commands sharing a group land under one
			// top-level node whose text is the group's resource string.
			if (tree.Nodes.ContainsKey(categoryID))
				return tree.Nodes[categoryID];

			return tree.Nodes.Add(categoryID, ViewDataElement.GetResourceString(categoryID));
		}

		private void AddFilterTreeNode(ICommand command, TreeNodeCollection nodes, ClassViewDataElement viewData)
		{
			if (command == null)
				return;

			if (viewData == null)
				return;

			// The command node and its view-data children are created only for the first command
			// with this resource ID; later commands with the same ID only go through the parameter
			// loop below.
			if (!nodes.ContainsKey(viewData.RecourceID))
			{
				string key = ViewDataElement.GetResourceString(viewData.RecourceID);
				if (string.IsNullOrEmpty(key))
					key = viewData.RecourceID;
				TreeNode node = nodes.Add(viewData.RecourceID, key);
				// The filter matches on the runtime type of the first command seen for this
				// resource ID.
				node.Tag = new CommandTypeFilter(key, command.GetType());
				foreach (ViewDataElement subVD in viewData.SubViewDataElements)
				{
					if ((subVD.ViewMode & ViewMode.SignalBuilder) != ViewMode.SignalBuilder)
						continue;

					if (subVD is ParameterViewDataElement)
					{
						// A parameter named in the view data gets a selector under the command
						// node and also an entry under the shared provider root.
						AddSelectorTreeNode(command.CommandParameters13[((ParameterViewDataElement) subVD).ParameterName],
							node.Nodes, subVD as ParameterViewDataElement);
						AddProviderName(treeViewTypes, viewData,
							command.CommandParameters13[((ParameterViewDataElement) subVD).ParameterName]);
					}
					if (subVD is PropertyViewDataElement)
					{
						PropertyInfo pInfo = command.GetType().GetProperty(((PropertyViewDataElement)subVD).PropertyName);
						if (pInfo == null)
							continue;
						string text = ViewDataElement.GetResourceString(subVD.RecourceID);
						if (string.IsNullOrEmpty(text))
							text = pInfo.Name;
						TreeNode subnode = node.Nodes.Add(subVD.Key, text);
						// A property named in the view data is resolved by reflection; if the
						// command type lacks it, no node is added.
						subnode.Tag = new PropertySelector(pInfo.Name, pInfo);
						AddPropertySelectorTreeNode(pInfo.PropertyType, subnode.Nodes);
					}
				}
			}
			foreach (ICommandParameter commandParameter in command.CommandParameters13)
			{
				// Only parameters whose type flags include Signal or Double are offered; each goes
				// to the provider root and, if missing, under the command node keyed by parameter
				// name.
				if ((commandParameter.ParameterType & ParameterType.Signal) == 0 &&
				    (commandParameter.ParameterType & ParameterType.Double) == 0)
					continue;
				AddProviderName(treeViewTypes, viewData, commandParameter);

				string text = commandParameter.Text;
				ViewDataElement pVd = FindPropertyOrParameterViewData(viewData, commandParameter.Name);
				// A resource string that is not null, even an empty one, replaces the parameter's
				// own Text.
				if (pVd != null && ViewDataElement.GetResourceString(pVd.RecourceID) != null)
				{
					text = ViewDataElement.GetResourceString(pVd.RecourceID);
				}
				if (nodes.ContainsKey(viewData.RecourceID))
					AddSelectorTreeNode(commandParameter, nodes[viewData.RecourceID].Nodes, commandParameter.Name, text);
			}

			var optionSupport = command as IOptionSupport;
			if (optionSupport != null && optionSupport.Options!=null)
			{
				foreach (HOptionCutoffOnCalculatedProperty option in
		optionSupport.Options
		.Find<HOptionCutoffOnCalculatedProperty>()
		.Where(option=>!string.IsNullOrEmpty(option.LinkableAs)))
				{
					// The options root is created on first need and tagged with an OptionsFilter;
					// it holds one OptionsSelector per distinct LinkableAs name.
					TreeNode parentNode = treeViewTypes.Nodes["OptionsFilter"];
					if (parentNode == null)
					{
						parentNode = treeViewTypes.Nodes.Add("OptionsFilter", Resources.OptionsFilter);
						parentNode.Tag = new OptionsFilter();
					}
					if (parentNode.Nodes[option.LinkableAs] == null)
						parentNode.Nodes.Add(option.LinkableAs, option.LinkableAs).Tag =
							new OptionsSelector(option.LinkableAs);
				}
			}
		}

		private void AddSelectorTreeNode(ICommandParameter parameter, TreeNodeCollection nodes, 
			ParameterViewDataElement viewData)
		{
			if (parameter == null)
				return;
			if (nodes.ContainsKey(parameter.Name))
				return;

			// Uses the parameter name as the node key, so a second parameter with the same name
			// under these nodes is ignored.
			AddSelectorTreeNode(parameter, nodes, parameter.Name, ViewDataElement.GetResourceString(viewData.RecourceID));
		}

		private void AddSelectorTreeNode(ICommandParameter parameter, TreeNodeCollection nodes, string key, 
			string text)
		{
			if (nodes.ContainsKey(key))
				return;
			// An empty resource string falls back to the parameter's Text.
			if (string.IsNullOrEmpty(text))
				text = parameter.Text;
			TreeNode node = nodes.Add(key, text);
			node.Tag = CreateParameterSelector(parameter, text);
			// Child property nodes come from the runtime type of the current value; a null value
			// gets none.
			if (parameter.Value != null)
				AddPropertySelectorTreeNode(parameter.Value, node.Nodes);
		}

		private void AddPropertySelectorTreeNode(object value, TreeNodeCollection nodes)
		{
			AddPropertySelectorTreeNode(value.GetType(), nodes);
		}

		private void AddPropertySelectorTreeNode(Type propertyType, TreeNodeCollection nodes)
		{
			// Value types get no child nodes.
			if (propertyType.IsValueType)
				return;
			if (propertyType.GetInterface("IList") != null)
			{
				if (propertyType.GetProperty("Item") == null)
					return;
				PropertyInfo pInfo = propertyType.GetProperty("Item");
				if (!pInfo.PropertyType.IsClass)
					return;
				string name = pInfo.Name;
				if (name == "Item")
					return;
				TreeNode node = nodes.Add(name, name);
				node.Tag = new IndexedPropertySelector(name, propertyType.GetProperty("Item"), 0);
				AddPropertySelectorTreeNode(pInfo.PropertyType, node.Nodes);
				return;
			}
			// A non-list reference type gets one flat level of PropertySelector nodes, one per
			// public property, with no further recursion.
			foreach (PropertyInfo info in propertyType.GetProperties())
			{
				nodes.Add(info.Name, info.Name).Tag = new PropertySelector(info.Name, info);
			}
		}

		private Selector CreateParameterSelector(ICommandParameter parameter, string text)
		{
			// A list whose Item indexer is missing or returns a non-class type gets a segment
			// selector: a List<double> value does, while a List<string> value gets a plain
			// CommandParameterSelector because string is a class.
			if (parameter.Value is IList)
			{
				if (parameter.Value.GetType().GetProperty("Item") == null
					|| !parameter.Value.GetType().GetProperty("Item").PropertyType.IsClass)
				{
					return new IndexedCommandParameterSegmentSelector(text, parameter.Name);
				}
			}
			return new CommandParameterSelector(text, parameter.Name);
		}

		private void AddProviderName(TreeView tree, ClassViewDataElement viewData, ICommandParameter parameter)
		{
			if (tree == null)
				return;
			
			TreeNode node;
			// The provider root is shared by every command and created on first use; its tag is
			// replaced on each call with a new ParameterProviderFilter named after the node text.
			if (tree.Nodes.ContainsKey("ParameterProviderFilter"))
			{
				node = tree.Nodes["ParameterProviderFilter"];
			}
			else
			{
				node = tree.Nodes.Add("ParameterProviderFilter", Resources.ParameterProviderFilter);
			}
			if (node == null)
				return;
			node.Tag = new ParameterProviderFilter(node.Text);
			if (parameter == null)
				return;
			
			string text = parameter.Text;
			ViewDataElement pVd = FindPropertyOrParameterViewData(viewData, parameter.Name);
			if (pVd != null && ViewDataElement.GetResourceString(pVd.RecourceID) != null)
			{
				text = ViewDataElement.GetResourceString(pVd.RecourceID);
			}

			// Entries are keyed by display text, so parameters with the same text share the first
			// entry added.
			if (node.Nodes.ContainsKey(text))
				return;

			node.Nodes.Add(text, text)
				.Tag = CreateParameterSelector(parameter, text);
		}

		/// <summary>
		/// Depth-first search of the view-data tree; the first element whose parameter or property
		/// name equals the given name wins, and null means none.
		/// </summary>
		private ViewDataElement FindPropertyOrParameterViewData(ViewDataElement viewData, string name)
		{
			if ((viewData is ParameterViewDataElement) && (((ParameterViewDataElement) viewData).ParameterName == name))
				return viewData;
			if ((viewData is PropertyViewDataElement) && (((PropertyViewDataElement)viewData).PropertyName == name))
				return viewData;
			foreach (ViewDataElement subVD in viewData.SubViewDataElements)
			{
				ViewDataElement res = FindPropertyOrParameterViewData(subVD, name);
				if (res != null)
					return res;
			}

			return null;
		}

		private void GetFilter(TreeNode node)
		{
			if (!(node.Tag is FilterBase))
				return;
			if (node.Parent == null)
				return;
			if (node.Parent.Tag is FilterBase)
			{
				if( (node.Tag as FilterBase).ParentFilter != node.Parent.Tag)
				((FilterBase) node.Parent.Tag).SubFilter = node.Tag as FilterBase;
			}
			GetFilter(node.Parent);
		}

		/// <summary>
		/// Walks upward while the parent also holds a Selector, setting each parent's SubSelector
		/// to the child, and returns the topmost selector of that chain. For a property node under
		/// a signal selector under a filter, the signal selector gets the property as SubSelector
		/// and is returned. This changes the selector objects stored in the tree tags.
		/// </summary>
		private Selector GetSelector(TreeNode node)
		{
			if (!(node.Tag is Selector))
				return null;
			if (node.Parent == null)
				return node.Tag as Selector;
			if (!(node.Parent.Tag is Selector))
				return node.Tag as Selector;
			((Selector) node.Parent.Tag).SubSelector = node.Tag as Selector;

			return GetSelector(node.Parent);
		}

		private void SignalBuilderDialog_Load(object sender, EventArgs e)
		{
			BuildCommandsList();
			// Sorting comes after the whole build, so nodes appear alphabetically whatever order
			// the commands were visited in.
			treeViewTypes.Sort();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// OK cannot close the dialog while no filter is set, because the close is cancelled;
			// Cancel always closes.
			if (DialogResult == DialogResult.OK)
			{
				if(filterSetupControl.Filter == null)
					e.Cancel = true;
			}

			base.OnClosing(e);
		}

		private void treeViewTypes_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Double-clicking a filter node does nothing; the user must pick a selector beneath
			// it.
			if (e.Node.Tag is FilterBase)
				return;
			if (e.Node.Tag is Selector)
			{
				TreeNode pnode = e.Node;
				// Finds the nearest filter ancestor, so picking a selector from another command
				// type replaces the current Filter with that type's filter.
				while (!(pnode.Tag is FilterBase))
				{
					if (pnode.Parent == null)
						break;
					else
						pnode = pnode.Parent;
				}
				if (pnode.Tag is FilterBase)
					Filter = pnode.Tag as FilterBase;
				if (!Filter.Selectors.Contains(e.Node.Tag as Selector))
					Filter.Selectors.Add(GetSelector(e.Node).Clone() as Selector);
			}
			// Redraws the filter setup control so the newly added selector row appears.
			filterSetupControl.UpdateRows(true);
			filterSetupControl.ExpandAll();
		}

		private void cbHighToLow_CheckedChanged(object sender, EventArgs e)
		{
			// Checking one sort box clears the other, so at most one sort order is active;
			// unchecking leaves both off.
			if(cbHighToLow.Checked)
				cbLowToHigh.Checked = false;
			_sortHighToLow = cbHighToLow.Checked;
			_sortLowToHigh = cbLowToHigh.Checked;
		}

		private void cbLowToHigh_CheckedChanged(object sender, EventArgs e)
		{
			if(cbLowToHigh.Checked)
				cbHighToLow.Checked = false;
			_sortHighToLow = cbHighToLow.Checked;
			_sortLowToHigh = cbLowToHigh.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the form: the tree is docked left with a splitter and the filter setup control
		/// fills the rest. OK and Cancel set DialogResult, which OnClosing reads, and the designer
		/// texts are later replaced by InitializeStrings.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalBuilderDialog));
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.filterSetupControl = new FilterAndSelectSetupControl();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.treeViewTypes = new FilterBrowserTreeview();
			this.cbHighToLow = new System.Windows.Forms.CheckBox();
			this.cbLowToHigh = new System.Windows.Forms.CheckBox();
			this.textBoxDepth = new System.Windows.Forms.TextBox();
			this.labelSearchDepthA = new System.Windows.Forms.Label();
			this.labelSearchDepthB = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.filterSetupControl)).BeginInit();
			this.SuspendLayout();
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(443, 423);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 26);
			this.cmdOK.TabIndex = 1;
			this.cmdOK.Text = "&OK";
			this.cmdOK.UseVisualStyleBackColor = true;
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(524, 423);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 26);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "&Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.Add(this.filterSetupControl);
			this.panel1.Controls.Add(this.splitter1);
			this.panel1.Controls.Add(this.treeViewTypes);
			this.panel1.Location = new System.Drawing.Point(12, 12);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(587, 368);
			this.panel1.TabIndex = 5;
			// 
			// filterSetupControl
			// 
			this.filterSetupControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.filterSetupControl.EditOnKeyboardFocus = true;
			this.filterSetupControl.Filter = null;
			this.filterSetupControl.LineColor = System.Drawing.Color.Silver;
			this.filterSetupControl.LineStyle = Infralution.Controls.VirtualTree.LineStyle.Both;
			this.filterSetupControl.Location = new System.Drawing.Point(204, 0);
			this.filterSetupControl.Name = "filterSetupControl";
			this.filterSetupControl.RowEvenStyle.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.filterSetupControl.RowOddStyle.BackColor = System.Drawing.Color.WhiteSmoke;
			this.filterSetupControl.RowStyle.AlphaBlend = ((byte)(170));
			this.filterSetupControl.RowStyle.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.filterSetupControl.Size = new System.Drawing.Size(383, 368);
			this.filterSetupControl.TabIndex = 9;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(201, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 368);
			this.splitter1.TabIndex = 8;
			this.splitter1.TabStop = false;
			// 
			// treeViewTypes
			// 
			this.treeViewTypes.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewTypes.Location = new System.Drawing.Point(0, 0);
			this.treeViewTypes.Name = "treeViewTypes";
			this.treeViewTypes.Size = new System.Drawing.Size(201, 368);
			this.treeViewTypes.TabIndex = 7;
			this.treeViewTypes.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewTypes_NodeMouseDoubleClick);
			// 
			// cbHighToLow
			// 
			this.cbHighToLow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbHighToLow.AutoSize = true;
			this.cbHighToLow.Location = new System.Drawing.Point(12, 412);
			this.cbHighToLow.Name = "cbHighToLow";
			this.cbHighToLow.Size = new System.Drawing.Size(198, 17);
			this.cbHighToLow.TabIndex = 6;
			this.cbHighToLow.Text = "Sort by order of 1st array, high to low";
			this.cbHighToLow.UseVisualStyleBackColor = true;
			this.cbHighToLow.CheckedChanged += new System.EventHandler(this.cbHighToLow_CheckedChanged);
			// 
			// cbLowToHigh
			// 
			this.cbLowToHigh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbLowToHigh.AutoSize = true;
			this.cbLowToHigh.Location = new System.Drawing.Point(12, 435);
			this.cbLowToHigh.Name = "cbLowToHigh";
			this.cbLowToHigh.Size = new System.Drawing.Size(198, 17);
			this.cbLowToHigh.TabIndex = 7;
			this.cbLowToHigh.Text = "Sort by order of 1st array, low to high";
			this.cbLowToHigh.UseVisualStyleBackColor = true;
			this.cbLowToHigh.CheckedChanged += new System.EventHandler(this.cbLowToHigh_CheckedChanged);
			// 
			// textBoxDepth
			// 
			this.textBoxDepth.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.textBoxDepth.Location = new System.Drawing.Point(82, 386);
			this.textBoxDepth.Name = "textBoxDepth";
			this.textBoxDepth.Size = new System.Drawing.Size(29, 20);
			this.textBoxDepth.TabIndex = 8;
			// 
			// labelSearchDepthA
			// 
			this.labelSearchDepthA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelSearchDepthA.AutoSize = true;
			this.labelSearchDepthA.Location = new System.Drawing.Point(12, 389);
			this.labelSearchDepthA.Name = "labelSearchDepthA";
			this.labelSearchDepthA.Size = new System.Drawing.Size(64, 13);
			this.labelSearchDepthA.TabIndex = 9;
			this.labelSearchDepthA.Text = "Search from";
			// 
			// labelSearchDepthB
			// 
			this.labelSearchDepthB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelSearchDepthB.AutoSize = true;
			this.labelSearchDepthB.Location = new System.Drawing.Point(117, 389);
			this.labelSearchDepthB.Name = "labelSearchDepthB";
			this.labelSearchDepthB.Size = new System.Drawing.Size(49, 13);
			this.labelSearchDepthB.TabIndex = 10;
			this.labelSearchDepthB.Text = "levels up";
			// 
			// SignalBuilderDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(611, 461);
			this.Controls.Add(this.labelSearchDepthB);
			this.Controls.Add(this.labelSearchDepthA);
			this.Controls.Add(this.textBoxDepth);
			this.Controls.Add(this.cbLowToHigh);
			this.Controls.Add(this.cbHighToLow);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(500, 340);
			this.Name = "SignalBuilderDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Build signal";
			this.Load += new System.EventHandler(this.SignalBuilderDialog_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.filterSetupControl)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
