/*
 * Turns Modbus register reads and writes into float and ushort values, throwing
 * MicrocellHCException whenever the protocol result is anything but OK. Floats span two
 * consecutive registers in an address range starting at 32768, while ushorts are addressed at
 * their index directly.
 */
using System;

namespace BRILATO.MicrocellHC.Modbus
{
    /// <summary>
    /// Extension methods for the Eurotherm-style parameters: limited number data types.
    /// </summary>
    internal static class MicrocellHCModbusExtensions
    {
        public static float ReadFloat(this ModbusRTUProtocol protocol, ushort registerIndex)
        {
            // Example: register index 2 maps to address 32768 + 2 * 2 = 32772, and the read covers
            // 32772 and 32773.
            int address = 32768 + (registerIndex * 2); // this type of register is always at 32768 + registerIndex * sizeof(ushort[2])  ~ signed int
            var response = protocol.ReadRegisters((ushort)address, 2);
            if (response.Result != ModbusResult.OK) throw new MicrocellHCException($"Failed to read: {response.Result}");

            var high = BitConverter.GetBytes(response.ReceivedData[0]);
            var low = BitConverter.GetBytes(response.ReceivedData[1]);

            // The first register carries the high word, so the second register's bytes come first
            // to match BitConverter's little-endian layout on common machines.
            return BitConverter.ToSingle(new[] { low[0], low[1], high[0], high[1] }, 0);
        }

        public static void WriteFloat(this ModbusRTUProtocol protocol, ushort registerIndex, float value)
        {
            int address = 32768 + (registerIndex * 2); // this type of register is always at 32768 + registerIndex * sizeof(ushort[2])  ~ signed int

            var bytes = BitConverter.GetBytes(value);
            // This is the inverse of ReadFloat: float bytes 2 and 3 form the high word, which is
            // written first, and bytes 0 and 1 form the low word.
            var high = (ushort)((bytes[3] << 8) | bytes[2]);
            var low = (ushort)((bytes[1] << 8) | bytes[0]);

            var response = protocol.WriteRegisters((ushort)address, high, low);
            if (response.Result != ModbusResult.OK) throw new MicrocellHCException($"Failed to write: {response.Result}");
        }

        public static ushort ReadUshort(this ModbusRTUProtocol protocol, ushort registerIndex)
        {
            // Ushort parameters use the register index as the address, with no offset or doubling.
            var response = protocol.ReadRegisters(registerIndex, 1);
            if (response.Result != ModbusResult.OK) throw new MicrocellHCException($"Failed to read: {response.Result}");

            return response.ReceivedData[0];
        }

        public static void WriteUshort(this ModbusRTUProtocol protocol, ushort registerIndex, ushort value)
        {
            var response = protocol.WriteRegisters(registerIndex, value);
            if (response.Result != ModbusResult.OK) throw new MicrocellHCException($"Failed to write: {response.Result}");
        }
    }
}
