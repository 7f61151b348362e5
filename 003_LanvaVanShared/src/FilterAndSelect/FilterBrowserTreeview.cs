/*
 * A tree view for browsing filters, plus a property-grid editor for signal-builder commands. The
 * tree view selects the node under the cursor on any mouse press. Dragging a node with the left
 * button starts a copy drag when the node's Tag is a FilterBase or a Selector, and the Tag is
 * wrapped in a DragDropDataportal. Shift+F9 opens a QuickWatch on the selected node. The editor
 * opens a modal SignalBuilderDialog seeded from a SignalBuilderCommand and writes the results back
 * only when the dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Shared.FilterAndSelect
{
    public class FilterBrowserTreeview : TreeView
    {
        public FilterBrowserTreeview()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeNode newSelected = this.GetNodeAt(e.X, e.Y);
            if (newSelected != null)
            {
                // Selecting before the base handler runs means presses of any button, the right
                // button included, act on the clicked node; a press on empty space keeps the
                // current selection.
                this.SelectedNode = newSelected;
            }
            base.OnMouseDown(e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (e.Item is TreeNode)
                {
                    // A node whose Tag is neither type starts no drag, but base.OnItemDrag still
                    // runs for every drag.
                    if ((((TreeNode)e.Item).Tag is FilterBase) || (((TreeNode)e.Item).Tag is Selector))
                        this.DoDragDrop(new DragDropDataportal(((TreeNode)e.Item).Tag), DragDropEffects.Copy);
                }
            }
            base.OnItemDrag(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Modifiers must equal Shift alone, so Ctrl+Shift+F9 does not open the watch window.
            if (e.Modifiers == Keys.Shift)
            {
                if (e.KeyCode == Keys.F9 && this.SelectedNode != null)
                {
                    Utils.ComponentModel.QuickWatch watch = new Utils.ComponentModel.QuickWatch();
                    watch.DataSource = this.SelectedNode;
                    watch.Text = this.SelectedNode.ToString();
                    watch.Show();
                }
            }
            base.OnKeyDown(e);
        }
    }

    public class FilterUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
            {
                // Without a context instance the base edit style is returned, so no modal editor
                // is offered.
                return UITypeEditorEditStyle.Modal;
            }
            return base.GetEditStyle(context);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.Instance != null && provider != null)
            {
                SignalBuilderCommand command = value as SignalBuilderCommand;
                if (command != null)
                {
                    Shared.DataPresentation.SignalBuilderDialog filterdialog = new Shared.DataPresentation.SignalBuilderDialog();
                    filterdialog.StartPosition = FormStartPosition.CenterParent;
                    if (command.Filter != null)
                        filterdialog.Filter = command.Filter.Clone() as Shared.FilterAndSelect.FilterBase;
                    filterdialog.SortArraysHighToLow = command.SortArraysHighToLow;
                    filterdialog.SortArraysLowToHigh = command.SortArraysLowToHigh;
                    filterdialog.SearchDepth = command.SearchDepth;
                    if (CommandHelper.GetCommandRoot(command) != null)
                    {
                        // The command root is added only when GetCommandRoot returns non-null.
                        filterdialog.Commands.Add(CommandHelper.GetCommandRoot(command));
                    }
                    if (filterdialog.ShowDialog() == DialogResult.OK)
                    {
                        command.SearchDepth = filterdialog.SearchDepth;
                        command.Filter = filterdialog.Filter;
                        command.SortArraysHighToLow = filterdialog.SortArraysHighToLow;
                        command.SortArraysLowToHigh = filterdialog.SortArraysLowToHigh;
                    }
                }
            }
            // The command is changed in place, so the same object is returned whether the dialog
            // ended with OK or with Cancel.
            return value;
        }

    }
}
