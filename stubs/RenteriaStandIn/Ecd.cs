// Stand-in for the ECD low-current module on the instrument's board (group 25, create 25) and the
// redirect dictionary its host module fills (group 25, create 22): the ECD keeps its settings as
// set (filter, offset current resolution and offset current, its DAC164 and control register),
// initializing sets them to their defaults. While the EI is in its ECD operation mode the ECD
// measures the dummy cell's current on the EI's current range (its ranges 100 uA to 100 pA): its
// output, the current less its offset current (where its resolution is on) over the range, is
// sampled on the EI's current channel and marked as the ECD's.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short EcdCreate = 25, RedirectDictionaryCreate = 22;
        // ECD values (ECD.Index_...): release, initialize, filter, initialized, offset current
        // resolution, offset compensation, offset current.
        private const int EcdRelease = 1, EcdInitialize = 2, EcdFilterTime = 3, EcdIsInitialized = 4, EcdOffsetResolution = 5,
            EcdOffsetCompensation = 8, EcdOffsetCurrent = 10;
        // Redirect dictionary values (ERedirectDictionary.Index_...): release, clear, add (source
        // handle low, replacement high), count.
        private const int RedirectRelease = 1, RedirectClear = 2, RedirectAdd = 3, RedirectCount = 4;
        // The EI's operation mode (EEI.ValueId_OperationMode): 1 is the ECD's.
        private const int EiOperationMode = 2, OperationModeEcd = 1;
        // The ECD bit of an ADC164 sample's gain byte.
        private const byte AdcEcdBit = 0x01;

        private void AddEcdFunctions()
        {
            AddCreate(25, EcdCreate, 0);
            AddCreate(25, RedirectDictionaryCreate, 0);
            AddGetSet(25, 16, 17);
        }

        private static bool IsEcd(EmbeddedObject o)
        {
            return o.Group == 25 && o.CreateFunction == EcdCreate;
        }

        private static bool IsRedirectDictionary(EmbeddedObject o)
        {
            return o.Group == 25 && o.CreateFunction == RedirectDictionaryCreate;
        }

        private bool GetEcdValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if ((IsEcd(o) && index == EcdRelease) || (IsRedirectDictionary(o) && index == RedirectRelease))
            {
                Release(o.Handle);
                value = new byte[8];
            }
            else if (IsRedirectDictionary(o) && index == RedirectCount)
                value = Pad(BitConverter.GetBytes(o.Items.Count / 2));
            else
                return false;
            return true;
        }

        private bool SetEcdValue(EmbeddedObject o, int index, byte[] value)
        {
            if (IsEcd(o) && index == EcdInitialize)
            {
                foreach (int setting in new[] { EcdFilterTime, EcdOffsetResolution, EcdOffsetCompensation, EcdOffsetCurrent })
                    o.Values[setting] = new byte[8];
                o.Values[EcdIsInitialized] = Pad(BitConverter.GetBytes(1));
            }
            else if (IsRedirectDictionary(o) && index == RedirectClear)
                o.Items.Clear();
            else if (IsRedirectDictionary(o) && index == RedirectAdd)
                o.Items.AddRange(new[] { BitConverter.ToInt32(value, 0), BitConverter.ToInt32(value, 4) });
            else
                return false;
            return true;
        }

        /// <summary>The ADC164 sample of the cell's current on the EI's current channel: the current
        /// follower's output over the current range, or in the ECD operation mode the ECD's output
        /// (the current less its offset current over the range), marked as the ECD's.</summary>
        private byte[] CurrentSample(double current)
        {
            EmbeddedObject ecd = null;
            foreach (EmbeddedObject o in _objects.Values)
                if (IsEcd(o))
                    ecd = o;
            if (ecd == null || Ei(EiOperationMode) != OperationModeEcd)
                return AdcSample(current / CurrentRangeAmpere(), (short)Ei(EiCurrentRange));
            double offset = ecd.IntValue(EcdOffsetResolution) != 0 ? ecd.DoubleValue(EcdOffsetCurrent) : 0;
            byte[] sample = AdcSample((current - offset) / CurrentRangeAmpere(), (short)Ei(EiCurrentRange));
            sample[2] |= AdcEcdBit;
            return sample;
        }
    }
}
