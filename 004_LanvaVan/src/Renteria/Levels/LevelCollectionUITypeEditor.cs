/*
 * Provides a dialog for editing a tree of levels: a palette tree on the left, an editable tree of
 * the level hierarchy in the middle, and a property grid on the right. Assigning DataSource
 * rebuilds the editable tree from the root level, and every container gets a trailing "<..>" end
 * node that marks its append position. Dragging from the palette copies a clone into the
 * hierarchy, and dragging inside the editable tree moves or copies. Each drop edits the
 * container's Commands list and the tree nodes in step. Selecting nodes loads their levels into
 * the property grid, and each grid edit refreshes the matching node texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Renteria.Monitors;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Renteria.Levels {
    public class LevelCollectionUITypeEditor : Form {
        #region LevelCommandNode

        /// <summary>
        /// Marks the end of a container's children. It holds the container itself as its level and
        /// keeps the fixed "&lt;..&gt;" text, because its Refresh does nothing. Dropping onto it
        /// appends to that container.
        /// </summary>
        private class LevelCommandEndNode : LevelCommandNode {
            public LevelCommandEndNode(LevelsContainer levels) : base(levels) {
                this.Text = "<..>";
            }

            public override void Refresh() {
            }
        }

        /// <summary>
        /// Tree node that wraps one level. Its text can show the level's key properties, which
        /// Refresh recomputes from the level.
        /// </summary>
        private class LevelCommandNode : TreeNode {
            /// <summary>
            /// When extendWithProperties is false, only the level's Text is shown; palette entries
            /// are built this way.
            /// </summary>
            public LevelCommandNode(LevelBase level, bool extendWithProperties)
                : base(DisplayText(level, extendWithProperties)) {
                this.LevelCommand = level;
            }

            public LevelCommandNode(LevelBase level)
                : this(level, true) { }

            LevelBase _level = null;
            public LevelBase LevelCommand {
                get { return _level; }
                set { _level = value; }
            }

            /// <summary>
            /// Always shows the extended form, so a palette node that is refreshed would gain the
            /// property suffix.
            /// </summary>
            public virtual void Refresh() {
                this.Text = DisplayText(this.LevelCommand, true);
            }

            /// <summary>
            /// Sample monitors also show Polltime. For example, Text "Step" with Setpoint 5,
            /// Duration 10 and Polltime 2 gives "Step [5, 10, 2]", and without Sample it gives
            /// "Step [5, 10]".
            /// </summary>
            static string DisplayText(LevelShortSetpoint level, bool extendWithProperties) {
                string txt = level.Text;
                if (!extendWithProperties) return txt;
                if (level.LevelMonitorType == MonitorBase.LevelMonitorType.Sample) {
                    txt = $"{txt} [{level.Setpoint}, {level.Duration}, {level.Polltime}]";
                }
                else {
                    txt = $"{txt} [{level.Setpoint}, {level.Duration}]";
                }
                return txt;
            }

            static string DisplayText(LevelShort level, bool extendWithProperties) {
                string txt = level.Text;
                if (!extendWithProperties) return txt;
                if (level.LevelMonitorType == MonitorBase.LevelMonitorType.Sample) {
                    txt = $"{txt} [{level.Duration}, {level.Polltime}]";
                }
                else {
                    txt = $"{txt} [{level.Duration}]";
                }
                return txt;
            }

            /// <summary>
            /// Chooses the overload from the runtime type. LevelShortSetpoint is tested first, so
            /// the setpoint form wins for such levels. Any other level shows just its Text.
            /// </summary>
            static string DisplayText(LevelBase level, bool extendWithProperties) {
                if (level is LevelShortSetpoint) return DisplayText(level as LevelShortSetpoint, extendWithProperties);
                if (level is LevelShort) return DisplayText(level as LevelShort, extendWithProperties);
                return level.Text;
            }
        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private TreeViewMultipleSelect multiSelectTreeview1;
        private System.Windows.Forms.Panel panelCommands;
        private System.Windows.Forms.Panel panelFill;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainerTreeAndGrid;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TreeView treeView1;


        /// <summary>
        /// Root of the edited hierarchy. The setter discards every node and rebuilds the whole
        /// tree, and reassigning the same value is how other handlers redraw it after a model
        /// change.
        /// </summary>
        LevelBase _dataSource = null;
        public LevelBase DataSource {
            get { return _dataSource; }
            set {
                this._dataSource = value;
                this.multiSelectTreeview1.BeginUpdate();
                this.multiSelectTreeview1.Nodes.Clear();
                if (this._dataSource != null) {
                    this.multiSelectTreeview1.Nodes.Add(CreateLevelCommandNodes(this._dataSource));
                }

                // The tree is fully expanded after every rebuild, so any earlier expand state is
                // lost.
                this.multiSelectTreeview1.ExpandAll();
                this.multiSelectTreeview1.EndUpdate();
            }
        }



        public LevelCollectionUITypeEditor() {
            InitializeComponent();

            // The palette tree only starts Copy drags. The editable tree is both a drag source and
            // a drop target.
            treeView1.MouseDown += new MouseEventHandler(treeView1_MouseDown);
            treeView1.ItemDrag += new ItemDragEventHandler(treeView1_ItemDrag);
            multiSelectTreeview1.ItemDrag += new ItemDragEventHandler(multiSelectTreeview1_ItemDrag);
            multiSelectTreeview1.DragEnter += new DragEventHandler(multiSelectTreeview1_DragEnter);
            multiSelectTreeview1.DragOver += new DragEventHandler(multiSelectTreeview1_DragOver);
            multiSelectTreeview1.DragDrop += new DragEventHandler(multiSelectTreeview1_DragDrop);
            multiSelectTreeview1.DragLeave += new EventHandler(multiSelectTreeview1_DragLeave);
            multiSelectTreeview1.KeyDown += new KeyEventHandler(multiSelectTreeview1_KeyDown);
            multiSelectTreeview1.SelectedNodesChanged += new EventHandler(multiSelectTreeview1_SelectedNodesChanged);
            propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
        }

        /// <summary>
        /// On a left press, selects the node under the cursor, or none if the press misses every
        /// node.
        /// </summary>
        void treeView1_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == System.Windows.Forms.MouseButtons.Left) {
                this.treeView1.SelectedNode = this.treeView1.GetNodeAt(e.X, e.Y);
            }
        }

        /// <summary>
        /// Several objects can be edited at once, so each selected level's node is refreshed. The
        /// grid is then redrawn.
        /// </summary>
        void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e) {
            foreach (var item in this.propertyGrid1.SelectedObjects) {
                this.RefreshLevelNode(item as LevelBase);
            }
            this.propertyGrid1.Refresh();
        }

        void RefreshLevelNode(LevelBase level) {
            if (level == null) return;
            var node = FindLevelCommandNode(level);
            if (node == null) return;

            node.Refresh();
        }

        /// <summary>
        /// Depth-first search by Equals that returns the first match. A container's own node is
        /// visited before its children, so it is found ahead of its own end node, which holds the
        /// same level.
        /// </summary>
        LevelCommandNode FindLevelCommandNode(LevelBase level) {
            return FindLevelCommandNode(this.multiSelectTreeview1.Nodes, level);
        }

        LevelCommandNode FindLevelCommandNode(TreeNodeCollection nodes, LevelBase level) {
            foreach (var item in nodes) {
                var node = item as LevelCommandNode;
                if (node.LevelCommand.Equals(level)) return node;

                var resNode = FindLevelCommandNode(node.Nodes, level);
                if (resNode != null) return resNode;
            }
            return null;
        }


        /// <summary>
        /// Loads the levels behind all selected nodes into the property grid, so it edits them
        /// together.
        /// </summary>
        void multiSelectTreeview1_SelectedNodesChanged(object sender, EventArgs e) {
            this.propertyGrid1.SelectedObjects = this.multiSelectTreeview1.SelectedNodes.OfType<LevelCommandNode>().Select(node => node.LevelCommand).ToArray();
        }

        /// <summary>
        /// Delete removes each selected level from its parent container, except the root and end
        /// nodes. The tree is then rebuilt from DataSource, because the nodes were not removed one
        /// by one.
        /// </summary>
        void multiSelectTreeview1_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode != Keys.Delete) return;
            foreach (LevelCommandNode node in this.multiSelectTreeview1.SelectedNodes) {
                if (node.LevelCommand.Equals(this.DataSource)) continue; //levelContainer selber kann nicht gelöscht werden.
                if (node is LevelCommandEndNode) continue;

                RemoveLevel(node.LevelCommand);
            }
            this.multiSelectTreeview1.SelectedNodes.Clear();
            this.DataSource = _dataSource;
        }

        TreeNode DetermineResultNode(List<TreeNode> l) {
            if (l.Count > 1) return null;
            int nextNodeIndex = l[0].Index;
            
            //wenn aktuelle Node die letzte vom parent ist, wird eine höhere ausgewählt, ansonsten irgendeine
            if (nextNodeIndex == (l[0].Parent.Nodes.Count - 1)) nextNodeIndex--;
            if (nextNodeIndex < 0) return null;

            return l[0].Parent.Nodes[nextNodeIndex];
        }

        /// <summary>
        /// Changes only the model. The caller must rebuild the tree afterwards.
        /// </summary>
        void RemoveLevel(LevelBase level) {
            (level.Parent as LevelsContainer).Commands.Remove(level);
        }

        /// <summary>
        /// Builds one node per child from level.Levels, then appends the end node so it is always
        /// the last child.
        /// </summary>
        TreeNode[] CreateLevelContainerNodes(LevelsContainer level) {
            var nodeList = new List<LevelCommandNode>();
            foreach (var item in level.Levels) {
                nodeList.Add(CreateLevelCommandNodes(item));
            }
            nodeList.Add(new LevelCommandEndNode(level));


            return nodeList.ToArray();
        }

        /// <summary>
        /// Recursive, so a nested container yields its full subtree, each part closed by its own
        /// end node.
        /// </summary>
        LevelCommandNode CreateLevelCommandNodes(LevelBase level) {
            var cmdNode = new LevelCommandNode(level);

            if (level is LevelsContainer) {
                cmdNode.Nodes.AddRange(CreateLevelContainerNodes(level as LevelsContainer));
            }

            return cmdNode;
        }

        /// <summary>
        /// Updates the node's text and, for containers, replaces all child nodes with a fresh
        /// build.
        /// </summary>
        void RefreshLevelCommandNode(LevelCommandNode node) {
            node.Refresh();
            if (node.LevelCommand is LevelsContainer) {
                node.Nodes.Clear();
                node.Nodes.AddRange(CreateLevelContainerNodes(node.LevelCommand as LevelsContainer));
            }
        }

        /// <summary>
        /// Returns null when the drag data is not a DragDropDataportal, or when its payload is not
        /// a node list. CanDrop treats that as not droppable.
        /// </summary>
        List<LevelCommandNode> GetSourceCommandNode(DragEventArgs e) {
            if (!e.Data.GetDataPresent(typeof(DragDropDataportal))) return null;

            return (e.Data.GetData(typeof(DragDropDataportal)) as DragDropDataportal).DataObject as List<LevelCommandNode>;
        }

        /// <summary>
        /// Drag event coordinates are in screen space, so they are converted to tree client space
        /// before the hit test.
        /// </summary>
        TreeNode GetDestinationNode(int x, int y) {
            var pt = this.multiSelectTreeview1.PointToClient(new Point(x, y));
            return this.multiSelectTreeview1.GetNodeAt(pt);
        }
        
        TreeNode GetDestinationNode(DragEventArgs e) {
            return GetDestinationNode(e.X, e.Y);
        }

        LevelBase GetDestinationLevel(DragEventArgs e) {
            return GetDestinationLevel(GetDestinationNode(e));
        }

        /// <summary>
        /// Returns null over empty space or any non-level node.
        /// </summary>
        LevelBase GetDestinationLevel(TreeNode node) {
            var ln = node as LevelCommandNode;
            if (null == ln) return null;
            return ln.LevelCommand;
        }

        /// <summary>
        /// The target container is dst itself when dst is a container, including an end node, which
        /// holds its container. Otherwise it is dst's parent. Every dragged level must pass that
        /// container's CanAddLevel.
        /// </summary>
        bool CanDrop(List<LevelCommandNode> src, LevelBase dst) {
            if (src == null) return false;
            if (src.Count == 0) return false;

            if (dst == null) return false;
            var parentLevel = dst as LevelsContainer;
            if (parentLevel == null) parentLevel = dst.Parent as LevelsContainer;

            if (parentLevel == null) return false;

            foreach (var item in src) {
                if (item.LevelCommand != null && !parentLevel.CanAddLevel(item.LevelCommand)) return false;
            }

            return true;
        }

        void multiSelectTreeview1_DragEnter(object sender, DragEventArgs e) {
            e.Effect = DragDropEffects.None;
            var src = GetSourceCommandNode(e);
            var dst = GetDestinationLevel(e);
            if (!CanDrop(src, dst)) { return; }

            // A source in this same tree means a move by default, while a source from the palette
            // means a copy.
            if (src[0].TreeView.Equals(this.multiSelectTreeview1)) {
                e.Effect = DragDropEffects.Move;
                return;
            }
            e.Effect = DragDropEffects.Copy;
        }

        void multiSelectTreeview1_DragOver(object sender, DragEventArgs e) {
            // Highlights the node under the cursor while dragging. DragLeave and DragDrop clear
            // the highlight.
            this.multiSelectTreeview1.TrackedNode = GetDestinationNode(e);
            e.Effect = DragDropEffects.None;
            var src = GetSourceCommandNode(e);

            var dst = GetDestinationLevel(e);
            if (!CanDrop(src, dst)) { return; }

            if (src[0].TreeView.Equals(this.multiSelectTreeview1)) {
                // KeyState 9 is the left button (1) plus Ctrl (8), so holding Ctrl turns an
                // in-tree move into a copy.
                if (e.KeyState == 9) {
                    e.Effect = DragDropEffects.Copy;
                }
                else {
                    e.Effect = DragDropEffects.Move;
                }
                return;
            }

            e.Effect = DragDropEffects.Copy;
        }

        private void multiSelectTreeview1_DragLeave(object sender, EventArgs e) {
            this.multiSelectTreeview1.TrackedNode = null;
        }

        /// <summary>
        /// Works out the target container and two insert positions: containerCmdIndex for the model
        /// list and targetNodeIndex for the tree. It then inserts each dragged level in order.
        /// </summary>
        private void multiSelectTreeview1_DragDrop(object sender, DragEventArgs e) {
            var src = GetSourceCommandNode(e);
            var dst = GetDestinationNode(e) as LevelCommandNode;

            if (!CanDrop(src, dst.LevelCommand)) return;

            LevelCommandNode parentNode = null;
            LevelsContainer parentLevel = null;
            int containerCmdIndex = 0;
            int targetNodeIndex = 0;

            // Dropping on a plain item inserts the levels before it, at its position in its
            // parent.
            if (dst.LevelCommand is LevelItem) {
                parentNode = dst.Parent as LevelCommandNode;
                parentLevel = parentNode.LevelCommand as LevelsContainer;
                containerCmdIndex = parentLevel.Commands.IndexOf(dst.LevelCommand);
                targetNodeIndex = dst.Index;
            }

            // Dropping on a container node inserts at index 0 inside it. Dropping on an end node
            // sets both indices to append before the end node.
            if (dst.LevelCommand is LevelsContainer) {
                parentNode = dst;
                parentLevel = dst.LevelCommand as LevelsContainer;

                if (dst is LevelCommandEndNode) {
                    parentNode = dst.Parent as LevelCommandNode;
                    containerCmdIndex = parentLevel.Commands.Count;
                    targetNodeIndex = dst.Index;
                }
            }

            // Clears the selection so that, after the loop, it holds only the newly inserted
            // nodes.
            this.multiSelectTreeview1.SelectedNode = null;
            this.multiSelectTreeview1.SelectedNodes.Clear();


            foreach (var srcNode in src) {
                LevelBase levelCmd = srcNode.LevelCommand;
                
                if (e.Effect == DragDropEffects.Copy) {
                    levelCmd = SerializeHelper.Clone(srcNode.LevelCommand);
                } else if (e.Effect == DragDropEffects.Move) {
                    // When a moved level sits before the insert point in the same container,
                    // removing it shifts later entries down by one. For example, moving item 0
                    // onto the end node of a container with two items turns index 2 into 1, and
                    // the target node index likewise turns from 2 into 1.
                    if (parentLevel.Commands.IndexOf(levelCmd) >= 0 && parentLevel.Commands.IndexOf(levelCmd) < containerCmdIndex) {
                        containerCmdIndex--;
                    }
                    if (srcNode.Parent == parentNode && srcNode.Index < targetNodeIndex) {
                        targetNodeIndex--;
                    }

                    (levelCmd.Parent as LevelsContainer).Commands.Remove(levelCmd);
                    srcNode.Remove();
                } 

                // Appends when the index is at or past the end of the list.
                if (containerCmdIndex >= 0 && containerCmdIndex < parentLevel.Commands.Count) {
                    parentLevel.Commands.Insert(containerCmdIndex, levelCmd);
                } else {
                    parentLevel.Commands.Add(levelCmd);
                }
                
                // A fresh node is built rather than reusing srcNode, because srcNode may have been
                // removed or belong to the palette.
                var newSrcNode = CreateLevelCommandNodes(levelCmd);
                // An index at or past the node count would place the node after the trailing end
                // node, so it is inserted one position earlier.
                if (targetNodeIndex >= parentNode.Nodes.Count) {
                    parentNode.Nodes.Insert(targetNodeIndex - 1, newSrcNode);
                }
                else {
                    parentNode.Nodes.Insert(targetNodeIndex, newSrcNode);
                }

                // Both indices advance so that several dropped levels keep their dragged order.
                containerCmdIndex++;
                targetNodeIndex++;

                this.multiSelectTreeview1.SelectedNodes.Add(newSrcNode);
            }
            this.multiSelectTreeview1.TrackedNode = null;
            this.propertyGrid1.SelectedObjects = this.multiSelectTreeview1.SelectedNodes.OfType<LevelCommandNode>().Select(node => node.LevelCommand).ToArray();
        }

        /// <summary>
        /// Palette drags carry a single node and allow only Copy.
        /// </summary>
        private void treeView1_ItemDrag(object sender, ItemDragEventArgs e) {
            var dragNodes = new List<LevelCommandNode>();
            dragNodes.Add(e.Item as LevelCommandNode);
            this.treeView1.DoDragDrop(new DragDropDataportal(dragNodes), DragDropEffects.Copy);
        }

        /// <summary>
        /// Any end node among the selection cancels the whole drag. All effects are offered, and
        /// DragOver narrows them to Move or Copy.
        /// </summary>
        private void multiSelectTreeview1_ItemDrag(object sender, ItemDragEventArgs e) {
            int nodeCount = this.multiSelectTreeview1.SelectedNodes.Count;
            if (nodeCount == 0) return;

            var dragNodes = new List<LevelCommandNode>(nodeCount);
            foreach (LevelCommandNode item in this.multiSelectTreeview1.SelectedNodes) {
                if (item is LevelCommandEndNode) return;
                dragNodes.Add(item);
            }

            this.multiSelectTreeview1.DoDragDrop(new DragDropDataportal(dragNodes), DragDropEffects.All);
            Console.WriteLine("done");
        }

        /// <summary>
        /// Adds a palette entry. It sets the level's Text first, and the node shows only that text.
        /// </summary>
        public void AddLevelCommand(string text, LevelBase level) {
            level.Text = text;
            this.treeView1.Nodes.Add(new LevelCommandNode(level, false));
        }

        /// <summary>
        /// Disposes designer components, then the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the palette tree, the editable tree and the property grid side by side, with an
        /// OK button that closes the dialog with DialogResult.OK.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LevelCollectionUITypeEditor));
            this.panelCommands = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.panelFill = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.splitContainerTreeAndGrid = new System.Windows.Forms.SplitContainer();
            this.multiSelectTreeview1 = new TreeViewMultipleSelect();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.panelCommands.SuspendLayout();
            this.panelFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTreeAndGrid)).BeginInit();
            this.splitContainerTreeAndGrid.Panel1.SuspendLayout();
            this.splitContainerTreeAndGrid.Panel2.SuspendLayout();
            this.splitContainerTreeAndGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelCommands
            // 
            this.panelCommands.Controls.Add(this.button1);
            this.panelCommands.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelCommands.Location = new System.Drawing.Point(0, 307);
            this.panelCommands.Name = "panelCommands";
            this.panelCommands.Size = new System.Drawing.Size(745, 48);
            this.panelCommands.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(658, 13);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // panelFill
            // 
            this.panelFill.Controls.Add(this.splitContainer1);
            this.panelFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelFill.Location = new System.Drawing.Point(0, 0);
            this.panelFill.Name = "panelFill";
            this.panelFill.Size = new System.Drawing.Size(745, 307);
            this.panelFill.TabIndex = 2;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainerTreeAndGrid);
            this.splitContainer1.Size = new System.Drawing.Size(745, 307);
            this.splitContainer1.SplitterDistance = 188;
            this.splitContainer1.TabIndex = 1;
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(188, 307);
            this.treeView1.TabIndex = 0;
            // 
            // splitContainerTreeAndGrid
            // 
            this.splitContainerTreeAndGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerTreeAndGrid.Location = new System.Drawing.Point(0, 0);
            this.splitContainerTreeAndGrid.Name = "splitContainerTreeAndGrid";
            this.splitContainerTreeAndGrid.Panel1.Controls.Add(this.multiSelectTreeview1);
            this.splitContainerTreeAndGrid.Panel2.Controls.Add(this.propertyGrid1);
            this.splitContainerTreeAndGrid.Size = new System.Drawing.Size(553, 307);
            this.splitContainerTreeAndGrid.SplitterDistance = 306;
            this.splitContainerTreeAndGrid.TabIndex = 1;
            // 
            // multiSelectTreeview1
            // 
            this.multiSelectTreeview1.AllowDrop = true;
            this.multiSelectTreeview1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.multiSelectTreeview1.Location = new System.Drawing.Point(0, 0);
            this.multiSelectTreeview1.Name = "multiSelectTreeview1";
            this.multiSelectTreeview1.SelectedNodes = new System.Collections.Generic.List<System.Windows.Forms.TreeNode>();
            this.multiSelectTreeview1.Size = new System.Drawing.Size(306, 307);
            this.multiSelectTreeview1.TabIndex = 0;
            this.multiSelectTreeview1.TrackedNode = null;
            this.multiSelectTreeview1.TrackingColor = System.Drawing.SystemColors.ActiveCaption;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid1.Size = new System.Drawing.Size(243, 307);
            this.propertyGrid1.TabIndex = 0;
            this.propertyGrid1.ToolbarVisible = false;
            // 
            // LevelCollectionUITypeEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(745, 355);
            this.ControlBox = false;
            this.Controls.Add(this.panelFill);
            this.Controls.Add(this.panelCommands);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "LevelCollectionUITypeEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Chronomethod level editor";
            this.panelCommands.ResumeLayout(false);
            this.panelFill.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainerTreeAndGrid.Panel1.ResumeLayout(false);
            this.splitContainerTreeAndGrid.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTreeAndGrid)).EndInit();
            this.splitContainerTreeAndGrid.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
