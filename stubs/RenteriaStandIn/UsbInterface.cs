// Stand-in for the instrument's USB interface (the IF040 board): its package protocol over the
// vendor control transfers (0xB0 out, 0xB1 in), its registers (control register 0 with the
// finish toggle in bit 7 and the reset in bit 1, memory access timeout in register 1, an
// instrument present in register 3, the processor type 6040 in registers 6 (low) and 7 (high)),
// and its memory with the embedded application's entry table at 0x100 and the function-block
// area. A function block written to the end of that area is run by the embedded application
// model and the finish bit toggles. Every reply ends with a status byte: 0 ok, 1 timeout,
// 2 unknown package.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    /// <summary>One instrument's USB interface.</summary>
    public class UsbInterface
    {
        public const int EntryAddress = 0x100;
        private const int EntryTable = 0x200;
        public const int FunctionBlockArea = 0x1000;
        public const int FunctionBlockAreaSize = 0x8000;
        private const int AppStatusOk = -945746044;

        private const byte OpWriteMemory = 1, OpReadMemory = 2, OpPollMemoryEqual = 3, OpPollMemoryNotEqual = 4,
            OpPollBitLow = 7, OpPollBitHigh = 8, OpWriteRegister = 11, OpReadRegister = 12;
        private const byte StatusOk = 0, StatusTimeout = 1, StatusUnknown = 2;

        private readonly object _lock = new object();
        private readonly byte[] _registers = new byte[256];
        private readonly byte[] _memory = new byte[FunctionBlockArea + FunctionBlockAreaSize];
        private byte[] _reply = new byte[0];
        private int _blockStart = int.MaxValue;

        public UsbInterface(EmbeddedApplication application)
        {
            Application = application;
            Reset();
        }

        public EmbeddedApplication Application { get; private set; }

        /// <summary>Takes a package sent with ControlOut(0x40, 0xB0, ...).</summary>
        public void Write(byte[] package, int length)
        {
            lock (_lock)
            {
                _reply = Handle(package, length);
            }
        }

        /// <summary>Gives the reply of the last package for ControlIn(0xC0, 0xB1, ...).</summary>
        public void Read(byte[] buffer, int length)
        {
            lock (_lock)
            {
                Array.Clear(buffer, 0, Math.Min(length, buffer.Length));
                Array.Copy(_reply, buffer, Math.Min(Math.Min(length, buffer.Length), _reply.Length));
                // A shorter read than the reply still ends with the status byte.
                if (length > 0 && length < _reply.Length)
                    buffer[length - 1] = _reply[_reply.Length - 1];
                _reply = new byte[0];
            }
        }

        private void Reset()
        {
            Array.Clear(_memory, 0, _memory.Length);
            _registers[1] = 20;
            _registers[3] = 1;
            _registers[6] = 6040 & 0xFF;
            _registers[7] = 6040 >> 8;
            WriteInt(EntryAddress, EntryTable);
            WriteInt(EntryTable + 0, AppStatusOk);
            WriteInt(EntryTable + 4, 0);
            WriteInt(EntryTable + 8, FunctionBlockArea);
            WriteInt(EntryTable + 12, FunctionBlockAreaSize);
            WriteInt(EntryTable + 16, 0);
            WriteInt(EntryTable + 20, EmbeddedApplication.FrameworkHandle);
            Application.Reset();
        }

        private void WriteInt(int address, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _memory, address, 4);
        }

        private static int Address24(byte[] p, int offset)
        {
            return p[offset] | (p[offset + 1] << 8) | (p[offset + 2] << 16);
        }

        private byte[] Handle(byte[] p, int length)
        {
            if (length < 1)
                return new byte[] { 0, StatusUnknown };
            byte op = p[0];
            switch (op)
            {
                case OpWriteMemory:
                    {
                        int count = BitConverter.ToInt16(p, 1);
                        int address = Address24(p, 3);
                        if (address < 0 || address + count > _memory.Length || 6 + count > length)
                            return new byte[] { op, StatusUnknown };
                        Array.Copy(p, 6, _memory, address, count);
                        if (address >= FunctionBlockArea)
                        {
                            _blockStart = Math.Min(_blockStart, address);
                            // The block sits at the end of the area, so its last chunk ends there.
                            if (address + count == _memory.Length)
                            {
                                RunFunctionBlock(_blockStart);
                                _blockStart = int.MaxValue;
                            }
                        }
                        return new byte[] { op, StatusOk };
                    }
                case OpReadMemory:
                    {
                        int count = BitConverter.ToInt16(p, 1);
                        int address = Address24(p, 3);
                        if (address < 0 || address + count > _memory.Length)
                            return new byte[] { op, StatusUnknown };
                        byte[] reply = new byte[count + 2];
                        reply[0] = op;
                        Array.Copy(_memory, address, reply, 1, count);
                        reply[count + 1] = StatusOk;
                        return reply;
                    }
                case OpPollMemoryEqual:
                case OpPollMemoryNotEqual:
                    {
                        int width = p[1];
                        int address = Address24(p, 3);
                        bool equal = true;
                        for (int i = 0; i < width; i++)
                            equal &= _memory[address + i] == p[6 + i];
                        return new byte[] { op, equal == (op == OpPollMemoryEqual) ? StatusOk : StatusTimeout };
                    }
                case OpPollBitLow:
                case OpPollBitHigh:
                    {
                        bool high = (_registers[p[1]] & p[2]) != 0;
                        return new byte[] { op, high == (op == OpPollBitHigh) ? StatusOk : StatusTimeout };
                    }
                case OpWriteRegister:
                    {
                        bool reset = (_registers[p[1]] & 0x02) == 0 && (p[2] & 0x02) != 0 && p[1] == 0;
                        _registers[p[1]] = p[2];
                        if (reset)
                            Reset();
                        return new byte[] { op, StatusOk };
                    }
                case OpReadRegister:
                    return new byte[] { op, _registers[p[1]], StatusOk };
                default:
                    return new byte[] { op, StatusUnknown };
            }
        }

        /// <summary>Runs the function block at start, writes the results over it, toggles the finish bit.</summary>
        private void RunFunctionBlock(int start)
        {
            int end = _memory.Length;
            byte[] block = new byte[end - start];
            Array.Copy(_memory, start, block, 0, block.Length);
            FunctionBlockReader.Run(block, Application);
            Array.Copy(block, 0, _memory, start, block.Length);
            _registers[0] ^= 0x80;
        }
    }
}
