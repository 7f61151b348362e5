namespace LanvaVan.Maths.LinearAlgebra
{
    using System;
    using System.Collections.Generic;

    /// <summary>Vector class - Just a special case of the matrix class</summary>

    [Serializable]
    public class Vector : Matrix
    {

        /// <summary>Construct an m-vector of zeros.</summary>
        /// <param name="m">Vector length.</param>

        public Vector(int m)
            : base(m, 1)
        {
        }

        /// <summary>Construct an m-vector from a matrix.</summary>
        /// <param name="matrix">Matrix to initialize vector.</param>

        public Vector(Matrix matrix)
            : base(matrix.RowDimension, 1)
        {
            if (matrix.ColumnDimension != 1)
            {
                throw new Exception("Cannot create a vector from a matrix with more than one column");
            }
            for (int i = 0; i < matrix.RowDimension; i++)
            {
                this[i] = matrix[i, 0];
            }
        }

        /// <summary>Construct an m-vector initialized to scalar value.</summary>
        /// <param name="m">Vector length.</param>
        /// <param name="s">Scalar to initialize elements.</param>

        public Vector(int m, double s)
            : base(m, 1, s)
        {
        }

        /// <summary>Construct an m-vector initialized from an array of doubles.</summary>
        /// <param name="values">Array of doubles from which to initialize vector.</param>

        public Vector(params double[] values)
        {
            var m = values.Length;
            _array = new double[m, 1];
            for (int i = 0; i < m; i++)
            {
                _array[i, 0] = values[i];
            }
        }

        public Vector(List<double> values)
            : this(values.ToArray())
        {
        }

        public static implicit operator Vector(double[] values)
        {
            // A null array becomes a null Vector, but a null Vector converts to an empty array, so
            // the round trip is not symmetric.
            if (values == null)
            {
                return null;
            }
            // The constructor already copies the values, so Clone adds a second copy.
            return (Vector)new Vector(values).Clone();
        }

        public static implicit operator double[] (Vector v)
        {
            if (v == null)
            {
                return new double[0];
            }
            return v.ToArray();
        }

        public double[] ToArray()
        {
            var result = new double[RowDimension];
            for (int i = 0; i < RowDimension; i++)
            {
                result[i] = _array[i, 0];
            }
            return result;
        }

        /// <summary>
        /// A null list throws inside the constructor, unlike the null-tolerant array conversion.
        /// </summary>
        public static implicit operator Vector(List<double> values)
        {
            return (Vector)new Vector(values).Clone();
        }

        /// <summary>Random Matrix with additive elements in (0,1)</summary>
        /// <param name="m">Generate an m-random vector</param>
        /// <returns>An mXn matrix with values in (0,1)</returns>

        public static new Vector Random(int m)
        {
            var random = new Random();
            var result = new Vector(m);
            for (int j = 0; j < m; j++)
            {
                result[j] = random.NextDouble();
            }
            return result;
        }


        /// <summary>Check if size(b) == size(this).</summary>
        /// <param name="b">Vector to compare with this.</param>
        /// <exception cref="System.ArgumentException">
        /// Vector dimensions must agree.
        /// </exception>
        private void CheckVectorDimensions(Vector B)
        {
            if (B.RowDimension != RowDimension)
            {
                throw new ArgumentException("Vector dimensions must agree.");
            }
        }

        /// <summary>a * B (where a should be seen as a matrix).</summary>
        /// <param name="a">A matrix</param>
        /// <param name="B">Vector to be multiplied with a.</param>
        /// <returns>a * B</returns>

        public static Vector operator *(Matrix a, Vector b)
        {
            // Requires a.ColumnDimension == b length. The result has a.RowDimension entries.
            if (b.RowDimension != a.ColumnDimension)
            {
                throw new ArgumentException("Matrix inconformable, inner dimensions must agree.");
            }
            var result = new Vector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                double sum = 0.0;
                for (int j = 0; j < a.ColumnDimension; j++)
                {
                    sum += a[i, j] * b[j];
                }
                result[i] = sum;
            }
            return result;
        }


        /// <summary>multiply a vector with a scalar s*a.</summary>
        /// <param name="s">Scalar to be multiplied with vector.</param>
        /// <param name="a">Vector to be multiplied with scalar.</param>
        /// <returns>s * a</returns>

        public static Vector operator *(double s, Vector a)
        {
            var result = new Vector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                result[i] = s * a[i];
            }
            return result;
        }

        /// <summary>Unary minus -a.</summary>
        /// <param name="a">Vector to be operated.</param>
        /// <returns>-a</returns>

        public static Vector operator -(Vector a)
        {
            var result = new Vector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                result[i] = -a[i];
            }
            return result;
        }

        /// <summary>Unary plus +a (a no-op for vectors).</summary>
        /// <param name="a">Vector to be operated.</param>
        /// <returns>+a</returns>

        public static Vector operator +(Vector a)
        {
            // Returns the same instance and not a copy, so changes to the result also change a.
            return a;
        }

        /// <summary>Subtract two vectors.</summary>
        /// <param name="a">Vector 1 of subtraction operation.</param>
        /// <param name="b">Vector 2 of subtraction operation.</param>
        /// <returns>a - b</returns>
        /// <exception cref="ArgumentException">Vector dimension don't agree.</exception>

        public static Vector operator -(Vector a, Vector b)
        {
            // Only the row counts are compared, which is enough because both operands are
            // single-column vectors.
            a.CheckVectorDimensions(b);
            var result = new Vector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                result[i] = a[i] - b[i];
            }
            return result;
        }

        /// <summary>Add two vectors.</summary>
        /// <param name="a">Vector 1 of addition operation.</param>
        /// <param name="b">Vector 2 of addition operation.</param>
        /// <returns>a + b</returns>
        /// <exception cref="ArgumentException">Vector dimension don't agree.</exception>

        public static Vector operator +(Vector a, Vector b)
        {
            a.CheckVectorDimensions(b);
            var result = new Vector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                result[i] = a[i] + b[i];
            }
            return result;
        }

        /// <summary>Access the value at a given index. This is the preferred way to read the value of a vector. Actually, since Vector is a matrix, it is possible to read it as a matrix. We do however prefer to enhance readability, so better to read vector like this: vector[index] and not like this: matrix[index,0].</summary>
        /// <param name="i">Index at which the vector value is going to be returned.</param>

        public double this[int i]
        {
            get { return _array[i, 0]; }
            set { _array[i, 0] = value; }
        }

        /// <summary>Make a deep copy of a matrix</summary>

        public override Object Clone()
        {
            var x = new Vector(RowDimension);
            for (int i = 0; i < RowDimension; i++)
            {
                x[i, 0] = _array[i, 0];
            }
            return x;
        }
    }
}
