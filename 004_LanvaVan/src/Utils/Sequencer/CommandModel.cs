/*
 * Static helpers that walk a tree of commands, linked by Parent and Commands, and decide which
 * commands must run again after a change. ReRun gathers the rerunable commands under the given
 * command. It then calls ReRunConnectedCommands to widen that set through shared parameters,
 * signal builder providers and indexer parents until a pass finds nothing new. Finally it runs the
 * chosen commands from the root in separate Prepare, Start and Complete phases. The parameter
 * searches start at the root, so parameters count as linked when they share one IParameter
 * anywhere in the tree. The remaining helpers collect or flatten commands, print the tree, merge
 * settings tables up the parent chain and strip a command down to links inside a given set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Datastore;
using LanvaVan.Overall;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Toepassingsspecifieke ReRun methodes voor commands
	/// </summary>
	public class CommandModel
	{
		#region ReRun ApplicationTools

		/// <summary>
		/// This functions searches for commands that take part in signal builder or indexer command, of connected to these commands
		/// And returns a list with commands that have to be re-run.
		/// </summary>
		/// <param name="root">The root command where all command are child's of</param>
		/// <param name="linked">A list of commands you want to re-run, when on of these commands has sa CommandParameter connected to a signal builder or an indexer</param>
		/// <param name="signalbuilders">A list of all signal builder commands</param>
		/// <param name="indexers">A list of all indexer commands</param>
		public static void ReRunConnectedCommands(IExecCommand root, List<IExecCommand> linked, List<IRerunableExecCommand> signalbuilders, List<IRerunableExecCommand> indexers)
		{
			// Holds the commands found in this pass that are not yet in linked; they are appended
			// to linked at the end and drive the next recursive pass.
			List<IExecCommand> extraLinked = new List<IExecCommand>();
			// The tree is flattened once per pass, so each linked command's parameters can be
			// looked up without walking the tree again.
			IList<IExecCommand> all = CommandModel.CollectCommands<IExecCommand>(root);

			// First rule: a rerunable command that will execute is added when it reads (non-Out) a
			// parameter bound to the same IParameter as one of the linked command's non-Out
			// parameters.
			linked.ForEach(delegate(IExecCommand command)
			{
				if (command.CommandParameters13 != null)
				{
					// Gathers every parameter anywhere in the tree whose Parent is this command,
					// not only the ones in its own CommandParameters13.
					List<ICommandParameter> parameterList = FindAllCommandCommandParameters(all, command);

					foreach (ICommandParameter cp in parameterList)
					{
						if (cp != null)
						{
							if (cp.Direction != IParameterDirection.Out)
							{
								if (command.Equals(cp.Parent))
								{
									// The search runs from the root for every parameter bound to
									// the same IParameter, so a consumer in an unrelated branch is
									// still found.
									List<ICommandParameter> dataParamList = CommandModel.FindAllReferencingCommandParameters(root, cp.Parameter);
									foreach (ICommandParameter dataParam in dataParamList)
									{
										if (dataParam != null)
										{
											if (dataParam.Direction != IParameterDirection.Out)
											{
												if (dataParam.Parent != null)
												{
													if (dataParam.Parent is IRerunableExecCommand)
													{
														// Both Contains checks keep commands that are
														// already queued out of extraLinked.
														if (dataParam.Parent.WillBeExecuted() && !linked.Contains(dataParam.Parent) && !extraLinked.Contains(dataParam.Parent))
														{
															extraLinked.Add(dataParam.Parent);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			});

            // Signal builders that are already queued, or disabled through any ancestor, are
            // removed from the list passed in, so each pass examines only the rest.
            signalbuilders.RemoveAll(delegate(IRerunableExecCommand sb) { return linked.Contains(sb) || extraLinked.Contains(sb) || !sb.WillBeExecuted(); });

            // The Providers property, public or not, is looked up once on the first signal builder
            // and reused for the others; this relies on all of them sharing that type, as ReRun's
            // filter on the type name provides.
            System.Reflection.PropertyInfo pi = null;
			signalbuilders.ForEach(delegate(IRerunableExecCommand sb)
			{
                if (pi == null)
                    pi = sb.GetType().GetProperty("Providers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

				foreach (IExecCommand c in pi.GetValue(sb, null) as List<ICommand>)
				{
					// A provider counts as changed when it or any of its ancestors is queued; for
					// example, a provider inside a queued sequence makes the signal builder rerun.
					for (IExecCommand p = c; p != null; p = p.Parent)
					{
						if (linked.Contains(p) || extraLinked.Contains(p))
						{
							extraLinked.Add(sb);
							// Leaves the delegate for this signal builder only, so it is added
							// once and ForEach moves on to the next one.
							return;
						}
					}
				}
			});

            // Indexers are pruned the same way, using extraLinked as extended by the two rules
            // above.
            indexers.RemoveAll(delegate(IRerunableExecCommand i) { return linked.Contains(i) || extraLinked.Contains(i) || !i.WillBeExecuted(); });

			indexers.ForEach(delegate(IRerunableExecCommand i)
			{
				// Third rule: an indexer reruns when a non-Out parameter in its parent's
				// CommandParameters13 has a Parent that is queued.
				if (i.Parent != null)
				{
					if (i.Parent.CommandParameters13 != null)
					{
						foreach (ICommandParameter p in i.Parent.CommandParameters13)
						{
							if (p.Direction != IParameterDirection.Out)
							{
								if (p.Parent != null)
								{
									if (extraLinked.Contains(p.Parent) || (linked.Contains(p.Parent)))
									{
										extraLinked.Add(i);
									}
								}
							}
						}
					}
				}
			});

			// Each pass adds only commands absent from linked, so the recursion stops once a pass
			// finds nothing new. An empty linked list stops after the first pass.
			if (extraLinked.Count > 0)
			{
				linked.AddRange(extraLinked);
				ReRunConnectedCommands(root, linked, signalbuilders, indexers);
			}
		}

		/// <summary>
		/// Re-runs a command and it's sub commands
		/// </summary>
		/// <param name="command"></param>
		/// <param name="runAll">true if run all commands, false if only re-run commands</param>
		/// <returns></returns>
		public static List<ResultInfo> ReRun(IExecCommand command, bool runAll)
		{
			// A null command gives an empty list before anything is prepared.
			List<ResultInfo> result = new List<ResultInfo>();
			if (command == null)
			{
				return result;
			}
			IExecCommand root = FindRootOfCommandModel(command);
			if (root == null)
			{
				return result;
			}
			List<IExecCommand> linked = new List<IExecCommand>();
			
			// With runAll, linked stays empty, because every rerunable command under the root is
			// taken below.
			if (!runAll)
			{
				// Seeds linked with the rerunable commands in the given command's subtree that
				// will execute, including the command itself when it is rerunable.
				foreach (IRerunableExecCommand c in CommandModel.CollectCommands<IRerunableExecCommand>(command))
				{
					if (!linked.Contains(c) && c.WillBeExecuted())
					{
						linked.Add(c);
					}
				}

                // The candidates come from the whole tree, not just the subtree, so builders and
                // indexers outside the changed branch can still be picked up.
                IEnumerable<IRerunableExecCommand> commands = CommandModel.CollectCommands<IRerunableExecCommand>(root)
                    .Where(rerunable => rerunable.WillBeExecuted());

                // Matches the exact runtime type name, so a subclass with another name is not
                // treated as a signal builder or an indexer.
                var signalbuilders = commands.Where(rerunable => rerunable.GetType().Name=="SignalBuilderCommand");

                var indexers = commands.Where(rerunable => rerunable.GetType().Name == "IndexerCommand");

                ReRunConnectedCommands(root, linked, signalbuilders.ToList(), indexers.ToList());
			}

			List<IExecCommand> todo = new List<IExecCommand>();

			foreach (IRerunableExecCommand c in CommandModel.CollectCommands<IRerunableExecCommand>(root))
			{
				if (runAll || linked.Contains(c))
				{
					todo.Add(c);
				}
			}

			object[] dummyArgs = new object[] { };

			// Every command is prepared before any of them starts, and all of them complete only
			// after every start.
			foreach (IExecCommand c in todo)
			{
				c.Prepare(dummyArgs);
			}

			foreach (IRerunableExecCommand c in todo)
			{
				// A failure in Start is recorded as an Error result naming the command, and the
				// remaining commands still start; exceptions from Prepare or Complete are not
				// caught here.
				try
				{
					c.Start(dummyArgs);
					// Commands that expose IResultInfoSupport contribute their result entries,
					// which are read right after their own Start.
					IResultInfoSupport resultSupport = c as IResultInfoSupport;
					if (resultSupport != null && resultSupport.ResultInfo != null)
					{
						result.AddRange(resultSupport.ResultInfo);
					}
				}
				catch (Exception ex)
				{
					result.Add(new ResultInfo(ResultInfo.ResultLevel.Error, ex.Message, c));
				}
			}

			foreach (IExecCommand c in todo)
			{
				c.Complete(dummyArgs);
			}
			return result;
		}

		#endregion

		#region General ICommand functions

		/// <summary>
		/// Find's the root command in a sequence.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <returns>A root command</returns>
		public static IExecCommand FindRootOfCommandModel(IExecCommand command)
		{
			// Follows Parent links upward, so a command with no parent is its own root; the
			// argument must not be null, because its Parent is read at once.
			IExecCommand result = command;
			while (result.Parent != null)
			{
				result = result.Parent;
			}
			return result;
		}

		/// <summary>
		/// Find's all the commands containing the command parameter.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="cp">The command parameter.</param>
		/// <returns>A list with ICommands</returns>
		public static IList<ICommand> FindAllCommandsContainingParameter(ICommand command, ICommandParameter cp)
		{
			if (command == null || cp == null)
				return new List<ICommand>();

			IExecCommand root = FindRootOfCommandModel(command as IExecCommand);
			if (root == null)
			{
				return new List<ICommand>();
			}

			// The finder's ContainsParameter serves as the match predicate, so every command whose
			// own CommandParameters13 holds cp is returned, in pre-order from the root.
			ParameterFinder finder = new ParameterFinder(cp);

			return CollectCommands<ICommand>(root, finder.ContainsParameter, null);
		}

		/// <summary>
		/// Find's all the command parameters in an ExecCommand and its sub-commands.
		/// </summary>
		/// <param name="command">The IExecCommand.</param>
		/// <returns>A list with ICommandParameters</returns>
		public static List<ICommandParameter> FindAllCommandParameters(IExecCommand command)
		{
			// Pre-order: the command's own parameters come before those of each sub-command.
			// Unlike CollectCommands and FindReferencingCommandParameters, this walk does not
			// visit EndCommands or option parameters.
			List<ICommandParameter> result = new List<ICommandParameter>();

			//Search local CommandParameters
			if (command.CommandParameters13 != null)
			{
				result.AddRange(command.CommandParameters13);
			}

			//Search sub-commands
			foreach (IExecCommand sub in command.Commands)
			{
				result.AddRange(FindAllCommandParameters(sub));
			}

			return result;
		}

        /// <summary>
        /// The parameters that provide the value cp shares: the outputs (and InOut slots) holding
        /// it, not the inputs linked to it.
        /// </summary>
        public static List<ICommandParameter> FindAllDataProviderCommandParameters(IExecCommand command, ICommandParameter cp)
        {
            List<ICommandParameter> result = FindAllReferencingCommandParameters(command, cp);

            result = result.FindAll(delegate(ICommandParameter parameter)
            {
                return parameter.Direction != IParameterDirection.In;
            });

            return result;
        }

        public static List<ICommandParameter> FindAllReferencingCommandParameters(IExecCommand command, ICommandParameter cp)
        {
            // Matches on the IParameter that cp is bound to, so cp itself is in the result when it
            // sits in a command or option of that tree.
            return FindAllReferencingCommandParameters(command, cp.Parameter);
        }

		/// <summary>
		/// Find's all the CommandParmeters in commands, that are referencng IParameter p
		/// </summary>
		/// <param name="command"></param>
		/// <param name="p"></param>
		/// <returns></returns>
		public static List<ICommandParameter> FindAllReferencingCommandParameters(IExecCommand command, IParameter p)
		{
			// The search starts at the root whichever command of the tree is passed in.
			return FindReferencingCommandParameters(FindRootOfCommandModel(command), p);
		}

		private static List<ICommandParameter> FindReferencingCommandParameters(IExecCommand command, IParameter p)
		{
			// Results come in this order: the command's own matches, then matches in its HOption
			// options, then each sub-command's matches recursively.
			List<ICommandParameter> paramList = new List<ICommandParameter>();
            
			//Search local CommandParameters
			if (command.CommandParameters13 != null)
			{
				for (int e = 0; e < command.CommandParameters13.Count; e++)
				{
					ICommandParameter cp = command.CommandParameters13[e];
					// Matches by Equals on the bound IParameter, so every parameter sharing one
					// data item is collected.
					if (cp.Parameter.Equals( p))
					{
						paramList.Add(cp);
					}
				}
			}

			// Commands that support options also carry parameters inside HOption entries, and
			// these are searched the same way.
			Renteria.IOptionSupport optionSupport = command as Renteria.IOptionSupport;
			if (optionSupport != null && optionSupport.Options != null)
			{
				foreach (Renteria.Options.HOption option in optionSupport.Options.Find<Renteria.Options.HOption>())
				{
					if (option.CommandParameters13 != null)
					{
						foreach (ICommandParameter cp in option.CommandParameters13)
						{
							if (cp.Parameter.Equals(p))
							{
								paramList.Add(cp);
							}
						}
					}
				}
			}

		    //Search sub-commands
			foreach (IExecCommand e in command.Commands)
			{
				paramList.AddRange(FindReferencingCommandParameters(e, p));
			}

			return paramList;
		}

		private static List<ICommandParameter> FindAllCommandCommandParameters(IList<IExecCommand> all, IExecCommand command)
		{
			// Scans the flattened list and keeps each parameter whose Parent equals command,
			// wherever that parameter is stored; null commands and null parameters are skipped.
			List<ICommandParameter> parameterList = new List<ICommandParameter>();

			foreach (IExecCommand cmd in all)
			{
				if (cmd != null)
				{
					if (cmd.CommandParameters13 != null)
					{
						for (int e = 0; e < cmd.CommandParameters13.Count; e++)
						{
							ICommandParameter cp = cmd.CommandParameters13[e];
							if (cp != null && cp.Parent != null && cp.Parent.Equals(command))
							{
								parameterList.Add(cp);
							}
						}
					}
				}
			}

			return parameterList;
		}
		#endregion

		#region General EventCommand functions

		/// <summary>
		/// Walks upward using reference comparison. A command is not its own descendant, and
		/// reaching a root without meeting ancestor gives false.
		/// </summary>
		public static bool IsDescendantOf(IExecCommand descendant, IExecCommand ancestor)
		{
			if (descendant.Parent == null)
				return false;
			else if (descendant.Parent == ancestor)
				return true;

			return IsDescendantOf(descendant.Parent, ancestor);
		}

		public static ICommand FindDataParent(IExecCommand command, ICommandParameter cp)
		{
			// Returns the first command, in pre-order from the root, that holds the first non-In
			// parameter sharing cp's data; it returns null when there is no provider or no command
			// holding it.
			ICommand cmd = null;

			List<ICommandParameter> paramList = FindAllDataProviderCommandParameters(command, cp);

			if ((paramList != null) && (paramList.Count > 0))
			{
				IList<ICommand> cmdList = FindAllCommandsContainingParameter(command, paramList[0]);

				if ((cmdList != null) && (cmdList.Count > 0))
				{
					if (cmdList[0] != null)
					{
						cmd = cmdList[0];
					}
				}
			}

			return cmd;
		}

        public static IList<T> CollectCommands<T>(ICommand command, Predicate<T> match = null, Predicate<ICommand> searchChildren = null)
        {
            // Pre-order: a node is added before its Commands, and those come before an
            // ExtendedSequence's EndCommands. The match predicate filters only what is added, and
            // searchChildren decides only whether to descend, so a node refused by searchChildren
            // is still added when it matches.
            List<T> result = new List<T>();
            if (command == null)
                return result;

            // A node that is not of type T is left out itself, but its children are still visited.
            if (command is T)
            {
                if ((match == null) || (match((T)command)))
                {
                    result.Add((T)command);
                }
            }
            if (searchChildren == null || searchChildren(command))
            {
                foreach (ICommand c in command.Commands)
                {
                    result.AddRange(CollectCommands<T>(c, match, searchChildren));
                }

                ExtendedSequence extendedSequence = command as ExtendedSequence;
                if (extendedSequence != null)
                {
                    result.AddRange(CollectCommands<T>(extendedSequence.EndCommands, match, searchChildren));
                }
            }
            return result;
        }

        public static List<T> CollectCommands<T>(IEnumerable<ICommand> commands, Predicate<T> match = null, Predicate<ICommand> searchChildren = null)
        {
            // Runs the single-command walk for each entry in turn and concatenates the results; a
            // null sequence gives an empty list.
            List<T> result = new List<T>();
            if (commands == null)
                return result;

            foreach (ICommand command in commands)
            {
                result.AddRange(CollectCommands<T>(command, match, searchChildren));
            }
            return result;
        }

        public static List<IExecCommand> BuildFlatExecuteList(List<IExecCommand> commands)
        {
            List<IExecCommand> result = new List<IExecCommand>();
            foreach (IExecCommand command in commands)
            {
                result.AddRange(BuildFlatExecuteList(command));
            }
            return result;
        }

		public static List<IExecCommand> BuildFlatExecuteList(IExecCommand command)
		{
			// Pre-order through Commands only. For a root A with children B and C, where B has a
			// child D, the result is A, B, D, C.
			List<IExecCommand> result = new List<IExecCommand>();
			result.Add(command);

			foreach (IExecCommand c in command.Commands)
			{
				result.AddRange(BuildFlatExecuteList(c));
			}

			return result;
		}

		public static void DumpToConsole(IExecCommand c)
		{
			CommandModel.DumpToConsole(c, true);
		}

		public static void DumpToConsole(IExecCommand c, bool showParameters)
		{
			Console.WriteLine(Dump(c, showParameters));
		}

		public static string Dump(IExecCommand c)
		{
			return Dump(c, string.Empty, true);
		}

		public static string Dump(IExecCommand c, bool showParameters)
		{
			return Dump(c, string.Empty, showParameters);
		}

		public static string Dump(IExecCommand c, string indent, bool showParameters)
		{
			// Each command line holds the indent, name, text and timestamp in milliseconds.
			// Parameters are indented two spaces deeper and child commands four, so a root with no
			// indent puts its parameters at two spaces and its children at four.
			string result = string.Format("{0} + {1}({2}) \t{3}", indent, c.Name, c.Text, EcoConvert.ToMillisecondsTime(c.TimeStamp));
			result += Environment.NewLine;
			indent += "  ";

			if (showParameters)
			{
				if (c.CommandParameters13 != null)
				{
					if (c.CommandParameters13.Count > 0)
					{
						result += Environment.NewLine;
						foreach (ICommandParameter cp in c.CommandParameters13)
						{
							result += Dump(cp, indent);
							result += Environment.NewLine;
						}
					}
				}
			}

			if (c.Commands.Count > 0)
			{
				// Indent already grew by two for the parameters, so this second step places
				// children four spaces below their parent.
				indent += "  ";
				foreach (IExecCommand cmd in c.Commands)
				{
					result += Dump(cmd, indent, showParameters);
				}
			}
			return result;
		}

		public static string Dump(ICommandParameter cp, string indent)
		{
			string result = DumpCPOnly(cp, indent);

            List<ICommandParameter> linkedParameters;
            try
            {
                // With no Parent, only the parameter and a marker are returned, and the line
                // already built is dropped; any exception while finding linked parameters returns
                // (NULL) instead.
                if (cp.Parent == null)
                    return cp.Parameter + "[HAS NA PARENT!]";
                 linkedParameters = cp.Parameter.FindReferencedCommandParameters(cp.Parent);
            }
            catch
            {
                return "(NULL)";
            }
			// Linked parameters are listed only when more than one is found, each five spaces
			// deeper than cp.
			if (linkedParameters.Count > 1)
			{
				indent += "     ";
				foreach (ICommandParameter linkedParameter in linkedParameters)
				{
					result += Environment.NewLine;
					result += DumpCPOnly(linkedParameter, indent);
				}
			}

			return result;
		}

		public static string DumpCPOnly(ICommandParameter cp, string indent)
		{
			return string.Format("{0} - {1}[{2}]({3})", indent, cp.Name, cp.Text, cp.Value);
		}

		public static GeneralSettingsTable MergeGeneralSettingsTable(IExecCommand command)
		{
			GeneralSettingsTable mergedTable = new GeneralSettingsTable();

			// Merges the command's own table first, then each ancestor's up to the root, and the
			// overall graphical settings last; command must not be null, because the do loop reads
			// it before any check.
			do
			{
				if (command.GeneralSettingsTable != null)
				{
					mergedTable.MergeWithTable(command.GeneralSettingsTable);
				}
				command = command.Parent;
			} while (command != null);

			mergedTable.MergeWithTable(Overall.Settings.Settings.GraphicalSettingsOverall);

			return mergedTable;
		}

		/// <summary>
		/// Strips a command and his sub-commands from parameters not in the list of commands.
		/// </summary>
		/// <param name="strip"></param>
		/// <param name="commands"></param>
		public static void StripCommand(IExecCommand strip, IList<ICommand> commands)
		{
			if (strip == null)
				return;

			// Each command is reset and its sub-commands are stripped before its own parameters
			// are handled.
			strip.Reset();
			if (strip.Commands != null)
			{
				foreach (ICommand c in strip.Commands)
				{
					StripCommand((IExecCommand)c, commands);
				}
			}

			if (strip.CommandParameters13 != null)
			{
				// Removals are collected first, so CommandParameters13 is not changed while it is
				// being enumerated.
				List<ICommandParameter> removeMe = new List<ICommandParameter>();

				foreach (ICommandParameter cp in strip.CommandParameters13)
				{
					// A parameter is kept only when its Parent is one of the given commands.
					if ((cp.Parent == null) || (!commands.Contains((ICommand)cp.Parent)))
					{
						removeMe.Add(cp);
					}
				}

				foreach (ICommandParameter cp in removeMe)
				{
					strip.CommandParameters13.Remove(cp);
				}

				List<ICommandParameter> unlinkMe = new List<ICommandParameter>();

				foreach (ICommandParameter cp in strip.CommandParameters13)
				{
					// If any provider of cp's data has a Parent outside the set, cp itself is
					// unlinked.
					foreach (ICommandParameter provider in CommandModel.FindAllDataProviderCommandParameters(FindRootOfCommandModel(strip), cp))
					{
						if ((provider.Parent == null) || (!commands.Contains((ICommand)provider.Parent)))
						{
							if (!unlinkMe.Contains(cp))
							{
								unlinkMe.Add(cp);
							}
						}
					}

					// Each parameter sharing cp's data whose Parent lies outside the set is
					// unlinked as well, and each is queued only once.
					foreach (ICommandParameter referencing in CommandModel.FindAllReferencingCommandParameters(FindRootOfCommandModel(strip), cp))
					{
						if ((referencing.Parent == null) || (!commands.Contains((ICommand)referencing.Parent)))
						{
							if (!unlinkMe.Contains(referencing))
							{
								unlinkMe.Add(referencing);
							}
						}
					}
				}
				// Unlinking waits until both scans are done, so the searches above still see the
				// links as they were.
				foreach (ICommandParameter cp in unlinkMe)
				{
					cp.UnLink();
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Holds one parameter so that ContainsParameter can act as a Predicate of ICommand; the check
	/// is false for a null command, a null parameter collection or a null stored parameter.
	/// </summary>
	internal class ParameterFinder
	{
		private ICommandParameter _commandParameter;

		public ParameterFinder(ICommandParameter commandParameter)
		{
			this.CommandParameter = commandParameter;
		}

		private ICommandParameter CommandParameter
		{
			get
			{
				return _commandParameter;
			}
			set
			{
				_commandParameter = value;
			}
		}

		public bool ContainsParameter(ICommand command)
		{
			return  (command != null) && (command.CommandParameters13 != null) && (this.CommandParameter != null) && (command.CommandParameters13.Contains(this.CommandParameter));
		}
	}
}
