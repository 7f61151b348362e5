using BRILATO.MicrocellHC;
using BRILATO.MicrocellHC.Stability;
using BRILATO.SerialCommunication;
using System;
using System.IO;
using System.Threading;

namespace BRILATO
{
    /// <summary>
    /// A temperature controller on a serial port, spoken to over Modbus RTU. A controller that no
    /// longer answers is reported through DeviceDisconnected.
    /// </summary>
    public class BrilatoThermoController : BrilatoDevice, IDisposable
    {
        private const byte DataBits = 8;
        /// <summary>
        /// Time between two temperature readings while SetTemperature waits for stability.
        /// </summary>
        private static readonly TimeSpan StabilityPollInterval = TimeSpan.FromMilliseconds(500);

        private readonly BRILATOSerialCommDevice port;
        private readonly MicrocellHCController controller;
        private readonly TimeOnSetpointStability stabilityCheck;
        private readonly ManualResetEvent cancelEvent;
        private bool disconnected;

        /// <summary>
        /// Opens the port of the specification; a port that cannot be opened gives a
        /// MicrocellHCException.
        /// </summary>
        public BrilatoThermoController(DeviceSpecification specification)
            : base(specification)
        {
            this.port = new BRILATOSerialCommDevice();

            try
            {
                this.port.Connect(specification.Port, specification.Baudrate, specification.Parity, StopBits.One, DataBits);
            }
            catch (IOException ex)
            {
                this.port.Dispose();
                throw new MicrocellHCException("Failed to open port " + specification.Port, ex);
            }

            this.controller = new MicrocellHCController(this.port) { SID = specification.SID };
            this.stabilityCheck = new TimeOnSetpointStability();
            this.cancelEvent = new ManualResetEvent(false);
        }

        public event EventHandler DeviceDisconnected;

        public double MinimumTemperature
        {
            get { return Communicate(() => this.controller.MinimumTemperature.Get()); }
        }

        public double MaximumTemperature
        {
            get { return Communicate(() => this.controller.MaximumTemperature.Get()); }
        }

        /// <summary>
        /// Probes the port for a controller with the given settings. Returns no value when the port
        /// cannot be opened or nothing there answers as a Eurotherm controller; the controller's
        /// customer id serves as its serial number.
        /// </summary>
        public static DeviceSpecification? GetPortSpecifications(string port, int baudrate, Parity parity, byte sid)
        {
            try
            {
                using (var device = new BRILATOSerialCommDevice())
                {
                    device.Connect(port, baudrate, parity, StopBits.One, DataBits);
                    var controller = new MicrocellHCController(device) { SID = sid };

                    if (controller.Manufacturer.Get() != Manufacturer.Eurotherm) { return null; }

                    string serial = controller.CustomerID.Get().ToString();
                    return new DeviceSpecification("BRILATO-" + serial, serial, port, baudrate, parity, sid);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is MicrocellHCException)
            {
                GlobalLog.Write("No controller on " + port + ": " + ex.Message);
                return null;
            }
        }

        public void ApplyHardwareSetup(BrilatoThermoControllerHardwareSetup setup)
        {
            this.Name = setup.Name;
            this.stabilityCheck.Tolerance = setup.Tolerance;
            this.stabilityCheck.TimeOnSetpoint = setup.TimeOnSetpoint;
            this.stabilityCheck.EquilibrationTime = setup.EquilibrationTime;
        }

        public double GetTemperature()
        {
            return Communicate(() => this.controller.Temperature.Get());
        }

        /// <summary>
        /// Sends the setpoint, then reads the temperature until the stability check reports it
        /// stable on the setpoint or CancelSetTemperature is called. A setpoint the controller
        /// refuses (outside its limits) comes back as MicrocellHCException.
        /// </summary>
        public void SetTemperature(double temperature)
        {
            this.cancelEvent.Reset();
            Communicate(() => { this.controller.Setpoint.Set((float)temperature); return true; });
            this.stabilityCheck.RegisterNewSetpoint(temperature);

            do
            {
                this.stabilityCheck.RegisterNewProcessValue(GetTemperature());
                if (this.stabilityCheck.IsStable) { return; }
            }
            while (!this.cancelEvent.WaitOne(StabilityPollInterval));
        }

        /// <summary>
        /// Ends a running SetTemperature wait; the setpoint stays on the controller.
        /// </summary>
        public void CancelSetTemperature()
        {
            this.cancelEvent.Set();
        }

        public void Dispose()
        {
            this.cancelEvent.Set();
            this.port.Dispose();
        }

        /// <summary>
        /// Runs one exchange. When it fails and the controller then no longer answers its
        /// identity, the controller is reported disconnected (once); a refused request is still
        /// an answer. The failure is passed on either way.
        /// </summary>
        private T Communicate<T>(Func<T> exchange)
        {
            try
            {
                return exchange();
            }
            catch (MicrocellHCException)
            {
                if (!this.disconnected && !IsAnswering())
                {
                    this.disconnected = true;
                    GlobalLog.Write("Controller " + this.Name + " stopped answering.");
                    this.DeviceDisconnected?.Invoke(this, EventArgs.Empty);
                }

                throw;
            }
        }

        private bool IsAnswering()
        {
            try
            {
                return this.controller.Manufacturer.Get() == Manufacturer.Eurotherm;
            }
            catch (MicrocellHCException)
            {
                return false;
            }
        }
    }
}
