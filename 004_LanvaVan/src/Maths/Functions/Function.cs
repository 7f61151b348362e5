/*
 * Abstract base for functions from Tin to Tout. A subclass supplies Value for one input, and the
 * list, array and Values overloads all route back to it. The array overload wraps its arguments
 * into a list, and the list overload reads only the first element, so extra inputs are ignored
 * unless a subclass overrides it. Coefficients is a plain stored list that stays null until a
 * subclass sets it.
 */
namespace LanvaVan.Maths.Functions
{
    using System;
    using System.Collections.Generic;
    using LanvaVan.Utils;

    [Serializable]
    public abstract class Function<Tin, Tout> : IFunction<Tin, Tout>
    {
        private List<double> _coefficients;

        /// <summary>
        /// Calculated the value at input Tin				
        /// </summary>
        public abstract Tout Value(Tin x);

        public virtual List<double> Coefficients
        {
            get
            {
                return _coefficients;
            }

            set
            {
                _coefficients = value;
            }
        }

        protected Tout ConvertTo(IConvertible v)
        {
            return EcoConvert.ConvertTo<Tout>(v);
        }

        #region IFunction Members

        public virtual Tout Value(IList<Tin> x)
        {
            // An empty list throws from its indexer.
            return Value(x[0]);
        }

        public virtual Tout Value(params Tin[] x)
        {
            return Value(new List<Tin>(x));
        }

        public virtual List<Tout> Values(IList<Tin> xList)
        {
            List<Tout> yList = new List<Tout>();
            foreach (Tin x in xList)
            {
                yList.Add(Value(x));
            }

            return yList;
        }

        public virtual List<Tout> Values(params Tin[] xParams)
        {
            return Values(new List<Tin>(xParams));
        }

        /// <summary>
        /// Both ToString overloads return an empty string unless a subclass overrides them.
        /// </summary>
        public virtual string ToString(string format)
        {
            return string.Empty;
        }

        public virtual string ToString(int nrOfSignificantDigits)
        {
            return string.Empty;
        }

        #endregion IFunction Members

        #region IFunction<Tin,Tout> Members

        public Tout Reverse(Tin x)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
