using System;
using System.Collections.Generic;

namespace LanvaVan.Maths.LinearAlgebra
{
    /// <summary>Complex Vector class - Just a special case of the complex matrix class</summary>

    [Serializable]
    public class ComplexVector : ComplexMatrix
    {

        /// <summary>Construct an m-vector of zeros.</summary>
        /// <param name="m">Vector length.</param>

        public ComplexVector(int m)
            : base(m, 1)
        {
        }

        /// <summary>Construct an m-vector from a matrix.</summary>
        /// <param name="cmatrix">Matrix to initialize vector.</param>

        public ComplexVector(ComplexMatrix cmatrix)
            : base(cmatrix.RowDimension, 1)
        {
            if (cmatrix.ColumnDimension != 1)
            {
                throw new Exception("Cannot create a vector from a matrix with more than one column");
            }
            for (int i = 0; i < cmatrix.RowDimension; i++)
            {
                this[i] = cmatrix[i, 0];
            }
        }

        /// <summary>Construct an m-vector initialized to scalar value.</summary>
        /// <param name="m">Vector length.</param>
        /// <param name="s">Scalar to initialize elements.</param>

        public ComplexVector(int m, double s)
            : base(m, 1, s)
        {
        }

        /// <summary>Construct an m-vector initialized from an array of complex values.</summary>
        /// <param name="values">Array of complex values from which to initialize vector.</param>

        public ComplexVector(params Complex[] values)
        {
            var m = values.Length;
            _array = new Complex[m, 1];
            for (int i = 0; i < m; i++)
            {
                _array[i, 0] = values[i];
            }
        }

        public ComplexVector(List<Complex> values)
            : this(values.ToArray())
        {
        }

        /// <summary>
        /// Unlike the real Vector conversion, there is no null check, so a null array throws.
        /// </summary>
        public static implicit operator ComplexVector(Complex[] values)
        {
            return (ComplexVector)new ComplexVector(values).Clone();
        }

        /// <summary>
        /// A null vector converts to an empty array and not to null.
        /// </summary>
        public static implicit operator Complex[] (ComplexVector v)
        {
            if (v == null)
            {
                return new Complex[0];
            }
            return v.ToArray();
        }

        public Complex[] ToArray()
        {
            var result = new Complex[RowDimension];
            for (int i = 0; i < RowDimension; i++)
            {
                result[i] = _array[i, 0];
            }
            return result;
        }

        /// <summary>
        /// The constructor already copies the values, and Clone copies them again.
        /// </summary>
        public static implicit operator ComplexVector(List<Complex> values)
        {
            return (ComplexVector)new ComplexVector(values).Clone();
        }

        /// <summary>Random Matrix with additive elements in (0,1)</summary>
        /// <param name="m">Generate an m-random vector</param>
        /// <returns>An mXn matrix with values in (0,1)</returns>

        public static new ComplexVector Random(int m)
        {
            var random = new Random();
            var result = new ComplexVector(m);
            for (int j = 0; j < m; j++)
            {
                result[j] = new Complex(random.NextDouble(), random.NextDouble());
            }
            return result;
        }


        /// <summary>Check if size(b) == size(this).</summary>
        /// <param name="b">Vector to compare with this.</param>
        /// <exception cref="System.ArgumentException">
        /// Vector dimensions must agree.
        /// </exception>
        private void CheckVectorDimensions(ComplexVector B)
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

        public static ComplexVector operator *(ComplexMatrix a, ComplexVector b)
        {
            // Requires b length == a.ColumnDimension. The result has a.RowDimension entries.
            if (b.RowDimension != a.ColumnDimension)
            {
                throw new ArgumentException("Matrix inconformable, inner dimensions must agree.");
            }
            var result = new ComplexVector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                // Starts from a complex zero built from 0.0.
                Complex sum = 0.0;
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

        public static ComplexVector operator *(Complex s, ComplexVector a)
        {
            var result = new ComplexVector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                result[i] = s * a[i];
            }
            return result;
        }

        /// <summary>Unary minus -a.</summary>
        /// <param name="a">Vector to be operated.</param>
        /// <returns>-a</returns>

        public static ComplexVector operator -(ComplexVector a)
        {
            var result = new ComplexVector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                result[i] = -a[i];
            }
            return result;
        }

        /// <summary>Unary plus +a (a no-op for vectors).</summary>
        /// <param name="a">Vector to be operated.</param>
        /// <returns>+a</returns>

        public static ComplexVector operator +(ComplexVector a)
        {
            // Returns the same instance, so the result aliases a.
            return a;
        }

        /// <summary>Subtract two vectors.</summary>
        /// <param name="a">Vector 1 of subtraction operation.</param>
        /// <param name="b">Vector 2 of subtraction operation.</param>
        /// <returns>a - b</returns>
        /// <exception cref="ArgumentException">Vector dimension don't agree.</exception>

        public static ComplexVector operator -(ComplexVector a, ComplexVector b)
        {
            // Both operands are single-column, so comparing the row counts is enough.
            a.CheckVectorDimensions(b);
            var result = new ComplexVector(a.RowDimension);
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

        public static ComplexVector operator +(ComplexVector a, ComplexVector b)
        {
            a.CheckVectorDimensions(b);
            var result = new ComplexVector(a.RowDimension);
            for (int i = 0; i < a.RowDimension; i++)
            {
                result[i] = a[i] + b[i];
            }
            return result;
        }

        /// <summary>Access the value at a given index. This is the preferred way to read the value of a vector. Actually, since Vector is a matrix, it is possible to read it as a matrix. We do however prefer to enhance readability, so better to read vector like this: vector[index] and not like this: matrix[index,0].</summary>
        /// <param name="i">Index at which the vector value is going to be returned.</param>

        public Complex this[int i]
        {
            get { return _array[i, 0]; }
            set { _array[i, 0] = value; }
        }

        /// <summary>Make a deep copy of a matrix</summary>

        public override Object Clone()
        {
            var x = new ComplexVector(RowDimension);
            for (int i = 0; i < RowDimension; i++)
            {
                x[i, 0] = _array[i, 0];
            }
            return x;
        }
    }
}
