/*
 * Converts volts and V/s to and from the base scan generator's 16-bit register values, with full
 * scale counted as 65536 steps. It also fills an HScangenSettings bag from scan parameters.
 * Scangen250SettingsConv reuses the limit conversions and replaces the bag calculation and the
 * slope scaling.
 */
using System;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Ats;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class ScangenSettingsConv
    {
        /// <param name="propertyBag"></param>
        /// <param name="startValue"></param>
        /// <param name="upperVertex"></param>
        /// <param name="lowerVertex"></param>
        /// <param name="initialDirection"></param>
        /// <param name="scanRate"></param>
        /// <param name="terminationMode"></param>
        /// <param name="nrOfStopCrossings"></param>
        public virtual void CalculatePropertyBag(ref HScangenSettings propertyBag, double startValue, double upperVertex, double lowerVertex, Scangen.ScangenDirection initialDirection, double scanRate, Scangen250.TerminationMode terminationMode, ushort nrOfStopCrossings)
        {
            propertyBag.UpperLimit = CalcLimitFromVoltage(upperVertex - startValue);
            propertyBag.LowerLimit = CalcLimitFromVoltage(lowerVertex - startValue);
            propertyBag.InitialDirection = (initialDirection == Scangen.ScangenDirection.Up);

            propertyBag.ScanRange = Scangen.DetermineScanRange(scanRate);

            ushort slopeValue = CalcSlopeFromScanRate(scanRate, Scangen.ScanRangeToValue(propertyBag.ScanRange));
            propertyBag.SlopeUp = slopeValue;
            propertyBag.SlopeDown =  slopeValue;
            
            // Zero-crossing termination throws a plain Exception, after the limits, range and
            // slopes have already been written into the bag.
            if (terminationMode == Scangen250.TerminationMode.LastVertex)
            {
                propertyBag.NrVerticesLoad = nrOfStopCrossings;
            }
            else
            {
                throw new Exception("Cannot stop on zero crossings for Scangen");
            }
        }

        /// <param name="regVal"></param>
        /// <returns></returns>
        public static double CalcVoltageFromLimit(ushort regVal)
        {
            // Register 0 gives -5.0 V; 65535 gives 65535/65536*10 - 5, which rounds to 4.99985 V.
            return (Math.Round((((double)regVal / (ushort.MaxValue + 1.0)) * 10.0) - 5.0, 5));
        }

        /// <param name="voltage"></param>
        /// <returns></returns>
        public static ushort CalcLimitFromVoltage(double voltage)
        {
            double val = ((voltage + 5.0) / 10.0) * (ushort.MaxValue + 1.0);
            // +5 V computes 65536, one past the register, and is clamped to 65535. Once a low
            // voltage rounds below 0, Convert.ToUInt16 throws OverflowException.
            if (val >= ushort.MaxValue + 1.0)
            {
                val = ushort.MaxValue;
            }
            return (Convert.ToUInt16(val));
        }

        /// <param name="slope"></param>
        /// <param name="scanRange"></param>
        /// <returns></returns>
        public static double CalcScanRateFromSlope(ushort slope, double scanRange)
        {
            // Slope 32768 gives exactly half the range. Slope 65535 gives 65535/65536 of it, about
            // 9999.8 V/s for 10 kV/s.
            return (Round.RoundSignificant(( (double)slope / (ushort.MaxValue+1.0) ) * scanRange, 5));
        }

        /// <param name="scanRate"></param>
        /// <param name="scanRange"></param>
        /// <returns></returns>
        public static ushort CalcSlopeFromScanRate(double scanRate, double scanRange)
        {
            return (Convert.ToUInt16((scanRate * (ushort.MaxValue+1.0)) / scanRange));
        }

    }
}
