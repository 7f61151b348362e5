/*
 * Abstract sequencer step that works on a device found by name in ExternalDeviceRepository;
 * subclasses decide in Action what to do with it. The Command parameter is a format template, and
 * each placeholder in it gets a matching dynamic parameter whose direction comes from the
 * subclass. Editing Command rebuilds those parameters through a ValueChanged handler, which has to
 * be attached again after deserialization.
 */
using System;
using System.Runtime.Serialization;
using LanvaVan.Utils;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public abstract class ExternalDeviceCommand : FHHold, IDeserializationCallback, ISimulatable
    {
        #region ParameterNames
        public class ParameterNames
        {
            public const string DeviceName = "DeviceName";
            public const string Command = "Command";
        }
        #endregion

        #region Constructor

        public ExternalDeviceCommand()
            : base()
        {
            Name = "ExternalDeviceCommand";
            LocalizedText = "ExternalDeviceCommand";

            CommandParameters13.Add(new CommandParameter(
                ParameterNames.DeviceName,
                ParameterNames.DeviceName,
                new ParameterObject<string>(string.Empty), 
                IParameterDirection.In));

            CommandParameters13.Add(new CommandParameter(
                ParameterNames.Command, 
                string.Empty,
                new ParameterObject<string>(string.Empty), 
                IParameterDirection.In));

            CommandParameters13[ParameterNames.Command].ValueChanged += ExternalDeviceCommand_ValueChanged;

            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Takes all dynamic parameters off this command and keeps those whose name still appears
        /// among the template's placeholders, so their values survive the edit. It then creates
        /// empty ones for new placeholders and puts the set back, and a placeholder dropped from
        /// the template loses its parameter.
        /// </summary>
        private void ExternalDeviceCommand_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            var placeholders = StringParser.Formatters(e.Value as string);

            CommandParameters13 param = CommandParameters13.RemoveDynamic(this);

            CommandParameters13 dynamicParameters = new CommandParameters13();

            foreach (CommandParameter p in param)
            {
                if (placeholders.Contains(p.Name))
                {
                    dynamicParameters.Add(p);
                }
            }

            foreach (var placeholder in placeholders)
            {
                if (!dynamicParameters.Contains(placeholder))
                {
                    // New placeholders start with an empty value, the direction the subclass
                    // reports and the Dynamic parameter type.
                    dynamicParameters.Add(new CommandParameter(this, placeholder, placeholder, new ParameterObject(string.Empty), Direction, string.Empty, ParameterType.Dynamic));                    
                }
            }

            CommandParameters13.AddDynamic(this, dynamicParameters);
        }

        #endregion


        protected abstract IParameterDirection Direction { get; }

        public string DeviceName
        {
            get { return (string)CommandParameters13[ParameterNames.DeviceName].Value; }
        }

        protected String Command
        {
            get { return (string)CommandParameters13[ParameterNames.Command].Value; }
        }

        protected abstract void Action(IExternalDevice device);

        /// <summary>
        /// An unknown device name skips Action without an error, but Done is still called so the
        /// step completes.
        /// </summary>
        public override void ActOnCommandInHold2()
        {
            IExternalDevice dev = ExternalDeviceRepository.Find(DeviceName);
            if (dev != null)
            {
                Action(dev);
            }
            Done();
        }

        /// <summary>
        /// The device found by name gets its own Abort before the base step abort runs.
        /// </summary>
        public override void OnAbort()
        {
            IExternalDevice dev = ExternalDeviceRepository.Find(DeviceName);
            if (dev != null)
            {
                dev.Abort();
            }
            base.OnAbort();
        }

        public override bool AlwaysNeedsEmbeddedObject
        {
            get { return false; }
        }



        /// <summary>
        /// Deserialization does not run the constructor, so the handler is attached here again;
        /// without it, later edits of Command would not rebuild the parameters.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            CommandParameters13[ParameterNames.Command].ValueChanged += ExternalDeviceCommand_ValueChanged;
        }

        public SimulatorBase GetSimulator()
        {
            return new ExternalCommandSimulator(this);
        }
    }
}
