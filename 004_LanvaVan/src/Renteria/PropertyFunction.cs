/*
 * Adapts an HProperty to a real-valued function of one variable. Value delegates to the property's
 * GetValue2, and Values applies Value to each input in turn, so a subclass that overrides Value,
 * as CurrentPropertyFunction does, changes Values too.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class PropertyFunction : Function<double, double>
    {
        private HProperty _hProperty;

        public PropertyFunction(HProperty property)
        {
            HProperty = property;
        }

        public HProperty HProperty
        {
            get { return _hProperty; }
            private set { _hProperty = value; }
        }

        #region implementing abstract Function members

        public override double Value(double x)
        {
            return HProperty.GetValue2(x);
        }

        public override List<double> Values(IList<double> xList)
        {
            // Output order matches input order, and an empty input gives an empty list.
            List<double> yList = new List<double>();
            foreach(double x in xList)
                yList.Add(Value(x));

            return yList;
        }
        #endregion
    }
}
