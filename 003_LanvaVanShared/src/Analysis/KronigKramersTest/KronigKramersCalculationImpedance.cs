/*
 * Checks impedance data by weighted linear least squares against a model made of a constant, terms
 * in ω and 1/ω, and element terms r/(1+(ωτ)²). The constructor keeps the real parts, undoes the
 * sign of the given negative imaginary parts and converts frequencies with
 * Trigonometry.ToAngularFrequency. Each Calculate method spaces time constants log-evenly between
 * bounds set by the first and last frequency and _fext, and weights each point by 1/|Z|². It then
 * builds normal equations AA·r = BB and solves them with Solve_GaussJordan. CalculateComplex fits
 * both parts at once, CalculateImaginary fits the imaginary part and derives the real one, and
 * CalculateReal does the reverse; all append their results to the inherited lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Maths.LinearAlgebra;
using LanvaVan.Maths;

namespace LanvaVan.Shared.Analysis.KronigKramersTest
{
    internal class KronigKramersCalculationImpedance : KronigKramersCalculation 
    {
        #region KK-Test with only Zr and Zi
        
        private readonly List<double> _zI;
        /// <summary>
        /// Holds the imaginary part with the sign of the passed-in negated values undone.
        /// </summary>
        private readonly List<double> _zII;

       

        /// <summary>
        /// zI is kept by reference, so later caller changes reach the fit, while zIIMinus is copied
        /// negated; all three lists must be index-aligned and equally long, since every loop reads
        /// them with the same fi.
        /// </summary>
        public KronigKramersCalculationImpedance(List<double> zI, List<double> zIIMinus, List<double> frequencies,int numberOfCircuits, int fext)
        {
            _zI = zI;
            _zII = ChangeSignInList(zIIMinus);
            _angularFreqs = new List<double>();
            foreach (double freq in frequencies)
            {
                _angularFreqs.Add(Trigonometry.ToAngularFrequency(freq));
            }
            _numberOfCircuits = numberOfCircuits;
            _fext = fext;
        }

        public override void CalculateComplex()
        {
            // Caps the unknowns at the number of points; N must also be at least 2, because rows 1
            // and N-1 of AA are written, and an empty frequency list fails at _angularFreqs[0].
            if (_numberOfCircuits > _angularFreqs.Count)
            {
                throw new ArgumentException("Number of circuits may not exceed the number of measurements");
            }

            int NumberOfCircuits = _numberOfCircuits;
            double[,] timeMatrix = new double[_angularFreqs.Count, NumberOfCircuits];

            double[] tau = new double[NumberOfCircuits];
            double[] Weight = new double[_angularFreqs.Count];

          

            Matrix AA = new Matrix(NumberOfCircuits, NumberOfCircuits);
            Vector BB = new Vector(NumberOfCircuits);

            // tau[0] = fext/ω_first and tau[N-1] = 1/(fext·ω_last); for example fext = 1 with ω
            // running from 10 to 1000 gives bounds 0.1 and 0.001.
            tau[0] = _fext / _angularFreqs[0];
            tau[NumberOfCircuits - 1] = 1.0 / (_fext * _angularFreqs[_angularFreqs.Count - 1]);

            Vector rArray;
            double[] xm, ym;

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                // Modulus weighting: small |Z| points count more, and a point with both parts zero
                // gets an infinite weight.
                Weight[fi] = 1.0 / (_zI[fi] * _zI[fi] + _zII[fi] * _zII[fi]);
            }

            for (int k = 1; k < NumberOfCircuits - 1; k++)
            {
                // Log-even spacing tau[k] = tau[0]·(tau[N-1]/tau[0])^(k/(N-1)); with N = 3, tau[0]
                // = 0.1 and tau[2] = 0.001 this gives tau[1] = 0.01.
                tau[k] = tau[0] * Math.Exp((k) / (NumberOfCircuits - 1.0) * Math.Log(tau[NumberOfCircuits - 1] / tau[0]));
            }

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                for (int k = 0; k < NumberOfCircuits; k++)
                {
                    // Weighted real response w/(1+(ωτk)²) of element k at point fi, reused by
                    // every row of the normal equations below.
                    timeMatrix[fi, k] = Weight[fi] / (1.0 + Math.Pow(_angularFreqs[fi] * tau[k], 2.0));
                }
            }

            // Row 0 is the equation for r[0], the constant real offset; rows 2..N-2 belong to the
            // elements on tau[2..N-2].
            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                AA[0, 0] += Weight[fi];
                BB[0] += Weight[fi] * _zI[fi];

                for (int k = 2; k < NumberOfCircuits - 1; k++)
                {
                    AA[0, k] += timeMatrix[fi, k];
                }
            }

            // Row 1 is the equation for r[1], the coefficient of the −1/ω imaginary term, which is
            // why its sums carry 1/ω and 1/ω² factors.
            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                double fout = _angularFreqs[fi];
                AA[1, 1] += Weight[fi] / (fout * fout);
                AA[1, NumberOfCircuits - 1] -= Weight[fi];
                BB[1] -= Weight[fi] * _zII[fi] / fout;

                for (int k = 2; k < NumberOfCircuits - 1; k++)
                {
                    AA[1, k] += timeMatrix[fi, k] * tau[k];
                }
            }

            // Element rows combine both residuals: the real response r/(1+(ωτ)²) and the imaginary
            // response −rωτ/(1+(ωτ)²), each scaled by the point weight.
            for (int k = 2; k < NumberOfCircuits - 1; k++)
            {
                for (int fi = 0; fi < _angularFreqs.Count; fi++)
                {
                    double fout = _angularFreqs[fi];
                    AA[k, 0] += timeMatrix[fi, k];
                    AA[k, 1] += timeMatrix[fi, k] * tau[k];
                    AA[k, NumberOfCircuits - 1] -= timeMatrix[fi, k] * fout * fout * tau[k];
                    BB[k] += timeMatrix[fi, k] * (_zI[fi] - _zII[fi] * fout * tau[k]);

                    for (int j = 2; j < NumberOfCircuits - 1; j++)
                    {
                        AA[k, j] += timeMatrix[fi, k] * (1 + Math.Pow(fout, 2.0) * tau[j] * tau[k]) / (1 + Math.Pow(fout * tau[j], 2.0));
                    }
                }
            }

            // Row N-1 is the equation for r[N-1], the coefficient of the +ω imaginary term.
            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                double fout = _angularFreqs[fi];
                AA[NumberOfCircuits - 1, 1] -= Weight[fi];
                AA[NumberOfCircuits - 1, NumberOfCircuits - 1] += Weight[fi] * fout * fout;
                BB[NumberOfCircuits - 1] += Weight[fi] * _zII[fi] * fout;

                for (int j = 2; j < NumberOfCircuits - 1; j++)
                {
                    AA[NumberOfCircuits - 1, j] -= timeMatrix[fi, j] * fout * fout * tau[j];
                }
            }

            rArray = AA.Solve_GaussJordan(BB);

            xm = new double[_angularFreqs.Count];
            ym = new double[_angularFreqs.Count];

            // Evaluates the model at each point: real = r0 + Σ rk/(1+(ωτk)²), imaginary = −r1/ω +
            // r[N-1]·ω − Σ rk·ωτk/(1+(ωτk)²), with k from 2 to N-2.
            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                double fout = _angularFreqs[fi];
                xm[fi] = rArray[0];
                ym[fi] = -rArray[1] / fout + rArray[NumberOfCircuits - 1] * fout;

                for (int k = 2; k < NumberOfCircuits - 1; k++)
                {
                    double denom = 1 + Math.Pow(fout * tau[k], 2.0);
                    xm[fi] += rArray[k] / denom;
                    ym[fi] -= rArray[k] * fout * tau[k] / denom;
                }
            }

            // Appends rather than replaces, so a second call on the same instance adds a second
            // full set; the local array Weight hides the property, hence this.Weight.
            for (int i = 0; i < xm.Length; i++)
            {
                
                RealPartFit.Add(xm[i]);
                ImaginaryPartFit.Add(ym[i]);
               
                this.Weight.Add(Weight[i]);

               
            }

        }

        /// <summary>
        /// Fits the imaginary part only: r[0] multiplies −1/ω, r[N-1] multiplies +ω and r[1..N-2]
        /// are elements on tau[1..N-2]. The real part is then rebuilt from those elements plus one
        /// fitted constant.
        /// </summary>
        public override void CalculateImaginary()
        {
            if (_numberOfCircuits > _angularFreqs.Count)
            {
                throw new ArgumentException("Number of circuits may not exceed the number of measurements");
            }

            int NumberOfCircuits = _numberOfCircuits;

            double[,] timeMatrix = new double[_angularFreqs.Count, NumberOfCircuits];

            double[] tau = new double[NumberOfCircuits];
            double[] Weight = new double[_angularFreqs.Count];



            Matrix AA = new Matrix(NumberOfCircuits, NumberOfCircuits);
            Vector BB = new Vector(NumberOfCircuits);

            tau[0] = _fext / _angularFreqs[0];
            tau[NumberOfCircuits - 1] = 1.0 / (_fext * _angularFreqs[_angularFreqs.Count - 1]);

            Vector rArray;
            double[] xm, ym;

            double w0, denominatorSum, halfWidth;

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                Weight[fi] = 1.0 / (_zI[fi] * _zI[fi] + _zII[fi] * _zII[fi]);
            }

            for (int k = 1; k < NumberOfCircuits - 1; k++)
            {
                tau[k] = tau[0] * Math.Exp((k) / (NumberOfCircuits - 1.0) * Math.Log(tau[NumberOfCircuits - 1] / tau[0]));
            }

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                for (int k = 0; k < NumberOfCircuits; k++)
                {
                    timeMatrix[fi, k] = Weight[fi] / (1.0 + Math.Pow(_angularFreqs[fi] * tau[k], 2.0));
                }
            }

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                double fout = _angularFreqs[fi];
                AA[0, 0] -= Weight[fi] / (fout * fout);
                AA[0, NumberOfCircuits - 1] += Weight[fi];
                BB[0] += Weight[fi] * _zII[fi] / fout;

                for (int k = 1; k < NumberOfCircuits - 1; k++)
                {
                    AA[0, k] -= tau[k] * timeMatrix[fi, k];
                }
            }

            // Element rows use only the weighted imaginary response −ωτk/(1+(ωτk)²), matched
            // against the measured imaginary part.
            for (int k = 1; k < NumberOfCircuits - 1; k++)
            {
                for (int fi = 0; fi < _angularFreqs.Count; fi++)
                {
                    double fout = _angularFreqs[fi];
                    AA[k, 0] -= timeMatrix[fi, k] * tau[k];
                    AA[k, NumberOfCircuits - 1] += timeMatrix[fi, k] * fout * fout * tau[k];
                    BB[k] += timeMatrix[fi, k] * _zII[fi] * fout * tau[k];

                    for (int j = 1; j < NumberOfCircuits - 1; j++)
                    {
                        AA[k, j] -= timeMatrix[fi, k] * fout * fout * tau[j] * tau[k] / (1.0 + Math.Pow(fout * tau[j], 2.0));
                    }
                }
            }

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                double fout = _angularFreqs[fi];
                AA[NumberOfCircuits - 1, 0] -= Weight[fi];
                AA[NumberOfCircuits - 1, NumberOfCircuits - 1] += Weight[fi] * fout * fout;
                BB[NumberOfCircuits - 1] += Weight[fi] * _zII[fi] * fout;

                for (int k = 1; k < NumberOfCircuits - 1; k++)
                {
                    AA[NumberOfCircuits - 1, k] -= timeMatrix[fi, k] * fout * fout * tau[k];
                }
            }

            rArray = AA.Solve_GaussJordan(BB);

            xm = new double[_angularFreqs.Count];
            ym = new double[_angularFreqs.Count];

            w0 = 0;
            denominatorSum = 0;

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                double fout = _angularFreqs[fi];
                ym[fi] = -rArray[0] / fout + rArray[NumberOfCircuits - 1] * fout;

                for (int k = 1; k < NumberOfCircuits - 1; k++)
                {
                    double denom = 1 + Math.Pow(fout * tau[k], 2.0);
                    // xm starts at zero from the allocation and gets only element terms; the
                    // constant offset is added after this loop.
                    xm[fi] += rArray[k] / denom;
                    ym[fi] -= rArray[k] * fout * tau[k] / denom;
                }

                w0 += Weight[fi] * (_zI[fi] - xm[fi]);
                denominatorSum += Weight[fi];
            }

            // The offset is the weighted mean of the real residual, which minimizes the weighted
            // squared error of a constant shift; for example equal weights with residuals 2 and 4
            // give 3.
            halfWidth = w0 / denominatorSum;

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                xm[fi] += halfWidth;
            }

            for (int i = 0; i < xm.Length; i++)
            {
                RealPartFit.Add(xm[i]);
                ImaginaryPartFit.Add(ym[i]);
                
                this.Weight.Add(Weight[i]);
            }
        }

        /// <summary>
        /// Fits the real part only, with r[0] as the constant and r[1..N-1] as elements on
        /// tau[1..N-1]. The imaginary part comes from those elements, and a +ω term and a −1/ω term
        /// are then fitted to what remains.
        /// </summary>
        public override void CalculateReal()
        {
            if (_numberOfCircuits > _angularFreqs.Count)
            {
                throw new ArgumentException("Number of circuits may not exceed the number of measurements");
            }

            int NumberOfCircuits = _numberOfCircuits;

            double[,] timeMatrix = new double[_angularFreqs.Count, NumberOfCircuits];

            double[] tau = new double[NumberOfCircuits];
            double[] Weight = new double[_angularFreqs.Count];

            Matrix AA = new Matrix(NumberOfCircuits, NumberOfCircuits);
            Vector BB = new Vector(NumberOfCircuits);

            tau[0] = _fext / _angularFreqs[0];
            tau[NumberOfCircuits - 1] = 1.0 / (_fext * _angularFreqs[_angularFreqs.Count - 1]);

            Vector solutionVector;
            double[] xm, ym;
            double denominatorSum, numeratorSumOne, fSquaredSum, oneDividedByFsquaredSum, numeratorSumTwo;
            double temp1, temp2;

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                Weight[fi] = 1.0 / (Math.Pow(_zI[fi], 2.0) + Math.Pow(_zII[fi], 2.0));
            }

            for (int k = 1; k < NumberOfCircuits - 1; k++)
            {
                tau[k] = tau[0] * Math.Exp((k) / (NumberOfCircuits - 1.0) * Math.Log(tau[NumberOfCircuits - 1] / tau[0]));
            }

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                for (int k = 0; k < NumberOfCircuits; k++)
                {
                    timeMatrix[fi, k] = Weight[fi] / (1.0 + Math.Pow(_angularFreqs[fi] * tau[k], 2.0));
                }
            }

            // Row 0 pairs the constant with every element column; together with rows 1..N-1 below
            // it forms the weighted normal equations of the real model alone.
            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                AA[0, 0] += Weight[fi];
                BB[0] += Weight[fi] * _zI[fi];

                for (int k = 1; k < NumberOfCircuits; k++)
                {
                    AA[0, k] += timeMatrix[fi, k];
                }
            }

            for (int k = 1; k < NumberOfCircuits; k++)
            {
                for (int fi = 0; fi < _angularFreqs.Count; fi++)
                {
                    AA[k, 0] += timeMatrix[fi, k];

                    BB[k] += timeMatrix[fi, k] * _zI[fi];

                    for (int j = 1; j < NumberOfCircuits; j++)
                    {
                        AA[k, j] += timeMatrix[fi, k] / (1.0 + Math.Pow(_angularFreqs[fi] * tau[j], 2.0));
                    }
                }
            }

            solutionVector = AA.Solve_GaussJordan(BB);

            xm = new double[_angularFreqs.Count];
            ym = new double[_angularFreqs.Count];

            denominatorSum = 0;
            numeratorSumOne = 0;
            fSquaredSum = 0;
            oneDividedByFsquaredSum = 0;
            numeratorSumTwo = 0;

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                double fout = _angularFreqs[fi];
                xm[fi] = solutionVector[0];

                for (int k = 1; k < NumberOfCircuits; k++)
                {
                    xm[fi] += solutionVector[k] / (1.0 + Math.Pow(fout * tau[k], 2.0));
                    // ym starts at zero from the allocation and collects only element terms.
                    ym[fi] -= solutionVector[k] * fout * tau[k] / (1.0 + Math.Pow(fout * tau[k], 2.0));
                }

                // Once divided by the total weight below, these sums are weighted means of ω²,
                // 1/ω², ω·res and res/ω, where res = zII − ym; they feed a least-squares fit with
                // two unknowns.
                denominatorSum += Weight[fi];

                fSquaredSum += Weight[fi] * Math.Pow(fout, 2.0);
                oneDividedByFsquaredSum += Weight[fi] / Math.Pow(fout, 2.0);

                numeratorSumOne += Weight[fi] * fout * (_zII[fi] - ym[fi]);
                numeratorSumTwo += Weight[fi] / fout * (_zII[fi] - ym[fi]);
            }

            temp1 = fSquaredSum / denominatorSum;
            temp2 = oneDividedByFsquaredSum / denominatorSum;

            numeratorSumOne /= denominatorSum;
            numeratorSumTwo /= denominatorSum;

            // Normal equations of min Σw(res − a1·ω + a2/ω)² give a1 = (n1·T2 − n2)/(T1·T2 − 1)
            // and a2 = a1·T1 − n1, with T1 and T2 the mean ω² and 1/ω². T1·T2 ≥ 1 by
            // Cauchy–Schwarz and equals 1 only when all frequencies coincide, which makes the
            // denominator zero.
            double average1 = (numeratorSumOne * temp2 - numeratorSumTwo) / (temp1 * temp2 - 1.0);
            double average2 = average1 * temp1 - numeratorSumOne;

            for (int fi = 0; fi < _angularFreqs.Count; fi++)
            {
                // Adds the fitted ω and 1/ω terms to the element-only imaginary part.
                ym[fi] += average1 * _angularFreqs[fi] - average2 / _angularFreqs[fi];
            }


            // Appends to the inherited lists as the other Calculate methods do, so repeated calls
            // accumulate.
            for (int i = 0; i < xm.Length; i++)
            {
                RealPartFit.Add(xm[i]);
                ImaginaryPartFit.Add(ym[i]);
                this.Weight.Add(Weight[i]);
            }

        }
        #endregion
    }
}
