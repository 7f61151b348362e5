/*
 * Draws the header cell of a procedure row from the HeaderData that ItemNodeCellBindingHeader puts
 * in CellData.Value. Expanded rows use their own validation results and collapsed rows use the
 * combined ones. The tooltip lists up to three distinct "level - message" lines plus a count of
 * the rest. Painting adds one error or warning icon and a vertical timing bar at the left edge.
 */
namespace LanvaVan.Shared.ProcedureSetup.BindersAndWidgets
{
    using LanvaVan.Utils.Sequencer;
    using Infralution.Controls.VirtualTree;
    using System;
    using System.Drawing;
    using System.Linq;

    internal class HeaderCellWidget : CellWidget
    {
        private static SolidBrush _vaBlue = new SolidBrush(Color.FromArgb(20, 118, 198));
        private static readonly SolidBrush _velvivelGreen = new SolidBrush(Color.FromArgb(24, 139, 156));
        private static SolidBrush _background = new SolidBrush(Color.FromArgb(170, Color.WhiteSmoke));
        
        public HeaderCellWidget(RowWidget rowWidget, Column column)
            : base(rowWidget, column)
        { }

        protected override string GetToolTipText()
        {
            // Expanded rows report their own Validation, and collapsed rows report
            // CombinedValidation.
            var value = this.CellData.Value as ItemNodeCellBindingHeader.HeaderData;
            if (value != null)
            {
                var results = (this.Row.Expanded) ? value.Validation : value.CombinedValidation;

                if (results.Any())
                {
                    // Any level other than Error is labelled Warning. Entries are sorted by Level
                    // descending, and then duplicates with identical text are dropped.
                    var orderedResults =
                        from result in results
                        select new
                        {
                            result,
                            level = (result.Level == ResultInfo.ResultLevel.Error) ? LanvaVan.Shared.Properties.Resources.Error : LanvaVan.Shared.Properties.Resources.Warning
                        } into c
                        orderby c.result.Level descending
                        select string.Format("{0} - {1}", c.level, c.result.Message);

                    // test distinct as otherwise double entries appear if the same value or command is on several layers
                    orderedResults = orderedResults.Distinct();

                    // only take first X results
                    const int DefaultCount = 3;

                    // Only the first three messages are shown, each word-wrapped at 50 characters
                    // and separated by a blank line.
                    string allMessages = string.Join(Environment.NewLine + Environment.NewLine, orderedResults.Take(DefaultCount).Select(message => LanvaVan.Utils.EcoConvert.WordWrap(message, 50)));

                    // This counts distinct messages, so with five distinct entries three are shown
                    // and the resource line reports 2 more.
                    var restCount = orderedResults.Count() - DefaultCount;
                    if(restCount > 0)
                    {
                        allMessages += (Environment.NewLine + Environment.NewLine + string.Format(LanvaVan.Shared.Properties.Resources.AndMore,restCount));
                    }

                    return allMessages;
                }
            }

            // When there is no header data or no results, the method returns null.
            return null;
        }

        protected override void PaintForeground(Graphics graphics, Infralution.Controls.Style style, bool printing)
        {
            base.PaintForeground(graphics, style, printing);

            var value = this.CellData.Value as ItemNodeCellBindingHeader.HeaderData;
            if (value != null)
            {
                var results = (this.Row.Expanded) ? value.Validation : value.CombinedValidation;

                // Error takes precedence over warning, and only one icon is drawn: 16x16, 5 px
                // from the left and 1 px from the top of the cell.
                if (results.Any(result => result.Level == ResultInfo.ResultLevel.Error))
                {
                    Icon icon = new Icon(LanvaVan.Shared.Properties.Resources.notOK16_32, 16, 16);
                    Rectangle rectangleIcon = new Rectangle(this.Bounds.X + 5, this.Bounds.Y + 1, 16, 16);
                    graphics.DrawIcon(icon, rectangleIcon);
                }
                else if (results.Any(result => result.Level == ResultInfo.ResultLevel.Warning))
                {
                    Icon icon = new Icon(LanvaVan.Shared.Properties.Resources.warning16_32, 16, 16);
                    Rectangle rectangleIcon = new Rectangle(this.Bounds.X + 5, this.Bounds.Y + 1, 16, 16);
                    graphics.DrawIcon(icon, rectangleIcon);
                }

                // TIMING INFORMATION
                var timing = ((this.Row.Expanded || this.Row.NumChildren==0)) ? value.RowTiming : value.CombinedTiming;
                // Leaf rows and expanded rows use their own timing, while collapsed parents use
                // the combined timing. A timing of zero or below draws nothing.
                if (timing > 0.0)
                {
                    using (Pen pen = new Pen(_velvivelGreen, 4))
                    {
                        // This draws a 4 px bar 2 px in from the left edge. Values below 1.0 get a
                        // dash pattern, whose lengths are measured in pen widths, instead of a
                        // solid line.
                        if (timing < 1.0)
                        {
                            pen.DashPattern = new float[] {0.75f, 0.75f, 1.5f, 0.75f};
                        }
                        graphics.DrawLine(pen, new Point(this.Bounds.Left + 2, this.Bounds.Top), new Point(this.Bounds.Left + 2, this.Bounds.Bottom));
                    }
                }
            }
        }
    }
}
