/*
 * Turns dark, reference and sample spectra into per-point absorbance and transmittance, with fixed
 * results for zero and opposite-sign inputs and absorbance clamped to -1.4..4.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Welderen
{
    public class WelderenUtil
    {
        /// <summary>
        /// Comparing against Double.Epsilon matches only exact zeros. Both zero gives 0, a zero
        /// reference -1.4, a zero sample or opposite signs 4; otherwise log10(reference/sample), so
        /// reference 1000 and sample 10 give 2.
        /// </summary>
        public static double CalculateAbsorbanceValue(double sampleCorrected, double referenceCorrected)
        {
            if ((Math.Abs(referenceCorrected - 0d) < Double.Epsilon) && (Math.Abs(sampleCorrected - 0d) < Double.Epsilon))
            {
                return 0.0d;
            }
            else if (Math.Abs(referenceCorrected - 0d) < Double.Epsilon)
            {
                return -1.4d;
            }
            else if (Math.Abs(sampleCorrected - 0d) < Double.Epsilon)
            {
                return 4d;
            }
            else if ((sampleCorrected < 0d) && (referenceCorrected > 0d) ||
                     (referenceCorrected < 0d) && (sampleCorrected > 0d))
            {
                return 4d;
            }
            else
            {
                double absorbance = Math.Log10(referenceCorrected / sampleCorrected);
                if (absorbance > 4d)
                {
                    return 4d;
                }
                else if (absorbance < (-1.4d))
                {
                    return -1.4d;
                }

                return absorbance;
            }
        }

        public static void CalculateAbsorbanceAndTransmittance(List<double> darkSpectrum, List<double> referenceSpectrum, List<double> spectrum, out List<double> absorbance, out List<double> transmittance)
        {
            if (darkSpectrum.Count != spectrum.Count || referenceSpectrum.Count != spectrum.Count)
                throw new ArgumentException("Reference or dark spectrum count does not match spectrum count.");

            // The dark spectrum is subtracted point by point from sample and reference before any
            // ratio.
            var sampleCorrected = spectrum.Zip(darkSpectrum, (v, d) => v - d).ToList();
            var referenceCorrected = referenceSpectrum.Zip(darkSpectrum, (r, d) => r - d).ToList();

            absorbance = sampleCorrected.Zip(referenceCorrected, CalculateAbsorbanceValue).ToList();
            // Transmittance is 10 to the power (2 − absorbance): absorbance 0 gives 100 and 2
            // gives 1, and the clamp keeps it between 0.01 and about 2512.
            transmittance = absorbance.Select(y => Math.Pow(10, 2.0 - y)).ToList();
        }
    }
}
