/*
 * Moving average over double samples: a plain mean when no coefficients are set, otherwise a
 * weighted mean divided by the coefficient sum.
 */
using System.IO.Ports;
using System.Windows.Forms;
using System;

namespace LanvaVan.Maths
{
    [Serializable]
    public class MovingAverageDouble : MovingAverage<double>
    {
        public MovingAverageDouble(int size)
            : base(size)
        { }

        public MovingAverageDouble(int size, params double[] coefficients)
            : base(size, coefficients)
        { }

        protected override double CalculateAverage()
        {
            // An empty buffer yields 0 instead of dividing by zero.
            if (Count == 0)
                return 0.0d;

            double sumOfMultiplication = 0;
            double sumOfCoefficients = 0;

            if (Coefficients == null)
            {
                foreach (double m in this)
                    sumOfMultiplication += m;

                return sumOfMultiplication / Count;
            }

            // Coefficient i pairs with the i-th sample in enumeration order, so samples 2 and 4
            // with weights 1 and 3 give (2+12)/4 = 3.5.
            int i = 0;
            foreach (double m in this)
            {
                sumOfCoefficients += Coefficients[i];
                sumOfMultiplication += m * Coefficients[i];

                i++;
            }

            return sumOfMultiplication / sumOfCoefficients;
        }
    }
}
