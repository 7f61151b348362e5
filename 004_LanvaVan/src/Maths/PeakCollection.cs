namespace LanvaVan.Maths
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using LanvaVan.Utils;

	[Serializable]
	public class PeakCollection : CollectionBase, IEnumerable<Peak>
	{
		/// <summary>
		/// One entry per sweep. Each Peak's DatasetIndex indexes this list.
		/// </summary>
		private List<ForwardReverseDataset> _functionCollection;

		private double _minimumHeight;
		private double _minimumWidth;

		private double _startX;
		private double _endX;

		/// <summary>
		/// Default constructor
		/// </summary>
		public PeakCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PeakCollection class.
		/// </summary>
		/// <param name="functionY">The function Y.</param>
		/// <param name="functionX">The function X.</param>
		public PeakCollection(IList functionY, IList functionX)
		{
			// SplitData takes X first. The DataTable constructor splits the data but does not
			// merge outer datasets.
			this._functionCollection = ForwardReverseDataset.SplitData(functionX, functionY);
            ForwardReverseDataset.MergeOuterDatasets(_functionCollection, 0.03);
		}

		/// <summary>
		/// Initializes a new instance of the PeakCollection class.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="columnNameY">The column name Y.</param>
		/// <param name="columnNameX">The column name X.</param>
		public PeakCollection(DataTable table, string columnNameY, string columnNameX)
		{
			List<object> x = new List<object>();
			List<object> y = new List<object>();

			// Cells stay as objects; conversion is left to SplitData.
			foreach (DataRow row in table.Rows)
			{
				x.Add(row[columnNameX]);
				y.Add(row[columnNameY]);
			}
			this._functionCollection = ForwardReverseDataset.SplitData(x, y);
		}

		/// <summary>
		/// Adds the specified peak.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public int Add(Peak peak)
		{
			// Returns -1 when the same instance, or a peak with equal measured values, is already
			// stored. Otherwise returns the new index.
			if (List.Contains(peak))
			{
				return -1;
			}

			foreach (Peak storedPeak in List)
			{
				if (peak.IsEqual(storedPeak))
				{
					return -1;
				}
			}

			return List.Add(peak);
		}

		/// <summary>
		/// Gets or sets the <see cref="Peak"/> at the specified index.
		/// </summary>
		public Peak this[int index]
		{
			get
			{
				return List[index] as Peak;
			}
			set
			{
				List[index] = value;
			}
		}

		#region Search

		/// <summary>
		/// Manuals the find peak.
		/// </summary>
		/// <param name="peakType">Type of the peak.</param>
		/// <param name="baselineType">Type of the baseline.</param>
		/// <param name="basePoints">The base points.</param>
		public bool ManualFindPeak(Maths.Sign peakType, Peak.BaseType baselineType, params XYPosition[] basePoints)
		{
			int datasetIndex = -1;

			// Writes back into basePoints, so a caller that passes an array sees it changed.
			// datasetIndex is fixed by the first lookup, so later points are matched within that
			// same sweep.
			switch (baselineType)
			{
				case Peak.BaseType.ZeroBase:
				case Peak.BaseType.Exponential:
				case Peak.BaseType.LinearCurveCursor:
				case Peak.BaseType.LinearFront:
				case Peak.BaseType.LinearRear:
					if (basePoints.Length != 2)
					{
						return false;
					}

					// These types snap both cursor points to the nearest sample's X and Y.
					basePoints[0] = FindClosestCoordinates(basePoints[0], ref datasetIndex);
					basePoints[1] = FindClosestCoordinates(basePoints[1], ref datasetIndex);
					break;

				case Peak.BaseType.LinearFreeCursor:
				case Peak.BaseType.LinearFrontTangent:
				case Peak.BaseType.LinearRearTangent:
					if (basePoints.Length != 2)
					{
						return false;
					}

					XYPosition position;

					// Free-cursor and tangent types keep the cursor's X and Y and take only the
					// sample index.
					position = FindClosestCoordinates(basePoints[0], ref datasetIndex);
					basePoints[0].Index = position.Index;

					position = FindClosestCoordinates(basePoints[1], ref datasetIndex);
					basePoints[1].Index = position.Index;
					break;

				case Peak.BaseType.Polynomial:
					if (basePoints.Length < 2)
					{
						return false;
					}
					// Only the first and last points are snapped; inner polynomial points are kept
					// as given.
					int topIndex = basePoints.Length - 1;
					basePoints[0] = FindClosestCoordinates(basePoints[0], ref datasetIndex);
					basePoints[topIndex] = FindClosestCoordinates(basePoints[topIndex], ref datasetIndex);
					break;

				case Peak.BaseType.Unknown:
					return false;
			}

			// No dataset matched, for instance when there is no data.
			if (datasetIndex == -1)
			{
				return false;
			}

			Peak newPeak = new Peak(baselineType, basePoints);
			newPeak.DatasetIndex = datasetIndex;
			// PeakType is not set here; it follows from the Top setter inside FindProperties.
			if (this.PeakSearchDataset[newPeak.DatasetIndex].Direction == Direction.Reverse)
			{
			    newPeak.ReversedScan = true;
			}
		    else
		    {
                newPeak.ReversedScan = false;
		    }

            Add(newPeak);

            FindProperties(newPeak);

			return true;
		}

		/// <summary>
		/// Finds the closest coordinates.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <param name="datasetIndex">Index of the function.</param>
		public XYPosition FindClosestCoordinates(XYPosition point, ref int datasetIndex)
		{
			// xDifferenceMin and yDifferenceMin end up holding the chosen sample's coordinates,
			// not differences. With no match, the result has index -1.
			int index = -1;
			
			double xDifferenceMin = double.MaxValue;
			double yDifferenceMin = double.MaxValue;

			IList<double> abscissa;
			IList<double> ordinate;
			// With no dataset given, the nearest-X sample is found in each sweep, and the sweep
			// whose sample Y is closest to the point wins. datasetIndex is set to that sweep.
			if (datasetIndex == -1)
			{
				for (int x = 0; x < this.PeakSearchDataset.Count; x++)
				{
                    abscissa = this.PeakSearchDataset[x].Abscissa;
                    ordinate = this.PeakSearchDataset[x].Ordinate;
					if (abscissa != null && ordinate != null)
					{
						int k = 0;
						for (int n = 1; n < abscissa.Count; n++)
						{
							// The strict comparison keeps the earlier sample when distances are
							// equal.
							if (Math.Abs(point.X - Convert.ToDouble(abscissa[n])) < Math.Abs(point.X - Convert.ToDouble(abscissa[k])))
							{
								k = n;
							}
						}

                        if (Math.Abs(Convert.ToDouble(ordinate[k]) - point.Y) < Math.Abs(yDifferenceMin - point.Y))
						{
							datasetIndex = x;

							xDifferenceMin = Convert.ToDouble(abscissa[k]);
							yDifferenceMin = Convert.ToDouble(ordinate[k]);

							index = k;
						}
					}
				}
			}
			else
			{
                abscissa = this.PeakSearchDataset[datasetIndex].Abscissa;
                ordinate = this.PeakSearchDataset[datasetIndex].Ordinate;
				int k = 0;
				for (int n = 1; n < abscissa.Count; n++)
				{
					if (Math.Abs(point.X - Convert.ToDouble(abscissa[n])) < Math.Abs(point.X - Convert.ToDouble(abscissa[k])))
					{
						k = n;
					}
				}

                if (Convert.ToDouble(ordinate[k]) - point.Y < yDifferenceMin)
				{
					xDifferenceMin = Convert.ToDouble(abscissa[k]);
					yDifferenceMin = Convert.ToDouble(ordinate[k]);

					index = k;
				}
			}

			return new XYPosition(index, xDifferenceMin, yDifferenceMin);
		}

		/// <summary>
		/// Tries the find peak.
		/// </summary>
		/// <param name="windowNrOfPoints">The window nr of points.</param>
        /// <param name="peakType">Type of the peak.</param>
		/// <param name="baselineType">Type of baseline.</param>
		/// <returns>true succesfull, false failed</returns>
		public bool AutoFindPeaks(int windowNrOfPoints, Maths.Sign peakType, Peak.BaseType baselineType)
		{
			// Needs data from one of the data constructors; _functionCollection is null after the
			// default one.
			bool result = false;
			Maths.Sign tmpPeakType;

            // iterate each dataset
			foreach (ForwardReverseDataset dataset in this._functionCollection)
			{
			   // Backward sweeps are searched with the opposite sign. AutoFindPeakBases flips the
			   // stored PeakType back.
			   if (dataset.Direction != Direction.Reverse)
			    {
			        tmpPeakType = peakType;
			    }
			    else
			    {
			        tmpPeakType = peakType == Maths.Sign.Positive ? Maths.Sign.Negative : Maths.Sign.Positive;
			    }

			    List<int> peakIndices = PeakCalculator.GetAutoPeakIndices2(dataset.Ordinate, dataset.Abscissa, windowNrOfPoints, tmpPeakType);

			    if (this.AutoFindPeakBases(windowNrOfPoints, tmpPeakType, baselineType, peakIndices, dataset))
				{
					result = true;
				}
			}

			// Runs over every stored peak, including earlier ones. Top is computed only for peaks
			// whose Top is still NaN.
			FindProperties();

			return result;
		}

		/// <summary>
		/// Autoes the find peak bases.
		/// </summary>
		/// <param name="windowNrOfPoints">The window nr of points.</param>
		/// <param name="peakType">Type of the peak.</param>
		/// <param name="baselineType">Type of the baseline.</param>
		/// <param name="peakIndices">The peak indices.</param>
		/// <param name="dataset">The dataset.</param>
		private bool AutoFindPeakBases(int windowNrOfPoints, Maths.Sign peakType, Peak.BaseType baselineType, List<int> peakIndices, ForwardReverseDataset dataset)
		{
			bool result = false;

			IList<double> abscissa = dataset.Abscissa;
			IList<double> ordinate = dataset.Ordinate;

			for (int i = 0; i < peakIndices.Count; i++)
			{
				// first base = first occurence of peaktype from previous peak or start of function
				// second base = last occurence of peaktype from current peak

				int currentPeakIndex = peakIndices[i];

				#region Set the CurrentPeakBasePoints 

				// Despite the names, indexLeft holds the current peak and indexRight holds the
				// previous peak or 0. Example: peaks at 20, 50 and 90 give peak 50 bases searched
				// in 20..50 and 50..90.
				int indexLeft = currentPeakIndex;
				int indexRight = 0;
				
				if (i > 0)
				{
					indexRight = peakIndices[i - 1];
				}

				// Last occurrence on the left and first occurrence on the right, so in a flat
				// valley each peak takes the end nearest itself.
				XYPosition point1 = PeakCalculator.GetBasePoint(ordinate, abscissa, indexRight, indexLeft, peakType, false);

				indexRight = currentPeakIndex;

				// Without a next peak, the right search runs to the last index valid in both
				// lists.
				indexLeft = Math.Min(ordinate.Count - 1, abscissa.Count - 1);

				if (i < peakIndices.Count - 1)
				{
					indexLeft = peakIndices[i + 1];
				}

				XYPosition point2 = PeakCalculator.GetBasePoint(ordinate, abscissa, indexRight, indexLeft, peakType, true);

				#endregion

				// add this new found peak
				Peak peak = new Peak(baselineType, new XYPosition[] { point1, point2 });
                peak.ReversedScan = dataset.Direction == Direction.Reverse;
                peak.DatasetIndex = dataset.Index;
				// Added before any values are computed, so IsEqual cannot match it and only a
				// repeated instance is rejected.
				this.Add(peak);
				result = true;
                // Reverse datasets were searched with the flipped sign; flipping again stores the
                // caller's requested type.
                if (dataset.Direction == Direction.Forward)
                {
                    peak.PeakType = peakType;
                }
                else
                {
                    peak.PeakType = peakType == Maths.Sign.Negative ? Maths.Sign.Positive : Maths.Sign.Negative;
                }
				peak.BaseLine.FindCoefficients(ordinate, abscissa, peak);
			}

			return result;
		}

		#endregion

		private void FindProperties()
		{
			foreach (Peak peak in this)
			{
			    if (XYPosition.IsNaN(peak.Top))
			    {
			        peak.Top = peak.BaseLine.GetTopPoint(this._functionCollection[peak.DatasetIndex].Ordinate, this._functionCollection[peak.DatasetIndex].Abscissa, peak);
			    }
			    peak.SetPeakProperties(this._functionCollection[peak.DatasetIndex].Ordinate, this._functionCollection[peak.DatasetIndex].Abscissa);
			}
		}

		/// <summary>
		/// Finds the properties.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public void FindProperties(Peak peak)
		{
			IList<double> abscissa = this._functionCollection[peak.DatasetIndex].Abscissa;
			IList<double> ordinate = this._functionCollection[peak.DatasetIndex].Ordinate;
			// Order matters. Coefficients come first, then the top is taken from the baseline.
			// Setting Top derives PeakType and Position, which SetPeakProperties then uses.
			peak.BaseLine.FindCoefficients(ordinate, abscissa, peak);
			peak.Top = peak.BaseLine.GetTopPoint(ordinate, abscissa, peak);
			peak.SetPeakProperties(ordinate, abscissa);
		}

		#region Filter

		/// <summary>
		/// Filters the on minimum sizes.
		/// </summary>
		/// <param name="minimumHeight">The minimum height.</param>
		/// <param name="minimumWidth">The minimum width.</param>
		/// <returns>The index list of removed peaks.</returns>
		public IList<int>FilterOnMinimumSizes(double minimumHeight, double minimumWidth)
		{
			List<int> removedPeaks = new List<int>();
			this._minimumHeight = minimumHeight;
			this._minimumWidth = minimumWidth;

			// Walks backwards so RemoveAt does not shift unvisited entries. Returned indices are
			// descending and refer to positions before removal.
			for (int i = List.Count - 1; i >= 0; i--)
			{
				Peak peak = this[i];

				// Height is compared as an absolute value, so negative peaks pass too. Width here
				// is the base span, not the half-height width. Peaks without a top or a baseline
				// middle are always removed.
				if (XYPosition.IsNaN(peak.Top) || XYPosition.IsNaN(peak.BaseLine.Middle)
					|| Math.Abs(peak.Top.Y - peak.BaseLine.Middle.Y) < this._minimumHeight
					|| Math.Abs(peak.BaseLine.Right.X - peak.BaseLine.Left.X) < this._minimumWidth)
				{
					List.RemoveAt(i);
					removedPeaks.Add(i);
				}
			}

			return removedPeaks;
		}

		/// <summary>
		/// Filters the on start or end X.
		/// </summary>
		/// <param name="startX">The start X.</param>
		/// <param name="endX">The end X.</param>
		/// <returns>The index list of removed peaks.</returns>
		public IList<int> FilterOnStartAndEndX(double startX, double endX)
		{
			List<int> removedPeaks = new List<int>();
			this._startX = startX;
			this._endX = endX;

			for (int i = List.Count - 1; i >= 0; i--)
			{
				Peak peak = this[i];

				// A NaN bound disables that side. A NaN Position fails both comparisons and is
				// kept.
				if ((!double.IsNaN(startX) && peak.Position < this._startX) || (!double.IsNaN(endX) && peak.Position > this._endX))
				{
					List.RemoveAt(i);
					removedPeaks.Add(i);
				}
			}

			return removedPeaks;
		}
		#endregion

		#region Description table

		/// <summary>
		/// Creates a DataTable with all results.
		/// </summary>
		/// <param name="collection">The collection.</param>
		/// <param name="nrOfSignificants">The nr of significants.</param>
		public static DataTable PeakCollectionToDataTable(PeakCollection collection, int nrOfSignificants)
		{
			if (collection == null)
			{
				return null;
			}
			
			DataTable retVal = new DataTable("PeakTable");
			// One buffer is reused for every row; Rows.Add copies its values into a new row. Its
			// order must match the columns added below.
			object[] columns = new object[9];
			retVal.Columns.Add("Index", typeof(int));
			retVal.Columns.Add("Peak position", typeof(double));
			retVal.Columns.Add("Peak height", typeof(double));
			retVal.Columns.Add("Peak area", typeof(double));
			retVal.Columns.Add("Base start", typeof(double));
			retVal.Columns.Add("Base end", typeof(double));
			retVal.Columns.Add("Peak width half", typeof(double));
			// Holds TopHalfTopDifferenceX, the X distance from the top to a half-height crossing.
			retVal.Columns.Add("Peak (1/2)", typeof(double));
			retVal.Columns.Add("Peak sum of derivatives", typeof(double));
			// Suspends notifications and index maintenance while the rows are loaded.
			retVal.BeginLoadData();
			
			// Row numbers start at 1.
			int index = 1;
			if (collection != null)
			{
				foreach (Peak peak in collection)
				{
					columns[0] = index;
					columns[1] = Round.RoundSignificant(peak.Position, nrOfSignificants);
					columns[2] = Round.RoundSignificant(peak.Height, nrOfSignificants);
					columns[3] = Round.RoundSignificant(peak.Area, nrOfSignificants);
					columns[4] = Round.RoundSignificant(peak.BaseStart, nrOfSignificants);
					columns[5] = Round.RoundSignificant(peak.BaseEnd, nrOfSignificants);
					columns[6] = Round.RoundSignificant(peak.WidthHalfHeight, nrOfSignificants);
					columns[7] = Round.RoundSignificant(peak.TopHalfTopDifferenceX, nrOfSignificants);
					columns[8] = Round.RoundSignificant(peak.Derivative, nrOfSignificants);
					index++;
					retVal.Rows.Add(columns);
				}
			}

			retVal.EndLoadData();

			return retVal;
		}

		#endregion

		/// <summary>
		/// Gets or sets the collection.
		/// </summary>
		/// <value>The collection.</value>
		public List<ForwardReverseDataset> PeakSearchDataset {
		    get
		    {
		        return this._functionCollection;
		    }

		    set
		    {
		        this._functionCollection = value;
		    }
		}

		#region Implementation of IEnumerable<Peak>

		IEnumerator<Peak> IEnumerable<Peak>.GetEnumerator()
		{
			foreach (Peak peak in List)
			{
				yield return peak;
			}
		}
		#endregion
	}
}
