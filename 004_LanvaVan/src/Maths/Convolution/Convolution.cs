/*
 * Turns sampled data at a fixed spacing xInterval into fractional, integer or kernel-weighted
 * transforms of it, each written as a discrete convolution over earlier samples.
 * G0Differintegration uses binomial weights directly. FrltDifferintegration splits the order into
 * whole steps, done by Differentiation.Differentiate or trapezoidal integration, and a fractional
 * remainder, done by a bank of first-order recursive filters. Spherical and Kinetic build their
 * own kernels and fold y through them.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace LanvaVan.Maths.Convolution
{
    class Convolution
    {
        public static IList<double> G0Differintegration(double order, IList<double> y, double xInterval)
        {
            List<double> bin = new List<double>();
            bin.Add(1.0);
            for (int i = 1; i <= y.Count; i++)
            {
                // These are the weights (-1)^i·C(order,i), built by recurrence. For order=1 they
                // are 1, -1, 0, 0…, so Ary[k] becomes (y[k]-y[k-1])/h. For order=-1 they are all
                // 1, so Ary[k] becomes a running sum times h.
                bin.Add(bin[i - 1] * (i - order - 1) / i);
            }
            double mul = Math.Pow(xInterval, -order);
            double[] Ary = y.ToArray();
            // Walking k downward means Ary[k-i] still holds the original sample when Ary[k] is
            // rebuilt, so no copy is needed.
            for (int k = y.Count - 1; k >= 0; k--)
            {
                for (int i = 1; i <= k; i++)
                {
                    Ary[k] = Ary[k] + Ary[k - i] * bin[i];
                }
                Ary[k] = Ary[k] * mul;
            }
            return Ary.ToList();
        }
        public static IList<double> FrltDifferintegration(double order, IList<double> y, double xInterval)
        {
            double c1 = Math.Log(y.Count);
            double c2 = Math.Floor(2 * c1) / c1;
            // u = order - ceil(order) lies in (-1, 0]. For order=1.3, m=2 and u=-0.7, which
            // becomes the steps -0.5 and -0.2 followed by two differentiations. When u is 0, no
            // fractional step runs.
            int m = Convert.ToInt32(Math.Ceiling(order));


            double u = order - m;
            IList<double> yy = new List<double>(y);
            // Each fractional pass is kept within [-0.5, 0), and every call passes a nonzero
            // order, which the filter divides by.
            if (u < -0.5)
            {
                yy = FrltDifferintegration(-0.5, yy, xInterval, c1, c2);
                yy = FrltDifferintegration(u + 0.5, yy, xInterval, c1, c2);
            }
            else
            {
                if (u < 0)
                {
                    yy = FrltDifferintegration(u, yy, xInterval, c1, c2);
                }
            }
            while (m > 0)
            {
                yy = Differentiation.Differentiate(yy, 1, 7, xInterval);
                m--;
            }
            while (m < 0)
            {
                yy = Integrate(yy, xInterval);
                m++;
            }
            return yy;
        }
        public static IList<double> Spherical(IList<double> y, double xInterval, double alpha, double radius, double diffusion)
        {
            double a = alpha;
            double b = 1d / Math.Sqrt(a);
            var c = new List<double>() { 0d };
            for (int i = 1; i < y.Count; i++)
            {
                c.Add(b);
                a = a + 1;
                b = 1d / Math.Sqrt(a);
                // c[i] = 1/√(alpha+i-1) − 1/√(alpha+i) for i ≥ 1, and c[0] = 0.
                c[i] = c[i] - b;
            }


            var d = new List<double>() { radius * Math.Sqrt(alpha) / (Math.Sqrt(Math.PI * diffusion * xInterval * alpha) + radius) };
            for (int i = 1; i < y.Count; i++)
            {
                a = 0d;
                for (int j = 1; j <= i; j++)
                {

                    a = a + d[i - j] * c[j];
                }
                // Each d[i] depends on every earlier d, so d must be filled in increasing order.
                d.Add(d[0] * a);
            }
            double e = Math.Sqrt(Math.PI * xInterval);
            var f = new List<double>(y);
            // The j=0 term keeps weight 1, not d[0]. Reverse order keeps f[i-j] unmodified.
            for (int i = y.Count - 1; i >= 0; i--)
            {
                for (int j = 1; j <= i; j++)
                {
                    f[i] += f[i - j] * d[j];

                }
                f[i] *= e;
            }

            return f;

        }
        public static IList<double> Kinetic(IList<double> y, double xInterval, double ki)
        {
            double a;
            IList<double> d = Differentiation.Differentiate(y, 1, 7, xInterval);

            var c = Enumerable.Range(0, y.Count).Select(i => Math.Sqrt(i) * Math.Exp(-ki * i * xInterval)).ToList();
            double fac = 2 * Math.Sqrt(xInterval / Math.PI);
            for (int i = y.Count - 1; i >= 0; i--)
            {
                a = 0;
                for (int j = 0; j <= i; j++)
                {
                    // c[0] is 0, so the j=0 term adds nothing. Indices i-j never exceed i, so they
                    // are read before the downward loop overwrites them.
                    a += (ki * y[i - j] + d[i - j]) * c[j];
                }
                // The derivative list is overwritten in place and returned as the result.
                d[i] = (a * xInterval + Math.Sqrt(i) * y[0] * Math.Exp(-ki * i * xInterval)) * fac;
            }
            return d;
        }
        private static IList<double> FrltDifferintegration(double order, IList<double> y, double xInterval, double c1, double c2)
        {
            // c1·c2 equals floor(2·ln N), so cc = 2·floor(2·ln N). For N=100 that gives 19 filters
            // with n from -9 to 9.
            int cc = Convert.ToInt32(2d * c1 * c2);

            double largeDelay = xInterval * Math.Sqrt(y.Count);
            double b = Math.Sin(Math.PI * order) / (Math.PI * order * Math.Pow(largeDelay, order)) / c2;
            double d = 1 / (order * c2);


            var y_prev = new List<double>();
            var alpha = new List<double>();
            var beta = new List<double>();

            for (int i = 0; i <= cc; i++)
            {
                int n = i - Convert.ToInt32(c1 * c2);
                double q = b * Math.Exp(n / c2);
                // Time constants are spaced geometrically around largeDelay. The gains q scale
                // with them, so the filter sum approximates a power-law kernel.
                double l = largeDelay * Math.Exp(-n * d);
                y_prev.Add(0);
                alpha.Add(l / (xInterval + l));
                beta.Add(q * (1 - alpha[i]));
            }

            var conv = new List<double>();
            conv.Add(0);
            // conv[0] stays 0 and y[0] is never fed to the filters.
            for (int i = 1; i < y.Count; i++)
            {
                conv.Add(0);
                for (int j = 0; j <= cc; j++)
                {
                    y_prev[j] = y_prev[j] * alpha[j] + y[i] * beta[j];
                    conv[i] = conv[i] + y_prev[j];
                }
            }

            return conv;
        }
        private static IList<double> Integrate(IList<double> y, double xInterval)
        {
            double sum = 0;
            var values = new List<double>() { 0d };

            for (int i = 1; i < y.Count; i++)
            {

                // This is a cumulative trapezoid rule starting at 0. For y=[1,3] and h=2 it gives
                // [0,4].
                sum += (y[i] + y[i - 1]) * xInterval / 2;
                values.Add(sum);
            }
            return values;
        }
    }
}
