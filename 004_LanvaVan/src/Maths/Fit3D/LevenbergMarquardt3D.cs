/*
 * Fits a function of x and y to points with a damped least-squares loop in the Levenberg-Marquardt
 * style, then reports R² and the step count. The function supplies its derivative with respect to
 * each parameter, its values, and a way to shift its parameters. Fit calls InitializeData first,
 * builds the Jacobian once, and repeats damped steps for as long as the squared error falls.
 */
using System;
using LanvaVan.Maths.LinearAlgebra;

namespace LanvaVan.Maths.Fit3D
{
    public struct XYZ
    {
        public double X, Y, Z;

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }             
    }


	public class LevenbergMarquardt3D
	{
        public double StartLambda { get; set; }
        public int MaxIterations { get; set; }

		public LevenbergMarquardt3D()
		{
            StartLambda = 0.01;
            MaxIterations = 100;
		}

        /// <summary>
        /// Stays -1 until Fit runs, as does the iteration count below.
        /// </summary>
        private double _rSquare = -1;
        public double RSquare 
        { 
            get 
            {
                return _rSquare; 
            } 
        }

        private int _nrOfIterations = -1;
        public int NrOfIterations
        {
            get 
            {
                return _nrOfIterations;
            
            }
        }

        public Boolean Fit(IFittingFunction3D function, XYZ[] data)
        {
            function.InitializeData(data);

            // Calculate derivatives of data
            Matrix dF = new Matrix(data.Length, function.NrOfFitParameters);

            // One row per data point and one column per parameter; this matrix is built once and
            // reused by every iteration.
            for (int row = 0; row < dF.RowDimension; row++)
                for (int col = 0; col < dF.ColumnDimension; col++)
                    dF[row, col] = function.Derivative(col, data[row].X, data[row].Y);

            Matrix dFT = Matrix.Transpose(dF);

            // Calculate Residuals
            Vector residuals = new Vector(data.Length);
            double error = 0;
            for (int row = 0; row < residuals.RowDimension; row++)
            {
                residuals[row] = data[row].Z - function.Value(data[row].X, data[row].Y);
                error += residuals[row] * residuals[row];
            }

            double lambda = StartLambda;

            _nrOfIterations = 0;
            while (_nrOfIterations < MaxIterations)
            {
                _nrOfIterations++;

                double previousError = error;

                Matrix t = dFT * dF;

                // Scales the diagonal by (1 + lambda): a large lambda shortens the step, and a
                // small one approaches a plain Gauss-Newton step.
                for (int i = 0; i < t.RowDimension; i++)
                    t[i, i] = (1 + lambda) * t[i, i];


                Vector E = (dFT * residuals);
               
                Vector delta = t.Solve(E);

                function.ApplyDelta(delta.ToArray());

                // Recalculate residuals
                error = 0;
                for (int row = 0; row < residuals.RowDimension; row++)
                {
                    residuals[row] = data[row].Z - function.Value(data[row].X, data[row].Y);
                    error += residuals[row] * residuals[row];
                }

                // Determine lambda for next guess
                if (error < previousError)
                    lambda = lambda/10;
                else
                {
                    delta = -1 * delta;
                    function.ApplyDelta(delta.ToArray());
                    error = previousError;
                    break;
                }
            }


            // determine rSquare
            {
                double sum = 0;
                foreach (XYZ d in data)
                    sum += d.Z;
                double mean = sum/data.Length;
                
                double errsum = 0;

                for (int i = 0; i < data.Length; i++)
                    errsum += (data[i].Z - mean)*(data[i].Z - mean);
                // R² = 1 − residual sum of squares / total sum of squares about the mean Z; if all
                // Z values are equal the divisor is zero.
                _rSquare = 1 - error / errsum;
            }

            return (_nrOfIterations <= MaxIterations);


        }
	}
}
