/*
 * Shows one command parameter as a tree node whose label follows the parameter's text. The
 * constructor subscribes to ParameterChanged, so later changes update the label and, for
 * parameters flagged as Result, rebuild one child node per item of a collection value. Handlers
 * raised off the UI thread are re-invoked on the owning TreeView's thread first. DrawNode paints
 * the label itself and underlines it when it looks like a .txt file entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.DataPresentation
{
    public class ParameterDataTreeNode : TreeNode
    {
        public ParameterDataTreeNode(CommandParameterData data)
        {
            // A null argument is rejected before the event subscription, which would otherwise
            // fail on it.
            if (data == null)
            {
                throw new ArgumentNullException("data", "ParameterDataTreeNode.ctor (data == null)");
            }

            ParameterData = data;

            ParameterData.ParameterChanged += _data_ParameterChanged;

            SetText(ParameterData.Text);

            // Result is tested as a bit flag, so a type that combines Result with other flags
            // still gets child nodes.
            if ((ParameterData.Parameter.ParameterType & ParameterType.Result) == ParameterType.Result)
            {
                UpdateChildNodes();
            }
        }

        #region public methods

        public virtual void DrawNode(DrawTreeNodeEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e", "ParameterDataTreeNode.DrawNode");
            }
            Font font = TreeView.Font;
            string text = Text;
            // Only labels that contain the localized file prefix followed by " = " and end in
            // ".txt" are underlined.
            if (text.Contains(Resources.File + " = ") && text.EndsWith(".txt"))
            {
                font = new Font(TreeView.Font, FontStyle.Underline);
            }
            // The text is drawn one pixel below the top of the bounds.
            e.Graphics.DrawString(Text, font, new SolidBrush(TreeView.ForeColor), e.Bounds.Left, e.Bounds.Top + 1);
        }

        #endregion public methods

        #region public properties

        public CommandParameterData ParameterData { get; private set; }

        #endregion public properties

        #region private methods

        void _data_ParameterChanged(object sender, EventArgs e)
        {
            // Before the node is added to a tree, TreeView is null, so the handler runs on the
            // caller's thread.
            if (TreeView != null && TreeView.InvokeRequired)
            {
                TreeView.Invoke(new Action<object, EventArgs>(_data_ParameterChanged), new object[] { sender, e });
                return;
            }

            if (!Text.Equals(ParameterData.Text))
            {
                SetText(ParameterData.Text);
            }

            if ((ParameterData.Parameter.ParameterType & ParameterType.Result) == ParameterType.Result)
            {
                UpdateChildNodes();
            }
        }

        private void SetText(string text)
        {
            if (TreeView != null)
            {
                TreeView.SuspendLayout();
            }
            Text = text;
            if (TreeView != null)
            {
                TreeView.ResumeLayout();
            }
        }

        private void UpdateChildNodes()
        {
            if (TreeView != null)
            {
                TreeView.SuspendLayout();
            }
            // Clearing first keeps repeated change events from piling up duplicate children; a
            // value that is not an ICollection leaves the node with no children.
            Nodes.Clear();

            if (ParameterData.Parameter.Value is ICollection)
            {
                foreach (var valueItem in (ICollection)ParameterData.Parameter.Value)
                {
                    var node = new TreeNode();
                    node.ImageIndex = (int)EcoImagelist.Image16x16Name.Blank;
                    node.SelectedImageIndex = node.ImageIndex;

                    if (!string.IsNullOrEmpty(ParameterData.Parameter.Unit))
                    {
                        // The doubled braces survive as literal braces, so a unit of "V" yields
                        // the format "{0:#6$V}", which SIFormat then applies to each item.
                        string format = string.Format("{{0:#6${0}}}", ParameterData.Parameter.Unit);
                        node.Text = string.Format(new LanvaVan.Utils.SIFormat(), format, valueItem);
                    }
                    else
                    {
                        // Without a unit, items use general format with at most six significant
                        // digits.
                        node.Text = string.Format("{0:G6}", valueItem);
                    }

                    Nodes.Add(node);
                }
            }
            if (TreeView != null)
            {
                TreeView.ResumeLayout();
            }
        }

        #endregion private methods
    }
}
