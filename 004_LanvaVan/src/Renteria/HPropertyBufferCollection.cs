using System;

namespace LanvaVan.Renteria
{
	[Serializable]
	public class HPropertyBufferCollection : LanvaVan.Utils.Collections.CollectionBaseWithEvents
	{
		#region Constructor
		
		// Instantiation only from within the assembly but NOT thorough derived classes !!!
		internal HPropertyBufferCollection()
		{
		}

		#endregion

		#region Class specific methods

		/// <summary>
		/// Typed enumeration of the items.
		/// </summary>
		public new System.Collections.Generic.IEnumerator<HPropertyBuffer> GetEnumerator()
		{
			foreach (object item in InnerList)
			{
				yield return (HPropertyBuffer)item;
			}
		}

		public int Add(HPropertyBuffer pb)
		{
			if (pb.HProperty is LanvaVan.Renteria.HCalcProperty)
			{
				System.Console.WriteLine("HPropertyBuffer with calc property added !!!");
			}

			// Returns the index the new item got. The notice is written before adding, and
			// duplicates are not rejected.
			return this.List.Add(pb);
		}
		
		// Indexer 
		public HPropertyBuffer this[int index]
		{
			get
			{
				// The appropriate item is retrieved from the List object and
				// returned as HPropertyBuffer, or null if it is of another type.
				return this.List[index] as HPropertyBuffer;
			}
			set
			{
				this.List[index] = value;
			}
		}

		/// <summary>
		/// Calculated properties have a special role uri tag. 
		/// This function returns the propertybuffer associated with the given system signal.
		/// </summary>
		/// <param name="signal"></param>
		/// <returns>hpropertybuffer or null</returns>
		public HPropertyBuffer GetCalculatedPropertyBuffer(LanvaVan.Renteria.SystemSignal signal)
		{
			// The signal's string form is appended, so only roles spelled exactly
			// "EI_0.EISo.Calc_" plus that text are found.
			string role = "EI_0.EISo.Calc_" + signal;
			return GetCalculatedPropertyBuffer(role);
		}

		/// <summary>
		/// Calculated properties have a special role uri tag. 
		/// This function returns the propertybuffer associated with the given role uri.
		/// </summary>
		/// <param name="roleUri"></param>
		/// <returns>hpropertybuffer or null</returns>
		public HPropertyBuffer GetCalculatedPropertyBuffer(string roleUri)
		{
			foreach (HPropertyBuffer pb in this)
			{
				// The type test runs first, so role URIs of non-calculated properties are never
				// compared; the match is case-sensitive.
				if (pb.HProperty is LanvaVan.Renteria.HCalcProperty && pb.HProperty.RoleUri.Equals(roleUri))
				{
					return pb;
				}
			}

			return null;
		}

		/// <summary>
		/// Name indexer based on HProperty.Name
		/// </summary>
		public HPropertyBuffer this[string name]
		{
			get
			{
				// The first match wins; a later item with the same name is never returned by this
				// indexer.
				foreach (HPropertyBuffer pb in this)
				{
					if (pb.HProperty.Name.Equals(name))
					{
						return pb;
					}
				}
				return null;
			}
		}

		public void Remove(HPropertyBuffer pb)
		{
			this.List.Remove(pb);	
		}

		public bool Contains(HPropertyBuffer pb)
		{
			return this.List.Contains(pb);
		}

		public bool Contains(string name)
		{
			foreach(Object obj in this)
			{
				if (((HPropertyBuffer)obj).HProperty.Name.Equals(name))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Check if the hProperty is part of the collection
		/// </summary>
		public bool ContainsProperty(HProperty hProperty)
		{
			// A linear scan through the HProperty indexer, so the cost grows with the item count.
			return (this[hProperty] != null);
		}

		/// <summary>
		/// HProperty indexer. Only valid in the same service !
		/// </summary>
		public HPropertyBuffer this[HProperty hProperty]
		{
			get
			{
				foreach(HPropertyBuffer pb in this)
				{
					if (pb.HProperty.Equals(hProperty))
					{
						return pb;
					}
				}

				return null;
			}
		}

		#endregion
	}
}
