/*
 * Same averaging as the double variant but for int samples; each sample is promoted to double
 * before summing, so results keep fractions.
 */
using System.IO.Ports;
using System.Windows.Forms;
using System;

namespace LanvaVan.Maths
{
    [Serializable]
    public class MovingAverageInt : MovingAverage<int>
    {
        public MovingAverageInt(int size)
            : base(size)
        { }

        public MovingAverageInt(int size, params double[] coefficients)
            : base(size, coefficients)
        { }

        protected override double CalculateAverage()
        {
            if (Count == 0)
                return 0.0d;

            if(Coefficients == null)
            {
                double sum = 0;
                foreach (int m in this)
                    sum += m;

                // Unweighted mean: samples 1 and 2 give 3.0 / 2 = 1.5, because sum is a double.
                return sum / Count;
            }

            double sumOfMultiplication = 0;
            double sumOfCoefficients = 0;
            int i = 0;
            foreach (int m in this)
            {
                sumOfCoefficients += Coefficients[i];
                sumOfMultiplication += m * Coefficients[i];

                i++;
            }

            // Divides by the weight total, so the weights need not add up to one.
            return sumOfMultiplication / sumOfCoefficients;
        }
    }
}
