// Stand-in for the Microcell HC temperature controller (a Eurotherm-type controller on a serial
// line): a plain Modbus RTU slave on the master side of a pseudo-terminal. It answers register
// reads (0x03) and writes (0x10) from a register table, with exception replies, and its
// temperature moves toward the setpoint at a fixed rate. The port opens the terminal's other end
// (PortPath).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Stubs
{
    public sealed class MicrocellHCStandIn : IDisposable
    {
        private const ushort FloatBase = 32768;
        private const ushort TemperatureIndex = 1, SetpointIndex = 2, WorkingSetpointIndex = 5, MaximumIndex = 111, MinimumIndex = 112;
        private const byte IllegalFunction = 1, IllegalDataAddress = 2, IllegalDataValue = 3;
        /// <summary>
        /// A silence this long ends a request frame (Modbus RTU: 3.5 characters, about 4 ms at 9600 baud).
        /// </summary>
        private const int FrameGapMilliseconds = 10;

        private readonly object sync = new object();
        private readonly Dictionary<ushort, ushort> registers = new Dictionary<ushort, ushort>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly byte sid;
        private readonly double ratePerSecond;
        private readonly Thread thread;
        private double temperature;
        private double lastUpdate;
        private volatile bool stopping;
        private int master;

        /// <summary>
        /// Opens a pseudo-terminal and starts answering on it.
        /// </summary>
        /// <param name="sid">Station id the controller answers to.</param>
        /// <param name="customerId">Value of the customer id register (629).</param>
        /// <param name="temperature">Start temperature, also the start setpoint.</param>
        /// <param name="minimum">Setpoint low limit; setpoints below it are refused.</param>
        /// <param name="maximum">Setpoint high limit; setpoints above it are refused.</param>
        /// <param name="ratePerSecond">Degrees per second the temperature moves toward the setpoint.</param>
        public MicrocellHCStandIn(byte sid, ushort customerId, double temperature, double minimum, double maximum, double ratePerSecond)
        {
            this.sid = sid;
            this.ratePerSecond = ratePerSecond;
            this.temperature = temperature;

            this.registers[3] = 0;          // output level
            this.registers[121] = 0x8000;   // manufacturer: Eurotherm
            this.registers[122] = 0xE260;   // controller type: 3216
            this.registers[258] = 0;        // sensor break
            this.registers[270] = 0;        // autotune
            this.registers[273] = 2;        // control mode: auto
            this.registers[276] = 0;        // remote setpoint select
            this.registers[629] = customerId;
            SetFloat(TemperatureIndex, temperature);
            SetFloat(SetpointIndex, temperature);
            SetFloat(WorkingSetpointIndex, temperature);
            SetFloat(17, 0);                // cutback low
            SetFloat(18, 0);                // cutback high
            SetFloat(26, temperature);      // remote setpoint
            SetFloat(MaximumIndex, maximum);
            SetFloat(MinimumIndex, minimum);

            this.master = PseudoTerminal.Open(false, out string path);
            this.PortPath = path;

            this.thread = new Thread(Run) { IsBackground = true, Name = "MicrocellHCStandIn" };
            this.thread.Start();
        }

        /// <summary>
        /// Gets the path of the terminal end the serial port opens.
        /// </summary>
        public string PortPath { get; }

        public double Temperature
        {
            get { lock (this.sync) { UpdateTemperature(); return this.temperature; } }
        }

        public double Setpoint
        {
            get { lock (this.sync) { return GetFloat(SetpointIndex); } }
        }

        /// <summary>
        /// Stops answering and closes the terminal, as a controller that is switched off.
        /// </summary>
        public void Dispose()
        {
            this.stopping = true;
            this.thread.Join();
            if (this.master >= 0) { PseudoTerminal.close(this.master); this.master = -1; }
        }

        /// <summary>
        /// Runs the stand-in until Enter is pressed; prints the terminal the port should open.
        /// Arguments: [sid] [customer id].
        /// </summary>
        public static void Main(string[] args)
        {
            byte sid = args.Length > 0 ? byte.Parse(args[0], CultureInfo.InvariantCulture) : (byte)1;
            ushort customerId = args.Length > 1 ? ushort.Parse(args[1], CultureInfo.InvariantCulture) : (ushort)1;
            using (var standIn = new MicrocellHCStandIn(sid, customerId, 25, 0, 150, 0.5))
            {
                Console.WriteLine(standIn.PortPath);
                Console.ReadLine();
            }
        }

        private void Run()
        {
            var frame = new List<byte>();
            var buffer = new byte[512];
            var sinceLastByte = Stopwatch.StartNew();

            while (!this.stopping)
            {
                // poll may also end early, interrupted by a signal (Mono's garbage collector uses
                // them), so the silence that ends a frame is timed here.
                long n = PseudoTerminal.Read(this.master, buffer, FrameGapMilliseconds, out bool ready);

                if (n > 0)
                {
                    for (int i = 0; i < n; i++) { frame.Add(buffer[i]); }
                    sinceLastByte.Restart();
                }
                else if (frame.Count > 0 && sinceLastByte.ElapsedMilliseconds >= FrameGapMilliseconds)
                {
                    byte[] reply = Answer(frame.ToArray());
                    frame.Clear();
                    if (reply != null) { PseudoTerminal.Write(this.master, reply); }
                }
                else if (ready)
                {
                    // Hang-up (no one has the other end open) or a failed read: nothing to read.
                    Thread.Sleep(FrameGapMilliseconds);
                }
            }
        }

        /// <summary>
        /// Answers one request; requests for another station or with a wrong CRC get no reply.
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            if (request.Length < 4 || request[0] != this.sid) { return null; }
            if (Crc(request, request.Length - 2) != (ushort)(request[request.Length - 2] | request[request.Length - 1] << 8)) { return null; }

            byte function = request[1];
            lock (this.sync)
            {
                UpdateTemperature();

                if (function == 0x03 && request.Length == 8)
                {
                    ushort address = Word(request, 2), count = Word(request, 4);
                    if (count == 0 || count > 125) { return Exception(function, IllegalDataValue); }
                    if (!AllKnown(address, count)) { return Exception(function, IllegalDataAddress); }

                    var reply = new List<byte> { this.sid, function, (byte)(count * 2) };
                    for (int i = 0; i < count; i++)
                    {
                        ushort value = this.registers[(ushort)(address + i)];
                        reply.Add((byte)(value >> 8));
                        reply.Add((byte)value);
                    }
                    return WithCrc(reply);
                }

                if (function == 0x10 && request.Length >= 9)
                {
                    ushort address = Word(request, 2), count = Word(request, 4);
                    if (count == 0 || count > 123 || request[6] != count * 2 || request.Length != 9 + count * 2) { return Exception(function, IllegalDataValue); }
                    if (!AllKnown(address, count)) { return Exception(function, IllegalDataAddress); }

                    var written = new Dictionary<ushort, ushort>(this.registers);
                    for (int i = 0; i < count; i++) { written[(ushort)(address + i)] = Word(request, 7 + i * 2); }

                    // Like the controller, a setpoint outside its limits is refused.
                    double setpoint = FloatOf(written, SetpointIndex);
                    if (setpoint < FloatOf(written, MinimumIndex) || setpoint > FloatOf(written, MaximumIndex)) { return Exception(function, IllegalDataValue); }

                    foreach (var pair in written) { this.registers[pair.Key] = pair.Value; }
                    SetFloat(WorkingSetpointIndex, setpoint);
                    return WithCrc(new List<byte>(request).GetRange(0, 6));
                }

                return Exception(function, IllegalFunction);
            }
        }

        /// <summary>
        /// Moves the temperature toward the working setpoint by the rate times the time since the
        /// last update.
        /// </summary>
        private void UpdateTemperature()
        {
            double now = this.clock.Elapsed.TotalSeconds;
            double step = this.ratePerSecond * (now - this.lastUpdate);
            double target = GetFloat(WorkingSetpointIndex);
            this.lastUpdate = now;
            this.temperature = Math.Abs(target - this.temperature) <= step ? target : this.temperature + Math.Sign(target - this.temperature) * step;
            SetFloat(TemperatureIndex, this.temperature);
        }

        private bool AllKnown(ushort address, ushort count)
        {
            for (int i = 0; i < count; i++)
            {
                if (!this.registers.ContainsKey((ushort)(address + i))) { return false; }
            }
            return true;
        }

        private byte[] Exception(byte function, byte code)
        {
            return WithCrc(new List<byte> { this.sid, (byte)(function | 0x80), code });
        }

        private double GetFloat(ushort index)
        {
            return FloatOf(this.registers, index);
        }

        /// <summary>
        /// A float takes two registers from 32768 + 2 * index, high word first.
        /// </summary>
        private void SetFloat(ushort index, double value)
        {
            byte[] bytes = BitConverter.GetBytes((float)value);
            this.registers[(ushort)(FloatBase + index * 2)] = (ushort)(bytes[3] << 8 | bytes[2]);
            this.registers[(ushort)(FloatBase + index * 2 + 1)] = (ushort)(bytes[1] << 8 | bytes[0]);
        }

        private static double FloatOf(Dictionary<ushort, ushort> table, ushort index)
        {
            ushort high = table[(ushort)(FloatBase + index * 2)], low = table[(ushort)(FloatBase + index * 2 + 1)];
            return BitConverter.ToSingle(new[] { (byte)low, (byte)(low >> 8), (byte)high, (byte)(high >> 8) }, 0);
        }

        private static ushort Word(byte[] data, int offset)
        {
            return (ushort)(data[offset] << 8 | data[offset + 1]);
        }

        /// <summary>
        /// Appends the Modbus CRC-16 (0xFFFF start, polynomial 0xA001), low byte first.
        /// </summary>
        private static byte[] WithCrc(List<byte> frame)
        {
            ushort crc = Crc(frame.ToArray(), frame.Count);
            frame.Add((byte)crc);
            frame.Add((byte)(crc >> 8));
            return frame.ToArray();
        }

        private static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
