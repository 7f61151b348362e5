/*
 * Converts a DAC setpoint held as a double to its real output value; Convert.ToInt32 rounds to the
 * nearest integer, with halves going to even.
 */
using System;

using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.DSGS
{
    class RawDacToVoltDSGS : Function<double, double>
    {
        #region Value

        public override double Value(double x)
        {
            return Dac164Convert.SetpointToRealValue(Convert.ToInt32(x));
        }
        #endregion
    }
}
