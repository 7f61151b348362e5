/*
 * Shows a dependency tree for a user-kept list of assembly paths, and lets the user add to, edit,
 * clear, expand, analyze and print that list. The constructor loads the list from an XML file in
 * the user's documents folder, and OnClosed saves it back. Each change to the list ends in
 * RefreshList, which rebuilds the DependencyTreeview from scratch with one root per path. Printing
 * first copies the form's screen area into a bitmap, which the page handler then draws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Utils.ComponentModel
{
    public class DependencyWalker : Form
    {
        private IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuFileOpen;
        private GroupBox groupBox1;
        private Button btnExpand;
        private Panel panelTree;
        private Button btnAnalyze;
        private Button btnExpandOne;
        private Button btnCollapseOne;
        private Button btnPrint;
        private MenuItem menuItemEditList;
        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, and every tree action
        /// goes through it.
        /// </summary>
        private readonly DependencyTreeview _tree;
        private MenuItem menuItemRefresh;
        private MenuItem menuItemAddSearch;
        private MenuItem menuItemClearList;
        /// <summary>
        /// Joined to the documents folder both when loading in the constructor and when saving in
        /// OnClosed, so both use the same file.
        /// </summary>
        const string FILENAME = "DependancyFiles.xml";

        /// <summary>
        /// Paths may repeat, since adding does not check for duplicates, and each entry becomes its
        /// own root.
        /// </summary>
        private List<string> _files;
        private readonly PrintDocument printDocument1 = new PrintDocument();
        /// <summary>
        /// Filled by CaptureScreen and read by the page handler, so it stays null until the first
        /// print.
        /// </summary>
        private Bitmap memoryImage;

        public DependencyWalker()
        {
            InitializeComponent();

            // The tree is built in code rather than in InitializeComponent. It must exist before
            // RefreshList runs below.
            _tree = new DependencyTreeview();
            _tree.Dock = DockStyle.Fill;
            panelTree.Controls.Add(_tree);
            string path = System.IO.Path.Combine(EcoEnvironment.GetUserMyDocumentsFolder(), FILENAME);
            // If no saved file exists yet, the form starts with an empty list.
            if (File.Exists(path))
                Files = XmlSerialize.Load<List<string>>(path);
            else
                Files = new List<string>();

            RefreshList();
         }

        protected override void OnClosed(EventArgs e)
        {
            // Saves on every close, even if nothing changed, and overwrites the earlier file.
            XmlSerialize.Save(System.IO.Path.Combine(EcoEnvironment.GetUserMyDocumentsFolder(), FILENAME), Files);
            base.OnClosed(e);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new MainMenu(this.components);
            this.menuItem1 = new MenuItem();
            this.menuFileOpen = new MenuItem();
            this.menuItemEditList = new MenuItem();
            this.menuItemRefresh = new MenuItem();
            this.groupBox1 = new GroupBox();
            this.btnCollapseOne = new Button();
            this.btnExpandOne = new Button();
            this.btnPrint = new Button();
            this.btnAnalyze = new Button();
            this.btnExpand = new Button();
            this.panelTree = new Panel();
            this.menuItemClearList = new MenuItem();
            this.menuItemAddSearch = new MenuItem();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            this.mainMenu1.MenuItems.AddRange(new MenuItem[] {this.menuItem1});
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new MenuItem[] {this.menuFileOpen,this.menuItemAddSearch,
            this.menuItemEditList,
            this.menuItemClearList,
            this.menuItemRefresh});
            this.menuItem1.Text = "File";
            this.menuFileOpen.Index = 0;
            this.menuFileOpen.Text = "Add file";
            this.menuFileOpen.Click += new EventHandler(this.menuFileOpen_Click);
            this.menuItemEditList.Index = 2;
            this.menuItemEditList.Text = "Edit list";
            this.menuItemEditList.Click += new EventHandler(this.menuItemEditList_Click);
            this.menuItemRefresh.Index = 4;
            this.menuItemRefresh.Text = "Refresh";
            this.menuItemRefresh.Click += new EventHandler(this.menuItemRefresh_Click);
            this.groupBox1.Controls.Add(this.btnCollapseOne);
            this.groupBox1.Controls.Add(this.btnExpandOne);
            this.groupBox1.Controls.Add(this.btnPrint);
            this.groupBox1.Controls.Add(this.btnAnalyze);
            this.groupBox1.Controls.Add(this.btnExpand);
            this.groupBox1.Dock = DockStyle.Bottom;
            this.groupBox1.Location = new System.Drawing.Point(0, 810);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1050, 76);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.btnCollapseOne.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCollapseOne.Location = new System.Drawing.Point(905, 25);
            this.btnCollapseOne.Name = "btnCollapseOne";
            this.btnCollapseOne.Size = new System.Drawing.Size(36, 30);
            this.btnCollapseOne.TabIndex = 3;
            this.btnCollapseOne.Text = "<";
            this.btnCollapseOne.UseVisualStyleBackColor = true;
            this.btnCollapseOne.Click += new EventHandler(this.btnCollapseOne_Click);
            this.btnExpandOne.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnExpandOne.Location = new System.Drawing.Point(947, 25);
            this.btnExpandOne.Name = "btnExpandOne";
            this.btnExpandOne.Size = new System.Drawing.Size(36, 30);
            this.btnExpandOne.TabIndex = 2;
            this.btnExpandOne.Text = ">";
            this.btnExpandOne.UseVisualStyleBackColor = true;
            this.btnExpandOne.Click += new EventHandler(this.btnExpandOne_Click);
            this.btnPrint.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnPrint.Location = new System.Drawing.Point(139, 25);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(91, 30);
            this.btnPrint.TabIndex = 1;
            this.btnPrint.Text = "Print";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
            this.btnAnalyze.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnAnalyze.Location = new System.Drawing.Point(17, 25);
            this.btnAnalyze.Name = "btnAnalyze";
            this.btnAnalyze.Size = new System.Drawing.Size(91, 30);
            this.btnAnalyze.TabIndex = 1;
            this.btnAnalyze.Text = "Analyze";
            this.btnAnalyze.UseVisualStyleBackColor = true;
            this.btnAnalyze.Click += new EventHandler(this.btnAnalyze_Click);
           
            this.btnExpand.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnExpand.Location = new System.Drawing.Point(999, 25);
            this.btnExpand.Name = "btnExpand";
            this.btnExpand.Size = new System.Drawing.Size(39, 30);
            this.btnExpand.TabIndex = 0;
            this.btnExpand.Text = ">>";
            this.btnExpand.UseVisualStyleBackColor = true;
            this.btnExpand.Click += new EventHandler(this.btnExpand_Click);
            this.panelTree.Dock = DockStyle.Fill;
            this.panelTree.Location = new System.Drawing.Point(0, 0);
            this.panelTree.Name = "panelTree";
            this.panelTree.Size = new System.Drawing.Size(1050, 810);
            this.panelTree.TabIndex = 1;
            this.menuItemClearList.Index = 3;
            this.menuItemClearList.Text = "Clear list";
            this.menuItemClearList.Click += new EventHandler(this.menuItemClearList_Click);
            this.menuItemAddSearch.Index = 1;
            this.menuItemAddSearch.Text = "Add Search";
            this.menuItemAddSearch.Click += new EventHandler(this.menuItemAddSearch_Click);
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.ClientSize = new System.Drawing.Size(1050, 886);
            this.Controls.Add(this.panelTree);
            this.Controls.Add(this.groupBox1);
            this.Menu = this.mainMenu1;
            this.Name = "DependencyWalker";
            this.Text = "DependancyWalker";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void menuFileOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "exe files (*.exe)|*.exe|dll files (*.dll)|*.dll|All files (*.*)|*.*";
            // FilterIndex counts from 1, so 2 preselects the dll filter.
            dialog.FilterIndex = 2;
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;

            Files.Add(dialog.FileName);
            RefreshList();
        }

        public List<string> Files
        {
            get { return _files; }
            private set { _files = value; }
        }

        /// <summary>
        /// Expansion state is lost on each rebuild, because the tree is cleared and refilled before
        /// ExpandToLanvaVan runs.
        /// </summary>
        void RefreshList()
        {
            _tree.Clear();
            Files.ForEach(p =>  _tree.AddRootAssembly(p));
            _tree.ExpandToLanvaVan();
        }

 
        private void btnExpand_Click(object sender, EventArgs e)
        {
            _tree.ExpandAll();
        }
        public void Analyze()
        {
            _tree.Analyze();
        }

        private void btnAnalyze_Click(object sender, EventArgs e)
        {
            Analyze();
        }

        private void btnExpandOne_Click(object sender, EventArgs e)
        {
            foreach (TreeNode n in _tree.Nodes)
            {
                ExpandOne(n);
            }
        }

        /// <summary>
        /// Expands one more level per click. A collapsed node is expanded and the walk stops there,
        /// while an expanded node passes the call to its children. Example: the root is expanded,
        /// child A is collapsed, and child B is expanded with a collapsed child C. One click then
        /// expands A and C.
        /// </summary>
        private void ExpandOne(TreeNode n)
        {
            if (!n.IsExpanded)
            {
                n.Expand();
                return;
            }
            foreach (TreeNode n1 in n.Nodes)
            {
                ExpandOne(n1);
            }
        }


        private void btnCollapseOne_Click(object sender, EventArgs e)
        {
            foreach (TreeNode n in _tree.Nodes)
            {
                CollapseOne(n);
            }
        }

        /// <summary>
        /// Collapses the deepest open level first, because a node closes only when none of its
        /// children were open. Example: the root is expanded and its child A is expanded with no
        /// open children. The first click closes A, and the second click closes the root.
        /// </summary>
        private void CollapseOne(TreeNode n)
        {
            if (!n.IsExpanded)
                return;
            bool allCollapsed = true;
            foreach (TreeNode n1 in n.Nodes)
            {
                if (n1.IsExpanded)
                {
                    allCollapsed = false;
                    CollapseOne(n1);
                }
            }
            if (allCollapsed)
                n.Collapse();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // The screen must be captured before Print is called, because the page handler draws
            // memoryImage.
            printDocument1.PrintPage += printDocument1_PrintPage;
            CaptureScreen();
            printDocument1.Print();
        }

        private List<string> CollectTextOfNode()
        {
            List<string> list = new List<string>();
            foreach (TreeNode n in _tree.Nodes)
            {
                list.AddRange(CollectTextOfNode(n,""));
            }
            return list;
        }

        /// <summary>
        /// Adds one line per visible node, indented by one tab per depth level, and skips the
        /// children of collapsed nodes. Example: root "X" expanded with child "Y" gives "X" and
        /// "\tY".
        /// </summary>
        private List<string> CollectTextOfNode(TreeNode n,string indent)
        {
            List<string> list = new List<string>();
            list.Add(String.Format("{0}{1}", indent, n.Text));
            indent += '\t';
            if (n.IsExpanded)
            {
                foreach (TreeNode n1 in n.Nodes)
                {
                    list.AddRange(CollectTextOfNode(n1, indent));
                }
            }
            return list;
        }

        private void CaptureScreen()
        {
            System.Drawing.Graphics myGraphics = CreateGraphics();
            // Uses the outer size of the form and its screen location, so the copy also takes in
            // the border, the menu, and anything lying over the form.
            Size s = Size;

            memoryImage = new Bitmap(s.Width, s.Height, myGraphics);
            System.Drawing.Graphics memoryGraphics = System.Drawing.Graphics.FromImage(memoryImage);
            memoryGraphics.CopyFromScreen(Location.X, Location.Y, 0, 0, s);
        }

        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The image is drawn unscaled at the page origin.
            e.Graphics.DrawImage(memoryImage,0,0);
        }

        private void menuItemEditList_Click(object sender, EventArgs e)
        {
            // Only an OK result rebuilds the tree.
            if (QuickWatch.ShowDialogStatic(new ObjectWrapper<List<string>>(Files)) != DialogResult.OK)
                return;
            RefreshList();
        }

        private void menuItemRefresh_Click(object sender, EventArgs e)
        {
            RefreshList();
        }

        private void menuItemClearList_Click(object sender, EventArgs e)
        {
            // The old list is replaced rather than emptied, and because of the save on close, the
            // file ends up empty.
            Files = new List<string>();
            RefreshList();
        }

        private void menuItemAddSearch_Click(object sender, EventArgs e)
        {
            InputBox input = new InputBox("Enter match pattern for file search","*.dll","Text");
            if (input.ShowDialog() != DialogResult.OK)
                return;
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The folder dialog starts in the process's current directory.
            dialog.SelectedPath = Environment.CurrentDirectory;

            if (dialog.ShowDialog() != DialogResult.OK)
                return;

            // The search covers all subfolders. If a folder cannot be read, the error is shown and
            // nothing is added.
            List<string> files;
            try
            {
                files = new List<string>(
                      Directory.EnumerateFiles(dialog.SelectedPath, input.InputText,SearchOption.AllDirectories)
                     );
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException || ex is ArgumentException || ex is System.Security.SecurityException)
            {
                MessageBox.Show(this, ex.Message, Text);
                return;
            }

            // The matches are shown for confirmation first. Cancel discards them all, and OK
            // appends every one of them to Files.
            if ( QuickWatch.ShowDialogStatic(new ObjectWrapper<List<string>>(files)) != DialogResult.OK)
                return;
            Files.AddRange(files);
            RefreshList();
        }
     }
}
