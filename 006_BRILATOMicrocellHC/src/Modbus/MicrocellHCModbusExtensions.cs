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
            // Each float occupies two registers from 32768 upward: index 1 maps to 32770 and index
            // 112 to 32992. Only indexes up to 16383 fit the ushort cast.
            int address = 32768 + (registerIndex * 2); // this type of register is always at 32768 + registerIndex * sizeof(ushort[2])  ~ signed int
            var retval = protocol.ReadRegisters((ushort)address, 2);
            // Any Modbus exception code becomes a MicrocellHCException.
            if (retval.Result != ModbusResult.OK) throw new MicrocellHCException($"Failed to read: {retval.Result}");

            // The first register holds the high word. Its bytes are reassembled little-endian for
            // BitConverter, which assumes a little-endian host.
            var high = BitConverter.GetBytes(retval.ReceivedData[0]);
            var low = BitConverter.GetBytes(retval.ReceivedData[1]);

            return BitConverter.ToSingle(new[] { low[0], low[1], high[0], high[1] }, 0);
        }

        public static void WriteFloat(this ModbusRTUProtocol protocol, ushort registerIndex, float value)
        {
            int address = 32768 + (registerIndex * 2); // this type of register is always at 32768 + registerIndex * sizeof(ushort[2])  ~ signed int

            var bytes = BitConverter.GetBytes(value);
            // Example: 1.0f is 0x3F800000, sent as high word 0x3F80 and then low word 0x0000.
            var high = (ushort)((bytes[3] << 8) | bytes[2]);
            var low = (ushort)((bytes[1] << 8) | bytes[0]);

            var retval = protocol.WriteRegisters((ushort)address, high, low);
            if (retval.Result != ModbusResult.OK) throw new MicrocellHCException($"Failed to write: {retval.Result}");
        }

        public static ushort ReadUshort(this ModbusRTUProtocol protocol, ushort registerIndex)
        {
            // Plain 16-bit values use the index directly as the register address.
            var retval = protocol.ReadRegisters(registerIndex, 1);
            if (retval.Result != ModbusResult.OK) throw new MicrocellHCException($"Failed to read: {retval.Result}");

            return retval.ReceivedData[0];
        }

        public static void WriteUshort(this ModbusRTUProtocol protocol, ushort registerIndex, ushort value)
        {
            var retval = protocol.WriteRegisters(registerIndex, value);
            if (retval.Result != ModbusResult.OK) throw new MicrocellHCException($"Failed to write: {retval.Result}");
        }
    }
}
