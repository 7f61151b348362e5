using System;
using System.Collections.Generic;

namespace BRILATO.MicrocellHC.Modbus
{
    /// <summary>
    /// A (ussually) immutable class that encapsulates a Modbus RTU command.
    /// </summary>
    public class ModbusRTUMessage
    {
        private const byte FCReadMultiple = 0x03;
        private const byte FCWriteMultiple = 0x10;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusRTUMessage"/> class. Use the static methods <see cref="BuildReadMessage(byte, ushort, ushort)"/> and <see cref="BuildWriteMessage(byte, ushort, ushort[])"/> instead.
        /// </summary>
        /// <param name="sid">The sid.</param>
        /// <param name="address">The address.</param>
        /// <param name="command">The command.</param>
        /// <param name="registerCount">The register count.</param>
        /// <param name="data">The data.</param>
        private ModbusRTUMessage(byte sid, ushort address, ModbusCommand command, ushort registerCount, IList<ushort> data)
        {
            this.SID = sid;
            this.Address = address;
            this.Command = command;
            this.RegisterCount = registerCount;
            // Read messages pass null, so Data stays null for them.
            if (data != null) this.Data = new RegisterCollection(data);
        }

        /// <summary>
        /// Gets the SID.
        /// </summary>
        public byte SID { get; }

        /// <summary>
        /// Gets the destined address.
        /// </summary>
        public ushort Address { get; }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public ModbusCommand Command { get; }
        /// <summary>
        /// Gets the count of the registers to use for operation.
        /// </summary>
        public ushort RegisterCount { get; }
        /// <summary>
        /// Gets the data to write (empty for reading operations).
        /// </summary>
        public RegisterCollection Data { get; }

        /// <summary>
        /// Builds a message that can be sent via modbus as a read request.
        /// </summary>
        /// <param name="sid">The sid.</param>
        /// <param name="address">The address of the destination.</param>
        /// <param name="registerCount">The amount of consecutive registers to read (maximum is 127).</param>
        public static ModbusRTUMessage BuildReadMessage(byte sid, ushort address, ushort registerCount)
        {
            return new ModbusRTUMessage(sid, address, ModbusCommand.ReadRegisters, registerCount, null);
        }

        /// <summary>
        /// Build a message that can be sent via modbus as a write request.
        /// </summary>
        /// <param name="sid">The sid.</param>
        /// <param name="address">The address of the destination.</param>
        /// <param name="data">The data that will be written.</param>
        public static ModbusRTUMessage BuildWriteMessage(byte sid, ushort address, params ushort[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            // At most 126 registers are allowed, which keeps the byte count at no more than 252 so
            // it fits one byte. An empty array passes.
            if (data.Length >= 0x7F) throw new ArgumentException("Too many registers to write.");

            return new ModbusRTUMessage(sid, address, ModbusCommand.WriteRegisters, (ushort)data.Length, data);
        }

        /// <summary>
        /// Gets the modbus rtu message bytes for sending.
        /// </summary>
        /// <exception cref="System.NotSupportedException">The message command is not supported.</exception>
        public byte[] GetMessageData()
        {
            if (this.Command == ModbusCommand.ReadRegisters) return GetReadMessageData();
            if (this.Command == ModbusCommand.WriteRegisters) return GetWriteMessageData();
            throw new NotSupportedException("The message command is not supported.");
        }

        /// <summary>
        /// Modbus RTU CRC-16: it starts at 0xFFFF, uses the reflected polynomial 0xA001, and takes
        /// bits least significant first.
        /// </summary>
        internal static ushort GetCRC(IList<byte> data, int offset, int length)
        {
            ushort crc = 0xFFFF;

            for (int i = 0; i < length; i++)
            {
                byte d = data[offset + i];
                // Keeps the high byte and XORs d into the low byte, which gives the same result as
                // crc ^ d.
                crc = And(Or(Xor(crc, d), 0xFF00), Or(crc, 0x00FF));

                for (int k = 0; k < 8; k++)
                {
                    var odd = And(crc, 1);
                    crc >>= 1;

                    // If the bit shifted out was 1, the polynomial is applied.
                    if (odd == 1) crc = Xor(crc, 0xA001);
                }
            }

            return crc;
        }

        private static byte HB(ushort v)
        {
            return (byte)(v >> 8);
        }

        private static byte LB(ushort v)
        {
            return (byte)(v & 0xFF);
        }

        private static ushort Xor(ushort a, ushort b)
        {
            return (ushort)(a ^ b);
        }

        private static ushort And(ushort a, ushort b)
        {
            return (ushort)(a & b);
        }

        private static ushort Or(ushort a, ushort b)
        {
            return (ushort)(a | b);
        }

        private byte[] GetReadMessageData()
        {
            // 8 bytes: SID, function 0x03, address and count big-endian, then the CRC.
            var message = new byte[] 
            {
                this.SID,
                FCReadMultiple, // Modbus: multiple read
                HB(this.Address),
                LB(this.Address),
                HB(this.RegisterCount),
                LB(this.RegisterCount),
                0,0/*free space for CRC*/
            };

            var crc = GetCRC(message, 0, 6);

            // The CRC is sent low byte first, unlike the big-endian fields above.
            message[6] = LB(crc);
            message[7] = HB(crc);

            return message;
        }

        private byte[] GetWriteMessageData()
        {
            // 7 header bytes and 2 CRC bytes surround the data, so 2 registers make a 13-byte
            // frame.
            var message = new byte[9 + this.RegisterCount * 2];
            message[0] = this.SID;
            message[1] = FCWriteMultiple; // Modbus: multiple write
            message[2] = HB(this.Address);
            message[3] = LB(this.Address);
            message[4] = HB(this.RegisterCount);
            message[5] = LB(this.RegisterCount);
            // The byte count fits one byte because BuildWriteMessage caps the count at 126.
            message[6] = (byte)(this.RegisterCount * 2);
            int i = 7;
            // Data holds exactly RegisterCount values, because both come from the same array.
            foreach (var value in this.Data)
            {
                message[i] = HB(value);
                message[i+1] = LB(value);
                i += 2;
            }

            // The CRC covers everything except its own two trailing bytes.
            var crc = GetCRC(message, 0, message.Length-2);

            message[message.Length-2] = LB(crc);
            message[message.Length-1] = HB(crc);

            return message;
        }
    }
}
