using System;

namespace LanvaVan.Utils
{
    /// <summary>
    /// A point of a 3D data set: X, Y and Z value and the index of the sample it belongs to (-1
    /// when the point is not a sample of a data set).
    /// </summary>
    [Serializable]
    public struct XYZPosition
    {
        /// <summary>
        /// The position that stands for "no point": index -1, X, Y and Z NaN.
        /// </summary>
        public static readonly XYZPosition NaN = new XYZPosition(-1, double.NaN, double.NaN, double.NaN);

        private int _index;
        private double _x;
        private double _y;
        private double _z;

        public XYZPosition(int index, double x, double y, double z)
        {
            _index = index;
            _x = x;
            _y = y;
            _z = z;
        }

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

        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }

        /// <summary>
        /// The X and Y part of this position, with its index.
        /// </summary>
        public XYPosition XYPosition
        {
            get { return new XYPosition(_index, _x, _y); }
        }

        /// <summary>
        /// True when X, Y or Z is NaN.
        /// </summary>
        public static bool IsNaN(XYZPosition position)
        {
            return double.IsNaN(position.X) || double.IsNaN(position.Y) || double.IsNaN(position.Z);
        }

        /// <summary>
        /// A 2D point as a 3D point with Z 0.
        /// </summary>
        public static implicit operator XYZPosition(XYPosition position)
        {
            return new XYZPosition(position.Index, position.X, position.Y, 0.0);
        }

        /// <summary>
        /// The X and Y part of a 3D point, with its index.
        /// </summary>
        public static implicit operator XYPosition(XYZPosition position)
        {
            return position.XYPosition;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is XYZPosition))
            {
                return false;
            }
            var other = (XYZPosition)obj;
            return _index == other._index && _x.Equals(other._x) && _y.Equals(other._y) && _z.Equals(other._z);
        }

        public override int GetHashCode()
        {
            return _index.GetHashCode() ^ _x.GetHashCode() ^ (_y.GetHashCode() << 1) ^ (_z.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return string.Format("({0}; {1}; {2})", _x, _y, _z);
        }
    }
}
