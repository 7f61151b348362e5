using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// One call into the embedded application as it is written into the shared memory area and
    /// read back after the device has run it (see FunctionCallLayer.FlushFunctionBlock).
    /// Layout, little endian:
    /// <code>
    /// int32 magic (MagicNumber)
    /// int32 status: the host writes Trigger, the device replaces it by its result (0 is success,
    ///       -3 invalid magic nr, -7 invalid trigger, -8 invalid group or function ID, other
    ///       values are EmbRetVal codes)
    /// int16 number of functions, then per function:
    ///   int16 function ID, int16 group ID, int16 number of arguments, then per argument:
    ///     byte type (ArgumentType), byte flags (1: the device does not write it back),
    ///     int16 length in bytes, the bytes
    /// </code>
    /// The device writes its results over the same range, so the block keeps its length and every
    /// argument keeps its type and length.
    /// </summary>
    public class FunctionBlock
    {
        public const int MagicNumber = 0x4B4C4246; // "FBLK"
        public const int Trigger = 0x00000001;

        private const int ErrorInvalidMagic = -3;

        /// <summary>
        /// Type codes of the arguments on the wire.
        /// </summary>
        public enum ArgumentType : byte
        {
            Byte = 1,
            SByte = 2,
            Int16 = 3,
            UInt16 = 4,
            Int32 = 5,
            UInt32 = 6,
            Int64 = 7,
            UInt64 = 8,
            Single = 9,
            Double = 10,
            Boolean = 11,
            String = 12,
            ByteArray = 13
        }

        private class Argument
        {
            public ArgumentType Type;
            public bool ReadOnly;
            public byte[] Data;
        }

        private class Function
        {
            public short FunctionId;
            public short GroupId;
            public readonly List<Argument> Arguments = new List<Argument>();
        }

        private readonly List<Function> _functions = new List<Function>();

        /// <summary>
        /// Starts a new function call in the block; the arguments added next belong to it.
        /// </summary>
        public void AddFunctionHeader(short functionID, short groupID)
        {
            Function f = new Function();
            f.FunctionId = functionID;
            f.GroupId = groupID;
            _functions.Add(f);
        }

        /// <summary>
        /// Adds an argument to the last function. A string takes its own length plus a closing
        /// zero, so the device can return a string of that length at most.
        /// </summary>
        /// <param name="argument">The value; its type travels with it.</param>
        /// <param name="readOnly">True when the device must not write the argument back.</param>
        public void AddArgument(object argument, bool readOnly)
        {
            if (_functions.Count == 0)
            {
                throw new InvalidOperationException("FunctionBlock: AddFunctionHeader must be called before AddArgument.");
            }
            Argument a = new Argument();
            a.ReadOnly = readOnly;
            a.Data = ToBytes(argument, out a.Type);
            _functions[_functions.Count - 1].Arguments.Add(a);
        }

        public byte[] GetBytes()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                w.Write(MagicNumber);
                w.Write(Trigger);
                w.Write((short)_functions.Count);
                foreach (Function f in _functions)
                {
                    w.Write(f.FunctionId);
                    w.Write(f.GroupId);
                    w.Write((short)f.Arguments.Count);
                    foreach (Argument a in f.Arguments)
                    {
                        w.Write((byte)a.Type);
                        w.Write((byte)(a.ReadOnly ? 1 : 0));
                        w.Write((short)a.Data.Length);
                        w.Write(a.Data);
                    }
                }
                w.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Takes the block as the device returned it. Returns the device's status (0 on success)
        /// or -3 when the magic number is not there; the arguments are only taken over on success.
        /// </summary>
        public int SetBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 10 || BitConverter.ToInt32(bytes, 0) != MagicNumber)
            {
                return ErrorInvalidMagic;
            }
            int status = BitConverter.ToInt32(bytes, 4);
            if (status != 0)
            {
                return status;
            }
            int offset = 10;
            foreach (Function f in _functions)
            {
                // function ID, group ID and number of arguments are as sent
                offset += 6;
                foreach (Argument a in f.Arguments)
                {
                    offset += 4;
                    if (!a.ReadOnly)
                    {
                        Buffer.BlockCopy(bytes, offset, a.Data, 0, a.Data.Length);
                    }
                    offset += a.Data.Length;
                }
            }
            return 0;
        }

        /// <summary>
        /// The arguments of the function at index, with the values the device returned.
        /// </summary>
        public object[] GetArgumentsOfFunction(int index)
        {
            Function f = _functions[index];
            object[] result = new object[f.Arguments.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = FromBytes(f.Arguments[i].Type, f.Arguments[i].Data);
            }
            return result;
        }

        private static byte[] ToBytes(object argument, out ArgumentType type)
        {
            if (argument is Enum)
            {
                argument = Convert.ChangeType(argument, Enum.GetUnderlyingType(argument.GetType()));
            }
            switch (argument)
            {
                case byte v: type = ArgumentType.Byte; return new byte[] { v };
                case sbyte v: type = ArgumentType.SByte; return new byte[] { unchecked((byte)v) };
                case short v: type = ArgumentType.Int16; return BitConverter.GetBytes(v);
                case ushort v: type = ArgumentType.UInt16; return BitConverter.GetBytes(v);
                case int v: type = ArgumentType.Int32; return BitConverter.GetBytes(v);
                case uint v: type = ArgumentType.UInt32; return BitConverter.GetBytes(v);
                case long v: type = ArgumentType.Int64; return BitConverter.GetBytes(v);
                case ulong v: type = ArgumentType.UInt64; return BitConverter.GetBytes(v);
                case float v: type = ArgumentType.Single; return BitConverter.GetBytes(v);
                case double v: type = ArgumentType.Double; return BitConverter.GetBytes(v);
                case bool v: type = ArgumentType.Boolean; return new byte[] { (byte)(v ? 1 : 0) };
                case string v:
                    type = ArgumentType.String;
                    byte[] s = new byte[v.Length + 1];
                    Encoding.ASCII.GetBytes(v, 0, v.Length, s, 0);
                    return s;
                case byte[] v: type = ArgumentType.ByteArray; return (byte[])v.Clone();
                default:
                    throw new ArgumentException("FunctionBlock: argument type " + (argument == null ? "null" : argument.GetType().Name) + " is not supported.");
            }
        }

        private static object FromBytes(ArgumentType type, byte[] data)
        {
            switch (type)
            {
                case ArgumentType.Byte: return data[0];
                case ArgumentType.SByte: return unchecked((sbyte)data[0]);
                case ArgumentType.Int16: return BitConverter.ToInt16(data, 0);
                case ArgumentType.UInt16: return BitConverter.ToUInt16(data, 0);
                case ArgumentType.Int32: return BitConverter.ToInt32(data, 0);
                case ArgumentType.UInt32: return BitConverter.ToUInt32(data, 0);
                case ArgumentType.Int64: return BitConverter.ToInt64(data, 0);
                case ArgumentType.UInt64: return BitConverter.ToUInt64(data, 0);
                case ArgumentType.Single: return BitConverter.ToSingle(data, 0);
                case ArgumentType.Double: return BitConverter.ToDouble(data, 0);
                case ArgumentType.Boolean: return data[0] != 0;
                case ArgumentType.String:
                    int end = Array.IndexOf(data, (byte)0);
                    return Encoding.ASCII.GetString(data, 0, end < 0 ? data.Length : end);
                default:
                    return (byte[])data.Clone();
            }
        }
    }
}
