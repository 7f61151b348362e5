/*
 * Looks up a property of type T in a collection by its role URI. Each overload builds a URI
 * through ItemRole and passes it to the string form. That form scans the collection and returns
 * the first element of type T whose RoleUri equals the URI, or null if none does.
 * SearchForRawProperty, false until set, is passed only by the overloads taking a SystemSignal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    class PropertySearch<T> : IPropertySearch<T> where T : HProperty
    {
        internal bool SearchForRawProperty
        {
            get;
            set;
        }
        private IEnumerable Collection
        {
            get;
        }

        public PropertySearch(IEnumerable collection)
        {
            SearchForRawProperty = false;
            Collection = collection;
        }

        public T SearchProperty(string itemRoleUri)
        {
            // The URI must contain "Raw" or "Calc", matched case-sensitively, before any scan;
            // otherwise a general Exception is thrown.
            if(!itemRoleUri.Contains("Raw") && !itemRoleUri.Contains("Calc"))
                throw new Exception("!itemRoleUri.Contains(Raw) !itemRoleUri.Contains(Calc)");

            IEnumerator enumerator = Collection.GetEnumerator();
            enumerator.Reset();
            while(enumerator.MoveNext())
            {
                // Elements of other types are skipped rather than causing an error.
                T t = enumerator.Current as T;
                if(null != t)
                    if(itemRoleUri.Equals(t.RoleUri))
                        return t;
            }
            return null;
        }

        public T SearchProperty(string moduleRole, string signalRole)
        {
            return SearchProperty(ItemRole.ToItemRoleUri(moduleRole, signalRole));
        }

        public T SearchProperty(HRenteriaModuleBase module, string signalRole)
        {
            return SearchProperty(module.RoleUri, signalRole);
        }

        public T SearchProperty(HRenteriaModuleBase module, SystemSignal systemSignal)
        {
            return SearchProperty(ItemRole.ToItemRoleUri(systemSignal, module, SearchForRawProperty));
        }

        public T SearchProperty(ModuleRole moduleRole, int index, string signalRole)
        {
            return SearchProperty(ItemRole.ToModuleRoleUri(moduleRole, index), signalRole);
        }

        public T SearchProperty(ModuleRole moduleRole, int index, SystemSignal systemSignal)
        {
            return SearchProperty(ItemRole.ToItemRoleUri(systemSignal, moduleRole, index, SearchForRawProperty));
        }

        public T SearchProperty(SystemSignal systemSignal)
        {
            // Shorthand for the ElectroChemInterface module at index 0.
            return SearchProperty(ModuleRole.ElectroChemInterface, 0, systemSignal);
        }
    }
}
