/*
 * Undo and redo records for editing rows of a command tree. Each action stores where commands sit
 * under their parents and moves them in or out of those parents' Commands lists. A delete records
 * positions before removal, an insert records them after insertion and swaps the two directions,
 * and a move pairs a delete taken before the move with an insert taken after it. Undo and Redo
 * return the commands they moved.
 */
using LanvaVan.Utils.Sequencer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Shared
{

    abstract class UndoRedoAction
    {
        public abstract string Text { get; }
        public abstract IEnumerable<IExecCommand> Undo();
        public abstract IEnumerable<IExecCommand> Redo();

        /// <summary>
        /// Picks the first InOut parameter, else the first Out parameter, else null; e.g.
        /// parameters Out then InOut give the InOut one.
        /// </summary>
        protected static ICommandParameter DetermineSourceParameter(IEnumerable<ICommandParameter> cps)
        {
            ICommandParameter source =
                cps.Where((cp) => cp.Direction == IParameterDirection.InOut).FirstOrDefault();
            if (source == null)
            {
                source = cps.Where((cp) => cp.Direction == IParameterDirection.Out).FirstOrDefault();
            }

            return source;
        }
    }

    class UndoRedoDelete
        : UndoRedoAction
    {
        readonly Dictionary<IExecCommand, IExecCommand> _parents =
                 new Dictionary<IExecCommand, IExecCommand>();

        readonly Dictionary<IExecCommand, int> _indices =
                 new Dictionary<IExecCommand, int>();

        /// <summary>
        /// Only commands whose parent is not itself in the set are recorded, since a removed
        /// subtree comes back with its parent. They are kept in ascending index order: for rows 2
        /// and 5 of one parent, row 2 goes back first, so row 5 lands where it was.
        /// </summary>
        public UndoRedoDelete(IEnumerable<IExecCommand> commands)
        {
            // find out all the parents of the commands being deleted that are not going to be deleted itself
            // also, store their initial indices so we can put them back into place later
            foreach (IExecCommand command in
                     commands.Where((command) => !commands.Contains(command.Parent))
                             .OrderBy((command) => command.Parent.Commands.IndexOf(command)))
            {
                _parents.Add(command, command.Parent);
                _indices.Add(command, command.Parent.Commands.IndexOf(command));
            }
        }

        public override string Text
        {
            get
            {
                // One recorded command shows its own text; any other count gives e.g. "Delete 3
                // rows".
                if (_parents.Count == 1)
                {
                    return String.Format("Delete \"{0}\"", _parents.Keys.First().Text);
                }
                else
                {
                    return String.Format("Delete {0} rows", _parents.Count);
                }
            }
        }

        public override IEnumerable<IExecCommand> Undo()
        {
            foreach (IExecCommand child in _parents.Keys)
            {
                _parents[child].Commands.Insert(_indices[child], child);
            }

            return _parents.Keys;
        }

        /// <summary>
        /// Removes each recorded command from its recorded parent.
        /// </summary>
        public override IEnumerable<IExecCommand> Redo()
        {
            foreach (IExecCommand child in _parents.Keys)
            {
                _parents[child].Commands.Remove(child);
            }

            return _parents.Keys;
        }
    }

    class UndoRedoInsert
        : UndoRedoDelete
    {
        public UndoRedoInsert(IEnumerable<IExecCommand> commands)          
            : base(commands)
        {
        }

        /// <summary>
        /// Records positions after the insertion, so removing is the undo and reinserting at those
        /// indices is the redo.
        /// </summary>
        public override string Text
        {
            get { return base.Text.Replace("Delete", "Insert"); }
        }

        public override IEnumerable<IExecCommand> Undo()
        {
            return base.Redo();
        }

        public override IEnumerable<IExecCommand> Redo()
        {
            return base.Undo();
        }
    }

    class UndoRedoMove
        : UndoRedoAction
    {
        readonly UndoRedoDelete _deleteAction;
        UndoRedoInsert _insertAction;

        public UndoRedoMove(IEnumerable<IExecCommand> before)
        {
            _deleteAction = new UndoRedoDelete(before);
        }

        /// <summary>
        /// Must be called with the moved commands in their new places before Undo or Redo, which
        /// both use _insertAction.
        /// </summary>
        public void After(IEnumerable<IExecCommand> after)
        {
            _insertAction = new UndoRedoInsert(after);
        }

        public override string Text
        {
            get { return _deleteAction.Text.Replace("Delete", "Move"); }
        }

        /// <summary>
        /// Undo removes the commands from their new places, then puts them back where they were;
        /// Redo does the reverse.
        /// </summary>
        public override IEnumerable<IExecCommand> Undo()
        {
            _insertAction.Undo();
            return _deleteAction.Undo();
        }

        public override IEnumerable<IExecCommand> Redo()
        {
            _deleteAction.Redo();
            return _insertAction.Redo();
        }
    }
}
