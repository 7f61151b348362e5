using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Collections;
using System;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// A type safe collection of HCalcPropertys
  /// </summary>
  public class HCalcPropertyCollection : CollectionBaseWithEvents, IPropertySearch<HCalcProperty>, IEnumerable<HCalcProperty>
  {
    #region need to overwrite methods for typesafe collection
    /// <summary>
    /// Adds a HCalcProperty to HCalcPropertyCollection
    /// </summary>
    /// <param name="property">HCalcProperty to add</param>
    public int Add(HCalcProperty property)
    {
      // Returns the index the property was stored at. Nothing here rejects duplicates, and the
      // lookups below return the first match.
      return List.Add(property);
    }
    /// <summary>
    /// Gets a HCalcProperty with a specified index from HCalcPropertyCollection
    /// </summary>
    public HCalcProperty this[int index]
    {
      // The "as" cast gives null instead of throwing when the stored item is not an HCalcProperty.
      get { return List[index] as HCalcProperty; }
      set { List[index] = value; }
    }
    /// <summary>
    /// Gets a HCalcProperty with a specified name from HCalcPropertyCollection
    /// </summary>
    [Obsolete("Please use FindPropertyByRole", true)]
    public HCalcProperty this[string name]
    {
      // Because this is marked Obsolete with error set, only members that are themselves Obsolete,
      // such as the SystemSignal indexer, can call it. Names are compared exactly and
      // case-sensitively, and the first match wins.
      get
      {
        foreach (HCalcProperty cp in this)
        {
          if (cp.Name.Equals(name))
            return cp;
        }
        return null;
      }
    }
    /// <summary>
    /// Gets a HCalcProperty with a specified SystemSignal from HCalcPropertyCollection
    /// </summary>
    [Obsolete("Please use FindPropertyByRole", false)]
    public HCalcProperty this[SystemSignal signal]
    {
      // Looks up by the enum member's name text, so a property matches only if its Name is exactly
      // that text.
      get { return this[signal.ToString()]; }
    }
    /// <summary>
    /// Gets a HCalcProperty with a specified RawProperty from HCalcPropertyCollection
    /// </summary>
    public HCalcProperty this[HRawProperty hp]
    {
      get
      {
        foreach (HCalcProperty cp in this)
        {
          // Equality is decided by hp's own Equals, so a null hp throws instead of returning null.
          if (hp.Equals(cp.HRawProperty))
            return cp;
        }
        return null;
      }
    }
    /// <summary>
    /// Remove the HCalcProperty to the HCalcPropertyCollection
    /// </summary>
    /// <param name="p">HCalcProperty to remove</param>
    public void Remove(HCalcProperty p)
    {
      List.Remove(p);
    }
    /// <summary>
    /// Returns the index of a specific HCalcProperty
    /// </summary>
    /// <param name="p">HCalcProperty</param>
    public int IndexOf(HCalcProperty p)
    {
      return List.IndexOf(p);
    }
    /// <summary>
    /// Returns whether the collection contains a HCalcProperty with a specific name
    /// </summary>
    public bool Contains(string name)
    {
      // Uses the same exact, case-sensitive name match as the name indexer. It stops at the first
      // hit.
      foreach (HCalcProperty cp in this)
      {
        if (cp.Name.Equals(name))
          return true;
      }
      return false;
    }
    /// <summary>
    /// Returns whether the collection contains a HCalcProperty with a specific SystemSignal
    /// </summary>
    public bool Contains(SystemSignal signal)
    {
      // A property counts only if its Name equals the SystemSignal member name.
      return this.Contains(signal.ToString());
    }

    /// <summary>
    /// Returns whether the collection contains a HCalcProperty with a specific RawProperty
    /// </summary>
    public bool Contains(HRawProperty hp)
    {
      foreach (HCalcProperty cp in this)
      {
        if (hp.Equals(cp.HRawProperty))
          return true;
      }
      return false;
    }
    /// <summary>
    /// Returns whether the collection contains a specific HCalcProperty
    /// </summary>
    public bool Contains(HCalcProperty cp)
    {
      return List.Contains(cp);
    }
    #endregion

    #region search with Module objects and signal roles.
    /// <summary>
    /// Find a property that has the signal role signal and is of module parentRole from the collection.
    /// </summary>
    /// <param name="parentRole">Module role of the parent module</param>
    /// <param name="signal">system signal of the searched property.</param>
    /// <returns>Returns null value if the searched property is not in the collection</returns>
    public HCalcProperty FindPropertyByRole(string parentRole, SystemSignal signal)
    {
      // The item role is the signal name prefixed with "Calc". For a parent role "P" and
      // SystemSignal.Time, the RoleUri searched for is "P.CalcTime".
      string itemRole = "Calc" + signal.ToString();
      return FindPropertyByRole(parentRole, itemRole);
    }

    /// <summary>
    /// Find a property that has the role itemRole within the module role parentRole
    /// </summary>
    /// <param name="parentRole">Module role of the parent module</param>
    /// <param name="itemRole">role of the searched property</param>
    /// <returns>Returns null value if the searched property is not in the collection</returns>
    public HCalcProperty FindPropertyByRole(string parentRole, string itemRole)
    {
      string itemRoleUri = parentRole + "." + itemRole;
      return FindPropertyByRole(itemRoleUri);
    }

    /// <summary>
    /// Find a property that has the role itemRoleUri
    /// </summary>
    /// <param name="itemRoleUri">a RoleUri given as string</param>
    /// <returns>Returns null value if the searched property is not in the collection</returns>
    public HCalcProperty FindPropertyByRole(string itemRoleUri)
    {
      // Linear scan with an exact RoleUri match. Returns null for an empty collection or when
      // nothing matches.
      foreach (HCalcProperty cp in this)
        if (cp.RoleUri.Equals(itemRoleUri))
          return cp;
      return null;
    }

    #endregion

    #region module specific search
    /// <summary>
    /// This shortcut always searches the first ElectroChemInterface module, at index 0.
    /// </summary>
    public HCalcProperty SearchProperty(SystemSignal systemSignal) { return this.SearchProperty(ModuleRole.ElectroChemInterface, 0, systemSignal); }
    /// <summary>
    /// Search specific signals with RoleUri.
    /// </summary>
    /// <param name="itemRoleUri">RoleUri for the signal.</param>
    /// <returns></returns>
    public HCalcProperty SearchProperty(string itemRoleUri) { return new PropertySearch<HCalcProperty>(this).SearchProperty(itemRoleUri); }
    /// <summary>
    /// Search specific signals with moduleRole and signalRole.
    /// </summary>
    /// <param name="moduleRole"></param>
    /// <param name="signalRole"></param>
    /// <returns></returns>
    public HCalcProperty SearchProperty(string moduleRole, string signalRole) { return new PropertySearch<HCalcProperty>(this).SearchProperty(moduleRole, signalRole); }
    /// <summary>
    /// Search specific signals with moduleRole, module object, and signalRole.
    /// </summary>
    /// <param name="module"></param>
    /// <param name="signalRole"></param>
    /// <returns></returns>
    public HCalcProperty SearchProperty(HRenteriaModuleBase module, string signalRole) { return new PropertySearch<HCalcProperty>(this).SearchProperty(module, signalRole); }
    public HCalcProperty SearchProperty(HRenteriaModuleBase module, SystemSignal systemSignal) { return new PropertySearch<HCalcProperty>(this).SearchProperty(module, systemSignal); }
    /// <summary>
    /// Search specific signals with moduleRole, index of the module, and signalRole.
    /// </summary>
    /// <param name="moduleRole"></param>
    /// <param name="index"></param>
    /// <param name="signalRole"></param>
    /// <returns></returns>
    public HCalcProperty SearchProperty(ModuleRole moduleRole, int index, string signalRole) { return new PropertySearch<HCalcProperty>(this).SearchProperty(moduleRole, index, signalRole); }
    public HCalcProperty SearchProperty(ModuleRole moduleRole, int index, SystemSignal systemSignal) { return new PropertySearch<HCalcProperty>(this).SearchProperty(moduleRole, index, systemSignal); }

    #endregion
    /// <summary>
    /// Hides the non-generic enumerator, so the foreach lookups above run through this one. Cast
    /// throws InvalidCastException while enumerating if a stored item is not an HCalcProperty.
    /// </summary>
    public IEnumerator<HCalcProperty> GetEnumerator()
    {
      return this.InnerList.Cast<HCalcProperty>().GetEnumerator();
    }
  }
}
