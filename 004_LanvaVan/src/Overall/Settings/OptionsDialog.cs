using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Graphics.Settings;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Overall.Settings
{
    /// <summary>
    /// The settings dialog: a tree of pages on the left (each node tagged with its TreeNodesTag)
    /// and the selected page in a property grid on the right. The graphics pages edit the plot,
    /// dataset and drawable tables handed in through SetNPlotSettings, directly or through the
    /// settings controllers that set a value on the 2D and 3D table at once. Apply raises
    /// Apply_Click; OK and Cancel close the dialog.
    /// </summary>
    public class OptionsDialog : Form
    {
        private readonly TreeView _treeView;
        private readonly PropertyGrid _propertyGrid;
        private readonly Button _applyButton;
        private readonly Dictionary<TreeNode, object> _pages = new Dictionary<TreeNode, object>();

        public OptionsDialog()
        {
            Text = "Options";
            ClientSize = new Size(700, 500);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;

            _treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            _treeView.AfterSelect += (sender, e) => ShowPage(e.Node);
            _propertyGrid = new PropertyGrid { Dock = DockStyle.Fill };

            // The tree keeps its width when the split container is laid out to the dialog's size.
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Size = ClientSize, FixedPanel = FixedPanel.Panel1, SplitterDistance = 200 };
            split.Panel1.Controls.Add(_treeView);
            split.Panel2.Controls.Add(_propertyGrid);

            _applyButton = new Button { Text = "Apply" };
            _applyButton.Click += (sender, e) => OnApplyClick(e);

            Controls.Add(split);
            DialogButtons.AddOkCancel(this, out _, out _, _applyButton);
        }

        /// <summary>
        /// Raised when the user presses Apply.
        /// </summary>
        public event EventHandler Apply_Click;

        /// <summary>
        /// Gets or sets whether the Apply button is shown.
        /// </summary>
        public bool ApplyVisible
        {
            get { return _applyButton.Visible; }
            set { _applyButton.Visible = value; }
        }

        public NPlotDatasetSettingsTable DatasetSettings2D { get; private set; }

        public NPlotDatasetSettingsTable DatasetSettings3D { get; private set; }

        public NPlotSettingsTable2D NPlotSettings2D { get; private set; }

        public NPlotSettingsTable3D NPlotSettings3D { get; private set; }

        public NPlotDrawableSettingsTable DrawableSettings2D { get; private set; }

        public NPlotDrawableSettingsTable DrawableSettings3D { get; private set; }

        /// <summary>
        /// Hands in the tables the graphics pages edit and builds the pages over them.
        /// </summary>
        public void SetNPlotSettings(NPlotDatasetSettingsTable datasetSettings2D, NPlotDatasetSettingsTable datasetSettings3D,
            NPlotSettingsTable2D nPlotSettings2D, NPlotSettingsTable3D nPlotSettings3D,
            NPlotDrawableSettingsTable drawableSettings2D, NPlotDrawableSettingsTable drawableSettings3D)
        {
            DatasetSettings2D = datasetSettings2D;
            DatasetSettings3D = datasetSettings3D;
            NPlotSettings2D = nPlotSettings2D;
            NPlotSettings3D = nPlotSettings3D;
            DrawableSettings2D = drawableSettings2D;
            DrawableSettings3D = drawableSettings3D;

            _treeView.Nodes.Clear();
            _pages.Clear();
            TreeNode graphics = AddNode(_treeView.Nodes, "Graphics", TreeNodesTag.JustAContainerNode, null);
            TreeNode overall = AddNode(graphics.Nodes, "Overall", TreeNodesTag.Graphics_Overall,
                new PlotSettingsController { PlotSettings2D = nPlotSettings2D, PlotSettings3D = nPlotSettings3D });
            AddNode(graphics.Nodes, "Data sets", TreeNodesTag.Graphics_Measurement,
                new DatasetSettingsController { DatasetSettings2D = datasetSettings2D, DatasetSettings3D = datasetSettings3D });
            AddNode(graphics.Nodes, "Drawables", TreeNodesTag.Graphics_Measurement,
                new DrawableSettingsController { DrawableSettings2D = drawableSettings2D, DrawableSettings3D = drawableSettings3D });
            AddNode(graphics.Nodes, "Plot 2D", TreeNodesTag.Graphics_Plot2D, nPlotSettings2D);
            AddNode(graphics.Nodes, "Plot 3D", TreeNodesTag.Graphics_Plot3D, nPlotSettings3D);
            graphics.Expand();
            _treeView.SelectedNode = overall;
        }

        protected virtual void OnApplyClick(EventArgs e)
        {
            if (Apply_Click != null)
            {
                Apply_Click(this, e);
            }
        }

        private TreeNode AddNode(TreeNodeCollection nodes, string text, TreeNodesTag tag, object page)
        {
            TreeNode node = nodes.Add(text);
            node.Tag = tag;
            _pages[node] = page;
            return node;
        }

        private void ShowPage(TreeNode node)
        {
            object page;
            _pages.TryGetValue(node, out page);
            _propertyGrid.SelectedObject = page;
        }
    }
}
