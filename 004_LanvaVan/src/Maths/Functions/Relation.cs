using System;
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Functions
{
    [Serializable]
    public abstract class Relation<Tin, Tout> : IRelation<Tin, Tout>, IFunction
    {
        /// <summary>
        /// Stays null until a subclass or caller sets it, and the setter stores the given list
        /// itself, not a copy.
        /// </summary>
        private List<double> _coefficients;

        #region IRelation<Tin,Tout> Members

        public abstract List<Tout> Value(double x);

        public virtual List<double> Coefficients
        {
            get { return this._coefficients; }
            set { this._coefficients = value; }
        } //   Coefficients

        // converts to the out type

        protected Tout ConvertTo(IConvertible v)
        {
            return EcoConvert.ConvertTo<Tout>(v);
        } //   ConvertTo

        public virtual List<Tout> Value(Tin x)
        {
            return Value(Convert.ToDouble(x));
        } //  Value

        /// <summary>
        /// Returns one inner list per input, in input order, so an empty input gives an empty outer
        /// list.
        /// </summary>
        public virtual List<List<Tout>> Values(List<Tin> xList)
        {
            List<List<Tout>> returnList = new List<List<Tout>>();
            foreach (Tin x in xList)
            {
                returnList.Add(Value(x));
            }
            return returnList;
        }

        public virtual List<List<Tout>> Values(params Tin[] xParams)
        {
            List<List<Tout>> returnList = new List<List<Tout>>();
            foreach (Tin x in xParams)
            {
                returnList.Add(Value(x));
            }
            return returnList;
        }


#endregion

        #region IFunction Members

        // returns the string representation of the function

        public override string ToString()
        {
            // Delegates to the format overload, which returns an empty string unless a subclass
            // overrides it.
            return ToString(string.Empty);
        } //  ToString

        public virtual string ToString(string format)
        {
            return string.Empty;
        } //  ToString

        public virtual string ToString(Int32 nrOfSignificantDigits)
        {
            return string.Empty;
        } //  ToString

        #endregion

    } //   class Relation<Tin,Tout>

} //   LanvaVan.Maths.Functions
