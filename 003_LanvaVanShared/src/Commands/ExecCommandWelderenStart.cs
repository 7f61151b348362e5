/*
 * Starts a measurement on a Welderen device, picked by the inherited SerialNumber. It can first
 * push six hardware settings to that device. The constructor registers those settings as input
 * parameters with defaults and units, and the typed properties read and write them by the keys in
 * ParameterNames. OnStart runs the base start, finds the device and copies the settings with
 * narrowing casts, but only when OverrideHardwareSetup is set. It then starts the measurement with
 * the inherited wavelength range, integration time and averaging count. GetSimulator supplies a
 * simulator so the command can also run in simulation.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using LanvaVan.Shared;
using LanvaVan.Shared.Commands.Editors;
using LanvaVan.Shared.Commands.Simulators;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

using RalraLio.Welderen;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// The Editor attribute makes ExecCommandWelderenStartEditor the UITypeEditor for this command.
    /// </summary>
    [Serializable]
    [Editor(typeof(ExecCommandWelderenStartEditor), typeof(UITypeEditor))]
    public class ExecCommandWelderenStart : ExecCommandSpectroStartBase, ISimulatable
    {
        public ExecCommandWelderenStart()
        {
            LocalizedText = Name = "ExecCommandWelderenStart";
            #region Add parameters with ranges
            // IntegrationDelay is seeded with a double, 0.0, and is read back through
            // ValueAsDouble. The other numeric parameters are seeded with int 0 and read with
            // ValueAsInt.
            CommandParameters13.Add(new CommandParameter("IntegrationDelay", "IntegrationDelay", new ParameterObject(0.0), IParameterDirection.In, "ms"));
            CommandParameters13.Add(new CommandParameter("DarkCorrectionEnable", "DarkCorrectionEnable", new ParameterObject(0), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter("DarkCorrectionForgetPercentage", "DarkCorrectionForgetPercentage", new ParameterObject(0), IParameterDirection.In, "%"));
            CommandParameters13.Add(new CommandParameter("SmoothingSmoothModel", "SmoothingSmoothModel", new ParameterObject(0), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter("SmoothingSmoothPix", "SmoothingSmoothPix", new ParameterObject(0), IParameterDirection.In, "ms"));
            // UseHighResAdc is the one parameter that defaults to true.
            CommandParameters13.Add(new CommandParameter("UseHighResAdc", "UseHighResAdc", new ParameterObject(true), IParameterDirection.In));
            #endregion
            CommandParameters13.SetParent(this);
        }

        public class ParameterNames
        {
            public const string IntegrationDelay = "IntegrationDelay";
            public const string DarkCorrectionEnable = "DarkCorrectionEnable";
            public const string DarkCorrectionForgetPercentage = "DarkCorrectionForgetPercentage";
            public const string SmoothingSmoothModel = "SmoothingSmoothModel";
            public const string SmoothingSmoothPix = "SmoothingSmoothPix";
            public const string UseHighResAdc = "UseHighResAdc";
        }

        #region Properties

        public double IntegrationDelay
        {
            get
            {
                return CommandParameters13[ParameterNames.IntegrationDelay].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.IntegrationDelay].Value = value;
            }
        }
        public int DarkCorrectionEnable
        {
            get
            {
                return CommandParameters13[ParameterNames.DarkCorrectionEnable].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.DarkCorrectionEnable].Value = value;
            }
        }
        public int DarkCorrectionForgetPercentage
        {
            get
            {
                return CommandParameters13[ParameterNames.DarkCorrectionForgetPercentage].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.DarkCorrectionForgetPercentage].Value = value;
            }
        }
        public int SmoothingSmoothModel
        {
            get
            {
                return CommandParameters13[ParameterNames.SmoothingSmoothModel].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.SmoothingSmoothModel].Value = value;
            }
        }
        public int SmoothingSmoothPix
        {
            get
            {
                return CommandParameters13[ParameterNames.SmoothingSmoothPix].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.SmoothingSmoothPix].Value = value;
            }
        }

        public bool UseHighResAdc
        {
            get
            {
                return CommandParameters13[ParameterNames.UseHighResAdc].ValueAsBoolean;
            }
            set
            {
                CommandParameters13[ParameterNames.UseHighResAdc].Value = value;
            }
        }

        /// <summary>
        /// OverrideHardwareSetup is a plain auto-property, not an entry in CommandParameters13, so
        /// it is not part of the parameter list. It defaults to false, which leaves the device
        /// settings untouched.
        /// </summary>
        public bool OverrideHardwareSetup { get; set; }

        #endregion

        #region IExecCommand methods

        protected override void OnStart(object[] args)
        {
            // The base start runs before the device lookup and the measurement start.
            base.OnStart(args);
            // The device is found by the SerialNumber inherited from the base class.
            WelderenDevice device = WelderenDevices.Instance.GetWelderenDeviceFromName(SerialNumber);
            if(OverrideHardwareSetup)
            {
                // The double delay is narrowed to float and may lose precision.
                device.IntegrationDelay = (float)IntegrationDelay;
                // In C#'s default unchecked context, these byte casts keep only the low 8 bits. A
                // DarkCorrectionForgetPercentage of 300 reaches the device as 44 (300 - 256).
                device.DarkCorrectionEnable = (byte)DarkCorrectionEnable;
                device.DarkCorrectionForgetPercentage = (byte)DarkCorrectionForgetPercentage;
                device.SmoothingSmoothModel = (byte)SmoothingSmoothModel;
                // The UInt16 cast keeps the low 16 bits, so 70000 becomes 4464 (70000 - 65536).
                device.SmoothingSmoothPix = (UInt16)SmoothingSmoothPix;
                device.UseHighResAdc = UseHighResAdc;
            }            
            // IntegrationTime is narrowed to float and NrAverages is cast to uint, so a negative
            // count such as -1 becomes 4294967295. The last argument is always the byte value 1.
            device.StartMeasurement(StartWaveLength, StopWaveLength, (float)IntegrationTime, (uint)NrAverages, (byte)1);
        }

        #endregion
        #region ISimulatable

        /// <summary>
        /// Each call returns a new SimExecCommandWelderenStart bound to this command instance.
        /// </summary>
        public override SimulatorBase GetSimulator()
        {
            return new SimExecCommandWelderenStart(this);
        }

        #endregion
    }
}
