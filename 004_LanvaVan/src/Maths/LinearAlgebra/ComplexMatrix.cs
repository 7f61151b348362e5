namespace LanvaVan.Maths.LinearAlgebra
{
    using System;

    /// <summary>A complex m x n matrix, the base of <see cref="ComplexVector"/>.</summary>

    [Serializable]
    public class ComplexMatrix : ICloneable
    {
        /// <summary>The elements, row by row: _array[row, column].</summary>
        protected Complex[,] _array;

        /// <summary>Construct an empty matrix; a derived class sets _array.</summary>
        protected ComplexMatrix()
        {
            _array = new Complex[0, 0];
        }

        /// <summary>Construct an m x n matrix of zeros.</summary>
        public ComplexMatrix(int m, int n)
        {
            _array = new Complex[m, n];
        }

        /// <summary>Construct an m x n matrix with every element the real value s.</summary>
        public ComplexMatrix(int m, int n, double s)
            : this(m, n)
        {
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    _array[i, j] = new Complex(s, 0.0);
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
        public Complex this[int i, int j]
        {
            get { return _array[i, j]; }
            set { _array[i, j] = value; }
        }

        /// <summary>Make a deep copy of a matrix</summary>
        public virtual Object Clone()
        {
            var x = new ComplexMatrix(RowDimension, ColumnDimension);
            Array.Copy(_array, x._array, _array.Length);
            return x;
        }
    }
}
