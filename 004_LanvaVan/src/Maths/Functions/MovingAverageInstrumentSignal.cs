/*
 * Wraps a MovingAverageDouble of fixed size as a Function over IValue inputs. Value returns the
 * wrapped average whatever its argument. Setting Coefficients stores the list in the base class
 * and also pushes an array copy into the moving average, so later edits to the list itself do not
 * reach the average. Values over a list throws.
 */
namespace LanvaVan.Maths.Functions
{
    using System;
    using System.Collections.Generic;
    using LanvaVan.Utils;

    [Serializable]
    public class MovingAverageInstrumentSignal : Function<IValue, double>
    {
        private readonly MovingAverageDouble _ma;

        public MovingAverageInstrumentSignal(int size)
        {
            _ma = new MovingAverageDouble(size);
        }

        public override double Value(IValue x)
        {
            return _ma.Average;
        }

        public override List<double> Coefficients
        {
            get
            {
                return base.Coefficients;
            }

            set
            {
                base.Coefficients = value;

                _ma.Coefficients = Coefficients.ToArray();
            }
        }

        public override List<double> Values(IList<IValue> xList)
        {
            throw new Exception("Not supported");
        }
    }
}
