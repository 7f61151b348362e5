using System;
using System.Collections.Generic;

namespace LanvaVan.Utils
{
    /// <summary>
    /// A point of a data set: its X and Y value and the index of the sample it belongs to (-1 when
    /// the point is not a sample of a data set).
    /// </summary>
    [Serializable]
    public struct XYPosition
    {
        /// <summary>
        /// The position that stands for "no point": index -1, X and Y NaN.
        /// </summary>
        public static readonly XYPosition NaN = new XYPosition(-1, double.NaN, double.NaN);

        private int _index;
        private double _x;
        private double _y;

        public XYPosition(int index, double x, double y)
        {
            _index = index;
            _x = x;
            _y = y;
        }

        public XYPosition(XYPosition position)
            : this(position.Index, position.X, position.Y)
        {
        }

        /// <summary>
        /// Index of the sample in its data set, -1 when there is none.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// This position as 3D position with Z 0.
        /// </summary>
        public XYZPosition XYZPosition
        {
            get { return new XYZPosition(_index, _x, _y, 0.0); }
        }

        /// <summary>
        /// True when X or Y is NaN.
        /// </summary>
        public static bool IsNaN(XYPosition position)
        {
            return double.IsNaN(position.X) || double.IsNaN(position.Y);
        }

        /// <summary>
        /// Two positions are equal when index, X and Y are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is XYPosition))
            {
                return false;
            }
            var other = (XYPosition)obj;
            return _index == other._index && _x.Equals(other._x) && _y.Equals(other._y);
        }

        public override int GetHashCode()
        {
            return _index.GetHashCode() ^ _x.GetHashCode() ^ (_y.GetHashCode() << 1);
        }

        public override string ToString()
        {
            return string.Format("({0}; {1})", _x, _y);
        }
    }

    /// <summary>
    /// Orders positions by X, then by Y.
    /// </summary>
    public class XYPositionComparer : IComparer<XYPosition>
    {
        public int Compare(XYPosition a, XYPosition b)
        {
            int result = a.X.CompareTo(b.X);
            return result != 0 ? result : a.Y.CompareTo(b.Y);
        }
    }
}
