/*
 * Densifies sampled data by inserting expandFactor - 1 evenly spaced x values inside each interval
 * between consecutive input x values, keeping every original point, so n inputs become (n - 1) *
 * expandFactor + 1 outputs. The linear forms compute each new y from the two endpoints of its
 * interval through Interpolation.Linear. The polynomial form instead passes the whole input series
 * to Interpolation.Polynomial for each new point. Each IList overload converts its inputs with
 * SignalGenerator.ConvertToListDoubles and delegates to the List<double> form of the same name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Maths.Generators;

namespace LanvaVan.Maths
{
    public class Expand
    {
        public static List<double> ExpandLinearSingle(IList listX, int expandFactor)
        {
            return ExpandLinearSingle(SignalGenerator.ConvertToListDoubles(listX), expandFactor);
        }

        public static List<double> ExpandLinearSingle(List<double> listX, int expandFactor)
        {
            if (expandFactor < 2)
            {
                throw new System.Exception("Expand factor should be greater than 1.");
            }

            // An empty listX fails at the listX[0] read below rather than yielding an empty list;
            // a single-point list returns just that point.
            List<double> resultX = new List<double>();

            //set first data point
            double x1 = listX[0];
            resultX.Add(x1);

            // x1 carries over from the previous pass, so each interval starts at the point last
            // appended and no original point is added twice.
            for (int t = 1; t < listX.Count; t++)
            {
                //set data point from intervall
                double x0 = x1;
                x1 = listX[t];
                // Example: x0 = 0, x1 = 4 and expandFactor 4 give an increment of 1, adding 1, 2
                // and 3 before 4 is appended. A descending pair gives a negative increment, so
                // falling x values are filled the same way.
                double incrementX = (x1 - x0) / expandFactor;

                //add intermediate data points
                for (int i = 1; i < expandFactor; i++)
                {
                    double newX = x0 + incrementX * i;

                    resultX.Add(newX);
                }
                //add new data point
                resultX.Add(x1);
            }

            return resultX;
        }

        public static void ExpandLinear(IList listX, IList listY, int expandFactor, out List<double> resultX, out List<double> resultY)
        {
            ExpandLinear(SignalGenerator.ConvertToListDoubles(listX), SignalGenerator.ConvertToListDoubles(listY), expandFactor, out resultX, out resultY);
        }

        public static void ExpandLinear(List<double> listX, List<double> listY, int expandFactor, out List<double> resultX, out List<double> resultY)
        {
            if (expandFactor < 2)
            {
                throw new System.Exception("Expand factor should be greater than 1.");
            }

            resultX = new List<double>();
            resultY = new List<double>();

            //set first data point
            double x1 = listX[0];
            double y1 = listY[0];
            resultX.Add(x1);
            resultY.Add(y1);

            // listY is read at the same index as listX, so it needs at least listX.Count items.
            for (int t = 1; t < listX.Count; t++)
            {
                //set data point from intervall
                double x0 = x1;
                double y0 = y1;

                x1 = listX[t];
                y1 = listY[t];
                double incrementX = (x1 - x0) / expandFactor;

                //add intermediate data points
                for (int i = 1; i < expandFactor; i++)
                {
                    double newX = x0 + incrementX * i;
                    // The new y is computed only from the interval endpoints (x0, y0), (x1, y1)
                    // and the new x.
                    double newY = Interpolation.Linear(x0, y0, x1, y1, newX);

                    resultX.Add(newX);
                    resultY.Add(newY);
                }
                //add new data point
                resultX.Add(x1);
                resultY.Add(y1);
            }
        }

        public static void ExpandPolynomial(IList listX, IList listY, int expandFactor, out List<double> resultX, out List<double> resultY)
        {
            ExpandPolynomial(SignalGenerator.ConvertToListDoubles(listX), SignalGenerator.ConvertToListDoubles(listY), expandFactor, out resultX, out resultY);
        }

        public static void ExpandPolynomial(List<double> listX, List<double> listY, int expandFactor, out List<double> resultX, out List<double> resultY)
        {
            if (expandFactor < 2)
            {
                throw new System.Exception("Expand factor should be greater than 1.");
            }

            resultX = new List<double>();
            resultY = new List<double>();

            //set first data point
            double x1 = listX[0];
            double y1 = listY[0];
            resultX.Add(x1);
            resultY.Add(y1);

            for (int t = 1; t < listX.Count; t++)
            {
                //set data point from intervall
                double x0 = x1;

                x1 = listX[t];
                y1 = listY[t];
                double incrementX = (x1 - x0) / expandFactor;

                //add intermediate data points
                for (int i = 1; i < expandFactor; i++)
                {
                    double newX = x0 + incrementX * i;
                    // Unlike the linear form, every new y is computed from the complete listX and
                    // listY rather than from the current interval alone, so each of the (n - 1) *
                    // (expandFactor - 1) calls is given all input points.
                    double newY = Interpolation.Polynomial((IList)listX, (IList)listY, newX);

                    resultX.Add(newX);
                    resultY.Add(newY);
                }
                //add new data point
                resultX.Add(x1);
                resultY.Add(y1);
            }
        }
    }
}
