/*
 * Extends the math parser editor dialog with a tree of signals, so that each parameter name the
 * base editor lists can be linked to a signal's parameter. Setting CommandRoot builds the tree
 * from a command and its subcommands. Double-clicking a signal stores the selected name against
 * that signal's parameter in HashTable. Each change recolors the tree, so linked signals show in
 * red with their names. FillParameters drops links for names the base no longer lists, and closing
 * with OK checks that every listed name is linked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Shared.ContextualActions;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared
{
    public class MathParserEditorEnhanced : MathParserEditor
    {
        /// <summary>
        /// When true, pressing OK with unlinked names asks for confirmation instead of refusing to
        /// close.
        /// </summary>
        private readonly bool _allowUnlinkedParameters;
        /// <summary>
        /// Maps a name from Keys to its linked parameter. Each name has at most one link, but
        /// several names may point to the same parameter.
        /// </summary>
        private readonly Dictionary<string, IParameter> _hashTable = new Dictionary<string, IParameter>();
        private IExecCommand _commandRoot;
        private IContainer components;
        private TreeView treeSignals;
        private Label labelTableColumns;
        private CheckBox checkBoxFull;

        public MathParserEditorEnhanced(bool allowUnlinkedParameters = false)
        {
            InitializeComponent();
            _allowUnlinkedParameters = allowUnlinkedParameters;
        }

        /// <summary>
        /// The base runs first, so a cancel it sets is kept, and the checks run only for OK.
        /// Example: Keys {a, b} with only a linked. With the flag false, an error is shown and the
        /// close is cancelled. With the flag true, answering Yes closes the dialog and No keeps it
        /// open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DialogResult == DialogResult.OK)
            {
                if (!e.Cancel)
                {
                    if (Keys.Any(key => !HashTable.ContainsKey(key)))
                    {
                        if (_allowUnlinkedParameters)
                        {
                            if (MessageBox.Show(Resources.WarningUnlinkedParameters, Resources.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                            {
                                e.Cancel = true;
                            }
                        }
                        else
                        {
                            MessageBox.Show(Resources.LinkAllParameters, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        public IExecCommand CommandRoot
        {
            get
            {
                return _commandRoot;
            }

            // Rebuilds the tree at once from the given command, without consulting the Full
            // checkbox; null leaves the tree empty.
            set
            {
                _commandRoot = value;
                SignalTreeFill(_commandRoot);
            }
        }

        public Dictionary<string, IParameter> HashTable
        {
            get
            {
                return _hashTable;
            }
        }

        /// <summary>
        /// Clears first so a refill replaces the old tree, then colors it so existing links show
        /// straight away.
        /// </summary>
        private void SignalTreeFill(IExecCommand command)
        {
            treeSignals.Nodes.Clear();
            if (command == null)
            {
                return;
            }

            treeSignals.Nodes.Add(TreeNodeCreate(command));
            SignalTreeColor();
        }

        /// <summary>
        /// Adds the command's own linkable signals as leaves tagged with their ICommandParameter,
        /// then walks its subcommands. Signal builders and math parsers add their signals directly
        /// into this node; hidden math parsers and signal set commands are skipped; any other
        /// subcommand is built recursively.
        /// </summary>
        private TreeNode TreeNodeCreate(IExecCommand command)
        {
            var result = new TreeNode(command.Text);
            foreach (ICommandParameter signal in ContextualActions.ContextualActions.GetAllLinkableSignals(command))
            {
                result.Nodes.Add(signal.Text).Tag = signal;
            }

            foreach (IExecCommand subCommand in command.Commands.OfType<IExecCommand>())
            {
                if (subCommand == null)
                {
                    continue;
                }

                if (subCommand.ViewDataID != null && subCommand.ViewDataID.Equals("HiddenMathParser"))
                {
                    continue;
                }

                if (subCommand is SignalSetCommand)
                {
                    continue;
                }

                if (subCommand is SignalBuilderCommand || subCommand is MathParser)
                {
                    foreach (ICommandParameter signal in ContextualActions.ContextualActions.GetAllLinkableSignals(subCommand))
                    {
                        result.Nodes.Add(signal.Text).Tag = signal;
                    }

                    continue;
                }

                TreeNode subNode = TreeNodeCreate(subCommand);
                // A subcommand with nothing to show is left out.
                if (subNode.Nodes.Count <= 0)
                {
                    continue;
                }

                // A child with at least one signal leaf stays as its own branch. Otherwise all its
                // children are branches, so they are lifted into this node and the empty grouping
                // level disappears.
                if (subNode.Nodes.OfType<TreeNode>().Any(node => node.Tag != null))
                {
                    result.Nodes.Add(subNode);
                }
                else
                {
                    result.Nodes.AddRange(subNode.Nodes.OfType<TreeNode>().ToArray());
                }
            }

            return result;
        }

        /// <summary>
        /// Resets the text to the parameter's own text before appending, so suffixes from an
        /// earlier pass do not pile up. A parameter linked as x and y reads "Text [x] [y]".
        /// Untagged branch nodes are not colored but are still walked.
        /// </summary>
        private void TreeNodeColor(TreeNode node)
        {
            var commandParameter = node.Tag as ICommandParameter;
            if (commandParameter != null)
            {
                if (!node.Text.Equals(commandParameter.Text))
                {
                    node.Text = commandParameter.Text;
                }

                node.ForeColor = treeSignals.ForeColor;
                foreach (KeyValuePair<string, IParameter> pair in HashTable)
                {
                    if (commandParameter.Parameter != null && commandParameter.Parameter.Equals(pair.Value))
                    {
                        node.Text += " [" + pair.Key + "]";
                        node.ForeColor = Color.Red;
                    }
                }
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                TreeNodeColor(subNode);
            }
        }

        private void SignalTreeColor()
        {
            treeSignals.SuspendLayout();
            foreach (TreeNode node in treeSignals.Nodes)
            {
                TreeNodeColor(node);
            }

            treeSignals.ResumeLayout();
        }

        /// <summary>
        /// After the base refreshes Keys, links whose names are gone are removed. They are
        /// collected first, because removing entries from a Dictionary while enumerating it throws.
        /// </summary>
        protected override void FillParameters()
        {
            base.FillParameters();
            var deleteList = new List<string>();
            foreach (KeyValuePair<string, IParameter> pair in HashTable)
            {
                if (!Keys.Contains(pair.Key))
                {
                    deleteList.Add(pair.Key);
                }
            }

            foreach (string key in deleteList)
            {
                HashTable.Remove(key);
            }

            SignalTreeColor();
        }

        /// <summary>
        /// When checked, the tree is built from the root that CommandHelper.GetCommandRoot returns
        /// for CommandRoot; when unchecked, it returns to CommandRoot itself. The CommandRoot
        /// property never changes here.
        /// </summary>
        private void checkBoxFull_CheckedChanged(object sender, EventArgs e)
        {
            var check = sender as CheckBox;
            if (check != null)
            {
                IExecCommand root = CommandRoot;
                if (check.Checked)
                {
                    root = CommandHelper.GetCommandRoot(root);
                }

                SignalTreeFill(root);
            }
        }

        /// <summary>
        /// Acts only on a tagged signal leaf while a name is selected in listBoxParameters. An
        /// existing link for that name is replaced, and a signal without a Parameter cannot be
        /// linked.
        /// </summary>
        private void treeSignals_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (treeSignals.SelectedNode == null)
            {
                return;
            }

            if (treeSignals.SelectedNode.Tag == null)
            {
                return;
            }

            var commandParameter = treeSignals.SelectedNode.Tag as ICommandParameter;
            if (commandParameter != null)
            {
                var key = listBoxParameters.SelectedItem as string;
                if (key == null)
                {
                    return;
                }

                if (commandParameter.Parameter != null)
                {
                    if (HashTable.ContainsKey(key))
                    {
                        HashTable.Remove(key);
                    }

                    HashTable.Add(key, commandParameter.Parameter);
                    SignalTreeColor();
                }
            }
        }

        /// <summary>
        /// Disposes the designer container before the base releases the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeSignals = new System.Windows.Forms.TreeView();
            this.labelTableColumns = new System.Windows.Forms.Label();
            this.checkBoxFull = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            this.listBoxParameters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxParameters.Size = new System.Drawing.Size(323, 147);
            this.treeSignals.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.treeSignals.Location = new System.Drawing.Point(85, 342);
            this.treeSignals.Name = "treeSignals";
            this.treeSignals.PathSeparator = "_";
            this.treeSignals.Size = new System.Drawing.Size(321, 195);
            this.treeSignals.TabIndex = 38;
            this.treeSignals.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.treeSignals_MouseDoubleClick);
            this.labelTableColumns.AutoSize = true;
            this.labelTableColumns.Location = new System.Drawing.Point(82, 322);
            this.labelTableColumns.Name = "labelTableColumns";
            this.labelTableColumns.Size = new System.Drawing.Size(41, 13);
            this.labelTableColumns.TabIndex = 39;
            this.labelTableColumns.Text = "Signals";
            this.checkBoxFull.AutoSize = true;
            this.checkBoxFull.Location = new System.Drawing.Point(35, 342);
            this.checkBoxFull.Name = "checkBoxFull";
            this.checkBoxFull.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkBoxFull.Size = new System.Drawing.Size(42, 17);
            this.checkBoxFull.TabIndex = 40;
            this.checkBoxFull.Text = "Full";
            this.checkBoxFull.UseVisualStyleBackColor = true;
            this.checkBoxFull.CheckedChanged += new System.EventHandler(this.checkBoxFull_CheckedChanged);
            // The base's scale dimensions and client size are not set again: Mono scales every control
            // anew at each such setting, so the base's OK and Cancel fell outside the window.
            this.Controls.Add(this.checkBoxFull);
            this.Controls.Add(this.treeSignals);
            this.Controls.Add(this.labelTableColumns);
            this.MinimumSize = new System.Drawing.Size(500, 550);
            this.Name = "MathParserEditorEnhanced";
            this.Controls.SetChildIndex(this.listBoxParameters, 0);
            this.Controls.SetChildIndex(this.labelTableColumns, 0);
            this.Controls.SetChildIndex(this.treeSignals, 0);
            this.Controls.SetChildIndex(this.checkBoxFull, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
