using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using System.Collections;
using LanvaVan.Utils;
using System.Data;


namespace LanvaVan.Maths.Commands.Functions
{
    /// <summary>
    /// Represents a collection of regression lines.
    /// </summary>
    [Serializable]
    public class RegressionLineCollection : CollectionBase
    {
        #region Methods

        #region Add

        /// <summary>
        /// Adds a <see cref=" RegressionLine"/> to the collection and returns the index of the added instance,
		/// or -1, if the line is already in the collection.
        /// </summary>
        /// <param name="regressionLine"> The <see cref="RegressionLine"/> instance to add.</param>
        /// <returns>The index of the added regression line. If the instance is already in the collection, -1 gets returned.</returns>
        public int Add(RegressionLine regressionLine)
        {
            // check, if regressionLine is already in our list
			if (List.Contains(regressionLine))
                return -1;
			// compare to all list items
			foreach(RegressionLine tmp in List)
			 {
			    // Distinct instances that describe the same line are also rejected, so repeated
			    // fits are kept once and the caller gets -1 instead of an index.
			    if (regressionLine.IsEqual(tmp))
			    	return -1;
			 }
            // Returns the new index from the underlying list, which is always 0 or more, unlike
            // the duplicate result.
            return List.Add(regressionLine);
        }
		/// <summary>
        /// Builds a table with the results of all regression lines in the given collection.
        /// </summary>
        /// <param name="collection">The regression lines to list.</param>
        /// <param name="nrOfSignificantDigits">The number of significant digits to round to.</param>
        /// <returns>The results table, or null if no collection was given.</returns>
		public static DataTable GetResultDataTable(RegressionLineCollection collection, int nrOfSignificantDigits)
        {
            // we need everything
            if (collection == null)
                return null;
            
            DataTable results_table = new DataTable("RegressionTable");
            // One buffer is reused for every row. Rows.Add copies the values into the new row, so
            // later writes do not change rows already added. Any slot not written for a line keeps
            // the value from the line before it.
            object[] results_data = new object[13];
            results_table.Columns.Add("Start X", typeof(double));
            results_table.Columns.Add("Start Y", typeof(double));
            results_table.Columns.Add("End X", typeof(double));
            results_table.Columns.Add("End Y", typeof(double));
            results_table.Columns.Add("Number of points", typeof(int));
            results_table.Columns.Add("Function", typeof(string));
            results_table.Columns.Add("Intercept", typeof(string));
            results_table.Columns.Add("Slope", typeof(string));
            results_table.Columns.Add("1/Slope", typeof(string));
			results_table.Columns.Add( Symbols.Sigma + " of Intercept", typeof(string));
			results_table.Columns.Add( Symbols.Sigma + " of Slope", typeof(string));
            results_table.Columns.Add("χ² (Chi ²)", typeof(string));
            results_table.Columns.Add("Correlation coefficient", typeof(string));
           // Suspends notifications and index maintenance while rows are loaded. It must be paired
           // with EndLoadData below.
           results_table.BeginLoadData();

            foreach (RegressionLine line in collection)
            {
                results_data[0] = Round.RoundSignificant(line.PlotFunction.InputStart, nrOfSignificantDigits);
                // Start Y is the fitted function evaluated at the start X, not a measured point.
                results_data[1] = Round.RoundSignificant(line.PlotFunction.Value(line.PlotFunction.InputStart), nrOfSignificantDigits);

                results_data[2] = Round.RoundSignificant(line.PlotFunction.InputEnd, nrOfSignificantDigits);
                results_data[3] = Round.RoundSignificant(line.PlotFunction.Value(line.PlotFunction.InputEnd), nrOfSignificantDigits);
				results_data[4] = line.NumberOfPointsUsed;

                // The function text uses the same number of significant digits as the numeric
                // columns.
                results_data[5] = line.PlotFunction.Function.ToString(nrOfSignificantDigits);

                // A two-coefficient polynomial is a straight line a + b*x. Index 0 is the
                // intercept and index 1 is the slope, so all three statistics columns are filled.
                // For example, coefficients 2 and 4 give intercept 2, slope 4 and 1/Slope 0.25.
                if (line.PlotFunction.Function is LanvaVan.Maths.Functions.Polynomial<double> && line.PlotFunction.Function.Coefficients.Count == 2)
                {
                    double intercept = Round.RoundSignificant(line.PlotFunction.Function.Coefficients[0], nrOfSignificantDigits);
                    double slope = Round.RoundSignificant(line.PlotFunction.Function.Coefficients[1], nrOfSignificantDigits);
                    // A slope of exactly zero gives infinity here, because floating-point division
                    // by zero does not throw.
                    double reciprocalSlope = Round.RoundSignificant(1.0 / line.PlotFunction.Function.Coefficients[1], nrOfSignificantDigits);
                    results_data[6] = intercept.ToString();
                    results_data[7] = slope.ToString();
					results_data[8] = reciprocalSlope.ToString();
					
					double sigma1 = Round.RoundSignificant(line.SigmaIntercept, nrOfSignificantDigits);
                    double sigma2 = Round.RoundSignificant(line.SigmaSlope, nrOfSignificantDigits);
                    double chiSquare = Round.RoundSignificant(line.ChiSquare, nrOfSignificantDigits);
                    results_data[9] = sigma1.ToString();
                    results_data[10] = sigma2.ToString();
                    results_data[11] = chiSquare.ToString();
				}
                else if (line.PlotFunction.Function is LanvaVan.Maths.Functions.Polynomial<double>)
                {
                    
					// The index i follows the coefficient position as the loop walks through the
					// coefficients.
					int i=0;
                    foreach (double coefficient in line.PlotFunction.Function.Coefficients)
                    {
                        double rounded_coefficient = LanvaVan.Utils.Round.RoundSignificant(coefficient, nrOfSignificantDigits);
                        double reciprocal_coefficient = LanvaVan.Utils.Round.RoundSignificant((double)1.0 / (double)coefficient, nrOfSignificantDigits);
                        
						// The test runs after rounding, so a coefficient that is tiny relative to
						// the chosen digits also counts as zero here.
						if (rounded_coefficient == 0.000000 && line.PlotFunction.Function.Coefficients.Count <= 2)
						{
							i=i+1;
							results_data[6] = "0";
						}
						else 
						{
							if (i==0)
							{
                        		// Higher-order polynomials have no single intercept or slope, so
                        		// these columns show "-".
                        		if (line.PlotFunction.Function.Coefficients.Count <= 2)
                        		    results_data[6] = rounded_coefficient.ToString();
                        		else
                        		    results_data[6] = "-";
							}
							else if (i==1)
							{
							
								
								if (line.PlotFunction.Function.Coefficients.Count <= 2)
								{
									results_data[7] = rounded_coefficient.ToString();
									results_data[8] = reciprocal_coefficient.ToString();
									// Only the first two coefficients matter for the table, so the
									// loop stops once the slope position is handled.
									break;
								}
								else
								{
									results_data[7] = "-";
									results_data[8] = "-";
									break;
								}							
							}
							++i;	
						}
									
                    }
                    // Sigmas and chi-square are only reported for straight lines.
                    results_data[9] = "-";
                    results_data[10] = "-";
                    results_data[11] = "-";
                }
                // This uses Equals because double.Equals treats NaN as equal to NaN, while ==
                // would always be false. When the correlation was never computed, "-" is shown
                // instead.
                if (!line.CorrelationCoefficient.Equals(double.NaN))
                {
                    double correlation_coefficient = Round.RoundSignificant(line.CorrelationCoefficient, nrOfSignificantDigits);
                    results_data[12] = correlation_coefficient.ToString();
                }
                else
                    results_data[12] = "-";
                // Each line in the collection gives exactly one row, in collection order.
                results_table.Rows.Add(results_data);
            }
            results_table.EndLoadData();

            return results_table;
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a specific <see cref="RegressionLine"/> at the specified index.
        /// </summary>
        /// <param name="index">The index of the desired <see cref="RegressionLine "/> instance.</param>
        /// <returns>The desired <see cref="RegressionLine"/> instance.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If an instance at the specified index does not exist.</exception>
        public RegressionLine this[int index]
        {
            get
            {
                // The cast with as returns null instead of throwing if the stored item is not a
                // RegressionLine. An index out of range still throws.
                return List[index] as RegressionLine;
            }
            set
            {
                // The setter skips the duplicate checks in Add, so assigning through the indexer
                // can put an equal line into the collection.
                List[index] = value;
            }
        }
        #endregion
    }
}
