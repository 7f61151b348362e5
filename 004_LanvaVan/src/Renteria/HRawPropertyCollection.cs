/*
 * Holds raw properties in the base collection's list and finds them by name, system signal, list
 * position, role URI or subtype. Name, signal and role lookups are linear scans that return the
 * first match or null. CollectProperties gathers the raw properties tied to one module across
 * three passes over the subtype lists and skips entries already added. Each SearchProperty
 * overload hands the work to a new PropertySearch over this collection, with SearchForRawProperty
 * turned on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Renteria
{
    [Serializable]
	public class HRawPropertyCollection : 
		LanvaVan.Utils.Collections.CollectionBaseWithEvents, 
		IPropertySearch<HRawProperty>,
		IEnumerable<HRawProperty>
    {
        public int Add(HRawProperty property)
        {
            return List.Add(property);
        }

		/// <summary>
		/// Compares names with ==, which is ordinal and case-sensitive, so "time" does not find
		/// "Time"; if two properties share a name, the earlier one in the list wins.
		/// </summary>
		public HRawProperty this[string name]
		{
			get
			{
				foreach (HRawProperty property in this)
				{
                    if (property.Name == name)
                    {
						return property;
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Matches a property whose Name equals the enum member's name; for example
		/// SystemSignal.Time looks up "Time", the name HRawPropertyTime gives itself.
		/// </summary>
		public HRawProperty this[SystemSignal signal]
		{
            get { return this[signal.ToString()]; }
		}
		public bool Contains(string name)
		{
		    return this[name] != null;
		}

		public HRawProperty this[int index]
		{
			// The "as" cast gives null, not an exception, if the stored element is not an
			// HRawProperty.
			get { return List[index] as HRawProperty; }
			set { List[index] = value; }
		}

		public int IndexOf(HRawProperty p)
		{
			return List.IndexOf(p);
		}

		public void Remove(HRawProperty p)
		{
			List.Remove(p);
		}

		public bool Contains(HRawProperty p)
		{
			return List.Contains(p);
		}

		#region Collect methods
        /// <summary>
        /// Lazy iterator: the filter runs only while the caller enumerates, so it sees the
        /// collection as it is at that moment.
        /// </summary>
        public IEnumerable<HRawPropertyGetValue> HRawPropertyGetValues
        {
            get
            {
                foreach (var rawProperty in this)
                {
                    if (rawProperty is HRawPropertyGetValue)
                    {
                        yield return (HRawPropertyGetValue) rawProperty;
                    }
                }
            }
        }
		/// <summary>
		/// The "is" test also takes subclasses of T, so asking for HRawProperty returns every
		/// element; each call builds a new list in collection order.
		/// </summary>
		public List<T> CollectHRawProperty<T>() where T : HRawProperty
		{
			List<T> list = new List<T>();
			foreach (HRawProperty rawProp in this)
			{
                if (rawProp is T)
				{
					list.Add((T) rawProp);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the first property whose RoleUri equals roleUri, or null when none does.
		/// </summary>
		public HRawProperty FindProperty(string roleUri)
		{
			foreach (HRawProperty prop in this)
			{
				if (prop.RoleUri.Equals(roleUri))
				{
					return prop;
				}
			}

			return null;
		}

        #endregion

        /// <summary>
        /// Pass one takes GetValue properties owned by the module, pass two takes Adc164 get-value
        /// properties whose GetSetValueObject targets it, and pass three takes Adc164 properties
        /// picked by module type; list.Contains keeps each property once.
        /// </summary>
        [Obsolete("TobeRemoved (jd 123)")]
        public List<HRawProperty> CollectProperties(HRenteriaModuleBase renteriaModule)
        {
            var list = new List<HRawProperty>();

            foreach (HRawPropertyGetValue rp in CollectHRawProperty<HRawPropertyGetValue>())
            {
                if (rp.HRenteriaModule == renteriaModule)
                {
                    if (!list.Contains(rp))
                        list.Add(rp);
                }
            }

			foreach (HRawPropertyAdc164GetValue rp in CollectHRawProperty<HRawPropertyAdc164GetValue>())
			{
				if (rp.GetSetValueObject !=  null && rp.GetSetValueObject.Target.Equals(renteriaModule))
				{
					if (!list.Contains(rp))
						list.Add(rp);
				}
			}
			
            foreach (HRawProperty rp in CollectHRawProperty<HRawPropertyAdc164>())
            {
                bool skip = false;

                // The else-if chain means that for an HpX1000, HFra2 or HExternal module only the
                // display-name prefix decides, and the property's own module is never compared.
                var hpX1000 = renteriaModule as HpX1000;
                if (hpX1000 != null)
                {
                    if (rp.GetDisplayName().StartsWith("pX1000"))
                    {
                        skip = true;
                    }
                }
                else if (renteriaModule is HFra2)
                {
                    if (rp.GetDisplayName().StartsWith("FRA"))
                    {
                        skip = true;
                    }
                }
                else if (renteriaModule is LanvaVan.Renteria.External.HExternal)
                {
                    if (rp.GetDisplayName().StartsWith("External"))
                    {
                        skip = true;
                    }
                }
                else if (renteriaModule == rp.HRenteriaModule)
                {
                    skip = true;
                }

                // A true flag means "add"; for example, with an HFra2 module, any Adc164 property
                // whose display name starts with "FRA" is added, whichever module owns it.
                if (skip)
                {
                    if (!list.Contains(rp))
                    {
                        list.Add(rp);
                    }
                }
            }
            return list;
        }


        public HRawProperty SearchProperty(SystemSignal systemSignal)
        {
            // Without a module this defaults to the first (index 0) ElectroChemInterface module.
            return SearchProperty(ModuleRole.ElectroChemInterface, 0, systemSignal);
        }
        public HRawProperty SearchProperty(string itemRoleUri)
        {
        	// No search object is cached, so each call starts from a fresh PropertySearch.
        	var search = new PropertySearch<HRawProperty>(this);
			search.SearchForRawProperty = true;
            return search.SearchProperty(itemRoleUri);
        }
        public HRawProperty SearchProperty(string moduleRole, string signalRole)
        {
			var search = new PropertySearch<HRawProperty>(this);
			search.SearchForRawProperty = true;
        	return search.SearchProperty(moduleRole, signalRole);
        }
        public HRawProperty SearchProperty(HRenteriaModuleBase module, string signalRole)
        {
			var search = new PropertySearch<HRawProperty>(this);
			search.SearchForRawProperty = true;
        	return search.SearchProperty(module, signalRole); 
        }
        public HRawProperty SearchProperty(HRenteriaModuleBase module, SystemSignal systemSignal)
        {
			var search = new PropertySearch<HRawProperty>(this);
			search.SearchForRawProperty = true;
        	return search.SearchProperty(module, systemSignal);
        }
        public HRawProperty SearchProperty(ModuleRole moduleRole, int index, string signalRole)
        {
			var search = new PropertySearch<HRawProperty>(this);
			search.SearchForRawProperty = true;
        	return search.SearchProperty(moduleRole, index, signalRole);
        }
        public HRawProperty SearchProperty(ModuleRole moduleRole, int index, SystemSignal systemSignal)
        {
			var search = new PropertySearch<HRawProperty>(this);
			search.SearchForRawProperty = true;
        	return search.SearchProperty(moduleRole, index, systemSignal);
        }

		public IEnumerator<HRawProperty> GetEnumerator()
		{
			// Cast throws InvalidCastException once enumeration reaches an element that is not an
			// HRawProperty.
			return this.InnerList.Cast<HRawProperty>().GetEnumerator();
		}
    }
}
