/*
 * Models two circuit elements for impedance fitting. Each derives from xElement and registers its
 * fit parameters by name in its constructor. For a given frequency, GetZ yields the element's
 * complex admittance. GetDZAdmittance gives the partial derivative of that admittance with respect
 * to one fit parameter, and GetDZImpedance gives the same derivative of the reciprocal, the
 * impedance. Parameters are read from the inherited FitParameters list on every call.
 */
using System;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    /// <summary>
    /// Gerischer element with parameters Ka and Y0, whose admittance is Y0·√(Ka + iω).
    /// </summary>
    [Serializable]
    class GerischerImpedance : xElement
    {
        /// <summary>
        /// Both parameters get a lower bound of 1E-20 and no upper bound, which keeps Ka and Y0
        /// positive; Ka is displayed with three decimals.
        /// </summary>
        public GerischerImpedance() : base("G")
        {
            this.FitParameters.Add(new FitParameter("Ka", 0.5, "s^-1", 1E-20, Double.PositiveInfinity, 1E-6, 1000));
            this.FitParameters.Add(new FitParameter("Y0", 1E-3, "Mho*s^(1/2)", 1E-20, Double.PositiveInfinity, 1E-15, 1000));
            this.Ka.Format = "{0:0.000} {1}";
        }

        /// <summary>
        /// Looked up by name on every access, so the setter replaces the list entry and later
        /// reference comparisons match the new instance.
        /// </summary>
        public FitParameter Ka
        {
            get { return this.FitParameters[this.FitParameterIndex("Ka")]; }
            set { this.FitParameters[this.FitParameterIndex("Ka")] = value; }
        }

        public FitParameter Y0
        {
            get { return this.FitParameters[this.FitParameterIndex("Y0")]; }
            set { this.FitParameters[this.FitParameterIndex("Y0")] = value; }
        }
                                                    
        /// <summary>
        /// Splits √(Ka + iω) into real and imaginary parts using its modulus √h, where h = ω² +
        /// Ka². Example: at zero frequency with Ka = 0.5 and Y0 = 1E-3, h = 0.25, the imaginary
        /// part is 0 and the real part is 1E-3·√0.5 ≈ 7.07E-4.
        /// </summary>
        public override Complex GetZ(Double frequency)
        {
            Double frequencyFactor = ((this.Y0.Value) / Math.Sqrt(2));
            Double heightFactor = Math.Pow(Trigonometry.ToAngularFrequency(frequency),2) + this.Ka.Value*this.Ka.Value;
            Double expFactorRe = Math.Sqrt(Math.Sqrt(heightFactor) + this.Ka.Value);
            Double expFactorIm = Math.Sqrt(Math.Sqrt(heightFactor) - this.Ka.Value);
            return new Complex(frequencyFactor * expFactorRe, frequencyFactor * expFactorIm);
        }


        /// <summary>
        /// For Y0 the derivative is √(Ka + iω) itself. For Ka it is Y0/(2√(Ka + iω)), written with
        /// the same real and imaginary square roots as GetZ.
        /// </summary>
        public override Complex GetDZAdmittance(FitParameter p, Double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                Double frequencyFactor;
                Double heightFactorRe;
                Double heightFactorIm;
                Double h = Math.Pow(Trigonometry.ToAngularFrequency(frequency), 2) + this.Ka.Value * this.Ka.Value;
                // This compares identity, not names: a separate FitParameter with equal values
                // falls into the Y0 branch.
                if (Object.ReferenceEquals(p, this.Ka))
                {
                    frequencyFactor = this.Y0.Value / (2*Math.Sqrt(2));
                    heightFactorRe = Math.Sqrt(Math.Sqrt(h) + this.Ka.Value) / Math.Sqrt(h);
                    heightFactorIm = (this.Ka.Value / Math.Sqrt(h) - 1) / Math.Sqrt(Math.Sqrt(h) - this.Ka.Value);
                }
                else
                {
                    frequencyFactor = 1 / (Math.Sqrt(2));
                    heightFactorRe = Math.Sqrt(Math.Sqrt(h) + this.Ka.Value);
                    heightFactorIm = Math.Sqrt(Math.Sqrt(h) - this.Ka.Value);
                }
                return new Complex(frequencyFactor * heightFactorRe, frequencyFactor * heightFactorIm);
            }
            return Complex.Zero;
        }

        /// <summary>
        /// Derivatives of the impedance 1/(Y0·√(Ka + iω)). For Y0 it is −1/(Y0²·√(Ka + iω)), built
        /// from the conjugate because |√(Ka + iω)|² = √h.
        /// </summary>
        public override Complex GetDZImpedance(FitParameter p, Double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                Double frequencyFactor;
                Double heightFactorRe;
                Double heightFactorIm;
                Double h = Math.Pow(Trigonometry.ToAngularFrequency(frequency), 2) + this.Ka.Value * this.Ka.Value;
                if (Object.ReferenceEquals(p, this.Ka))
                {
                    // These factors expand −(Ka + iω)^(−3/2)/(2·Y0) from the conjugate cubed. This
                    // gives a real part proportional to (√h − 2Ka) and an imaginary part
                    // proportional to (√h + 2Ka), both over h^(3/2).
                    frequencyFactor = 1/(2*Math.Sqrt(2)*Y0.Value);
                    heightFactorRe = Math.Sqrt(Math.Sqrt(h) + this.Ka.Value)/Math.Sqrt(h);
                    heightFactorIm = -Math.Sqrt(Math.Sqrt(h) - this.Ka.Value)/Math.Sqrt(h);
                    heightFactorRe *= (2 * (-Ka.Value) + Math.Sqrt(h))/h;
                    heightFactorIm *= -(2 * Ka.Value + Math.Sqrt(h)) / h;
                }
                else
                {
                    frequencyFactor = 1 / (Math.Sqrt(2)*Math.Pow(Y0.Value, 2));
                    heightFactorRe = -Math.Sqrt(Math.Sqrt(h) + this.Ka.Value) / Math.Sqrt(h);
                    heightFactorIm = Math.Sqrt(Math.Sqrt(h) - this.Ka.Value) / Math.Sqrt(h);
                }
                return new Complex(frequencyFactor * heightFactorRe, frequencyFactor * heightFactorIm);
            }
            return Complex.Zero;
        }

    }
    /// <summary>
    /// Inductor with the single parameter L, whose admittance is 1/(iωL) and whose impedance is
    /// iωL.
    /// </summary>
    [Serializable]
    class Inductance : xElement
    {
        public Inductance()
            : base("L")
        {

            this.FitParameters.Add(new FitParameter("L", 0.0001, "H", 1E-20, Double.PositiveInfinity, 0, 1000));
        }

        public FitParameter L
        {
            get { return this.FitParameters[this.FitParameterIndex("L")]; }
            set { this.FitParameters[this.FitParameterIndex("L")] = value; }
        }

        /// <summary>
        /// Returns the admittance −i/(ωL). Example: L = 1E-4 H at ω = 1000 gives 0 − 10i.
        /// </summary>
        public override Complex GetZ(Double frequency)
        {
            Double imZ;
            // A zero inductance would divide by zero, so the imaginary part is set to
            // Double.MinValue, the most negative finite double, instead.
            if (this.L.Value != 0)
                imZ = -1 / (Trigonometry.ToAngularFrequency(frequency) * this.L.Value);
            else
                imZ = Double.MinValue;

            return new Complex(0, imZ);
        }
        /// <summary>
        /// The derivative of −1/(ωL) with respect to L is 1/(ωL²), with the same substitute value
        /// when L is zero.
        /// </summary>
        public override Complex GetDZAdmittance(FitParameter p, Double frequency)
        {
            if (!IsRelevantDerivative(p)) { return Complex.Zero; }
            Double imDZ;
            if (this.L.Value != 0)
                imDZ = 1 / (Trigonometry.ToAngularFrequency(frequency) * this.L.Value * this.L.Value);
            else
                imDZ = Double.MinValue;

            return new Complex(0, imDZ);

        }
        /// <summary>
        /// The impedance iωL is linear in L, so its derivative is iω for any L.
        /// </summary>
        public override Complex GetDZImpedance(FitParameter p, Double frequency)
        {
            if (!IsRelevantDerivative(p)) { return Complex.Zero; }
            return new Complex(0, Trigonometry.ToAngularFrequency(frequency));
        }
    }
}
