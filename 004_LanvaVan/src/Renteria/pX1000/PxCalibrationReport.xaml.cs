/*
 * Shows a calibration result as a printable window: summary values, a table of the calibration
 * points, and a plot of those points with the fitted line. The constructor fills the text runs and
 * table, then fixes the plot bounds in the four readonly fields. All drawing goes through GetX and
 * GetY, which map data values onto the canvas using those bounds, so the bounds must be set before
 * any axis, tick or point is drawn. The Y axis is drawn at x = 7 and the X axis at y = 0. Tick
 * spacing adapts to the pixel distance between ticks.
 */
using System.Windows;
using LanvaVan.Renteria.pX1000;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;

namespace LanvaVan.Renteria.pX1000
{
    public partial class PxCalibrationReport : Window
    {
        /// <summary>
        /// Plot bounds in data units. They are set only in the constructor and used by GetX and
        /// GetY for every drawn element.
        /// </summary>
        readonly double _minX;
        readonly double _maxX;
        readonly double _minY;
        readonly double _maxY;

        public PxCalibrationReport(pXCalibrationData calibration)
        {
            InitializeComponent();

            temperatureRun.Text = calibration.CalibrationTemperature.ToString("0.00");
            // A NaN result is shown as "-" instead of "NaN".
            slopeRun.Text = Double.IsNaN(calibration.Slope) ? "-" : calibration.Slope.ToString("0.000");
            offsetRun.Text = Double.IsNaN(calibration.Offset) ? "-" : calibration.Offset.ToString("0.000");
            correlationRun.Text = Double.IsNaN(calibration.RegressionResults.CorrelationCoefficient) ? "-" : calibration.RegressionResults.CorrelationCoefficient.ToString("0.000");

            for (int i = 0; i < calibration.CalibrationPoints.Count; i++)
            {
                System.Windows.Documents.TableRow row = new System.Windows.Documents.TableRow();
                // Even rows are white and odd rows light gray, so the table rows alternate.
                row.Background = i % 2 == 0 ? Brushes.White : Brushes.LightGray;
                System.Windows.Documents.TableCell cell0 = new System.Windows.Documents.TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(calibration.CalibrationPoints[i].X.ToString("0.000"))));
                row.Cells.Add(cell0);
                System.Windows.Documents.TableCell cell1 = new System.Windows.Documents.TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(calibration.CalibrationPoints[i].Y.ToString("0.000"))));
                row.Cells.Add(cell1);
                calibrationPointsTableRowGroup.Rows.Add(row);
            }

            // Bounds are widened outward to whole numbers. X values from 4.01 to 9.2 give 4 and
            // 10. With no points the fields stay 0 and only the defaults below apply.
            if (calibration.CalibrationPoints.Count > 0)
            {
                _minX = Math.Floor(calibration.CalibrationPoints.Min(p => p.X));
                _maxX = Math.Ceiling(calibration.CalibrationPoints.Max(p => p.X));
                _minY = Math.Floor(calibration.CalibrationPoints.Min(p => p.Y));
                _maxY = Math.Ceiling(calibration.CalibrationPoints.Max(p => p.Y));
            }
            // Ensures the plot always spans at least -2 to 16 in x and -1 to 1 in y. This also
            // keeps both axes on the canvas and keeps the divisors in GetX and GetY from being
            // zero.
            if (_minX > -2)
                _minX = -2;
            if (_maxX < 16)
                _maxX = 16;
            if (_minY > -1)
                _minY = -1;
            if (_maxY < 1)
                _maxY = 1;

            DrawXAxis();
            DrawYAxis();
            foreach (var point in calibration.CalibrationPoints)
                DrawPoint(point.X, point.Y);
            // The fitted line runs across the whole x range from calibration.Voltage. The clip
            // keeps it inside the canvas when its end values fall outside the y bounds.
            if (calibration.CalibrationPoints.Count > 1)
            {
                var line = new Line()
                               {
                                   X1 = GetX(_minX),
                                   Y1 = GetY(calibration.Voltage(_minX)),
                                   X2 = GetX(_maxX),
                                   Y2 = GetY(calibration.Voltage(_maxX)),
                                   Stroke = Brushes.Black,
                                   Clip = new RectangleGeometry(new Rect(0, 0, canvas.Width, canvas.Height))
                               };
                canvas.Children.Add(line);
            }
            // This is the time the report was built, in the long date and short time ("f") format.
            dateTimeRun.Text = DateTime.Now.ToString("f");

            // Owner is read on Loaded rather than in the constructor, because a caller can only
            // assign it after construction.
            Loaded += (sender, e) =>
            {
                if (Owner != null)
                {
                    Icon = Owner.Icon;
                }
            };
        }

        /// <summary>
        /// The dot is 5 wide, so subtracting 2.5 centers it on the data point.
        /// </summary>
        private void DrawPoint(float pH, float E)
        {
            var left = GetX(pH) - 2.5;
            var top = GetY(E) - 2.5;

            var point = new Ellipse()
            {
                Width = 5, 
                Height = 5, 
                Fill = Brushes.Black
            };
            canvas.Children.Add(point);
            Canvas.SetLeft(point, left);
            Canvas.SetTop(point, top);
        }

        /// <summary>
        /// The axis arrow and the "E" label are moved to follow the axis position.
        /// </summary>
        private void DrawYAxis()
        {
            var line = new Line { X1 = GetX(7), X2 = GetX(7), Y1 = GetY(_minY), Y2 = GetY(_maxY), Stroke = Brushes.LightGray };
            canvas.Children.Add(line);
            Canvas.SetLeft(arrowUp, GetX(7) + 7);
            Canvas.SetLeft(labelE, GetX(7));
            DrawTicksY();
        }

        /// <summary>
        /// Ticks start at 0 and step outward in both directions. Whole values get big labelled
        /// ticks and the rest get small ones. After each tick the step is rescaled so adjacent
        /// ticks sit between 9 and 99 pixels apart.
        /// </summary>
        private void DrawTicksY()
        {
            double prec = 1;
            // The extra prec / 10 lets the last tick be drawn even when repeated addition leaves y
            // slightly below _maxY.
            for (double y = 0; y < _maxY + prec / 10; y += prec)
            {
                if (Math.Round(y, 1) == Math.Round(y))
                {
                    DrawBigTickY(y);
                }
                else
                {
                    DrawSmallTickY(y);
                }
                // Take a 300-high canvas with a -1 to 1 range, which gives 150 pixels per unit. A
                // step of 1 is 150 pixels, which is 99 or more, so the step becomes 0.1 (15
                // pixels). Ticks then come every 0.1, with big ones at whole numbers.
                while (Math.Abs(GetY(y) - GetY(y + prec)) >= 99)
                {
                    prec /= 10;
                }
                while (Math.Abs(GetY(y) - GetY(y + prec)) <= 9)
                {
                    prec *= 10;
                }
            }
            prec = 1;
            // This mirrors the upward pass toward _minY. Spacing is measured with y + prec, which
            // gives the same distance because the mapping is linear.
            for (double y = 0; y > _minY - prec / 10; y -= prec)
            {
                if (Math.Round(y, 1) == Math.Round(y))
                {
                    DrawBigTickY(y);
                }
                else
                {
                    DrawSmallTickY(y);
                }
                while (Math.Abs(GetY(y) - GetY(y + prec)) >= 99)
                {
                    prec /= 10;
                }
                while (Math.Abs(GetY(y) - GetY(y + prec)) <= 9)
                {
                    prec *= 10;
                }
            }
        }

        private void DrawSmallTickY(double E)
        {
            var y = GetY(E);
            var line = new Line { Stroke = Brushes.LightGray };
            line.Y1 = line.Y2 = y;
            line.X1 = GetX(7);
            line.X2 = line.X1 - 5;
            canvas.Children.Add(line);
        }

        /// <summary>
        /// No tick or label is drawn at 0, where the Y axis meets the X axis.
        /// </summary>
        private void DrawBigTickY(double E)
        {
            if (Math.Round(E, 1) == 0)
            {
                return;
            }
            var y = GetY(E);
            var line = new Line() { Stroke = Brushes.LightGray };
            line.Y1 = line.Y2 = y;
            line.X1 = GetX(7);
            line.X2 = line.X1 - 10;
            canvas.Children.Add(line);
            var label = new Label()
            {
                Content = E.ToString(),
                Foreground = Brushes.LightGray,
                FontSize = 12,
                Height = 50,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            canvas.Children.Add(label);
            // The label's right edge sits 10 to the left of the axis. Its top at y - 25, with a
            // height of 50, centers the text on the tick.
            Canvas.SetRight(label, canvas.Width - GetX(7) + 10);
            Canvas.SetTop(label, y - 25);
        }

        private void DrawXAxis()
        {
            var line = new Line { X1 = GetX(_minX), Y1 = GetY(0), X2 = GetX(_maxX), Y2 = GetY(0), Stroke = Brushes.LightGray };
            canvas.Children.Add(line);
            Canvas.SetTop(arrowRight, GetY(0) + 8);
            Canvas.SetTop(labelpH, GetY(0));
            DrawTicksX();
        }

        /// <summary>
        /// X ticks fall on whole numbers from 0 outward. Multiples of 5 get big labelled ticks. The
        /// step is multiplied by 5 while adjacent ticks would be under 10 pixels apart.
        /// </summary>
        private void DrawTicksX()
        {
            int prec = 1;
            for (int x = 0; x <= _maxX; x += prec)
            {
                if (x % 5 == 0)
                {
                    DrawBigTickX(Convert.ToDouble(x));
                }
                else
                {
                    DrawSmallTickX(Convert.ToDouble(x));
                }
                // With a -2 to 16 range on a 540-wide canvas, one unit is 30 pixels, so the step
                // stays 1. At 180 wide, one unit is 10 pixels, which is not under 10, so the step
                // still stays 1.
                while (Math.Abs(GetX(x) - GetX(x + prec)) < 10)
                {
                    prec *= 5;
                }
            }
            prec = 1;
            for (int x = 0; x >= _minX; x -= prec)
            {
                if (x % 5 == 0)
                {
                    DrawBigTickX(Convert.ToDouble(x));
                }
                else
                {
                    DrawSmallTickX(Convert.ToDouble(x));
                }
                while (Math.Abs(GetX(x) - GetX(x - prec)) < 10)
                {
                    prec *= 5;
                }
            }
        }

        private void DrawSmallTickX(double pH)
        {
            var x = GetX(pH);
            var line = new Line { Stroke = Brushes.LightGray };
            line.X1 = line.X2 = x;
            line.Y1 = GetY(0);
            line.Y2 = line.Y1 - 5;
            canvas.Children.Add(line);
        }

        /// <summary>
        /// Ticks rise above the axis line. The 50-wide label, set at x - 25, is centered on the
        /// tick, with its bottom 10 above the axis.
        /// </summary>
        private void DrawBigTickX(double pH)
        {
            var x = GetX(pH);
            var line = new Line { Stroke = Brushes.LightGray };
            line.X1 = line.X2 = x;
            line.Y1 = GetY(0);
            line.Y2 = line.Y1 - 10;
            canvas.Children.Add(line);
            var label = new Label()
            {
                Content = pH.ToString(),
                Foreground = Brushes.LightGray,
                FontSize = 12,
                Width = 50,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            canvas.Children.Add(label);
            Canvas.SetBottom(label, canvas.Height - GetY(0) + 10);
            Canvas.SetLeft(label, x - 25);
        }

        /// <summary>
        /// Linear map from _minX to _maxX onto 0 to canvas width. With -2 to 16 and a width of 540,
        /// the value 7 maps to 9 * 540 / 18 = 270.
        /// </summary>
        private double GetX(double pH)
        {
            return (pH - _minX) * canvas.Width / (_maxX - _minX);
        }

        /// <summary>
        /// Subtracting from the height flips the axis, because canvas y grows downward. _maxY maps
        /// to 0 and _minY maps to the bottom.
        /// </summary>
        private double GetY(double E)
        {
            return canvas.Height - (E - _minY) * canvas.Height / (_maxY - _minY);
        }

        /// <summary>
        /// Setting DialogResult closes the window when it was opened with ShowDialog and reports
        /// that the report was printed.
        /// </summary>
        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            reader.Print();
            DialogResult = true;
        }

        private void reader_PreviewMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true; // prevent reader from showing context menu
        }
    }
}
