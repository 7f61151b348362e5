namespace LanvaVan.Maths.LinearAlgebra
{
    using System;

    /// <summary>A real m x n matrix, the base of <see cref="Vector"/>. Solving is in Matrix.Solve.cs.</summary>

    [Serializable]
    public partial class Matrix : ICloneable
    {
        /// <summary>The elements, row by row: _array[row, column].</summary>
        protected double[,] _array;

        /// <summary>Construct an empty matrix; a derived class sets _array.</summary>
        protected Matrix()
        {
            _array = new double[0, 0];
        }

        /// <summary>Construct an m x n matrix of zeros.</summary>
        public Matrix(int m, int n)
        {
            _array = new double[m, n];
        }

        /// <summary>Construct an m x n matrix with every element s.</summary>
        public Matrix(int m, int n, double s)
            : this(m, n)
        {
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    _array[i, j] = s;
                }
            }
        }

        /// <summary>Number of rows.</summary>
        public int RowDimension
        {
            get { return _array.GetLength(0); }
        }

        /// <summary>Number of columns.</summary>
        public int ColumnDimension
        {
            get { return _array.GetLength(1); }
        }

        /// <summary>Element at row i, column j.</summary>
        public double this[int i, int j]
        {
            get { return _array[i, j]; }
            set { _array[i, j] = value; }
        }

        /// <summary>The transposed matrix.</summary>
        public Matrix Transpose()
        {
            var result = new Matrix(ColumnDimension, RowDimension);
            for (int i = 0; i < RowDimension; i++)
            {
                for (int j = 0; j < ColumnDimension; j++)
                {
                    result._array[j, i] = _array[i, j];
                }
            }
            return result;
        }

        /// <summary>The transposed matrix of a.</summary>
        public static Matrix Transpose(Matrix a)
        {
            return a.Transpose();
        }

        /// <summary>Frobenius norm: the square root of the sum of the squares of all elements.</summary>
        public double NormF()
        {
            double sum = 0.0;
            foreach (double value in _array)
            {
                sum += value * value;
            }
            return Math.Sqrt(sum);
        }

        /// <summary>Matrix product a * b.</summary>
        public static Matrix operator *(Matrix a, Matrix b)
        {
            if (b.RowDimension != a.ColumnDimension)
            {
                throw new ArgumentException("Matrix inconformable, inner dimensions must agree.");
            }
            var result = new Matrix(a.RowDimension, b.ColumnDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                for (int j = 0; j < b.ColumnDimension; j++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < a.ColumnDimension; k++)
                    {
                        sum += a._array[i, k] * b._array[k, j];
                    }
                    result._array[i, j] = sum;
                }
            }
            return result;
        }

        /// <summary>Make a deep copy of a matrix</summary>
        public virtual Object Clone()
        {
            var x = new Matrix(RowDimension, ColumnDimension);
            Array.Copy(_array, x._array, _array.Length);
            return x;
        }
    }
}
