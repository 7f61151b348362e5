/*
 * Computes a finite diffusion element with parameters Y0 and B. GetZ returns the admittance
 * Y0·√(iω)·coth(B·√(iω)) written out in real arithmetic, and Connection.GetZImpedance inverts it.
 * The derivative methods differentiate that admittance, and the impedance
 * tanh(B·√(iω))/(Y0·√(iω)), with respect to Y0 or B. Every method uses the argument a = B·√(2ω).
 * When a exceeds _maxLogArgument, the hyperbolic terms are skipped and fixed limiting factors are
 * used. Parameters are fetched by name from FitParameters on each access.
 */
using System;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    /// <summary>
    /// Diffusion impedance.
    /// </summary>	
    [Serializable]
    class CothDiffusion: xElement
    {
        /// <summary>
        /// Maximal argument for the log function to calculate exact values.
        /// </summary>
        readonly double _maxLogArgument = Math.Log(double.MaxValue) - 10;
        
        public CothDiffusion() : base("O")
        {
            FitParameters.Add(new FitParameter("Y0", 1.0e-3, "Mho*s^(1/2)", double.Epsilon, double.PositiveInfinity, 1e-15, 1000));
            FitParameters.Add(new FitParameter("B", 1.0e-1, "s^(1/2)", double.Epsilon, double.PositiveInfinity, 1e-6, 1000));
            // B.Format can only be set after both Add calls, because the B accessor needs the
            // entry named "B" to exist.
            B.Format = "{0:0.000} {1}";
        }


        public FitParameter B
        {
            get
            {
                return FitParameters[FitParameterIndex("B")];
            }

            set
            {
                FitParameters[FitParameterIndex("B")] = value;
            }
        }

        public FitParameter Y0
        {
            get
            {
                return FitParameters[FitParameterIndex("Y0")];
            }

            set
            {
                FitParameters[FitParameterIndex("Y0")] = value;
            }
        }

        /// <summary>
        /// Example: Y0 = 1e-3, B = 0.1 and ω = 200 give a = 2 and Y0·√(ω/2) = 0.01. With sinh 2 ≈
        /// 3.627, sin 2 ≈ 0.909, cosh 2 ≈ 3.762 and cos 2 ≈ −0.416, the result is about 0.01086 +
        /// 0.00650i.
        /// </summary>
        public override Complex GetZ(double frequency)
        {
            double angularFrequency = Trigonometry.ToAngularFrequency(frequency);
            double maxLogArgument = _maxLogArgument;
            double intFunction = Y0.Value * Math.Sqrt(angularFrequency / 2.0);
            double argument = B.Value * Math.Sqrt(2.0 * angularFrequency);
            double cosArgument;
            double sinArgument;
            // _maxLogArgument is ln(double.MaxValue) − 10, about 699.8. Beyond that, Sinh and Cosh
            // approach overflow while both ratios tend to 1, so the factor becomes (1 + i).
            if (argument > maxLogArgument)
            {
                cosArgument = 1.0;
                sinArgument = 1.0;
            }
            else if (argument < (-maxLogArgument))
            {
                cosArgument = 1.0;
                sinArgument = -1.0;
            }
            else
            {
                // At a = 0, as at zero frequency, numerator and divisor are both zero, so these
                // ratios are NaN.
                cosArgument = (Math.Sinh(argument) + Math.Sin(argument))
                    / (Math.Cosh(argument) - Math.Cos(argument));
                sinArgument = (Math.Sinh(argument) - Math.Sin(argument))
                    / (Math.Cosh(argument) - Math.Cos(argument));
            }
            return new Complex(intFunction * cosArgument, intFunction * sinArgument);
        }

        public override Complex GetDZAdmittance(FitParameter p, double frequency)
        {
            if (!IsRelevantDerivative(p))
            {
                return Complex.Zero;
            }
            double angularFrequency = Trigonometry.ToAngularFrequency(frequency);
            double cosArgument = 0.0;
            double sinArgument = 0.0;
            double maxLogArgument = _maxLogArgument;
            double argument = B.Value * Math.Sqrt(2.0 * angularFrequency);
            double dY;

            // The Y0 derivative is GetZ with Y0 removed: √(ω/2) multiplied by the same two ratios.
            if (p == Y0)
            {
                dY = Math.Sqrt(angularFrequency / 2.0);
                if (argument > maxLogArgument)
                {
                    cosArgument = 1.0;
                    sinArgument = 1.0;
                }
                else if (argument < (-maxLogArgument))
                {
                    cosArgument = 1.0;
                    sinArgument = -1.0;
                }
                else
                {
                    double divisor = Math.Cosh(argument) - Math.Cos(argument);
                    cosArgument = (Math.Sinh(argument) + Math.Sin(argument)) / divisor;
                    sinArgument = (Math.Sinh(argument) - Math.Sin(argument)) / divisor;
                }
            }
            else
            {
                // The derivative with respect to B uses squared denominators. When |a| exceeds the
                // limit, it substitutes 0 for both terms.
                dY = (-1.0) * (2.0 * Y0.Value * angularFrequency);
                if (Math.Abs(argument) > maxLogArgument)
                {
                    cosArgument = 0.0;
                    sinArgument = 0.0;
                }
                else
                {
                    // The result is −2Y0ω·(sinh a·sin a − i(1 − cosh a·cos a))/(cosh a − cos a)².
                    // This is the B derivative −Y0·iω·csch²(B·√(iω)) split into its real and
                    // imaginary parts.
                    double divisorTemp = Math.Cosh(argument) - Math.Cos(argument);
                    double divisor = divisorTemp * divisorTemp;
                    cosArgument = Math.Sinh(argument) * Math.Sin(argument) / divisor;
                    sinArgument = (-1.0) * (1.0 - Math.Cosh(argument) * Math.Cos(argument)) / divisor;
                }
                
            }
            return new Complex(dY * cosArgument, dY * sinArgument);
        }

        /// <summary>
        /// With respect to Y0, the impedance derivative is −tanh(B·√(iω))/(Y0²·√(iω)). With respect
        /// to B, it is sech²(B·√(iω))/Y0. Both use the divisor cosh a + cos a, which is positive
        /// for every real a because cosh a = 1 only where cos a = 1.
        /// </summary>
        public override Complex GetDZImpedance(FitParameter p, double frequency)
        {
            if (!IsRelevantDerivative(p)) return Complex.Zero;
            double angularFrequency = Trigonometry.ToAngularFrequency(frequency);
            double cosArgument = 0.0;
            double sinArgument = 0.0;
            double maxLogArgument = _maxLogArgument;
            double argument = B.Value * Math.Sqrt(2.0 * angularFrequency);
            if (p == Y0)
            {
                if (Y0.Value != 0.0)
                {
                    double dZ = -1.0 / ((Math.Sqrt(angularFrequency * 2.0) * Y0.Value * Y0.Value));
                    // For large positive a, tanh tends to 1 and the factor becomes (1 − i). For
                    // large negative a, it becomes (−1 + i).
                    if (argument > maxLogArgument)
                    {
                        cosArgument = 1.0;
                        sinArgument = -1.0;
                    }
                    else if (argument < (-maxLogArgument))
                    {
                        cosArgument = -1.0;
                        sinArgument = 1.0;
                    }
                    else
                    {
                        double divisor = Math.Cosh(argument) + Math.Cos(argument);
                        cosArgument = (Math.Sinh(argument) + Math.Sin(argument)) / divisor;
                        sinArgument = -(Math.Sinh(argument) - Math.Sin(argument)) / divisor;
                    }
                    return new Complex(dZ * cosArgument, dZ * sinArgument);
                }
            }
            else
            {
                if (Y0.Value != 0.0)
                {
                    double dZ = 2.0 / Y0.Value;
                    // For |a| beyond the limit, sech² decays towards zero, so both parts are set
                    // to 0.
                    if (argument > maxLogArgument)
                    {
                        cosArgument = 0.0;
                        sinArgument = 0.0;
                    }
                    else if (argument < (-maxLogArgument))
                    {
                        cosArgument = 0.0;
                        sinArgument = 0.0;
                    }
                    else
                    {
                        double divisorTemp = Math.Cosh(argument) + Math.Cos(argument);
                        double divisor = divisorTemp * divisorTemp;
                        cosArgument = (1.0 + Math.Cosh(argument) * Math.Cos(argument)) / divisor;
                        sinArgument = -(Math.Sinh(argument) * Math.Sin(argument)) / divisor;
                    }
                    return new Complex(dZ * cosArgument, dZ * sinArgument);
                }
            }
            // Reached only when Y0 is zero in either branch. Both parts are then double.MaxValue
            // instead of a division by zero.
            return new Complex(double.MaxValue, double.MaxValue);
        }
    }
}
