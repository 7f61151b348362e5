/*
 * Computes a transfer function point by point by dividing a y spectrum by an x spectrum, pairing
 * points by equal frequency. The list-of-lists entry point takes the first list as x and the
 * second as y.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using System.Linq;

namespace LanvaVan.Renteria
{
    public class TransferHCalculator : Function<IList<ComplexFreq>, IList<ComplexFreq>>
    {
        #region Function members
        public override IList<ComplexFreq> Value(IList<ComplexFreq> x)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override IList<ComplexFreq> Value(IList<IList<ComplexFreq>> x)
        {
            return Value(x[0], x[1], 0);
        }
        #endregion

        #region IxX Transfere Calculator
        public List<ComplexFreq> Value(IList<ComplexFreq> x, IList<ComplexFreq> y, double binFrequency)
        {
            List<ComplexFreq> hList = new List<ComplexFreq>();

            foreach(ComplexFreq cy in y)
            {
                // Frequencies must be exactly equal. Single throws InvalidOperationException when
                // x has no match or several matches. The result follows y's order, and x points
                // without a y partner are dropped.
                ComplexFreq cx = x.Single(ce => ce.Frequency == cy.Frequency);
                hList.Add(Value(cx, cy));
            }

            return hList;
        }

        protected virtual ComplexFreq Value(ComplexFreq x, ComplexFreq y)
        {
            // Example: x = 2+0i and y = 1+1i give h = 0.5+0.5i, tagged with x's frequency.
            Complex h = y.Complex / x.Complex;
            return new ComplexFreq(x.Frequency, h);
        }
        #endregion
    }
}
