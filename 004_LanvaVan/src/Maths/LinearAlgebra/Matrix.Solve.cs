namespace LanvaVan.Maths.LinearAlgebra
{
    using System;
    using MathNet.Numerics.LinearAlgebra;

    /// <summary>
    /// Solving and inverting, done by MathNet.Numerics (LU for square matrices, QR least squares
    /// otherwise).
    /// </summary>
    public partial class Matrix
    {
        /// <summary>
        /// Solves this * X = b: the exact solution for a square matrix, the least squares solution
        /// for a matrix with more rows than columns.
        /// </summary>
        /// <exception cref="SingularMatrixException">The matrix is singular or rank deficient.</exception>
        public Matrix Solve(Matrix b)
        {
            if (b.RowDimension != RowDimension)
            {
                throw new ArgumentException("Matrix row dimensions must agree.");
            }
            var x = SolveCore(Matrix<double>.Build.DenseOfArray(b._array));
            var result = new Matrix(x.RowCount, x.ColumnCount);
            for (int i = 0; i < x.RowCount; i++)
            {
                for (int j = 0; j < x.ColumnCount; j++)
                {
                    result._array[i, j] = x[i, j];
                }
            }
            return result;
        }

        /// <summary>
        /// Solves this * x = b for a vector b (see <see cref="Solve(Matrix)"/>).
        /// </summary>
        /// <exception cref="SingularMatrixException">The matrix is singular or rank deficient.</exception>
        public Vector Solve(Vector b)
        {
            return new Vector(Solve((Matrix)b));
        }

        /// <summary>
        /// Solves the square system this * x = b.
        /// </summary>
        /// <exception cref="SingularMatrixException">The matrix is singular.</exception>
        public Vector Solve_GaussJordan(Vector b)
        {
            if (RowDimension != ColumnDimension)
            {
                throw new ArgumentException("Matrix must be square.");
            }
            return Solve(b);
        }

        /// <summary>
        /// The inverse of a square matrix.
        /// </summary>
        /// <exception cref="SingularMatrixException">The matrix is singular.</exception>
        public Matrix Inverse()
        {
            if (RowDimension != ColumnDimension)
            {
                throw new ArgumentException("Matrix must be square.");
            }
            var identity = new Matrix(RowDimension, RowDimension);
            for (int i = 0; i < RowDimension; i++)
            {
                identity._array[i, i] = 1.0;
            }
            return Solve(identity);
        }

        private Matrix<double> SolveCore(Matrix<double> b)
        {
            var a = Matrix<double>.Build.DenseOfArray(_array);
            Matrix<double> x;
            if (a.RowCount == a.ColumnCount)
            {
                var lu = a.LU();
                // A zero pivot, not a zero determinant: the determinant of a large system with
                // small entries underflows to 0 although the system solves well.
                foreach (double pivot in lu.U.Diagonal().Enumerate())
                {
                    if (pivot == 0.0 || double.IsNaN(pivot))
                    {
                        throw new SingularMatrixException();
                    }
                }
                x = lu.Solve(b);
            }
            else if (a.RowCount > a.ColumnCount)
            {
                var qr = a.QR();
                if (!qr.IsFullRank)
                {
                    throw new SingularMatrixException();
                }
                x = qr.Solve(b);
            }
            else
            {
                throw new ArgumentException("Matrix has fewer rows than columns.");
            }
            foreach (double value in x.Enumerate())
            {
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    throw new SingularMatrixException();
                }
            }
            return x;
        }
    }
}
