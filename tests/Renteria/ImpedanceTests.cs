using System;
using System.Linq;
using System.Threading.Tasks;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FIA.Fra2;
using LanvaVan.Renteria.FIA.IA;
using LanvaVan.Renteria.FIA.Simulator;
using Xunit;

namespace Tests.Renteria
{
    /// <summary>
    /// The impedance measurement's own calculations: the automatic gain prediction, the IA sampling
    /// settings and the simulated analyzer. Calculations that could loop for ever run on a task
    /// with a time limit.
    /// </summary>
    public class ImpedanceTests
    {
        private static T Within<T>(Func<T> calculation)
        {
            Task<T> task = Task.Run(calculation);
            Assert.True(task.Wait(TimeSpan.FromSeconds(20)), "the calculation did not end");
            return task.Result;
        }

        [Fact]
        public void TheGainPredictionEndsAtTheMinimumGainAfterAnOverloadThere()
        {
            // An overload measured at the lowest gain is recorded as the last overload gain; the
            // next prediction must still give a gain.
            var channel = new ImpedanceChannelFra2(null, 1);
            channel.GainReset();
            channel.GainLastOverload = channel.GainMinimum;

            double gain = Within(() => channel.GainPredict(0.001, 1.0));

            Assert.Equal(channel.GainMinimum, gain);
        }

        [Fact]
        public void IaSettingsWithoutAnInterleaveAreRefused()
        {
            // 1 MHz with 63 points per cycle needs a sampling step of 9, which shares the factor 9
            // with the 63 raw points, so no interleave exists and no settings can be made.
            var settings = new FIASettingsIA();

            Exception error = Within(() => Record.Exception(() => settings.CalculateSettings(1e6, 100, 1, 63)));

            Assert.IsAssignableFrom<ArgumentException>(error);
        }

        [Fact]
        public void TheSimulatedAnalyzerWithoutACircuitGivesTheOffset()
        {
            var analyzer = new ImpedanceAnalyzerSimulator(null);
            analyzer.ApplyFIASettings(new FIASettingsSimulator().CalculateSettings(1000.0, 4, 1, 64));
            analyzer.Frequency = 1000.0;
            analyzer.Amplitude = 0.01;
            analyzer.WaveType = Fra2.WaveType.Sine;
            analyzer.InputSelectionEx = InputSelection.External;
            analyzer.Coupling = InputCoupling.DC_Coupled;
            foreach (ImpedanceChannelSimulator channel in new[] { analyzer.ChannelX, analyzer.ChannelY })
            {
                channel.Gain = 1.0;
                channel.OffsetAmplitude = 0.25;
            }

            analyzer.Start();

            var x = (ImpedanceChannelSimulator)analyzer.ChannelX;
            Assert.Equal(64, x.RawAdcValues.Count);
            Assert.All(x.RawAdcValues, v => Assert.Equal(0.25, v, 9));
        }
    }
}
