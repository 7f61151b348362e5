/*
 * Saves a chosen command tree as a standalone file, and exposes one shared database of "*.noi"
 * command files. SaveCommand asks the user for a name, remarks and path, then clones the command.
 * It strips the clone with StripCommand so the clone no longer depends on commands outside itself,
 * and writes it with its remarks as a binary-serialized CommandDescription. Loading, reloading and
 * watching the folder come from CommandManager and LocationManager.
 */
namespace LanvaVan.Shared.Database
{
    using System.Windows.Forms;
    using System.Collections.Generic;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Collections;
    using LanvaVan.Utils.Sequencer;

    public sealed class CommandDatabase : CommandManager
    {
        /// <summary>
        /// Built when the type is first used. Its Location stays unset until it is assigned, and
        /// that assignment loads the collection.
        /// </summary>
        private static readonly CommandDatabase _instance = new CommandDatabase("*.noi");

        public CommandDatabase(string filter)
            : base(filter)
        {
        }

        public static CommandDatabase Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Walks the clone depth-first, resetting each node and recursing into child commands
        /// before fixing its own parameters. The commands list holds every command of the saved
        /// tree, so a parameter counts as local only when its Parent is in that list.
        /// </summary>
        private void StripCommand(IExecCommand strip, IList<ICommand> commands)
        {
            if (strip == null)
            {
                return;
            }

            strip.Reset();

            if (strip.Commands != null)
            {
                foreach (IExecCommand command in strip.Commands)
                {
                    this.StripCommand(command, commands);
                }
            }

            if (strip.CommandParameters13 != null)
            {
                //--- remove local command paramters
                List<ICommandParameter> removable = new List<ICommandParameter>();
                // Parameters to drop are collected first and removed afterwards, because the list
                // cannot be changed while it is enumerated.
                foreach (var parameter in strip.CommandParameters13)
                {
                    if (parameter.Parent == null || !commands.Contains(parameter.Parent))
                    {
                        removable.Add(parameter);
                    }
                }
                foreach (var parameter in removable)
                {
                    strip.CommandParameters13.Remove(parameter);
                }

                //--- make DataProviders external dependent
                List<ICommandParameter> external = new List<ICommandParameter>();
                // A parameter is gathered when any data provider it draws on belongs to a command
                // outside the saved tree. A referencing parameter is gathered when it belongs to
                // such a command. Duplicates are skipped, and each gathered parameter is unlinked
                // once at the end.
                foreach (var parameter in strip.CommandParameters13)
                {
                    foreach (var provider in CommandModel.FindAllDataProviderCommandParameters(CommandModel.FindRootOfCommandModel(strip), parameter))
                    {
                        if (provider.Parent == null || !commands.Contains(provider.Parent))
                        {
                            if (!external.Contains(parameter))
                            {
                                external.Add(parameter);
                            }
                        }
                    }
                    //--- make referenced CommandParameters external dependent
                    foreach (var reference in CommandModel.FindAllReferencingCommandParameters(CommandModel.FindRootOfCommandModel(strip), parameter))
                    {
                        if (reference.Parent == null || !commands.Contains(reference.Parent))
                        {
                            if (!external.Contains(reference))
                            {
                                external.Add(reference);
                            }
                        }
                    }
                }

                foreach (var parameter in external)
                {
                    parameter.UnLink();
                }
            }
        }

        public void SaveCommand(IExecCommand command)
        {
            if (command == null)
            {
                return;
            }

            FormSaveCommand saveCommand = new FormSaveCommand();
            saveCommand.CommandName = command.Text;

            // Only OK writes a file; cancelling leaves everything as it was.
            if (saveCommand.ShowDialog() == DialogResult.OK)
            {
                // Everything below works on the result of Clone, not on the command passed in.
                IExecCommand strip = ExecCommandBase.Clone(command);
                StripCommand(strip, CommandModel.CollectCommands<ICommand>(strip, null, null));
                strip.Text = saveCommand.CommandName;
                // The parent is cleared after stripping, so the saved root has no parent when it
                // is serialized.
                strip.Parent = null;

                CommandDescription value = new CommandDescription(strip, saveCommand.Remarks);
                SerializeHelper.SerializeBinaryformat(saveCommand.CommandPath, value);
            }
        }
    }
}
