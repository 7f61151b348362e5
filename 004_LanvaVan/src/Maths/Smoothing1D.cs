/*
 * Smooths and filters one-dimensional series of numbers, given as IList or Array values that are
 * converted to double. Most public methods build a coefficient kernel or filter object through a
 * private factory and pass the samples to its ProcessSamples. The FFT path works differently: it
 * transforms the samples, zeroes unwanted frequency bins, transforms back and rescales. Median and
 * spike rejection work directly on sliding windows over the input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanvaVan.Maths.Filters;
using LanvaVan.Maths.Fourier;
using LanvaVan.Maths.LinearAlgebra;

namespace LanvaVan.Maths
{
	/// <summary>
	/// Filter functions (Smoothing1D).
	/// </summary>
    public class Smoothing1D
   {

      public static IList FftFiltering(FilterType filterType, IList valList, double samplingRate, double cutOffFrequency1, double cutOffFrequency2)
      {
         double[] fftSamples = new double[valList.Count];
         // sampleTime is the length of the record in seconds. For example, 1000 samples at 100 Hz
         // give 10 s, so the lowest accepted cutoff is 1/10 = 0.1 Hz, the spacing of the FFT bins.
         double sampleTime = valList.Count / samplingRate;
         if (cutOffFrequency1 < 1 / sampleTime)
         {
            throw new ArgumentOutOfRangeException("Cannot filter frequencies below sampling rate.");
         }
         if (filterType == FilterType.BandStop || filterType == FilterType.BandPass)
         {
            if (cutOffFrequency2 <= cutOffFrequency1)
            {
               throw new ArgumentOutOfRangeException("Second frequency must be higher than first.");
            }
         }
         int i = 0;
         foreach (object val in valList)
            fftSamples[i++] = Convert.ToDouble(val);

         // FftFilter transforms the array in place. Because of that, the original mean below is
         // taken from valList, not from fftSamples.
         fftSamples = FftFilter(filterType, fftSamples, samplingRate, cutOffFrequency1, cutOffFrequency2, sampleTime);
         double originalMeanValue = Statistics.MeanAbs(valList);

         // Scale FFT-filtered data to match original data more properly.

         double fftMeanValue = Statistics.MeanAbs(fftSamples);
         // If filtering removes everything, fftMeanValue is zero and the output is left unscaled.
         double factor = fftMeanValue != 0 ? originalMeanValue / fftMeanValue : 1.0;

         // A new List<double> is returned, and valList is left untouched.
         IList result = new List<double>();
         for (i = 0; i < fftSamples.Length; i++)
            result.Add(fftSamples[i] * factor);

         return result;
      }

      /// <summary>
      /// Works like the IList overload, but the scaled values are written back into the filtered
      /// array, which is returned.
      /// </summary>
      public static double[] FftFiltering(FilterType filterType, Array valList, double samplingRate, double cutOffFrequency1, double cutOffFrequency2)
      {
         double[] fftSamples = new double[valList.Length];
         double sampleTime = valList.Length / samplingRate;
         if (cutOffFrequency1 < 1 / sampleTime)
         {
            throw new ArgumentOutOfRangeException("Cannot filter frequencies below sampling rate.");
         }
         if (filterType == FilterType.BandStop || filterType == FilterType.BandPass)
         {
            if (cutOffFrequency2 <= cutOffFrequency1)
            {
               throw new ArgumentOutOfRangeException("Second frequency must be higher than first.");
            }
         }
         
         int i = 0;
         foreach (object val in valList)
            fftSamples[i++] = Convert.ToDouble(val);

			fftSamples = FftFilter(filterType, fftSamples, samplingRate, cutOffFrequency1, cutOffFrequency2, sampleTime);			
			double originalMeanValue = Statistics.MeanAbs(valList);

			// Scale FFT-filtered data to match original data more properly.

			double fftMeanValue = Statistics.MeanAbs(fftSamples);
			double factor = fftMeanValue != 0 ? originalMeanValue / fftMeanValue : 1.0;

			for( i = 0; i < fftSamples.Length; i ++ )
				fftSamples[ i ] *= factor;
			
			return fftSamples;	
      }

	  
	  /// <summary>
	  /// Expects fftList to hold the real-FFT output as consecutive pairs, so each pair at i and
	  /// i+1 is one frequency bin. Clearing both entries of a pair removes that bin before the
	  /// inverse transform.
	  /// </summary>
	  private static double[] FftFilter( FilterType filterType, double[] fftList, double samplingRate, double cutOffFrequency1, double cutOffFrequency2, double sampleTime )
	  {

		  FourierCore.RFFT(fftList, FourierDirection.Forward);

		  for( int i = 0; i < fftList.Length; i += 2 )
		  {
			  // i / 2 is integer division, giving the bin number, which is then divided by the
			  // record length. For example, i = 20 with sampleTime = 10 s gives bin 10 and 1 Hz.
			  double frequency = i / 2 / sampleTime;

			  bool filterPoint = false;

			  switch( filterType )
			  {
				  case FilterType.LowPass:
					  // The comparison is strict, so a bin exactly at the cutoff is kept for
					  // LowPass and HighPass. BandStop removes its bounds inclusively, and
					  // BandPass keeps them.
					  if( frequency > cutOffFrequency1 )
						  filterPoint = true;
					  break;
				  case FilterType.HighPass:
					  if( frequency < cutOffFrequency1 )
						  filterPoint = true;
					  break;
				  case FilterType.BandStop:
					  if( frequency >= cutOffFrequency1 && frequency <= cutOffFrequency2 )
						  filterPoint = true;
					  break;
				  case FilterType.BandPass:
					  if( frequency < cutOffFrequency1 || frequency > cutOffFrequency2 )
						  filterPoint = true;
					  break;
				  default:
					  throw new Exception( "Filter type not supported" );
			  }

			  if( filterPoint )
			  {
				  fftList[ i] = 0;
				  fftList[ i + 1 ] = 0;
			  }
		  }

		  FourierCore.RFFT(fftList, FourierDirection.Backward);

		  return fftList;
	  }
      /// <summary>
      /// Each output is the median of a window of width values starting width / 2 before i, clipped
      /// to the list bounds. For width 5 at i = 0, the window runs 0..2 and holds 3 values. With an
      /// even width the window extends one more to the right than to the left.
      /// </summary>
      public static List<double> MedianFiltering(IList valList, int width)
      {
         List<double> result = new List<double>();
         for (int i = 0; i < valList.Count; i++)
         {
            List<double> window = new List<double>();
            int start = i - (width / 2);
            int end = (start + width) - 1;
            if (start < 0)
            {
               start = 0;
            }
            if (end >= valList.Count)
            {
               end = valList.Count - 1;
            }
            for (int j = start; j <= end; j++)
            {
               window.Add(Convert.ToDouble(valList[j]));
            }
            window.Sort();
            int count = window.Count;
            // Only windows holding more than one value add an output. A window of one value adds
            // nothing, so the result can be shorter than valList.
            if (count > 1)
            {
               if ((count % 2) == 0)
               {
                  // For an even count such as 4, (4 + 1) / 2 - 1 = 1 and (4 + 1) / 2 = 2, the two
                  // middle indices. For an odd count of 3 the single index is 1.
                  result.Add(Statistics.Mean((double) window[((count + 1) / 2) - 1], (double) window[(count + 1) / 2]));
               }
               else
               {
                  result.Add(Convert.ToDouble(window[((count + 1) / 2) - 1]));
               }
            }
         }
         return result;
      }

      public static double[] MedianFiltering(Array valList, int width) {
          double[] result = new double[valList.Length];
          for (int i = 0; i < valList.Length; i++) {
              // The window holds the raw boxed elements and is sorted with the default comparer,
              // so they must be mutually comparable. Windows of a single value leave result[i] at
              // its initial 0.
              List<object> window = new List<object>();
              int start = i - (width / 2);
              int end = (start + width) - 1;
              if (start < 0) {
                  start = 0;
              }
              if (end >= valList.Length) {
                  end = valList.Length - 1;
              }
              for (int j = start; j <= end; j++) {
                  window.Add(valList.GetValue(j));
              }
              window.Sort();
              int count = window.Count;
              if (count > 1) {
                  if ((count % 2) == 0) {
                      result[i] = Statistics.Mean(window[((count + 1) / 2) - 1], window[(count + 1) / 2]);
                  } else {
                      result[i] = Convert.ToDouble(window[((count + 1) / 2) - 1]);
                  }
              }
          }
          return result;
      }

		public static List<double> MeanFiltering( IList valList, int nrOfPoints )
      {
			return GetMeanFilter( nrOfPoints ).ProcessSamples( valList );
      }

		public static List<double> GaussianFiltering( IList valList )
      {
        // With no sigma supplied, the standard deviation of the data itself is used as the
        // Gaussian sigma.
        return GaussianFiltering(valList, Statistics.StdDev(valList));
      }

		public static List<double> GaussianFiltering( IList valList, double sigma )
      {
			return GetGaussianFilter( sigma ).ProcessSamples( valList );
      }

		public static List<double> BinomialFiltering( IList valList, int nrOfPoints )
      {
			return GetBinomialFilter( nrOfPoints ).ProcessSamples( valList );
      }

		public static List<double> FirFiltering( FilterType filterType, IList valList, double samplingRate, double cutOffFrequency1, double cutOffFrequency2, int halfOrder )
      {
			return GetFirFilter( filterType, samplingRate, cutOffFrequency1, cutOffFrequency2, halfOrder ).ProcessSamples( valList );
      }

		public static List<double> IirFiltering( FilterType filterType, IList valList, double samplingRate, double cutOffFrequency1, double cutOffFrequency2, double width )
		{
			return GetIirFilter( filterType, samplingRate, cutOffFrequency1, cutOffFrequency2, width ).ProcessSamples( valList );
		}

      public static double[] SpikeRejectionFiltering(Array array)
      {
          // Arrays implement IList, so the cast routes to the list overload, and the list is then
          // copied to an array.
          return SpikeRejectionFiltering((IList)array).ToArray();
      }

      public static List<double> SpikeRejectionFiltering(IList valList)
      {
         // Null input gives a null result instead of throwing.
         if (valList == null)
         {
            return null;
         }
         int index;
         int halfWidth = 2;
         int end = valList.Count - 2;
         int size = 5;
         List<double> result = new List<double>(valList.Count);
         // With four values or fewer there is no interior point with two neighbours on each side,
         // so the values are copied unchanged.
         if (end <= halfWidth)
         {
            foreach (object value in valList)
            {
               result.Add(Convert.ToDouble(value));
            }
            return result;
         }
         for (index = 0; index < halfWidth; index++)
         {
            result.Add(Convert.ToDouble(valList[index]));
         }
         double[] yList = new double[size];
         // Each interior point is tested against the two points on each side. The first two and
         // last two points are always copied unchanged.
         for (index = halfWidth; index < end; index++)
         {
            int n = 0;
            for (int i = index - halfWidth; i <= (index + halfWidth); i++)
            {
               yList[n++] = Convert.ToDouble(valList[i]);
            }
            double meanLeft = (yList[0] + yList[1]) / 2.0;
            double meanRight = (yList[3] + yList[4]) / 2.0;
            double diffLeft = Math.Abs((double) (yList[0] - yList[1]));
            double diffRight = Math.Abs((double) (yList[3] - yList[4]));
            // A point is treated as a spike when it lies on the same side of both neighbour-pair
            // means, and its distance from them, |2c − meanLeft − meanRight|, exceeds the spread
            // of the two pairs. For [1,1,10,1,1], both means are 1 and both diffs are 0. Since |20
            // − 2| = 18 > 0, the 10 becomes (1 + 1) / 2 = 1.
            if ((Maths.GetSign(yList[2] - meanLeft) == Maths.GetSign(yList[2] - meanRight)) && (Math.Abs((double) (((yList[2] + yList[2]) - meanLeft) - meanRight)) > (diffLeft + diffRight)))
            {
               result.Add((meanLeft + meanRight) / 2.0);
            }
            else
            {
               result.Add(Convert.ToDouble(valList[index]));
            }
         }
         for (index = end; index < valList.Count; index++)
         {
            result.Add(Convert.ToDouble(valList[index]));
         }
         return result;
      }

      public static List<double> SavitzkyGolayFiltering(IList valList, int nrPointsLeft, int nrPointsRight, int derivativeOrder, int polynomialOrder)
      {
			// The kernel spans nrPointsLeft + nrPointsRight + 1 samples, so shorter input is
			// rejected.
			if( valList.Count < nrPointsLeft + nrPointsRight + 1 )
          {
              throw new ArgumentOutOfRangeException("Array list is too small for requested number of points.");
          }
		
			return GetSavitzkyGolayFilter( nrPointsLeft, nrPointsRight, derivativeOrder, polynomialOrder ).ProcessSamples( valList );
      }

      static public List<double> SavitzkyGolayFiltering(IList<double> valList, IList<double> abscissaValList, int nrPointsLeft, int nrPointsRight, int derivativeOrder, int polynomialOrder)
      {
         if (valList.Count < nrPointsLeft + nrPointsRight + 1)
            throw new ArgumentOutOfRangeException("List is too small for requested number of points.");

         List<double> result = GetSavitzkyGolayFilter(nrPointsLeft, nrPointsRight, derivativeOrder, polynomialOrder).ProcessSamples(valList);
         // For a first derivative each output is divided by the mean abscissa spacing.
         if (derivativeOrder == 1)
         {
            // The spacing is the mean step between the first and last abscissa. For example, 11
            // points from 0 to 10 give (10 − 0) / 10 = 1.
            double spacing = (abscissaValList[abscissaValList.Count - 1] - abscissaValList[0]) / (abscissaValList.Count - 1);
            for (int i = 0; i < result.Count; i++)
               result[i] /= spacing;
         }
         return result;
      }

		static private IOfflineFilter GetMeanFilter( int nrOfPoints )
		{
			// Each of the nrOfPoints taps weighs 1/nrOfPoints. For example, 4 points give 0.25
			// each, summing to 1.
			double[] coefficients = new double[ nrOfPoints ];
			for( int n = 0; n < nrOfPoints; n ++ )
			{
				coefficients[ n ] = 1.0 / (double)nrOfPoints;
			}

			return new OfflineConvolution( new FilterCoefficients( coefficients ) );
		}

		static private IOfflineFilter GetGaussianFilter( double sigma )
		{
			int kMinMax = 25;
            double minValue = 1e-30; // was 1e-300; however, greater precision alters Gaussian convolution results

			List<Double> values = new List<Double>();
			// Samples the Gaussian at integer offsets −25 through 24, so at most 50 taps.
			// Negligible tails below minValue are dropped before normalizing, which keeps narrow
			// sigmas from producing long runs of near-zero taps.
			for( int n = - kMinMax; n < kMinMax; n ++ )
			{
				double value = Statistics.GaussianDistribution1D( n, 0.0, sigma );

				if( value > minValue )
					values.Add( value );
			}

			FilterCoefficients coefficients = new FilterCoefficients( values );
			coefficients.Normalize();

			return new OfflineConvolution( coefficients );
		}

		static private IOfflineFilter GetBinomialFilter( int nrOfPoints )
		{
			// Binomial coefficients of order nrOfPoints − 1 are passed through as the kernel.
			return new OfflineConvolution( new FilterCoefficients( Statistics.GetBinomialCoefficients( nrOfPoints - 1 ) ) );
		}

		static private IOfflineFilter GetFirFilter( FilterType filterType, double samplingRate, double cutOffFrequency1, double cutOffFrequency2, int halfOrder )
		{			
			FilterCoefficients c = null;

			switch( filterType )
			{
				case FilterType.LowPass:
					c = FirCoefficients.LowPass( samplingRate, cutOffFrequency1, halfOrder );
					break;

				case FilterType.HighPass:
					c = FirCoefficients.HighPass( samplingRate, cutOffFrequency1, halfOrder );
					break;

				case FilterType.BandPass:
					c = FirCoefficients.BandPass( samplingRate, cutOffFrequency1, cutOffFrequency2, halfOrder );
					break;

				case FilterType.BandStop:
					c = FirCoefficients.BandStop( samplingRate, cutOffFrequency1, cutOffFrequency2, halfOrder );
					break;

				default:
					// A filter type outside the four handled cases yields null instead of a
					// filter.
					return null;
			}

			return new OfflineConvolution( c );
		}

		private static IirFilter GetIirFilter(FilterType filterType, double samplingRate, double cutOffFrequency1, double cutOffFrequency2, double width)
		{
			FilterCoefficients c = null;

			switch (filterType)
			{
				case FilterType.LowPass:
					c = IirCoefficients.LowPass(samplingRate, cutOffFrequency1, width);
					break;

				case FilterType.HighPass:
					c = IirCoefficients.HighPass(samplingRate, cutOffFrequency1, width);
					break;

				case FilterType.BandPass:
					// Band filters take both cutoffs but not the width, which is used only by
					// LowPass and HighPass.
					c = IirCoefficients.BandPass(samplingRate, cutOffFrequency1, cutOffFrequency2);
					break;

				case FilterType.BandStop:
					c = IirCoefficients.BandStop(samplingRate, cutOffFrequency1, cutOffFrequency2);
					break;

				default:
					return null;
			}

			return new IirFilter(c);
		}
		
		private static IOfflineFilter GetSavitzkyGolayFilter( int nrPointsLeft, int nrPointsRight, int derivativeOrder, int polynomialOrder )
		{
			// A polynomial of order p has no nonzero derivative above order p, so such requests
			// are rejected before any solving.
			if( derivativeOrder > polynomialOrder )
			{
				throw new ArgumentOutOfRangeException( "Order of derivative shouldn't be larger than polynomial order." );
			}

			// Setup a system of normal equations
			// AC = M ... (7.4.3), to derive convolution coefficients which will
			// compute the smoothed values in first column of C.
			// http://www.nrbook.com/a/bookcpdf/c14-8.pdf

			Matrix a = new Matrix( polynomialOrder + 1, polynomialOrder + 1 );
			Vector b = new Vector( polynomialOrder + 1 );

			// Fills the normal-equation matrix: a[i, j] is the sum, over window offsets j′ from
			// −left to right, of j′^(i+j). The loop runs over every power n = i + j from 0 to 2 ×
			// polynomialOrder.
			for( int n = 0; n <= ( polynomialOrder << 1 ); n ++ )
			{
				// The centre offset 0 adds 0^0 = 1 only to the n = 0 sum and adds nothing to
				// higher powers.
				double v = n != 0 ? 0 : 1;
				
				for( int j = 1; j <= nrPointsRight; j ++ )
				{
					v += Math.Pow((double)j, (double)n );
				}

				for( int j = 1; j <= nrPointsLeft; j ++ )
				{
					v += Math.Pow(- (double)j, (double)n );
				}

				// Spreads v onto every cell whose indices sum to n and stay within the matrix. For
				// polynomialOrder 2 and n = 2, kMin = 2 and k = −2, 0, 2 fill (0,2), (1,1) and
				// (2,0).
				int kMin = Math.Min( n, 2 * polynomialOrder - n );

				for( int k = - kMin; k <= kMin; k += 2 )
				{
					a[ ( n + k ) /2, ( n - k ) /2 ] = v; 
				}
			}

			for( int m = 0; m <= polynomialOrder; m ++ )
			{
				b[ m ] = 0.0;
			}

			// The right-hand side is the unit vector at derivativeOrder. The solution therefore
			// gives the polynomial whose values at each offset are the convolution weights for
			// that derivative.
			b[ derivativeOrder ] = 1.0;
			
			Matrix c = a.Solve( b );
				
			// Normalize
			double[] coefficients = new double[ nrPointsLeft + nrPointsRight + 1 ];
			
			for( int n = - nrPointsLeft ; n <= nrPointsRight; n ++ )
			{
				// Process the filter
				double sum = c[ 0, 0 ];
				// fac is multiplied by n on every step, so c[m, 0] is weighted by n^m. The weight
				// for offset n is the polynomial evaluated at n.
				double fac = 1.0;
				
				for( int m = 1; m <= polynomialOrder; m ++ )
				{
					sum += c[ m, 0 ] * ( fac = fac * n );
				}
				
				coefficients[ n + nrPointsLeft ] = sum;
				
			}
			
			// The kernel is padded to odd length 2 × max(left, right) + 1 with the zero offset in
			// the middle. For left = 1 and right = 3, the length is 7, startIndex = 2, the five
			// weights fill indices 2..6, and offset 0 lands at index 3, the centre.
			int nrPoints = Math.Max( nrPointsLeft, nrPointsRight );
			Complex[] complex = new Complex[ 2 * nrPoints + 1 ];

			// Asymmetric filtering adds extra zeros
			int startIndex = 0;

			if( nrPointsRight > nrPointsLeft )
			{
				startIndex = nrPointsRight - nrPointsLeft;
			}

			for( int n = 0; n < coefficients.Length; n ++ )
			{
				complex[ startIndex + n ] = (Complex)coefficients[ n ];
			}

			return new OfflineConvolution( new FilterCoefficients( complex ) );
		}
   }
} 
