/*
 * Derives Rs, Rp, n, wMax and CPE from a circle already fitted to the measured points. The
 * circle's two crossings of the x axis give _Rs and _Rp, and the angle of its center gives _n. The
 * frequency at the measured point nearest the center's x gives _wMax and then _CPE. xValues,
 * yValues and frequencyVector are read by the same index. FittingSucceed stays false when the
 * frequency list is null or empty, when the circle is null, or when a result is NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils;

namespace LanvaVan.Maths.CurveFitting
{
    public class ElectrochemicalCircleFit
    {
        private double _Rs = double.NaN;
        private double _Rp = double.NaN;    // Charge transfer
        private double _n = double.NaN; // Slope
        private double _wMax = double.NaN;  // Peak frequency
        private double _CPE = double.NaN;   // Charge Capacity

        public bool FittingSucceed
        {
            get;
            set;
        }

        public void CalculateParameters(List<double> xValues, List<double> yValues, List<double> frequencyVector, Circle circle)
        {
            FittingSucceed = false;
            if (frequencyVector == null || !frequencyVector.Any())
                return;
            if (circle != null)
            {
                // Setting y to zero in the circle equation gives x = CenterX ± sqrt(Radius² −
                // CenterY²). For example, center (5, −3) and radius 5 give halfChord 4, so _Rs = 1
                // and _Rp = 9 − 1 = 8. If |CenterY| exceeds Radius the root is NaN and the fit is
                // reported as failed.
                var halfChord = Math.Sqrt(circle.Radius * circle.Radius - circle.CenterY * circle.CenterY);
                _Rs = circle.CenterX - halfChord;
                _Rp = circle.CenterX + halfChord - _Rs;
                // CenterX − _Rs equals halfChord, so this is the angle of the center seen from the
                // left crossing, converted to degrees. In the example, atan(−3/4) ≈ −36.87°,
                // giving _n ≈ 0.59; a center on the axis gives _n = 1.
                var atan = Math.Atan(circle.CenterY / (circle.CenterX - _Rs)) * 360 / 2 / Math.PI;
                _n = 1 + atan / 90;
                var centerCoordinates = new XYPosition(-1, circle.CenterX, circle.CenterY);
                var peakCoordinates = Trigonometry.FindCoordinatesClosestToX(xValues, yValues, centerCoordinates);
                var closestIndex = peakCoordinates.Index;
                XYPosition pos1, pos2;
                double freqHertz;
                // An interior point has neighbors on both sides, so the center's x can be
                // bracketed between it and one neighbor. pos1 becomes the left point of that pair
                // and pos2 the right one.
                if (closestIndex != 0 && closestIndex != xValues.Count - 1)
                {
                    if (peakCoordinates.X < centerCoordinates.X)
                    {
                        pos1 = peakCoordinates;
                        var tmpIndex = closestIndex + 1;
                        if (tmpIndex > xValues.Count - 1)
                        {
                            tmpIndex = xValues.Count - 1;
                        }
                        pos2 = new XYPosition(-1, xValues[tmpIndex], yValues[tmpIndex]);
                    }
                    else
                    {
                        pos2 = peakCoordinates;
                        pos1 = new XYPosition(-1, xValues[closestIndex - 1], yValues[closestIndex - 1]);
                    }
                    var delta1 = centerCoordinates.X - pos1.X;
                    var delta2 = pos2.X - centerCoordinates.X;
                    var indexPos2 = xValues.IndexOf(pos2.X);
                    var indexPos1 = xValues.IndexOf(pos1.X);
                    // Linear interpolation in x. With pos1.X = 4, pos2.X = 6 and center x 4.5, the
                    // result is 0.75·f1 + 0.25·f2. IndexOf returns the first index holding an
                    // equal x.
                    freqHertz = (delta1 * frequencyVector[indexPos2] + delta2 * frequencyVector[indexPos1]) / (pos2.X - pos1.X);
                }
                else
                {
                    // At either end of the data there is no bracketing pair, so the point's own
                    // frequency is used.
                    freqHertz = frequencyVector[closestIndex];
                }
                _wMax = Trigonometry.PiTimes2 * freqHertz;
                _CPE = 1 / (_Rp * _wMax);

                // Only NaN fails this test, so an _Rp of zero gives an infinite _CPE that still
                // counts as success.
                FittingSucceed = !double.IsNaN(_Rs) && !double.IsNaN(_Rp) && !double.IsNaN(_n) && !double.IsNaN(_CPE);
            }
        }

        public double Rs { get { return _Rs; } }
        public double Rp { get { return _Rp; } }
        public double n { get { return _n; } }
        public double CPE { get { return _CPE; } }
        public double WMax { get { return _wMax; } }

        public override string ToString()
        {
            if (!FittingSucceed)
            {
                return string.Empty;
            }
            return string.Format("Rp {0}, Rs {1}, n {2}, CPE {3} ", _Rp, _Rs, _n, _CPE);
        }
    }
}
