/*
 * Models a resistor with one fit parameter named "R", starting at 500. GetZ returns 1/R as a real
 * number, GetDZAdmittance returns its derivative −1/R², and GetDZImpedance returns 1; each
 * derivative is non-zero only for a parameter that IsRelevantDerivative accepts.
 */
using System;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit;
using LanvaVan.Utils;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    [Serializable]
    class Resistance : xElement
    {
        public Resistance()
        {
            CircuitDescription = "R";
            FitParameters.Add(new FitParameter("R", 500, Symbols.Ohm, double.NegativeInfinity, double.PositiveInfinity, -1.0E12, 1.0E12));
        }

        public FitParameter R
        {
            get
            {
                return FitParameters[FitParameterIndex("R")];
            }
            set
            {
                FitParameters[FitParameterIndex("R")]= value;
            }
        }

        public override Complex GetZ(double frequency)
        {
            double y;
            // E.g. R = 500 gives 0.002; R = 0 gives positive infinity instead of throwing.
            if (R.Value != 0.0)
                y = 1 / (R.Value);
            else
            {
                y = double.PositiveInfinity;
            }
            return new Complex(y);
        }

        public override Complex GetDZAdmittance(FitParameter p, double frequency)
        {
            if (IsRelevantDerivative(p))
            {
                // E.g. R = 500 gives −1/250000 = −4e−6; at R = 0 the most negative finite double
                // stands in for negative infinity.
                if (R.Value != 0.0)
                    return new Complex(-Math.Pow(R.Value, -2));
                else return new Complex(double.MinValue);
            }
            return Complex.Zero;
        }

        public override Complex GetDZImpedance(FitParameter p, double frequency)
        {
            if (IsRelevantDerivative(p))
                return Complex.One;
            return Complex.Zero;
        }
    }
}
