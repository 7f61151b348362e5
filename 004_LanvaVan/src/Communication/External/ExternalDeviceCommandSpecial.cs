/*
 * Sequencer step that runs a named special on an external device. The Input template is filled
 * from placeholder parameters and checked by the device's validator before it is passed to the
 * special, and the reply is scanned with the Response template into placeholder parameters.
 * Placeholders live in a private list that is rebuilt whenever Input or Response changes, and each
 * one's direction depends on which template uses it. A rejected input becomes an error entry in
 * ResultInfo. On deserialization, stored DOSE, TOEND and PREPARE steps with certain Input texts
 * get a rewritten Input and preset placeholder values.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using LanvaVan.Utils;
using LanvaVan.Utils.General;
using LanvaVan.Properties;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public class ExternalDeviceCommandSpecial : FHHold, ISimulatable, IResultInfoSupport
    {
        /// <summary>
        /// Holds only the placeholder parameters; the four fixed parameters are never in it, so it
        /// tells the handler which entries of CommandParameters13 it may remove and rebuild.
        /// </summary>
        private readonly List<ICommandParameter> _params = new List<ICommandParameter>();
        private List<ICommandParameter> Params { get { return _params; } }

        #region Constructor

        public ExternalDeviceCommandSpecial()
        {
            ResultInfo = new List<ResultInfo>();
            
            Name = "ExternalDeviceCommandSpecial";
            LocalizedText = "ExternalDeviceCommandSpecial";

            CommandParameters13.Add(new CommandParameter(
                ParameterNames.DeviceName,
                ParameterNames.DeviceName,
                new ParameterObject<string>(string.Empty), 
                IParameterDirection.In));

            CommandParameters13.Add(new CommandParameter(
                ParameterNames.Special, 
                ParameterNames.Special,
                new ParameterObject<string>(string.Empty),
                IParameterDirection.In));

            CommandParameters13.Add(new CommandParameter(
                ParameterNames.Input,
                string.Empty,
                new ParameterObject<string>(string.Empty), 
                IParameterDirection.In));
            
            // Response is itself an input setting; the placeholders found in it become the
            // outputs.
            CommandParameters13.Add(new CommandParameter(
                ParameterNames.Response,
                string.Empty,
                new ParameterObject<string>(string.Empty), 
                IParameterDirection.In));

            CommandParameters13[ParameterNames.Input].ValueChanged += ExternalDeviceCommandSpecial_ValueChanged;
            CommandParameters13[ParameterNames.Response].ValueChanged += ExternalDeviceCommandSpecial_ValueChanged;

            CommandParameters13.SetParent(this);
        }

        #endregion

        #region ParameterNames
        public class ParameterNames
        {
            public const string DeviceName = "DeviceName";
            public const string Special = "Special";
            public const string Input = "Input";
            public const string Response = "Response";
        }
        #endregion

        /// <summary>
        /// Ignores the event value and reads both templates again. Each kept parameter is taken out
        /// of CommandParameters13, then gets InOut if both templates use it, In or Out if one does,
        /// and is dropped if neither does. Matched names are struck from the working lists, so
        /// whatever remains is new. E.g. Input "{0};{1}" with Response "{1}" gives "{0}" In and
        /// "{1}" InOut, and existing parameters keep their values.
        /// </summary>
        private void ExternalDeviceCommandSpecial_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            List<string> inputs = StringParser.Formatters(Input);
            List<string> responses = StringParser.Formatters(Response);

            List<ICommandParameter> remv = new List<ICommandParameter>();
            foreach (var p in Params)
            {
                CommandParameters13.Remove(p);
                if (!inputs.Contains(p.Name) && !responses.Contains(p.Name))
                {
                    remv.Add(p);
                }
                if (inputs.Contains(p.Name) && responses.Contains(p.Name))
                {
                    p.Direction = IParameterDirection.InOut;
                    inputs.Remove(p.Name);
                    responses.Remove(p.Name);
                }
                else if (inputs.Contains(p.Name))
                {
                    p.Direction = IParameterDirection.In;
                    inputs.Remove(p.Name);
                }
                else if (responses.Contains(p.Name))
                {
                    p.Direction = IParameterDirection.Out;
                    responses.Remove(p.Name);
                }
            }
            // Dropped parameters are removed after the loop, because removing from Params while
            // iterating it would make the enumerator throw.
            foreach (var p in remv)
            {
                Params.Remove(p);
            }

            IParameterDirection dir = IParameterDirection.In;
            // New names from Input become In, or InOut when Response also uses them; that name is
            // then taken off responses so it is not added twice.
            foreach (var p in inputs)
            {
                dir = IParameterDirection.In;
                if (responses.Contains(p))
                {
                    dir = IParameterDirection.InOut;
                    responses.Remove(p);
                }
                Params.Add(
                    new CommandParameter(this, p, p, new ParameterObject(string.Empty), dir, string.Empty, ParameterType.None));
            }

            dir = IParameterDirection.Out;
            // What is left in responses is used only by Response, so these are outputs.
            foreach (var p in responses)
            {
                Params.Add(
                    new CommandParameter(this, p, p, new ParameterObject(string.Empty), dir, string.Empty, ParameterType.None));
            }

            foreach (var p in Params)
            {
                CommandParameters13.Add(p);
            }
        }

        [Editor(typeof(ExternalDeviceCommandSpecialHelper), typeof(UITypeEditor))]
        public string DeviceName
        {
            get { return (string)CommandParameters13[ParameterNames.DeviceName].Value; }
        }

        public String Special
        {
            get { return (string)CommandParameters13[ParameterNames.Special].Value; }
        }

        public String Input
        {
            get { return (string)CommandParameters13[ParameterNames.Input].Value; }
        }

        protected String Response
        {
            get { return (string)CommandParameters13[ParameterNames.Response].Value; }
        }

        /// <summary>
        /// Runs after deserialization, where the constructor did not run, so ResultInfo and both
        /// handlers are set up again here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            ResultInfo = new List<ResultInfo>();
            CommandParameters13[ParameterNames.Input].ValueChanged += ExternalDeviceCommandSpecial_ValueChanged;
            CommandParameters13[ParameterNames.Response].ValueChanged += ExternalDeviceCommandSpecial_ValueChanged;
            // A stored DOSE step with Input "{0}" is given a second placeholder, and the direct
            // handler call rebuilds Params so "{1}" exists before it is assigned 2.
            if ((CommandParameters13[ParameterNames.Special].ValueAsString != null && CommandParameters13[ParameterNames.Special].ValueAsString.Equals("DOSE")) &&
                (CommandParameters13[ParameterNames.Input].ValueAsString != null && CommandParameters13[ParameterNames.Input].ValueAsString.Equals("{0}")))
            {
                CommandParameters13[ParameterNames.Input].Value = "{0};{1}";
                ExternalDeviceCommandSpecial_ValueChanged(this, new ValueChangeEventArgs("{0};{1}"));
                CommandParameters13["{1}"].Value = 2;
            }
            // Same pattern for TOEND and, below, PREPARE with an empty Input: Input becomes "{0}",
            // and "{0}" is set to 2 for TOEND and 1 for PREPARE.
            if ((CommandParameters13[ParameterNames.Special].ValueAsString != null && CommandParameters13[ParameterNames.Special].ValueAsString.Equals("TOEND")) &&
                (CommandParameters13[ParameterNames.Input].ValueAsString != null && CommandParameters13[ParameterNames.Input].ValueAsString.Equals("")))
            {
                CommandParameters13[ParameterNames.Input].Value = "{0}";
                ExternalDeviceCommandSpecial_ValueChanged(this, new ValueChangeEventArgs("{0}"));
                CommandParameters13["{0}"].Value = 2;
            }
            if ((CommandParameters13[ParameterNames.Special].ValueAsString != null && CommandParameters13[ParameterNames.Special].ValueAsString.Equals("PREPARE")) &&
                (CommandParameters13[ParameterNames.Input].ValueAsString != null && CommandParameters13[ParameterNames.Input].ValueAsString.Equals("")))
            {
                CommandParameters13[ParameterNames.Input].Value = "{0}";
                ExternalDeviceCommandSpecial_ValueChanged(this, new ValueChangeEventArgs("{0}"));
                CommandParameters13["{0}"].Value = 1;
            }
        }

        /// <summary>
        /// Input values are collected in placeholder order and formatted twice, once for the
        /// validator and once for the special, e.g. Input "{0};{1}" with values 5 and 2 gives "5;2"
        /// to both.
        /// </summary>
        public override void ActOnCommandInHold2()
        {
            IExternalDevice dev = ExternalDeviceRepository.Find(DeviceName);
            if (dev != null)
            {
                var placeholders = StringParser.Formatters(Input);

                List<object> par = new List<object>();
                foreach (string s in StringParser.Formatters(Input))
                {
                    par.Add(CommandParameters13[s].Value);
                }

                // Loops until the step is finished, or until the device reports ready while the
                // step is not paused, so a pause holds the step here.
                do
                {
                } while (!(CommandState.IsFinished() || (CommandState != CommandState.Paused && dev.IsReady)));

                // If the step was finished while waiting, nothing is sent to the device.
                if (!CommandState.IsFinished())
                {
                    string msg = dev.ValidateSpecial(Special, string.Format(Input, par.ToArray()));
                    // An empty message means the input passed, which includes specials that have
                    // no validator.
                    if (string.IsNullOrEmpty(msg))
                    {
                        string reply = dev.Special(Special, string.Format(Input, par.ToArray()));

                        // The reply is scanned with the Response template, and the n-th value is
                        // written to the n-th Response placeholder.
                        placeholders = StringParser.Formatters(Response);
                        var values = StringParser.Scanf(reply, Response);
                        for (int n = 0; n < values.Count; n++)
                        {
                            CommandParameters13[placeholders[n]].Value = values[n];
                        }
                        // Waits again until the step is finished, or the device is ready while not
                        // paused; a device with ParallelOperation set ends the wait at once, so
                        // Done follows while it still works.
                        do
                        {
                            if (CommandState.IsFinished() || (CommandState != CommandState.Paused && dev.IsReady))
                            {
                                break;
                            }
                            if (dev.ParallelOperation)
                            {
                                break;
                            }
                        } while (true);
                    }
                    else
                    {
                        // The validator's text becomes an error-level entry naming this step, and
                        // the special is not called.
                        ResultInfo.Add(new ResultInfo(Utils.Sequencer.ResultInfo.ResultLevel.Error, msg, this));
                    }
                }
            }
            // Done runs on every path, including an unknown device name, which reports nothing.
            Done();
        }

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

        public SimulatorBase GetSimulator()
        {
            return new ExternalSpecialSimulator(this);
        }

        /// <summary>
        /// Recreated in the constructor and after deserialization, so each loaded step starts with
        /// an empty list.
        /// </summary>
        public List<ResultInfo> ResultInfo { get; set; }
    }
}
