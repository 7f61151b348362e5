/*
 * Groups the command parameters of a command tree by the parameter they refer to, keeping one
 * CommandParameterCollection per parameter in a hashtable. Setting ExecCommand clears the table,
 * then walks the command and its sub-commands recursively, adding each command parameter and
 * subscribing to each parameter collection's events so that later inserts, removals and clears
 * keep the groups current. Whole commands are added or removed when the inner
 * CommandCollectionWatcher reports a change. A group reaching exactly two entries raises
 * LinkedParametersFound, and a removal call that leaves a group with exactly one entry raises
 * LinkedParametersRemoved.
 */
using System;
using System.Windows;
using System.Collections;
using System.Collections.Generic;

using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Shared.ParameterLinkView
{
	/// <summary>
	/// Diese Klasse stellt aus einer gegebene Command-Struktur 
	/// CommandParameterCollections fuer jeden Parameter zusammen.
	/// Sobald 2 Kollektionen gefunden werden, die durch einen 
	/// gemeinsamen Parameter verkn?pft sind, wird ein Event ausgel?st.
	/// </summary>
	public class ParameterLinkWatcher
	{
		private readonly CommandCollectionWatcher _commandWatcher;

		/// <summary>
		/// Keyed by the parameter object, with a CommandParameterCollection as each value; a group
		/// stays in the table even after it is emptied, and only Clear drops groups.
		/// </summary>
		public Hashtable _hashTable;

		public event ValueEventHandler LinkedParametersFound;
		public event ValueEventHandler LinkedParametersRemoved;

		public ParameterLinkWatcher()
			: this(new Hashtable())
		{
		}

		private ParameterLinkWatcher(Hashtable table)
		{
			_hashTable = table;
			_commandWatcher = new CommandCollectionWatcher();
			_commandWatcher.CollectionChange += new CommandCollectionWatcher.CollectionWatcherChangeHandler(_commandWatcher_CollectionChange);
		}

		public IExecCommand ExecCommand
		{
			get
			{
				return _commandWatcher.CommandToWatch; 
			}
			set
			{
				// The table is cleared before the new command is handed to the watcher, so
				// parameters of the previous command do not remain grouped with the new ones.
				Clear();
				_commandWatcher.CommandToWatch = value;
				if (value != null) AddCommand(value);
			}
		}


		public void Clear()
		{
			_hashTable.Clear();
		}

		private void AddCommandParameter(ICommandParameter cp)
		{

			// A duplicate entry is ignored. The found event fires only on the step from one to two
			// entries, so a third linked parameter raises nothing; a new key starts a single-entry
			// group without an event.
			if (_hashTable.Contains(cp.Parameter))
			{
				CommandParameterCollection cpc = _hashTable[cp.Parameter] as CommandParameterCollection;
				if (cpc.Contains(cp)) return;
				cpc.Add(cp);
				if (cpc.Count == 2)
				{
					ValueEventArgs e = new ValueEventArgs(cpc);
					OnLinkedParametersFound(e);
				}
			}
			else
			{
				CommandParameterCollection cpc = new CommandParameterCollection();
				_hashTable.Add(cp.Parameter, cpc);
				cpc.Add(cp);
			}
		}

		public void AddCommand(IExecCommand execCommand)
		{
			foreach (ICommandParameter cp in execCommand.CommandParameters13)
			{
				AddCommandParameter(cp);
			}
			IOptionSupport opt = execCommand as IOptionSupport;
			if (opt != null && opt.Options != null)
			{
				// Only the third entry of each cutoff option's CommandParameters13 is grouped, and
				// that option collection's events are not subscribed.
				foreach (HOptionCutoffOnCalculatedProperty cutoffOption in opt.Options.Find<HOptionCutoffOnCalculatedProperty>())
				{
						AddCommandParameter(cutoffOption.CommandParameters13[2]);
				}
			}
			// Subscribing after the initial pass means these handlers cover only later changes to
			// the collection.
			execCommand.CommandParameters13.Clearing += new GenericCollectionChangeEventhandler<ICommandParameter>(CommandParameters_Clearing);
			execCommand.CommandParameters13.InsertComplete += new GenericCollectionChangeEventhandler<ICommandParameter>(CommandParameters_InsertComplete);
			execCommand.CommandParameters13.RemoveComplete += new GenericCollectionChangeEventhandler<ICommandParameter>(CommandParameters_RemoveComplete);
			// Recursion gives sub-commands the same treatment, so parameters across the whole tree
			// share one table.
			foreach (IExecCommand cmd in execCommand.Commands)
			{
				AddCommand(cmd);
			}
		}

		void CommandParameters_Clearing(GenericCollectionWithEvents<ICommandParameter> sender, GenericCollectionEventArgs<ICommandParameter> e)
		{
			foreach (ICommandParameter cp in sender)
			{
				this.RemoveCommandParameter(cp);
			}
		}

		void CommandParameters_InsertComplete(GenericCollectionWithEvents<ICommandParameter> sender, GenericCollectionEventArgs<ICommandParameter> e)
		{
			this.AddCommandParameter(e.Value);
		}

		void CommandParameters_RemoveComplete(GenericCollectionWithEvents<ICommandParameter> sender, GenericCollectionEventArgs<ICommandParameter> e)
		{
			this.RemoveCommandParameter(e.Value);
		}


		private void RemoveCommandParameter(ICommandParameter cp)
		{
			// The Hashtable indexer yields null for a missing key, so an unknown parameter is
			// skipped.
			CommandParameterCollection cpc = _hashTable[cp.Parameter] as CommandParameterCollection;
			if (cpc == null) return;
			if (cpc.Contains(cp)) cpc.Remove(cp);
			// Example: a group holding A and B loses B, leaving A alone, so the event reports that
			// the link has ended.
			if (cpc.Count == 1)
			{
				ValueEventArgs e = new ValueEventArgs(cpc);
				OnLinkedParametersRemoved(e);
			}
		}

		public void RemoveCommand(IExecCommand execCommand)
		{
			foreach (ICommandParameter cp in execCommand.CommandParameters13)
			{
				RemoveCommandParameter(cp);
			}
			foreach (IExecCommand cmd in execCommand.Commands)
			{
				RemoveCommand(cmd);
			}
			execCommand.CommandParameters13.Clearing -= new GenericCollectionChangeEventhandler<ICommandParameter>(CommandParameters_Clearing);
			execCommand.CommandParameters13.InsertComplete -= new GenericCollectionChangeEventhandler<ICommandParameter>(CommandParameters_InsertComplete);
			execCommand.CommandParameters13.RemoveComplete -= new GenericCollectionChangeEventhandler<ICommandParameter>(CommandParameters_RemoveComplete);
		}

		private void DataArrays_RemoveComplete(object sender, CollectionEventArgs e)
		{
			RemoveCommandParameter(e.Value as CommandParameter);
		}

		private void DataArrays_InsertComplete(object sender, CollectionEventArgs e)
		{
			AddCommandParameter(e.Value as CommandParameter);
		}

		private void DataArrays_Clearing(object sender, CollectionEventArgs e)
		{
			CommandParameterCollection c = sender as CommandParameterCollection;
			if (c == null) return;
			foreach (CommandParameter cp in c)
			{
				RemoveCommandParameter(cp);
			}
		}

		public CommandParameterCollection GetCommandParameters(IParameter p)
		{
			// Returns null when the parameter has never been seen.
			if (!_hashTable.ContainsKey(p)) return null;
			return _hashTable[p] as CommandParameterCollection;
		}

		public CommandParameterCollection GetCommandParameters(ICommandParameter cp)
		{
			// The fallback single-entry collection is not stored in the table.
			CommandParameterCollection c = GetCommandParameters(cp.Parameter);
			if (c == null)
			{
				c = new CommandParameterCollection();
				c.Add(cp);
			}
			return c;
		}

		private void _commandWatcher_CollectionChange(object sender, CollectionWatcherEventArgs e)
		{
			if (e.CollectionChangeType.Equals(CollectionChangeType.Remove))
				RemoveCommand(e.NewCommand);
			else if (e.CollectionChangeType.Equals(CollectionChangeType.Insert))
				AddCommand(e.NewCommand);
			else if (e.CollectionChangeType.Equals(CollectionChangeType.Set))
			{
				RemoveCommand(e.OldCommand);
				AddCommand(e.NewCommand);
			}
		}

		protected void OnLinkedParametersFound(ValueEventArgs e)
		{
			if (LinkedParametersFound != null) LinkedParametersFound(this, e);
		}
		protected void OnLinkedParametersRemoved(ValueEventArgs e)
		{
			if (LinkedParametersRemoved != null) LinkedParametersRemoved(this, e);
		}

		public void LinkParameter(ICommandParameter src, ICommandParameter dst)
		{
			// Every entry of both affected groups is gathered, so all of them can be taken out and
			// filed again under whatever their Parameter returns after the link.
			CommandParameterCollection cpc = new CommandParameterCollection();

			if (_hashTable.ContainsKey(src.Parameter))
			{
				cpc.AddRange(_hashTable[src.Parameter] as CommandParameterCollection);
			}
			if (_hashTable.ContainsKey(dst.Parameter))
			{
				cpc.AddRange(_hashTable[dst.Parameter] as CommandParameterCollection);
			}
			foreach (ICommandParameter cp in cpc)
			{
				RemoveCommandParameter(cp);
			}
            try
            {
                dst.LinkTo(src);
            }
            finally
            {
                AddCommandParameter(src);
                AddCommandParameter(dst);
                foreach (ICommandParameter cp in cpc)
                {
                    AddCommandParameter(cp);
                }
            }
        }

        public void UnlinkParameter(ICommandParameter dst)
        {
            // Removing before UnLink and adding after files dst under its post-unlink parameter,
            // raising the matching events.
            RemoveCommandParameter(dst);
            dst.UnLink();
            AddCommandParameter(dst);
        }

		public IEnumerable CommandParameterCollections
		{
			get
			{
				// Empty groups left behind by removals are yielded too.
				foreach (CommandParameterCollection cpc in _hashTable.Values)
				{
					yield return cpc;
				}
			}
		}

	}
}
