// Stand-in for the AC pulse of the AC voltammetry (group 25: the AC pulse 29, its signal generator
// and samplers 26, its FFTs 27). A signal generator/sampler applies its setpoint words (a sine,
// 3276.8 a volt) one every step time on its DAC channel, which adds them to the EI's setpoint,
// loop cycles times, and samples the dummy cell on its ADC channel (0 the potential, 1 the current
// follower's output, the current over the current range) at each word: its ADC buffer holds each
// point's sum, in counts of the gain whose range holds the signal, over the cycles after its
// stabilisation cycles; its execution takes a setup time and, per step, the step time less the
// switch overhead set plus its own. Each point of the pulse measurement the AC pulse runs both
// (the DC setpoint the pulse before it set), takes the Fourier component at the index of interest
// of each ADC buffer, and writes their quotient, the potential over the current (V / A), to its
// real and imaginary buffers, which a run fills from their start.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // Creation (group 25): signal generator/sampler 26, FFT 27, AC pulse 29.
        private const short DsgsCreate = 26, FftCreate = 27, AcPulseCreate = 29;
        // Signal generator/sampler values (EDSGS.ValueId): release, DAC channel, step time (us), ADC
        // channel, loop cycles, execute, setpoint buffer, switch overhead (us), ADC buffer,
        // stabilisation cycles, ADC gain used; the FFT's release.
        private const int DsgsRelease = 2, DsgsDacChannel = 4, DsgsStepTime = 5, DsgsAdcChannel = 6, DsgsLoopCycles = 7, DsgsExecute = 8,
            DsgsSetpointBuffer = 9, DsgsSwitchOverhead = 10, DsgsAdcBuffer = 11, DsgsStabCycles = 12, DsgsAdcGain = 13, FftRelease = 2;
        // AC pulse values (EPulseBase.ValueId): release, generators/samplers of current and
        // potential, index of interest, real and imaginary buffers.
        private const int AcPulseRelease = 1, AcPulseDsgsI = 10, AcPulseIndexOfInterest = 13, AcPulseDsgsE = 14, AcPulseReBuffer = 16, AcPulseImBuffer = 17;
        /// <summary>The generator's setup time and its own switch overhead per step (us).</summary>
        private const int DsgsSetupTime = 100, DsgsOverhead = 10;

        private void AddAcPulseFunctions()
        {
            AddCreate(25, DsgsCreate, 0);
            AddCreate(25, FftCreate, 0);
            AddCreate(25, AcPulseCreate, 0);
        }

        private static bool IsAcPulse(EmbeddedObject o)
        {
            return o.Group == 25 && o.CreateFunction == AcPulseCreate;
        }

        /// <summary>The execution and release of a generator/sampler, the release of an FFT or AC pulse.</summary>
        private bool GetAcPulseValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (o.Group != 25)
                return false;
            if (o.CreateFunction == DsgsCreate && index == DsgsExecute)
                value = Pad(BitConverter.GetBytes(RunDsgs(o)));
            else if ((o.CreateFunction == DsgsCreate && index == DsgsRelease) || (o.CreateFunction == FftCreate && index == FftRelease) || (IsAcPulse(o) && index == AcPulseRelease))
                Release(o.Handle);
            else
                return false;
            return true;
        }

        /// <summary>Runs a generator/sampler once and gives the time it took (us).</summary>
        private uint RunDsgs(EmbeddedObject dsgs)
        {
            EmbeddedObject words = Find(dsgs.IntValue(DsgsSetpointBuffer)), adc = Find(dsgs.IntValue(DsgsAdcBuffer));
            int points = words == null ? 0 : words.Written / 2;
            int loops = (int)dsgs.IntValue(DsgsLoopCycles), stab = (int)dsgs.IntValue(DsgsStabCycles);
            long channel = dsgs.IntValue(DsgsAdcChannel);
            double[] volts = new double[points];
            for (int i = 0; i < points; i++)
            {
                // A DAC channel of -1 applies nothing (the calibration's runs).
                double setpoint = ResultingSetpoint() + (dsgs.IntValue(DsgsDacChannel) < 0 ? 0 : BitConverter.ToInt16(words.Buffer, 2 * i) / 3276.8);
                double potential = 0, current = 0;
                if (Ei(EiCellOnOff) != 0 && Ei(EiIInterrupt) == 0)
                    Respond(setpoint, out potential, out current);
                volts[i] = channel == AdcCurrentChannel ? current / CurrentRangeAmpere() : channel == AdcPotentialChannel ? potential : 0;
            }
            // The highest gain whose range holds every sample: 0.2, 2 or 20 V full scale.
            double max = 0;
            foreach (double v in volts)
                max = Math.Max(max, Math.Abs(v));
            int gain = max < 0.1 * 0.95 ? 2 : max < 0.95 ? 1 : 0;
            dsgs.Values[DsgsAdcGain] = Pad(new[] { (byte)(gain << 6) });
            if (adc != null)
            {
                adc.Grow(4 * points);
                for (int i = 0; i < points; i++)
                    BitConverter.GetBytes((int)Math.Round(Math.Max(0, loops - stab) * volts[i] / DsgsFullScale(gain) * 65536)).CopyTo(adc.Buffer, 4 * i);
                adc.MarkWritten(4 * points);
            }
            long step = dsgs.IntValue(DsgsStepTime) - dsgs.IntValue(DsgsSwitchOverhead) + DsgsOverhead;
            return (uint)Math.Max(0, DsgsSetupTime + (long)loops * points * step);
        }

        /// <summary>The full scale (V) of the ADC at a gain (0: 1, 1: 10, 2: 100).</summary>
        private static double DsgsFullScale(int gain)
        {
            return 20 / Math.Pow(10, gain);
        }

        /// <summary>The Fourier component at an index of a generator/sampler's ADC buffer, in volts
        /// at the ADC summed over the cycles.</summary>
        private void DsgsComponent(EmbeddedObject dsgs, int index, out double re, out double im)
        {
            re = im = 0;
            EmbeddedObject adc = Find(dsgs.IntValue(DsgsAdcBuffer));
            int points = adc == null ? 0 : adc.Written / 4;
            double scale = DsgsFullScale((int)dsgs.IntValue(DsgsAdcGain) >> 6) / 65536;
            for (int n = 0; n < points; n++)
            {
                double v = BitConverter.ToInt32(adc.Buffer, 4 * n) * scale;
                re += v * Math.Cos(2 * Math.PI * index * n / points);
                im -= v * Math.Sin(2 * Math.PI * index * n / points);
            }
        }

        /// <summary>One point of the AC pulse: the potential over the current at the index of interest.</summary>
        private void RunAcPulse(EmbeddedObject pulse, int point)
        {
            EmbeddedObject dsgsE = Find(pulse.IntValue(AcPulseDsgsE)), dsgsI = Find(pulse.IntValue(AcPulseDsgsI));
            if (dsgsE == null || dsgsI == null)
                return;
            RunDsgs(dsgsE);
            RunDsgs(dsgsI);
            int index = (int)pulse.IntValue(AcPulseIndexOfInterest);
            double eRe, eIm, iRe, iIm;
            DsgsComponent(dsgsE, index, out eRe, out eIm);
            DsgsComponent(dsgsI, index, out iRe, out iIm);
            // The current follower's output times the current range is the current (A).
            iRe *= CurrentRangeAmpere();
            iIm *= CurrentRangeAmpere();
            double norm = iRe * iRe + iIm * iIm;
            double[] z = { (eRe * iRe + eIm * iIm) / norm, (eIm * iRe - eRe * iIm) / norm };
            int[] buffers = { AcPulseReBuffer, AcPulseImBuffer };
            for (int c = 0; c < 2; c++)
            {
                EmbeddedObject buffer = Find(pulse.IntValue(buffers[c]));
                if (buffer == null || 8 * point + 8 > buffer.Buffer.Length)
                    continue;
                // A run fills the buffer from its start (the host's zeros after it are no data).
                if (point == 0)
                    buffer.Written = 0;
                BitConverter.GetBytes(z[c]).CopyTo(buffer.Buffer, 8 * point);
                buffer.MarkWritten(8 * point + 8);
            }
        }
    }
}
