/*
 * Abstract base for every node of the procedure setup tree. It holds the wrapped item, the parent
 * link and the view data element, and supplies default cell data, editors, converters and searches
 * that subclasses override. GetChildren produces children on demand and returns none here;
 * searches and result collection call it with reload false, so they walk the cached lists. Parent
 * links are set by whichever node builds a child list, and FindRoot, GetTiming and the editor
 * lookups depend on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.Sequencer;
using Infralution.Controls.VirtualTree;

namespace LanvaVan.Shared.ProcedureSetup
{
    internal abstract class ItemNodeBase
    {
        private ItemNodeBase _parent;

        private readonly object _item;

        private ViewDataElement _viewDataElement;

        internal ItemNodeBase(object item)
        {
            _item = item;
        }

        internal abstract string Text { get; }

        internal abstract bool ReadOnly { get; }

        internal abstract string BuildTextToolTip();

        internal abstract object Value { get; }

        public object Item
        {
            get { return _item; }
        }

        internal virtual void GetCellDataForTextColumn(CellData cellData)
        {
            // Braces in the tooltip are doubled, so "{x}" becomes "{{x}}", which composite
            // formatting reads back as literal braces. Null or empty tips are left as they are.
            string tip = BuildTextToolTip();
            if (!string.IsNullOrEmpty(tip))
            {
                tip = tip.Replace("{", "{{").Replace("}", "}}");
            }

            cellData.Value = Text;
            cellData.ToolTip = tip;
        }

        /// <summary>
        /// The row's tree must be a ProcedureSetupControl; any accepted edit marks that control as
        /// changed.
        /// </summary>
        internal virtual bool SetText(Row row, object oldValue, object newValue)
        {
            ((ProcedureSetupControl)row.Tree).IsChanged = true;
            return true;
        }

        /// <summary>
        /// Returns null for a null Value; otherwise TypeDescriptor decides from the value's type
        /// and attributes.
        /// </summary>
        internal virtual UITypeEditor GetUITypeEditor()
        {
            if (Value == null)
            {
                return null;
            }

            return TypeDescriptor.GetEditor(Value, typeof(UITypeEditor)) as UITypeEditor;
        }

        internal virtual TypeConverter GetTypeConverter()
        {
            if (Value == null)
            {
                return null;
            }

            return TypeDescriptor.GetConverter(Value);
        }

        internal virtual void GetCellDataForValueColumn(CellData cellData)
        {
            string tip = BuildTextToolTip();
            if (!string.IsNullOrEmpty(tip))
            {
                tip = tip.Replace("{", "{{").Replace("}", "}}");
            }

            cellData.Value = Value;
            cellData.ToolTip = tip;
        }

        internal virtual bool SetValue(Row row, object oldValue, object newValue)
        {
            ((ProcedureSetupControl)row.Tree).IsChanged = true;
            return true;
        }

        internal virtual List<ItemNodeBase> GetChildren(bool reload) 
        {
            return new List<ItemNodeBase>();
        }

        internal ItemNodeBase Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Follows Parent links up to the node that has no parent; returns this node when it has
        /// none.
        /// </summary>
        internal ItemNodeBase FindRoot()
        {
            ItemNodeBase root = this;
            while (root.Parent != null)
            {
                root = root.Parent;
            }

            return root;
        }

        /// <summary>
        /// Depth-first search that compares items with Equals, checking this node first. It uses
        /// cached children, so nodes that no earlier reload has built are not found.
        /// </summary>
        internal ItemNodeBase FindItemNode(object item)
        {
            if (Item != null && Item.Equals(item))
            {
                return this;
            }

            foreach (ItemNodeBase child in GetChildren(false))
            {
                ItemNodeBase foundNode = null;
                if ((foundNode = child.FindItemNode(item)) != null)
                {
                    return foundNode;
                }
            }

            return null;
        }

        public ViewDataElement ViewDataElement
        {
            get { return _viewDataElement; }
            set { _viewDataElement = value; }
        }

        /// <summary>
        /// The hosting setup control is expected two levels above the editor control. Returns null
        /// if that chain is shorter or holds another type.
        /// </summary>
        protected ProcedureSetupControl FindSetupControl(EcoUniversalTextboxEditor editor)
        {
            if (editor != null && editor.Parent != null && editor.Parent.Parent != null)
            {
                return editor.Parent.Parent as ProcedureSetupControl;
            }

            return null;
        }

        public abstract string ProfileItemID { get; }

        public virtual IEnumerable<ResultInfo> GetResultInfos(List<ResultInfo> validationResults)
        {
            return Enumerable.Empty<ResultInfo>();
        }

        /// <summary>
        /// Union drops duplicates, so a result matched by both this node and a child appears once.
        /// </summary>
        public IEnumerable<ResultInfo> GetCombinedResultInfos(List<ResultInfo> validationResults)
        {
            IEnumerable<ResultInfo> result = GetResultInfos(validationResults);
            IEnumerable<ResultInfo> childResult = GetChildren(false).SelectMany(node => node.GetCombinedResultInfos(validationResults));
            return result.Union(childResult);
        }

        /// <summary>
        /// The default timing is the parent's weight computed without children; a node with no
        /// parent gets 0.
        /// </summary>
        public virtual double GetTiming(bool includeChildren)
        {
            if (Parent != null)
            {
                return Parent.GetTiming(false);
            }

            return 0;
        }
    }
}
