/*
 * Checks the dark-corrected absorbance and transmittance calculation element by element, including
 * its guard cases for zero and opposite-sign values and its clamp, and checks that spectra of
 * unequal length are refused with an ArgumentException.
 */
using System;
using System.Collections.Generic;
using Welderen;
using Xunit;

namespace Tests.RalraLio
{
    /// <summary>Absorbance and transmittance of a sample against a reference and a dark spectrum.</summary>
    public class WelderenUtilTests
    {
        [Fact]
        public void AbsorbanceAndTransmittanceFollowTheDarkCorrectedRatioAndItsGuards()
        {
            var dark = new List<double> { 100, 100, 100, 100, 100, 100 };
            // After subtracting the dark, the reference is 1000 at indices 0, 1, 4 and 5 and 0 at
            // indices 2 and 3.
            var reference = new List<double> { 1100, 1100, 100, 100, 1100, 1100 };
            // Dark-corrected sample values are 10, 100, 0, 500, 0.001 and -50, which give the six
            // cases listed below.
            var sample = new List<double> { 110, 200, 100, 600, 100.001, 50 };

            WelderenUtil.CalculateAbsorbanceAndTransmittance(dark, reference, sample, out List<double> absorbance, out List<double> transmittance);

            // log10(1000/10) = 2; log10(1000/100) = 1; zero reference and zero sample: 0;
            // zero reference: -1.4; log10(1000/0.001) = 6 clamped to 4; opposite signs: 4.
            var expected = new[] { 2d, 1d, 0d, -1.4d, 4d, 4d };
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], absorbance[i], 9);
                // Transmittance is in percent, 10^(2 - absorbance): an absorbance of 2 gives 1,
                // and -1.4 gives 10^3.4, about 2511.886.
                Assert.Equal(Math.Pow(10d, 2d - expected[i]), transmittance[i], 6);
            }
            Assert.Equal(1d, transmittance[0], 9);
            Assert.Equal(2511.886432, transmittance[3], 6);
        }

        [Fact]
        public void SpectraOfDifferentLengthsAreRefused()
        {
            var two = new List<double> { 1, 2 };
            var three = new List<double> { 1, 2, 3 };

            // A two-point dark spectrum against three-point reference and sample spectra.
            Assert.Throws<ArgumentException>(() =>
                WelderenUtil.CalculateAbsorbanceAndTransmittance(two, three, three, out _, out _));
        }
    }
}
