// Stand-in for the EQCM module (electrochemical quartz crystal microbalance; an ATS module, type 5,
// its embedded object in group 25: create 4, get value 5, set value 6). A steady crystal sits on
// it: while the module is active (status bit 0) the crystal oscillates (status bit 1) at a steady
// frequency, so the module reads a steady frequency change (the crystal's shift from the
// reference, plus the frequency offset the program sets to zero it) and a steady driving force;
// its temperature sensor reads the room's. Sampled through a raw property of source 100 (value id
// in its channel, the EQCM's handle as its module), as the sampler and the techniques read it.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short EqcmGroup = 25, EqcmCreate = 4;
        // EQCM values (Eqcm.ValueId).
        private const int EqcmStatus = 0, EqcmFrequency = 1, EqcmDrivingForce = 2, EqcmTemperature = 3, EqcmRelease = 5, EqcmFrequencyOffset = 6;
        // The raw property source of an EQCM value, and where a raw property keeps its module's handle.
        private const int SourceEqcm = 100, EqcmRawModule = 1;

        /// <summary>The crystal's shift from the module's reference, in counts of 38.1563 uHz
        /// (the module's calibration, HEqcm.GetCalcValueFromRawValue): -250 Hz.</summary>
        private static readonly int EqcmCrystalShift = (int)Math.Round(-250 / 38.1563e-6);
        /// <summary>Driving force of the oscillating crystal in mV (1.5 V), temperature in 0.1 degC (25 degC).</summary>
        private const int EqcmDrivingForceMillivolt = 1500, EqcmTemperatureDeci = 250;

        private void AddEqcmFunctions()
        {
            AddCreate(EqcmGroup, EqcmCreate, 0);
            AddGetSet(EqcmGroup, 5, 6);
        }

        private static bool IsEqcm(EmbeddedObject o)
        {
            return o != null && o.Group == EqcmGroup && o.CreateFunction == EqcmCreate;
        }

        private bool GetEqcmValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (!IsEqcm(o) || index < EqcmStatus || index > EqcmRelease)
                return false;
            if (index == EqcmRelease)
                Release(o.Handle);
            else
                value = Pad(BitConverter.GetBytes(EqcmReading(o, index)));
            return true;
        }

        /// <summary>What the EQCM reads: the status (active, and oscillating while active), the
        /// frequency change and driving force of the oscillating crystal (none while inactive), the
        /// temperature, or a value as set (module index).</summary>
        private int EqcmReading(EmbeddedObject eqcm, int index)
        {
            bool active = (eqcm.IntValue(EqcmStatus) & 1) != 0;
            switch (index)
            {
                case EqcmStatus:
                    return active ? 3 : 0;
                case EqcmFrequency:
                    return active ? EqcmCrystalShift + (int)eqcm.IntValue(EqcmFrequencyOffset) : 0;
                case EqcmDrivingForce:
                    return active ? EqcmDrivingForceMillivolt : 0;
                case EqcmTemperature:
                    return EqcmTemperatureDeci;
                default:
                    return (int)eqcm.IntValue(index);
            }
        }

        /// <summary>A sample of a raw property reading an EQCM value (null if it reads none).</summary>
        private byte[] EqcmSample(EmbeddedObject raw)
        {
            EmbeddedObject eqcm = Find(raw.IntValue(EqcmRawModule));
            if (raw.Group != 8 || raw.CreateFunction != 0 || raw.IntValue(RawSource) != SourceEqcm || !IsEqcm(eqcm))
                return null;
            return Pad(BitConverter.GetBytes(EqcmReading(eqcm, (int)raw.IntValue(RawChannel))));
        }

        /// <summary>"Sample now": each raw property reading an EQCM value gets its value.</summary>
        private void SampleEqcmValues()
        {
            foreach (EmbeddedObject raw in _objects.Values)
            {
                byte[] sample = EqcmSample(raw);
                if (sample != null)
                    raw.Values[RawValue] = sample;
            }
        }
    }
}
