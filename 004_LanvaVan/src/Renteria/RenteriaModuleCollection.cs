using System;
using System.Collections;

namespace LanvaVan.Renteria
{
	// <summary>
	// Represents a collection of RenteriaModules
	// </summary>
	[Serializable]
	public class RenteriaModuleCollection : System.Collections.CollectionBase
	{
		#region constructor
		// ------------------------------------------------------  constructor  -
		// scope internal due to FxCop rule restricting interface design
		internal RenteriaModuleCollection()
		{
		}
		#endregion

		// --------------------------------------------------------  Add Module  -
		public void Add(RenteriaModule anRenteriaModule)
		{
			// CollectionBase stores items untyped; only this method and the indexer setter keep
			// the list to RenteriaModule values, and duplicates are accepted.
			List.Add(anRenteriaModule);
		}

		// ---------------------------------------------------------  Item index  -
		public RenteriaModule this[int index]
		{
			get
			{
				// The cast relies on every stored item being a RenteriaModule; an index outside
				// 0..Count-1 throws ArgumentOutOfRangeException.
				return ((RenteriaModule)(List[index]));
			}
			set
			{
				List[index] = value;
			}
		}

		// ---------------------------------------------------- Contains Module  -
		public bool Contains(RenteriaModule anRenteriaModule)
		{
			// Compares boxed enum values by value, so any entry with the same module matches.
			return List.Contains(anRenteriaModule);
		}
	}
}
