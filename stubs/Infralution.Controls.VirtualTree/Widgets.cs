// Stand-in for the Infralution VirtualTree grid control: the widgets that lay out and draw the
// rows and cells on screen (panel, row and cell widgets), written from what the callers use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>A rectangle of the tree that draws itself.</summary>
    public abstract class Widget
    {
        private readonly VirtualTree _tree;

        protected Widget(VirtualTree tree)
        {
            _tree = tree;
        }

        public VirtualTree Tree
        {
            get { return _tree; }
        }

        /// <summary>Place of the widget in the tree's client area.</summary>
        public Rectangle Bounds { get; internal set; }

        /// <summary>Asks the tree to redraw the widget.</summary>
        public void Invalidate()
        {
            _tree.Invalidate(Bounds);
        }

        public virtual void OnPaint(Graphics graphics)
        {
        }
    }

    /// <summary>The area below the column headers that holds the rows in view.</summary>
    public class PanelWidget : Widget
    {
        private readonly List<RowWidget> _rowWidgets = new List<RowWidget>();

        public PanelWidget(VirtualTree tree)
            : base(tree)
        {
        }

        /// <summary>The widgets of the rows now in view, top to bottom.</summary>
        public List<RowWidget> RowWidgets
        {
            get { return _rowWidgets; }
        }

        /// <summary>Makes the row widgets for the rows that fit in the panel.</summary>
        internal void Layout()
        {
            _rowWidgets.Clear();
            int y = Bounds.Top;
            int index = Tree.TopRowIndex;
            while (y < Bounds.Bottom)
            {
                Row row = Tree.GetRow(index++);
                if (row == null)
                    break;
                RowWidget rowWidget = Tree.NewRowWidget(this, row);
                int height = Tree.GetRowHeight(row);
                rowWidget.Bounds = new Rectangle(Bounds.Left, y, Bounds.Width, height);
                rowWidget.Layout();
                _rowWidgets.Add(rowWidget);
                y += height;
            }
        }

        public override void OnPaint(Graphics graphics)
        {
            foreach (RowWidget rowWidget in _rowWidgets)
            {
                if (rowWidget.Bounds.IntersectsWith(Rectangle.Round(graphics.ClipBounds)))
                    rowWidget.OnPaint(graphics);
            }
        }
    }

    /// <summary>One row in view: its background and a cell widget per column.</summary>
    public class RowWidget : Widget
    {
        private readonly PanelWidget _panelWidget;
        private readonly Row _row;
        private readonly List<CellWidget> _cellWidgets = new List<CellWidget>();

        public RowWidget(PanelWidget panelWidget, Row row)
            : base(panelWidget.Tree)
        {
            _panelWidget = panelWidget;
            _row = row;
        }

        public PanelWidget PanelWidget
        {
            get { return _panelWidget; }
        }

        public Row Row
        {
            get { return _row; }
        }

        internal List<CellWidget> CellWidgets
        {
            get { return _cellWidgets; }
        }

        /// <summary>The cell widget of the column, or null when the column is not shown.</summary>
        public CellWidget GetCellWidget(Column column)
        {
            foreach (CellWidget cellWidget in _cellWidgets)
            {
                if (cellWidget.Column == column)
                    return cellWidget;
            }
            return null;
        }

        internal void Layout()
        {
            _cellWidgets.Clear();
            int x = Bounds.Left;
            foreach (Column column in Tree.Columns)
            {
                if (!column.Visible)
                    continue;
                CellWidget cellWidget = Tree.NewCellWidget(this, column);
                cellWidget.Bounds = new Rectangle(x, Bounds.Top, column.Width, Bounds.Height);
                cellWidget.UpdateData();
                _cellWidgets.Add(cellWidget);
                x += column.Width;
            }
        }

        /// <summary>The even or odd row style, by the row's index.</summary>
        public Style GetUnselectedStyle()
        {
            return (_row.RowIndex % 2 == 0) ? Tree.RowEvenStyle : Tree.RowOddStyle;
        }

        internal Style GetStyle()
        {
            return _row.Selected ? Tree.RowSelectedStyle : GetUnselectedStyle();
        }

        protected virtual void PaintBackground(Graphics graphics, Style style, bool printing)
        {
            using (var brush = new SolidBrush(style.BlendedBackColor))
                graphics.FillRectangle(brush, Bounds);
        }

        public override void OnPaint(Graphics graphics)
        {
            Style style = GetStyle();
            PaintBackground(graphics, style, false);
            foreach (CellWidget cellWidget in _cellWidgets)
                cellWidget.Paint(graphics, style);
        }
    }

    /// <summary>One cell in view: draws the cell data and starts and ends its edit.</summary>
    public class CellWidget : Widget
    {
        internal const int Indent = 16;
        private readonly RowWidget _rowWidget;
        private readonly Column _column;
        private CellData _cellData;

        public CellWidget(RowWidget rowWidget, Column column)
            : base(rowWidget.Tree)
        {
            _rowWidget = rowWidget;
            _column = column;
        }

        public RowWidget RowWidget
        {
            get { return _rowWidget; }
        }

        public Column Column
        {
            get { return _column; }
        }

        public Row Row
        {
            get { return _rowWidget.Row; }
        }

        /// <summary>The data of the cell, as the bindings gave it at the last update.</summary>
        public CellData CellData
        {
            get
            {
                if (_cellData == null)
                    UpdateData();
                return _cellData;
            }
        }

        /// <summary>The control of the cell's editor, or null for a read-only cell.</summary>
        public Control EditorControl
        {
            get { return CellData.Editor != null ? CellData.Editor.Control : null; }
        }

        /// <summary>Asks the bindings for the cell data again.</summary>
        public void UpdateData()
        {
            _cellData = Tree.GetCellData(Row, _column);
        }

        /// <summary>True when this is the tree column and the row has children to show.</summary>
        internal bool HasExpansionGlyph
        {
            get { return _column == Tree.MainColumn && Row.NumChildren > 0 && !(Row.IsTopRow && !Tree.ShowRootRow); }
        }

        /// <summary>The square of the expand/collapse mark in the tree column.</summary>
        internal Rectangle GlyphBounds
        {
            get
            {
                int x = Bounds.Left + Tree.GetDisplayLevel(Row) * Indent;
                return new Rectangle(x + 3, Bounds.Top + (Bounds.Height - 9) / 2, 9, 9);
            }
        }

        private Icon RowIcon
        {
            get
            {
                if (_column != Tree.MainColumn)
                    return null;
                RowBinding binding = Tree.GetBindingForRow(Row);
                return binding != null ? binding.Icon : null;
            }
        }

        /// <summary>The area the text is drawn in: the cell, less indent and icon in the tree column.</summary>
        protected virtual Rectangle GetTextBounds(Style style)
        {
            Rectangle bounds = Bounds;
            int left = 2;
            if (_column == Tree.MainColumn)
            {
                left += Tree.GetDisplayLevel(Row) * Indent + Indent;
                if (RowIcon != null)
                    left += 18;
            }
            bounds.X += left;
            bounds.Width = Math.Max(0, bounds.Width - left - 2);
            return bounds;
        }

        protected virtual void PaintBackground(Graphics graphics, Style rowStyle, Style cellStyle, bool printing)
        {
            if (cellStyle != null && cellStyle.BlendedBackColor != rowStyle.BlendedBackColor)
            {
                using (var brush = new SolidBrush(cellStyle.BlendedBackColor))
                    graphics.FillRectangle(brush, Bounds);
            }
        }

        protected virtual void PaintForeground(Graphics graphics, Style style, bool printing)
        {
            if (HasExpansionGlyph)
            {
                Rectangle glyph = GlyphBounds;
                graphics.FillRectangle(SystemBrushes.Window, glyph);
                graphics.DrawRectangle(SystemPens.GrayText, glyph);
                int midY = glyph.Top + glyph.Height / 2;
                graphics.DrawLine(SystemPens.WindowText, glyph.Left + 2, midY, glyph.Right - 2, midY);
                if (!Row.Expanded)
                {
                    int midX = glyph.Left + glyph.Width / 2;
                    graphics.DrawLine(SystemPens.WindowText, midX, glyph.Top + 2, midX, glyph.Bottom - 2);
                }
            }
            Icon icon = RowIcon;
            if (icon != null)
            {
                int x = Bounds.Left + Tree.GetDisplayLevel(Row) * Indent + Indent + 2;
                graphics.DrawIcon(icon, new Rectangle(x, Bounds.Top + (Bounds.Height - 16) / 2, 16, 16));
            }
            string text = CellData.GetText();
            if (!string.IsNullOrEmpty(text))
            {
                TextRenderer.DrawText(graphics, text, style.Font, GetTextBounds(style), style.ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            }
        }

        /// <summary>The tooltip of the cell: its own, or the text when it does not fit or is always shown.</summary>
        protected virtual string GetToolTipText()
        {
            if (!string.IsNullOrEmpty(CellData.ToolTip))
                return CellData.ToolTip;
            if (CellData.AlwaysDisplayToolTip)
                return CellData.GetText();
            return null;
        }

        internal string ToolTipText
        {
            get { return GetToolTipText(); }
        }

        internal void Paint(Graphics graphics, Style rowStyle)
        {
            Style cellStyle = Row.Selected
                ? Tree.RowSelectedStyle
                : ((Row.RowIndex % 2 == 0) ? CellData.EvenStyle : CellData.OddStyle) ?? rowStyle;
            PaintBackground(graphics, rowStyle, cellStyle, false);
            PaintForeground(graphics, cellStyle, false);
        }

        /// <summary>Places the cell's editor control over the cell.</summary>
        public virtual void StartEdit()
        {
            Tree.BeginEdit(this);
        }

        /// <summary>Removes the editor control without storing its value.</summary>
        public virtual void AbandonEdit()
        {
            Tree.EndEdit(false);
        }
    }
}
