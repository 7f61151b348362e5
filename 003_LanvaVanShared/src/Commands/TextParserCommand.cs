/*
 * Builds an output string from a format text whose placeholders become extra input parameters of
 * this command. Whenever Format changes, TextParserCommand_ValueChanged matches _params to the
 * names StringParser.Formatters finds in the new text. It keeps existing parameters with their
 * values, drops stale ones and adds empty string inputs for new names. OnStart collects those
 * values in the order Formatters returns the names and passes them to string.Format to fill Value.
 */
using System;
using System.Collections.Generic;

using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;
using SR = LanvaVan.Shared.Properties.Resources;
using Symbols = LanvaVan.Utils.Symbols;

namespace LanvaVan.Shared.Commands
{
    [Serializable]
    public class TextParserCommand : ExecCommandBase
    {
        public class ParameterNames
        {
            public const string Format = "Format";

            public const string Value = "Value";
        }

        /// <summary>
        /// Holds only the placeholder parameters, apart from the fixed Format and Value entries, so
        /// the change handler knows which entries of CommandParameters13 it manages.
        /// </summary>
        private readonly List<ICommandParameter> _params = new List<ICommandParameter>();

        public IEnumerable<ICommandParameter> Params
        {
            get { return _params.AsReadOnly(); }
        }

        public string Format
        {
            get { return CommandParameters13[ParameterNames.Format].ValueAsString; }
            set { CommandParameters13[ParameterNames.Format].Value = value; }
        }
        protected string Value
        {
            get { return CommandParameters13[ParameterNames.Value].ValueAsString; }
            private set { CommandParameters13[ParameterNames.Value].Value = value; }
        }

        public TextParserCommand()
        {
            Name = "TextParserCommand";
            LocalizedText = "TextParserCommand";

            CommandParameters13.Add(new CommandParameter(ParameterNames.Format,
                ParameterNames.Format, new ParameterObject<string>(string.Empty),
                IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.Value, "",
                new ParameterObject<string>(string.Empty),
                IParameterDirection.Out));

            // From here on, every change to Format rebuilds the placeholder parameters.
            // OnDeserialize repeats this subscription because deserialization does not run the
            // constructor.
            CommandParameters13[ParameterNames.Format].ValueChanged += TextParserCommand_ValueChanged;
            CommandParameters13.SetParent(this);
        }

        #region CommandBase overrides

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Output; }
        }

        #endregion CommandBase overrides

        #region Implementation of ExecCommandBase

        protected override void OnStart(object[] args)
        {
            base.OnStart(args);
            var values = new List<object>();
            foreach (var s in StringParser.Formatters(Format))
            {
                // Each name must match a parameter in CommandParameters13. Values fill the array
                // in the order returned: for names A then B, A's value is argument 0 and B's is
                // argument 1.
                values.Add(CommandParameters13[s].Value);
            }
            Value = string.Format(Format, values.ToArray());
        }

        #endregion Implementation of ExecCommandBase

        private void TextParserCommand_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            var parameterNames = StringParser.Formatters(e.Value as string);
            var removes = new List<ICommandParameter>();
            foreach (var param in _params)
            {
                CommandParameters13.Remove(param);
                // Every old placeholder is taken out of CommandParameters13 here and re-added at
                // the end, so kept and new ones end up in _params order.
                if (!parameterNames.Contains(param.Name))
                {
                    removes.Add(param);
                }
                else
                {
                    // Striking a kept name leaves only new names for the creation loop below.
                    parameterNames.Remove(param.Name);
                }
            }
            foreach (var remove in removes)
            {
                _params.Remove(remove);
            }
            foreach (var parameterName in parameterNames)
            {
                _params.Add(new CommandParameter(this, parameterName, "",
                    new ParameterObject(string.Empty),
                    IParameterDirection.In, string.Empty, ParameterType.String));
            }
            foreach (var param in _params)
            {
                CommandParameters13.Add(param);
            }
        }

        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialize(System.Runtime.Serialization.StreamingContext context)
        {
            CommandParameters13[ParameterNames.Format].ValueChanged += TextParserCommand_ValueChanged;
        }
    }
}
