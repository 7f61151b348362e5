/*
 * Chains filters so that each one narrows the commands found by its parent. Setting SubFilter
 * links the child back to its parent. Result on a child first evaluates the parent, then searches
 * within each command the parent returned, using the subclass's FilterFunction. Handlers on the
 * Selectors collection keep every selector's Filter reference pointed at the filter that holds it.
 * Cloning and deserialization both rebuild these subscriptions on the right instance.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using System;
using LanvaVan.Utils.Collections;
using System.Runtime.Serialization;

namespace LanvaVan.Shared.FilterAndSelect
{
  /// <summary>
  /// Base class for a filter
  /// </summary>
  [Serializable()]
  public abstract class FilterBase : ICloneable, IDeserializationCallback
  {
    private FilterBase _subFilter;
    private FilterBase _parentFilter;
    private readonly string _name;
    private GenericCollectionWithEvents<Selector> _selectors;

    #region constructor
    /// <summary>
    /// Define new Filter
    /// </summary>
    /// <param name="name">The name of the filter</param>
    public FilterBase(string name)
    {
      _name = name;
      _selectors = new GenericCollectionWithEvents<Selector>();
      SubscribeToEvents(_selectors);
    }
    #endregion

    #region public properties
    /// <summary>
    /// Get the Name property.
    /// </summary>
    public string Name
    {
      get
      {
        return _name;
      }
    }

    /// <summary>
    /// Get the ParentFilter property.
    /// </summary>
    public FilterBase ParentFilter
    {
      get
      {
        return _parentFilter;
      }
    }

    /// <summary>
    /// Get/Set the SubFilter property.
    /// </summary>
    public FilterBase SubFilter
    {
      get
      {
        return _subFilter;
      }
      set
      {
        // Only this setter assigns the parent link, so a filter joins a chain only through it;
        // assigning null leaves the old child's parent link in place.
        _subFilter = value;
        if (_subFilter != null)
          _subFilter._parentFilter = this;
      }
    }

    /// <summary>
    /// Get the Selectors property.
    /// </summary>
    public GenericCollectionWithEvents<Selector> Selectors
    {
      get
      {
        return _selectors;
      }
    }
    #endregion

    #region public methods
    public IList<ICommand> Result(ICommand command)
    {
      // Example: with parent A and child B, B returns the matches found under each result of A. If
      // that yields nothing, B searches the whole given command as if it had no parent.
      if (ParentFilter != null)
      {
        List<ICommand> resultList = new List<ICommand>();
        foreach (ICommand parentCommand in ParentFilter.Result(command))
          resultList.AddRange(CommandModel.CollectCommands<ICommand>(parentCommand, FilterFunction, null));

        if (resultList.Count > 0)
          return resultList;
      }

      return CommandModel.CollectCommands<ICommand>(command, FilterFunction, null);
    }

    public override string ToString()
    {
      // Returns the default object text; some concrete filters override this with their own text.
      return base.ToString();
    }
    #endregion

    #region virtual implementation
    /// <summary>
    /// Method to determine who this filter is matching
    /// </summary>
    /// <param name="command">object to map</param>
    /// <returns>true if it is matching with this filter</returns>
    protected abstract bool FilterFunction(ICommand command);

    protected void SubscribeToEvents(GenericCollectionWithEvents<Selector> collection)
    {
      collection.InsertComplete += new GenericCollectionChangeEventhandler<Selector>(_selectors_InsertComplete);
      collection.RemoveComplete += new GenericCollectionChangeEventhandler<Selector>(_selectors_RemoveComplete);
      collection.Clearing += new GenericCollectionChangeEventhandler<Selector>(_selectors_Clearing);
    }
    /// <summary>
    /// Unsubscribe from the collection events
    /// </summary>
    /// <param name="collection">collection</param>
    protected void UnSubscribeToEvents(GenericCollectionWithEvents<Selector> collection)
    {
      collection.InsertComplete -= new GenericCollectionChangeEventhandler<Selector>(_selectors_InsertComplete);
      collection.RemoveComplete -= new GenericCollectionChangeEventhandler<Selector>(_selectors_RemoveComplete);
      collection.Clearing -= new GenericCollectionChangeEventhandler<Selector>(_selectors_Clearing);
    }

    private void _selectors_InsertComplete(object sender, GenericCollectionEventArgs<Selector> e)
    {
      // Inserting a selector into this filter's collection claims it, overwriting any Filter it
      // had before.
      e.Value.Filter = this;
    }

    private void _selectors_RemoveComplete(object sender, GenericCollectionEventArgs<Selector> e)
    {
      e.Value.Filter = null;
    }

    private void _selectors_Clearing(object sender, GenericCollectionEventArgs<Selector> e)
    {
      foreach (Selector selector in _selectors)
        selector.Filter = null;
    }
    #endregion

    #region implemented interface ICloneable
    public object Clone()
    {
      // MemberwiseClone shares the sub-filter and the selector collection with the original, so
      // both are replaced. The sub-filter gets its own clone, linked back to the copy through the
      // SubFilter setter. The collection becomes a new one whose events point at the copy, and
      // each cloned selector added to it gets the copy as its Filter.
      FilterBase copyOfFilter = this.MemberwiseClone() as FilterBase;
      if (SubFilter != null)
        copyOfFilter.SubFilter = SubFilter.Clone() as FilterBase;

      copyOfFilter._selectors = new GenericCollectionWithEvents<Selector>();
      copyOfFilter.SubscribeToEvents(copyOfFilter._selectors);

      foreach (Selector selector in this.Selectors)
        copyOfFilter.Selectors.Add(selector.Clone() as Selector);

      return copyOfFilter;
    }
    #endregion

    #region implemented IDeserializationCallback Members
    public void OnDeserialization(object sender)
    {
      //first unsubscribe (if not already done)
      if (_selectors != null)
        UnSubscribeToEvents(_selectors);
      // deserialization bug in GenericCollectionWithEvents?
      if (_selectors == null)
        _selectors = new GenericCollectionWithEvents<Selector>();

      // Removing the handlers first keeps them from being registered twice if they survived
      // deserialization; a missing collection is replaced by an empty one.
      SubscribeToEvents(_selectors);
    }
    #endregion
  }
}
