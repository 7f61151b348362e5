using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// The parameters of a command, listed by display text (Names) or internal name (IdNames).
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class CommandParameterList : SdkList<CommandParameter>, ICommandParameterList
    {
        public CommandParameterList(IExecCommand command)
        {
            this._command = command;
        }

        private IExecCommand _command;

        public IExecCommand Command
        {
            get { return _command; }
        }

        /// <summary>
        /// Rebuilt from the command's parameters on every call.
        /// </summary>
        public override string[] Names
        {
            get
            {
                var names = new List<string>();
                foreach (ICommandParameter cp in this._command.CommandParameters13)
                {
                    if (this.Match(cp))
                        names.Add(cp.Text);
                }
                return names.ToArray();
            }
        }

        public override string[] IdNames
        {
            get
            {
                var names = new List<string>();
                foreach (ICommandParameter cp in this._command.CommandParameters13)
                {
                    if (this.Match(cp))
                        names.Add(cp.Name);
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// Matches the display text or the internal name among the listed parameters; the first
        /// hit wins. A name that matches none throws ApplicationException.
        /// </summary>
        public override CommandParameter this[string name]
        {
            get
            {
                foreach (ICommandParameter cp in this._command.CommandParameters13)
                {
                    if (this.Match(cp) && (cp.Text == name || cp.Name == name))
                        return cp as CommandParameter;
                }
                throw new ApplicationException(string.Format("Parameter with name {0}, not found", name));
            }
        }

        /// <summary>
        /// Derived lists override this to restrict which parameters are listed.
        /// </summary>
        protected virtual bool Match(ICommandParameter commandParameter)
        {
            return true;
        }
    }

    /// <summary>
    /// The signal parameters of a command (ParameterType.Signal), e.g. the measured channels.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class CommandParameterSignalList : CommandParameterList
    {
        public CommandParameterSignalList(IExecCommand command)
            : base(command)
        {
        }

        protected override bool Match(ICommandParameter commandParameter)
        {
            return (commandParameter.ParameterType & ParameterType.Signal) == ParameterType.Signal;
        }
    }
}
