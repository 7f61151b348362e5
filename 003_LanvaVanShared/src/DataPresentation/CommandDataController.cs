using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Overall.Settings;
using LanvaVan.Graphics.Settings;


namespace LanvaVan.Shared.DataPresentation
{
    /// <summary>
    /// Static helper that turns command sequences into a CommandData tree, looks up nodes and names
    /// in it, and merges settings tables along the path to the root.
    /// </summary>
    public class CommandDataController
    {
        /// <summary>
        /// user cann't create CommandDataController object
        /// </summary>
        private CommandDataController()
        {
        }

        /// <summary>
        /// interploate commanddata out of extended sequence, list or extended list command
        /// </summary>
        /// <param name="command">a extended sequence or a normal list with commands</param>
        /// <param name="parent">CommandData object the converted command belongs to</param>
        /// <returns>CommandData, a command data tree with the commands</returns>
        public static CommandData BuildCommandData(ICommand command, CommandData parent)
        {
            if (command == null)
                return null;
            CommandData data = CreateCommandData(command);
            // Commands that produce no node (for example repeat commands) pass their children
            // straight through to parent, so the tree skips that level.
            if (data == null)
                data = parent;

            // inputX / InputY.InputZ
            CommandData repositionedData = RepositionCommandData(command, parent);
            if (repositionedData != null)
            {
                // The command's own node goes under the data provider's node instead of under
                // parent, and null is returned so the caller adds nothing at the current position.
                // Children of this command are not walked in this case.
                repositionedData.CommandDataCollection.Add(data);
                return null;
            }

            foreach (ICommand cmd in command.Commands)
            {
                // The recursive call returns null when a child was repositioned or flattened into
                // this node, so such null results are not added here.
                CommandData child = BuildCommandData(cmd, data);
                if (child != null)
                    data.CommandDataCollection.Add(child);
            }

            // A flattened command must not be returned, or the caller would add parent to its own
            // collection a second time.
            if (data == parent)
                return null;

            return data;
        }

        private static CommandData RepositionCommandData(ICommand command, CommandData parent)
        {
            // Only commands whose signal parameters include InputX, InputY or InputZ are
            // candidates for repositioning; all other commands stay where they are in the tree.
            ICommandParameter commandParameter = command.CommandParameters13.FindSignal(new string[] { "InputX", "InputY", "InputZ" });
            // InputX, InputY or InputZ found:
            if (commandParameter != null)
            {
                var result = CommandModel.FindAllDataProviderCommandParameters(command as IExecCommand, commandParameter);
                // Without a data provider for the input signal there is nowhere to move the node,
                // so it stays under its structural parent.
                if (result == null || result.Count == 0)
                    return null;

                IList<ICommand> commands = CommandModel.FindAllCommandsContainingParameter(command, commandParameter);
                if (commands != null)
                {
                    foreach(ICommand cmd in commands)
                    { 
                        // The search starts from the tree root because the providing command may
                        // sit in any branch, not just among the ancestors. The first command that
                        // already has a node wins, so providers must be built before the commands
                        // that consume them.
                        CommandData data = FindCommandData(cmd, GetCommandDataRoot(parent));
                        if (data != null)
                            return data;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// creates the command data element of the command
        /// </summary>
        /// <returns></returns>
        private static CommandData CreateCommandData(ICommand command)
        {
            if (command == null)
                return null;

            CommandData data = null;
            // The order of these type tests matters: a command matching several branches gets the
            // first one, and repeat commands must be tested before sequences to stay out of the
            // tree.
            if (command is ExtendedSequence)
            {
                ExtendedSequence extended = (ExtendedSequence)command;
                // Label examples: "Text (Description, TimeStamp)" when a description exists,
                // otherwise the instrument, otherwise only "Text (TimeStamp)".
                if (!String.IsNullOrEmpty(extended.InstrumentDescription))
                {
                    data = new CommandData(command, String.Format("{0} ({1}, {2})", command.Text,
                        extended.InstrumentDescription, extended.TimeStamp));
                }
                else if (!String.IsNullOrEmpty(extended.Instrument))
                {
                    data = new CommandData(command, String.Format("{0} ({1}, {2})", command.Text,
                        extended.Instrument,extended.TimeStamp));
                }
                else
                {
                    data = new CommandData(command, String.Format("{0} ({1})", command.Text,extended.TimeStamp));
                }
            }
            else if (command is LanvaVan.Shared.Windower.SignalWindowerCommand)
            {
                data = new CommandData(command);
            }
            else if (command is SignalSetCommand)
            {
                data = new CommandData(command);
                foreach (ICommandParameter par in command.CommandParameters13)
                {
                    SignalCommandParameter scp = par as SignalCommandParameter;
                    if (scp != null)
                    {
                        data.ParameterDataCollection.Add(new SignalCommandParameterData(scp));
                    }
                }
            }
            else if (command is ExecCommandRepeat2)
            {
                // sequence parameters can be omitted within parameter list of repeat command.
                // due to this fact repeat commands are not treated as CommandData object
                return null;
            }
            else if (command is ExecCommandSequence)
            {
                data = new CommandData(command);
            }
            else if (GetSignals(command).Count > 0)
            {
                data = new CommandData(command);
            }
            else if (command is IEditable)
            {
                data = new CommandData(command);
            }
            else if (command is DotnetClass)
            {
                data = new CommandData(command);
            }

            // Any command with result parameters always gets a node, even one that matched no
            // branch above, so its results can be shown.
            if (command.CommandParameters13.ContainsResults)
            {
                if (data == null)
                    data = new CommandData(command);

                if (command.CommandParameters13.ContainsResults)
                {
                    List<ICommandParameter> resultparams = command.CommandParameters13.ResultCommandParameterList();
                    foreach (ICommandParameter resultparam in resultparams)
                    {
                        data.ParameterDataCollection.Add(new CommandParameterData(resultparam));
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Builds a command data structure out of the sequence and adds it to parent's argument
        /// </summary>
        /// <param name="command">normal command or a sequence or a method</param>
        /// <param name="parent">CommandData object to which the converted command will be added</param>
        public static void AddCommandData(ICommand command, CommandData parent)
        {
            if (command == null)
                return;
            if (parent == null)
                throw new ArgumentNullException("parent");

            parent.CommandDataCollection.Add(BuildCommandData(command, parent));
        }

        /// <summary>
        /// Removes a command data sturcture from the sequence tree by searching a match on sequence object.
        /// All child commands will be removed as well.
        /// </summary>
        /// <param name="command">normal command or a sequence or a method</param>
        /// <param name="parent">CommandData object from which the converted command will be removed</param>
        public static void RemoveCommandData(ICommand command, CommandData parent)
        {
            if (command == null)
                return;

            CommandData data = FindCommandData(command, parent);
            if (data != null)
            {
                // Assumes the found node has a parent; passing the root command itself as the
                // match would fail here.
                data.Parent.CommandDataCollection.Remove(data);
            }
        }

        /// <summary>
        /// Searches the command data structure with a given ICommand object within an enumeratable collection
        /// </summary>
        /// <param name="command">The command to be searched</param>
        /// <param name="collection">The enumeratable collection</param>
        /// <returns>A command data element object or null, if nothing was found</returns>
        public static CommandData FindCommandData(ICommand command, IEnumerable collection)
        {
            // The collection can hold null entries from BuildCommandData; those are skipped by the
            // null check in the overload below.
            foreach (CommandData data in collection)
            {
                CommandData found = FindCommandData(command, data);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Searches the command data structure with a given ICommand object below a command data element
        /// </summary>
        /// <param name="command">The command to be searched</param>
        /// <param name="root">The command data element to start the search at</param>
        /// <returns>A command data element object or null, if nothing was found</returns>
        public static CommandData FindCommandData(ICommand command, CommandData root)
        {
            if (root == null)
                return null;
            if (root.Command == command)
                return root;
            else
                return FindCommandData(command, (IEnumerable)root.CommandDataCollection);
        }

        /// <summary>
        /// Searches the root command data element.
        /// </summary>
        /// <param name="data">can be everywhere in the tree</param>
        /// <returns></returns>
        public static CommandData GetCommandDataRoot(CommandData data)
        {
            if (data == null)
                return null;
            // currrent element is root
            if (data.Parent == null)
                return data;

            // recursive search for overall root
            return GetCommandDataRoot(data.Parent);
        }

        /// <summary>
        /// Gets the contextual command text
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        public static string GetFullName(CommandParameter parameter, CommandData root)
        {
            if (parameter == null)
                throw new ArgumentNullException("parameter", "GetFullName(parameter==null)");

            string fullName = parameter.Text;

            // The lookup starts at the root so the parameter's command is found anywhere in the
            // tree, whatever node was passed in.
            CommandData currentElement = CommandDataController.FindCommandData((ICommand)parameter.Parent, CommandDataController.GetCommandDataRoot(root));
            if (currentElement == null)
                return fullName;

            // Text of each ancestor is prepended, joined by underscores, stopping at an extended
            // sequence or the root. Example: parameter "WE(1).Current" under "CV" under
            // "Measurement" gives "Measurement_CV_WE(1).Current"; neither the extended sequence
            // nor the root itself adds its text.
            while (currentElement.Parent != null)
            {
                // extended sequences are top nodes for configurator tree view
                if (currentElement.Command is ExtendedSequence)
                    break;

                fullName = String.Format("{0}_{1}", currentElement.Text, fullName);
                currentElement = currentElement.Parent;
            }
            return fullName;
        }

        /// <summary>
        /// Get contextual command param text
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static string GetFullName(CommandData commandData)
        {
            if (commandData == null)
                throw new ArgumentNullException("commandData", "GetFullName(CommandData commandData==null)");

            String fullName = commandData.Text;
            // Unlike the parameter overload, the node's own text is already the start, so the
            // walk begins at its parent, for example "CV" under "Measurement" gives
            // "Measurement_CV".
            if (commandData.Parent != null && !(commandData.Command is ExtendedSequence))
                commandData = commandData.Parent;
            while (commandData.Parent != null)
            {
                // extended sequences are top nodes for configurator tree view
                if (commandData.Command is ExtendedSequence)
                    break;

                fullName = String.Format("{0}_{1}", commandData.Text, fullName);
                commandData = commandData.Parent;
            }
            return fullName;
        }

        /// <summary>
        /// Gets all command with SignalSetCommand HELPERS!
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static CommandCollection GetAllSignalSetCommands(CommandData commandData)
        {
            if (commandData == null)
                throw new ArgumentNullException("commandData");

            CommandCollection collection = new CommandCollection();
            if (commandData.Command is SignalSetCommand)
                collection.Add(commandData.Command);

            foreach(CommandData cmdData in commandData.CommandDataCollection)
            {
                collection.AddRange(GetAllSignalSetCommands(cmdData));
            }
            return collection;
        }

        /// <summary>
        /// Gets all signals of all CommandData childs
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static List<ICommandParameter> GetAllSignalsRecursive(CommandData commandData)
        {
            List<ICommandParameter> signals = new List<ICommandParameter>();
            if (commandData == null)
                return signals;

            // Only direct children are added, not deeper descendants, despite the method name.
            signals.AddRange(GetSignals(commandData));

            foreach (CommandData cmdData in commandData.CommandDataCollection)
            {
                signals.AddRange(GetSignals(cmdData));
            }
            return signals;
        }

        private static bool ContainsParameter(List<ICommandParameter> signals, string name)
        {
            if (signals != null)
            {
                foreach (ICommandParameter param in signals)
                {
                    // name must not be null; signals may be null, which counts as not found.
                    if (name.Equals(param.Name))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// gets signals without childs..
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static List<ICommandParameter> GetAllSignals(CommandData commandData)
        {
            List<ICommandParameter> signals = new List<ICommandParameter>();
            if (commandData == null)
                return signals;

            signals.AddRange(GetSignals(commandData));
            return signals;
        }

        /// <summary>
        /// gets signals without childs..
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static List<ICommandParameter> GetSignals(CommandData commandData)
        {
            List<ICommandParameter> signals = new List<ICommandParameter>();
            if (commandData == null)
                return signals;

            // wave parameters are sorted first
            List<ICommandParameter> listedSignals = commandData.Command.CommandParameters13.SignalCommandParameterList().
                FindAll(delegate(ICommandParameter cp) { return cp.Direction != IParameterDirection.NONE; });

            // Signal parameters that are not in the signal list are appended after it, each only
            // once, so signals from the list keep the front positions.
            List<ICommandParameter> signalParams = new List<ICommandParameter>(commandData.Command.CommandParameters13.CommandParameters(ParameterType.Signal)).
                FindAll(delegate(ICommandParameter cp) { return cp.Direction != IParameterDirection.NONE && !listedSignals.Contains(cp); });

            signals.AddRange(listedSignals);
            signals.AddRange(signalParams);
            return signals;
        }

        /// <summary>
        /// gets signals without childs..
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static List<ICommandParameter> GetSignals(ICommand command)
        {
            List<ICommandParameter> signals = new List<ICommandParameter>();
            if (command == null)
                return signals;

            // all vaulable signals with direction wo/i/o
            List<ICommandParameter> signalParamters = command.CommandParameters13.SignalCommandParameterList().
                FindAll(delegate(ICommandParameter cp) { return cp.Direction != IParameterDirection.NONE; });

            signals.AddRange(signalParamters);
            return signals;
        }

        public static List<FunctionHandler> GetFunctions(CommandData commandData)
        {
            // commandData must not be null, and only direct child commands are checked.
            List<FunctionHandler> functions = new List<FunctionHandler>();
            foreach (ICommand cmd in commandData.Command.Commands)
            {
                if (cmd is FunctionHandler)
                {
                    functions.Add(cmd as FunctionHandler);
                }
            }
            return functions;
        }

        /// <summary>
        /// Gets the GeneralSettingsTable of the given command data. Its predecessors and the overall settings will be
        /// merged to resulting settings table.
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static GeneralSettingsTable GetMergedGeneralSettingsTable(CommandData commandData)
        {
            GeneralSettingsTable gst = null;
            if (commandData == null)
                throw new ArgumentNullException("commandData");

            if (commandData.Command is IExecCommand)
                gst = (commandData.Command as IExecCommand).GeneralSettingsTable as GeneralSettingsTable;

            // if non was found create a new object
            if (gst == null)
                gst = new GeneralSettingsTable();
            // The merge state is reset before combining so values left from an earlier merge on
            // this same table do not carry over.
            gst.ResetMerge();

            // iterative to root:
            while (commandData.Parent != null)
            {
                commandData = commandData.Parent;

                // try to get the settings table of iteratively predecessors:
                GeneralSettingsTable merge = new GeneralSettingsTable();
                // An ancestor that is not an IExecCommand contributes an empty table, while a
                // failed cast gives null and is skipped.
                if (commandData.Command is IExecCommand)
                    merge = (commandData.Command as IExecCommand).GeneralSettingsTable as GeneralSettingsTable;

                if (merge != null)
                    gst.MergeWithTable(merge);
            }

            // merge with overall settings
            if (Settings.GraphicalSettingsOverall != null)
                gst.MergeWithTable(Settings.GraphicalSettingsOverall);

            return gst;
        }

        public static NPlotSettingsTable2D GetMergedNPlotSettingsTable2D(CommandData commandData)
        {
            NPlotSettingsTable2D nps = null;
            if (commandData == null)
                throw new ArgumentNullException("commandData");

            if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                nps = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotSettingsTable2D as NPlotSettingsTable2D;

            // if non was found create a new object
            if (nps == null)
                nps = new NPlotSettingsTable2D();
            nps.ResetMerge();

            // iterative to root:
            while (commandData.Parent != null)
            {
                commandData = commandData.Parent;

                // try to get the settings table of iteratively predecessors:
                NPlotSettingsTable2D merge = new NPlotSettingsTable2D();
                if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                    merge = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotSettingsTable2D as NPlotSettingsTable2D;

                if (merge != null)
                    nps.MergeWithTable(merge);
            }

            // merge with overall settings
            if (Settings.GraphicalSettingsOverall.NPlotSettingsTable2D != null)
                nps.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotSettingsTable2D);

            return nps;
        }

        public static NPlotDatasetSettingsTable GetMergedNPlotDatasetSettingsTable2D(CommandData commandData)
        {
            NPlotDatasetSettingsTable nps = null;
            // No null check on commandData in this method, so a null argument fails at this
            // dereference.
            if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                nps = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotDatasetSettingsTable2D as NPlotDatasetSettingsTable2D;

            // if non was found create a new object
            if (nps == null)
                nps = new NPlotDatasetSettingsTable2D();
            nps.ResetMerge();

            // iterative to root:
            while (commandData.Parent != null)
            {
                commandData = commandData.Parent;

                // try to get the settings table of iteratively predecessors:
                NPlotDatasetSettingsTable merge = new NPlotDatasetSettingsTable2D();
                if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                    merge = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotDatasetSettingsTable2D as NPlotDatasetSettingsTable;

                if (merge != null)
                    nps.MergeWithTable(merge);
            }

            // merge with overall settings
            if (Settings.GraphicalSettingsOverall.NPlotDatasetSettingsTable2D != null)
                nps.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotDatasetSettingsTable2D);

            return nps;
        }

        public static NPlotDrawableSettingsTable GetMergedNPlotDrawableSettingsTable2D(CommandData commandData)
        {
            NPlotDrawableSettingsTable nps = null;
            if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                nps = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotDrawableSettingsTable2D as NPlotDrawableSettingsTable;

            // if non was found create a new object
            if (nps == null)
                nps = new NPlotDrawableSettingsTable();
            nps.ResetMerge();

            // iterative to root:
            while (commandData.Parent != null)
            {
                commandData = commandData.Parent;

                // try to get the settings table of iteratively predecessors:
                NPlotDrawableSettingsTable merge = new NPlotDrawableSettingsTable();
                if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                    merge = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotDrawableSettingsTable2D as NPlotDrawableSettingsTable;

                if (merge != null)
                    nps.MergeWithTable(merge);
            }

            // merge with overall settings
            if (Settings.GraphicalSettingsOverall.NPlotDrawableSettingsTable2D != null)
                nps.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotDrawableSettingsTable2D);

            return nps;
        }

        public static NPlotSettingsTable3D GetMergedNPlotSettingsTable3D(CommandData commandData)
        {
            if (commandData == null)
                throw new ArgumentNullException("commandData");

            NPlotSettingsTable3D nps = null;
            if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                nps = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotSettingsTable3D as NPlotSettingsTable3D;

            // if non was found create a new object
            if (nps == null)
                nps = new NPlotSettingsTable3D();
            nps.ResetMerge();

            // iterative to root:
            while (commandData.Parent != null)
            {
                commandData = commandData.Parent;

                // try to get the settings table of iteratively predecessors:
                NPlotSettingsTable3D merge = new NPlotSettingsTable3D();
                if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                    merge = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotSettingsTable3D as NPlotSettingsTable3D;

                if (merge != null)
                    nps.MergeWithTable(merge);
            }

            // merge with overall settings
            if (Settings.GraphicalSettingsOverall.NPlotSettingsTable3D != null)
                nps.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotSettingsTable3D);

            return nps;
        }

        public static NPlotDatasetSettingsTable GetMergedNPlotDatasetSettingsTable3D(CommandData commandData)
        {
            NPlotDatasetSettingsTable nps = null;
            if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                nps = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotDatasetSettingsTable3D as NPlotDatasetSettingsTable3D;

            // if non was found create a new object
            if (nps == null)
                nps = new NPlotDatasetSettingsTable3D();
            nps.ResetMerge();

            // iterative to root:
            while (commandData.Parent != null)
            {
                commandData = commandData.Parent;

                // try to get the settings table of iteratively predecessors:
                NPlotDatasetSettingsTable merge = new NPlotDatasetSettingsTable3D();
                if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                    merge = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotDatasetSettingsTable3D as NPlotDatasetSettingsTable;

                if (merge != null)
                    nps.MergeWithTable(merge);
            }

            // merge with overall settings
            if (Settings.GraphicalSettingsOverall.NPlotDatasetSettingsTable3D != null)
                nps.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotDatasetSettingsTable3D);

            return nps;
        }

        public static NPlotDrawableSettingsTable GetMergedNPlotDrawableSettingsTable3D(CommandData commandData)
        {
            NPlotDrawableSettingsTable nps = null;
            if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                nps = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotDrawableSettingsTable3D as NPlotDrawableSettingsTable;

            // if non was found create a new object
            if (nps == null)
                nps = new NPlotDrawableSettingsTable();
            nps.ResetMerge();

            // iterative to root:
            while (commandData.Parent != null)
            {
                commandData = commandData.Parent;

                // try to get the settings table of iteratively predecessors:
                NPlotDrawableSettingsTable merge = new NPlotDrawableSettingsTable();
                if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                    merge = (commandData.Command as IExecCommand).GeneralSettingsTable.NPlotDrawableSettingsTable3D as NPlotDrawableSettingsTable;

                if (merge != null)
                    nps.MergeWithTable(merge);
            }

            // merge with overall settings
            if (Settings.GraphicalSettingsOverall.NPlotDrawableSettingsTable3D != null)
                nps.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotDrawableSettingsTable3D);

            return nps;
        }

        public static TreeViewSettingsTable GetMergedTreeViewSettingsTable(CommandData commandData)
        {
            TreeViewSettingsTable result = null;

            // As in the other merge methods, the node's own table is reset and then filled from
            // its ancestors, then from the overall settings.
            if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                result = (commandData.Command as IExecCommand).GeneralSettingsTable.TreeViewSettingsTable as TreeViewSettingsTable;

            // if non was found create a new object
            if (result == null)
                result = new TreeViewSettingsTable();
            result.ResetMerge();

            // iterative to root:
            while (commandData.Parent != null)
            {
                commandData = commandData.Parent;

                // try to get the settings table of iteratively predecessors:
                TreeViewSettingsTable merge = new TreeViewSettingsTable();
                if (commandData.Command is IExecCommand && (commandData.Command as IExecCommand).GeneralSettingsTable != null)
                    merge = (commandData.Command as IExecCommand).GeneralSettingsTable.TreeViewSettingsTable as TreeViewSettingsTable;

                if (merge != null)
                    result.MergeWithTable(merge);
            }

            // merge with overall settings
            if (Settings.GraphicalSettingsOverall.TreeViewSettingsTable != null)
                result.MergeWithTable(Settings.GraphicalSettingsOverall.TreeViewSettingsTable);

            return result;
        }
    }

}
// end namespace
