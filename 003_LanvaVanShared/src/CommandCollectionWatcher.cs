/*
 * Tracks changes to a command's child collection and to every collection below it, by keeping one
 * nested watcher per child command. Assigning CommandToWatch first detaches from the previous
 * command, then subscribes to the new command's insert, remove and clear events and builds a child
 * watcher for each existing child. Each child watcher does the same in its constructor, so one
 * assignment builds the whole tree. Changes at any depth bubble up through the child watchers'
 * events, so a listener on the root sees every change below it.
 */
using LanvaVan.Renteria.Options;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using System;
using System.Collections;

namespace LanvaVan.Shared
{
		public class CommandCollectionWatcher : IDisposable
		{

			#region EVENTS
			/// <summary>
			/// Relayed changes from deeper levels keep their original args, so the command named in
			/// the args is the one whose collection changed, not necessarily CommandToWatch.
			/// </summary>
			public event CollectionWatcherChangeHandler CollectionChange;
			
			public delegate void CollectionWatcherChangeHandler(object sender, CollectionWatcherEventArgs e);
			#endregion

      #region CONSTRUCTOR / DISPOSE
      public CommandCollectionWatcher()
			{
				_childCommandWatchers  = new Hashtable();
			}

      public CommandCollectionWatcher(IExecCommand commandToWatch): this()
			{
				CommandToWatch  = commandToWatch;
			}

			~CommandCollectionWatcher()
			{
				// The finalizer path only marks the object disposed and leaves event subscriptions
				// untouched.
				Dispose(false);
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
      } 

      protected virtual void Dispose(bool disposing)
			{
				if (!_disposed)
				{
					if (disposing)
					{
						// Clearing the property runs the setter's detach branch, which unhooks the
						// collection events and disposes every child watcher.
						CommandToWatch	= null;
					}

					_disposed		= true;
				}
      }
      #endregion

      protected void OnCollectionChange(CollectionWatcherEventArgs e)
			{
				if (CollectionChange != null)
					CollectionChange(this, e);
			}

			#region PROPERTIES
      /// <summary>
			/// Gets/sets the command whose child commands are watched.
			/// </summary>
			public IExecCommand CommandToWatch
			{
				get
				{
					return _commandToWatch;
				}
				set
				{
					
					// Both branches skip HOption, so an HOption is always treated as a leaf whose
					// Commands collection is never watched.
					if (_commandToWatch != null && !(_commandToWatch is HOption))
					{
						foreach (CommandCollectionWatcher watcher in _childCommandWatchers.Values)
						{
							watcher.CollectionChange -= new CollectionWatcherChangeHandler(ChildWatcher_CollectionChange);
							watcher.Dispose();
						}
						_childCommandWatchers.Clear();
						_commandToWatch.Commands.InsertComplete -= new CollectionChangeEventhandler(Commands_InsertComplete);
						_commandToWatch.Commands.RemoveComplete -= new CollectionChangeEventhandler(Commands_RemoveComplete);
						_commandToWatch.Commands.Clearing -= new CollectionChangeEventhandler(Commands_Clearing);
					}
					_commandToWatch	= value;
					
					if (_commandToWatch != null && !(_commandToWatch is HOption))
					{
						// Hashtable.Add throws ArgumentException if the same command instance
						// occurs twice in the collection.
						foreach (IExecCommand cmd in _commandToWatch.Commands)
						{
							CommandCollectionWatcher watcher    = new CommandCollectionWatcher(cmd);
							watcher.CollectionChange			+= new CollectionWatcherChangeHandler(ChildWatcher_CollectionChange);
							_childCommandWatchers.Add(cmd, watcher);
						}
						_commandToWatch.Commands.InsertComplete		+= new CollectionChangeEventhandler(Commands_InsertComplete);
						_commandToWatch.Commands.RemoveComplete		+= new CollectionChangeEventhandler(Commands_RemoveComplete);
						_commandToWatch.Commands.Clearing			+= new CollectionChangeEventhandler(Commands_Clearing);
					}
				}
			}
      #endregion

      #region EVENTHANDLER

      private void Commands_RemoveComplete(object sender, CollectionEventArgs e)
			{
				// Child watchers are keyed by the command instance itself, so the lookup uses the
				// removed object.
				CommandCollectionWatcher watcher    = _childCommandWatchers[e.Value] as CommandCollectionWatcher;
				_childCommandWatchers.Remove(e.Value);
				watcher.CollectionChange    -= new CollectionWatcherChangeHandler(ChildWatcher_CollectionChange);
				watcher.Dispose();
				OnCollectionChange(new CollectionWatcherEventArgs(_commandToWatch, CollectionChangeType.Remove, e.Value as IExecCommand));
			}

			private void Commands_InsertComplete(object sender, CollectionEventArgs e)
			{
				CommandCollectionWatcher watcher    = new CommandCollectionWatcher(e.Value as IExecCommand);
				_childCommandWatchers.Add(e.Value, watcher);
				watcher.CollectionChange    += new CollectionWatcherChangeHandler(ChildWatcher_CollectionChange);
				// Only the notification is guarded: an exception from a listener is shown through
				// ErrorBox rather than thrown back into the collection's insert.
				try
				{
					OnCollectionChange(new CollectionWatcherEventArgs(_commandToWatch, CollectionChangeType.Insert, e.Value as IExecCommand));
				}
				catch (Exception ex)
				{
					ErrorBox.Show(ex);
				}
				
			}

			private void Commands_Clearing(object sender, CollectionEventArgs e)
			{
				foreach (CommandCollectionWatcher watcher in _childCommandWatchers.Values)
				{
					// Disposing a child sets its CommandToWatch to null, which in turn releases
					// that child's own subtree.
					watcher.Dispose();
				}
				_childCommandWatchers.Clear();
				// A clear names no single command, so the changed command is passed as null.
				OnCollectionChange(new CollectionWatcherEventArgs(_commandToWatch, CollectionChangeType.Clear, null));
			}

			

			private void ChildWatcher_CollectionChange(object sender, CollectionWatcherEventArgs e)
			{
				OnCollectionChange(e);
			}
      #endregion

      #region FIELDS

      /// <summary>
      /// Maps each child command to the watcher that observes that child's own Commands collection.
      /// </summary>
      private readonly Hashtable  _childCommandWatchers;
      private bool              _disposed;
      private IExecCommand      _commandToWatch;
			#endregion
		}
}
