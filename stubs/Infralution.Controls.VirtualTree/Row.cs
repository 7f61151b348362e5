// Stand-in for the Infralution VirtualTree grid control: a row of the tree (one item of the data
// source and its place among its parent's children), written from what the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// One row of the tree. Its child items come from its row binding and are loaded the first time
    /// they are asked for; child rows are made on demand and kept while their item stays.
    /// </summary>
    public class Row
    {
        private readonly VirtualTree _tree;
        private object _item;
        private readonly Row _parentRow;
        private int _childIndex;
        private bool _expanded;
        private IList _childItems;
        private Row[] _childRows;

        public Row(VirtualTree tree, object item, Row parentRow, int childIndex, int rowIndex)
        {
            _tree = tree;
            _item = item;
            _parentRow = parentRow;
            _childIndex = childIndex;
        }

        public object Item
        {
            get { return _item; }
        }

        public VirtualTree Tree
        {
            get { return _tree; }
        }

        public Row ParentRow
        {
            get { return _parentRow; }
        }

        /// <summary>Index of the row among its parent's children.</summary>
        public int ChildIndex
        {
            get { return _childIndex; }
        }

        /// <summary>Index of the row among the rows shown (ancestors expanded); -1 when hidden.</summary>
        public int RowIndex
        {
            get { return _tree.GetRowIndex(this); }
        }

        /// <summary>Nesting depth: 0 for the root row.</summary>
        internal int Level
        {
            get { return _parentRow == null ? 0 : _parentRow.Level + 1; }
        }

        /// <summary>True for the tree's root row.</summary>
        public bool IsTopRow
        {
            get { return _parentRow == null; }
        }

        public bool Expanded
        {
            get { return _expanded || (_parentRow == null && !_tree.ShowRootRow); }
            set
            {
                if (value)
                    Expand();
                else
                    Collapse();
            }
        }

        /// <summary>True when every ancestor is expanded, so the row is in the shown list.</summary>
        public bool AncestorsExpanded
        {
            get
            {
                for (Row parent = _parentRow; parent != null; parent = parent.ParentRow)
                {
                    if (!parent.Expanded)
                        return false;
                }
                return true;
            }
        }

        public bool Selected
        {
            get { return _tree.SelectedRows.Contains(this); }
            set
            {
                if (value && !Selected)
                    _tree.SelectedRows.Add(this);
                else if (!value && Selected)
                    _tree.SelectedRows.Remove(this);
            }
        }

        /// <summary>True while one of the row's cells is being edited.</summary>
        public bool Editing
        {
            get { return _tree.IsEditing(this); }
        }

        /// <summary>The child items, as the row binding gives them (never null).</summary>
        public IList ChildItems
        {
            get
            {
                if (_childItems == null)
                {
                    _childItems = _tree.LoadChildItems(this) ?? new ArrayList();
                    _childRows = new Row[_childItems.Count];
                }
                return _childItems;
            }
        }

        public int NumChildren
        {
            get { return ChildItems.Count; }
        }

        /// <summary>Child index of the last child; -1 when there are none.</summary>
        public int LastChildRowIndex
        {
            get { return NumChildren - 1; }
        }

        /// <summary>The row of the child at the index, made when first asked for.</summary>
        public Row ChildRowByIndex(int index)
        {
            IList items = ChildItems;
            if (index < 0 || index >= items.Count)
                return null;
            if (_childRows[index] == null)
                _childRows[index] = _tree.NewRow(items[index], this, index);
            return _childRows[index];
        }

        /// <summary>True if the given row is an ancestor of this row.</summary>
        public bool IsDescendant(Row row)
        {
            for (Row parent = _parentRow; parent != null; parent = parent.ParentRow)
            {
                if (parent.Equals(row))
                    return true;
            }
            return false;
        }

        public void Expand()
        {
            if (_expanded)
                return;
            _expanded = true;
            _tree.OnRowsChanged();
        }

        public virtual void Collapse()
        {
            if (!_expanded)
                return;
            _expanded = false;
            _tree.OnRowsChanged();
        }

        public void ExpandChildren(bool recursive)
        {
            for (int i = 0; i < NumChildren; i++)
            {
                Row child = ChildRowByIndex(i);
                child.Expand();
                if (recursive)
                    child.ExpandChildren(true);
            }
        }

        public void CollapseChildren(bool recursive)
        {
            if (_childRows == null)
                return;
            foreach (Row child in _childRows)
            {
                if (child == null)
                    continue;
                child.Collapse();
                if (recursive)
                    child.CollapseChildren(true);
            }
        }

        /// <summary>
        /// Refreshes the children: with reloadChildren the child items are asked from the binding
        /// again, and rows whose item is still there are kept (with their expansion); with
        /// recursive the child rows do the same.
        /// </summary>
        public void UpdateChildren(bool reloadChildren, bool recursive)
        {
            if (reloadChildren && _childItems != null)
            {
                Row[] oldRows = _childRows;
                IList oldItems = _childItems;
                _childItems = _tree.LoadChildItems(this) ?? new ArrayList();
                _childRows = new Row[_childItems.Count];
                for (int i = 0; i < _childItems.Count; i++)
                {
                    for (int j = 0; j < oldRows.Length; j++)
                    {
                        if (oldRows[j] != null && Equals(oldItems[j], _childItems[i]))
                        {
                            _childRows[i] = oldRows[j];
                            _childRows[i]._childIndex = i;
                            oldRows[j] = null;
                            break;
                        }
                    }
                }
            }
            if (recursive && _childRows != null)
            {
                foreach (Row child in _childRows)
                {
                    if (child != null)
                        child.UpdateChildren(reloadChildren, true);
                }
            }
            _tree.OnRowsChanged();
        }

        /// <summary>Expands the ancestors and scrolls the row into view.</summary>
        public void EnsureVisible()
        {
            for (Row parent = _parentRow; parent != null; parent = parent.ParentRow)
                parent.Expand();
            _tree.ScrollIntoView(this);
        }

        public override string ToString()
        {
            return _item == null ? "Row" : "Row: " + _item;
        }
    }

    /// <summary>The selected rows of a tree; adding and removing rows changes the selection.</summary>
    public class RowSelectionList : Collection<Row>
    {
        private readonly VirtualTree _tree;

        internal RowSelectionList(VirtualTree tree)
        {
            _tree = tree;
        }

        protected override void InsertItem(int index, Row item)
        {
            if (item == null || Contains(item))
                return;
            base.InsertItem(index, item);
            _tree.OnSelectionListChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _tree.OnSelectionListChanged();
        }

        protected override void ClearItems()
        {
            if (Count == 0)
                return;
            base.ClearItems();
            _tree.OnSelectionListChanged();
        }

        protected override void SetItem(int index, Row item)
        {
            base.SetItem(index, item);
            _tree.OnSelectionListChanged();
        }

        /// <summary>Replaces the selection without raising a change per row.</summary>
        internal void Set(IEnumerable<Row> rows)
        {
            Items.Clear();
            foreach (Row row in rows)
            {
                if (row != null && !Items.Contains(row))
                    Items.Add(row);
            }
            _tree.OnSelectionListChanged();
        }
    }
}
