/*
 * Models a constant phase element. GetZ returns its admittance Y0·ω^N·(cos(Nπ/2) + i·sin(Nπ/2)),
 * where ω is the value Trigonometry.ToAngularFrequency gives for the frequency.
 * Connection.GetZImpedance inverts that admittance. The two derivative methods give partial
 * derivatives of the admittance and of its reciprocal with respect to Y0 or N. Both parameters sit
 * in the inherited FitParameters list, and each access looks them up by name.
 */
using System;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    /// <summary>
    /// CPE.
    /// </summary>	
    [Serializable]
    class CPE : xElement
    {
        public CPE() : base("Q")
        {
            FitParameters.Add(new FitParameter("Y0", 1.0e-6, "Mho*s^N", 1e-20, double.PositiveInfinity, 1e-15, 1e5));
            FitParameters.Add(new FitParameter("N", 1.0, string.Empty, 0.0, 1.0, 0, 1.0));
            // N.Format can only be set after both Add calls, because the N accessor finds its
            // entry by the name "N" and that entry must already exist.
            N.Format = "{0:0.000}{1}";
        }


        /// <summary>
        /// The getter and the setter both locate the entry named "N" in FitParameters. Setting
        /// replaces that list slot; it does not modify the parameter object already there.
        /// </summary>
        public FitParameter N
        {
            get
            {
                return FitParameters[FitParameterIndex("N")];
            }

            set
            {
                FitParameters[FitParameterIndex("N")] = value;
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
        /// Example: Y0 = 1e-6, ω = 1000 and N = 1 give magnitude 1e-3 at angle π/2, which is an
        /// almost purely imaginary value, as for a capacitor. N = 0 gives the real value Y0.
        /// </summary>
        public override Complex GetZ(double frequency)
        {
            double impedance = Y0.Value * Math.Pow(Trigonometry.ToAngularFrequency(frequency), N.Value);
            double argument = Math.PI / 2.0 * N.Value;

            double cos = Math.Cos(argument);
            double sin = Math.Sin(argument);

            return new Complex(impedance * cos, impedance * sin);
        }

        public override Complex GetDZAdmittance(FitParameter p, double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                double argument = Math.PI / 2.0 * N.Value;
                double cos = Math.Cos(argument);
                double sin = Math.Sin(argument);
                double derivative;
                double derivativeCos;
                double derivativeSin;

                // p is compared with the Y0 accessor's result, and every other relevant parameter
                // takes the N branch.
                if (p == Y0)
                {
                    derivative = Math.Pow(Trigonometry.ToAngularFrequency(frequency), N.Value);
                    derivativeCos = cos;
                    derivativeSin = sin;
                }
                else
                {
                    double logFreq = Math.Log(Trigonometry.ToAngularFrequency(frequency));
                    derivative = Y0.Value * Math.Pow(Trigonometry.ToAngularFrequency(frequency), N.Value);
                    // For N, the derivative of ω^N·e^(iNπ/2) is ω^N·(ln ω + iπ/2)·e^(iNπ/2), and
                    // these two lines are its real and imaginary factors.
                    derivativeCos = logFreq * cos - Math.PI / 2.0 * sin;
                    derivativeSin = logFreq * sin + Math.PI / 2.0 * cos;
                }
                return new Complex(derivative * derivativeCos, derivative * derivativeSin);
            }
            return Complex.Zero;
        }

        /// <summary>
        /// Differentiates the impedance 1/Y = ω^(-N)/Y0·(cos(Nπ/2) − i·sin(Nπ/2)). dZ/dY0 is that
        /// value multiplied by −1/Y0, and dZ/dN is that value multiplied by −(ln ω + iπ/2).
        /// </summary>
        public override Complex GetDZImpedance(FitParameter p, double frequency)
        {
            if (!IsRelevantDerivative(p)) return Complex.Zero;
            double angularFrequency = Trigonometry.ToAngularFrequency(frequency);
            double argument = Math.PI / 2.0 * N.Value;
            double cos = Math.Cos(argument);
            double sin = Math.Sin(argument);
      
            double denominator, dZcos, dZsin;
            if (p == Y0)
            {
                if (Y0.Value != 0.0)
                {
                    denominator = (-1.0) * (Math.Pow(angularFrequency, -N.Value) / Math.Pow(Y0.Value, 2.0));
                    dZcos = cos;
                    dZsin = (-1.0) * sin;
                }
                else
                {
                    // With Y0 = 0 the impedance has no finite derivative, so both parts of the
                    // result are double.MaxValue.
                    denominator = double.MaxValue;
                    dZcos = 1.0;
                    dZsin = 1.0;
                }
            }
            else
            {
                double logFreq = Math.Log(angularFrequency);
                if (Y0.Value != 0.0)
                {
                    denominator = Math.Pow(angularFrequency, -N.Value) / Y0.Value;
                    dZcos = (-1.0) * logFreq * cos - Math.PI / 2.0 * sin;
                    dZsin = logFreq * sin - Math.PI / 2.0 * cos;
                }
                else
                {
                    denominator = double.MaxValue;
                    dZcos = 1.0;
                    dZsin = 1.0;
                }
            }
            return new Complex(denominator * dZcos, denominator * dZsin);
        }
    }
}
