/*
 * Records unlinking one parameter from its group so it can be undone and redone. The group is
 * snapshotted from the watcher at construction, and both directions return the Parent of every
 * member of that snapshot.
 */
using LanvaVan.Shared.ParameterLinkView;
using LanvaVan.Utils.Sequencer;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Shared
{
    class UndoRedoUnlink
        : UndoRedoAction
    {
        readonly ParameterLinkWatcher _watcher;
        readonly ICommandParameter _parameter;
        readonly List<ICommandParameter> _before;

        public UndoRedoUnlink(ParameterLinkWatcher watcher, ICommandParameter parameter)
        {
            this._watcher = watcher;
            this._parameter = parameter;
            this._before = new List<ICommandParameter>(
                this._watcher.GetCommandParameters(parameter).OfType<ICommandParameter>());
        }

        public override string Text
        {
            get { return "Unlink \"" + this._parameter.Text + "\""; }
        }

        /// <summary>
        /// If the unlinked parameter was the source, every other member is linked back to it;
        /// otherwise only this parameter is relinked.
        /// </summary>
        public override IEnumerable<IExecCommand> Undo()
        {
            var source = DetermineSourceParameter(this._before);
            if (this._parameter == source)
            {
                foreach (var parameter in this._before)
                {
                    if (parameter != source)
                    {
                        this._watcher.LinkParameter(source, parameter);
                    }
                }
            }
            else
            {
                // Without a source, the first other member is used; First throws if the group held
                // only this parameter.
                if (source == null) source = this._before.First(parameter => parameter != this._parameter);
                this._watcher.LinkParameter(source, this._parameter);
            }
            return this._before.Select(cp => cp.Parent);
        }

        public override IEnumerable<IExecCommand> Redo()
        {
            var source = DetermineSourceParameter(this._before);
            // When the parameter is the source, every other member is unlinked instead of the
            // source itself, mirroring the Undo branch above.
            if (this._parameter == source)
            {
                foreach (var parameter in this._before)
                {
                    if (parameter != source)
                    {
                        this._watcher.UnlinkParameter(parameter);
                    }
                }
            }
            else
            {
                this._watcher.UnlinkParameter(this._parameter);
            }
            return this._before.Select(cp => cp.Parent);
        }
    }
}
