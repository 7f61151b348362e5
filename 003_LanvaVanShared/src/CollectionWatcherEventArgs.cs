/*
 * Event data for a change in a command collection: it carries the command that owns the
 * collection, the kind of change, and the old and new commands held in the base
 * CollectionEventArgs.
 */
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared
{
  public class CollectionWatcherEventArgs : CollectionEventArgs
  {
    readonly IExecCommand _collectionOwner;
    readonly CollectionChangeType _collectionChangeType;
    public CollectionWatcherEventArgs(
      IExecCommand collectionOwner,
      CollectionChangeType collectionChangeType,
      IExecCommand newCommand)
      : base(newCommand)
    {
      this._collectionOwner = collectionOwner;
      this._collectionChangeType = collectionChangeType;
    }
    /// <summary>
    /// The old-and-new overload stands for a replacement, so it fixes the change type to Set.
    /// </summary>
    public CollectionWatcherEventArgs(IExecCommand collectionOwner, IExecCommand oldCommand, IExecCommand newCommand)
      : base(oldCommand, newCommand)
    {
      this._collectionOwner = collectionOwner;
      this._collectionChangeType = CollectionChangeType.Set;
    }
    public CollectionChangeType CollectionChangeType { get { return _collectionChangeType; } }
    public IExecCommand CollectionOwner { get { return _collectionOwner; } }
    /// <summary>
    /// The value is read with "as", so this returns null when the stored value is not an
    /// IExecCommand.
    /// </summary>
    public IExecCommand NewCommand { get { return Value as IExecCommand; } }
    public IExecCommand OldCommand { get { return OldValue as IExecCommand; } }
  }
}
