/*
 * Shows a modal dialog for choosing a circuit, either from a fixed list of predefined descriptions
 * or from the user-defined entries held by a Library. OnLoad fills both tabs from the Library. OK,
 * or a double-click on either list, reads the selection of the active tab, stores it in
 * CircuitDescription or CircuitName and closes the dialog with OK. The context-menu actions on
 * user-defined entries go through the Library first, and the list is updated only after that call
 * succeeds. An ErrorProvider icon on the OK button marks a missing selection and is cleared once a
 * selection is made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    internal class LibraryForm : Form
    {
        /// <summary>
        /// Every handler uses this library: OnLoad reads from it, while rename, delete and show act
        /// through it.
        /// </summary>
        private readonly Library _library;
        private IContainer components;
        private TabControl tabControl1;
        private TabPage userTabPage;
        private TabPage preTabPage;
        private Button cancelButton;
        private Button okButton;
        private ListBox preListBox;
        private ErrorProvider errorProvider;
        private ListView userListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem renameToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem showInWindowsExplorerToolStripMenuItem;

        public LibraryForm(Library library)
        {
            InitializeComponent();
            _library = library;
        }

        /// <summary>
        /// Holds the chosen list item's string, set only when OK succeeds on the predefined tab.
        /// </summary>
        public string CircuitDescription { get; private set; }
        /// <summary>
        /// Holds the chosen row's name, set only when OK succeeds on the user-defined tab.
        /// </summary>
        public string CircuitName { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            preListBox.Items.AddRange(_library.PredefinedCircuits.ToArray());

            // Each user-defined entry becomes a row with its key in the Name column and its value
            // in the CDC column. The list sorts ascending, so row order does not follow dictionary
            // order.
            foreach (string circuitName in _library.UserdefinedCircuits.Keys)
            {
                ListViewItem item = new ListViewItem(circuitName);
                item.SubItems.Add(_library.UserdefinedCircuits[circuitName]);
                userListView.Items.Add(item);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// The dialog closes only when a selection exists, because only then is DialogResult set.
        /// With no selection, an error icon appears and the dialog stays open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs args)
        {
            if (tabControl1.SelectedTab == preTabPage)
            {
                if (preListBox.SelectedItem == null)
                {
                    errorProvider.SetError(okButton, "No circuit selected.");
                }
                else
                {
                    CircuitDescription = preListBox.SelectedItem as string;
                    DialogResult = DialogResult.OK;
                }
            }
            else if (tabControl1.SelectedTab == userTabPage)
            {
                // MultiSelect is off, so this count can only be 0 or 1.
                if (userListView.SelectedItems.Count != 1)
                {
                    errorProvider.SetError(okButton, "No circuit selected.");
                }
                else
                {
                    CircuitName = userListView.SelectedItems[0].Text;
                    DialogResult = DialogResult.OK;
                }
            }
        }

        private void preListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            errorProvider.SetError(okButton, string.Empty);
        }

        private void userListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndexChanged also fires when a row is deselected, with a count of 0.
            // Clearing the error only for one selected row keeps the icon visible in that case.
            if (userListView.SelectedItems.Count == 1)
            {
                errorProvider.SetError(okButton, string.Empty);
            }
        }

        /// <summary>
        /// Each action is enabled only when exactly one row is selected, because the rename and
        /// show handlers read SelectedItems[0] without checking.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            renameToolStripMenuItem.Enabled = userListView.SelectedItems.Count == 1;
            deleteToolStripMenuItem.Enabled = userListView.SelectedItems.Count == 1;
            showInWindowsExplorerToolStripMenuItem.Enabled = userListView.SelectedItems.Count == 1;
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (userListView.SelectedItems.Count == 1)
            {
                string circuitName = userListView.SelectedItems[0].Text;
                // The row is removed only when the library reports success, so the list keeps
                // matching the library.
                if (_library.DeleteUserdefinedCircuit(circuitName))
                {
                    userListView.Items.Remove(userListView.SelectedItems[0]);
                }
                else
                {
                    MessageBox.Show("Unable to remove circuit.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }


        /// <summary>
        /// Both double-click handlers reuse the OK path, including its error handling.
        /// </summary>
        private void userListView_DoubleClick(object sender, EventArgs e)
        {
            okButton_Click(sender, e);
        }

        private void preListBox_DoubleClick(object sender, EventArgs e)
        {
            okButton_Click(sender, e);
        }

        private void renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string oldCircuitName = userListView.SelectedItems[0].Text;
            InputBox inputBox = new InputBox("Enter a new name for the circuit.", string.Empty, Text);

            // The rename prompt repeats after each ArgumentException until the rename succeeds or
            // the user cancels. The row text changes only after the library call returns without
            // throwing.
            while (inputBox.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    _library.RenameUserdefinedCircuit(oldCircuitName, inputBox.InputText);
                    userListView.SelectedItems[0].Text = inputBox.InputText;
                    break;
                }
                catch (ArgumentException argEx)
                {
                    MessageBox.Show(argEx.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void showInWindowsExplorerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string circuitName = userListView.SelectedItems[0].Text;
            _library.ShowInWindowExplorer(circuitName);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the context menu and the error provider, so disposing
            // it releases both.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            tabControl1 = new TabControl();
            preTabPage = new TabPage();
            preListBox = new ListBox();
            userTabPage = new TabPage();
            userListView = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            contextMenuStrip1 = new ContextMenuStrip(components);
            renameToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            cancelButton = new Button();
            okButton = new Button();
            errorProvider = new ErrorProvider(components);
            toolStripSeparator2 = new ToolStripSeparator();
            showInWindowsExplorerToolStripMenuItem = new ToolStripMenuItem();
            tabControl1.SuspendLayout();
            preTabPage.SuspendLayout();
            userTabPage.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();
            // 
            // tabControl1
            // 
            tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl1.Controls.Add(preTabPage);
            tabControl1.Controls.Add(userTabPage);
            tabControl1.Location = new Point(12, 12);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(370, 215);
            tabControl1.TabIndex = 1;
            // 
            // preTabPage
            // 
            preTabPage.Controls.Add(preListBox);
            preTabPage.Location = new Point(4, 22);
            preTabPage.Name = "preTabPage";
            preTabPage.Padding = new Padding(3);
            preTabPage.Size = new Size(362, 189);
            preTabPage.TabIndex = 1;
            preTabPage.Text = "Pre-defined circuits";
            preTabPage.UseVisualStyleBackColor = true;
            // 
            // preListBox
            // 
            preListBox.Dock = DockStyle.Fill;
            preListBox.FormattingEnabled = true;
            preListBox.IntegralHeight = false;
            preListBox.Location = new Point(3, 3);
            preListBox.Name = "preListBox";
            preListBox.Size = new Size(356, 183);
            preListBox.TabIndex = 0;
            preListBox.SelectedIndexChanged += new EventHandler(preListBox_SelectedIndexChanged);
            preListBox.DoubleClick += new EventHandler(preListBox_DoubleClick);
            // 
            // userTabPage
            // 
            userTabPage.Controls.Add(userListView);
            userTabPage.Location = new Point(4, 22);
            userTabPage.Name = "userTabPage";
            userTabPage.Padding = new Padding(3);
            userTabPage.Size = new Size(362, 189);
            userTabPage.TabIndex = 0;
            userTabPage.Text = "User-defined circuits";
            userTabPage.UseVisualStyleBackColor = true;
            // 
            // userListView
            // 
            userListView.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            userListView.ContextMenuStrip = contextMenuStrip1;
            userListView.Dock = DockStyle.Fill;
            userListView.FullRowSelect = true;
            userListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            userListView.Location = new Point(3, 3);
            userListView.MultiSelect = false;
            userListView.Name = "userListView";
            userListView.Size = new Size(356, 183);
            userListView.Sorting = SortOrder.Ascending;
            userListView.TabIndex = 0;
            userListView.UseCompatibleStateImageBehavior = false;
            userListView.View = View.Details;
            userListView.SelectedIndexChanged += new EventHandler(userListView_SelectedIndexChanged);
            userListView.DoubleClick += new EventHandler(userListView_DoubleClick);
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Name";
            columnHeader1.Width = 176;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "CDC";
            columnHeader2.Width = 176;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { renameToolStripMenuItem, toolStripSeparator1, deleteToolStripMenuItem, toolStripSeparator2, showInWindowsExplorerToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(214, 104);
            contextMenuStrip1.Opening += new CancelEventHandler(contextMenuStrip1_Opening);
            // 
            // renameToolStripMenuItem
            // 
            renameToolStripMenuItem.Name = "renameToolStripMenuItem";
            renameToolStripMenuItem.Size = new Size(213, 22);
            renameToolStripMenuItem.Text = "Rename";
            renameToolStripMenuItem.Click += new EventHandler(renameToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(210, 6);
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.Image = Resources.DeleteHS;
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new Size(213, 22);
            deleteToolStripMenuItem.Text = "Delete";
            deleteToolStripMenuItem.Click += new EventHandler(deleteToolStripMenuItem_Click);
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(307, 233);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            errorProvider.SetIconAlignment(okButton, ErrorIconAlignment.MiddleLeft);
            okButton.Location = new Point(226, 233);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 3;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(210, 6);
            // 
            // showInWindowsExplorerToolStripMenuItem
            // 
            showInWindowsExplorerToolStripMenuItem.Name = "showInWindowsExplorerToolStripMenuItem";
            showInWindowsExplorerToolStripMenuItem.Size = new Size(213, 22);
            showInWindowsExplorerToolStripMenuItem.Text = "Show in Windows Explorer";
            showInWindowsExplorerToolStripMenuItem.Click += new EventHandler(showInWindowsExplorerToolStripMenuItem_Click);
            // 
            // LibraryForm
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(394, 268);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            Controls.Add(tabControl1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LibraryForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Library";
            tabControl1.ResumeLayout(false);
            preTabPage.ResumeLayout(false);
            userTabPage.ResumeLayout(false);
            contextMenuStrip1.ResumeLayout(false);
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
        }
    }
}
