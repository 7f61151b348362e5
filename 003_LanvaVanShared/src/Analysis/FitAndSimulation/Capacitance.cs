/*
 * Models a capacitor element with a single fit parameter "C", which defaults to 1e-6 F and has a
 * lower bound of 1e-20. GetZ returns the purely imaginary value jωC. Each derivative method
 * returns a value only when IsRelevantDerivative accepts the parameter, and zero otherwise.
 */
using System;
using LanvaVan.Maths.Fit;
using LanvaVan.Maths;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    [Serializable]
    class Capacitance : xElement
    {
        public Capacitance()
            : base("C")
        {
            FitParameters.Add(new FitParameter("C", 1e-6, "F", 1e-20, double.PositiveInfinity, 1e-12, 1e5));
        }

        public FitParameter C
        {
            get
            {
                // The parameter is looked up by name on every access, so it relies on "C" having
                // been added in the constructor.
                return FitParameters[FitParameterIndex("C")];
            }
            set
            {
                FitParameters[FitParameterIndex("C")] = value;
            }
        }


        public override Complex GetZ(double frequency)
        {
            double omega = Trigonometry.ToAngularFrequency(frequency) * C.Value;
            return new Complex(0, omega);
        }

        public override Complex GetDZAdmittance(LanvaVan.Maths.Fit.FitParameter p, double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                // The derivative of jωC with respect to C is jω, which does not depend on C.
                return new Complex(0, Trigonometry.ToAngularFrequency(frequency));
            }
            return Complex.Zero;
        }

        public override Complex GetDZImpedance(LanvaVan.Maths.Fit.FitParameter p, double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                double d;
                if (C.Value != 0)
                {
                    // d/dC of 1/(jωC) is j/(ωC²); for example, with ω = 1000 rad/s and C = 1e-6 F,
                    // d = 1/(1000·1e-12) = 1e9.
                    d = 1 / (Trigonometry.ToAngularFrequency(frequency) * Math.Pow(C.Value, 2));
                }
                else
                {
                    // A zero capacitance would divide by zero, so the result is capped at
                    // double.MaxValue instead.
                    d = double.MaxValue;
                }
                return new Complex(0, d);
            }
            return Complex.Zero;
        }

    }
}
