/*
 * Shared state and result lists for the fit variants: a subclass fills the angular frequencies,
 * circuit count and _fext, then calls one of the three Calculate methods, which appends per-point
 * fitted real parts, imaginary parts and weights to the lists behind the properties.
 */
using System.Collections.Generic;
using LanvaVan.Maths.LinearAlgebra;
using LanvaVan.Maths;

namespace LanvaVan.Shared.Analysis.KronigKramersTest
{
    internal abstract class KronigKramersCalculation
    {
        #region KK-Test with only Zr and Zi

        protected List<double> _angularFreqs;
        protected int _numberOfCircuits;
        protected int _fext;
        private List<double> _realPartFit;
        private List<double> _imaginaryPartFit;
        private List<double> _weight;

        public abstract void CalculateComplex();
        public abstract void CalculateImaginary();
        public abstract void CalculateReal();

        /// <summary>
        /// Builds a new list with every value negated and leaves the input untouched; an empty list
        /// gives an empty list.
        /// </summary>
        protected static List<double> ChangeSignInList(List<double> list)
        {
            List<double> newList = new List<double>();
            foreach (double val in list)
            {
                newList.Add(-val);
            }
            return newList;
        }

        /// <summary>
        /// Created on first read so callers can Add without a null check; setting null is allowed
        /// and the next read replaces it with an empty list.
        /// </summary>
        public List<double> RealPartFit
        { 
            get 
            {
                if (_realPartFit == null)
                {
                    _realPartFit = new List<double>();
                }
	            return _realPartFit;
            }
            set { _realPartFit = value; }
        }

        public List<double> ImaginaryPartFit
        { 
            get 
            {
                if (_imaginaryPartFit == null)
                {
                    _imaginaryPartFit = new List<double>();
                }
	            return _imaginaryPartFit;
            }
            set { _imaginaryPartFit = value; }
        }

        public List<double> Weight
        {
            get
            {
                if (_weight == null)
                {
                    _weight = new List<double>();
                }
                return _weight;
            }
            set { _weight = value; }
        }
        #endregion
    }
}
