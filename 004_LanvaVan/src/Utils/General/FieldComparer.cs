using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace LanvaVan.Utils.General
{
    /// <summary>
    /// Compares two objects based on public fields or properties.
    /// WinForms equivalent of a delegate for wpf sorted collections
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FieldComparer<T> : IComparer<T>, IComparer
    {
        private readonly System.Windows.Forms.SortOrder _sortOrder;
        private readonly string _field;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldComparer{T}"/> class. Default ascending sort order
        /// </summary>
        public FieldComparer()
        {
            _sortOrder = System.Windows.Forms.SortOrder.Ascending;
            _field = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldComparer{T}"/> class.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="sortOrder">The sort order.</param>
        public FieldComparer(string field, System.Windows.Forms.SortOrder sortOrder)
        {
            _field = field;
            _sortOrder = sortOrder;
        }

        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="x">The first object.</param>
        /// <param name="y">The second object.</param>
        /// <returns>
        /// A signed integer indicating the relative values of x and y:
        /// If less than 0, x is less than y.
        /// If 0, x equals y.
        /// If greater than 0, x is greater than y.
        /// </returns>
        public int Compare(T x, T y)
        {
            // A null or empty field name, or SortOrder.None, makes every pair compare equal.
            if (_field == null)
            {
                return 0;
            }
            if (_field.Equals(string.Empty))
            {
                return 0;
            }
            if (_sortOrder == System.Windows.Forms.SortOrder.None)
            {
                return 0;
            }
            // Nulls sort first regardless of sort order.
            if ((object)x == null && (object)y == null)
            {
                return 0;
            }
            if ((object)x == null)
            {
                return -1;
            }
            if ((object)y == null)
            {
                return 1;
            }
            if (x.Equals(y))
            {
                return 0;
            }

            IComparable valueX = null;
            IComparable valueY = null;

            // A field takes precedence over a property with the same name. If neither exists, or
            // the value is not IComparable, both values are null and the result is 0.
            FieldInfo fi = typeof(T).GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (fi != null)
            {
                valueX = fi.GetValue(x) as IComparable;
                valueY = fi.GetValue(y) as IComparable;
            }
            else
            {
                PropertyInfo pi = typeof(T).GetProperty(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (pi != null)
                {
                    valueX = pi.GetValue(x, BindingFlags.GetProperty, null, null, null) as IComparable;
                    valueY = pi.GetValue(y, BindingFlags.GetProperty, null, null, null) as IComparable;
                }
            }

            // Reference equality, including both being null, counts as equal. A single null value
            // sorts first.
            if ((object)valueX == (object)valueY)
            {
                return 0;
            }
            if (valueX == null)
            {
                return -1;
            }
            if (valueY == null)
            {
                return 1;
            }

            int compareResult;
            if (_sortOrder == System.Windows.Forms.SortOrder.Ascending)
            {
                compareResult = valueX.CompareTo(valueY);
            }
            else
            {
                compareResult = valueY.CompareTo(valueX);
            }

            // Ties are broken by hash code so distinct items rarely compare equal. Different items
            // with equal hashes still return 0.
            if (compareResult == 0)
            {
                compareResult = x.GetHashCode().CompareTo(y.GetHashCode());
            }

            return compareResult;
        }

        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="x">The first object.</param>
        /// <param name="y">The second object.</param>
        /// <returns>
        /// A signed integer indicating the relative values of x and y:
        /// If less than 0, x is less than y.
        /// If 0, x equals y.
        /// If greater than 0, x is greater than y.
        /// </returns>
        public int Compare(object x, object y)
        {
            return Compare((T)x, (T)y);
        }
    }
}
