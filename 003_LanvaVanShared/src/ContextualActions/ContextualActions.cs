/*
 * Holds static helpers behind the contextual popup: finding a command's linkable signals, adding a
 * new child command through a dialog, and saving a command. Each Add method returns null for a
 * null command or a cancelled dialog. Otherwise it appends the new command to the given command's
 * Commands and returns it, so the caller can announce the addition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Shared.DataPresentation;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Shared.Windower;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ContextualActions
{
    class ContextualActions
    {
        /// <summary>
        /// The private constructor stops instances, since every member is static.
        /// </summary>
        private ContextualActions()
        {
        }

        public static IEnumerable<ICommandParameter> GetAllLinkableSignals(IExecCommand command)
        {
            // Keeps parameters with a direction other than NONE whose type carries the Signal or
            // SIGNAL_REFERENCE flag. The query is deferred, so each enumeration re-evaluates the
            // current parameters.
            return command.CommandParameters13.Where(cp => cp.Direction != IParameterDirection.NONE && ((cp.ParameterType & ParameterType.Signal) == ParameterType.Signal || (cp.ParameterType & ParameterType.SIGNAL_REFERENCE) == ParameterType.SIGNAL_REFERENCE));
        }

        public static SignalBuilderCommand AddBuildSignal(IExecCommand command)
        {
            if (command is null)
                return null;

            var dialog = new SignalBuilderDialog();
            // The dialog is seeded with depth 1 and only the root of the command tree, if one is
            // found; the values the user leaves in the dialog are copied to the new command below.
            dialog.SearchDepth = 1;

            IExecCommand root = CommandHelper.GetCommandRoot(command);
            if (root is not null)
            {
                dialog.Commands.Add(root);
            }

            if (dialog.ShowDialog() != DialogResult.OK)
                return null;

            var sbc = new SignalBuilderCommand();

            sbc.SortArraysHighToLow = dialog.SortArraysHighToLow;
            sbc.SortArraysLowToHigh = dialog.SortArraysLowToHigh;
            sbc.SearchDepth = dialog.SearchDepth;
            sbc.Filter = dialog.Filter;

            // The builder is attached under the context command, not under the root used to seed
            // the dialog.
            command.Commands.Add(sbc);

            return sbc;
        }

        public static MathParser AddCalculateSignal(IExecCommand command, bool allowUnlinkedParameters = false)
        {
            if (command is null)
                return null;

            var dialog = new MathParserEditorEnhanced(allowUnlinkedParameters);
            dialog.CommandRoot = command;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                var calc = new MathParser();
                calc.SetKeys(dialog.Keys);
                calc.Function = dialog.Expression;
                calc.DestinationSingleValue = dialog.Single;
                calc.AddOrRenameDestination(dialog.DestinationName, dialog.DestinationUnit);

                // And the rest.
                foreach (string key in calc.Keys)
                {
                    // Only keys the dialog mapped get a parameter; keys without an entry keep
                    // whatever SetKeys gave them.
                    if (dialog.HashTable.ContainsKey(key))
                        calc.CommandParameters13[key].Parameter = dialog.HashTable[key];
                }

                command.Commands.Add(calc);

                return calc;
            }

            return null;
        }

        public static SignalWindowerCommand AddWindower(IExecCommand command, bool allowUnlinkedParameters = false)
        {
            if (command is null)
                return null;

            var dialog = new SignalWindowerEditor(command, allowUnlinkedParameters);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // communicate changes to the boundaries
                dialog.Windower.Boundaries = dialog.Windower.Boundaries;
                // The windower built inside the dialog is the very instance added and returned.
                command.Commands.Add(dialog.Windower);
                return dialog.Windower;
            }

            return null;
        }

        public static void SaveInMyCommands(IExecCommand command)
        {
            if (command is not null)
            {
                // A null command is ignored, so the save button does nothing when no row is
                // selected.
                Database.CommandDatabase.Instance.SaveCommand(command);
            }
        }
    }
}
