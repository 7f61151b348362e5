using BRILATO.MicrocellHC.Modbus;
using BRILATO.MicrocellHC.ValuePairs;

namespace BRILATO.MicrocellHC
{
    /// <summary>
    /// Controls a Eurotherm type EPC3016 or similar controllers.
    /// </summary>
    public class MicrocellHCController
    {
        /// <summary>
        /// Shared by every value pair below, so a device or SID change reaches all of them at once.
        /// </summary>
        private readonly ModbusRTUProtocol modbus;

        /// <summary>
        /// Nonsensical value for Cutback High is selected.
        /// </summary>
        /// <remarks>Source: the documentation of these Microcell HC controllers (hopefully this feature is consistent throughout all of them)</remarks>
        public const float CutbackAutomaticValue = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="MicrocellHCController"/> class that can't communicate with any actual controller.
        /// You need to call <see cref="SetDevice"/> to fix that.
        /// </summary>
        public MicrocellHCController()
            : this(new InactiveCommDevice())
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MicrocellHCController"/> class.
        /// </summary>
        /// <param name="device">The communication device.</param>
        public MicrocellHCController(ICommDevice device)
        {
            // Every value pair below receives this one protocol, so none of them needs rebuilding
            // when SetDevice swaps the device.
            this.modbus = new ModbusRTUProtocol(device);

            // Float pairs take an index, not an address. ReadFloat and WriteFloat use 32768 + 2 ×
            // index, so Temperature at 1 reads address 32770 and MinimumTemperature at 112 reads
            // 32992. Bool, ushort and enum pairs below use their number as the raw register
            // address.
            this.Temperature = new ReadOnlyFloatValuePair(this.modbus, 1);
            this.Setpoint = new FloatValuePair(this.modbus, 2);
            this.RemoteSetpoint = new FloatValuePair(this.modbus, 26);
            this.MinimumTemperature = new FloatValuePair(this.modbus, 112);
            this.MaximumTemperature = new FloatValuePair(this.modbus, 111);
            // Bool pairs read true only for a raw 1, and write 1 or 0.
            this.RemoteSetpointSelect = new BoolValuePair(this.modbus, 276);
            this.WorkingSetpoint = new ReadOnlyFloatValuePair(this.modbus, 5);
            this.IsSensorBreak = new ReadOnlyBoolValuePair(this.modbus, 258);
            this.CustomerID = new UshortValuePair(this.modbus, 629);
            // Reading throws for raw values above 2. Writing sends the enum's numeric value as is.
            this.ControlMode = new ControlModeValuePair(this.modbus, 273);
            // Both identity pairs map unrecognised codes to Unknown instead of throwing.
            this.Manufacturer = new ReadOnlyManufacturerValuePair(this.modbus, 121);
            this.ControllerType = new ReadOnlyControllerTypeValuePair(this.modbus, 122);
            // OutputLevel is read and written as a raw 16-bit integer, not as a float.
            this.OutputLevel = new UshortValuePair(this.modbus, 3);
            this.AutoTune = new BoolValuePair(this.modbus, 270);
            this.CutbackLow = new FloatValuePair(this.modbus, 17);
            this.CutbackHigh = new FloatValuePair(this.modbus, 18);

            Logger.WriteLine("MicrocellHCController initialized", TraceLogLevel.Debug);
        }

        /// <summary>
        /// Gets or sets the SID to talk to.
        /// </summary>
        public byte SID
        {
            // The value pairs hold no copy of the SID. Every call they make goes through the
            // protocol, so a change applies to all of them from the next request on.
            get { return this.modbus.SID; }
            set { this.modbus.SID = value; }
        }

        /// <summary>
        /// Gets the current temperature of the controller (process value).
        /// Can be read.
        /// </summary>
        public ReadOnlyFloatValuePair Temperature { get; }

        /// <summary>
        /// Gets or sets the setpoint of the controller.
        /// </summary>
        public FloatValuePair Setpoint { get; }

        /// <summary>
        /// Gets or sets the remote setpoint, used in some applications.
        /// </summary>
        public FloatValuePair RemoteSetpoint { get; }

        /// <summary>
        /// Gets or sets the minimum temperature bound.
        /// </summary>
        public FloatValuePair MinimumTemperature { get; }

        /// <summary>
        /// Gets or sets the maximum temperature bound.
        /// </summary>
        public FloatValuePair MaximumTemperature { get; }

        /// <summary>
        /// Gets or sets if the remote setpoint should be used.
        /// </summary>
        public BoolValuePair RemoteSetpointSelect { get; }

        /// <summary>
        /// Gets the actual working setpoint.
        /// </summary>
        public ReadOnlyFloatValuePair WorkingSetpoint { get; }

        /// <summary>
        /// Gets if the temperature sensor is broken.
        /// </summary>
        public ReadOnlyBoolValuePair IsSensorBreak { get; }

        /// <summary>
        /// Gets the customer id.
        /// </summary>
        public UshortValuePair CustomerID { get; }

        /// <summary>
        /// Gets or sets the controller mode.
        /// Can be any of auto-alarm, manual, or auto.
        /// </summary>
        public ControlModeValuePair ControlMode { get; }

        /// <summary>
        /// Gets the identity of the manufacturer.
        /// </summary>
        public ReadOnlyManufacturerValuePair Manufacturer { get; }
        
        /// <summary>
        /// Gets the type of the controller.
        /// </summary>
        public ReadOnlyControllerTypeValuePair ControllerType { get; }

        /// <summary>
        /// Gets the current output of the controller.
        /// </summary>
        public UshortValuePair OutputLevel { get; }

        /// <summary>
        /// Gets or sets if autotune (automatical setting of the value of proportional band- and heat-proportional period- parameters) is in action.
        /// </summary>
        /// <remarks>From the manual: AUTOTUNE.Allows the user to switch autotune ON or OFF. If autotune is enabled, the instrument continually adapts itself to the process to give optimum control when PID control action is required. Adaptive tune cannot be cancelled.</remarks>
        public BoolValuePair AutoTune { get; }

        /// <summary>
        /// Gets or sets the cutback low parameter, the offset below the setpoint at which PID control is re-activated during heating.
        /// </summary>
        /// <remarks>When using heat/cool, the cutback low parameter refers to the cooling function.The value is in display units.</remarks>
        public FloatValuePair CutbackLow { get; }

        /// <summary>
        /// Gets or sets the cutback hight parameter, the offset above the setpoint at which PID control is re-activated during cooling.
        /// Use negative value to cut back from the set point during heat outputs (reverse acting only).
        /// </summary>
        /// <remarks>When using heat/cool, the cutback low parameter refers to the cooling function.The value is in display units.</remarks>
        public FloatValuePair CutbackHigh { get; }

        /// <summary>
        /// Static: the level applies to every controller and stability check in the process,
        /// because Logger is shared.
        /// </summary>
        public static void SetTraceOutputLevel(TraceLogLevel level)
        {
            Logger.LogLevel = level;
        }

        /// <summary>
        /// Sets the device to talk to.
        /// </summary>
        /// <param name="device">The communication device.</param>
        public void SetDevice(ICommDevice device)
        {
            // Replaces the device under the existing protocol, so the value pairs created in the
            // constructor keep working without being rebuilt.
            this.modbus.SetDevice(device);
            Logger.WriteLine("MicrocellHCController device changed", TraceLogLevel.Debug);
        }
    }
}
