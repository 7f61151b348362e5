using System.Runtime.InteropServices;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Wraps one command of a procedure. The parameter and signal lists read the command's live
    /// parameters, so edits made through them change the procedure.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Command : EcoObjectBase<IExecCommand>, ICommand
    {
        public Command(IExecCommand command_eco)
            : base(command_eco)
        {
        }

        private CommandParameterList _commandParameters;
        public CommandParameterList CommandParameters
        {
            get
            {
                if (_commandParameters == null)
                    _commandParameters = new CommandParameterList(EcoObject);
                return _commandParameters;
            }
        }

        private CommandParameterSignalList _signals;
        public CommandParameterSignalList Signals
        {
            get
            {
                if (_signals == null)
                    _signals = new CommandParameterSignalList(EcoObject);
                return _signals;
            }
        }
    }
}
