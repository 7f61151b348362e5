// Stand-in for the embedded application running on the instrument: its objects (created on
// request, each with the next handle, kept until released), their values kept per object and
// index, the parameter buffers and the heap they take, the instrument EEPROM, and the
// instrument itself (see Potentiostat.cs). Calls the model does not know are answered with -8
// (invalid group or function), as the application does.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    /// <summary>One embedded object.</summary>
    public class EmbeddedObject
    {
        public EmbeddedObject(int handle, short group, short createFunction)
        {
            Handle = handle;
            Group = group;
            CreateFunction = createFunction;
        }

        public int Handle { get; private set; }
        public short Group { get; private set; }
        public short CreateFunction { get; private set; }

        /// <summary>Values kept per index, as the 8 raw bytes the host sends.</summary>
        public readonly Dictionary<int, byte[]> Values = new Dictionary<int, byte[]>();

        /// <summary>The bytes of a parameter buffer.</summary>
        public byte[] Buffer = new byte[0];

        /// <summary>The bytes of the buffer written so far (by the host or the instrument): a read
        /// gives no more, so a buffer larger than its data reads back its data.</summary>
        public int Written;

        /// <summary>Makes the buffer at least this long.</summary>
        public void Grow(int length)
        {
            if (Buffer.Length < length)
                Array.Resize(ref Buffer, length);
        }

        /// <summary>Counts the bytes up to this end as written.</summary>
        public void MarkWritten(int end)
        {
            Written = Math.Min(Buffer.Length, Math.Max(Written, end));
        }

        /// <summary>Objects added to this one (a sequencer's function handlers, a collection's buffers).</summary>
        public readonly List<int> Items = new List<int>();

        /// <summary>Parameters of a function handler by index.</summary>
        public readonly Dictionary<int, int> Parameters = new Dictionary<int, int>();

        /// <summary>The function a function handler runs.</summary>
        public int FunctionId;

        public long IntValue(int index)
        {
            byte[] v;
            return Values.TryGetValue(index, out v) ? BitConverter.ToInt32(v, 0) : 0;
        }

        public double DoubleValue(int index)
        {
            byte[] v;
            return Values.TryGetValue(index, out v) ? BitConverter.ToDouble(v, 0) : 0;
        }
    }

    public delegate int EmbeddedFunction(CallArguments args);

    /// <summary>The embedded application of one instrument.</summary>
    public partial class EmbeddedApplication
    {
        /// <summary>Handle of the application's framework object (poll time).</summary>
        public const int FrameworkHandle = 1;

        public const string AppName = "AST";
        public const string AppVersion = "13.0.0.0";

        /// <summary>AST values: bytes free in the heap, and the largest block it can allocate.</summary>
        private const int AstFreeMemory = 9, AstMaxAllocatable = 10;

        /// <summary>Heap bytes: the 61.4 MB the program allows an IF040's buffers (the processor this
        /// instrument reports, see UsbInterface).</summary>
        private const long HeapSize = 61400000;

        private const int S_OK = 0;
        private const int E_INVALIDARG = unchecked((int)0x8004F003);
        private const int E_NOINTERFACE = unchecked((int)0x8004F004);
        private const int E_NOTIMPL = unchecked((int)0x8004F001);

        private readonly Dictionary<int, EmbeddedFunction> _functions = new Dictionary<int, EmbeddedFunction>();
        private readonly Dictionary<int, EmbeddedObject> _objects = new Dictionary<int, EmbeddedObject>();
        private int _nextHandle;
        private short _pollTime;

        public EmbeddedApplication(int serialNumber)
        {
            SerialNumber = serialNumber;
            Eeprom = CreateEeprom(serialNumber);
            AddFrameworkFunctions();
            AddInstrumentFunctions();
            AddSequencerFunctions();
            AddLevelFunctions();
            AddPulseFunctions();
            AddFra2Functions();
            AddAdc750Functions();
            AddIme663Functions();
            AddScan250Functions();
            AddBipotFunctions();
            AddEcdFunctions();
            AddEqcmFunctions();
            AddPx1000Functions();
            AddAcPulseFunctions();
            AddI20Functions();
            AddFra32mFunctions();
        }

        public int SerialNumber { get; private set; }

        /// <summary>The 128-byte EEPROM image of the instrument.</summary>
        public byte[] Eeprom { get; private set; }

        public int ObjectCount { get { lock (_objects) return _objects.Count; } }

        public void Reset()
        {
            lock (_objects)
            {
                _objects.Clear();
                _nextHandle = 0x1000;
                _pollTime = 10;
                ResetInstrument();
            }
        }

        private static int Key(short group, short function)
        {
            return (group << 16) | (ushort)function;
        }

        private void Add(short group, short function, EmbeddedFunction f)
        {
            _functions[Key(group, function)] = f;
        }

        public int Call(short group, short function, CallArguments args)
        {
            EmbeddedFunction f;
            lock (_objects)
            {
                bool trace = Environment.GetEnvironmentVariable("RENTERIA_STANDIN_TRACE") == "1";
                if (!_functions.TryGetValue(Key(group, function), out f))
                {
                    if (trace)
                        Console.Error.WriteLine("standin unknown {0},{1}({2})", group, function, args);
                    return FunctionBlockReader.InvalidGroupOrFunction;
                }
                string before = trace ? args.ToString() : null;
                int status = f(args);
                if (trace)
                    Console.Error.WriteLine("standin {0},{1}({2}) -> ({3})", group, function, before, args);
                return status;
            }
        }

        #region objects

        public EmbeddedObject Create(short group, short createFunction)
        {
            EmbeddedObject o = new EmbeddedObject(_nextHandle++, group, createFunction);
            _objects.Add(o.Handle, o);
            return o;
        }

        public EmbeddedObject Find(long handle)
        {
            EmbeddedObject o;
            return _objects.TryGetValue((int)handle, out o) ? o : null;
        }

        public void Release(long handle)
        {
            _objects.Remove((int)handle);
        }

        /// <summary>A call that creates an object and returns its handle in one slot (and S_OK in another, if given).</summary>
        private void AddCreate(short group, short function, int handleSlot, int statusSlot = -1)
        {
            Add(group, function, a =>
            {
                a.SetInt(handleSlot, Create(group, function).Handle);
                if (statusSlot >= 0)
                    a.SetInt(statusSlot, S_OK);
                return 0;
            });
        }

        /// <summary>A call that releases the object of the handle in slot 0 (result in slot 1, if given).</summary>
        private void AddRelease(short group, short function)
        {
            Add(group, function, a =>
            {
                Release(a.Int(0));
                if (a.Count > 1)
                    a.SetInt(1, S_OK);
                return 0;
            });
        }

        /// <summary>
        /// The get and set value calls of a group: (int handle, int index, 8-byte value, int
        /// result). A value reads back as it was set; an object's own values (see
        /// Potentiostat.cs) answer first.
        /// </summary>
        private void AddGetSet(short group, short getFunction, short setFunction)
        {
            Add(group, getFunction, a =>
            {
                EmbeddedObject o = FindValueObject(a.Int(0));
                if (o == null)
                    return Result(a, 3, E_NOINTERFACE);
                byte[] value = a.Bytes(2);
                int rv = GetValue(o, (int)a.Int(1), ref value);
                if (rv == S_OK)
                    a.SetBytes(2, value);
                return Result(a, 3, rv);
            });
            Add(group, setFunction, a =>
            {
                EmbeddedObject o = FindValueObject(a.Int(0));
                if (o == null)
                    return Result(a, 3, E_NOINTERFACE);
                return Result(a, 3, SetValue(o, (int)a.Int(1), a.Bytes(2)));
            });
        }

        private EmbeddedObject FindValueObject(long handle)
        {
            // Handle 0 is the application itself (AST values).
            if (handle == 0 || handle == FrameworkHandle)
            {
                EmbeddedObject app;
                if (!_objects.TryGetValue((int)handle, out app))
                {
                    app = new EmbeddedObject((int)handle, 0, 0);
                    _objects.Add(app.Handle, app);
                }
                return app;
            }
            return Find(handle);
        }

        private static int Result(CallArguments a, int slot, int rv)
        {
            if (slot < a.Count)
                a.SetInt(slot, rv);
            return 0;
        }

        private int GetValue(EmbeddedObject o, int index, ref byte[] value)
        {
            int rv;
            if (GetInstrumentValue(o, index, ref value, out rv))
                return rv;
            if (GetSequencerValue(o, index, ref value) || GetLevelValue(o, index, ref value) || GetPulseValue(o, index, ref value) || GetFra2Value(o, index, ref value) || GetAdc750Value(o, index, ref value) || GetIme663Value(o, index, ref value) || GetScan250Value(o, index, ref value) || GetBipotValue(o, index, ref value) || GetEcdValue(o, index, ref value) || GetEqcmValue(o, index, ref value) || GetAcPulseValue(o, index, ref value) || GetI20Value(o, index, ref value) || GetFra32mValue(o, index, ref value))
                return S_OK;
            if ((o.Handle == 0 || o.Handle == FrameworkHandle) && (index == AstFreeMemory || index == AstMaxAllocatable))
            {
                // The heap holds the parameter buffers; it does not fragment, so the largest block
                // it can allocate is all that is free.
                long used = 0;
                foreach (EmbeddedObject e in _objects.Values)
                    used += e.Buffer.Length;
                value = Pad(BitConverter.GetBytes(Math.Max(0, HeapSize - used)));
                return S_OK;
            }
            if (index == FunctionPointerGetValue || index == FunctionPointerSetValue)
            {
                // Any function "address" but 0, which the program uses for "none".
                value = Pad(BitConverter.GetBytes((long)index));
                return S_OK;
            }
            byte[] stored;
            if (o.Values.TryGetValue(index, out stored))
                value = (byte[])stored.Clone();
            else
                value = new byte[8];
            return S_OK;
        }

        private int SetValue(EmbeddedObject o, int index, byte[] value)
        {
            o.Values[index] = value;
            int rv;
            if (SetInstrumentValue(o, index, value, out rv))
                return rv;
            if (!SetSequencerValue(o, index, value) && !SetLevelValue(o, index, value) && !SetPulseValue(o, index, value) && !SetFra2Value(o, index, value) && !SetAdc750Value(o, index, value) && !SetIme663Value(o, index, value) && !SetScan250Value(o, index, value) && !SetEcdValue(o, index, value) && !SetI20Value(o, index, value) && !SetFra32mValue(o, index, value) && !SetDioLineValue(o, index, value))
                SetOptionValue(o, index, value);
            return S_OK;
        }

        #endregion

        private void AddFrameworkFunctions()
        {
            // AST (group 0): version, application name and version, object counter, values.
            Add(0, 1, a => { a.SetText(0, AppVersion); return 0; });
            Add(0, 2, a => { a.SetText(0, AppName); return 0; });
            Add(0, 3, a => { a.SetText(0, AppVersion); return 0; });
            Add(0, 4, a => { a.SetInt(0, _objects.Count); return 0; });
            AddGetSet(0, 15, 16);
            // Poll time (group 1): handle, poll time, result.
            Add(1, 0, a => { _pollTime = (short)a.Int(1); return Result(a, 2, S_OK); });
            Add(1, 1, a => { a.SetInt(1, _pollTime); return Result(a, 2, S_OK); });
            // Get/set value objects (group 0): create 19.
            AddCreate(0, 19, 0);
            AddGetSet(0, 17, 18);

            // Parameters (group 6) and their factory (group 9): long, double, string, buffer
            // read and write in chunks, size, release.
            Add(9, 0, a => { a.SetInt(1, Create(9, 0).Handle); return Result(a, 2, S_OK); });
            Add(6, 20, a => ParameterSet(a, p => p.Values[0] = BitConverter.GetBytes(a.Real(1))));
            Add(6, 21, a => ParameterGet(a, p => a.SetReal(1, p.DoubleValue(0))));
            Add(6, 22, a => ParameterSet(a, p => p.Values[0] = BitConverter.GetBytes(a.Real(1))));
            Add(6, 23, a => ParameterGet(a, p => a.SetReal(1, p.DoubleValue(0))));
            Add(6, 24, a => ParameterSet(a, p => p.Buffer = System.Text.Encoding.ASCII.GetBytes(a.Text(1))));
            Add(6, 25, a =>
            {
                EmbeddedObject p = Find(a.Int(0));
                if (p == null)
                    return Result(a, 3, E_NOINTERFACE);
                string text = System.Text.Encoding.ASCII.GetString(p.Buffer);
                a.SetText(1, text);
                a.SetInt(2, Math.Min(text.Length, a.Length(1) - 1));
                return Result(a, 3, S_OK);
            });
            Add(6, 26, a => ParameterTransfer(a, true));
            Add(6, 27, a => ParameterTransfer(a, false));
            Add(6, 28, a => { Release(a.Int(0)); return 0; });
            Add(6, 29, a => ParameterSet(a, p => { Array.Resize(ref p.Buffer, (int)a.Int(1)); p.Written = Math.Min(p.Written, p.Buffer.Length); }));
            Add(6, 30, a => ParameterGet(a, p => a.SetInt(1, p.Buffer.Length)));

            // Local device drivers and ATS (group 0): create 34 and 33, values 31/32.
            AddCreate(0, 34, 0);
            AddCreate(0, 33, 0);
            AddGetSet(0, 31, 32);
        }

        private int ParameterSet(CallArguments a, Action<EmbeddedObject> set)
        {
            EmbeddedObject p = Find(a.Int(0));
            if (p == null)
                return Result(a, a.Count - 1, E_NOINTERFACE);
            set(p);
            return Result(a, a.Count - 1, S_OK);
        }

        private int ParameterGet(CallArguments a, Action<EmbeddedObject> get)
        {
            return ParameterSet(a, get);
        }

        /// <summary>Read or write of a buffer: handle, offset, bytes, count, bytes done, result.</summary>
        private int ParameterTransfer(CallArguments a, bool read)
        {
            EmbeddedObject p = Find(a.Int(0));
            if (p == null)
                return Result(a, 5, E_NOINTERFACE);
            int offset = (int)a.Int(1);
            int count = (int)Math.Min(a.Int(3), a.Length(2));
            if (read)
            {
                count = Math.Max(0, Math.Min(count, p.Written - offset));
                byte[] bytes = new byte[a.Length(2)];
                Array.Copy(p.Buffer, offset, bytes, 0, count);
                a.SetBytes(2, bytes);
            }
            else
            {
                p.Grow(offset + count);
                Array.Copy(a.Bytes(2), 0, p.Buffer, offset, count);
                p.MarkWritten(offset + count);
            }
            a.SetInt(4, count);
            return Result(a, 5, S_OK);
        }
    }
}
