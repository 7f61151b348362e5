/*
 * Builds 2D and 3D chart controls in code, renders them into bitmaps with DrawToBitmap, and checks
 * pixel colours at spots mapped from world coordinates through the plot surface's cached physical
 * axes. NewPlot and AddLine set up a shared two-line chart, and Render, Physical, Near and Count
 * turn the drawn image into assertions. Interaction tests call mouse and key handlers directly,
 * then read axis ranges, zoom steps, markers or raised events. The tests render before calling
 * Physical, because Physical reads the cached axes. The last two tests check the fixed-size and
 * unlimited queues used for real-time series, without drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;
using LanvaVan.NPlot;
using LanvaVan.Utils;
using Xunit;

namespace Tests.Graphics
{
    /// <summary>
    /// The chart the program shows data in (NPlot2DPlot, NPlot3DPlot), driven the way 003's
    /// DataDisplayControl drives it: data sets added and styled, Refresh(true), then painted.
    /// </summary>
    // Builds windows and controls: runs alone (see Tests.Commands.WindowTests).
    [Collection(Tests.Commands.WindowTests.Name)]
    public class PlotTests
    {
        /// <summary>
        /// Shared abscissa for every data set. All values are positive, so y = x² (1 to 100) and y
        /// = 1000/x (100 to 1000) both stay plottable on the logarithmic Y axis, which then spans
        /// about 1 to 1000.
        /// </summary>
        private static readonly double[] Xs = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

        /// <summary>Two line data sets (red y = x², blue y = 1000/x) on a log Y axis, legend on, a green text item.</summary>
        private static NPlot2DPlot NewPlot()
        {
            // The size is set explicitly because Render sizes its bitmap from Width and Height,
            // and most tests never place the plot in a form.
            var plot = new NPlot2DPlot { Size = new Size(640, 480), BackColor = Color.White };
            plot.ShowLegend = true;
            // DataDisplayControl enables the axes that its data sets use.
            plot.Axes[0].Enabled = true;
            plot.Axes[1].Enabled = true;
            // Axes[1] is the axis that the first test expects to appear as a LogAxis on the inner
            // surface's YAxis after Refresh.
            plot.Axes[1].AxisType = AxisType.LogarithmicAbsolute;
            AddLine(plot, "square", Color.Red, Xs.Select(x => x * x));
            AddLine(plot, "inverse", Color.Blue, Xs.Select(x => 1000 / x));
            // The text item sits at world (5, 10). The first test looks for green pixels in an 80
            // by 60 box around that point.
            plot.DrawableItems.AddNew(DrawableCollection.DrawableType.Text, new XYPosition(-1, 5, 10), "note", "Note", Color.Green);
            // Refreshed before returning, so callers get a plot whose axes already take their
            // world ranges from the two data sets.
            plot.Refresh(true);
            return plot;
        }

        /// <summary>
        /// Every data set shares Xs as X. The returned data set lets a caller change it further, as
        /// the second-Y-axis test does with UseDefaultYAxis.
        /// </summary>
        private static IDataset AddLine(IPeldaDor plot, string name, Color color, IEnumerable<double> ys)
        {
            IDataset ds = plot.Datasets.AddNew(PlotStyle.LinePlot);
            ds.LegendText = name;
            ds.LineColor = color;
            ds.LineSize = 3;
            // The casts make overload resolution pick the DataArray constructor that takes
            // IList<double>. The ys sequence is materialised with ToList, so later changes to the
            // source cannot reach it.
            ds.X = new DataArray((IList<double>)Xs.ToList());
            ds.Y = new DataArray((IList<double>)ys.ToList());
            return ds;
        }

        /// <summary>
        /// The caller owns the returned bitmap. Tests that render only to lay the plot out dispose
        /// it at once.
        /// </summary>
        private static Bitmap Render(Control plot)
        {
            var bmp = new Bitmap(plot.Width, plot.Height);
            plot.DrawToBitmap(bmp, new Rectangle(Point.Empty, plot.Size));
            return bmp;
        }

        /// <summary>
        /// X comes from the physical X axis and Y from the physical Y axis, each rounded to the
        /// nearest pixel. This reads the first Y axis only; the second-Y-axis test uses its own
        /// mapping.
        /// </summary>
        private static Point Physical(PlotSurface2D ps, double x, double y)
        {
            PointF px = ps.PhysicalXAxisCache.WorldToPhysical(x, false);
            PointF py = ps.PhysicalYAxisCache.WorldToPhysical(y, false);
            return new Point((int)Math.Round(px.X), (int)Math.Round(py.Y));
        }

        /// <summary>Whether a pixel near p (within r) is close to the given colour.</summary>
        private static bool Near(Bitmap bmp, Point p, Color c, int r = 2)
        {
            // Scans a (2r + 1)² square around p, which is 25 pixels for the default r = 2, so a
            // one- or two-pixel offset from rounding or anti-aliasing still matches. With r = 0
            // only p itself is checked.
            for (int dx = -r; dx <= r; dx++)
                for (int dy = -r; dy <= r; dy++)
                {
                    int x = p.X + dx, y = p.Y + dy;
                    // Pixels outside the image are skipped, so points near the border never throw.
                    if (x < 0 || y < 0 || x >= bmp.Width || y >= bmp.Height) continue;
                    Color q = bmp.GetPixel(x, y);
                    // A match is a summed channel difference below 90. For example, (200, 20, 10)
                    // against Color.Red (255, 0, 0) gives 55 + 20 + 10 = 85, which counts as red.
                    if (Math.Abs(q.R - c.R) + Math.Abs(q.G - c.G) + Math.Abs(q.B - c.B) < 90) return true;
                }
            return false;
        }

        /// <summary>
        /// Counts matching pixels inside area, testing each one on its own (r = 0).
        /// </summary>
        private static int Count(Bitmap bmp, Rectangle area, Color c)
        {
            int n = 0;
            // Rectangle is a struct, so this clips only the local copy. Areas that reach past the
            // image, such as the legend strip that is a full bitmap wide, count only pixels that
            // exist.
            area.Intersect(new Rectangle(0, 0, bmp.Width, bmp.Height));
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (Near(bmp, new Point(x, y), c, 0)) n++;
            return n;
        }

        [Fact]
        public void TwoDatasetsOnALogAxisRenderWithLegendAndTextAndTheAxesFollowTheData()
        {
            using (NPlot2DPlot plot = NewPlot())
            using (Bitmap bmp = Render(plot))
            {
                PlotSurface2D ps = plot.InnerPlotSurface2D;

                Assert.IsAssignableFrom<LogAxis>(ps.YAxis);
                // The data span x 1 to 10 and y 1 to 1000. These ranges let the axes add a little
                // padding or round to whole decades.
                Assert.InRange(ps.XAxis.WorldMin, 0, 1);
                Assert.InRange(ps.XAxis.WorldMax, 10, 11);
                Assert.InRange(ps.YAxis.WorldMin, 0.1, 1);
                Assert.InRange(ps.YAxis.WorldMax, 1000, 10000);

                // On the lines at data points away from where they cross.
                Assert.True(Near(bmp, Physical(ps, 2, 4), Color.Red), "red line at (2, 4)");
                Assert.True(Near(bmp, Physical(ps, 9, 81), Color.Red), "red line at (9, 81)");
                Assert.True(Near(bmp, Physical(ps, 2, 500), Color.Blue), "blue line at (2, 500)");
                Assert.True(Near(bmp, Physical(ps, 8, 125), Color.Blue), "blue line at (8, 125)");
                // Log scale: a decade takes the same height wherever it is.
                int decade1 = Physical(ps, 1, 1).Y - Physical(ps, 1, 10).Y;
                // Both differences use the same x, so only the log mapping of y matters. On a log
                // axis, 1 to 10 and 10 to 100 must take equal heights.
                int decade2 = Physical(ps, 1, 10).Y - Physical(ps, 1, 100).Y;
                // decade1 > 20 rules out a collapsed axis. The one-pixel tolerance absorbs the
                // rounding in Physical.
                Assert.True(decade1 > 20 && Math.Abs(decade1 - decade2) <= 1, decade1 + " vs " + decade2);

                // The text item is drawn in green around its world position.
                Point note = Physical(ps, 5, 10);
                // More than 5 green pixels in an 80 by 60 box centred on the world position shows
                // that text was drawn there, wherever exactly its anchor falls.
                Assert.True(Count(bmp, new Rectangle(note.X - 40, note.Y - 30, 80, 60), Color.Green) > 5, "text item");

                // The legend (top right, outside) carries a sample of each line.
                Rectangle right = new Rectangle(ps.PlotAreaBoundingBoxCache.Right + 2, 0, bmp.Width, bmp.Height);
                // The strip to the right of the plot area holds no data lines, so red or blue
                // pixels there can only come from the legend samples.
                Assert.True(Count(bmp, right, Color.Red) > 3, "red legend sample");
                Assert.True(Count(bmp, right, Color.Blue) > 3, "blue legend sample");
            }
        }

        [Fact]
        public void ARubberBandZoomNarrowsTheAxesAndZoomBackRestoresThem()
        {
            using (var form = new Form { ClientSize = new Size(640, 480) })
            using (NPlot2DPlot plot = NewPlot())
            {
                // The plot is hosted in a shown form before the mouse calls. The first Render lays
                // it out, so Physical and the saved ranges match what the mouse handlers see.
                form.Controls.Add(plot);
                form.Show();
                Render(plot).Dispose();
                PlotSurface2D ps = plot.InnerPlotSurface2D;
                // The unzoomed ranges are saved so that zooming back can be compared exactly, with
                // no tolerance.
                double xMin = ps.XAxis.WorldMin, xMax = ps.XAxis.WorldMax;
                double yMin = ps.YAxis.WorldMin, yMax = ps.YAxis.WorldMax;

                // Drag with the left button from (3, 10) to (6, 100) inside the plot area.
                Point from = Physical(ps, 3, 10), to = Physical(ps, 6, 100);
                // The events are fed straight to the control: press at world (3, 10), move and
                // release at (6, 100). The new ranges should be about 3 to 6 on X and 10 to 100 on
                // Y, with slack for pixel rounding.
                plot.CallMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                plot.CallMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                plot.CallMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));

                Render(plot).Dispose();
                // One drag records exactly one step that can be undone.
                Assert.Equal(1, plot.NrZoomStepsBackLeft);
                Assert.InRange(ps.XAxis.WorldMin, 2.9, 3.1);
                Assert.InRange(ps.XAxis.WorldMax, 5.9, 6.1);
                Assert.InRange(ps.YAxis.WorldMin, 9, 11);
                Assert.InRange(ps.YAxis.WorldMax, 90, 110);

                // ZoomBackOneStep must bring back the exact saved doubles and empty the zoom
                // history.
                plot.ZoomBackOneStep();
                Assert.Equal(0, plot.NrZoomStepsBackLeft);
                Assert.Equal(xMin, plot.InnerPlotSurface2D.XAxis.WorldMin);
                Assert.Equal(xMax, plot.InnerPlotSurface2D.XAxis.WorldMax);
                Assert.Equal(yMin, plot.InnerPlotSurface2D.YAxis.WorldMin);
                Assert.Equal(yMax, plot.InnerPlotSurface2D.YAxis.WorldMax);
            }
        }

        [Fact]
        public void ADatasetSettingsTableTurnsTheLineIntoFilledSquares()
        {
            using (NPlot2DPlot plot = NewPlot())
            {
                IDataset red = plot.Datasets[0];
                var table = new NPlotDatasetSettingsTable2D
                {
                    PlotStyle = PlotStyle.PointPlot,
                    PointStyle = PointStyle.SquareFilled,
                    PointSize = 12,
                    PointColor = Color.Magenta,
                    LineColor = Color.Magenta,
                };
                // ApplyTo changes the existing red data set in place. Refresh(true) is needed
                // before rendering so that the new style is drawn.
                table.ApplyTo(plot, red);
                plot.Refresh(true);

                Assert.Equal(PlotStyle.PointPlot, red.PlotStyle);
                Assert.Equal(PointStyle.SquareFilled, red.PointStyle);
                using (Bitmap bmp = Render(plot))
                {
                    PlotSurface2D ps = plot.InnerPlotSurface2D;
                    Point p = Physical(ps, 2, 4);
                    // A filled square reaches into its corners; no line joins the points any more.
                    Assert.True(Near(bmp, p, Color.Magenta, 0), "marker centre");
                    // With PointSize 12, the filled square reaches about 6 pixels from its centre,
                    // so offsets of ±5 still land inside it.
                    Assert.True(Near(bmp, new Point(p.X + 5, p.Y + 5), Color.Magenta, 0), "marker corner");
                    Assert.True(Near(bmp, new Point(p.X - 5, p.Y - 5), Color.Magenta, 0), "marker corner");
                    // On the log Y axis, the segment from (2, 4) to (3, 9) passes through x = 2.5
                    // at the geometric mean √36 = 6. This point lies on the old line but between
                    // the markers.
                    Point between = Physical(ps, 2.5, Math.Sqrt(4 * 9));
                    Assert.False(Near(bmp, between, Color.Magenta, 1), "no line between markers");
                    Assert.False(Near(bmp, between, Color.Red, 1), "no old red line");
                }
            }
        }

        /// <summary>
        /// An isometric plot panned with the down arrow (DragGraphic): the X axis follows the Y axis,
        /// so both end up equally wide around their old centres.
        /// </summary>
        [Fact]
        public void AnIsometricPlotPannedVerticallyGivesTheXAxisTheWidthOfTheYAxis()
        {
            using (var plot = new NPlot2DPlot { Size = new Size(640, 480), BackColor = Color.White })
            {
                plot.Axes[0].Enabled = true;
                plot.Axes[1].Enabled = true;
                // y = 0.4x gives Y about 0.4 to 4 against X about 1 to 10, so the X axis starts
                // clearly wider.
                AddLine(plot, "flat", Color.Red, Xs.Select(x => 0.4 * x));
                plot.Refresh(true);
                // Coupling is switched on after Refresh, so the axes start uncoupled and the pan
                // below is what brings them into line.
                plot.AxesCoupled = LanvaVan.NPlot.AxesCoupling.IsoMetric;
                PlotSurface2D ps = plot.InnerPlotSurface2D;
                double xCentre = (ps.XAxis.WorldMin + ps.XAxis.WorldMax) / 2;
                Assert.True(ps.XAxis.WorldLength > ps.YAxis.WorldLength + 1, "wider X axis to start with");

                // Calls the Down key handling of DragGraphic directly. Afterwards the X axis must
                // have the Y axis's world length and keep its old centre, both to 9 decimals.
                new LanvaVan.Graphics.ThirdParty.Interactions.DragGraphic().DoKeyDown(new KeyEventArgs(Keys.Down), plot);

                Assert.Equal(ps.YAxis.WorldLength, ps.XAxis.WorldLength, 9);
                Assert.Equal(xCentre, (ps.XAxis.WorldMin + ps.XAxis.WorldMax) / 2, 9);
            }
        }

        /// <summary>
        /// Page Up of the step-through interaction before any point is marked marks a point of the
        /// next data set instead of failing on the unset point index.
        /// </summary>
        [Fact]
        public void PageUpOfTheStepThroughKeysMarksAPointWhenNoneIsMarkedYet()
        {
            using (NPlot2DPlot plot = NewPlot())
            {
                new LanvaVan.Graphics.ThirdParty.Interactions.StepThroughData2D().DoKeyDown(new KeyEventArgs(Keys.PageUp), plot);

                // DrawableItemsAdditional is read through the concrete Dataset type. Markers are
                // picked out by the interaction's TagName across every data set, and exactly one
                // must exist.
                var markers = plot.Datasets.Cast<IDataset>().SelectMany(ds => ((Dataset)ds).DrawableItemsAdditional.Cast<IPlotDrawable>())
                    .Where(d => d.Name == LanvaVan.Graphics.ThirdParty.Interactions.StepThroughData2D.TagName);
                Assert.Single(markers);
            }
        }

        /// <summary>
        /// The data line starts at the point the press is on, also for a data set drawn against the
        /// second Y axis.
        /// </summary>
        [Fact]
        public void TheDataLineStartsAtAPointOfADatasetOnTheSecondYAxis()
        {
            using (var form = new Form { ClientSize = new Size(640, 480) })
            using (var plot = new NPlot2DPlot { Size = new Size(640, 480), BackColor = Color.White })
            {
                form.Controls.Add(plot);
                form.Show();
                plot.Axes[0].Enabled = true;
                plot.Axes[1].Enabled = true;
                // Axes[2] is enabled for the second data set, which draws against the second Y
                // axis.
                plot.Axes[2].Enabled = true;
                AddLine(plot, "square", Color.Red, Xs.Select(x => x * x));
                // Values 0.001x are tiny next to x², so the blue line gets its own axis through
                // UseDefaultYAxis = false.
                AddLine(plot, "small", Color.Blue, Xs.Select(x => 0.001 * x)).UseDefaultYAxis = false;
                plot.Refresh(true);
                Render(plot).Dispose();
                PlotSurface2D ps = plot.InnerPlotSurface2D;
                // Maps world points through the X axis and the second Y axis cache, truncating to
                // whole pixels.
                Func<double, double, Point> onY2 = (x, y) => new Point((int)ps.PhysicalXAxisCache.WorldToPhysical(x, true).X, (int)ps.PhysicalYAxis2Cache.WorldToPhysical(y, true).Y);
                SelectPointsEventArgs line = null;
                // The handler keeps the last event args, so a missing event leaves line null and
                // fails the NotNull check.
                plot.LinePointsEvent += (s, e) => line = e;

                var dataLine = new LanvaVan.Graphics.ThirdParty.Interactions.DataLineSelection();
                Point from = onY2(3, 0.003), to = onY2(8, 0.008);
                // Press at world (3, 0.003) and release at (8, 0.008). The first right-axis point
                // must be the pressed one, to 1 decimal in X and 4 in Y.
                dataLine.DoMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0), plot);
                dataLine.DoMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0), plot);

                Assert.NotNull(line);
                Assert.Equal(3, line.ListRightYAxis[0].X, 1);
                Assert.Equal(0.003, line.ListRightYAxis[0].Y, 4);
            }
        }

        /// <summary>Hiding the title (the chart menu's Show title) and showing it again brings back the title the user gave.</summary>
        [Fact]
        public void AHiddenTitleComesBackAsItWas()
        {
            using (NPlot2DPlot plot = NewPlot())
            {
                // The title is turned on and given a value first, so the toggle below starts from
                // a user-set title.
                plot.ShowTitle = true;
                plot.Title = "Run 1";

                plot.ShowTitle = false;
                plot.ShowTitle = true;

                Assert.Equal("Run 1", plot.Title);
            }
        }

        [Fact]
        public void SaveChartWritesAPngOfThePlot()
        {
            // A GUID name keeps parallel or repeated runs from colliding. The finally block
            // removes the file even when an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            try
            {
                using (NPlot2DPlot plot = NewPlot())
                {
                    // The plot is saved without ever being shown, and the image takes NewPlot's
                    // 640 by 480 size.
                    plot.SaveChart(file);
                }
                // The first eight bytes are compared with the standard PNG file signature.
                byte[] head = File.ReadAllBytes(file).Take(8).ToArray();
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, head);
                using (var bmp = new Bitmap(file))
                {
                    Assert.Equal(new Size(640, 480), bmp.Size);
                    // More than 50 pixels of each colour show that both data lines made it into
                    // the saved image.
                    Assert.True(Count(bmp, new Rectangle(0, 0, 640, 480), Color.Red) > 50);
                    Assert.True(Count(bmp, new Rectangle(0, 0, 640, 480), Color.Blue) > 50);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void A3DPlotWithOneDatasetRendersItsLineAndScalesTheAxesToTheData()
        {
            using (var plot = new NPlot3DPlot { Size = new Size(640, 480), BackColor = Color.White })
            {
                // The data span X 1 to 10, Y 2 to 20 and Z −10 to −1. The checks on InnerAxes 0, 1
                // and 2 allow for padding on each side.
                IDataset ds = plot.Datasets.AddNew(PlotStyle.LinePlot);
                ds.LineColor = Color.Red;
                ds.LineSize = 3;
                ds.X = new DataArray((IList<double>)Xs.ToList());
                ds.Y = new DataArray((IList<double>)Xs.Select(x => 2 * x).ToList());
                ds.Z = new DataArray((IList<double>)Xs.Select(x => -x).ToList());
                plot.Refresh(true);

                using (Bitmap bmp = Render(plot))
                {
                    Axis[] axes = plot.InnerAxes;
                    Assert.InRange(axes[0].WorldMin, 0, 1);
                    Assert.InRange(axes[0].WorldMax, 10, 11);
                    Assert.InRange(axes[1].WorldMin, 0, 2);
                    Assert.InRange(axes[1].WorldMax, 20, 22);
                    Assert.InRange(axes[2].WorldMin, -11, -10);
                    Assert.InRange(axes[2].WorldMax, -1, 0);
                    // A 3-pixel-wide line across the chart gives well over 300 red pixels. Only
                    // missing or collapsed drawing falls below that.
                    Assert.True(Count(bmp, new Rectangle(0, 0, 640, 480), Color.Red) > 300, "the 3D line");
                }
            }
        }

        [Fact]
        public void A3DPlotShowingItsOriginDrawsTheOriginLines()
        {
            using (var plot = new NPlot3DPlot { Size = new Size(640, 480), BackColor = Color.White })
            {
                IDataset ds = plot.Datasets.AddNew(PlotStyle.LinePlot);
                ds.LineColor = Color.Red;
                // X and Y run from −4 to 5 and Z from 4 to −5, so the origin lies inside all three
                // axis ranges and its lines can be drawn.
                ds.X = new DataArray((IList<double>)Xs.Select(x => x - 5).ToList());
                ds.Y = new DataArray((IList<double>)Xs.Select(x => x - 5).ToList());
                ds.Z = new DataArray((IList<double>)Xs.Select(x => 5 - x).ToList());
                plot.ShowOrigin = true;
                plot.Refresh(true);

                using (Bitmap bmp = Render(plot))
                    Assert.True(Count(bmp, new Rectangle(0, 0, 640, 480), Color.Orange) > 100, "the origin lines");
            }
        }

        [Fact]
        public void AFullRealTimeSeriesGivesUpItsNewestAndOldestPointsInOrder()
        {
            // The real-time data sets keep their last points in a DataArrayRT of fixed size.
            var series = new DataArrayRT(3);
            // Capacity 3 with five values added leaves only the last three, 3, 4 and 5.
            foreach (double v in new double[] { 1, 2, 3, 4, 5 })
                series.AddPoint(v);
            Assert.Equal(new double[] { 3, 4, 5 }, series.Values);

            // DequeueNewest takes from the newest end (5), while Dequeue takes the oldest (3).
            Assert.Equal(5, series.DequeueNewest());
            Assert.Equal(new double[] { 3, 4 }, series.Values);
            Assert.Equal(3, series.Dequeue());
            Assert.Equal(new double[] { 4 }, series.Values);
            // A value that is not stored gives −1 from IndexOf.
            Assert.Equal(-1, series.Values.IndexOf(9));
        }

        [Fact]
        public void AnArrayQueueWithoutCapacityTakesEveryValueAndOneWithACapacityKeepsTheLast()
        {
            // Built without a capacity, the queue keeps every value added.
            var unlimited = new LanvaVan.Utils.Collections.QueueList3();
            foreach (double v in new double[] { 1, 2, 3, 4, 5 })
                unlimited.Add(v);
            Assert.Equal(new double[] { 1, 2, 3, 4, 5 }, unlimited.GetArrayAsDoubles());
            Assert.Equal(5.0, unlimited[4]);

            var fixedSize = new LanvaVan.Utils.Collections.QueueList3(3);
            foreach (double v in new double[] { 1, 2, 3, 4 })
                fixedSize.Add(v);
            // With capacity 3, adding 1 to 4 drops the 1. The indexer returns object, so the
            // values are compared as boxed doubles.
            Assert.Equal(new object[] { 2.0, 3.0, 4.0 }, new[] { fixedSize[0], fixedSize[1], fixedSize[2] });
        }
    }
}
