/*
 * Owner-drawn tree nodes that show a CommandData's text and, for data-array nodes, a small legend
 * glyph matching how the dataset is plotted. DrawNode takes the DrawTreeNodeEventArgs of an
 * owner-draw pass. The base version paints only the text in the tree's fore color. The derived
 * version first fetches the dataset's merged plot settings, then colors the text and draws a line
 * sample, a point marker or both just left of the node bounds. TagCommand pairs a CommandData with
 * an executable command.
 */
using System.Windows.Forms;
using LanvaVan.Graphics.Settings;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics;


namespace LanvaVan.Shared.DataPresentation
{
    /// <summary>
    /// Plain holder that keeps a CommandData together with the IExecCommand to run for it; both
    /// fields stay public and writable.
    /// </summary>
    internal class TagCommand
    {
        public CommandData CommandData;
        public LanvaVan.Utils.Sequencer.IExecCommand AnalysisCommand;
        public TagCommand(CommandData commandData, LanvaVan.Utils.Sequencer.IExecCommand analysisCommand)
        {
            CommandData = commandData;
            AnalysisCommand = analysisCommand;
        }
    }  

    /// <summary>
    /// The label is copied from CommandData.Text once, in the constructor, so later changes to that
    /// text do not reach the node.
    /// </summary>
    public class DataTreeNode : TreeNode
    {
        public DataTreeNode(CommandData data)
        {
            CommandData = data;
            Text = CommandData.Text;
        }

        /// <summary>
        /// Get-only, so the node stays bound to the CommandData it was built with.
        /// </summary>
        public CommandData CommandData
        {
            get;
        }

        public virtual void DrawNode(DrawTreeNodeEventArgs e)
        {
            // Use the node's own font, or the tree view's font if the node has none
            var f = NodeFont != null ? e.Node.NodeFont : e.Node.TreeView.Font;
            // Drawn one pixel below the top of the bounds; the derived class uses the same offset
            // so both kinds of nodes line up.
            e.Graphics.DrawString(Text, f, new System.Drawing.SolidBrush(TreeView.ForeColor), e.Bounds.Left, e.Bounds.Top + 1);
        }
    }

    public class DataArraySupportDataTreenode : DataTreeNode
    {
        public DataArraySupportDataTreenode(CommandData data) : base(data)
        {
        }

        /// <summary>
        /// Every call looks the settings up again, so a changed color or style shows on the next
        /// repaint.
        /// </summary>
        public override void DrawNode(DrawTreeNodeEventArgs e)
        {
            var mergedNPlotDatasetSettingsTable2D = CommandDataController.GetMergedNPlotDatasetSettingsTable2D(CommandData);

            // Use the node's own font, or the tree view's font if the node has none
            var f = NodeFont != null ? e.Node.NodeFont : e.Node.TreeView.Font;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // The text takes the line color, except for point-only plots, where it takes the point
            // color.
            System.Drawing.Brush b = new System.Drawing.SolidBrush(mergedNPlotDatasetSettingsTable2D.LineColor);
            if (mergedNPlotDatasetSettingsTable2D.PlotStyle == PlotStyle.PointPlot)
            {
                b = new System.Drawing.SolidBrush(mergedNPlotDatasetSettingsTable2D.PointColor);
            }

            e.Graphics.DrawString(Text, f, b, e.Bounds.Left, e.Bounds.Top + 1);

            // Vertical centre of the row, for example Top 20 and Height 16 give 28.
            int middleHeight = e.Bounds.Top + (e.Bounds.Height / 2);
            // The glyph is centred 10 pixels left of the text, for example Left 40 gives 30.
            var lineStart = e.Bounds.Left - 10;

            if (mergedNPlotDatasetSettingsTable2D.PlotStyle == PlotStyle.CombiPlot ||
                mergedNPlotDatasetSettingsTable2D.PlotStyle == PlotStyle.LinePlot)
            {
                var lineWidth = mergedNPlotDatasetSettingsTable2D.LineSize;
                // Line width is capped at 15 so a thick plot line still fits in a row.
                if (lineWidth > 15)
                {
                    lineWidth = 15;
                } 
                var pen = new System.Drawing.Pen(mergedNPlotDatasetSettingsTable2D.LineColor,lineWidth)
                {
                    DashStyle = mergedNPlotDatasetSettingsTable2D.LineStyle
                };
                // A 14-pixel horizontal sample, for example from 23 to 37 when lineStart is 30.
                e.Graphics.DrawLine(pen, lineStart - 7, middleHeight, lineStart + 7, middleHeight);
            }

            if (mergedNPlotDatasetSettingsTable2D.PlotStyle == PlotStyle.PointPlot ||
                mergedNPlotDatasetSettingsTable2D.PlotStyle == PlotStyle.CombiPlot)
            {
                var pointSize = mergedNPlotDatasetSettingsTable2D.PointSize;
                // Marker size is capped at 10 to keep it inside the row.
                if (pointSize > 10)
                {
                    pointSize = 10;
                }
                var pen = new System.Drawing.Pen(mergedNPlotDatasetSettingsTable2D.PointColor);
                var marker = new LanvaVan.NPlot.Marker(
                    PointStyleConvert.ToNPlotPointStyle(mergedNPlotDatasetSettingsTable2D.PointStyle), pointSize, pen);
                // For CombiPlot this marker is drawn after the line, so it sits on top of the
                // line's centre.
                marker.Draw(e.Graphics, lineStart, middleHeight);
            }                        
        }
    }
}
