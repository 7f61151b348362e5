using System;
using System.Collections.Generic;
using BRILATO.MicrocellHC;
using Xunit;

namespace Tests.MicrocellHC
{
    /// <summary>The controller's register reads and writes, over a device whose replies the test builds.</summary>
    public class MicrocellHCControllerTests
    {
        /// <summary>Hands out a prepared reply and keeps what the controller sent.</summary>
        private class ScriptedDevice : ICommDevice
        {
            private readonly Queue<byte> reply = new Queue<byte>();
            public readonly List<byte> Sent = new List<byte>();

            public ScriptedDevice(params byte[] frame) { foreach (var b in frame) reply.Enqueue(b); }

            public int Read(byte[] buffer, int offset, int count)
            {
                int n = 0;
                while (n < count && reply.Count > 0) buffer[offset + n++] = reply.Dequeue();
                return n;
            }

            public void Write(byte[] buffer, int offset, int length)
            {
                for (int i = 0; i < length; i++) Sent.Add(buffer[offset + i]);
            }

            public bool IsConnected() => true;
        }

        /// <summary>Appends the Modbus RTU CRC-16, low byte first.</summary>
        private static byte[] WithCrc(params byte[] frame)
        {
            ushort crc = 0xFFFF;
            foreach (var b in frame)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            var result = new byte[frame.Length + 2];
            frame.CopyTo(result, 0);
            result[frame.Length] = (byte)(crc & 0xFF);
            result[frame.Length + 1] = (byte)(crc >> 8);
            return result;
        }

        [Fact]
        public void TemperatureIsReadFromTheTwoFloatRegisters()
        {
            // 25.0f is 0x41C80000: high word first.
            var device = new ScriptedDevice(WithCrc(1, 0x03, 4, 0x41, 0xC8, 0x00, 0x00));
            var controller = new MicrocellHCController(device);

            Assert.Equal(25.0f, controller.Temperature.Get());
            // Float index 1 is address 32770 (0x8002), two registers.
            Assert.Equal(WithCrc(1, 0x03, 0x80, 0x02, 0x00, 0x02), device.Sent.ToArray());
        }

        [Fact]
        public void SetpointIsWrittenAndTheEchoAccepted()
        {
            // 37.5f is 0x42160000. The reply echoes address 32772 (0x8004) and two registers.
            var device = new ScriptedDevice(WithCrc(1, 0x10, 0x80, 0x04, 0x00, 0x02));
            var controller = new MicrocellHCController(device);

            controller.Setpoint.Set(37.5f);

            Assert.Equal(WithCrc(1, 0x10, 0x80, 0x04, 0x00, 0x02, 4, 0x42, 0x16, 0x00, 0x00), device.Sent.ToArray());
        }

        [Fact]
        public void AReplyWithABadCrcIsRefused()
        {
            var frame = WithCrc(1, 0x03, 4, 0x41, 0xC8, 0x00, 0x00);
            frame[frame.Length - 1] ^= 0xFF;
            var controller = new MicrocellHCController(new ScriptedDevice(frame));

            var e = Assert.Throws<MicrocellHCException>(() => controller.Temperature.Get());
            Assert.Contains("CRCwrong", e.Message);
        }

        [Fact]
        public void AModbusExceptionReplyIsReportedAsAnErrorResponse()
        {
            // Function code 0x10 | 0x80 with exception code 2 (illegal data address).
            var controller = new MicrocellHCController(new ScriptedDevice(WithCrc(1, 0x90, 0x02)));

            var e = Assert.Throws<MicrocellHCException>(() => controller.Setpoint.Set(20f));
            Assert.Contains("ErrorResponse", e.Message);
        }
    }
}
