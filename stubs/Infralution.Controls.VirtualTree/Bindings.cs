// Stand-in for the Infralution VirtualTree grid control: row and cell bindings, which map the
// items of the data source to rows, children and cell values; written from what the callers use.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>Row settings a row binding can change (the row height in pixels).</summary>
    public class RowData
    {
        public int Height { get; set; }
    }

    /// <summary>
    /// Decides which items it handles, what their children and parents are, and holds the cell
    /// bindings for their columns.
    /// </summary>
    public class RowBinding
    {
        private readonly CellBindingList _cellBindings = new CellBindingList();

        public CellBindingList CellBindings
        {
            get { return _cellBindings; }
        }

        public bool AllowDrag { get; set; }
        public bool AllowDropAboveRow { get; set; }
        public bool AllowDropBelowRow { get; set; }
        public bool AllowDropOnRow { get; set; }

        /// <summary>Icon drawn before the text of the main column, or null.</summary>
        public Icon Icon { get; set; }

        /// <summary>The tree the binding was added to.</summary>
        public VirtualTree Tree { get; internal set; }

        /// <summary>True if this binding handles the item; the base handles none.</summary>
        public virtual bool BindsTo(object item)
        {
            return false;
        }

        /// <summary>The child items of the row; the base gives none.</summary>
        public virtual IList GetChildrenForRow(Row row)
        {
            return null;
        }

        /// <summary>The parent item of the item, used to find its row; the base knows none.</summary>
        public virtual object GetParentForItem(object item)
        {
            return null;
        }

        public virtual void GetRowData(Row row, RowData rowData)
        {
        }

        /// <summary>The cell binding for the column, or null.</summary>
        internal CellBinding GetCellBinding(Column column)
        {
            foreach (CellBinding binding in _cellBindings)
            {
                if (binding.Column == column)
                    return binding;
            }
            return null;
        }
    }

    /// <summary>
    /// Row binding for plain objects: an item that is itself a list has the list's elements as
    /// children.
    /// </summary>
    public class ObjectRowBinding : RowBinding
    {
        public override IList GetChildrenForRow(Row row)
        {
            if (row.Item is string)
                return null;
            return row.Item as IList;
        }
    }

    /// <summary>Fills the cell data of one column for the rows of a row binding.</summary>
    public class CellBinding
    {
        public Column Column { get; set; }

        /// <summary>The editor for the cells, or null for read-only cells.</summary>
        public CellEditor Editor { get; set; }

        /// <summary>Show the tooltip even when the text fits in the cell.</summary>
        public bool AlwaysDisplayToolTip { get; set; }

        public virtual void GetCellData(Row row, CellData cellData)
        {
            cellData.Editor = Editor;
            cellData.AlwaysDisplayToolTip = AlwaysDisplayToolTip;
        }

        /// <summary>Stores an edited value; the base stores nothing and reports failure.</summary>
        public virtual bool SetValue(Row row, object oldValue, object newValue)
        {
            return false;
        }
    }

    /// <summary>
    /// Cell binding that reads and writes a property or field of the row item: the one named in
    /// the binding, else the column's DataField; without either the main column shows the item.
    /// </summary>
    public class ObjectCellBinding : CellBinding
    {
        public ObjectCellBinding()
        {
        }

        public ObjectCellBinding(Column column, string field)
        {
            Column = column;
            Field = field;
        }

        internal string Field { get; set; }

        private string MemberName
        {
            get { return !string.IsNullOrEmpty(Field) ? Field : Column?.DataField; }
        }

        public override void GetCellData(Row row, CellData cellData)
        {
            base.GetCellData(row, cellData);
            object item = row.Item;
            if (item == null)
                return;
            string name = MemberName;
            if (string.IsNullOrEmpty(name))
            {
                if (row.Tree != null && row.Tree.MainColumn == Column)
                    cellData.Value = item;
                return;
            }
            MemberInfo member = FindMember(item.GetType(), name);
            if (member is PropertyInfo)
            {
                cellData.Value = ((PropertyInfo)member).GetValue(item, null);
                // The property's type editor (its Editor attribute, else its type's) edits the cell.
                cellData.TypeEditor = System.ComponentModel.TypeDescriptor.GetProperties(item)[name]?.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) as System.Drawing.Design.UITypeEditor;
            }
            else if (member is FieldInfo)
                cellData.Value = ((FieldInfo)member).GetValue(item);
        }

        public override bool SetValue(Row row, object oldValue, object newValue)
        {
            object item = row.Item;
            string name = MemberName;
            if (item == null || string.IsNullOrEmpty(name))
                return false;
            MemberInfo member = FindMember(item.GetType(), name);
            if (member is PropertyInfo && ((PropertyInfo)member).CanWrite)
            {
                var property = (PropertyInfo)member;
                property.SetValue(item, ConvertTo(newValue, property.PropertyType), null);
                return true;
            }
            if (member is FieldInfo)
            {
                var field = (FieldInfo)member;
                field.SetValue(item, ConvertTo(newValue, field.FieldType));
                return true;
            }
            return false;
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo member = (MemberInfo)t.GetProperty(name, flags | BindingFlags.DeclaredOnly)
                                    ?? t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (member != null)
                    return member;
            }
            return null;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(type);
            if (value is string && converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromString((string)value);
            return Convert.ChangeType(value, type);
        }
    }

    public class RowBindingList : Collection<RowBinding>
    {
        private readonly VirtualTree _tree;

        internal RowBindingList(VirtualTree tree)
        {
            _tree = tree;
        }

        protected override void InsertItem(int index, RowBinding item)
        {
            item.Tree = _tree;
            base.InsertItem(index, item);
        }
    }

    public class CellBindingList : Collection<CellBinding>
    {
    }
}
