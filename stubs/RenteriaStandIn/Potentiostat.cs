// Stand-in for the instrument behind the embedded application: its EEPROM (read and written
// through a local device driver object on the main instrument's ATS), its main module and
// electrochemical interface (cell on/off, mode, current range, setpoint), the sampler and the
// sequencer with its function handlers. The cell is a resistor dummy cell: the current is the
// potential divided by CellResistance.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        /// <summary>The dummy cell: a resistor of 1 kOhm.</summary>
        public const double CellResistance = 1000.0;

        // ATS values (EAtsBase.ValueId) and local device driver values (ELocalDeviceDriver.ValueId).
        private const int AtsIsAvailable = 11, AtsModuleIndex = 13, AtsModuleType = 14;
        private const int LddBuffer = 2, LddAts = 3, LddRead = 10, LddWrite = 20;

        /// <summary>An EEPROM image: header (checksum, revision, memory type, vendor, module type 0,
        /// batch, version 1.0, 24-bit serial) and the instrument part (instrument 0, layout
        /// version 4, PGSTAT302 type in casing 2, i.e. a PGSTAT302N, and the modules on its
        /// board, see Modules.cs).</summary>
        private static byte[] CreateEeprom(int serialNumber)
        {
            byte[] e = new byte[128];
            e[2] = 18;
            e[3] = 0;
            e[4] = 0;
            e[5] = 0;
            e[6] = 26;
            e[7] = 1;
            e[8] = 1;
            e[9] = 0;
            e[10] = (byte)serialNumber;
            e[11] = (byte)(serialNumber >> 8);
            e[12] = (byte)(serialNumber >> 16);
            e[13 + 0] = 0;
            e[13 + 1] = 0x97;
            e[13 + 2] = 0x07;
            e[13 + 3] = 0x04;
            e[13 + 4] = 0;
            SetNonAtsModules(e, 13 + 5, serialNumber);
            SetChecksum(e);
            return e;
        }

        private static void SetChecksum(byte[] e)
        {
            int sum = 0;
            for (int i = 2; i < e.Length; i++)
                sum += e[i];
            e[0] = (byte)sum;
            e[1] = (byte)(sum >> 8);
        }

        private void ResetInstrument()
        {
            _ei = _eiControl = _setpointControl = null;
            _setpoints.Clear();
        }

        private void AddInstrumentFunctions()
        {
            // Main module (BasePGStat, group 17): new (handle, module, result), delete, items
            // (handle, id, value, result): set 21, get 22, read status 23; values 29/30.
            AddCreate(17, 19, 0, 2);
            AddRelease(17, 2);
            Add(17, 21, a => { EmbeddedObject o = Find(a.Int(0)); if (o != null) o.Values[-1 - (int)a.Int(1)] = BitConverter.GetBytes(a.Int(2)); return Result(a, 3, S_OK); });
            Add(17, 22, a => { a.SetInt(2, Find(a.Int(0))?.IntValue(-1 - (int)a.Int(1)) ?? 0); return Result(a, 3, S_OK); });
            Add(17, 23, a => { a.SetInt(2, 0); return Result(a, 3, S_OK); });
            AddGetSet(17, 29, 30);
            // Start settings (handle, mode, bandwidth, current range, cell, result), current
            // overload (handle, overload, result), the base stat of older modules (new 0).
            Add(17, 3, a =>
            {
                EmbeddedObject o = Find(a.Int(0));
                if (o == null)
                    return Result(a, 5, E_NOINTERFACE);
                o.Values[MainIsInitialized] = BitConverter.GetBytes(1L);
                SetEi(EiMode, a.Int(1));
                SetEi(EiBandwidth, a.Int(2));
                SetEi(EiCurrentRange, a.Int(3));
                SetEi(EiCellOnOff, a.Int(4));
                return Result(a, 5, S_OK);
            });
            Add(17, 25, a => { a.SetInt(1, 0); return Result(a, 2, S_OK); });
            // Bandwidth (set 6, get 7), current range (set 0x11, get 0x12) and cell status (14)
            // of the main module (handle, value, result): the EI's.
            Add(17, 6, a => { SetEi(EiBandwidth, a.Int(1)); return Result(a, 2, S_OK); });
            Add(17, 7, a => { a.SetInt(1, Ei(EiBandwidth)); return Result(a, 2, S_OK); });
            Add(17, 0x11, a => { SetEi(EiCurrentRange, a.Int(1)); return Result(a, 2, S_OK); });
            Add(17, 0x12, a => { a.SetInt(1, Ei(EiCurrentRange)); return Result(a, 2, S_OK); });
            Add(17, 14, a => { a.SetInt(1, Ei(EiCellOnOff)); return Result(a, 2, S_OK); });
            // Cell relay (set 10, get 11): the cell's; feedback relay (set 12, get 13): kept.
            Add(17, 10, a => { SetEi(EiCellOnOff, a.Int(1)); return Result(a, 2, S_OK); });
            Add(17, 11, a => { a.SetInt(1, Ei(EiCellOnOff)); return Result(a, 2, S_OK); });
            Add(17, 12, a => { EmbeddedObject o = Find(a.Int(0)); if (o != null) o.Values[MainFeedbackRelay] = BitConverter.GetBytes(a.Int(1)); return Result(a, 2, S_OK); });
            Add(17, 13, a => { a.SetInt(1, Find(a.Int(0))?.IntValue(MainFeedbackRelay) ?? 0); return Result(a, 2, S_OK); });
            AddCreate(17, 0, 0, 2);
            // ADC164 (group 14): create (handle, result), delete, initialize.
            AddCreate(14, 9, 0, 1);
            AddRelease(14, 2);
            Add(14, 1, a => Result(a, 1, S_OK));
            // DAC164 (group 10): new (handle, result), initialize and delete (handle, success).
            AddCreate(10, 7, 0, 1);
            Add(10, 1, a => { a.SetInt(1, 1); return 0; });
            Add(10, 2, a => { Release(a.Int(0)); a.SetInt(1, 1); return 0; });
            AddGetSet(10, 9, 10);
            Add(10, 8, a => { a.SetInt(1, Create(10, 8).Handle); return Result(a, 2, S_OK); });
            // DIO (group 11): new, release, values.
            AddCreate(11, 18, 0);
            AddRelease(11, 22);
            AddGetSet(11, 20, 21);

            // Electrochemical interface (group 18): create (result, handle) with its control and
            // setpoint control, release, the two controls' handles, values of the EI (28/29),
            // its setpoints (32/33) and its control (34/35).
            Add(18, 5, a =>
            {
                _ei = Create(18, 5);
                // The manual cell switch of the front panel stands where the program switches the cell.
                SetEi(EiManualCellswitch, 1);
                _eiControl = Create(18, 36);
                _setpointControl = Create(18, 62);
                a.SetInt(1, _ei.Handle);
                return 0;
            });
            Add(18, 6, a => { Release(a.Int(0)); return Result(a, 1, S_OK); });
            AddRelease(18, 37);
            Add(18, 36, a => { a.SetInt(1, _eiControl == null ? 0 : _eiControl.Handle); return 0; });
            Add(18, 62, a => { a.SetInt(1, _setpointControl == null ? 0 : _setpointControl.Handle); return 0; });
            AddGetSet(18, 28, 29);
            AddGetSet(18, 32, 33);
            AddGetSet(18, 34, 35);
            // Setpoint control: delete, resulting setpoint (get 60, set 61), a setpoint's value
            // (set 63, get 65), reset 68, release of a setpoint 70, remove all 78, add 81, sum 86.
            Add(18, 59, a => { Release(a.Int(0)); return Result(a, 1, S_OK); });
            Add(18, 60, a => { a.SetReal(1, ResultingSetpoint()); return Result(a, 2, S_OK); });
            Add(18, 61, a => { SetSetpoint(a.Int(1), a.Real(2)); return Result(a, 3, S_OK); });
            Add(18, 63, a => { SetSetpoint(a.Int(0), a.Real(1)); return Result(a, 2, S_OK); });
            Add(18, 65, a => { a.SetReal(1, _setpoints.TryGetValue((int)a.Int(0), out double v) ? v : 0); return Result(a, 2, S_OK); });
            Add(18, 68, a => { foreach (int h in new List<int>(_setpoints.Keys)) _setpoints[h] = 0; return Result(a, 1, S_OK); });
            Add(18, 70, a => { _setpoints.Remove((int)a.Int(0)); Release(a.Int(0)); return Result(a, 1, S_OK); });
            Add(18, 78, a => { _setpoints.Clear(); return Result(a, 1, S_OK); });
            Add(18, 81, a => { if (!_setpoints.ContainsKey((int)a.Int(2))) _setpoints[(int)a.Int(2)] = 0; return Result(a, 4, S_OK); });
            Add(18, 86, a => { a.SetInt(1, Create(8, 1).Handle); return 0; });

            // Object factory (group 8): raw property (handle, result), calc property (handle
            // first, result last), DAC setpoint (handle in slot 4), parameter of a property
            // (slot 1) and of a setpoint (slot 0), property buffer, buffer collection, segment item.
            AddCreate(8, 0, 0, 1);
            Add(8, 1, a =>
            {
                EmbeddedObject calc = Create(8, 1);
                calc.Values[CalcSource] = Pad(BitConverter.GetBytes((int)a.Int(0)));
                calc.Values[CalcType] = Pad(BitConverter.GetBytes((int)a.Int(4)));
                a.SetInt(0, calc.Handle);
                return Result(a, a.Count - 1, S_OK);
            });
            AddCreate(8, 2, 4);
            AddCreate(8, 3, 1);
            AddCreate(8, 4, 0);
            AddCreate(8, 5, 0);
            AddCreate(8, 6, 0);
            AddCreate(8, 7, 0);
            // Raw properties (group 18): values get 1/set 0 (channel 0, module 1, source 2, value 3),
            // release 2, the value's bytes set 8/get 9.
            AddGetSet(18, 1, 0);
            AddRelease(18, 2);
            Add(18, 8, a => { EmbeddedObject o = Find(a.Int(0)); if (o != null) o.Values[RawValue] = Pad(a.Bytes(1)); return Result(a, 2, S_OK); });
            Add(18, 9, a => { EmbeddedObject o = Find(a.Int(0)); byte[] v = new byte[8]; o?.Values.TryGetValue(RawValue, out v); a.SetBytes(1, v ?? new byte[8]); return Result(a, 2, S_OK); });
            // Calc properties: set 10/get 11, release 12, add to a sum 13; time property: get 20,
            // set 27, release 21, settings 22..25.
            AddGetSet(18, 11, 10);
            AddRelease(18, 12);
            Add(18, 13, a => Result(a, 3, S_OK));
            AddGetSet(18, 20, 27);
            AddRelease(18, 21);
            for (short f = 22; f <= 25; f++)
                Add(18, f, a => Result(a, 2, S_OK));
            // Sampler: create 3, release 4, values 38/39 ("sample now" is value 3), add a segment
            // 40 (sampler, time, autogain, segment handle, result); segments: create 43, release
            // 44, values 45/46; segment items: release 49, values 50/51; get-value items: create
            // 52, release 53, values 54/55; property buffers: get 89, set 90.
            AddCreate(18, 3, 0);
            AddRelease(18, 4);
            AddGetSet(18, 38, 39);
            Add(18, 40, a => { a.SetInt(3, Create(18, 43).Handle); return Result(a, 4, S_OK); });
            AddCreate(18, 43, 0);
            AddRelease(18, 44);
            AddGetSet(18, 45, 46);
            AddRelease(18, 49);
            AddGetSet(18, 50, 51);
            AddCreate(18, 52, 0);
            AddRelease(18, 53);
            AddGetSet(18, 54, 55);
            AddGetSet(18, 89, 90);
            AddRelease(18, 88);
            // The EI's setpoint: get 30 (EI, value, value, result), set 31 (EI, setpoint, value,
            // value applied, result).
            Add(18, 30, a => { a.SetReal(1, ResultingSetpoint()); a.SetReal(2, ResultingSetpoint()); return Result(a, 3, S_OK); });
            Add(18, 31, a => { SetSetpoint(a.Int(1), a.Real(2)); a.SetReal(3, a.Real(2)); return Result(a, 4, S_OK); });
            // Power and resistance of two calc properties (first, second, handle).
            AddCreate(18, 100, 2);
            AddCreate(18, 101, 2);
            // The derivative of one calc property to another (y, x, handle): its samples stay 0,
            // as the dummy cell's values do not change while the EI holds them.
            AddCreate(18, 103, 2);
        }

        // Where a calc property keeps the raw property it was made from and its type (5: time).
        private const int CalcSource = -1, CalcType = -2, CalcTypeTime = 5;
        private const int RawValue = 3, RawChannel = 0, RawSource = 2, SourceAdc164 = 20;
        private const int SamplerSampleNow = 3, CollectionAdd = 0, CollectionRemove = 1;
        private const int AdcPotentialChannel = 0, AdcCurrentChannel = 1;

        /// <summary>The current range's full scale in A (1 V at the current follower).</summary>
        private double CurrentRangeAmpere()
        {
            return Math.Pow(10, Ei(EiCurrentRange));
        }

        /// <summary>Potential (V) and current (A) of the dummy cell as the EI drives it now.</summary>
        public void CellState(out double potential, out double current)
        {
            if (Ei(EiCellOnOff) == 0 || Ei(EiIInterrupt) != 0)
            {
                // Off or interrupted: no current through the resistor, so no potential over it.
                potential = current = 0;
                return;
            }
            Respond(ResultingSetpoint(), out potential, out current);
        }

        /// <summary>The dummy cell's potential and current at a setpoint: a potential in
        /// potentiostatic mode, a current (A) in galvanostatic mode (EI mode 1).</summary>
        private void Respond(double setpoint, out double potential, out double current)
        {
            if (Ei(EiMode) == 1)
            {
                current = setpoint;
                potential = current * CellResistance;
            }
            else
            {
                potential = setpoint;
                current = potential / CellResistance;
            }
        }

        /// <summary>"Sample now": each ADC164 raw property gets a sample of its channel, the
        /// potential on channel 0, the current follower's output (with its current range) on channel 1.</summary>
        private void SampleNow()
        {
            double potential, current;
            CellState(out potential, out current);
            SampleEqcmValues();
            foreach (EmbeddedObject raw in _objects.Values)
            {
                if (raw.Group != 8 || raw.CreateFunction != 0 || raw.IntValue(RawSource) != SourceAdc164)
                    continue;
                if (raw.IntValue(RawChannel) == AdcCurrentChannel)
                    raw.Values[RawValue] = CurrentSample(current);
                else if (raw.IntValue(RawChannel) == AdcPotentialChannel)
                    raw.Values[RawValue] = AdcSample(potential, 0);
                else
                    raw.Values[RawValue] = ModuleAdcSample(raw.IntValue(RawChannel), potential, current);
            }
        }

        /// <summary>An ADC164 sample of a voltage: 16-bit offset binary word at the highest gain
        /// that holds it (full scale 20, 2 or 0.2 V), gain in the top bits of byte 2, the current
        /// range in bytes 4-5.</summary>
        private static byte[] AdcSample(double volt, short currentRange)
        {
            double[] scales = { 0.2, 2.0, 20.0 };
            byte[] gains = { 0x80, 0x40, 0x00 };
            int g = 0;
            while (g < 2 && Math.Abs(volt) >= scales[g] / 2 * 0.95)
                g++;
            double word = Math.Round(32768 + volt / scales[g] * 65536);
            word = Math.Max(0, Math.Min(65535, word));
            byte[] sample = new byte[8];
            BitConverter.GetBytes((ushort)word).CopyTo(sample, 0);
            sample[2] = gains[g];
            BitConverter.GetBytes(currentRange).CopyTo(sample, 4);
            return sample;
        }

        private static byte[] Pad(byte[] b)
        {
            byte[] v = new byte[8];
            Array.Copy(b, v, Math.Min(8, b.Length));
            return v;
        }

        private EmbeddedObject _ei, _eiControl, _setpointControl;

        // EI values (EEI.ValueId_...) and the main module's values (BasePgstat Value_Id_...):
        // cell on/off, mode and current range are the EI's, the main module shows cell and mode.
        private const int EiCellOnOff = 0, EiMode = 1, EiCurrentRange = 3, EiBandwidth = 4, EiIInterrupt = 11, EiManualCellswitch = 14;
        private const int MainIsInitialized = 3, MainCellOnOff = 5, MainMode = 6, MainFeedbackRelay = -100;

        private void SetEi(int index, long value)
        {
            if (_ei != null)
                _ei.Values[index] = Pad(BitConverter.GetBytes((int)value));
        }

        private long Ei(int index)
        {
            return _ei == null ? 0 : _ei.IntValue(index);
        }
        /// <summary>The actual value of each setpoint added to the setpoint control.</summary>
        private readonly Dictionary<int, double> _setpoints = new Dictionary<int, double>();

        private void SetSetpoint(long handle, double value)
        {
            _setpoints[(int)handle] = value;
        }

        /// <summary>The EI's setpoint: the sum of its setpoints.</summary>
        private double ResultingSetpoint()
        {
            double sum = 0;
            foreach (double v in _setpoints.Values)
                sum += v;
            return sum;
        }

        private bool GetInstrumentValue(EmbeddedObject o, int index, ref byte[] value, out int rv)
        {
            rv = S_OK;
            if (IsMainModule(o) && (index == MainCellOnOff || index == MainMode))
            {
                value = BitConverter.GetBytes(Ei(index == MainCellOnOff ? EiCellOnOff : EiMode));
                return true;
            }
            if (o.Group == 0 && o.CreateFunction == 33 && index == AtsIsAvailable)
            {
                // The main instrument and its ATS modules answer on the ATS bus.
                value = BitConverter.GetBytes((long)(IsAtsModuleFitted(o.IntValue(AtsModuleType), o.IntValue(AtsModuleIndex)) ? 1 : 0));
                return true;
            }
            if (o.Group == 0 && o.CreateFunction == 34 && (index == LddRead || index == LddWrite))
            {
                EmbeddedObject ats = Find(o.IntValue(LddAts));
                EmbeddedObject buffer = Find(o.IntValue(LddBuffer));
                byte[] eeprom = ats == null ? null : AtsEeprom(ats);
                if (eeprom == null || buffer == null)
                {
                    rv = E_INVALIDARG;
                    return true;
                }
                int length = Math.Min(BitConverter.ToInt32(value, 0), eeprom.Length);
                if (index == LddRead)
                {
                    buffer.Grow(length);
                    Array.Copy(eeprom, buffer.Buffer, length);
                    buffer.MarkWritten(length);
                }
                else
                {
                    Array.Copy(buffer.Buffer, eeprom, Math.Min(length, buffer.Buffer.Length));
                }
                value = BitConverter.GetBytes((long)length);
                return true;
            }
            return false;
        }

        private bool SetInstrumentValue(EmbeddedObject o, int index, byte[] value, out int rv)
        {
            rv = S_OK;
            if (o.Group == 8 && o.CreateFunction == 6 && (index == CollectionAdd || index == CollectionRemove))
            {
                // A property buffer collection: add 0, remove 1.
                int handle = BitConverter.ToInt32(value, 0);
                o.Items.Remove(handle);
                if (index == CollectionAdd)
                    o.Items.Add(handle);
                return true;
            }
            if (o.Group == 18 && o.CreateFunction == 3 && index == SamplerSampleNow)
            {
                SampleNow();
                return true;
            }
            if (IsMainModule(o) && (index == MainCellOnOff || index == MainMode))
            {
                SetEi(index == MainCellOnOff ? EiCellOnOff : EiMode, BitConverter.ToInt32(value, 0));
                return true;
            }
            return false;
        }

        private static bool IsMainModule(EmbeddedObject o)
        {
            return o.Group == 17 && (o.CreateFunction == 19 || o.CreateFunction == 0);
        }
    }
}
