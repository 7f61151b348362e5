/*
 * Multiplies together each input scaled by the coefficient at the same index: with coefficients
 * (2, 3) and inputs 4 and 5, the result is (4*2)*(5*3) = 120.
 */
namespace LanvaVan.Maths.Functions
{
    using System;
    using System.Collections.Generic;
    using LanvaVan.Utils;

    /// <summary>
    /// Multiplies the elements of a list with preknown indexes.
    /// </summary>
    [Serializable]
    public class ValueMultiplier : Function<IValue, double>
    {
        public ValueMultiplier()
        {
            Coefficients = new List<double>();
        }

        public ValueMultiplier(params double[] coefficients)
            : this()
        {
            Coefficients.AddRange(coefficients);
        }

        #region IFunction Members

        public override double Value(IValue x)
        {
            // The one-element array reaches the list overload through the inherited params
            // overload, so a single input gives x times Coefficients[0].
            IValue[] parameters = new[] { x };
            return Value(parameters);
        }

        public override double Value(IList<IValue> x)
        {
            // Starts at 1, the empty product, so an empty list gives 1; more inputs than
            // coefficients throw ArgumentOutOfRangeException.
            double sum = 1;
            int i = 0;
            foreach (IValue xj in x)
            {
                sum *= (xj.ToDouble() * Coefficients[i++]);
            }

            return sum;
        }

        public override List<double> Values(IList<IValue> xList)
        {
            throw new Exception("Not supported");
        }

        #endregion IFunction Members
    }
}
