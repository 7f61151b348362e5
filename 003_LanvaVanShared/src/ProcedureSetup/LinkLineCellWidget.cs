/*
 * Draws the connector lines that tie rows together. Each list in
 * ProcedureSetupControl.ConnectedRows gets its own vertical lane, LinkWidth pixels wide, in list
 * order. Member rows get a short horizontal stub, and every row inside the span gets a vertical
 * segment. When any row of a group is selected, that group's lines are drawn darker and doubled.
 */
namespace LanvaVan.Shared.ProcedureSetup
{
    using Infralution.Controls.VirtualTree;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    internal class LinkLineCellWidget : CellWidget
    {
        public LinkLineCellWidget(RowWidget rowWidget, Column column)
            : base(rowWidget, column)
        { }

        private ProcedureSetupControl ProcedureSetupControl
        {
            get { return this.Tree as ProcedureSetupControl; }
        }

        /// <summary>
        /// Each group's lane is 10 px wide, and its vertical line runs through the lane's middle, 5
        /// px in.
        /// </summary>
        public static int LinkWidth
        {
            get { return 10; }
        }

        public static int LinkHalfWidth
        {
            get { return LinkWidth / 2; }
        }

        protected override void PaintForeground(Graphics graphics, Infralution.Controls.Style style, bool printing)
        {
            base.PaintForeground(graphics, style, printing);

            Region clip = graphics.Clip;
            // Drawing is clipped to this cell and the previous clip is restored at the end, so
            // lanes beyond the cell width are cut off.
            graphics.SetClip(this.Bounds, System.Drawing.Drawing2D.CombineMode.Replace);

            int i = 0;
            foreach (List<Row> linkedRows in this.ProcedureSetupControl.ConnectedRows.Values)
            {
                // check if one of the rows is selected => darker color
                bool oneRowIsSelected = false;
                foreach (Row linkedRow in linkedRows)
                {
                    if (linkedRow.Selected)
                    {
                        oneRowIsSelected = true;
                    }
                }
                bool doubleLineWidth = !printing && oneRowIsSelected;
                Pen pen = (printing || oneRowIsSelected) ? new Pen(System.Drawing.SystemColors.ControlText) : new Pen(System.Drawing.SystemColors.GrayText);

                if (linkedRows.Contains(this.Row))
                {
                    // The stub runs from the lane's left edge to its centre at the row's
                    // mid-height; for lane i=2 it goes from X+20 to X+25.
                    Point p1 = new Point(this.Bounds.Location.X + i * LinkWidth, this.Bounds.Location.Y + this.Bounds.Size.Height / 2);
                    Point p2 = new Point(p1.X + LinkHalfWidth, p1.Y);
                    graphics.DrawLine(pen, p1, p2);

                    if(doubleLineWidth)
                    {
                        p1.Y += 1;
                        p2.Y += 1;
                        graphics.DrawLine(pen, p1, p2);
                    }
                }
                // The first and last entries are treated as the top and bottom of the span, so
                // each list must be in row order. Rows whose ancestors are collapsed get no
                // vertical segment.
                if (linkedRows.Count > 1 && this.Row.AncestorsExpanded && this.Row.RowIndex >= linkedRows[0].RowIndex && this.Row.RowIndex <= linkedRows[linkedRows.Count-1].RowIndex)
                {
                    int y1 = this.Bounds.Location.Y;
                    int y2 = y1 + this.Bounds.Size.Height;
                    // The segment starts at mid-height in the first row and stops at mid-height in
                    // the last, so it meets their stubs.
                    if (linkedRows[0].Equals(this.Row))
                    {
                        y1 += this.Bounds.Size.Height / 2;
                    }
                    else if(linkedRows[linkedRows.Count - 1].Equals(this.Row) && linkedRows.Count > 1)
                    {
                        y2 -= this.Bounds.Size.Height / 2;
                    }

                    Point p1 = new Point(this.Bounds.Location.X + i * LinkWidth + LinkHalfWidth, y1);
                    Point p2 = new Point(p1.X, y2);
                    graphics.DrawLine(pen, p1, p2);

                    if (doubleLineWidth)
                    {
                        p1.X -= 1;
                        p2.X -= 1;
                        graphics.DrawLine(pen, p1, p2);
                    }
                }
                i++;
            }

            graphics.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
        }
    }
}
