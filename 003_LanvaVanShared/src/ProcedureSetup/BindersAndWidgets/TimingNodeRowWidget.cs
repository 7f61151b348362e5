/*
 * Paints a row as a plain background framed by thin lines along its top and bottom edges, drawn
 * with the shared teal-green brush.
 */
namespace LanvaVan.Shared.ProcedureSetup.BindersAndWidgets
{
    using Infralution.Controls.VirtualTree;
    using System.Drawing;

    internal class TimingNodeRowWidget : RowWidget
    {
        private static SolidBrush _vaBlue = new SolidBrush(Color.FromArgb(20, 118, 198));
        private static readonly SolidBrush _velvivelGreen = new SolidBrush(Color.FromArgb(24, 139, 156));

        public TimingNodeRowWidget(PanelWidget panelWidget, Row row)
              : base(panelWidget, row)
        { }

        protected override void PaintBackground(Graphics graphics, Infralution.Controls.Style style, bool printing)
        {
            base.PaintBackground(graphics, style, printing);
            using (Pen pen = new Pen(_velvivelGreen, 1))
            {
                graphics.DrawLine(pen, new Point(this.Bounds.Left, this.Bounds.Top), new Point(this.Bounds.Right, this.Bounds.Top));
                // The bottom line is drawn at Bottom - 1 so it falls inside the row's bounds.
                graphics.DrawLine(pen, new Point(this.Bounds.Left, this.Bounds.Bottom - 1), new Point(this.Bounds.Right, this.Bounds.Bottom - 1));
            }
        }

        public override void OnPaint(Graphics graphics)
        {
            // Only the background is painted, always with the unselected style, so selection never
            // changes how this row looks and no cell content is drawn.
            PaintBackground(graphics, this.GetUnselectedStyle(), false);
        }
    }
}
