/*
 * Records a link across several parameters so it can be undone and redone through a
 * ParameterLinkWatcher. The constructor snapshots the group the watcher reports for each given
 * parameter, plus every member's current value. Undo unlinks everything but the overall source,
 * restores the saved values and rebuilds each snapshot group. Redo splits those groups and joins
 * every member under one base. Both return the Parent of each parameter passed in.
 */
using LanvaVan.Shared.ParameterLinkView;
using LanvaVan.Utils.Sequencer;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Shared
{
    class UndoRedoLink
        : UndoRedoAction
    {
        readonly ParameterLinkWatcher _watcher;

        /// <summary>
        /// Keyed by each parameter passed in, mapping to the group it belonged to before linking; a
        /// repeated parameter in before makes Add throw.
        /// </summary>
        readonly Dictionary<ICommandParameter, List<ICommandParameter>> _before;

        /// <summary>
        /// Holds values from before linking. It is written with the indexer, so a parameter that
        /// appears in two snapshot groups does not throw.
        /// </summary>
        readonly Dictionary<ICommandParameter, object> _values = new Dictionary<ICommandParameter, object>();

        public UndoRedoLink(ParameterLinkWatcher watcher, IEnumerable<ICommandParameter> before)
        {
            this._watcher = watcher;
            this._before = new Dictionary<ICommandParameter, List<ICommandParameter>>();
            foreach (var parameter in before)
            {
                this._before.Add(
                    parameter,
                    new List<ICommandParameter>(
                        this._watcher.GetCommandParameters(parameter).OfType<ICommandParameter>()));
            }
            foreach (var parameter in this._before.Values.SelectMany(group => group))
            {
                this._values[parameter] = parameter.Value;
            }
        }

        public override string Text
        {
            get { return "Link " + this._before.Count + " parameters"; }
        }

        public override IEnumerable<IExecCommand> Undo()
        {
            // This query is lazy, so both DetermineSourceParameter and the loop below enumerate it
            // again from the snapshot.
            var all = this._before.Values.SelectMany(cpc => cpc.OfType<ICommandParameter>());
            var source = DetermineSourceParameter(all);
            foreach (var parameter in all)
            {
                if (parameter != source)
                {
                    // Unlinked, the parameter keeps a copy of the linked value; it gets back its own.
                    this._watcher.UnlinkParameter(parameter);
                    parameter.Value = this._values[parameter];
                }
            }
            foreach (var group in this._before.Values)
            {
                // When a group has no source, its first member becomes the base the others are
                // linked to, recreating that group.
                var @base = DetermineSourceParameter(group) ?? group.First();
                foreach (var parameter in group)
                {
                    if (parameter != @base)
                    {
                        this._watcher.LinkParameter(@base, parameter);
                    }
                }
            }
            return this._before.Keys.Select(cp => cp.Parent);
        }

        public override IEnumerable<IExecCommand> Redo()
        {
            foreach (var group in this._before.Values)
            {
                var source = DetermineSourceParameter(group);
                foreach (var parameter in group)
                {
                    if (parameter != source)
                    {
                        this._watcher.UnlinkParameter(parameter);
                    }
                }
            }
            var all = this._before.Values.SelectMany(cpc => cpc.OfType<ICommandParameter>());
            // With no source anywhere, the first member of the first group becomes the base; with
            // no parameters at all, First throws.
            var @base = DetermineSourceParameter(all) ?? all.First();
            foreach (var parameter in all)
            {
                if (parameter != @base)
                {
                    this._watcher.LinkParameter(@base, parameter);
                }
            }
            return this._before.Keys.Select(cp => cp.Parent);
        }
    }
}
