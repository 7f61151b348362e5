/*
 * Loads command files for a LocationManager. Each file is deserialized, accepted either as a bare
 * ICommand or as a CommandDescription, and named after the file.
 */
namespace LanvaVan.Shared.Database
{
    using System.IO;
    using System.Reflection;
    using LanvaVan.Utils;
    using LanvaVan.Utils.ComponentModel;
    using LanvaVan.Utils.Sequencer;

    public abstract class CommandManager : LocationManager<CommandDescription>
    {
        public CommandManager(string filter)
            : base(filter)
        {
        }

        protected override CommandDescription Load(string fullPath)
        {
            object result = null;
            try
            {
                // Any deserialization failure is traced and yields null, which LocationManager
                // treats as no entry for the file.
                result = SerializeHelper.Deserialize<object>(fullPath, new UpgradeSerializationBinder(Assembly.GetExecutingAssembly(), null));
            }
            catch
            {
                EcoTrace.TraceError("Error loading command from file '{0}'", fullPath, "Load");
                return null;
            }

            ICommand command = result as ICommand;
            if (command != null)
            {
                // Example: a file "...\Move.noi" names the command "Move". A bare command is
                // wrapped in a new CommandDescription.
                command.Name = Path.GetFileNameWithoutExtension(fullPath);
                return new CommandDescription(command);
            }
            var value = result as CommandDescription;
            if (value != null)
            {
                value.Command.Name = Path.GetFileNameWithoutExtension(fullPath);
                return value;
            }
            return null;
        }

        /// <summary>
        /// Ignores the stored value and reads the file again.
        /// </summary>
        protected override CommandDescription Reload(CommandDescription value, string fullPath)
        {
            return Load(fullPath);
        }

        protected override void Rename(CommandDescription value, string newPath)
        {
            // Only the command name follows the new file name; the stored description object stays
            // the same.
            value.Command.Name = Path.GetFileNameWithoutExtension(newPath);
        }
    }
}
