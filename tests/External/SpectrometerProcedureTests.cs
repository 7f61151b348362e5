/*
 * Runs the spectrometer procedure commands through the sequencer helper from OemDeviceTests and
 * checks the scan data they return. The commands address the device by its stored name; the named
 * collection makes these tests run one after another with the others that use the process-wide
 * WelderenDevices list.
 */
using System.Linq;
using LanvaVan.Shared.Commands;
using RalraLio.Welderen;
using Xunit;

namespace Tests.External
{
    /// <summary>The spectrometer's procedure commands run by the sequencer, on the AVS5216 stand-in.</summary>
    [Collection(Tests.RalraLio.WelderenDevicesTests.Collection)]
    public class SpectrometerProcedureTests
    {
        [Fact]
        public void AProcedureStartsAndStopsAScanAndGetsItsSpectrum()
        {
            // The stand-in's spectrometer with a stored name, which the commands address it by.
            const string name = "ASM80001";
            var start = new ExecCommandWelderenStart { SerialNumber = name, StartWaveLength = 400, StopWaveLength = 700, IntegrationTime = 5 };
            var stop = new ExecCommandWelderenStop { SerialNumber = name };

            // The delay step lies between start and stop so that the scan has time to collect data
            // before stopping.
            OemDeviceTests.Run(start, new ExecCommandDelay(50, 1), stop);

            // The expected wavelengths are the device's full list limited to 400–700, the range
            // given to the start command.
            var inRange = WelderenDevices.Instance.GetWelderenDeviceFromName(name).Lambda.Where(l => l >= 400 && l <= 700).ToList();
            Assert.NotEmpty(stop.Scan);
            // Only the leading part of stop.Lambda is compared, as many entries as the range
            // holds, so further entries would not fail this check.
            Assert.Equal(inRange, stop.Lambda.Take(inRange.Count));
            Assert.Equal(stop.Lambda.Count, stop.Values.Count);
            Assert.Contains(stop.Values, v => v > 0);
        }

        [Fact]
        public void ASingleShotStepGetsTheLastSpectrumWithItsIndex()
        {
            var shot = new ExecCommandSpectroSingleShot { SerialNumber = "ASM80001", StartWaveLength = 400, StopWaveLength = 700, IntegrationTime = 5 };

            OemDeviceTests.Run(shot);

            Assert.NotEmpty(shot.Values);
            Assert.Equal(shot.Values.Count, shot.Lambda.Count);
            // The index parameter holds a List<int> numbered 1 to the count of values, one entry
            // per point of the spectrum.
            Assert.Equal(Enumerable.Range(1, shot.Values.Count), (System.Collections.Generic.List<int>)shot.CommandParameters13[ExecCommandSpectroSingleShot.IndexParameter].Value);
        }
    }
}
