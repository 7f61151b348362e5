/*
 * Event data for a command state change, which stores the old and new states in the base class and
 * exposes its Value as CommandState.
 */
namespace LanvaVan.Utils.Sequencer
{
    public class CommandStateEventArgs : ValueChangeEventArgs<CommandState>
    {
        public CommandStateEventArgs(CommandState oldCommandState, CommandState newCommandState)
            : base(oldCommandState, newCommandState)
        {

        }
        public CommandState CommandState
        {
            get { return base.Value; }
        }

    }
}
