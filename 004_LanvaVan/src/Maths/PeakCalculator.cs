namespace LanvaVan.Maths
{
	using System;
	using System.Collections.Generic;
	using LanvaVan.Maths.Functions;
	using LanvaVan.Utils;

	/// <summary>
	/// Peak calculation utilities.
	/// </summary>
	public static class PeakCalculator
	{
		/// <summary>
		/// Gets the automatic peak indices.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="windowNrOfPoints">The window nr of points.</param>
		/// <param name="peakType">Type of the peak.</param>
		public static List<int> GetAutoPeakIndices(IList<double> functionY, IList<double> functionX, int windowNrOfPoints, Maths.Sign peakType)
		{
			List<int> ret = new List<int>();
			// Null input gives an empty list rather than an exception.
			if (functionY == null || functionX == null)
			{
				return ret;
			}

			List<double> derivativeY = Differentiation.Differentiate(functionY, functionX, 1);
			double[] d = new double[derivativeY.Count];
			// Copied to an array because FindZeroCrossings takes one.
			derivativeY.CopyTo(d, 0);

			ret = PeakSearch.FindZeroCrossings(d, windowNrOfPoints, peakType);

			return ret;
		}

		/// <summary>
		/// Gets the automatic peak indices2.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="window">The window.</param>
		/// <param name="peakType">Type of the peak.</param>
		public static List<int> GetAutoPeakIndices2(IList<double> functionY, IList<double> functionX, int window, Maths.Sign peakType)
		{
			List<int> ret = new List<int>();

			List<double> derivativeY = Differentiation.Differentiate(functionY, functionX, 1);

			// Keeps window/2 samples clear on both sides. window/2 must be at least 1 for
			// derivativeY[i + 1] to stay in range. Example: window 5 at i 10 checks samples 8 to
			// 12.
			for (int i = window / 2; i < derivativeY.Count - (window / 2); i++)
			{
				if (Maths.GetSign(derivativeY[i]) == peakType)
				{
					// A candidate is where the slope leaves peakType's sign between i and i+1:
					// rising then not for a maximum, falling then not for a minimum.
					if (Maths.GetSign(derivativeY[i + 1]) != peakType)
					{
						int leftIndex = i - window / 2;
						int rightIndex = leftIndex + window - 1;
						if (peakType == Maths.Sign.Positive)
						{
							int maxIndex = Statistics.GetMaxIndex(functionY, leftIndex, rightIndex, true);
							// Kept only if the window's extreme (the first one on ties) sits at i
							// or i+1. This rejects small wiggles inside a larger slope.
							if (maxIndex == i || maxIndex == i + 1)
							{
								ret.Add(maxIndex);
							}
						}
						else
						{
							int minIndex = Statistics.GetMinIndex(functionY, leftIndex, rightIndex, true);
							if (minIndex == i || minIndex == i + 1)
							{
								ret.Add(minIndex);
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Gets the basepoint.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="indexLeft">The index left.</param>
		/// <param name="indexRight">The index right.</param>
		/// <param name="peakType">Type of the peak.</param>
		/// <param name="firstOccur">if set to <c>true</c> [first occur].</param>
		public static XYPosition GetBasePoint(IList<double> functionY, IList<double> functionX, int indexLeft, int indexRight, Maths.Sign peakType, bool firstOccur)
		{
			int index;
			// A negative peak takes its base at the highest sample between the indices, a positive
			// one at the lowest. firstOccur picks the first or last of equal values.
			if (peakType == Maths.Sign.Negative)
			{
				index = Statistics.GetMaxIndex(functionY, indexLeft, indexRight, firstOccur);
			}
			else
			{
				index = Statistics.GetMinIndex(functionY, indexLeft, indexRight, firstOccur);
			}
			return new XYPosition(index, functionX[index], functionY[index]);
		}

		/// <summary>
		/// Gets the tangent baseline.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="baseLine">The base line.</param>
		/// <param name="topIndex">Index of the peak.</param>
		/// <param name="peakType">Type of the peak.</param>
		/// <param name="newIndexBaseLeft">The new index base left.</param>
		/// <param name="newIndexBaseRight">The new index base right.</param>
		public static void GetTangentBaseline(IList<double> functionY, IList<double> functionX, BaseLine baseLine, int topIndex, Maths.Sign peakType, out int newIndexBaseLeft, out int newIndexBaseRight)
		{
			newIndexBaseLeft = baseLine.Left.Index;
			newIndexBaseRight = baseLine.Right.Index;

			// Widens the search by a quarter of the base span on each side, clamped to both lists.
			// Example: bases at 100 and 140 search 90 to 150.
			int window = Math.Abs(baseLine.Right.Index - baseLine.Left.Index);

			int begin = baseLine.Left.Index - window / 4;
			int end = baseLine.Right.Index + window / 4;

			begin = Math.Max(0, begin);
			end = Math.Min(Math.Min(end, functionY.Count - 1), functionX.Count - 1);

			// With no usable range, the out indices stay at the current base indices.
			if (begin >= end)
			{
				return;
			}

			PeakSearch.TangentBaseline(functionY, functionX, begin, end, peakType, topIndex, ref newIndexBaseLeft, ref newIndexBaseRight);
		}

		/// <summary>
		/// Gets the tangent front rear baseline.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="baseLine">The base line.</param>
		public static void GetTangentFrontRearBaseline(IList<double> functionY, IList<double> functionX, BaseLine baseLine)
		{
			int minIndex = -1;
			// Slope of the current baseline.
			double decl = (baseLine.Right.Y - baseLine.Left.Y) / (baseLine.Right.X - baseLine.Left.X);

			List<double> derivativeY = Differentiation.Differentiate(functionY, functionX, 1);

			double shortest = double.MaxValue;

			// Finds the sample whose slope is nearest the baseline slope, with the right base
			// excluded. minIndex stays -1 only when Left.Index is not below Right.Index.
			for (int i = baseLine.Left.Index; i < baseLine.Right.Index; i++)
			{
				double distance = Math.Abs(decl - derivativeY[i]);
				if (distance < shortest)
				{
					minIndex = i;
					shortest = distance;
				}
			}

			if (minIndex == -1)
			{
				baseLine.Left = XYPosition.NaN;
				baseLine.Right = XYPosition.NaN;
			}
			else
			{
				XYPosition newPoint = new XYPosition(minIndex, functionX[minIndex], functionY[minIndex]);
				// Read before the ends move. Both ends shift by the same amount, so the slope is
				// kept and the line touches the curve at that sample. Example: baseline 3 and
				// curve 5 there raise both ends by 2.
				double interceptOffset = baseLine.PlotFunction.Value(newPoint.X);
				double height = newPoint.Y - interceptOffset;

				baseLine.Left.Y += height;
				baseLine.Right.Y += height;
			}
		}

		#region GetPeakProperties

		/// <summary>
		/// Gets the base middle.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public static XYPosition GetBaseMiddle(Peak peak)
		{
			// Baseline value directly under the top, carrying the top's index.
			double x = peak.Top.X;
			double y = peak.BaseLine.PlotFunction.Value(x);
			return new XYPosition(peak.Top.Index, x, y);
		}

		/// <summary>
		/// Gets the half top.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public static XYPosition GetHalfTop(Peak peak)
		{
			// Half height is the midpoint between the top and the baseline under it.
			return new XYPosition(peak.Top.Index, peak.Top.X, Statistics.Mean(peak.Top.Y, peak.BaseLine.Middle.Y));
		}

		/// <summary>
		/// Gets the far half top left.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public static XYPosition GetFarHalfTopLeft(Peak peak)
		{
			// Carries the half-height offset to the left base, giving a point on a line parallel
			// to the baseline. Example: offset 4 and Left.Y 1 give 5.
			double y = peak.HalfTop.Y - peak.BaseLine.Middle.Y + peak.BaseLine.Left.Y;
			return new XYPosition(peak.BaseLine.Left.Index, peak.BaseLine.Left.X, y);
		}

		/// <summary>
		/// Gets the far half top right.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public static XYPosition GetFarHalfTopRight(Peak peak)
		{
			double y = peak.HalfTop.Y - peak.BaseLine.Middle.Y + peak.BaseLine.Right.Y;
			return new XYPosition(peak.BaseLine.Right.Index, peak.BaseLine.Right.X, y);
		}

		/// <summary>
		/// Sets the half top line function.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public static void SetHalftopLineFunction(Peak peak)
		{
			if (peak.BaseLineType == Peak.BaseType.Exponential)
			{
				// FarHalfTopLeft.Y - Left.Y equals the half-height offset, so this is the baseline
				// curve lifted by that offset. The cast throws if the plot function is of another
				// type.
				peak.HalftopLineFunction = (Exponential<double>)peak.BaseLine.PlotFunction.Function + peak.FarHalfTopLeft.Y - peak.BaseLine.Left.Y;
			}
			else if (peak.BaseLineType == Peak.BaseType.Polynomial)
			{
				peak.HalftopLineFunction = (Polynomial<double>)peak.BaseLine.PlotFunction.Function + peak.FarHalfTopLeft.Y - peak.BaseLine.Left.Y;
			}
			else if (peak.BaseLineType == Peak.BaseType.LinearFront || peak.BaseLineType == Peak.BaseType.LinearFrontTangent
			         || peak.BaseLineType == Peak.BaseType.LinearRear || peak.BaseLineType == Peak.BaseType.LinearRearTangent)
			{
				// Front and rear baselines get no half-top line, so their half-height crossings
				// come out NaN.
				peak.HalftopLineFunction = null;
			}
			else
			{
				// Straight line through the two far half-top points.
				peak.HalftopLineFunction = Regression.LinearRegression(peak.FarHalfTopLeft, peak.FarHalfTopRight);
			}
		}

		/// <summary>
		/// Gets the half top left.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="peak">The peak.</param>
		public static XYPosition GetHalfTopLeft(IList<double> functionY, IList<double> functionX, Peak peak)
		{
			if (peak.HalftopLineFunction != null)
			{
				// Searches from the top index toward the left base for the crossing with the
				// half-top line.
				return Interpolation.FunctionInterception(functionX, functionY, peak.HalfTop.Index, peak.FarHalfTopLeft.Index, peak.HalftopLineFunction, true);
			}
			return XYPosition.NaN;
		}

		/// <summary>
		/// Gets the half top right.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="peak">The peak.</param>
		public static XYPosition GetHalfTopRight(IList<double> functionY, IList<double> functionX, Peak peak)
		{
			if (peak.HalftopLineFunction != null)
			{
				return Interpolation.FunctionInterception(functionX, functionY, peak.HalfTop.Index, peak.FarHalfTopRight.Index, peak.HalftopLineFunction, true);
			}
			return XYPosition.NaN;
		}

		/// <summary>
		/// Gets the peak area.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="peak">The peak.</param>
		public static double GetPeakArea(IList<double> functionY, IList<double> functionX, Peak peak)
		{
			if (peak.BaseLineType == Peak.BaseType.Exponential
			    || peak.BaseLineType == Peak.BaseType.LinearCurveCursor
			    || peak.BaseLineType == Peak.BaseType.Polynomial
			    || peak.BaseLineType == Peak.BaseType.LinearTangent
			    || peak.BaseLineType == Peak.BaseType.LinearFreeCursor)
			{
			    // PeakType is stored in forward terms. On a backward sweep the curve shows the
			    // opposite sign, so the integration gets the flipped one.
			    Maths.Sign peakType = peak.PeakType;
			    if (peak.ReversedScan)
			    {
			        peakType = peak.PeakType == Maths.Sign.Positive ? Maths.Sign.Negative : Maths.Sign.Positive;
			    }

			    return Integration.IntegrateWithBaseline(functionY, functionX, peak.BaseLine.PlotFunction.Function, peak.BaseLine.Left.Index, peak.BaseLine.Right.Index, peakType);
			}
			// ZeroBase and the front and rear types yield no area.
			return double.NaN;
		}

		/// <summary>
		/// Gets the derivative.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		/// <param name="peak">The peak.</param>
		public static double GetDerivative(IList<double> functionY, IList<double> functionX, Peak peak)
		{
			// Derivative function
			IList<double> derivativeY = Differentiation.Differentiate(functionY, functionX, 1);

			// Sum of the steepest falling and steepest rising slope magnitudes between the bases.
			// Example: slopes -3 and 4 give 7. A negative index yields NaN.
			int minIndex = Statistics.GetMinIndex(derivativeY, peak.BaseLine.Left.Index, peak.BaseLine.Right.Index, true);
			int maxIndex = Statistics.GetMaxIndex(derivativeY, peak.BaseLine.Left.Index, peak.BaseLine.Right.Index, true);

			return minIndex >= 0 && maxIndex >= 0 ? Math.Abs(derivativeY[minIndex]) + Math.Abs(derivativeY[maxIndex]) : double.NaN;
		}

		/// <summary>
		/// Gets the width half height.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public static double GetWidthHalfHeight(Peak peak)
		{
			return Trigonometry.Hypot(peak.HalfTopLeft, peak.HalfTopRight);
		}

		/// <summary>
		/// Peak type detemined by sign of peakY - baseY
		/// </summary>
		/// <param name="peak"></param>
		public static Maths.Sign FindPeakType(Peak peak)
		{
			Maths.Sign peakType = peak.PeakType;

			// A type that is already set is returned unchanged. Otherwise the top is compared with
			// the baseline curve, then the left end, then the right end, and a backward sweep
			// inverts the result. If none of these is available, the type stays unset.
			if (peakType == Maths.Sign.NaN || peakType == Maths.Sign.Zero)
			{
				if (peak.BaseLine.PlotFunction != null)
				{
					if ((peak.Top.Y) > peak.BaseLine.PlotFunction.Value(peak.Top.X))
					{
						peakType = peak.ReversedScan ? Maths.Sign.Negative : Maths.Sign.Positive;
					}
					else
					{
						peakType = peak.ReversedScan ? Maths.Sign.Positive : Maths.Sign.Negative;
					}
				}
				else if (!double.IsNaN(peak.BaseLine.Left.Y))
				{
					if ((peak.Top.Y) > peak.BaseLine.Left.Y)
					{
						peakType = peak.ReversedScan ? Maths.Sign.Negative : Maths.Sign.Positive;
					}
					else
					{
						peakType = peak.ReversedScan ? Maths.Sign.Positive : Maths.Sign.Negative;
					}
				}
				else if (!double.IsNaN(peak.BaseLine.Right.Y))
				{
					if ((peak.Top.Y) > peak.BaseLine.Right.Y)
					{
						peakType = peak.ReversedScan ? Maths.Sign.Negative : Maths.Sign.Positive;
					}
					else
					{
						peakType = peak.ReversedScan ? Maths.Sign.Positive : Maths.Sign.Negative;
					}
				}
			}

			return peakType;
		}

		#endregion
	}
}
