/*
 * Defines commands that drive a Welderen spectrometer within a sequence.
 * ExecCommandSpectroStartBase holds the wavelength range, integration time and averaging
 * parameters. ExecCommandSpectroSingleShot builds on it to optionally switch a shutter over
 * digital I/O and start one measurement. It then waits for the measurement's expected duration, or
 * until stop or abort cancels the wait, and publishes the last recorded spectrum as Lambda, Values
 * and Index outputs. ExecCommandSpectroTriggered instead holds a start and stop command pair
 * created from the default factory and copies its serial number to both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Options;
using LanvaVan.Shared.Commands.Simulators;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using RalraLio.Welderen;
using System.Runtime.Serialization;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// This command executes one spectro single shot measurement. This is accomplished by 
    /// enabling spectro control hw optioncommands over HW-DIO
    /// </summary>
    [Serializable]
    public class ExecCommandSpectroSingleShot : ExecCommandSpectroStartBase, ISimulatable, IPrepareWithFcl
    {
        /// <summary>
        /// Output parameter names: Lambda and Values receive the last spectrum's lists, and Index
        /// receives 1-based positions.
        /// </summary>
        public const string LambdaParameter = "Lambda";
        public const string ValuesParameter = "Values";
        public const string IndexParameter = "Index";

        /// <summary>
        /// Exists only while OnStart waits for the measurement; OnStop and OnAbortTotal cancel it
        /// to end the wait early.
        /// </summary>
        [NonSerialized]
        private CancellationTokenSource _cancellationSource;
        /// <summary>
        /// UpdatePulseValues tests the type of this DIO after deserialization to choose the pulse
        /// group.
        /// </summary>
        private readonly HDio _dio;
        private DioGroup _pulseGroup;
        /// <summary>
        /// Not serialized, so after deserialization it stays null until SetFcl is called again;
        /// OnStart passes it to the shutter option.
        /// </summary>
        [NonSerialized]private FunctionCallLayer _fcl;
        
        public ExecCommandSpectroSingleShot() : this(null) { }
        /// <summary>
        /// A caller may supply the digital I/O; without one, the DIO is found through the default
        /// Renteria instance. PulseGroup starts at P1.
        /// </summary>
        public ExecCommandSpectroSingleShot(HDio dio = null)
            : base()
        {
            LocalizedText = Name = "ExecCommandSpectroSingleShot";

            CommandParameters13.Add(new CommandParameter(LambdaParameter, LambdaParameter,
                new ParameterObject(new List<double>()), IParameterDirection.Out, "nm", ParameterType.List));
            CommandParameters13.Add(new CommandParameter(ValuesParameter, ValuesParameter,
                new ParameterObject(new List<double>()), IParameterDirection.Out, "a. u.", ParameterType.List));
            CommandParameters13.Add(new CommandParameterDataArray(IndexParameter, new ParameterObject(new List<int>()),
                IParameterDirection.Out, string.Empty, ParameterType.List));

            CommandParameters13.SetParent(this);
            
            PulseGroup = DioGroup.P1;

            _dio = dio ?? TheRenteria.DefaultInstance.FindDio();
        }

        #region Properties

        /// <summary>
        /// Returns value of output parameter Lambda.
        /// </summary>
        public List<double> Lambda
        {
            get { return CommandParameters13[LambdaParameter].Parameter.Value as List<double>; }
            set { CommandParameters13[LambdaParameter].Parameter.Value = value; }
        }

        /// <summary>
        /// Returns value of output parameter Values.
        /// </summary>
        public List<double> Values
        {
            get { return CommandParameters13[ValuesParameter].Parameter.Value as List<double>; }
            set { CommandParameters13[ValuesParameter].Parameter.Value = value; }
        }

        /// <summary>
        /// Enable automatic control of spectro shutter
        /// </summary>
        public bool EnableShutterControl { get; set; }
        
        /// <summary>
        /// Connector for spectro shutter control
        /// </summary>
        public DioGroup PulseGroup
        {
            get { return _pulseGroup; }
            set { _pulseGroup = value; }
        }

        /// <summary>
        /// Whether the shutter is opened
        /// </summary>
        public bool ShutterOpen { get; set; }

        /// <summary>
        /// Attach the FCL
        /// </summary>
        /// <param name="fcl"></param>
        public void SetFcl(FunctionCallLayer fcl)
        {
            _fcl = fcl;
        }
        #endregion

        #region Override methods

        protected override void OnStart(object[] args)
        {
            base.OnStart(args);

            #region Shutter Control
            // With shutter control on, a shutter option is built on the stored DIO and connector
            // and run once. The thread then sleeps 50 ms before the option's connection is
            // released, and only after that does the measurement start.
            if (EnableShutterControl)
            {
                var spectroControlOption = new HOptionShutterControl(_dio) { Connector = PulseGroup, ShutterOpen = ShutterOpen};
                spectroControlOption.CreateOrAddRefEmbObject(true, _fcl);
                spectroControlOption.Execute();
                Thread.Sleep(50);
                spectroControlOption.ReleaseConnection();
            }
            #endregion
            
            #region Measuring
            // The device is looked up by the SerialNumber inherited from the base command; the
            // integration time goes in as float milliseconds and the average count as uint.
            var welderenDevice                 = WelderenDevices.Instance.GetWelderenDeviceFromName(SerialNumber);
            var integrationTimeInMilliseconds = (float)IntegrationTime;

            welderenDevice.StartMeasurement(StartWaveLength, StopWaveLength, integrationTimeInMilliseconds, (uint)NrAverages, (byte)0);

            // The wait allows 10 % over integration time times averages, rounded up: the defaults
            // of 500 ms and 1 average give 550 ms.
            var maximumExpectedDurationOfMeasurement = (int)(Math.Ceiling(IntegrationTime * NrAverages * 1.1));
            _cancellationSource = new CancellationTokenSource();

            // WaitOne returns after the timeout or as soon as OnStop or OnAbortTotal cancels the
            // token.
            _cancellationSource.Token.WaitHandle.WaitOne(maximumExpectedDurationOfMeasurement);

            // The data is read even when cancellation cut the wait short; the source is then
            // disposed and cleared.
            StopMeasurement(welderenDevice);            
            _cancellationSource.Dispose();
            _cancellationSource = null;
            #endregion
        }

        protected override void OnStop()
        {
            // Copies the field first because OnStart may dispose and null it in the meantime; a
            // Cancel that reaches an already disposed source is ignored.
            var source = _cancellationSource;
            if (source != null) try { source.Cancel(); } catch (ObjectDisposedException) { }
            base.OnStop();
        }
        protected override void OnAbortTotal()
        {
            // Same early release of the wait as in OnStop, for a total abort.
            var source = _cancellationSource;
            if (source != null) try { source.Cancel(); } catch (ObjectDisposedException) { }
            base.OnAbortTotal();
        }
        #endregion

        /// <summary>
        /// Reads the device buffers and keeps only the last recorded spectrum, from the first
        /// position of the final index value to the end. For indices [1,1,1,2,2,2], the value 2
        /// first appears at position 3, so 3 entries from there go to Lambda and Values. With no
        /// indices, the outputs keep their previous values.
        /// </summary>
        private void StopMeasurement(WelderenDevice device)
        {
            List<int> indices;
            List<double> lam, val;
            
            device.StopMeasurement(out indices, out lam, out val);
            
            if (!indices.Any()) return;
            var firstIndex = indices.IndexOf(indices.Last());
            var count = indices.Count - firstIndex;

            Lambda = lam.GetRange(firstIndex, count);
            Values = val.GetRange(firstIndex, count);

            // Index is sized to the longest list among the non-input signal parameters other than
            // Index itself, so 3 values give Index [1, 2, 3].
            var capacity = CommandParameters13.SignalCommandParameters
                           .Where(cp => cp.Name != IndexParameter && cp.Direction != IParameterDirection.In).Select(signal => signal.Value)
                           .OfType<IList>().Max(list => list.Count);
            CommandParameters13[IndexParameter].Value = Enumerable.Range(1, capacity).ToList();
        }

        public override SimulatorBase GetSimulator()
        {
            return new SimExecCommandSpectroSingleShot(this);
        }

        /// <summary>
        /// Runs after deserialization and can also be called without a context. For an HDioSystat
        /// the pulse group is forced to P1; for any other DIO it keeps its stored value.
        /// </summary>
        [OnDeserialized]
        private void UpdatePulseValues(StreamingContext context = new StreamingContext())
        {
            if (_dio is HDioSystat) PulseGroup = DioGroup.P1;
            else PulseGroup = _pulseGroup;
        }
    }


    /// <summary>
    /// This command executes an Welderen measurement with a certain Welderen start/stop wavelength and
    /// integration time. The measurement does not stop until an Welderen stop/cancel command is
    /// executed. This way, the Welderen measurement can be triggered from external equipment. The 
    /// results can be read by sending Welderen get recorded signal commands/instructions.
    /// </summary>
    [Serializable]
    public class ExecCommandSpectroTriggered : ExecCommandSpectroBase
    {
        private readonly ExecCommandWelderenStart _start;
        private readonly ExecCommandWelderenStop _stop;

        public ExecCommandSpectroTriggered()
        {
            const string viewDataID = "HiddenMathParser";
            Name = LocalizedText = ViewDataID = "ExecCommandSpectroTriggered";

            // Both child commands come from the default factory by name and get the
            // HiddenMathParser view id; the casts throw if the factory returns another type.
            _start = (ExecCommandWelderenStart)DefaultCommandFactory.DefaultFromFactory("ExecCommandWelderenStart");
            _stop = (ExecCommandWelderenStop)DefaultCommandFactory.DefaultFromFactory("ExecCommandWelderenStop");

            _start.ViewDataID = viewDataID;
            _stop.ViewDataID = viewDataID;

            // Each change of this command's serial number is copied to both child commands.
            CommandParameters13[SerialNumberParameter].ValueChanged += OnSerialNumberChanged;
        }

        private void OnSerialNumberChanged(object sender, ValueChangeEventArgs valueChangeEventArgs)
        {
            _start.SerialNumber = SerialNumber;
            _stop.SerialNumber = SerialNumber;
        }

        /// <summary>
        /// Start command for this procedure
        /// </summary>
        public ExecCommandWelderenStart StartCommand
        {
            get { return _start; }
        }

        /// <summary>
        /// Stop command for this procedure
        /// </summary>
        public ExecCommandWelderenStop StopCommand
        {
            get { return _stop; }
        }

        /// <summary>
        /// Create simulator for this procedure
        /// </summary>
        /// <returns></returns>
        public override SimulatorBase GetSimulator()
        {
            return new SimExecCommandSpectroTriggered(this);
        }

        /// <summary>
        /// The constructor does not run on deserialization, so the change handler is attached again
        /// here.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            CommandParameters13[SerialNumberParameter].ValueChanged += OnSerialNumberChanged;
        }
    }

    /// <summary>
    /// This command starts an Welderen measurement
    /// </summary>
    [Serializable]
    public class ExecCommandSpectroStartBase : ExecCommandSpectroBase
    {
        #region Parameters
        /// <summary>
        /// Parameter names; the constructor gives them defaults of 250 nm to 600 nm, 500 ms
        /// integration and 1 average.
        /// </summary>
        public const string StartWaveLengthParameter = "StartWaveLength";
        public const string StopWaveLengthParameter = "StopWaveLength";
        public const string IntegrationTimeParameter = "IntegrationTime";
        public const string NrAveragesParameter = "NrAverages";
        #endregion

        public ExecCommandSpectroStartBase()
        {
            LocalizedText = Name = "ExecCommandSpectroStartBase";

            CommandParameters13.Add(new CommandParameter(
                                        StartWaveLengthParameter,
                                        StartWaveLengthParameter,
                                        new ParameterObject(250.0),
                                        IParameterDirection.In, "nm"));

            CommandParameters13.Add(new CommandParameter(
                                        StopWaveLengthParameter,
                                        StopWaveLengthParameter,
                                        new ParameterObject(600.0),
                                        IParameterDirection.In, "nm"));

            CommandParameters13.Add(new CommandParameter(
                                        IntegrationTimeParameter,
                                        IntegrationTimeParameter,
                                        new ParameterObject(500.0),
                                        IParameterDirection.In, "ms"));

            CommandParameters13.Add(new CommandParameter(
                                        NrAveragesParameter,
                                        NrAveragesParameter,
                                        new ParameterObject(1), IParameterDirection.In, ParameterType.None));

            CommandParameters13.SetParent(this);
        }

        #region Properties

        /// <summary>
        /// Start wavelength for measurement
        /// </summary>
        public double StartWaveLength
        {
            // Each property reads and writes its parameter rather than a field, so a value set by
            // linking in CommandParameters13 is what ExecCommandSpectroSingleShot uses when it
            // starts.
            get { return CommandParameters13[StartWaveLengthParameter].ValueAsDouble; }
            set { CommandParameters13[StartWaveLengthParameter].Value = value; }
        }

        /// <summary>
        /// End wavelength for measurement
        /// </summary>
        public double StopWaveLength
        {
            get { return CommandParameters13[StopWaveLengthParameter].ValueAsDouble; }
            set { CommandParameters13[StopWaveLengthParameter].Value = value; }
        }

        /// <summary>
        /// Integration time (in milliseconds)
        /// </summary>
        public double IntegrationTime
        {
            get { return CommandParameters13[IntegrationTimeParameter].ValueAsDouble; }
            set { CommandParameters13[IntegrationTimeParameter].Value = value; }
        }

        /// <summary>
        /// Number of averages for a spectrum
        /// </summary>
        public int NrAverages
        {
            get { return CommandParameters13[NrAveragesParameter].ValueAsInt; }
            set { CommandParameters13[NrAveragesParameter].Value = value; }
        }

        #endregion

    }
}
