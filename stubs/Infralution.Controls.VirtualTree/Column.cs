// Stand-in for the Infralution VirtualTree grid control: a column of the grid and the column
// list, written from what the callers use.
using System.Collections.ObjectModel;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>One column of the grid.</summary>
    public class Column
    {
        private int _width = 100;

        public string Name { get; set; }
        public string Caption { get; set; }

        /// <summary>Name of the field or property of the row item the column shows by default.</summary>
        public string DataField { get; set; }

        public int Width
        {
            get { return _width; }
            set { _width = value < MinWidth ? MinWidth : value; }
        }

        public int MinWidth { get; set; }

        /// <summary>Largest width a best fit gives; 0 for no limit.</summary>
        public int MaxAutoSizeWidth { get; set; }

        public ColumnAutoSizePolicy AutoSizePolicy { get; set; }
        public bool Resizable { get; set; } = true;
        public bool Movable { get; set; } = true;
        public bool Sortable { get; set; } = true;
        public ColumnSortDirection SortDirection { get; set; }

        /// <summary>False when hidden through the column customize form.</summary>
        internal bool Visible { get; set; } = true;

        internal VirtualTree Tree { get; set; }

        public override string ToString()
        {
            return Caption ?? Name ?? base.ToString();
        }
    }

    /// <summary>The columns of a tree, in display order.</summary>
    public class ColumnList : Collection<Column>
    {
        private readonly VirtualTree _tree;

        internal ColumnList(VirtualTree tree)
        {
            _tree = tree;
        }

        /// <summary>The column of the given name, or null.</summary>
        public Column this[string name]
        {
            get
            {
                foreach (Column column in this)
                {
                    if (column.Name == name)
                        return column;
                }
                return null;
            }
        }

        protected override void InsertItem(int index, Column item)
        {
            item.Tree = _tree;
            base.InsertItem(index, item);
            _tree.OnLayoutChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _tree.OnLayoutChanged();
        }
    }
}
