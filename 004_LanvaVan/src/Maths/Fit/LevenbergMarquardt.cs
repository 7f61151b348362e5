using System;
using System.Collections.Generic;
using LanvaVan.Maths.LinearAlgebra;

namespace LanvaVan.Maths.Fit.LevenbergMarquardt
{
	/// <summary>
	/// Levenberg-Marquardt least squares fit of the Butler-Volmer curve
	/// i(E) = i0 * (exp(ka * (E - Ecorr)) - exp(-kc * (E - Ecorr))) to measured (E, i) points.
	/// The parameters are, in this order, i0 (CorrosionCurrent), kc (Slope1), ka (Slope2), Ecorr
	/// (EcorrosionObserved) and Rp; the first NumberOfFitParameters of them are varied, the others
	/// are kept.
	/// </summary>
	public class LevenbergMarquardt
	{
		/// <summary>
		/// The parameters of the corrosion curve.
		/// </summary>
		public class FitParameters
		{
			/// <summary>
			/// The corrosion current i0.
			/// </summary>
			public double CorrosionCurrent { get; set; }

			/// <summary>
			/// The cathodic exponent kc (ln 10 / cathodic Tafel slope).
			/// </summary>
			public double Slope1 { get; set; }

			/// <summary>
			/// The anodic exponent ka (ln 10 / anodic Tafel slope).
			/// </summary>
			public double Slope2 { get; set; }

			/// <summary>
			/// The corrosion potential Ecorr.
			/// </summary>
			public double EcorrosionObserved { get; set; }

			/// <summary>
			/// The polarisation resistance.
			/// </summary>
			public double Rp { get; set; }

			public int NumberOfParameters { get; set; }

			public int NumberOfFitParameters { get; set; }

			/// <summary>
			/// True when one of the parameters is NaN.
			/// </summary>
			public bool IsNaN
			{
				get
				{
					foreach (double value in AsVector)
					{
						if (double.IsNaN(value))
						{
							return true;
						}
					}
					return false;
				}
			}

			/// <summary>
			/// The parameters in fit order: i0, kc, ka, Ecorr, Rp.
			/// </summary>
			public double[] AsVector
			{
				get { return new[] { CorrosionCurrent, Slope1, Slope2, EcorrosionObserved, Rp }; }
				set
				{
					CorrosionCurrent = value[0];
					Slope1 = value[1];
					Slope2 = value[2];
					EcorrosionObserved = value[3];
					Rp = value[4];
				}
			}
		}

		private const double LambdaStart = 1e-3;
		private const double LambdaMax = 1e12;
		private const double RelativeTolerance = 1e-10;

		private int _numberOfFitParameters = 3;
		private int _numberOfParameters = 5;

		/// <summary>
		/// Sets how many parameters there are and how many of them (the first ones) are varied.
		/// </summary>
		public void Initialize(int numberOfFitParameters, int numberOfParameters)
		{
			if (numberOfParameters < 4 || numberOfParameters > 5)
			{
				throw new ArgumentOutOfRangeException("numberOfParameters");
			}
			if (numberOfFitParameters < 1 || numberOfFitParameters > 4 || numberOfFitParameters > numberOfParameters)
			{
				throw new ArgumentOutOfRangeException("numberOfFitParameters");
			}
			_numberOfFitParameters = numberOfFitParameters;
			_numberOfParameters = numberOfParameters;
		}

		/// <summary>
		/// Fits the curve to (x, y), starting from parameters, and leaves the result in parameters.
		/// Stops when an accepted step changes chi-square by less than a relative 1e-10, when no
		/// step lowers it any more, or after maxIterations. Returns the number of iterations done;
		/// chiSquare is the sum of the squared residuals of the result.
		/// </summary>
		public int Fit(List<double> x, List<double> y, int maxIterations, out double chiSquare, ref FitParameters parameters)
		{
			if (x == null || y == null || x.Count != y.Count)
			{
				throw new ArgumentException("x and y must have the same number of points.");
			}
			if (x.Count < _numberOfFitParameters)
			{
				throw new ArgumentException("Too few points for the number of fit parameters.");
			}

			double[] p = parameters.AsVector;
			int nFit = _numberOfFitParameters;
			double lambda = LambdaStart;
			chiSquare = ChiSquare(x, y, p);
			int iteration = 0;

			while (iteration < maxIterations && lambda < LambdaMax)
			{
				iteration++;

				// Normal equations J^T J delta = J^T r of the free parameters.
				var alpha = new Matrix(nFit, nFit);
				var beta = new Vector(nFit);
				var derivatives = new double[4];
				for (int n = 0; n < x.Count; n++)
				{
					double residual = y[n] - Derivatives(x[n], p, derivatives);
					for (int i = 0; i < nFit; i++)
					{
						beta[i] += derivatives[i] * residual;
						for (int j = 0; j < nFit; j++)
						{
							alpha[i, j] += derivatives[i] * derivatives[j];
						}
					}
				}
				for (int i = 0; i < nFit; i++)
				{
					// Marquardt's scaling keeps the step sensible for parameters of very
					// different size (i0 ~ 1e-6 A, k ~ 20 1/V).
					alpha[i, i] *= 1.0 + lambda;
				}

				Vector delta;
				try
				{
					delta = alpha.Solve(beta);
				}
				catch (SingularMatrixException)
				{
					lambda *= 10.0;
					continue;
				}

				var trial = (double[])p.Clone();
				for (int i = 0; i < nFit; i++)
				{
					trial[i] += delta[i];
				}
				double chiSquareTrial = ChiSquare(x, y, trial);

				if (chiSquareTrial < chiSquare)
				{
					bool converged = chiSquare - chiSquareTrial <= RelativeTolerance * chiSquare;
					p = trial;
					chiSquare = chiSquareTrial;
					lambda /= 10.0;
					if (converged)
					{
						break;
					}
				}
				else
				{
					lambda *= 10.0;
				}
			}

			parameters.AsVector = p;
			return iteration;
		}

		/// <summary>
		/// The curve at x; fills d with its derivatives to i0, kc, ka and Ecorr.
		/// </summary>
		private static double Derivatives(double x, double[] p, double[] d)
		{
			double v = x - p[3];
			double anodic = Math.Exp(p[2] * v);
			double cathodic = Math.Exp(-p[1] * v);
			d[0] = anodic - cathodic;
			d[1] = p[0] * v * cathodic;
			d[2] = p[0] * v * anodic;
			d[3] = -p[0] * (p[2] * anodic + p[1] * cathodic);
			return p[0] * (anodic - cathodic);
		}

		private static double ChiSquare(List<double> x, List<double> y, double[] p)
		{
			double sum = 0.0;
			for (int n = 0; n < x.Count; n++)
			{
				double v = x[n] - p[3];
				double residual = y[n] - p[0] * (Math.Exp(p[2] * v) - Math.Exp(-p[1] * v));
				sum += residual * residual;
			}
			return double.IsNaN(sum) ? double.PositiveInfinity : sum;
		}
	}
}
