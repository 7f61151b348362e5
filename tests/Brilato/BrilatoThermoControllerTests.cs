using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using BRILATO;
using BRILATO.MicrocellHC;
using Microsoft.Win32;
using Stubs;
using Xunit;

namespace Tests.Brilato
{
    /// <summary>
    /// The thermo controller path as the program runs it: BrilatoDeviceManager probes the serial
    /// ports, 007's port goes through the kernel32 stand-in to a pseudo-terminal, and 006's
    /// Modbus RTU reaches the stand-in controller on its other end. One class, so the tests of the
    /// process-wide manager run one after another.
    /// </summary>
    [Collection(Collection)]
    public class BrilatoThermoControllerTests
    {
        /// <summary>Tests of the process-wide manager, here and elsewhere, run one after another.</summary>
        public const string Collection = "Thermo controller";

        internal const string Serial = "4711";
        internal const string Name = "Bath 1";

        [Fact]
        public async Task FindDevices_FindsControllerOnItsPort_LooksItUpBySerialAndName()
        {
            // Station id 1 and 10 °C per second, so the temperature steps in these tests finish in
            // well under a second.
            using (var rig = new ControllerOnSerialPort(1, 10))
            {
                BrilatoDevice connected = null;
                EventHandler<BrilatoDeviceEventArgs> onConnected = (s, e) => connected = e.Device;
                // The handler is attached before Refresh so the connection raised while probing is
                // seen, and it is removed in finally because the manager outlives the test and
                // would otherwise keep calling into it.
                BrilatoDeviceManager.Instance.DeviceConnected += onConnected;
                try { await BrilatoDeviceManager.Instance.Refresh(); }
                finally { BrilatoDeviceManager.Instance.DeviceConnected -= onConnected; }

                var controller = BrilatoDeviceManager.GetThermoControllerFromSerial(Serial);
                Assert.NotNull(controller);
                Assert.Same(controller, connected);
                // The controller must sit on the port name that the rig mapped to the
                // pseudo-terminal.
                Assert.Equal(rig.PortName, controller.Device.Port);
                // All four lookups, by serial or by name and typed or untyped, must give the very
                // instance that the event reported.
                Assert.Same(controller, BrilatoDeviceManager.GetDeviceFromSerial(Serial));
                Assert.Same(controller, BrilatoDeviceManager.GetThermoControllerFromDeviceName(Name));
                Assert.Same(controller, BrilatoDeviceManager.GetDeviceFromName(Name));
            }
        }

        [Fact]
        public async Task FindDevices_ProbesWithTheStationIdOfTheRegistry()
        {
            const string key = @"SOFTWARE\brilato instruments\Velvivel-AL-Nova";
            using (var settings = Registry.CurrentUser.CreateSubKey(key))
            {
                settings.SetValue("ModbusSID", 7, RegistryValueKind.DWord);
            }

            try
            {
                using (new ControllerOnSerialPort(7, 10))
                {
                    await BrilatoDeviceManager.Instance.Refresh();

                    var controller = BrilatoDeviceManager.GetThermoControllerFromSerial(Serial);
                    Assert.NotNull(controller);
                    Assert.Equal(7, controller.Device.SID);
                }
            }
            finally
            {
                // Only the value is deleted, and with false as the second argument the call does
                // not throw if the value is already gone; the key created above stays.
                using (var settings = Registry.CurrentUser.OpenSubKey(key, true))
                {
                    settings.DeleteValue("ModbusSID", false);
                }
            }
        }

        [Fact]
        public async Task FindDevices_FindsControllerWhoseSetupFileDoesNotLoad()
        {
            using (new ControllerOnSerialPort(1, 10))
            {
                // Overwrites the valid setup the rig has just written with text that is not XML;
                // the controller must still be found, and the rig's Dispose deletes the file as
                // before.
                File.WriteAllText(Path.Combine(BrilatoDeviceManager.GetAllUsersApplicationDataHardwareSetupFolder(), "BRILATO." + Serial + ".xml"), "no setup");

                await BrilatoDeviceManager.Instance.Refresh();

                Assert.NotNull(BrilatoDeviceManager.GetThermoControllerFromSerial(Serial));
            }
        }

        [Fact]
        public async Task GetTemperature_ReadsTheControllersTemperature()
        {
            using (new ControllerOnSerialPort(1, 10))
            {
                await BrilatoDeviceManager.Instance.Refresh();

                Assert.Equal(25.0, BrilatoDeviceManager.GetThermoControllerFromSerial(Serial).GetTemperature(), 3);
            }
        }

        [Fact]
        public async Task SetTemperature_ReturnsOnceTheTemperatureIsStableOnTheSetpoint()
        {
            using (var rig = new ControllerOnSerialPort(1, 10))
            {
                await BrilatoDeviceManager.Instance.Refresh();
                var controller = BrilatoDeviceManager.GetThermoControllerFromSerial(Serial);

                // The timing is taken around the blocking call, because SetTemperature returns
                // only once the wait for a stable temperature is over.
                var watch = Stopwatch.StartNew();
                controller.SetTemperature(30);
                watch.Stop();

                // 0.5 s to get from 25 to 30, then 0.5 s on the setpoint and 0.5 s equilibration
                // (the hardware setup).
                Assert.Equal(30.0, rig.StandIn.Setpoint, 3);
                // The allowed band of ±0.1 is the Tolerance in the rig's setup file.
                Assert.InRange(rig.StandIn.Temperature, 29.9, 30.1);
                // The bound is 0.1 s below the 1.5 s summed above, so small timer differences do
                // not fail the test.
                Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(1.4), watch.Elapsed.ToString());
            }
        }

        [Fact]
        public async Task CancelSetTemperature_EndsTheWaitEarly()
        {
            // At 1 °C per second a step from 25 to 100 °C would take 75 s, so the wait cannot end
            // by itself within the test.
            using (var rig = new ControllerOnSerialPort(1, 1))
            {
                await BrilatoDeviceManager.Instance.Refresh();
                var controller = BrilatoDeviceManager.GetThermoControllerFromSerial(Serial);

                // SetTemperature blocks, so it runs on a pool thread while this thread cancels it.
                var waiting = Task.Run(() => controller.SetTemperature(100));
                await Task.Delay(700);
                // After 700 ms the call must still be waiting; otherwise the cancel below would
                // prove nothing.
                Assert.False(waiting.IsCompleted);

                controller.CancelSetTemperature();

                // If cancelling does not end the wait, WhenAny returns the 3 s delay and the
                // assertion fails instead of the test hanging.
                Assert.Same(waiting, await Task.WhenAny(waiting, Task.Delay(3000)));
                // Awaiting the finished task rethrows anything SetTemperature threw.
                await waiting;
                Assert.True(rig.StandIn.Temperature < 99);
            }
        }

        [Fact]
        public async Task SetTemperature_AboveTheMaximum_IsRefusedAndTheControllerStaysConnected()
        {
            using (var rig = new ControllerOnSerialPort(1, 10))
            {
                await BrilatoDeviceManager.Instance.Refresh();
                var controller = BrilatoDeviceManager.GetThermoControllerFromSerial(Serial);
                bool disconnected = false;
                EventHandler<BrilatoDeviceEventArgs> onDisconnected = (s, e) => disconnected = true;
                BrilatoDeviceManager.Instance.DeviceDisconnected += onDisconnected;

                try
                {
                    Assert.Equal(150.0, controller.MaximumTemperature, 3);
                    Assert.Throws<MicrocellHCException>(() => controller.SetTemperature(200));
                }
                finally { BrilatoDeviceManager.Instance.DeviceDisconnected -= onDisconnected; }

                Assert.Equal(25.0, rig.StandIn.Setpoint, 3);
                Assert.False(disconnected);
                Assert.Same(controller, BrilatoDeviceManager.GetThermoControllerFromSerial(Serial));
            }
        }

        [Fact]
        public async Task ControllerThatStopsAnswering_IsReportedDisconnected()
        {
            using (var rig = new ControllerOnSerialPort(1, 10))
            {
                await BrilatoDeviceManager.Instance.Refresh();
                var controller = BrilatoDeviceManager.GetThermoControllerFromSerial(Serial);
                BrilatoDevice gone = null;
                EventHandler<BrilatoDeviceEventArgs> onDisconnected = (s, e) => gone = e.Device;
                BrilatoDeviceManager.Instance.DeviceDisconnected += onDisconnected;

                try
                {
                    rig.StandIn.Dispose();
                    Assert.Throws<MicrocellHCException>(() => controller.GetTemperature());
                }
                finally { BrilatoDeviceManager.Instance.DeviceDisconnected -= onDisconnected; }

                // The failed read raises DeviceDisconnected for this controller and takes it out
                // of the manager, so the lookup by serial then gives null.
                Assert.Same(controller, gone);
                Assert.Null(BrilatoDeviceManager.GetThermoControllerFromSerial(Serial));
            }
        }

        /// <summary>
        /// A stand-in controller (customer id 4711, 25 °C, limits 0 to 150 °C) on a pseudo-terminal
        /// that the kernel32 stand-in opens for the first port name the manager sees, and the
        /// controller's hardware setup file (name "Bath 1", short stability times).
        /// </summary>
        internal sealed class ControllerOnSerialPort : IDisposable
        {
            private const string PortsSetting = "KERNEL32SERIAL_PORTS";
            // Only used where the machine shows no serial port at all for the manager to find.
            private const string LinkedPort = "/dev/ttyUSB-standin";
            private readonly string setupFile;
            /// <summary>
            /// True only when this rig created the symbolic link, so Dispose deletes no link it did
            /// not make.
            /// </summary>
            private readonly bool linked;

            public ControllerOnSerialPort(byte sid, double degreesPerSecond)
            {
                // Customer id 4711 parsed from Serial, 25 °C at the start, limits of 0 to 150 °C,
                // and the given rate of change.
                this.StandIn = new MicrocellHCStandIn(sid, ushort.Parse(Serial), 25, 0, 150, degreesPerSecond);

                // Under Mono the manager's System.IO.Ports.SerialPort.GetPortNames lists /dev/tty*.
                string[] names = System.IO.Ports.SerialPort.GetPortNames();
                if (names.Length == 0)
                {
                    // libc's symlink returns 0 on success; LinkedPort is used as the port name
                    // even when linking fails.
                    this.linked = symlink(this.StandIn.PortPath, LinkedPort) == 0;
                    names = new[] { LinkedPort };
                }
                this.PortName = names[0];
                Environment.SetEnvironmentVariable(PortsSetting, this.PortName + "=" + this.StandIn.PortPath);

                // BRILATO.4711.xml in the manager's hardware setup folder, the same path the test
                // with the broken setup overwrites; the folder is created first because
                // WriteAllText does not create folders.
                this.setupFile = Path.Combine(BrilatoDeviceManager.GetAllUsersApplicationDataHardwareSetupFolder(), "BRILATO." + Serial + ".xml");
                Directory.CreateDirectory(Path.GetDirectoryName(this.setupFile));
                // The durations use the xs:duration form that DataContract XML uses for TimeSpan,
                // so PT0.5S is half a second for both the equilibration time and the time on the
                // setpoint.
                File.WriteAllText(this.setupFile,
                    "<BrilatoThermoControllerHardwareSetup xmlns=\"http://schemas.datacontract.org/2004/07/BRILATO\">" +
                    "<EquilibrationTime>PT0.5S</EquilibrationTime><Name>" + Name + "</Name>" +
                    "<TimeOnSetpoint>PT0.5S</TimeOnSetpoint><Tolerance>0.1</Tolerance>" +
                    "</BrilatoThermoControllerHardwareSetup>");
            }

            public MicrocellHCStandIn StandIn { get; }

            public string PortName { get; }

            public void Dispose()
            {
                BrilatoDeviceManager.Instance.Close();
                this.StandIn.Dispose();
                File.Delete(this.setupFile);
                // Setting the variable to null removes it from the process.
                Environment.SetEnvironmentVariable(PortsSetting, null);
                if (this.linked) { File.Delete(LinkedPort); }
            }

            /// <summary>
            /// Calls libc's symlink(target, linkPath) directly; it returns 0 on success and -1 on
            /// failure, and SetLastError keeps the error for Marshal.GetLastWin32Error.
            /// </summary>
            [DllImport("libc", SetLastError = true)]
            private static extern int symlink(string target, string linkPath);
        }
    }
}
