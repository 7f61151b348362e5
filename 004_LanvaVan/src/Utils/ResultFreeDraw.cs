/*
 * Holds a drawn curve as three parallel coordinate lists, built either from XYZPosition points or
 * from existing lists. It is marked Serializable so its lists can be saved along with the object.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Utils
{
    [Serializable]
    public class ResultFreeDraw
    {
        private List<double> _x = new List<double>();
        private List<double> _y = new List<double>();
        private List<double> _z = new List<double>();

        public ResultFreeDraw(params XYZPosition[] points)
        {
            foreach (XYZPosition point in points)
            {
                _x.Add(point.X);
                _y.Add(point.Y);
                _z.Add(point.Z);
            }
        }

        public ResultFreeDraw(List<double> xList, List<double> yList, List<double> zList)
        {
            // The lists are stored by reference, not copied, so later changes by the caller show
            // up here. Nothing checks that the three lists have equal length.
            _x = xList;
            _y = yList;
            _z = zList;
        }

        public List<double> X
        {
            get { return _x; }
            set { _x = value; }
        }
        public List<double> Y
        {
            get { return _y; }
            set { _y = value; }
        }
        public List<double> Z
        {
            get { return _z; }
            set { _z = value; }
        }
    }
}
