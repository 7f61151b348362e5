/*
 * A Windows Forms dialog for editing the shared view-data tree held in
 * ViewDataElementHelper.Instance.ViewData. Double-clicking an available command appends a
 * ClassViewDataElement and rebuilds the tree, which files command elements under group nodes
 * ordered by ViewDataGroup.Order. Selecting a command node fills the lower lists with its type's
 * properties and command parameters, and double-clicking those adds child elements under the
 * selected node. Selection runs through _selectedTreeNodes, whose events keep bold fonts and the
 * property grid in step. Delete removes an element from the model and the tree, and OK saves the
 * model.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using LanvaVan.Utils;

using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Collections;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Shared.ViewData {
	public class ViewDataEditor
		: System.Windows.Forms.Form {
        private System.Windows.Forms.TreeView treeViewData;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// A ListView of the available commands, where each item's Tag keeps the ICommand it was
		/// made from.
		/// </summary>
		private System.Windows.Forms.ListView listBox1;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Public property names of the selected command's type; double-clicking one adds a
		/// property child.
		/// </summary>
		private System.Windows.Forms.ListBox listBox2;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.ColumnHeader Command;
		/// <summary>
		/// Command parameter names of the selected command; double-clicking one adds a parameter
		/// child.
		/// </summary>
		private System.Windows.Forms.ListBox listBox3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonGenerate;
		private System.Windows.Forms.Button buttonListNewIDs;
		private System.Windows.Forms.Button buttonRefresh;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public ViewDataEditor()
		{
			InitializeComponent();
			// The controls must exist before Initialize fills the command list and ShowViewData
			// fills the tree.
			Initialize();
            // These handlers keep node fonts and the property grid's objects matched to the
            // selected nodes.
            _selectedTreeNodes.InsertComplete += new GenericCollectionChangeEventhandler<TreeNode>(_selectedTreeNodes_InsertComplete);
            _selectedTreeNodes.RemoveComplete += new GenericCollectionChangeEventhandler<TreeNode>(_selectedTreeNodes_RemoveComplete);
            _selectedTreeNodes.Clearing += new GenericCollectionChangeEventhandler<TreeNode>(_selectedTreeNodes_Clearing);
            this.ShowViewData();
		}

        /// <summary>
        /// Restores the normal font of each node still in the collection that belongs to a tree,
        /// then empties the grid's selection.
        /// </summary>
        void _selectedTreeNodes_Clearing(GenericCollectionWithEvents<TreeNode> sender, GenericCollectionEventArgs<TreeNode> e) {
            foreach (TreeNode tn in sender) {
                if (tn.TreeView != null) {
                    tn.NodeFont = tn.TreeView.Font;
                }
            }
            _selectedViewData.Clear();
            this.propertyGrid.SelectedObjects = _selectedViewData.ToArray();
        }

        /// <summary>
        /// Undoes InsertComplete for one node: it restores the tree font, drops the node's Tag from
        /// the selected objects and passes the shorter array to the grid.
        /// </summary>
        void _selectedTreeNodes_RemoveComplete(GenericCollectionWithEvents<TreeNode> sender, GenericCollectionEventArgs<TreeNode> e) {
            e.Value.NodeFont = e.Value.TreeView.Font;
            if (e.Value.Tag != null) {
                _selectedViewData.Remove(e.Value.Tag);
            }
            this.propertyGrid.SelectedObjects = _selectedViewData.ToArray();
        }

        /// <summary>
        /// Makes a newly selected node bold and adds its Tag (a group or an element) to the objects
        /// the grid edits; with several objects the grid shows only the properties they share.
        /// </summary>
        void _selectedTreeNodes_InsertComplete(GenericCollectionWithEvents<TreeNode> sender, GenericCollectionEventArgs<TreeNode> e) {
            e.Value.NodeFont = new Font(e.Value.TreeView.Font, FontStyle.Bold);
            if (e.Value.Tag != null) {
                _selectedViewData.Add(e.Value.Tag);
            }
            this.propertyGrid.SelectedObjects = _selectedViewData.ToArray();
        }

		/// <summary>
		/// Each item's text is the command name, and its Tag keeps the ICommand for
		/// listBox1_DoubleClick.
		/// </summary>
		private void Initialize() {
            foreach (ICommand cmd in Novassembly.TheAvailableCommands) {
                listBox1.Items.Add(cmd.Name).Tag = cmd;
            }
		}

		/// <summary>
		/// Selects the node under the pointer on any button press, so SelectedNode matches the
		/// click before other handlers read it.
		/// </summary>
		private void treeViewData_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			TreeView tv = sender as TreeView;
			tv.SelectedNode = tv.GetNodeAt(e.X, e.Y);
		}

		/// <summary>
		/// Without Ctrl, the selection restarts with the clicked node; with Ctrl, the node is
		/// toggled in or out. For example, clicking A and then clicking B plainly clears A and adds
		/// B, leaving only B selected.
		/// </summary>
		private void treeViewData_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			TreeNode tn = (sender as TreeView).SelectedNode;
			if (tn == null) {
				return;
			}
            if (!_multiSelect) {
                _selectedTreeNodes.Clear();
            }
            if (_selectedTreeNodes.Contains(tn)) {
                _selectedTreeNodes.Remove(tn);
            }
            else {
                _selectedTreeNodes.Add(tn);
            }

			ViewDataElement vde = (sender as TreeView).SelectedNode.Tag as ViewDataElement;
			
			// Group nodes and child elements are not ClassViewDataElement, so the cast yields null
			// and both lists are simply cleared.
			ShowProperties(vde as ClassViewDataElement);
			ShowParameters(vde as ClassViewDataElement);
		}

        /// <summary>
        /// The Tags of the selected nodes in selection order, kept in step by the
        /// _selectedTreeNodes handlers.
        /// </summary>
        List<object> _selectedViewData = new List<object>();
        GenericCollectionWithEvents<TreeNode> _selectedTreeNodes = new GenericCollectionWithEvents<TreeNode>();
        /// <summary>
        /// True while Ctrl is held in the tree; KeyDown sets it and KeyUp resets it.
        /// </summary>
        bool _multiSelect = false;

		private void treeViewData_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Every key press records the Ctrl state, so a Ctrl+click adds to the selection.
            _multiSelect = e.Control;
            if (e.KeyCode == Keys.Delete && treeViewData.SelectedNode != null) {
                ViewDataElement vd = treeViewData.SelectedNode.Tag as ViewDataElement;
                if (vd == null) {
                    return;
                }
                // An element right under a group node, or under a node with no Tag, lives in the
                // top-level ViewData list; a deeper one lives in its parent element's
                // SubViewDataElements.
                if ((treeViewData.SelectedNode.Parent.Tag == null) || (treeViewData.SelectedNode.Parent.Tag is ClassViewDataGroup)) {
                    if (ViewDataElementHelper.Instance.ViewData.Contains(vd)) {
                        ViewDataElementHelper.Instance.ViewData.Remove(vd);
                    }
                }
                else {
                    ViewDataElement vde = treeViewData.SelectedNode.Parent.Tag as ViewDataElement;
                    if (vde != null) {
                        vde.SubViewDataElements.Remove(vd);
                    }
                    
                }
                // The tree node is removed after the model entry, so the tree matches without a
                // rebuild.
                treeViewData.SelectedNode.Remove();
            }
		}
        private void treeViewData_KeyUp(object sender, KeyEventArgs e) {
            _multiSelect = false;
        }

		/// <summary>
		/// Lists the public properties of the element's command type; a type name that cannot be
		/// resolved throws instead of giving an empty list.
		/// </summary>
		private void ShowProperties(ClassViewDataElement element) {
			listBox2.Items.Clear();
			if (element == null) {
				return;
			}
			Type t = ExecCommandBase.GetTypeFromFullyQualifiedName(element.FullyQualifiedName);
			if (t == null) {
				throw new ApplicationException("Type unknown");
			}
			foreach(System.Reflection.PropertyInfo pi in t.GetProperties()) {
				listBox2.Items.Add(pi.Name);
			}
		}

		private void ShowParameters(ClassViewDataElement element) {
			listBox3.Items.Clear();
			if (element == null) {
				return;
			}
			Type t = ExecCommandBase.GetTypeFromFullyQualifiedName(element.FullyQualifiedName);
			if (t == null) {
				throw new ApplicationException("Type unknown");
			}
			// A throwaway instance is built only to read CommandParameters13, so the type needs a
			// public parameterless constructor, and that constructor runs on each selection of the
			// node.
			foreach(ICommandParameter p in (Activator.CreateInstance(t) as IExecCommand).CommandParameters13) {
				listBox3.Items.Add(p.Name);
			}
		}

		private void propertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e) {
		}

		/// <summary>
		/// Rebuilds the whole tree from the model after sorting it by order. Each top-level element
		/// must be a ClassViewDataElement, or the typed foreach throws an InvalidCastException.
		/// </summary>
		private void ShowViewData() {
			treeViewData.Nodes.Clear();
            ViewDataElementHelper.Instance.ViewData.Sort(ViewDataElement.CompareByOrder);
            foreach (ClassViewDataElement vde in ViewDataElementHelper.Instance.ViewData) {
                TreeNode parent = GetOrCreateGroupNode(vde);
                parent.Nodes.Add( CreateTreeNode(vde));
                parent.Expand();
            }
		}

        TreeNode GetOrCreateGroupNode(ClassViewDataElement vde) {
            // A group node is found by its display name: the resource string for GroupID, or "!"
            // plus the ID when no resource exists. A null GroupID becomes "GroupNone", so with no
            // resource the name is "!GroupNone".
            string groupID = vde.GroupID != null ? vde.GroupID : "GroupNone";
            string groupname = ViewDataElement.GetResourceString(groupID);
            if (groupname == null) {
                groupname = "!" + groupID;
            }
            if (treeViewData.Nodes.ContainsKey(groupname)) {
                return treeViewData.Nodes[groupname];
            }
            TreeNode group = new TreeNode(groupname);
            // The Tag is the group for the raw GroupID, null included, and its Order sets the
            // placement below.
            group.Tag = ViewDataElementHelper.FindOrCreateViewDataGroup(vde.GroupID);
            group.Name = groupname;
            // Inserts before the first root group whose Order is greater or equal, which keeps the
            // groups ascending. For example, existing orders 1, 3 and 5 with a new 4 give index 2,
            // and a new order equal to an existing one goes in front of it.
            int index = 0;
            foreach (TreeNode tn in treeViewData.Nodes) {
                ViewDataGroup vdg = tn.Tag as ViewDataGroup;
                ViewDataGroup vdgnew = group.Tag as ViewDataGroup;
                if (vdg.Order >= vdgnew.Order) {
                    break;
                }
                index++;
            }
            treeViewData.Nodes.Insert(index, group);
            return group;
        }

		/// <summary>
		/// Recursively builds the node for an element and its sorted children. When no resource
		/// text exists, the RecourceID is shown in red; parameter elements get a silver background.
		/// </summary>
		TreeNode CreateTreeNode(ViewDataElement vde) {
			string resourceText = Resources.ResourceManager.GetString(vde.RecourceID);
			TreeNode tn = new TreeNode(resourceText == null ? vde.RecourceID : resourceText);
			tn.Tag = vde;
			tn.ForeColor = (resourceText == null ? Color.Red : tn.ForeColor);
			tn.BackColor = (vde is ParameterViewDataElement ? Color.Silver : tn.BackColor);
            // The sort reorders the model's child list in place, not only the display.
            vde.SubViewDataElements.Sort(ViewDataElement.CompareByOrder);
			foreach (ViewDataElement vd in vde.SubViewDataElements) {
				tn.Nodes.Add(CreateTreeNode(vd));
			}
			return tn;
		}

		private void buttonOK_Click(object sender, System.EventArgs e) {
            // This only saves; a modal dialog closes through the button's DialogResult.OK set in
            // the designer.
            ViewDataElementHelper.Instance.SaveViewData();
		}

		/// <summary>
		/// Builds a menu with one item per public property of the element's type, or returns null
		/// for a null element. Type.GetType with throwOnError true throws for an unknown name
		/// rather than returning null.
		/// </summary>
		protected System.Windows.Forms.ContextMenuStrip CreateContextMenu(ClassViewDataElement element) {
			if (element == null) {
				return null;
			}
			Type t = Type.GetType(element.FullyQualifiedName, true);
			if (t == null) {
				return null;
			}
			
			ContextMenuStrip cm = new ContextMenuStrip();
			foreach(System.Reflection.PropertyInfo pi in t.GetProperties()) {
				cm.Items.Add(pi.Name);
			}
			return cm;
		}
		
		/// <summary>
		/// Appends a new top-level command element keyed by the command name, then rebuilds the
		/// tree so the element lands in its group in sorted order. Adding the same command twice
		/// creates two elements with the same Key.
		/// </summary>
		private void listBox1_DoubleClick(object sender, System.EventArgs e) {
			if (listBox1.SelectedItems == null || listBox1.SelectedItems.Count == 0) {
				return;
			}
            ICommand cmd = listBox1.SelectedItems[0].Tag as ICommand;
			if (cmd == null) {
				return;
			}
			ClassViewDataElement vde = new ClassViewDataElement();
            vde.FullyQualifiedName = cmd.FullyQualifiedName;
            vde.Key = cmd.Name;
            vde.RecourceID = cmd.Name;
            ViewDataElementHelper.Instance.ViewData.Add(vde);
			this.ShowViewData();
		}

		private void listBox2_DoubleClick(object sender, System.EventArgs e) {
			if (listBox2.SelectedItems == null || listBox2.SelectedItems.Count == 0) {
				return;
			}
			if (treeViewData.SelectedNode == null) {
				return;
			}
			ViewDataElement parent = treeViewData.SelectedNode.Tag as ViewDataElement;
			if (parent == null) {
				return;
			}
			PropertyViewDataElement vde = new PropertyViewDataElement();
			vde.PropertyName = listBox2.SelectedItems[0] as string;
            // The Key and RecourceID are both the parent Key and the property name joined by an
            // underscore: parent "Move" with property "Speed" gives "Move_Speed". The node is
            // appended unsorted until the next rebuild.
            vde.Key = vde.RecourceID = string.Format("{0}_{1}", parent.Key, vde.PropertyName);
			parent.SubViewDataElements.Add(vde);
			treeViewData.SelectedNode.Nodes.Add(CreateTreeNode(vde));
		}

		/// <summary>
		/// Works like listBox2_DoubleClick, but adds a parameter child that CreateTreeNode shades
		/// silver.
		/// </summary>
		private void listBox3_DoubleClick(object sender, System.EventArgs e) {
			if (listBox3.SelectedItems == null || listBox3.SelectedItems.Count == 0) {
				return;
			}
			if (treeViewData.SelectedNode == null) {
				return;
			}
			ViewDataElement parent = treeViewData.SelectedNode.Tag as ViewDataElement;
			if (parent == null) {
				return;
			}
			ParameterViewDataElement vde = new ParameterViewDataElement();
			vde.ParameterName = listBox3.SelectedItems[0] as string;
            vde.Key = vde.RecourceID = string.Format("{0}_{1}", parent.Key, vde.ParameterName);
			parent.SubViewDataElements.Add(vde);
			treeViewData.SelectedNode.Nodes.Add(CreateTreeNode(vde));
		}

		private void listBox2_SelectedIndexChanged(object sender, System.EventArgs e) {
		}

		private void listBox3_SelectedIndexChanged(object sender, System.EventArgs e) {
		}

		/// <summary>
		/// Replaces the entire view data with one element per available command, dropping all
		/// edits. The designer hides this button.
		/// </summary>
		private void buttonGenerate_Click(object sender, System.EventArgs e) {
            ViewDataElementHelper.Instance.ViewData = new List<ViewDataElement>();
            foreach (ICommand cmd in Novassembly.TheAvailableCommands) {
				ClassViewDataElement vde = new ClassViewDataElement();
                vde.FullyQualifiedName = cmd.FullyQualifiedName;
                vde.Key = cmd.Name;
                vde.RecourceID = cmd.Name;
                ViewDataElementHelper.Instance.ViewData.Add(vde);
				
                IExecCommand c = ExecCommandBase.CreateCommand(cmd);
				// A parameter whose PropertyName matches a public property of the command becomes
				// a property element; any other becomes a parameter element named by cp.Name.
				foreach (ICommandParameter cp in c.CommandParameters13) {
                    if (c.GetType().GetProperty(cp.PropertyName) != null) {
						PropertyViewDataElement pvde = new PropertyViewDataElement();
						pvde.PropertyName = cp.PropertyName;
						pvde.Key = pvde.RecourceID = string.Format("{0}_{1}", vde.Key, pvde.PropertyName);
						vde.SubViewDataElements.Add(pvde);
					}
					else {
						ParameterViewDataElement pvde = new ParameterViewDataElement();
						pvde.ParameterName = cp.Name;
						pvde.Key = pvde.RecourceID = string.Format("{0}_{1}", vde.Key, pvde.ParameterName);
						vde.SubViewDataElements.Add(pvde);
					}
				}
			}
			this.ShowViewData();
		}

        /// <summary>
        /// Shows each RecourceID in the model that has no resource string, one per line, in a
        /// throwaway modal window.
        /// </summary>
        private void buttonListNewIDs_Click(object sender, EventArgs e) {
            Form f = new Form();
            TextBox tb = new TextBox();
            f.Controls.Add(tb);
            tb.Multiline = true;
            tb.ScrollBars = ScrollBars.Vertical;
            tb.WordWrap = false;
            tb.Dock = DockStyle.Fill;

            tb.Text = string.Join("\r\n", GetNewRecourceIDs(ViewDataElementHelper.Instance.ViewData).ToArray());
            f.StartPosition = FormStartPosition.CenterParent;
            f.ShowInTaskbar = false;
            f.Width = 400;
            f.Text = "RecourceID's without resource string";
            f.ShowDialog(this);
        }

        /// <summary>
        /// Walks the elements depth-first, so a parent's missing ID comes before its children's. An
        /// ID shared by several elements is listed once per element.
        /// </summary>
        static List<string> GetNewRecourceIDs(List<ViewDataElement> elements) {
            List<string> list = new List<string>();
            foreach (ViewDataElement ve in elements) {
                if (ViewDataElement.GetResourceString(ve.RecourceID) == null) {
                    list.Add(ve.RecourceID);
                }
                list.AddRange(GetNewRecourceIDs(ve.SubViewDataElements));
            }
            return list;
        }
        

		private void buttonRefresh_Click(object sender, System.EventArgs e) {
			// The rebuild re-sorts the model and moves children added by double-click into their
			// sorted places.
			this.ShowViewData();
		}

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            treeViewData = new System.Windows.Forms.TreeView();
            propertyGrid = new System.Windows.Forms.PropertyGrid();
            panel1 = new System.Windows.Forms.Panel();
            panel3 = new System.Windows.Forms.Panel();
            splitter1 = new System.Windows.Forms.Splitter();
            panel4 = new System.Windows.Forms.Panel();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            listBox3 = new System.Windows.Forms.ListBox();
            listBox2 = new System.Windows.Forms.ListBox();
            splitter3 = new System.Windows.Forms.Splitter();
            panel2 = new System.Windows.Forms.Panel();
            listBox1 = new System.Windows.Forms.ListView();
            Command = new System.Windows.Forms.ColumnHeader();
            buttonOK = new System.Windows.Forms.Button();
            buttonGenerate = new System.Windows.Forms.Button();
            buttonListNewIDs = new System.Windows.Forms.Button();
            buttonRefresh = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            panel3.SuspendLayout();
            panel4.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // treeViewData
            // 
            treeViewData.Dock = System.Windows.Forms.DockStyle.Fill;
            treeViewData.HideSelection = false;
            treeViewData.Location = new System.Drawing.Point(0, 0);
            treeViewData.Name = "treeViewData";
            treeViewData.Size = new System.Drawing.Size(327, 386);
            treeViewData.TabIndex = 0;
            treeViewData.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(treeViewData_AfterSelect);
            treeViewData.KeyDown += new System.Windows.Forms.KeyEventHandler(treeViewData_KeyDown);
            treeViewData.KeyUp += new System.Windows.Forms.KeyEventHandler(treeViewData_KeyUp);
            treeViewData.MouseDown += new System.Windows.Forms.MouseEventHandler(treeViewData_MouseDown);
            // 
            // propertyGrid
            // 
            propertyGrid.Dock = System.Windows.Forms.DockStyle.Right;
            propertyGrid.Location = new System.Drawing.Point(330, 0);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Size = new System.Drawing.Size(224, 386);
            propertyGrid.TabIndex = 1;
            propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
            // 
            // panel1
            // 
            panel1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            panel1.Controls.Add(panel3);
            panel1.Controls.Add(panel4);
            panel1.Controls.Add(splitter3);
            panel1.Controls.Add(panel2);
            panel1.Location = new System.Drawing.Point(1, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(757, 516);
            panel1.TabIndex = 2;
            // 
            // panel3
            // 
            panel3.Controls.Add(treeViewData);
            panel3.Controls.Add(splitter1);
            panel3.Controls.Add(propertyGrid);
            panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            panel3.Location = new System.Drawing.Point(203, 0);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(554, 386);
            panel3.TabIndex = 4;
            // 
            // splitter1
            // 
            splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            splitter1.Location = new System.Drawing.Point(327, 0);
            splitter1.Name = "splitter1";
            splitter1.Size = new System.Drawing.Size(3, 386);
            splitter1.TabIndex = 2;
            splitter1.TabStop = false;
            // 
            // panel4
            // 
            panel4.Controls.Add(label2);
            panel4.Controls.Add(label1);
            panel4.Controls.Add(listBox3);
            panel4.Controls.Add(listBox2);
            panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel4.Location = new System.Drawing.Point(203, 386);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(554, 130);
            panel4.TabIndex = 5;
            // 
            // label2
            // 
            label2.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(261, 4);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(60, 13);
            label2.TabIndex = 9;
            label2.Text = "Parameters";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(-3, 4);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(54, 13);
            label1.TabIndex = 9;
            label1.Text = "Properties";
            // 
            // listBox3
            // 
            listBox3.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            listBox3.FormattingEnabled = true;
            listBox3.Location = new System.Drawing.Point(264, 21);
            listBox3.Name = "listBox3";
            listBox3.Size = new System.Drawing.Size(287, 108);
            listBox3.Sorted = true;
            listBox3.TabIndex = 8;
            listBox3.SelectedIndexChanged += new System.EventHandler(listBox3_SelectedIndexChanged);
            listBox3.DoubleClick += new System.EventHandler(listBox3_DoubleClick);
            // 
            // listBox2
            // 
            listBox2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            listBox2.FormattingEnabled = true;
            listBox2.Location = new System.Drawing.Point(1, 21);
            listBox2.Name = "listBox2";
            listBox2.Size = new System.Drawing.Size(257, 108);
            listBox2.Sorted = true;
            listBox2.TabIndex = 6;
            listBox2.SelectedIndexChanged += new System.EventHandler(listBox2_SelectedIndexChanged);
            listBox2.DoubleClick += new System.EventHandler(listBox2_DoubleClick);
            // 
            // splitter3
            // 
            splitter3.Location = new System.Drawing.Point(200, 0);
            splitter3.Name = "splitter3";
            splitter3.Size = new System.Drawing.Size(3, 516);
            splitter3.TabIndex = 3;
            splitter3.TabStop = false;
            // 
            // panel2
            // 
            panel2.Controls.Add(listBox1);
            panel2.Dock = System.Windows.Forms.DockStyle.Left;
            panel2.Location = new System.Drawing.Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(200, 516);
            panel2.TabIndex = 2;
            // 
            // listBox1
            // 
            listBox1.Columns.AddRange(new ColumnHeader[] {
            Command});
            listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            listBox1.HideSelection = false;
            listBox1.Location = new System.Drawing.Point(0, 0);
            listBox1.Name = "listBox1";
            listBox1.Size = new System.Drawing.Size(200, 516);
            listBox1.Sorting = SortOrder.Ascending;
            listBox1.TabIndex = 4;
            listBox1.UseCompatibleStateImageBehavior = false;
            listBox1.View = View.Details;
            listBox1.DoubleClick += new System.EventHandler(listBox1_DoubleClick);
            // 
            // Command
            // 
            Command.Width = 300;
            // 
            // buttonOK
            // 
            buttonOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(679, 523);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 3;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            // 
            // buttonGenerate
            // 
            buttonGenerate.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            buttonGenerate.Location = new System.Drawing.Point(259, 523);
            buttonGenerate.Name = "buttonGenerate";
            buttonGenerate.Size = new System.Drawing.Size(108, 23);
            buttonGenerate.TabIndex = 3;
            buttonGenerate.Text = "Generate ViewData";
            buttonGenerate.UseVisualStyleBackColor = true;
            buttonGenerate.Visible = false;
            buttonGenerate.Click += new System.EventHandler(buttonGenerate_Click);
            // 
            // buttonListNewIDs
            // 
            buttonListNewIDs.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            buttonListNewIDs.Location = new System.Drawing.Point(12, 523);
            buttonListNewIDs.Name = "buttonListNewIDs";
            buttonListNewIDs.Size = new System.Drawing.Size(122, 23);
            buttonListNewIDs.TabIndex = 3;
            buttonListNewIDs.Text = "List new ResourceID\'s";
            buttonListNewIDs.UseVisualStyleBackColor = true;
            buttonListNewIDs.Click += new System.EventHandler(buttonListNewIDs_Click);
            // 
            // buttonRefresh
            // 
            buttonRefresh.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            buttonRefresh.Location = new System.Drawing.Point(140, 523);
            buttonRefresh.Name = "buttonRefresh";
            buttonRefresh.Size = new System.Drawing.Size(75, 23);
            buttonRefresh.TabIndex = 4;
            buttonRefresh.Text = "Refresh";
            buttonRefresh.UseVisualStyleBackColor = true;
            buttonRefresh.Click += new System.EventHandler(buttonRefresh_Click);
            // 
            // ViewDataEditor
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(759, 554);
            Controls.Add(buttonRefresh);
            Controls.Add(buttonListNewIDs);
            Controls.Add(buttonGenerate);
            Controls.Add(buttonOK);
            Controls.Add(panel1);
            Name = "ViewDataEditor";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Edit ViewData";
            panel1.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            panel2.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion

    }
}
