// Stand-in for the Infralution VirtualTree grid control: the tree/grid control itself. Rows come
// from the data source through the row bindings, cells through the cell bindings; it draws a
// column header and the rows in view, selects, expands, edits cells with the editor controls and
// does row drag and drop. Written from what the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infralution.Controls;

namespace Infralution.Controls.VirtualTree
{
    public class VirtualTree : UserControl, ISupportInitialize
    {
        private const int HeaderHeight = 20;

        private readonly ColumnList _columns;
        private readonly RowBindingList _rowBindings;
        private readonly CellEditorList _editors = new CellEditorList();
        private readonly RowSelectionList _selectedRows;
        private readonly List<Widget> _widgets = new List<Widget>();
        private readonly PanelWidget _panel;
        private readonly ObjectRowBinding _defaultBinding = new ObjectRowBinding();
        private readonly VScrollBar _vScroll = new VScrollBar();
        private ToolTip _toolTip = new ToolTip();
        private readonly HashSet<Control> _initializedControls = new HashSet<Control>();

        private object _dataSource;
        private Row _rootRow;
        private List<Row> _shownRows;
        private Dictionary<Row, int> _shownIndex;
        private int _topRowIndex;
        private Row _focusRow;
        private Column _mainColumn;
        private Column _sortColumn;
        private int _suspendCount;
        private bool _showRootRow = true;

        private Row _editRow;
        private Column _editColumn;
        private CellData _editCellData;
        private Control _editControl;
        private Panel _editHost;
        private string _editStartText;

        private Point _mouseDownPoint;
        private Row _mouseDownRow;
        private Column _resizeColumn;
        private Column _headerClickColumn;
        private string _toolTipText;

        public VirtualTree()
        {
            _columns = new ColumnList(this);
            _rowBindings = new RowBindingList(this);
            _selectedRows = new RowSelectionList(this);
            _defaultBinding.Tree = this;
            _panel = new PanelWidget(this);
            _widgets.Add(_panel);

            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            LineColor = SystemColors.ControlLight;
            SelectBeforeEdit = true;
            SuppressBindingExceptions = true;

            _vScroll.Dock = DockStyle.Right;
            _vScroll.Visible = false;
            _vScroll.ValueChanged += delegate
            {
                _topRowIndex = _vScroll.Value;
                Invalidate();
            };
            Controls.Add(_vScroll);

            RowStyle = new Style();
            RowEvenStyle = new Style(RowStyle, null);
            RowOddStyle = new Style(RowStyle, null);
            RowSelectedStyle = new Style(RowStyle, new StyleDelta { BackColor = SystemColors.Highlight, ForeColor = SystemColors.HighlightText, AlphaBlend = 255 });
            InitializeStyles();
        }

        #region Settings

        public ColumnList Columns
        {
            get { return _columns; }
        }

        public RowBindingList RowBindings
        {
            get { return _rowBindings; }
        }

        public CellEditorList Editors
        {
            get { return _editors; }
        }

        /// <summary>The column that shows the tree structure; the first column when not set.</summary>
        public Column MainColumn
        {
            get { return _mainColumn ?? _columns.FirstOrDefault(); }
            set { _mainColumn = value; Invalidate(); }
        }

        public bool ShowRootRow
        {
            get { return _showRootRow; }
            set { _showRootRow = value; OnRowsChanged(); }
        }

        public LineStyle LineStyle { get; set; }
        public Color LineColor { get; set; }
        public Style RowStyle { get; private set; }
        public Style RowEvenStyle { get; private set; }
        public Style RowOddStyle { get; private set; }
        public Style RowSelectedStyle { get; private set; }

        /// <summary>Typing on a row starts editing its first editable cell.</summary>
        public bool EditOnKeyPress { get; set; }

        /// <summary>Moving to another row with the keyboard while editing edits the same cell there.</summary>
        public bool EditOnKeyboardFocus { get; set; }

        /// <summary>A click only starts an edit on a row that was already selected.</summary>
        public bool SelectBeforeEdit { get; set; }

        /// <summary>Exceptions thrown by bindings are traced and ignored instead of passed on.</summary>
        public bool SuppressBindingExceptions { get; set; }

        public ContextMenuStrip HeaderContextMenu { get; set; }

        /// <summary>The column whose header was last right-clicked.</summary>
        public Column ContextMenuColumn { get; private set; }

        public Column SortColumn
        {
            get { return _sortColumn; }
            set
            {
                _sortColumn = value;
                OnSortColumnChanged(EventArgs.Empty);
            }
        }

        public event EventHandler SortColumnChanged;

        protected virtual void OnSortColumnChanged(EventArgs e)
        {
            SortColumnChanged?.Invoke(this, e);
            Invalidate();
        }

        /// <summary>Sets the default look of the rows; called once from the constructor.</summary>
        protected virtual void InitializeStyles()
        {
            RowStyle.BackColor = SystemColors.Window;
            RowStyle.ForeColor = SystemColors.WindowText;
            RowStyle.Font = Font;
            LineStyle = LineStyle.VerticalAndHorizontal;
        }

        public bool Initializing { get; private set; }

        public void BeginInit()
        {
            Initializing = true;
        }

        public void EndInit()
        {
            Initializing = false;
            OnRowsChanged();
        }

        /// <summary>The tooltip component that shows the cells' tooltips.</summary>
        public ToolTip ToolTipComponent
        {
            get { return _toolTip; }
            set
            {
                if (value == null || value == _toolTip)
                    return;
                _toolTip.Dispose();
                _toolTip = value;
                _toolTipText = null;
            }
        }

        /// <summary>Where the mouse button last went down, in client coordinates.</summary>
        public Point MouseDownLocation
        {
            get { return _mouseDownPoint; }
        }

        public List<Widget> Widgets
        {
            get { return _widgets; }
        }

        #endregion

        #region Data and rows

        /// <summary>The item shown as the root row; a list's elements become its children.</summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                EndEdit(false);
                _dataSource = value;
                _rootRow = value == null ? null : NewRow(value, null, 0);
                _focusRow = null;
                _topRowIndex = 0;
                _selectedRows.Set(Enumerable.Empty<Row>());
                OnRowsChanged();
            }
        }

        public Row RootRow
        {
            get { return _rootRow; }
        }

        /// <summary>The binding of the row's item; null when no binding takes the item.</summary>
        public virtual RowBinding GetBindingForRow(Row row)
        {
            if (row == null)
                return null;
            return GetBindingForItem(row.Item);
        }

        private RowBinding GetBindingForItem(object item)
        {
            if (item == null)
                return null;
            foreach (RowBinding binding in _rowBindings)
            {
                if (binding.BindsTo(item))
                    return binding;
            }
            return null;
        }

        private RowBinding BindingOrDefault(Row row)
        {
            return GetBindingForRow(row) ?? _defaultBinding;
        }

        internal IList LoadChildItems(Row row)
        {
            try
            {
                return BindingOrDefault(row).GetChildrenForRow(row);
            }
            catch (Exception e) when (SuppressBindingExceptions)
            {
                Trace.WriteLine("VirtualTree: children of " + row + ": " + e.Message);
                return null;
            }
        }

        protected virtual Row CreateRow(object item, Row parentRow, int childIndex, int rowIndex)
        {
            return new Row(this, item, parentRow, childIndex, rowIndex);
        }

        internal Row NewRow(object item, Row parentRow, int childIndex)
        {
            return CreateRow(item, parentRow, childIndex, -1);
        }

        /// <summary>Fills the cell data of a cell from the row's binding.</summary>
        protected virtual void OnGetCellData(Row row, Column column, CellData cellData)
        {
            CellBinding cellBinding = BindingOrDefault(row).GetCellBinding(column);
            if (cellBinding != null)
                cellBinding.GetCellData(row, cellData);
            else if (column == MainColumn)
                cellData.Value = row.Item;
        }

        internal CellData GetCellData(Row row, Column column)
        {
            var cellData = new CellData { EvenStyle = RowEvenStyle, OddStyle = RowOddStyle };
            try
            {
                OnGetCellData(row, column, cellData);
            }
            catch (Exception e) when (SuppressBindingExceptions)
            {
                Trace.WriteLine("VirtualTree: cell data of " + row + ": " + e.Message);
            }
            return cellData;
        }

        internal int GetRowHeight(Row row)
        {
            var rowData = new RowData { Height = Math.Max(18, RowStyle.Font.Height + 4) };
            try
            {
                BindingOrDefault(row).GetRowData(row, rowData);
            }
            catch (Exception e) when (SuppressBindingExceptions)
            {
                Trace.WriteLine("VirtualTree: row data of " + row + ": " + e.Message);
            }
            return rowData.Height;
        }

        private void EnsureShownRows()
        {
            if (_shownRows != null)
                return;
            _shownRows = new List<Row>();
            _shownIndex = new Dictionary<Row, int>();
            if (_rootRow != null)
            {
                if (_showRootRow)
                    AddShown(_rootRow);
                else
                    AddShownChildren(_rootRow);
            }
        }

        private void AddShown(Row row)
        {
            _shownIndex[row] = _shownRows.Count;
            _shownRows.Add(row);
            if (row.Expanded)
                AddShownChildren(row);
        }

        private void AddShownChildren(Row row)
        {
            for (int i = 0; i < row.NumChildren; i++)
                AddShown(row.ChildRowByIndex(i));
        }

        internal int GetRowIndex(Row row)
        {
            EnsureShownRows();
            int index;
            return _shownIndex.TryGetValue(row, out index) ? index : -1;
        }

        /// <summary>Nesting depth of the row as drawn (the hidden root row does not count).</summary>
        internal int GetDisplayLevel(Row row)
        {
            return Math.Max(0, row.Level - (_showRootRow ? 0 : 1));
        }

        /// <summary>The row shown at the index, or null.</summary>
        public Row GetRow(int rowIndex)
        {
            EnsureShownRows();
            return (rowIndex >= 0 && rowIndex < _shownRows.Count) ? _shownRows[rowIndex] : null;
        }

        public int LastRowIndex
        {
            get
            {
                EnsureShownRows();
                return _shownRows.Count - 1;
            }
        }

        internal int TopRowIndex
        {
            get { return _topRowIndex; }
        }

        /// <summary>The first row in view.</summary>
        public Row TopRow
        {
            get { return GetRow(_topRowIndex); }
        }

        /// <summary>Index of the last row in view.</summary>
        public int BottomRowIndex
        {
            get { return Math.Min(LastRowIndex, _topRowIndex + Math.Max(1, RowsInView) - 1); }
        }

        private int RowsInView
        {
            get { return Math.Max(0, (ClientSize.Height - HeaderHeight) / Math.Max(1, Math.Max(18, RowStyle.Font.Height + 4))); }
        }

        /// <summary>
        /// The row of the item: found through the bindings' parents when they give them, else by
        /// searching the loaded rows.
        /// </summary>
        public Row FindRow(object item)
        {
            if (_rootRow == null || item == null)
                return null;
            var chain = new List<object>();
            object current = item;
            while (current != null && !Equals(current, _rootRow.Item) && chain.Count < 1000)
            {
                chain.Add(current);
                RowBinding binding = GetBindingForItem(current) ?? _defaultBinding;
                current = binding.GetParentForItem(current);
            }
            Row row = _rootRow;
            for (int i = chain.Count - 1; i >= 0 && row != null; i--)
            {
                int index = row.ChildItems.IndexOf(chain[i]);
                row = index < 0 ? null : row.ChildRowByIndex(index);
            }
            return row ?? SearchRow(_rootRow, item, 0);
        }

        private static Row SearchRow(Row row, object item, int depth)
        {
            if (Equals(row.Item, item))
                return row;
            if (depth > 64)
                return null;
            for (int i = 0; i < row.NumChildren; i++)
            {
                Row found = SearchRow(row.ChildRowByIndex(i), item, depth + 1);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Expands the ancestors of the item's row and scrolls it into view.</summary>
        public void EnsureItemVisible(object item)
        {
            Row row = FindRow(item);
            if (row != null)
                row.EnsureVisible();
        }

        /// <summary>True when the row has the open cell editor.</summary>
        internal bool IsEditing(Row row)
        {
            return _editHost != null && row.Equals(_editRow);
        }

        /// <summary>The shown rows have changed (expansion, children, data source).</summary>
        internal void OnRowsChanged()
        {
            _shownRows = null;
            _shownIndex = null;
            if (_suspendCount > 0 || Initializing)
                return;
            UpdateScrollBar();
            Invalidate();
        }

        internal void OnLayoutChanged()
        {
            Invalidate();
        }

        /// <summary>Redraws the row with fresh cell data.</summary>
        public void UpdateRowData(Row row)
        {
            // The row argument is ignored in this stub: the whole control is repainted, where the
            // library refreshes only that row's data.
            Invalidate();
        }

        /// <summary>Refreshes every row; with reloadChildren the children are asked for again.</summary>
        public void UpdateRows(bool reloadChildren)
        {
            if (_rootRow != null)
                _rootRow.UpdateChildren(reloadChildren, true);
            OnRowsChanged();
        }

        public void SuspendDataUpdate()
        {
            _suspendCount++;
        }

        public void ResumeDataUpdate()
        {
            if (_suspendCount > 0)
                _suspendCount--;
            if (_suspendCount == 0)
                OnRowsChanged();
        }

        #endregion

        #region Selection

        public RowSelectionList SelectedRows
        {
            get { return _selectedRows; }
        }

        /// <summary>The focus row when it is selected, else the first selected row.</summary>
        public Row SelectedRow
        {
            get
            {
                if (_focusRow != null && _selectedRows.Contains(_focusRow))
                    return _focusRow;
                return _selectedRows.Count > 0 ? _selectedRows[0] : null;
            }
            set
            {
                _focusRow = value;
                _selectedRows.Set(value == null ? Enumerable.Empty<Row>() : new[] { value });
                if (value != null)
                    value.EnsureVisible();
            }
        }

        public object SelectedItem
        {
            get { return SelectedRow != null ? SelectedRow.Item : null; }
        }

        /// <summary>The items of the selected rows; setting it selects the rows of the items.</summary>
        public IList SelectedItems
        {
            get { return new ArrayList(_selectedRows.Select(row => row.Item).ToArray()); }
            set
            {
                var rows = new List<Row>();
                if (value != null)
                {
                    foreach (object item in value)
                    {
                        Row row = FindRow(item);
                        if (row != null)
                            rows.Add(row);
                    }
                }
                _selectedRows.Set(rows);
            }
        }

        public Row FocusRow
        {
            get { return _focusRow; }
            set
            {
                _focusRow = value;
                if (value != null)
                    value.EnsureVisible();
                Invalidate();
            }
        }

        public event EventHandler SelectionChanged;

        protected virtual void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void OnSelectionListChanged()
        {
            Invalidate();
            OnSelectionChanged();
        }

        #endregion

        #region Layout and painting

        internal RowWidget NewRowWidget(PanelWidget panelWidget, Row row)
        {
            return CreateRowWidget(panelWidget, row);
        }

        internal CellWidget NewCellWidget(RowWidget rowWidget, Column column)
        {
            return CreateCellWidget(rowWidget, column);
        }

        protected virtual RowWidget CreateRowWidget(PanelWidget panelWidget, Row row)
        {
            return new RowWidget(panelWidget, row);
        }

        protected virtual CellWidget CreateCellWidget(RowWidget rowWidget, Column column)
        {
            return new CellWidget(rowWidget, column);
        }

        /// <summary>The widget of the cell when its row is in view, else null.</summary>
        protected virtual CellWidget GetCellWidget(Row row, Column column)
        {
            foreach (RowWidget rowWidget in _panel.RowWidgets)
            {
                if (rowWidget.Row.Equals(row))
                    return rowWidget.GetCellWidget(column);
            }
            return null;
        }

        private int ContentWidth
        {
            get { return ClientSize.Width - (_vScroll.Visible ? _vScroll.Width : 0); }
        }

        private void LayoutWidgets()
        {
            EnsureShownRows();
            _topRowIndex = Math.Max(0, Math.Min(_topRowIndex, _shownRows.Count - 1));
            _panel.Bounds = new Rectangle(0, HeaderHeight, ContentWidth, Math.Max(0, ClientSize.Height - HeaderHeight));
            _panel.Layout();
        }

        private void UpdateScrollBar()
        {
            EnsureShownRows();
            int page = Math.Max(1, RowsInView);
            bool needed = _shownRows.Count > page;
            _vScroll.Visible = needed;
            if (needed)
            {
                _vScroll.Minimum = 0;
                _vScroll.LargeChange = page;
                _vScroll.SmallChange = 1;
                _vScroll.Maximum = _shownRows.Count - 1;
                _vScroll.Value = Math.Max(0, Math.Min(_topRowIndex, _shownRows.Count - page));
            }
            else
            {
                _topRowIndex = 0;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBar();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintWidgets(e.Graphics, e.ClipRectangle);
        }

        /// <summary>Lays out the rows in view and draws the header, rows and grid lines.</summary>
        protected virtual void PaintWidgets(Graphics graphics, Rectangle clipRectangle)
        {
            LayoutWidgets();
            _panel.OnPaint(graphics);
            PaintLines(graphics);
            PaintHeader(graphics);
            if (_editHost != null)
                PlaceEditor();
        }

        private void PaintLines(Graphics graphics)
        {
            using (var pen = new Pen(LineColor))
            {
                foreach (RowWidget rowWidget in _panel.RowWidgets)
                {
                    if ((LineStyle & LineStyle.Horizontal) != 0)
                        graphics.DrawLine(pen, rowWidget.Bounds.Left, rowWidget.Bounds.Bottom - 1, rowWidget.Bounds.Right, rowWidget.Bounds.Bottom - 1);
                    if ((LineStyle & LineStyle.Vertical) != 0)
                    {
                        foreach (CellWidget cellWidget in rowWidget.CellWidgets)
                            graphics.DrawLine(pen, cellWidget.Bounds.Right - 1, cellWidget.Bounds.Top, cellWidget.Bounds.Right - 1, cellWidget.Bounds.Bottom);
                    }
                }
            }
        }

        private void PaintHeader(Graphics graphics)
        {
            var headerBounds = new Rectangle(0, 0, ContentWidth, HeaderHeight);
            graphics.FillRectangle(SystemBrushes.Control, headerBounds);
            int x = 0;
            foreach (Column column in _columns)
            {
                if (!column.Visible)
                    continue;
                var bounds = new Rectangle(x, 0, column.Width, HeaderHeight);
                string caption = column.Caption ?? string.Empty;
                if (column == _sortColumn && column.SortDirection != ColumnSortDirection.None)
                    caption += column.SortDirection == ColumnSortDirection.Ascending ? " \u25B2" : " \u25BC";
                TextRenderer.DrawText(graphics, caption, Font, Rectangle.Inflate(bounds, -3, 0), SystemColors.ControlText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
                graphics.DrawLine(SystemPens.ControlDark, bounds.Right - 1, 2, bounds.Right - 1, HeaderHeight - 3);
                x += column.Width;
            }
            graphics.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 1, headerBounds.Right, HeaderHeight - 1);
        }

        private Column ColumnAt(int x, out int columnLeft)
        {
            int left = 0;
            foreach (Column column in _columns)
            {
                if (!column.Visible)
                    continue;
                if (x >= left && x < left + column.Width)
                {
                    columnLeft = left;
                    return column;
                }
                left += column.Width;
            }
            columnLeft = left;
            return null;
        }

        private CellWidget CellWidgetAt(Point point)
        {
            foreach (RowWidget rowWidget in _panel.RowWidgets)
            {
                if (!rowWidget.Bounds.Contains(point))
                    continue;
                foreach (CellWidget cellWidget in rowWidget.CellWidgets)
                {
                    if (cellWidget.Bounds.Contains(point))
                        return cellWidget;
                }
            }
            return null;
        }

        private RowWidget RowWidgetAt(Point point)
        {
            return _panel.RowWidgets.FirstOrDefault(rowWidget => rowWidget.Bounds.Contains(point));
        }

        internal void ScrollIntoView(Row row)
        {
            int index = GetRowIndex(row);
            if (index < 0)
                return;
            int page = Math.Max(1, RowsInView);
            if (index < _topRowIndex)
                _topRowIndex = index;
            else if (index >= _topRowIndex + page)
                _topRowIndex = index - page + 1;
            UpdateScrollBar();
            Invalidate();
        }

        /// <summary>Sizes the column to its widest text among the caption and the rows in view.</summary>
        public void SetBestFitWidth(Column column)
        {
            using (Graphics graphics = CreateGraphics())
            {
                LayoutWidgets();
                int width = TextRenderer.MeasureText(graphics, column.Caption ?? string.Empty, Font).Width + 12;
                foreach (RowWidget rowWidget in _panel.RowWidgets)
                {
                    CellWidget cellWidget = rowWidget.GetCellWidget(column);
                    if (cellWidget == null)
                        continue;
                    int extra = column == MainColumn ? (GetDisplayLevel(rowWidget.Row) + 1) * CellWidget.Indent + 18 : 0;
                    width = Math.Max(width, TextRenderer.MeasureText(graphics, cellWidget.CellData.GetText(), RowStyle.Font).Width + extra + 8);
                }
                if (column.MaxAutoSizeWidth > 0)
                    width = Math.Min(width, column.MaxAutoSizeWidth);
                column.Width = width;
            }
            Invalidate();
        }

        public void SetBestFitWidthAllColumns()
        {
            foreach (Column column in _columns.ToList())
                SetBestFitWidth(column);
        }

        /// <summary>Shows a small form to choose which columns are shown.</summary>
        public void ShowColumnCustomizeForm()
        {
            using (var form = new Form())
            using (var list = new CheckedListBox())
            {
                form.Text = "Columns";
                form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Size = new Size(220, 260);
                list.Dock = DockStyle.Fill;
                list.CheckOnClick = true;
                foreach (Column column in _columns)
                    list.Items.Add(column, column.Visible);
                list.ItemCheck += (sender, e) =>
                {
                    ((Column)list.Items[e.Index]).Visible = e.NewValue == CheckState.Checked;
                    Invalidate();
                };
                form.Controls.Add(list);
                form.ShowDialog(this);
            }
        }

        #endregion

        #region Editing

        internal void BeginEdit(CellWidget cellWidget)
        {
            if (_editHost != null)
                CompleteEdit();
            CellData cellData = cellWidget.CellData;
            if (cellData.Editor == null || cellData.Editor.Control == null)
                return;
            Control control = cellData.Editor.Control;
            bool newControl = _initializedControls.Add(control);
            if (newControl)
            {
                control.KeyDown += EditorControl_KeyDown;
                control.Leave += EditorControl_Leave;
            }
            _editRow = cellWidget.Row;
            _editColumn = cellWidget.Column;
            _editCellData = cellData;
            _editControl = control;
            _editHost = new Panel { Bounds = cellWidget.Bounds };
            if (control.Parent != null)
                control.Parent.Controls.Remove(control);
            control.Dock = DockStyle.Fill;
            _editHost.Controls.Add(control);
            Controls.Add(_editHost);
            _editHost.BringToFront();
            cellData.Editor.OnInitializeControl(new CellEditorInitializeEventArgs(control, newControl));
            _editStartText = cellData.GetText();
            SetControlValue(control, cellData.Value, _editStartText);
            control.Focus();
        }

        private void PlaceEditor()
        {
            CellWidget cellWidget = GetCellWidget(_editRow, _editColumn);
            if (cellWidget == null)
                _editHost.Visible = false;
            else
            {
                _editHost.Bounds = cellWidget.Bounds;
                _editHost.Visible = true;
            }
        }

        private static PropertyInfo ValueProperty(Control control)
        {
            PropertyInfo property = control.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
            return (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0) ? property : null;
        }

        /// <summary>Puts the cell's value in the control: its Value property when it has one, else its text.</summary>
        private static void SetControlValue(Control control, object value, string text)
        {
            PropertyInfo property = ValueProperty(control);
            if (property != null && (value == null || property.PropertyType.IsInstanceOfType(value)))
                property.SetValue(control, value, null);
            else
                control.Text = text;
            var textBox = control as TextBoxBase;
            if (textBox != null)
                textBox.SelectAll();
        }

        private void EditorControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender != _editControl)
                return;
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = e.SuppressKeyPress = true;
                CompleteEdit();
                Focus();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = e.SuppressKeyPress = true;
                CellWidget cellWidget = GetCellWidget(_editRow, _editColumn);
                if (cellWidget != null)
                    cellWidget.AbandonEdit();
                else
                    EndEdit(false);
                Focus();
            }
        }

        private void EditorControl_Leave(object sender, EventArgs e)
        {
            if (sender == _editControl && IsHandleCreated)
                BeginInvoke(new Action(() => { if (_editControl == sender) CompleteEdit(); }));
        }

        /// <summary>
        /// Stores the value of the open editor through the cell's binding and closes the editor.
        /// Returns false when the typed text could not be turned into a value.
        /// </summary>
        public virtual bool CompleteEdit()
        {
            if (_editHost == null)
                return true;
            Row row = _editRow;
            Column column = _editColumn;
            CellData cellData = _editCellData;
            Control control = _editControl;
            object oldValue = cellData.Value;
            object newValue;
            bool store = true;
            try
            {
                PropertyInfo property = ValueProperty(control);
                if (property != null)
                    newValue = property.GetValue(control, null);
                else
                {
                    store = control.Text != _editStartText;
                    newValue = store ? cellData.ParseText(control.Text, oldValue) : oldValue;
                }
            }
            catch (Exception e)
            {
                EndEdit(false);
                // The editor's value property throws through reflection: its own error is the inner one.
                MessageBox.Show(this, (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message, Text);
                return false;
            }
            EndEdit(false);
            if (store)
            {
                CellBinding cellBinding = BindingOrDefault(row).GetCellBinding(column);
                if (cellBinding != null)
                    cellBinding.SetValue(row, oldValue, newValue);
            }
            UpdateRowData(row);
            return true;
        }

        /// <summary>Closes the open editor; with store the value is first stored.</summary>
        internal void EndEdit(bool store)
        {
            if (_editHost == null)
                return;
            if (store)
            {
                CompleteEdit();
                return;
            }
            Panel host = _editHost;
            _editHost = null;
            _editControl.Dock = DockStyle.None;
            host.Controls.Remove(_editControl);
            Controls.Remove(host);
            host.Dispose();
            _editControl = null;
            _editRow = null;
            _editColumn = null;
            _editCellData = null;
            Invalidate();
        }

        private bool StartEditInRow(Row row, Column preferred)
        {
            if (row == null)
                return false;
            ScrollIntoView(row);
            LayoutWidgets();
            var order = new List<Column>();
            if (preferred != null)
                order.Add(preferred);
            order.AddRange(_columns.Where(column => column.Visible && column != MainColumn));
            order.Add(MainColumn);
            foreach (Column column in order)
            {
                CellWidget cellWidget = GetCellWidget(row, column);
                if (cellWidget != null && cellWidget.EditorControl != null)
                {
                    cellWidget.StartEdit();
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Mouse and keyboard

        /// <summary>Selects the clicked row and starts editing the cell when its editor allows.</summary>
        protected virtual void OnCellMouseDown(CellWidget sender, MouseEventArgs e)
        {
            Row row = sender.Row;
            bool wasOnlySelected = row.Selected && _selectedRows.Count == 1;
            if ((ModifierKeys & Keys.Control) != 0)
            {
                row.Selected = !row.Selected;
                _focusRow = row;
            }
            else if ((ModifierKeys & Keys.Shift) != 0 && _focusRow != null)
            {
                int from = Math.Min(_focusRow.RowIndex, row.RowIndex);
                int to = Math.Max(_focusRow.RowIndex, row.RowIndex);
                var rows = new List<Row>();
                for (int i = from; i <= to; i++)
                    rows.Add(GetRow(i));
                _selectedRows.Set(rows);
            }
            else if (!(e.Button == MouseButtons.Right && row.Selected))
            {
                if (!(row.Selected && e.Button == MouseButtons.Left && _selectedRows.Count > 1))
                    SelectedRow = row;
                _focusRow = row;
            }
            if (e.Button == MouseButtons.Left && ModifierKeys == Keys.None && sender.EditorControl != null &&
                (!SelectBeforeEdit || wasOnlySelected))
            {
                sender.StartEdit();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_editHost != null && !_editHost.Bounds.Contains(e.Location))
                CompleteEdit();
            if (!Focused && (_editHost == null))
                Focus();
            _mouseDownPoint = e.Location;
            _mouseDownRow = null;
            _headerClickColumn = null;
            LayoutWidgets();
            if (e.Y < HeaderHeight)
            {
                int left;
                Column column = ColumnAt(e.X, out left);
                if (e.Button == MouseButtons.Right)
                {
                    ContextMenuColumn = column;
                    if (HeaderContextMenu != null)
                        HeaderContextMenu.Show(this, e.Location);
                }
                else if (e.Button == MouseButtons.Left && column != null)
                {
                    if (column.Resizable && e.X >= left + column.Width - 4)
                        _resizeColumn = column;
                    else
                        _headerClickColumn = column;
                }
                return;
            }
            CellWidget cellWidget = CellWidgetAt(e.Location);
            if (cellWidget == null)
                return;
            if (cellWidget.HasExpansionGlyph && Rectangle.Inflate(cellWidget.GlyphBounds, 3, 3).Contains(e.Location))
            {
                cellWidget.Row.Expanded = !cellWidget.Row.Expanded;
                return;
            }
            _mouseDownRow = cellWidget.Row;
            OnCellMouseDown(cellWidget, e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_resizeColumn != null)
            {
                int x = 0;
                foreach (Column column in _columns)
                {
                    if (column == _resizeColumn)
                        break;
                    if (column.Visible)
                        x += column.Width;
                }
                _resizeColumn.Width = Math.Max(8, e.X - x);
                Invalidate();
                return;
            }
            if (e.Button == MouseButtons.Left && _mouseDownRow != null && _editHost == null)
            {
                Size drag = SystemInformation.DragSize;
                if (Math.Abs(e.X - _mouseDownPoint.X) > drag.Width || Math.Abs(e.Y - _mouseDownPoint.Y) > drag.Height)
                {
                    Row row = _mouseDownRow;
                    _mouseDownRow = null;
                    if (AllowRowDrag(row))
                    {
                        Row[] rows = row.Selected ? _selectedRows.ToArray() : new[] { row };
                        var data = new DataObject();
                        data.SetData(typeof(Row[]), rows);
                        DoDragDrop(data, DragDropEffects.Move | DragDropEffects.Copy);
                    }
                }
                return;
            }
            CellWidget cellWidget = e.Y >= HeaderHeight ? CellWidgetAt(e.Location) : null;
            string text = cellWidget != null ? cellWidget.ToolTipText : null;
            if (text != _toolTipText)
            {
                _toolTipText = text;
                _toolTip.SetToolTip(this, text);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_resizeColumn != null)
            {
                _resizeColumn = null;
                return;
            }
            if (_headerClickColumn != null && e.Y < HeaderHeight)
            {
                int left;
                Column column = ColumnAt(e.X, out left);
                if (column == _headerClickColumn && column.Sortable)
                {
                    column.SortDirection = (column == _sortColumn && column.SortDirection == ColumnSortDirection.Ascending)
                        ? ColumnSortDirection.Descending
                        : ColumnSortDirection.Ascending;
                    SortColumn = column;
                }
            }
            _headerClickColumn = null;
            _mouseDownRow = null;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!_vScroll.Visible)
                return;
            int value = _vScroll.Value - Math.Sign(e.Delta) * 3;
            _vScroll.Value = Math.Max(0, Math.Min(value, _vScroll.Maximum - _vScroll.LargeChange + 1));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            Row row = _focusRow ?? SelectedRow;
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    int index = row == null ? 0 : row.RowIndex + (e.KeyCode == Keys.Up ? -1 : 1);
                    Row next = GetRow(index);
                    if (next != null)
                    {
                        Column editColumn = _editColumn;
                        EndEdit(true);
                        SelectedRow = next;
                        if (EditOnKeyboardFocus && editColumn != null)
                            StartEditInRow(next, editColumn);
                    }
                    e.Handled = true;
                    break;
                case Keys.Left:
                    if (row != null)
                    {
                        if (row.Expanded && row.NumChildren > 0)
                            row.Collapse();
                        else if (row.ParentRow != null && row.ParentRow.RowIndex >= 0)
                            SelectedRow = row.ParentRow;
                    }
                    e.Handled = true;
                    break;
                case Keys.Right:
                    if (row != null)
                        row.Expand();
                    e.Handled = true;
                    break;
                case Keys.F2:
                    StartEditInRow(row, null);
                    e.Handled = true;
                    break;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || !EditOnKeyPress || char.IsControl(e.KeyChar) || _editHost != null)
                return;
            if (StartEditInRow(_focusRow ?? SelectedRow, null) && _editControl is TextBoxBase)
            {
                var textBox = (TextBoxBase)_editControl;
                textBox.Text = e.KeyChar.ToString();
                textBox.SelectionStart = textBox.Text.Length;
                e.Handled = true;
            }
        }

        #endregion

        #region Drag and drop

        /// <summary>Whether the row may be dragged; by its binding.</summary>
        protected virtual bool AllowRowDrag(Row row)
        {
            return BindingOrDefault(row).AllowDrag;
        }

        /// <summary>Where dragged rows may land on the row; by its binding.</summary>
        protected virtual RowDropLocation AllowedRowDropLocations(Row row, IDataObject data)
        {
            if (!data.GetDataPresent(typeof(Row[])))
                return RowDropLocation.None;
            RowBinding binding = BindingOrDefault(row);
            RowDropLocation locations = RowDropLocation.None;
            if (binding.AllowDropAboveRow)
                locations |= RowDropLocation.Above;
            if (binding.AllowDropBelowRow)
                locations |= RowDropLocation.Below;
            if (binding.AllowDropOnRow)
                locations |= RowDropLocation.OnParent;
            return locations;
        }

        /// <summary>The effect of a drop: a move of dragged rows (copy with Ctrl), else none.</summary>
        protected virtual DragDropEffects RowDropEffect(Row row, RowDropLocation dropLocation, IDataObject data)
        {
            if (dropLocation == RowDropLocation.None || !data.GetDataPresent(typeof(Row[])))
                return DragDropEffects.None;
            return (ModifierKeys & Keys.Control) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
        }

        /// <summary>Called when data is dropped on a row; the base changes nothing.</summary>
        protected virtual void OnRowDrop(Row row, RowDropLocation dropLocation, IDataObject data, DragDropEffects dropEffect)
        {
        }

        private RowDropLocation GetDropLocation(Point clientPoint, IDataObject data, out Row row)
        {
            LayoutWidgets();
            RowWidget rowWidget = RowWidgetAt(clientPoint);
            row = rowWidget != null ? rowWidget.Row : null;
            if (row == null)
                return RowDropLocation.None;
            RowDropLocation allowed = AllowedRowDropLocations(row, data);
            Rectangle bounds = rowWidget.Bounds;
            int offset = clientPoint.Y - bounds.Top;
            RowDropLocation wanted = offset < bounds.Height / 4 ? RowDropLocation.Above
                : offset >= bounds.Height * 3 / 4 ? RowDropLocation.Below
                : RowDropLocation.OnParent;
            if ((allowed & wanted) != 0)
                return wanted;
            if ((allowed & RowDropLocation.OnParent) != 0)
                return RowDropLocation.OnParent;
            bool upperHalf = offset < bounds.Height / 2;
            if ((allowed & RowDropLocation.Above) != 0 && (upperHalf || (allowed & RowDropLocation.Below) == 0))
                return RowDropLocation.Above;
            if ((allowed & RowDropLocation.Below) != 0)
                return RowDropLocation.Below;
            return RowDropLocation.None;
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            if (drgevent.Data.GetDataPresent(typeof(Row[])))
                drgevent.Effect = drgevent.AllowedEffect & (DragDropEffects.Move | DragDropEffects.Copy);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            Row row;
            RowDropLocation location = GetDropLocation(PointToClient(new Point(drgevent.X, drgevent.Y)), drgevent.Data, out row);
            drgevent.Effect = row == null ? DragDropEffects.None : RowDropEffect(row, location, drgevent.Data) & drgevent.AllowedEffect;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            Row row;
            RowDropLocation location = GetDropLocation(PointToClient(new Point(drgevent.X, drgevent.Y)), drgevent.Data, out row);
            if (row == null || location == RowDropLocation.None)
                return;
            DragDropEffects effect = RowDropEffect(row, location, drgevent.Data) & drgevent.AllowedEffect;
            if (effect != DragDropEffects.None)
                OnRowDrop(row, location, drgevent.Data, effect);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EndEdit(false);
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
