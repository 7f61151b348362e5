// Stand-in for the embedded application's function call layer: reads a function block as the
// host writes it (int32 magic "FBLK", int32 status (1 = trigger), int16 number of functions, per
// function int16 function id, int16 group id, int16 number of arguments, per argument byte type,
// byte flags, int16 length, the bytes), runs each call on the application model and writes the
// results and the status over the same bytes (0 ok, -3 bad magic, -7 bad trigger, -8 unknown
// group or function).
using System;
using System.Collections.Generic;
using System.Text;

namespace RenteriaStandIn
{
    /// <summary>The arguments of one call, read and written in place in the block.</summary>
    public class CallArguments
    {
        private readonly byte[] _block;
        private readonly List<int> _offsets = new List<int>();
        private readonly List<byte> _types = new List<byte>();
        private readonly List<int> _lengths = new List<int>();

        public const byte Int32Type = 5, DoubleType = 10, StringType = 12, ByteArrayType = 13;

        internal CallArguments(byte[] block)
        {
            _block = block;
        }

        internal void Add(byte type, int offset, int length)
        {
            _types.Add(type);
            _offsets.Add(offset);
            _lengths.Add(length);
        }

        public int Count { get { return _types.Count; } }

        public byte Type(int i) { return _types[i]; }

        public int Length(int i) { return _lengths[i]; }

        /// <summary>The argument as a whole number, whatever its width.</summary>
        public long Int(int i)
        {
            switch (_types[i])
            {
                case 1: return _block[_offsets[i]];
                case 2: return (sbyte)_block[_offsets[i]];
                case 3: return BitConverter.ToInt16(_block, _offsets[i]);
                case 4: return BitConverter.ToUInt16(_block, _offsets[i]);
                case 5: return BitConverter.ToInt32(_block, _offsets[i]);
                case 6: return BitConverter.ToUInt32(_block, _offsets[i]);
                case 7: case 8: return BitConverter.ToInt64(_block, _offsets[i]);
                case 9: return (long)BitConverter.ToSingle(_block, _offsets[i]);
                case 10: return (long)BitConverter.ToDouble(_block, _offsets[i]);
                case 11: return _block[_offsets[i]];
                default: return 0;
            }
        }

        public double Real(int i)
        {
            switch (_types[i])
            {
                case 9: return BitConverter.ToSingle(_block, _offsets[i]);
                case 10: return BitConverter.ToDouble(_block, _offsets[i]);
                default: return Int(i);
            }
        }

        /// <summary>Sets a whole-number argument in its own width.</summary>
        public void SetInt(int i, long value)
        {
            byte[] bytes;
            switch (_types[i])
            {
                case 1: case 2: case 11: bytes = new[] { (byte)value }; break;
                case 3: case 4: bytes = BitConverter.GetBytes((short)value); break;
                case 5: case 6: bytes = BitConverter.GetBytes((int)value); break;
                case 9: bytes = BitConverter.GetBytes((float)value); break;
                case 10: bytes = BitConverter.GetBytes((double)value); break;
                default: bytes = BitConverter.GetBytes(value); break;
            }
            SetBytes(i, bytes);
        }

        public void SetReal(int i, double value)
        {
            if (_types[i] == 9)
                SetBytes(i, BitConverter.GetBytes((float)value));
            else if (_types[i] == 10)
                SetBytes(i, BitConverter.GetBytes(value));
            else
                SetInt(i, (long)Math.Round(value));
        }

        /// <summary>The raw bytes of an argument (an 8-byte value travels as a double).</summary>
        public byte[] Bytes(int i)
        {
            byte[] result = new byte[_lengths[i]];
            Array.Copy(_block, _offsets[i], result, 0, result.Length);
            return result;
        }

        /// <summary>Writes bytes into an argument; it keeps its length.</summary>
        public void SetBytes(int i, byte[] bytes)
        {
            Array.Clear(_block, _offsets[i], _lengths[i]);
            Array.Copy(bytes, 0, _block, _offsets[i], Math.Min(bytes.Length, _lengths[i]));
        }

        public string Text(int i)
        {
            byte[] b = Bytes(i);
            int end = Array.IndexOf(b, (byte)0);
            return Encoding.ASCII.GetString(b, 0, end < 0 ? b.Length : end);
        }

        /// <summary>Writes a string argument, cut to the room the host gave it.</summary>
        public void SetText(int i, string value)
        {
            byte[] b = new byte[_lengths[i]];
            Encoding.ASCII.GetBytes(value, 0, Math.Min(value.Length, b.Length - 1), b, 0);
            SetBytes(i, b);
        }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < Count; i++)
                s.Append(i == 0 ? "" : ", ").Append(_types[i] == StringType ? "\"" + Text(i) + "\"" : _types[i] == ByteArrayType ? "byte[" + _lengths[i] + "]" : Real(i).ToString());
            return s.ToString();
        }
    }

    internal static class FunctionBlockReader
    {
        private const int MagicNumber = 0x4B4C4246;
        private const int Trigger = 1;
        internal const int InvalidGroupOrFunction = -8;

        internal static void Run(byte[] block, EmbeddedApplication application)
        {
            if (block.Length < 10 || BitConverter.ToInt32(block, 0) != MagicNumber)
            {
                return;
            }
            if (BitConverter.ToInt32(block, 4) != Trigger)
            {
                Array.Copy(BitConverter.GetBytes(-7), 0, block, 4, 4);
                return;
            }
            int functions = BitConverter.ToInt16(block, 8);
            int offset = 10;
            int status = 0;
            for (int f = 0; f < functions && status == 0; f++)
            {
                short functionId = BitConverter.ToInt16(block, offset);
                short groupId = BitConverter.ToInt16(block, offset + 2);
                int count = BitConverter.ToInt16(block, offset + 4);
                offset += 6;
                CallArguments args = new CallArguments(block);
                for (int a = 0; a < count; a++)
                {
                    byte type = block[offset];
                    int length = BitConverter.ToUInt16(block, offset + 2);
                    args.Add(type, offset + 4, length);
                    offset += 4 + length;
                }
                status = application.Call(groupId, functionId, args);
            }
            Array.Copy(BitConverter.GetBytes(status), 0, block, 4, 4);
        }
    }
}
